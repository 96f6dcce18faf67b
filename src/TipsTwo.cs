using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Second and last tips page; Confirm or Back closes the tips.
    /// </summary>
    public class TipsTwo : TutorialBase
    {
        public TipsTwo()
        {

        }


        public override void LoadContent()
        {

            ContentManager content = ScreenManager.Game.Content;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/tips2");
            backgroundPosition = new Vector2((viewport.Width - backgroundTexture.Width) / 2, (viewport.Height - backgroundTexture.Height) / 2);

        }

        public override void HandleInput()
        {
            // There is no further page, so both actions close this one and show whichever screen
            // is beneath it.
            if (InputManager.IsActionTriggered(InputManager.Action.Confirm) ||
                InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                AudioManager.PlayCue("ConfirmMode");
                ExitScreen();

            }

            base.HandleInput();
        }
    }
}
