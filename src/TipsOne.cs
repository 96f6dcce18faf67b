/*
 * Shows the first tips page, centred on screen. Confirm plays a cue and replaces it with the
 * second page, and Back plays the same cue and closes it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    public class TipsOne : TutorialBase
    {
        public TipsOne()
        {

        }


        public override void LoadContent()
        {

            ContentManager content = ScreenManager.Game.Content;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/tips1");
            // The tips image is centred; integer division drops half a pixel when the size
            // difference is odd.
            backgroundPosition = new Vector2((viewport.Width - backgroundTexture.Width) / 2, (viewport.Height - backgroundTexture.Height) / 2);

        }

        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.Confirm))
            {
                AudioManager.PlayCue("ConfirmMode");
                ExitScreen();
                ScreenManager.AddScreen(new TipsTwo());

            }


            // This check runs even when Confirm was handled in the same call.
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                AudioManager.PlayCue("ConfirmMode");
                ExitScreen();

            }

            // The base handler runs after the checks above.
            base.HandleInput();
        }
    }
}
