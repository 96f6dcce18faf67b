/*
 * Displays a controls image across the screen with a second image centered over it, and returns to
 * the main menu when the Back action fires. LoadContent must run before Draw, because Draw reads
 * both textures that LoadContent sets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Acupwnture
{
    /// <summary>
    /// Shows the game controls over a background until the player goes back
    /// to the main menu.
    /// </summary>
    public class ControlsScreen : GameScreen
    {
        /// <summary>
        /// Drawn unscaled at the top-left corner. It is not stretched, so a texture smaller than
        /// the viewport leaves the rest of the screen uncovered.
        /// </summary>
        Texture2D backgroundTexture;
        /// <summary>
        /// Centered in the viewport on every Draw call. A texture larger than the viewport gets a
        /// negative offset and is cropped evenly on both sides.
        /// </summary>
        Texture2D foregroundTexture;
        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public ControlsScreen()
        {
        }

        #endregion

        #region Load and Unload
        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backgroundTexture = content.Load<Texture2D>("Graphics/ControlScreen");
            foregroundTexture = content.Load<Texture2D>("Graphics/ControllerScreenForeground");
            base.LoadContent();
        }

        public override void HandleInput()
        {
            
            // On Back, this screen exits and a new main menu is added in the same frame. Any other
            // input goes to the base class.
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
                this.ScreenManager.AddScreen(new MainMenuScreen());
            }
            else
            {
                base.HandleInput();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // The background is drawn before the foreground so that the foreground overlays it.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(backgroundTexture,
                             new Vector2(0, 0),
                             Color.White);
            // Integer division centers it: a 1280x720 viewport and a 1000x600 texture place it at
            // (140, 60).
            spriteBatch.Draw(foregroundTexture,
                             new Vector2(
                                 (viewport.Width - foregroundTexture.Width) / 2,
                                 (viewport.Height - foregroundTexture.Height) / 2),
                             Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }
        #endregion
    }
}
