using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#region File Docomentation
//---------------------------------------------------------------------------------------------------
// CLASS  NAME:	  ElementEntry.cs 
//						  
// Class description:
// This class holds all data associated with a single element in the element library. The elements
// font, texture, description and position can all be accessed through this class.
//---------------------------------------------------------------------------------------------------
#endregion

namespace Acupwnture
{
    public class ElementEntry
    {
        SpriteFont spriteFont;      //Font used for the name of the element
        float scale;                //Scaling used when the entry is highlighted
        string description;         //Element description
        Texture2D texture;          //Element sprite
        Vector2 position;           //Entry's position on the screen

        //Accessor and mutator methods for all accessible data
        public SpriteFont Font
        {
            get { return spriteFont; }
            set { spriteFont = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public ElementEntry()
        {

        }
        
        public event EventHandler<EventArgs> Selected;
        
        /// <summary>
        /// Raises the Selected event for this entry.
        /// </summary>
        protected internal virtual void OnSelectEntry()
        {
            // With no subscribers the event is null, so selecting an entry then does nothing.
            if (Selected != null)
            {
                Selected(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(ElementScreen screen, bool isSelected,
                                   GameTime gameTime)
        {
            
        }
        
        /// <summary>
        /// Draws the menu entry.
        /// </summary>
        public virtual void Draw(ElementScreen screen, bool isSelected,
                                 GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;

            // When an enty is selected, add some wobbly scaling animation. 
            if (isSelected)
            {
                double time = gameTime.TotalGameTime.TotalSeconds;

                // Sine plus 1 stays between 0 and 2, so the scale pulses between 1.0 and 1.1. It
                // completes about one cycle every 1.26 seconds.
                float pulsate = (float)Math.Sin(time * 5) + 1;

                scale = 1f + pulsate * 0.05f;
            }
            else
            {
                // Reset every draw so a deselected entry snaps back to full size.
                scale = 1f;
            }

            // If the entry has a texture; draw it
            if (texture != null)
            {
                // The origin sits 62.5 pixels in on each axis, so Position is the point the sprite
                // scales around. For a 125x125 texture that is its centre.
                spriteBatch.Draw(texture, position, null, Color.White, 0f, new Vector2(62.5f, 62.5f), scale, SpriteEffects.None, 0f);
            }
        }
    }
}
