using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Shows the credits after the last stage until the player presses Confirm or Back, then
    /// goes to a new main menu.
    /// </summary>
    public class CreditsScreen : GameScreen
    {
        Texture2D backgroundTexture;
        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public CreditsScreen()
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
            backgroundTexture = content.Load<Texture2D>("Graphics/Credits");
            base.LoadContent();
        }

        public override void HandleInput()
        {
            // WinScreen has already exited and the stage screens were removed before it, so this
            // is the only screen left; leaving it pushes a new MainMenuScreen, as ControlsScreen
            // does.
            if (InputManager.IsActionTriggered(InputManager.Action.Confirm) ||
                InputManager.IsActionTriggered(InputManager.Action.Back))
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

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Drawn at the origin with no scaling, so it fills the viewport at its own size.
            spriteBatch.Draw(backgroundTexture,
                             new Vector2(0, 0),
                             Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }
        #endregion
    }
}
