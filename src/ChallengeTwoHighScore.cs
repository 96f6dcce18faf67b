/*
 * Draws the challenge-two best-time table over the base high-score screen. For each of five rows
 * it writes the name and time from StageData's second table with an outline, a stepped shadow and
 * a fill, all faded by the base alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Acupwnture
{
    public class ChallengeTwoHighScore : HighScoreBase
    {
        public ChallengeTwoHighScore()
            : base()
        { }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The base screen is drawn first so the table text lands on top of it.
            base.Draw(gameTime);

            // draws high score text and numbers
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Rows are 80 pixels apart starting at y 180, with names at x 300 and times at x 700.
            for (int i = 0; i < 5; i++)
            {
                // frame one
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName2[i], new Vector2(299, 179 + (i * 80)), new Color(0, 0, 0, alpha), 0, Vector2.Zero, .3888889f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName2[i], new Vector2(301, 181 + (i * 80)), new Color(0, 0, 0, alpha), 0, Vector2.Zero, .3888889f, SpriteEffects.None, 0);

                for (int j = 1; j <= 8; j++)
                {
                    // Eight grey copies at half alpha, each one pixel further down-right, build a
                    // drop shadow up to eight pixels deep.
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName2[i], new Vector2(301 + j, (181 + j) + (i * 80)), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, .3888889f, SpriteEffects.None, 0);
                }

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName2[i], new Vector2(300, 180 + (i * 80)), new Color(255, 255, 255, alpha), 0, Vector2.Zero, .3888889f, SpriteEffects.None, 0);
                // The overlay uses alpha / 2.5, so at alpha 255 it is 102, while the shadow uses
                // 127.
                spriteBatch.DrawString(Fonts.WinScreenFont, StageData.PlayerName2[i], new Vector2(300, 180 + (i * 80)), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, .3888889f, SpriteEffects.None, 0);
                
                // frame two
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time2[i].ToString("#000.0") + "sec", new Vector2(699, 179 + (i * 80)), new Color(0, 0, 0, alpha), 0, Vector2.Zero, .3888889f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time2[i].ToString("#000.0") + "sec", new Vector2(701, 181 + (i * 80)), new Color(0, 0, 0, alpha), 0, Vector2.Zero, .3888889f, SpriteEffects.None, 0);

                for (int j = 1; j <= 8; j++)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time2[i].ToString("#000.0") + "sec", new Vector2(701 + j, (181 + j) + (i * 80)), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, .3888889f, SpriteEffects.None, 0);
                }

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time2[i].ToString("#000.0") + "sec", new Vector2(700, 180 + (i * 80)), new Color(255, 255, 255, alpha), 0, Vector2.Zero, .3888889f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFont, StageData.Time2[i].ToString("#000.0") + "sec", new Vector2(700, 180 + (i * 80)), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, .3888889f, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }
    }
}
