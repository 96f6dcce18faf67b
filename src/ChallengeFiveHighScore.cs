/*
 * Draws the five-row high score table for this challenge on top of whatever the base screen draws,
 * reading names from StageData.PlayerName5 and times from StageData.Time5. Each entry is layered
 * as an outline, a stepped drop shadow, the white text and a faint overlay, all faded by the
 * inherited alpha value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Xml.Serialization;

namespace Acupwnture
{
    public class ChallengeFiveHighScore : HighScoreBase
    {
        public ChallengeFiveHighScore()
            : base()
        {
        }

        #region Drawing
        /// <summary>
        /// Draws the names and times of the high score table
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sp = this.ScreenManager.SpriteBatch;
            // The base screen is drawn before this batch begins, so the table lands on top of it.
            base.Draw(gameTime);
            sp.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Each row sits 80 pixels below the previous one, so the rows start at y 180, 260,
            // 340, 420 and 500; names start at x 300 and times at x 700.
            for (int i = 0; i < 5; i++)
            {
                //Name Columns
                sp.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName5[i],
                     new Vector2(299, 179 + (i * 80)), new Color((byte)0, (byte)0, (byte)0, (byte)alpha),
                    0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                // Together with the copy just above, these two black copies sit one pixel up-left
                // and one pixel down-right of the text position and form its outline.
                sp.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName5[i],
                    new Vector2(301, 181 + (i * 80)), new Color((byte)0, (byte)0, (byte)0, (byte)alpha),
                    0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                // Eight grey copies at half alpha, each one pixel further down and right, stack
                // into a diagonal drop shadow up to 8 pixels long.
                for (int j = 1; j <= 8; j++)
                {
                    sp.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName5[i],
                        new Vector2(301 + j, 181 + j + (i * 80)), new Color((byte)64, (byte)64, (byte)64, (byte)(alpha / 2)),
                      0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                }
                // The white copy at the true position covers the outline and shadow; WinScreenFont
                // is then laid over it at alpha divided by 2.5, so alpha 255 gives 102.
                sp.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName5[i],
                  new Vector2(300, 180 + (i * 80)), new Color((byte)255, (byte)255, (byte)255, (byte)alpha),
                    0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                sp.DrawString(Fonts.WinScreenFont, StageData.PlayerName5[i], new Vector2(300, 180 + (i * 80)),
                    new Color((byte)255, (byte)255, (byte)255, (byte)(alpha / 2.5f)), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);

                //Time Columns
                sp.DrawString(Fonts.WinScreenFontWhite, StageData.Time5[i].ToString("#000.0") + "sec",
                    new Vector2(685 + 14, 179 + (i * 80)), new Color((byte)0, (byte)0, (byte)0, (byte)alpha),
                    0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                // Format "#000.0" pads to at least three whole digits and one decimal, so 12.34
                // seconds shows as "012.3sec"; the time column repeats the name layering around x
                // 700.
                sp.DrawString(Fonts.WinScreenFontWhite, StageData.Time5[i].ToString("#000.0") + "sec",
                    new Vector2(685 + 16, 181 + (i * 80)), new Color((byte)0, (byte)0, (byte)0, (byte)alpha),
                     0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                for (int j = 1; j <= 8; j++)
                {
                    sp.DrawString(Fonts.WinScreenFontWhite, StageData.Time5[i].ToString("#000.0") + "sec",
                        new Vector2(685 + 16 + j, 181 + j + (i * 80)), new Color((byte)64, (byte)64, (byte)64, (byte)(alpha / 2)),
                     0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                }
                sp.DrawString(Fonts.WinScreenFontWhite, StageData.Time5[i].ToString("#000.0") + "sec",
                    new Vector2(685 + 15, 180 + (i * 80)), new Color((byte)255, (byte)255, (byte)255, (byte)alpha),
                     0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                sp.DrawString(Fonts.WinScreenFont, StageData.Time5[i].ToString("#000.0") + "sec",
                    new Vector2(685 + 15, 180 + (i * 80)), new Color((byte)255, (byte)255, (byte)255, (byte)(alpha / 2.5f)),
                    0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
            }

            sp.End();
        }
        #endregion
    }
}
