/*
 * Draws the endless-mode high score table on top of what HighScoreBase draws: five rows, each
 * showing an entry's name, level and score from the shared StageData arrays. Each piece of text is
 * built from several DrawString calls: dark offsets, a stepped gray shadow, then white text with a
 * faint overlay in a second font, all faded by the inherited alpha value.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Overrides only Draw; the constructor just defers to HighScoreBase.
    /// </summary>
    public class EndlessHighScore : HighScoreBase
    {
        public EndlessHighScore()
            : base()
        {
        }

        public override  void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The base is drawn before this batch begins, so the table lands over it.
            base.Draw(gameTime);

            // Deferred mode draws in call order, so each later layer covers the earlier ones;
            // NonPremultiplied blending matches the straight-alpha colours built below.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Rows are 80 pixels apart starting at y=180, so h=4 sits at y=500;
            // StageData.PlayerName, Level and Score must each hold at least five entries.
            for (int h = 0; h < 5; h++)
            {
                // Two black copies, one pixel up-left and one down-right, give the text a dark
                // edge.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName[h], new Vector2(249, 179 + (h * 80)), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName[h], new Vector2(251, 181 + (h * 80)), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                // Eight gray copies at half alpha, moved 1 to 8 pixels down-right, build a stepped
                // drop shadow.
                for (int i = 1; i <= 8; ++i)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName[h], new Vector2(251 + i, 181 + i + (h * 80)), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                }
                // The white face goes on top of the shadow, and the WinScreenFont copy at
                // alpha/2.5 then tints it. A scale of 7/18 is about 0.389.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName[h], new Vector2(250, 180 + (h * 80)), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFont, StageData.PlayerName[h], new Vector2(250, 180 + (h * 80)), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);

                // The level column repeats the same layering at x=650.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, Convert.ToString(StageData.Level[h]), new Vector2(649, 179 + (h * 80)), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, Convert.ToString(StageData.Level[h]), new Vector2(651, 181 + (h * 80)), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                for (int i = 1; i <= 8; ++i)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, Convert.ToString(StageData.Level[h]), new Vector2(651 + i, 181 + i + (h * 80)), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                }
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, Convert.ToString(StageData.Level[h]), new Vector2(650, 180 + (h * 80)), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFont, Convert.ToString(StageData.Level[h]), new Vector2(650, 180 + (h * 80)), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);

                // The score column uses the same layering at x=800.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, Convert.ToString(StageData.Score[h]), new Vector2(799, 179 + (h * 80)), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, Convert.ToString(StageData.Score[h]), new Vector2(801, 181 + (h * 80)), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                for (int i = 1; i <= 8; ++i)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, Convert.ToString(StageData.Score[h]), new Vector2(801 + i, 181 + i + (h * 80)), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                }
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, Convert.ToString(StageData.Score[h]), new Vector2(800, 180 + (h * 80)), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 7f / 18f, SpriteEffects.None, 0);
                // 7 / 18f is float division, so this is the same 0.389 scale as the other calls.
                spriteBatch.DrawString(Fonts.WinScreenFont, Convert.ToString(StageData.Score[h]), new Vector2(800, 180 + (h * 80)), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
            }
            // Submits all the layered text queued since Begin.
            spriteBatch.End();
        }
    }
}
