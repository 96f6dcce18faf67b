using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Acupwnture
{
    public class TutorialFour : TutorialBase
    {

        public TutorialFour()
        {
        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent screen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            backgroundTexture = content.Load<Texture2D>("Graphics/tutorial2");
            backgroundPosition = new Vector2((viewport.Width - backgroundTexture.Width) / 2, (viewport.Height - backgroundTexture.Height) / 2);
        }

        /// <summary>
        /// Responds to user input, moving on or leaving the tutorial page.
        /// </summary>
        public override void HandleInput()
        {
            // Confirm goes on to TutorialThree, which replaces this page.
            if (InputManager.IsActionTriggered(InputManager.Action.Confirm))
            {
                AudioManager.PlayCue("ConfirmMode");
                ExitScreen();
                ScreenManager.AddScreen(new TutorialThree());
            }
            // Back only closes this page, showing whichever screen is beneath it.
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                AudioManager.PlayCue("ConfirmMode");
                ExitScreen();
            }

            base.HandleInput();
        }
    }
}
