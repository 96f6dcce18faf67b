using Microsoft.Xna.Framework;

namespace Acupwnture
{
    /// <summary>
    /// The game: a 1280x720 window, the screen manager, and the splash screen as the first screen.
    /// </summary>
    public class AcupwntureGame : Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public AcupwntureGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            Content.RootDirectory = "Content";

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);
        }

        protected override void LoadContent()
        {
            // Several menus measure text in their constructors, so the fonts come first.
            Fonts.LoadContent(Content);

            screenManager.AddScreen(new SplashScreen());
        }

        protected override void Update(GameTime gameTime)
        {
            InputManager.Update();
            AudioManager.Update();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}
