using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// First How To Play page; Confirm moves on to the second page (TutorialFour) and Back closes
    /// the tutorial.
    /// </summary>
    public class TutorialOne : TutorialBase
    {
        public TutorialOne()
        {

        }


        public override void LoadContent()
        {

            ContentManager content = ScreenManager.Game.Content;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/tutorial1");
            backgroundPosition = new Vector2((viewport.Width - backgroundTexture.Width) / 2, (viewport.Height - backgroundTexture.Height) / 2);

        }

        public override void HandleInput()
        {
            // Confirm goes on to TutorialFour, the page showing tutorial2, which replaces this one.
            if (InputManager.IsActionTriggered(InputManager.Action.Confirm))
            {
                AudioManager.PlayCue("ConfirmMode");
                ExitScreen();
                ScreenManager.AddScreen(new TutorialFour());

            }
            // Back only closes this page, showing whichever screen is beneath it.
            else if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                AudioManager.PlayCue("ConfirmMode");
                ExitScreen();

            }

            base.HandleInput();
        }
    }
}
