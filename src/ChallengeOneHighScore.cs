/*
 * Draws a five-row table of the names in StageData.PlayerName1 and the times in StageData.Time1 on
 * top of whatever the base class draws. Every piece of text goes through the same stack of passes:
 * a one-pixel black outline, a stepped gray drop shadow, a white face, and a translucent layer in
 * the second font. Every pass takes its opacity from the inherited alpha value.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Acupwnture
{
    public class ChallengeOneHighScore : HighScoreBase
    {
        public ChallengeOneHighScore()
        {
        }

        /// <summary>
        /// Draws the high score.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            // This runs before this method's Begin/End pair, so anything the base draws lies
            // beneath the table rows.
            base.Draw(gameTime);

            // NonPremultiplied blending makes the alpha channel of each Color act as plain
            // transparency, which the shadow and overlay passes rely on.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // There are five rows spaced 80 pixels apart, so row 0 sits at y 180 and row 4 at y
            // 500; names start at x 300 and times at x 700.
            for (int i = 0; i < 5; i++)
            {
                // Two black copies, one pixel up-left and one pixel down-right of the face, form a
                // thin outline.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName1[i], new Vector2(300 - 1, 180 - 1 + i * 80), new Color(0, 0, 0, alpha), 0.0f, Vector2.Zero, 0.3888888888888888888888888888889f, SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName1[i], new Vector2(300 + 1, 180 + 1 + i * 80), new Color(0, 0, 0, alpha), 0.0f, Vector2.Zero, 0.3888888888888888888888888888889f, SpriteEffects.None, 0.0f);

                // Eight half-alpha gray copies step one pixel diagonally each, from (302, 182) to
                // (309, 189) for row 0, which smears a drop shadow toward the lower right.
                for (int j = 1; j <= 8; j++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName1[i], new Vector2(300 + 1 + j, 180 + 1 + j + i * 80), new Color(64, 64, 64, alpha / 2), 0.0f, Vector2.Zero, 0.3888888888888888888888888888889f, SpriteEffects.None, 0.0f);

                // The white face is drawn last among the outline passes so it covers them; every
                // pass uses the same scale so the layers line up.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName1[i], new Vector2(300, 180 + i * 80), new Color(255, 255, 255, alpha), 0.0f, Vector2.Zero, 0.3888888888888888888888888888889f, SpriteEffects.None, 0.0f);

                // This overlay in the other font uses alpha divided by 2.5, so an alpha of 255
                // gives (int)102.
                spriteBatch.DrawString(Fonts.WinScreenFont, StageData.PlayerName1[i], new Vector2(300, 180 + i * 80), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0.0f, Vector2.Zero, 0.3888888888888888888888888888889f, SpriteEffects.None, 0.0f);



                // The "#000.0" format pads the whole part to at least three digits and keeps one
                // decimal, so 12.34 becomes "012.3sec".
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time1[i].ToString("#000.0") + "sec", new Vector2(700 - 1, 180 - 1 + i * 80), new Color(0, 0, 0, alpha), 0.0f, Vector2.Zero, 0.3888888888888888888888888888889f, SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time1[i].ToString("#000.0") + "sec", new Vector2(700 + 1, 180 + 1 + i * 80), new Color(0, 0, 0, alpha), 0.0f, Vector2.Zero, 0.3888888888888888888888888888889f, SpriteEffects.None, 0.0f);

                for (int j = 1; j <= 8; j++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time1[i].ToString("#000.0") + "sec", new Vector2(700 + 1 + j, 180 + 1 + j + i * 80), new Color(64, 64, 64, alpha / 2), 0.0f, Vector2.Zero, 0.3888888888888888888888888888889f, SpriteEffects.None, 0.0f);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time1[i].ToString("#000.0") + "sec", new Vector2(700, 180 + i * 80), new Color(255, 255, 255, alpha), 0.0f, Vector2.Zero, 0.3888888888888888888888888888889f, SpriteEffects.None, 0.0f);

                spriteBatch.DrawString(Fonts.WinScreenFont, StageData.Time1[i].ToString("#000.0") + "sec", new Vector2(700, 180 + i * 80), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0.0f, Vector2.Zero, 0.3888888888888888888888888888889f, SpriteEffects.None, 0.0f);

            }

            spriteBatch.End();
        }
    }
}
