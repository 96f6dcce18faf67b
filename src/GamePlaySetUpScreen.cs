/*
 * Runs a level intro as a popup screen. First a title for the current game mode slides down from
 * 600 pixels above centre and fades out, and then a "3", "2", "1", "Go!!!" countdown pops in and
 * out at screen centre with sound cues. Update moves through these stages one at a time using
 * flags and counters shared between them, and Draw renders every element each frame from the
 * resulting offsets, scales and alpha. When "Go!!!" shrinks back to zero, Endless mode picks
 * random attack and music indices and the screen exits.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Acupwnture
{
    public class GamePlaySetUpScreen : GameScreen
    {
        /// <summary>
        /// This is the title's vertical offset from centre; it rises by 10 per active update, so it
        /// takes 60 updates to reach 0.
        /// </summary>
        private int levelHeight = -600;

        private string stageTitle = null;
        private string three = null;
        private string two = null;
        private string one = null;
        private string go = null;

        /// <summary>
        /// Each of these flags makes its stage's cue play once, even though the stage's peak state
        /// lasts 20 updates.
        /// </summary>
        bool sound1Played = false;
        bool sound2Played = false;
        bool sound3Played = false;
        bool sound4Played = false;

        /// <summary>
        /// This is set once the title has landed and cleared once its fade has finished.
        /// </summary>
        bool levelTransitionOff = false;

        /// <summary>
        /// The title's opacity is a byte; it is lowered by 5 from 255, and because 255 is a
        /// multiple of 5 it reaches 0 exactly without wrapping.
        /// </summary>
        byte transitionAlpha = 255;

        Random random = new Random();

        /// <summary>
        /// Each scale runs from 0 to 20 and is divided by 20 when drawing, so 20 means full size
        /// and 0 makes the text invisible.
        /// </summary>
        int threeScale = 0;
        int twoScale = 0;
        int oneScale = 0;
        int goScale = 0;

        bool threeScaleOn = false;
        bool twoScaleOn = false;
        bool oneScaleOn = false;
        bool goScaleOn = false;

        /// <summary>
        /// This is shared by all four countdown stages: false while a number grows or holds, true
        /// while it shrinks.
        /// </summary>
        bool flip = false;

        /// <summary>
        /// This counts the updates spent holding at full size; it is reset at each flip so the next
        /// stage starts from zero.
        /// </summary>
        int counter = 0;

        public GamePlaySetUpScreen()
        {
            IsPopup = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Animation only advances while the screen is active, but base.Update still runs every
            // time.
            if (IsActive)
            {
                if (!levelTransitionOff)
                {
                    levelHeight += 10;

                    // This equality only works because −600 is a multiple of 10; once levelHeight
                    // passes 0 it never equals 0 again, so this branch fires once.
                    if (levelHeight == 0)
                    {
                        levelTransitionOff = true;

                        AudioManager.PlayCue("HardBottomCollision");
                    }
                }

                // Because this is a separate if, the fade starts in the same update in which the
                // title lands.
                if(levelTransitionOff)
                {
                    if(transitionAlpha>0)
                    {
                        transitionAlpha -= 5;
                    }
                    else
                    {
                        // The countdown starts in this same update, since the threeScaleOn block
                        // below is checked right after.
                        levelTransitionOff = false;

                        threeScaleOn = true;
                    }
                }

                if (threeScaleOn)
                {
                    if (!flip)
                    {
                        // Each number grows over 20 updates, holds at full size for 20 more, then
                        // shrinks over 20, for about 60 updates per number.
                        if (threeScale < 20)
                        {
                            threeScale++;
                        }
                        else if (threeScale == 20)
                        {
                            // The cue plays on the first update spent at full size, not when
                            // growth begins.
                            if (!sound1Played)
                            {
                                sound1Played = true;

                                AudioManager.PlayCue("CountDownLow");
                            }

                            counter++;

                            // A count of 20 ends the hold and starts the shrink.
                            if(counter==20)
                            {
                                flip = true;

                                counter = 0;
                            }
                        }
                    }
                    else if (flip)
                    {
                        threeScale--;

                        if (threeScale == 0)
                        {
                            // Clearing flip and switching flags here lets the next if block grow
                            // "2" in this same update.
                            flip = false;

                            threeScaleOn = false;
                            twoScaleOn = true;
                        }
                    }
                }
                if (twoScaleOn)
                {
                    if (!flip)
                    {
                        if (twoScale < 20)
                        {
                            twoScale++;
                        }
                        else if (twoScale == 20)
                        {
                            if (!sound2Played)
                            {
                                sound2Played = true;

                                AudioManager.PlayCue("CountDownLow");
                            }

                            counter++;

                            if (counter == 20)
                            {
                                flip = true;

                                counter = 0;
                            }
                        }
                    }
                    else if (flip)
                    {
                        twoScale--;

                        if (twoScale == 0)
                        {
                            flip = false;

                            twoScaleOn = false;
                            oneScaleOn = true;
                        }
                    }
                }
                if (oneScaleOn)
                {
                    if (!flip)
                    {
                        if (oneScale < 20)
                        {
                            oneScale++;
                        }
                        else if (oneScale == 20)
                        {
                            if (!sound3Played)
                            {
                                sound3Played = true;

                                AudioManager.PlayCue("CountDownLow");
                            }

                            counter++;

                            if (counter == 20)
                            {
                                flip = true;

                                counter = 0;
                            }
                        }
                    }
                    else if (flip)
                    {
                        oneScale--;

                        if (oneScale == 0)
                        {
                            flip = false;

                            oneScaleOn = false;
                            goScaleOn = true;
                        }
                    }
                }
                // "Go!!!" follows the same grow, hold and shrink pattern but plays the high cue
                // instead of the low one.
                if (goScaleOn)
                {
                    if (!flip)
                    {
                        if (goScale < 20)
                        {
                            goScale++;
                        }
                        else if (goScale == 20)
                        {
                            if (!sound4Played)
                            {
                                sound4Played = true;

                                AudioManager.PlayCue("CountDownHigh");
                            }

                            counter++;

                            if (counter == 20)
                            {
                                flip = true;

                                counter = 0;
                            }
                        }
                    }
                    else if (flip)
                    {
                        goScale--;

                        if (goScale == 0)
                        {
                            flip = false;

                            goScaleOn = false;

                            if (MainMenuScreen.gameMode == GameMode.Endless)
                            {
                                // Random.Next(0, 5) returns 0 to 4 inclusive, so both indices fall
                                // in that range.
                                StageData.randomAttack = random.Next(0, 5);
                                StageData.randomMusic = random.Next(0, 5);
                            }

                            // The countdown ends here; this is the only place the screen removes
                            // itself.
                            ExitScreen();
                        }
                    }
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            if (MainMenuScreen.gameMode == GameMode.Standard)
            {
                // The stage index counts from zero, so stage 0 is shown as "Level 1".
                stageTitle = "Level " + (StageData.stage + 1);
            }

            else if (MainMenuScreen.gameMode == GameMode.Endless)
            {
                stageTitle = "Continuous";
            }

            else if (MainMenuScreen.gameMode == GameMode.Practice)
            {
                stageTitle = "Practice";
            }

            else if (MainMenuScreen.gameMode == GameMode.Challenge)
            {
                stageTitle = "Challenge";
            }

            three = "3";
            two = "2";
            one = "1";
            go = "Go!!!";

            // The title is measured unscaled because it is drawn at full size; centring uses (1280
            // − width) / 2 and (720 − height) / 2.
            Vector2 textSize = Fonts.WinScreenFont.MeasureString(stageTitle);
            // The digit sizes are scaled by the same factor used when drawing, so each number
            // stays centred as it grows and shrinks.
            Vector2 textSize1 = Fonts.WinScreenFont.MeasureString(three) * new Vector2(threeScale / 20f, threeScale / 20f);
            Vector2 textSize2 = Fonts.WinScreenFont.MeasureString(two) * new Vector2(twoScale / 20f, twoScale / 20f);
            Vector2 textSize3 = Fonts.WinScreenFont.MeasureString(one) * new Vector2(oneScale / 20f, oneScale / 20f);
            Vector2 textSize4 = Fonts.WinScreenFont.MeasureString(go) * new Vector2(goScale / 20f, goScale / 20f);

            // The offset i is added inside the halving, so the on-screen shift is i/2; this gray
            // pass covers ±2 to ±3 pixels along the diagonal, outside the black band.
            for (int i = -6; i <= 6; i++)
            {
                if (i < (-3) || i > 3)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, stageTitle, new Vector2((1280 - textSize.X + i) / 2, (720 - textSize.Y + i) / 2 + levelHeight), new Color(64, 64, 64, (int)transitionAlpha));
            }

            // Black copies at diagonal shifts from −1.5 to +1.5 pixels form a tighter outline just
            // under the face.
            for (int i = -3; i <= 3; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, stageTitle, new Vector2((1280 - textSize.X + i) / 2, (720 - textSize.Y + i) / 2 + levelHeight), new Color(0, 0, 0, (int)transitionAlpha));
            }

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, stageTitle, new Vector2((1280 - textSize.X) / 2, (720 - textSize.Y) / 2 + levelHeight), new Color(255, 255, 255, (int)transitionAlpha));

            // The overlay keeps about 140/255 of the title's current opacity, so it fades out
            // together with the other title layers.
            spriteBatch.DrawString(Fonts.WinScreenFont, stageTitle, new Vector2((1280 - textSize.X) / 2, (720 - textSize.Y) / 2 + levelHeight), new Color(255, 255, 255, (int)(0.54901960784313725490196078431373f * transitionAlpha)));

            // The number layers use fixed opaque colours; only the scale hides them, so digits not
            // in their stage draw at scale 0 and do not show.
            for (int i = -6; i <= 6; i++)
            {
                if (i < (-3) || i > 3)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, three, new Vector2((1280 - textSize1.X + i) / 2, (720 - textSize1.Y + i) / 2), new Color(64, 64, 64), 0.0f, Vector2.Zero, threeScale / 20f, SpriteEffects.None, 0.0f);
            }

            for (int i = -3; i <= 3; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, three, new Vector2((1280 - textSize1.X + i) / 2, (720 - textSize1.Y + i) / 2), Color.Black, 0.0f, Vector2.Zero, threeScale / 20f, SpriteEffects.None, 0.0f);
            }

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, three, new Vector2((1280 - textSize1.X) / 2, (720 - textSize1.Y) / 2), Color.White, 0.0f, Vector2.Zero, threeScale / 20f, SpriteEffects.None, 0.0f);

            spriteBatch.DrawString(Fonts.WinScreenFont, three, new Vector2((1280 - textSize1.X) / 2, (720 - textSize1.Y) / 2), new Color(255, 255, 255, (int)(0.54901960784313725490196078431373f * 255)), 0.0f, Vector2.Zero, threeScale / 20f, SpriteEffects.None, 0.0f);

            for (int i = -6; i <= 6; i++)
            {
                if (i < (-3) || i > 3)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, two, new Vector2((1280 - textSize2.X + i) / 2, (720 - textSize2.Y + i) / 2), new Color(64, 64, 64), 0.0f, Vector2.Zero, twoScale / 20f, SpriteEffects.None, 0.0f);
            }

            for (int i = -3; i <= 3; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, two, new Vector2((1280 - textSize2.X + i) / 2, (720 - textSize2.Y + i) / 2), Color.Black, 0.0f, Vector2.Zero, twoScale / 20f, SpriteEffects.None, 0.0f);
            }

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, two, new Vector2((1280 - textSize2.X) / 2, (720 - textSize2.Y) / 2), Color.White, 0.0f, Vector2.Zero, twoScale / 20f, SpriteEffects.None, 0.0f);

            spriteBatch.DrawString(Fonts.WinScreenFont, two, new Vector2((1280 - textSize2.X) / 2, (720 - textSize2.Y) / 2), new Color(255, 255, 255, (int)(0.54901960784313725490196078431373f * 255)), 0.0f, Vector2.Zero, twoScale / 20f, SpriteEffects.None, 0.0f);

            for (int i = -6; i <= 6; i++)
            {
                if (i < (-3) || i > 3)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, one, new Vector2((1280 - textSize3.X + i) / 2, (720 - textSize3.Y + i) / 2), new Color(64, 64, 64), 0.0f, Vector2.Zero, oneScale / 20f, SpriteEffects.None, 0.0f);
            }

            for (int i = -3; i <= 3; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, one, new Vector2((1280 - textSize3.X + i) / 2, (720 - textSize3.Y + i) / 2), Color.Black, 0.0f, Vector2.Zero, oneScale / 20f, SpriteEffects.None, 0.0f);
            }

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, one, new Vector2((1280 - textSize3.X) / 2, (720 - textSize3.Y) / 2), Color.White, 0.0f, Vector2.Zero, oneScale / 20f, SpriteEffects.None, 0.0f);

            spriteBatch.DrawString(Fonts.WinScreenFont, one, new Vector2((1280 - textSize3.X) / 2, (720 - textSize3.Y) / 2), new Color(255, 255, 255, (int)(0.54901960784313725490196078431373f * 255)), 0.0f, Vector2.Zero, oneScale / 20f, SpriteEffects.None, 0.0f);

            for (int i = -6; i <= 6; i++)
            {
                if (i < (-3) || i > 3)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, go, new Vector2((1280 - textSize4.X + i) / 2, (720 - textSize4.Y + i) / 2), new Color(64, 64, 64), 0.0f, Vector2.Zero, goScale / 20f, SpriteEffects.None, 0.0f);
            }

            for (int i = -3; i <= 3; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, go, new Vector2((1280 - textSize4.X + i) / 2, (720 - textSize4.Y + i) / 2), Color.Black, 0.0f, Vector2.Zero, goScale / 20f, SpriteEffects.None, 0.0f);
            }

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, go, new Vector2((1280 - textSize4.X) / 2, (720 - textSize4.Y) / 2), Color.White, 0.0f, Vector2.Zero, goScale / 20f, SpriteEffects.None, 0.0f);

            spriteBatch.DrawString(Fonts.WinScreenFont, go, new Vector2((1280 - textSize4.X) / 2, (720 - textSize4.Y) / 2), new Color(255, 255, 255, (int)(0.54901960784313725490196078431373f * 255)), 0.0f, Vector2.Zero, goScale / 20f, SpriteEffects.None, 0.0f);

            // The batch ends before base.Draw, so anything the base draws goes over the intro.
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
