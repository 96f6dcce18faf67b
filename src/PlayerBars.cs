/*
 * Holds the per-stage requirement and timer-factor arrays that stage screens fill in, and draws
 * the shared playerBars textures.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    public class PlayerBars
    {
        public float[] stageRequirements;

        public float[] timerModifer;

        public PlayerBars()
        {

        }

        public void Draw(GamePlayScreen screen, GameTime gametime)
        {

            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;


            Vector2 pos = new Vector2(124, 179);

            // Bars are laid out left to right from (124,179), 70 pixels apart.
            for (int i = 0; i < GamePlayScreen.playerBars.Length; i++)
            {
                spriteBatch.Draw(GamePlayScreen.playerBars[i], pos, Color.White);

                pos += new Vector2(70, 0);
            }
        }
    }
}
