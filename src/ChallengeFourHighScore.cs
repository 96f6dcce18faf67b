/*
 * Draws the challenge-four leaderboard over whatever the base high-score screen renders. It shows
 * five rows, each with a player name near x=300 and a time near x=700, spaced 80 pixels apart from
 * y=180. Every string is built from stacked layers: two black offset copies for an outline, eight
 * stepped grey copies for a shadow, a white face, and a faint second pass in another font. All
 * layers fade together through the inherited alpha value. Names and times come from
 * StageData.PlayerName4 and StageData.Time4, which must hold at least five entries each.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    public class ChallengeFourHighScore : HighScoreBase
    {
        public ChallengeFourHighScore()
        {
        }
       
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The base screen draws first, so the table rows are painted on top of it.
            base.Draw(gameTime);

            
            // NonPremultiplied blending means each colour is given as straight RGBA. For example,
            // Color(64, 64, 64, alpha / 2) is a grey at half the current fade, not a darkened
            // colour.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Row i sits at y = 180 + 80i, so the fifth row (i = 4) is drawn at y = 500.
            for (int i = 0; i < 5; i++)
            {
                // This black copy sits one pixel up-left at (299, 179), and the next call places
                // one a pixel down-right, together giving an outline. The 0.3888889f scale is
                // repeated in every call, so resizing the text means changing all of them.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName4[i],
                                   new Vector2(299, 179 + i * 80),
                                   new Color(0, 0, 0, alpha),
                                   0,
                                   Vector2.Zero,
                                   0.3888889f,
                                   SpriteEffects.None,
                                   0f);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName4[i],
                                  new Vector2(301, 181 + i * 80),
                                  new Color(0, 0, 0, alpha),
                                  0,
                                  Vector2.Zero,
                                  0.3888889f,
                                  SpriteEffects.None,
                                  0f);

                // Eight half-alpha grey copies step from (302, 182) to (309, 189) to build a solid
                // extruded shadow. With Deferred sorting, draws land in call order, so these end
                // up beneath the white face drawn next.
                for (int e = 1; e <= 8; e++)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName4[i],
                                       new Vector2(301 + e, 181 + e + i * 80),
                                       new Color(64, 64, 64, alpha / 2),
                                       0,
                                       Vector2.Zero,
                                       0.3888889f,
                                       SpriteEffects.None,
                                       0f);
                }

                // The white face goes at the unshifted position last among its layers, so it
                // covers the outline and shadow.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.PlayerName4[i],
                                   new Vector2(300, 180 + i * 80),
                                   new Color(255, 255, 255, alpha),
                                   0,
                                   Vector2.Zero,
                                   0.3888889f,
                                   SpriteEffects.None,
                                   0f);


                // A second font is overlaid at the same spot with alpha / 2.5. At alpha 255 this
                // gives 102.
                spriteBatch.DrawString(Fonts.WinScreenFont, StageData.PlayerName4[i],
                                    new Vector2(300, 180 + i * 80),
                                    new Color(255, 255, 255, (int)(alpha / 2.5f)),
                                    0,
                                    Vector2.Zero,
                                    0.3888889f,
                                    SpriteEffects.None,
                                    0f);

              
                // The "#000.0" format pads to at least three integer digits and keeps one decimal,
                // so 12.34 is shown as "012.3sec".
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time4[i].ToString("#000.0") + "sec",
                    new Vector2(699, 179 + i * 80),
                    new Color(0, 0, 0, alpha),
                    0,
                    Vector2.Zero,
                    0.3888889f,
                    SpriteEffects.None,
                    0f);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time4[i].ToString("#000.0") + "sec",
                 new Vector2(701, 181 + i * 80),
                 new Color(0, 0, 0, alpha),
                 0,
                 Vector2.Zero,
                 0.3888889f,
                 SpriteEffects.None,
                 0f);

                // The same eight-step shadow is drawn for the time column, running from x=702 to
                // x=709.
                for (int e = 1; e <= 8; e++)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time4[i].ToString("#000.0") + "sec",
                                       new Vector2(701 + e, 181 + e + i * 80),
                                       new Color(64, 64, 64, alpha / 2),
                                       0,
                                       Vector2.Zero,
                                       0.3888889f,
                                       SpriteEffects.None,
                                       0f);
                }

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, StageData.Time4[i].ToString("#000.0") + "sec",
                                   new Vector2(700, 180 + i * 80),
                                   new Color(255, 255, 255, alpha),
                                   0,
                                   Vector2.Zero,
                                   0.3888889f,
                                   SpriteEffects.None,
                                   0f);


                spriteBatch.DrawString(Fonts.WinScreenFont, StageData.Time4[i].ToString("#000.0") + "sec",
                                    new Vector2(700, 180 + i * 80),
                                    new Color(255, 255, 255, (int)(alpha / 2.5f)),
                                    0,
                                    Vector2.Zero,
                                    0.3888889f,
                                    SpriteEffects.None,
                                    0f);
            }
            // End submits every deferred draw queued for the five rows.
            spriteBatch.End();
            
        }
    }
}
