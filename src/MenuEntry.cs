/*
 * Holds one menu item's text, font, position, scale, description and optional texture. It raises
 * Selected when OnSelectEntry is called. It draws either as a texture with the text centred on it,
 * or as plain scaled text when there is no texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    public class MenuEntry
    {
        private string text;
        private SpriteFont spriteFont;
        private Vector2 position;
        private float scale;
        private string description;
        private Texture2D texture;
        /// <summary>
        /// Active starts false and is changed only through its property.
        /// </summary>
        private bool active = false;
        public float Scale { get { return scale; } set { scale = value; } }
        public bool Active { get { return active; } set { active = value; } }
        
        // This event is raised when the menu entry is selected.
        public event EventHandler<EventArgs> Selected;
        
        // A method for raising the selected event:
        protected internal virtual void OnSelectEntry()
        {
            // With no subscribers the event is null, so selecting the entry then does nothing.
            if (Selected != null)
                Selected(this, EventArgs.Empty);
        }

        public string Text { get { return text; } set { text = value; } }
        public SpriteFont Font { get { return spriteFont; } set { spriteFont = value; } }
        public Vector2 Position { get { return position; } set { position = value; } }
        public string Description { get { return description; } set { description = value; } }
        public Texture2D Texture { get { return texture; } set { texture = value; } }

        public MenuEntry(string text)
        {
            this.text = text;
        }

        /// Updates the menu entry.
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
        }

/// Draws the menu entry. This can be overridden to customize the appearance.
public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime, Color color)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;
            if (texture!=null)
            {
                spriteBatch.Draw(texture, position, Color.White);
                if (spriteFont != null && !String.IsNullOrEmpty(text))
                {
                    Vector2 dimensions = spriteFont.MeasureString(text);
                    // The offset centres the text inside the texture, floored to whole pixels. A
                    // 200x60 texture with 90x20 text gives an offset of (55, 20). Text wider than
                    // the texture gets a negative offset and overhangs both sides.
                    Vector2 posOfString = position + new Vector2((float)Math.Floor((texture.Width - dimensions.X) / 2f), (float)Math.Floor((texture.Height - dimensions.Y) / 2f));
                    spriteBatch.DrawString(spriteFont, text, posOfString, color);
                }
            }
            else if (spriteFont != null && !String.IsNullOrEmpty(text))
            {
                // Scale is used only in this text-only branch; the texture branch ignores it.
                spriteBatch.DrawString(spriteFont, text, position, color, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
            }
        }

        /// Queries how much space this menu entry requires.
        public virtual int GetHeight(MenuScreen screen)
        {
            // Height is taken from the font's line spacing alone, ignoring scale and texture, so
            // Font must be set before this is called.
            return Font.LineSpacing;
        }
    }
}
