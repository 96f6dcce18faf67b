/*
 * Presents an end-of-stage results screen that animates in stages and then routes the player
 * onward. Each Update call first slides the background down and the results box in from the left,
 * then fades the labels in, then counts up score, time, biggest explosion and max chain one after
 * another. Each counting method clears its own flag and sets the next, so the flags form a one-way
 * pipeline ending in animateDone. Draw only reads the formatted strings and opacity fields that
 * Update advances. Confirm can jump every counter to its final value, and once counting ends it
 * starts a fade to black, after which Update saves results or adds the next screen according to
 * the game mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Acupwnture
{
    /// <summary>
    /// Holds the final stats given to the constructor alongside animation state built up frame by
    /// frame. Every animation step is counted in Update calls rather than elapsed time, so its
    /// speed follows the frame rate.
    /// </summary>
    public class WinScreen : GameScreen
    {
        /// <summary>
        /// Textures and start positions come from LoadContent; Draw adds the slide offsets to these
        /// positions rather than moving them.
        /// </summary>
        Texture2D backgroundTexture;
        Vector2 backgroundPosition;        
        Texture2D boxTexture;
        Vector2 boxPosition;

        /// <summary>
        /// Pixel offsets added to the background's Y and the box's X. Each grows by 20 per frame,
        /// and a done flag is set only when its offset equals the limit exactly.
        /// </summary>
        int backgroundIncrement;
        int boxIncrement;
        bool backgroundSlideDone;
        bool boxSlideDone;

        /// <summary>
        /// Label opacity from 0 to 255; reaching exactly 255 is what lets the score count start.
        /// </summary>
        int alpha;

        /// <summary>
        /// Final results to count up to, as given to the constructor; RollingScore rounds score in
        /// place.
        /// </summary>
        float score;
        float gameTimer;
        int biggestExplosion;
        int biggestExplosionElement;
        int maxChain;

        /// <summary>
        /// Each rolling value is the number currently shown, its flag marks the one counting stage
        /// now running, and its string is what Draw prints.
        /// </summary>
        int rollingScore;
        bool animateScore;
        string sScore = "";

        float rollingTime;
        bool animateTime;
        string sTime = "";
        string sSec = "";

        int rollingExplosion;
        bool animateExplosion;
        string sBiggestExplosion = "";

        /// <summary>
        /// Opacity of the piece icon beside Max Explosion; 0 hides it until chain counting begins.
        /// </summary>
        int pieceAlpha;

        int rollingChain;
        bool animateChain;
        string sMaxChain = "";

        /// <summary>
        /// Set by RollingChain when the last count ends; it reveals the rank and prompt and makes
        /// the next Confirm start the exit.
        /// </summary>
        bool animateDone;

        /// <summary>
        /// Fade amount handed to FadeBackBufferToBlack. exitAnimation makes it grow, and endScreen
        /// stops later Confirm presses from being handled.
        /// </summary>
        int screenAlpha;
        bool exitAnimation;
        bool endScreen;

        Texture2D buttonATexture;

        /// <summary>
        /// Drawn as given, only in Standard and Practice modes.
        /// </summary>
        string rank;

        /// <summary>
        /// Only stores the results. biggestExplosionElement is later used as an index into
        /// GamePlayScreen.pieceTextures in Draw, so it has to be a valid index there.
        /// </summary>
        public WinScreen(float score, float gameTimer, int biggestExplosion, int biggestExplosionElement, int maxChain, string rank)
        {
            this.gameTimer = gameTimer;
            this.score = score;
            this.biggestExplosion = biggestExplosion;
            this.biggestExplosionElement = biggestExplosionElement;
            this.maxChain = maxChain;

            this.rank = rank;
        
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/WinScreen/WinScreenBackground");
            // The background starts 720 pixels above its resting place; backgroundIncrement
            // reaching 720 brings it to y 0.
            backgroundPosition = new Vector2(0, -720);

            boxTexture = content.Load<Texture2D>("Graphics/WinScreen/WinScreenBox");
            // The box starts at x -512 and ends at -512 + 900 = 388. It is centred vertically, and
            // integer division drops half a pixel when the height difference is odd.
            boxPosition = new Vector2(-512, (viewport.Height - boxTexture.Height) / 2);

            buttonATexture = content.Load<Texture2D>("Graphics/WinScreen/ButtonA");
        }

        /// <summary>
        /// Advances the displayed score by one step per call, always choosing a step that stays
        /// below the target, so the count lands exactly on it without overshooting.
        /// </summary>
        private void RollingScore()
        {
            string zeroPadding = "";
            int digits = 7;

            // Convert.ToInt32 rounds to the nearest whole number, with halves going to the even
            // neighbour, so 5432.6 becomes 5433. Storing it back lets the integer counter equal it
            // exactly at the end.
            score = Convert.ToInt32(score);
            

            if (rollingScore < score)
            {
                // The step shrinks as the gap closes. For a score of 5432: 1 to 10 by 1, 20 to 100
                // by 10, 200 to 1000 by 100, then 2000 to 5000 by 1000 while more than 1000 short.
                // Next 5100 to 5400 by 100 while more than 100 short, 5410 to 5430 by 10 while
                // more than 10 short, and finally 5431 and 5432 by 1.
                if (rollingScore < score - 1000)
                {
                    if (rollingScore < 10)
                    {
                        rollingScore++;
                    }
                    else if (rollingScore < 100 && rollingScore >= 10)
                    {
                        rollingScore += 10;
                    }
                    else if (rollingScore < 1000 && rollingScore >= 100 && rollingScore < score - 100)
                    {
                        rollingScore += 100;
                    }
                    else if (rollingScore >= 1000)
                    {
                        rollingScore += 1000;
                    }

                    AudioManager.PlayCue("RollingScore");
                }
                else if (rollingScore < score - 100 && rollingScore >= score - 1000)
                {
                    // Within 1000 of the target the step is capped at 100, and this branch's guard
                    // keeps each step below the target.
                    if (rollingScore < 10)
                    {
                        rollingScore++;
                    }
                    else if (rollingScore < 100 && rollingScore >= 10)
                    {
                        rollingScore += 10;
                    }
                    else if (rollingScore >= 100)
                    {
                        rollingScore += 100;
                    }

                    AudioManager.PlayCue("RollingScore");
                }
                else if (rollingScore < score - 10 && rollingScore >= score - 100)
                {
                    if (rollingScore < 10)
                    {
                        rollingScore++;
                    }
                    else if (rollingScore >= 10)
                    {
                        rollingScore += 10;
                    }

                    AudioManager.PlayCue("RollingScore");
                }
                else
                {
                    rollingScore++;

                    AudioManager.PlayCue("RollingScore");
                }
            }

            sScore = Convert.ToString(rollingScore);

            // Left-pads with zeros to seven digits, so 5432 becomes 0005432; longer numbers are
            // left unpadded.
            for (int i = 0; i < digits - sScore.Length; i++)
            {
                zeroPadding += "0";
            }

            sScore = zeroPadding + sScore;

            zeroPadding = "";

            // Both sides are whole numbers, so exact equality is reached. Update checks
            // animateTime after calling this method, so the time count takes its first step in
            // this same frame.
            if (rollingScore == score)
            {
                animateScore = false;
                animateTime = true;
            }
        }

        /// <summary>
        /// Counts the displayed time up toward gameTimer in steps that shrink from 10 to 1 to 0.1
        /// seconds as the gap closes, then hands off to the explosion count.
        /// </summary>
        private void RollingTime()
        {
            // Endless pads to at least four digits before the point and other modes to three. So
            // 125.3 shows as 0125.3 or 125.3, and 5.2 shows as 0005.2 or 005.2.
            if (MainMenuScreen.gameMode == GameMode.Endless)
            {
                // The text is formatted before the counter advances, so it shows the previous
                // frame's value; the final value is formatted when the stage ends.
                sTime = rollingTime.ToString("#0000.0");
            }
            else
            {
                sTime = rollingTime.ToString("#000.0");
            }

            sSec = "sec";

            // For gameTimer 125.3: 1 to 10 by 1, 20 to 120 by 10 while more than 10 short, 121 to
            // 125 by 1 while more than 1 short, then 125.1 onward by 0.1 until the target is
            // reached.
            if (rollingTime < gameTimer - 10)
            {
                if (rollingTime < 10)
                {
                    rollingTime += 1f;
                }
                else if (rollingTime >= 10)
                {
                    rollingTime += 10f;
                }

                AudioManager.PlayCue("RollingScore");
            }
            else if (rollingTime < gameTimer - 1 && rollingTime >= gameTimer - 10)
            {
                // When the whole time is under 10 seconds the count starts here, stepping by 0.1
                // below one second. For gameTimer 5 that gives 0.1 up to about 1, then 2, 3 and 4,
                // then tenths again.
                if (rollingTime < 1)
                {
                    rollingTime += 0.1f;
                }
                else if (rollingTime >= 1)
                {
                    rollingTime += 1f;
                }

                AudioManager.PlayCue("RollingScore");
            }
            else
            {
                // Each call adds at least 0.1, even when rollingTime already equals gameTimer
                // after a skip; the check below then clamps it back.
                rollingTime += 0.1f;

                AudioManager.PlayCue("RollingScore");
            }

            // Repeated 0.1 float additions are inexact, so the test uses >= and clamps to
            // gameTimer. The text is reformatted here so the final frame shows the exact target
            // instead of the previous step.
            if (rollingTime >= gameTimer)
            {
                rollingTime = gameTimer;
                sTime = rollingTime.ToString(MainMenuScreen.gameMode == GameMode.Endless ? "#0000.0" : "#000.0");
                animateTime = false;
                animateExplosion = true;
            }
        }

        /// <summary>
        /// Counts up by 1 per call and refreshes the text each time; a target of 0 ends on the
        /// first call, showing 0.
        /// </summary>
        private void RollingExplosion()
        {
            if (rollingExplosion < biggestExplosion)
            {
                rollingExplosion++;

                AudioManager.PlayCue("RollingScore");
            }

            sBiggestExplosion = Convert.ToString(rollingExplosion);

            if (rollingExplosion >= biggestExplosion)
            {
                animateExplosion = false;
                animateChain = true;
            }
        }

        /// <summary>
        /// Follows the same pattern as RollingExplosion; finishing sets animateDone, the end of the
        /// pipeline.
        /// </summary>
        private void RollingChain()
        {
            if (rollingChain < maxChain)
            {
                rollingChain++;

                AudioManager.PlayCue("RollingScore");
            }

            sMaxChain = Convert.ToString(rollingChain);

            if (rollingChain >= maxChain)
            {
                animateChain = false;
                animateDone = true;
            }
        }

        /// <summary>
        /// Confirm does nothing until the box has slid in. During counting it skips to the end;
        /// after counting it starts the exit fade once, and endScreen blocks any later press.
        /// </summary>
        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.Confirm))
            {
                if (!endScreen)
                {
                    if (!animateDone)
                    {
                        if (boxSlideDone)
                        {
                            // Skipping sets alpha and every counter to its final value. Each
                            // Rolling method then finds its target met and hands over, and because
                            // Update checks the flags in pipeline order, the whole chain completes
                            // in the next Update call. If score still has a fraction, such as
                            // 5432.7, the cast gives 5432 while RollingScore rounds to 5433, so
                            // one +1 step closes the gap.
                            alpha = 255;
                            rollingScore = (int)score;
                            rollingTime = gameTimer;
                            rollingExplosion = biggestExplosion;
                            rollingChain = maxChain;
                        }
                    }
                    else
                    {
                        exitAnimation = true;
                        endScreen = true;
                    }
                }
            }
        }

        /// <summary>
        /// Advances every animation by one step per call in a fixed order: background slide, box
        /// slide, label fade, whichever counting stage is active, then the exit fade.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // 20 divides 720, so the offset reaches 720 in 36 frames and the equality check fires;
            // a step that did not divide it would never set the flag.
            if (backgroundIncrement < 720)
            {
                backgroundIncrement += 20;

                if (backgroundIncrement == 720)
                {
                    backgroundSlideDone = true;
                }
            }

            if (backgroundSlideDone)
            {
                // Starts only after the background is in place and takes 900 / 20 = 45 frames.
                if (boxIncrement < 900)
                {
                    boxIncrement += 20;

                    if (boxIncrement == 900)
                    {
                        boxSlideDone = true;
                    }
                }
            }

            if (boxSlideDone)
            {
                // Fades labels in by 5 per frame, taking 51 frames to reach 255. animateScore is
                // set on each of these frames, so it is already true when alpha first equals 255.
                if (alpha < 255)
                {
                    alpha += 5;
                    animateScore = true;
                }
            }

            if (alpha == 255)
            {
                if (animateScore)
                {
                    RollingScore();
                }
            }

            // These checks run in pipeline order, so a stage that finishes during this call lets
            // the next stage take its first step in the same call.
            if (animateTime)
            {
                RollingTime();
            }

            if (animateExplosion)
            {
                RollingExplosion();
            }

            if (animateChain)
            {
                // Reveals the piece icon once chain counting starts; the value stays at 255
                // afterwards.
                pieceAlpha = 255;

                RollingChain();
            }

            if (exitAnimation)
            {
                // screenAlpha equals 255 exactly once, after 51 frames, so the branch below runs
                // once even though exitAnimation stays set and the value keeps rising.
                screenAlpha += 5;

                if (screenAlpha == 255)
                {
                    this.ExitScreen();

                    // Standard mode offers the save prompt before stage 15 (before stage 14 on
                    // Easy) and shows the credits from that stage on.
                    if (MainMenuScreen.gameMode == GameMode.Standard)
                    {
                        if (MainMenuScreen.difficulty != Difficulty.Easy)
                        {
                            if (StageData.stage < 15)
                            {
                                this.ScreenManager.AddScreen(new SaveMessagebox("Save Data?"));
                            }
                            else
                            {
                                this.ScreenManager.AddScreen(new CreditsScreen());
                            }
                        }
                        else if (MainMenuScreen.difficulty == Difficulty.Easy)
                        {
                            if (StageData.stage < 14)
                            {
                                this.ScreenManager.AddScreen(new SaveMessagebox("Save Data?"));
                            }
                            else
                            {
                                this.ScreenManager.AddScreen(new CreditsScreen());
                            }
                        }
                    }
                    else if (MainMenuScreen.gameMode == GameMode.Endless)
                    {
                        // The float score is rounded to a whole number before it is stored in
                        // StageData, ahead of the high-score and save calls.
                        StageData.score = Convert.ToInt32(score);
                        StageData.HighScoreEndless();
                        SaveState.SaveEndless();
                        LoadingScreen.Load(ScreenManager, true, new GameScreen[] { new MainMenuScreen() });
                    }
                    else if (MainMenuScreen.gameMode == GameMode.Challenge)
                    {
                        // Only the first challenge flag found true is recorded and saved. With
                        // none set, the time is stored but nothing is saved, and the menu loads
                        // either way.
                        StageData.time = gameTimer;

                        if (MainMenuScreen.challengeOne == true)
                        {
                            StageData.BestTimeChallenge1();
                            SaveState.SaveChallengeOne();
                        }
                        else if (MainMenuScreen.challengeTwo == true)
                        {
                            StageData.BestTimeChallenge2();
                            SaveState.SaveChallengeTwo();
                        }
                        else if (MainMenuScreen.challengeThree == true)
                        {
                            StageData.BestTimeChallenge3();
                            SaveState.SaveChallengeThree();
                        }
                        else if (MainMenuScreen.challengeFour == true)
                        {
                            StageData.BestTimeChallenge4();
                            SaveState.SaveChallengeFour();
                        }
                        else if (MainMenuScreen.challengeFive == true)
                        {
                            StageData.BestTimeChallenge5();
                            SaveState.SaveChallengeFive();
                        }

                        LoadingScreen.Load(ScreenManager, true, new GameScreen[] { new MainMenuScreen() });
                    }
                    else if (MainMenuScreen.gameMode == GameMode.Practice)
                    {
                        // Practice adds the main menu directly instead of going through
                        // LoadingScreen.
                        this.ScreenManager.AddScreen(new MainMenuScreen());
                    }
                   
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Redraws the whole screen each frame from current state and changes none of it, so what
        /// it shows depends only on what Update and HandleInput have set.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            // NonPremultiplied blending treats each Color's alpha as straight transparency. That
            // is how alpha, pieceAlpha and the half-alpha shadow colors below fade their layers.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Y goes from -720 to 0 as backgroundIncrement rises, and the box below goes from x
            // -512 to 388.
            spriteBatch.Draw(backgroundTexture, new Vector2(backgroundPosition.X, backgroundPosition.Y + backgroundIncrement), Color.White);

            spriteBatch.Draw(boxTexture, new Vector2(boxPosition.X + boxIncrement, boxPosition.Y), Color.White);

            //Score
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Score", new Vector2(419, 119), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            // Labels are built in layers. Black copies offset one pixel up-left and down-right
            // outline the text, and eight grey copies stepped one pixel diagonally at half alpha
            // form a drop shadow. A white fill and a second font at alpha / 2.5 (102 at full
            // alpha) go on top. The f suffix makes 14 / 36f a float of about 0.39 instead of
            // integer 0.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Score", new Vector2(421, 121), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);

            for (int i = 1; i <= 8; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Score", new Vector2(421 + i, 121 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            }
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Score", new Vector2(420, 120), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFont, "Score", new Vector2(420, 120), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);

            // Values use the same layering with fixed opacity rather than alpha. They stay
            // invisible at first only because their strings start empty until the Rolling methods
            // fill them.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sScore, new Vector2(699, 119), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sScore, new Vector2(701, 121), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            for (int i = 1; i <= 8; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, sScore, new Vector2(701 + i, 121 + i), new Color(64, 64, 64, 128), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            }
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sScore, new Vector2(700, 120), Color.White, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFont, sScore, new Vector2(700, 120), new Color(255, 255, 255, 102), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);

            //Time
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Time", new Vector2(419, 219), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Time", new Vector2(421, 221), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            for (int i = 0; i < 8; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Time", new Vector2(421 + i, 221 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            }
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Time", new Vector2(420, 220), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFont, "Time", new Vector2(420, 220), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);


            // The time row appends the unit, as in 125.3sec.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sTime + sSec, new Vector2(699, 219), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sTime + sSec, new Vector2(701, 221), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            for (int i = 1; i <= 8; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, sTime + sSec, new Vector2(701 + i, 221 + i), new Color(64, 64, 64, 128), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            }
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sTime + sSec, new Vector2(700, 220), Color.White, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFont, sTime + sSec, new Vector2(700, 220), new Color(255, 255, 255, 102), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);

            //BiggestExplosion
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Max Explosion", new Vector2(419, 319), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Max Explosion", new Vector2(421, 321), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            for (int i = 0; i < 8; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Max Explosion", new Vector2(421 + i, 321 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            }
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Max Explosion", new Vector2(420, 320), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFont, "Max Explosion", new Vector2(420, 320), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sBiggestExplosion, new Vector2(699, 319), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sBiggestExplosion, new Vector2(701, 321), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            for (int i = 1; i <= 8; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, sBiggestExplosion, new Vector2(701 + i, 321 + i), new Color(64, 64, 64, 128), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            }
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sBiggestExplosion, new Vector2(700, 320), Color.White, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFont, sBiggestExplosion, new Vector2(700, 320), new Color(255, 255, 255, 102), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);

            // Drawn with pieceAlpha, so the icon stays transparent until chain counting starts.
            spriteBatch.Draw(GamePlayScreen.pieceTextures[biggestExplosionElement], new Vector2(800, 330), new Color(255, 255, 255, pieceAlpha));

            //MaxChain
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Max Chain", new Vector2(419, 419), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Max Chain", new Vector2(421, 421), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            for (int i = 0; i < 8; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Max Chain", new Vector2(421 + i, 421 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            }
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Max Chain", new Vector2(420, 420), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFont, "Max Chain", new Vector2(420, 420), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sMaxChain, new Vector2(699, 419), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sMaxChain, new Vector2(701, 421), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            for (int i = 1; i <= 8; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, sMaxChain, new Vector2(701 + i, 421 + i), new Color(64, 64, 64, 128), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            }
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, sMaxChain, new Vector2(700, 420), Color.White, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFont, sMaxChain, new Vector2(700, 420), new Color(255, 255, 255, 102), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);

            //Rank
            if (MainMenuScreen.gameMode == GameMode.Standard || MainMenuScreen.gameMode == GameMode.Practice)
            {
                // The Rank row appears only in Standard and Practice modes.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Rank", new Vector2(419, 519), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Rank", new Vector2(421, 521), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
                for (int i = 0; i < 8; i++)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Rank", new Vector2(421 + i, 521 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
                }
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Rank", new Vector2(420, 520), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFont, "Rank", new Vector2(420, 520), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
            }

            // The rank value and the prompt appear only once counting is done, which is also when
            // Confirm starts the exit.
            if (animateDone)
            {
                if (MainMenuScreen.gameMode == GameMode.Standard || MainMenuScreen.gameMode == GameMode.Practice)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, rank, new Vector2(699, 519), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, rank, new Vector2(701, 521), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
                    for (int i = 1; i <= 8; i++)
                    {
                        spriteBatch.DrawString(Fonts.WinScreenFontWhite, rank, new Vector2(701 + i, 521 + i), new Color(64, 64, 64, 128), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
                    }
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, rank, new Vector2(700, 520), Color.White, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
                    spriteBatch.DrawString(Fonts.WinScreenFont, rank, new Vector2(700, 520), new Color(255, 255, 255, 102), 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
                }

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Press", new Vector2(450, 645), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "to Continue", new Vector2(630, 645), Color.Black, 0, Vector2.Zero, 14 / 36f, SpriteEffects.None, 0);
                // The button icon sits between the two words at three-quarter size.
                spriteBatch.Draw(buttonATexture, new Vector2(555, 645), null, Color.White, 0, new Vector2(0, 0), 0.75f, SpriteEffects.None, 0f);
            }

            spriteBatch.End();

            // screenAlpha stays 0 until Confirm starts the exit, then rises by 5 per Update call.
            ScreenManager.FadeBackBufferToBlack(screenAlpha);
        }
    }
}
