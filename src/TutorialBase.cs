using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Base for the tutorial and tips pages: a popup that draws one picture over the screen
    /// beneath it. Subclasses load the picture, place it and handle Confirm and Back.
    /// </summary>
    public class TutorialBase : GameScreen
    {
        protected Texture2D backgroundTexture;
        protected Vector2 backgroundPosition;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TutorialBase()
        {
            // A popup, so the stage under a tutorial (or the pause menu under a tips page) stays
            // drawn. While a page is on top it holds the focus, so the screens beneath are not
            // active: GamePlaySetUpScreen holds its countdown and GamePlayScreen its timer until
            // the last page has gone.
            IsPopup = true;
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
