/*
 * Shows a win or lose banner over a finished gameplay screen, then on confirm picks what comes
 * next. Update slides the banner down from -600 in steps of 15, and it works out the rank on a
 * win. Once the banner is in place it sets transitionOff, and HandleInput does nothing until then.
 * Depending on the game mode, HandleInput either swaps the gameplay screen for a win or retry
 * screen, or resets the gameplay screen for the next endless stage. The static gameOver, gameMode
 * and StageData.stage values decide every branch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Acupwnture
{   
    /// <summary>
    /// Clean up and end screen for GamePlayScreen used to determine if the
    /// player won or lost the game.
    /// </summary>
    public class GamePlayCleanUpScreen : GameScreen
    {
        /// <summary>
        /// Becomes true only when the active banner reaches height 0; until then confirm presses
        /// are ignored.
        /// </summary>
        bool transitionOff;
        string winString;
        string loseString;
        /// <summary>
        /// Both heights start at -600 and move 15 per update, so the moving one hits exactly 0
        /// after 40 updates; the == 0 checks depend on -600 being a multiple of 15.
        /// </summary>
        int winHeight;
        int loseHeight;
        Vector2 textSize;
        /// <summary>
        /// Stays empty unless CalculateRank runs on a win, and is only passed on to WinScreen in
        /// Standard and Practice modes.
        /// </summary>
        string rank = "";
        /// <summary>
        /// The gameplay screen being finished: its stats are read here, and in Endless mode its
        /// state is reset for the next stage.
        /// </summary>
        GamePlayScreen screen;
        Random random;

        /// <summary>
        /// Initializes the clean up screen for the given gameplay screen
        /// </summary>
        public GamePlayCleanUpScreen(GamePlayScreen screen)
        {   
            // Shown on top of the gameplay screen, which stays in the screen list until
            // HandleInput removes it.
            this.IsPopup = true;
            this.transitionOff = false;
            // The banner that doesn't match gameOver never moves, so it stays 600 pixels above its
            // centred spot.
            this.winHeight = -600;
            this.loseHeight = -600;
            // Used only to pick the next endless attack and music, each from 0 to 4.
            this.random = new Random();
            this.screen = screen;
        }

        /// <summary>
        /// Calculates the player's rank based on the circumstances of a
        /// win/loss state
        /// </summary>
        private void CalculateRank()
        {
            // The rank comes from four terms built from the gameplay screen's stats.
            float totalRequirements = 0;
            float scoreMod = 0;
            double chainCalc = 0;
            int biggestExplode = 0;
            float enemymod = 0;
            float rankModifier = 0;

            // The sum runs over five bars, the same count used for the endless resets below.
            for (int i = 0; i < 5; i++)
            {
                totalRequirements += screen.bars.stageRequirements[i];
            }

            // Score is scaled by the total requirement, e.g. score 2000 with requirements summing
            // to 50 gives 2000 / 50 / 4 = 10.
            scoreMod = screen.Score / totalRequirements / 4f;
            // Cubing makes the chain term dominate: a max chain of 5 alone adds 125.
            chainCalc = Math.Pow(screen.MaxChain, 3);
            biggestExplode = screen.BiggestExplosion * 2;
            // A lower EnemyTimer earns more, and a timer above 180 makes this term negative; e.g.
            // timer 60 with total 50 gives 120 * 50 / 100 = 60.
            enemymod = (180 - screen.EnemyTimer) * totalRequirements / 100;
            // Continuing the example with a biggest explosion of 8: 10 + 125 + 16 + 60 = 211,
            // which falls in the Noble band.
            rankModifier = scoreMod + (float)chainCalc + (float)biggestExplode + enemymod;

            // A value of exactly 100 matches no band, so rank keeps its current value.
            if (rankModifier < 100)
            {
                rank = "Peasant";
            }

            else if (rankModifier > 100 && rankModifier <= 175)
            {
                rank = "Citizen";
            }

            else if (rankModifier > 175 && rankModifier <= 250)
            {
                rank = "Noble";
            }

            else if (rankModifier > 250 && rankModifier <= 300)
            {
                rank = "Warlord";
            }

            else if (rankModifier > 300)
            {
                rank = "Emperor";
            }
        }

        /// <summary>
        /// Handles user input. Pressing the action key (ENTER or A) transitions to the next screen.
        /// </summary>    
        public override void HandleInput()
        {
            // Ignore holding down the action button
            if (InputManager.IsActionTriggered(InputManager.Action.Confirm) && transitionOff)
            {
                // The cleanup screen exits first; the branches below then decide what replaces or
                // continues the gameplay screen.
                this.ExitScreen();
                if (MainMenuScreen.gameMode == GameMode.Standard || MainMenuScreen.gameMode == GameMode.Practice)
                {
                    // A win in Standard or Practice carries the computed rank into WinScreen.
                    if (GamePlayScreen.gameOver == false)
                    {
                        this.ScreenManager.RemoveScreen(screen);
                        this.ScreenManager.AddScreen(new WinScreen(screen.Score, screen.GameTimer, screen.BiggestExplosion, screen.BiggestExplosionElement, screen.MaxChain, rank));
                    }

                    else if (GamePlayScreen.gameOver == true)
                    {
                        // A loss removes gameplay and offers a retry.
                        this.ScreenManager.RemoveScreen(screen);
                        this.ScreenManager.AddScreen(new RetryScreen());
                    }

                }

                else if (MainMenuScreen.gameMode == GameMode.Endless)
                {
                    if (GamePlayScreen.gameOver == false)
                    {
                        // For stages up to 19, the same gameplay screen goes on to the next stage
                        // with harder settings instead of being replaced.
                        if (StageData.stage <= 19)
                        {
                            for (int i = 0; i < 5; i++)
                            {
                                // Each of the five bars needs 4 more pieces, and this stage's
                                // piece counts start over.
                                screen.bars.stageRequirements[i] = screen.bars.stageRequirements[i] + 4;
                                screen.pieceCounter[i] = 0;
                            }

                            // The freeze modifier drops by 0.1 per stage and is copied to all five
                            // bars.
                            StageData.freezeTimerModifierEndless -= .1f;
                            for (int i = 0; i < 5; i++)
                            {
                                screen.bars.timerModifer[i] = 1 * StageData.freezeTimerModifierEndless;
                            }
                            screen.failsafeModifier += 4;
                            // Clear the enemy timer, tier flags, attack triggers and tier scales
                            // so the next stage starts fresh.
                            screen.EnemyTimer = 0;
                            screen.TierOne = false;
                            screen.TierTwo = false;
                            screen.TierThree = false;
                            screen.attackTriggered1 = false;
                            screen.attackTriggered2 = false;
                            screen.TierOneScale = 0;
                            screen.TierTwoScale = 0;
                            screen.TierThreeScale = 0;
                            screen.TopAlpha = 255;
                            // Stage is incremented before ReinitializeEndless, so the reinitialise
                            // sees the new stage number.
                            StageData.stage++;
                            screen.barRoll = true;
                            screen.ReinitializeEndless();
                            StageData.randomAttack = random.Next(0, 5);
                            StageData.randomMusic = random.Next(0, 5);
                        }
                        else if (StageData.stage > 19 && StageData.stage < 29)
                        {
                            for (int i = 0; i < 5; i++)
                            {
                                screen.bars.stageRequirements[i] = screen.bars.stageRequirements[i] + 4;
                                screen.pieceCounter[i] = 0;
                            }
                            StageData.freezeTimerModifierEndless = 0f;
                            for (int i = 0; i < 5; i++)
                            {
                                screen.bars.timerModifer[i] = 1 * StageData.freezeTimerModifierEndless;
                            }
                            screen.failsafeModifier += 4;
                            screen.EnemyTimer = 0;
                            screen.TierOne = false;
                            screen.TierTwo = false;
                            screen.TierThree = false;
                            screen.attackTriggered1 = false;
                            screen.attackTriggered2 = false;
                            screen.TierOneScale = 0;
                            screen.TierTwoScale = 0;
                            screen.TierThreeScale = 0;
                            screen.TopAlpha = 255;
                            StageData.stage++;
                            screen.barRoll = true;
                            screen.ReinitializeEndless();
                            StageData.randomAttack = random.Next(0, 5);
                            StageData.randomMusic = random.Next(0, 5);
                        }
                        else if (StageData.stage == 29)
                        {
                            this.ScreenManager.RemoveScreen(screen);
                            this.ScreenManager.AddScreen(new WinScreen(screen.Score, screen.GameTimer, screen.BiggestExplosion, screen.BiggestExplosionElement, screen.MaxChain, ""));
                        }
                    }

                    else if (GamePlayScreen.gameOver == true)
                    {
                        // An endless loss still goes to WinScreen, not RetryScreen, so the run's
                        // stats are shown.
                        this.ScreenManager.RemoveScreen(screen);
                        this.ScreenManager.AddScreen(new WinScreen(screen.Score, screen.GameTimer, screen.BiggestExplosion, screen.BiggestExplosionElement, screen.MaxChain, ""));
                    }
                }

                else if (MainMenuScreen.gameMode == GameMode.Challenge)
                {
                    // Challenge mode ends the session either way: WinScreen on a win, RetryScreen
                    // on a loss.
                    if (GamePlayScreen.gameOver == false)
                    {
                        this.ScreenManager.RemoveScreen(screen);
                        this.ScreenManager.AddScreen(new WinScreen(screen.Score, screen.GameTimer, screen.BiggestExplosion, screen.BiggestExplosionElement, screen.MaxChain, ""));
                    }

                    else if (GamePlayScreen.gameOver == true)
                    {
                        this.ScreenManager.RemoveScreen(screen);
                        this.ScreenManager.AddScreen(new RetryScreen());
                    }
                }

            }

            // The base handler runs on every call, whether or not confirm was acted on.
            base.HandleInput();
        }
        /// <summary>
        /// Updates Win/Lose screen transitions
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            //Get viewport dimensions for drawing later
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // gameOver false means a win, so only winHeight moves and the rank is computed.
            if (GamePlayScreen.gameOver == false)
            {   
                //if the game is in (you win) state, transition win text onscreen
                if (transitionOff == false)
                {
                    // 15 pixels per update; with the -600 start this takes 40 updates.
                    winHeight += 15;
                    if (winHeight == 0)
                    {
                        // Runs exactly once, at the moment the banner lands, so the rank is ready
                        // before confirm is accepted.
                        CalculateRank();
                        transitionOff = true;
                    }
                }
            }

            else if (transitionOff == false)
                {   
                    //if the game is in (you lose) state, transition lose text onscreen
                    loseHeight += 15;
                    // The lose path sets no rank, since rank is only passed to WinScreen.
                    if (loseHeight == 0)
                    {
                        transitionOff = true;
                    }
                }   
                //Book keeping
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        
        /// <summary>
        /// Draws (you win) and (you lose) text onto screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            //Create spriteBatch and get viewport dimensions for drawing later
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // The banner text is chosen again every frame from the mode and live stats.
            if (MainMenuScreen.gameMode == GameMode.Standard)
            {
                // In Standard mode, an EnemyTimer of 90 or less gives the alternate win and lose
                // texts.
                if (screen.EnemyTimer <= 90)
                {
                    winString = "Hacker!!!";
                    loseString = "Oops...";
                }

                else if (screen.EnemyTimer > 90)
                {
                    winString = "Win!!!";
                    loseString = "AcuPwned!!!";
                }
            }

            else if (MainMenuScreen.gameMode == GameMode.Endless)
            {
                if (StageData.stage < 29)
                {
                    // Shows stage + 1, e.g. stage 4 reads "Level 5 Complete".
                    winString = "Level " + Convert.ToString(StageData.stage + 1) + " Complete";
                    loseString = "Game Over";
                }

                else if (StageData.stage == 29)
                {
                    winString = "Impossible!";
                    loseString = "Game Over";
                }
            }

            else if (MainMenuScreen.gameMode == GameMode.Challenge)
            {
                winString = "Challenge Complete";
                loseString = "Game Over";
            }

            else if (MainMenuScreen.gameMode == GameMode.Practice)
            {
                winString = "Level Complete";
                loseString = "Game Over";
            }

            // NonPremultiplied blending lets the overlay with alpha 140 blend straight over the
            // white text.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Only the active string is measured, and that size centres both strings on a fixed
            // 1280x720 layout.
            if (GamePlayScreen.gameOver == true)
            {
                textSize = Fonts.WinScreenFontWhite.MeasureString(loseString);
            }

            else if (GamePlayScreen.gameOver == false)
            {
                textSize = Fonts.WinScreenFontWhite.MeasureString(winString);
            }

            //Draw a dark border around the text
            for (int i = -6; i <= 6; i++)
            {
                // Offsets 4 to 6 in both directions draw the outer grey ring, six passes in all;
                // offset i moves x and y together by i/2 pixels.
                if (i < -3 || i > 3)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, winString, new Vector2((1280 - textSize.X + i) / 2, ((720 - textSize.Y + i) / 2) + winHeight), new Color(64, 64, 64));
                }
            }
            // Offsets -3 to 3 draw the inner black outline over the grey, so the outline goes grey
            // on the outside and black nearer the letters.
            for (int i = -3; i <= 3; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, winString, new Vector2((1280 - textSize.X + i) / 2, ((720 - textSize.Y + i) / 2) + winHeight), Color.Black);
            }

            //Draw actual text
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, winString, new Vector2((1280 - textSize.X) / 2, ((720 - textSize.Y) / 2) + winHeight), Color.White);
            // A second font at alpha 140 is layered over the white pass at the same position.
            spriteBatch.DrawString(Fonts.WinScreenFont, winString, new Vector2((1280 - textSize.X) / 2, ((720 - textSize.Y) / 2) + winHeight), new Color(255, 255, 255, 140));

            //Draw a dark border around the text
            for (int i = -6; i <= 6; i++)
            {
                // The lose banner uses the same outline passes, offset by loseHeight instead.
                if (i < -3 || i > 3)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, loseString, new Vector2((1280 - textSize.X + i) / 2, ((720 - textSize.Y + i) / 2) + loseHeight), new Color(64, 64, 64));
                }
            }
            for (int i = -3; i <= 3; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, loseString, new Vector2((1280 - textSize.X + i) / 2, ((720 - textSize.Y + i) / 2) + loseHeight), Color.Black);
            }

            //Draw actual text
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, loseString, new Vector2((1280 - textSize.X) / 2, ((720 - textSize.Y) / 2) + loseHeight), Color.White);
            // The overlay is drawn last for the lose string, so it lands above its outline.
            spriteBatch.DrawString(Fonts.WinScreenFont, loseString, new Vector2((1280 - textSize.X) / 2, ((720 - textSize.Y) / 2) + loseHeight), new Color(255, 255, 255, 140));
            // Ends the batch before base.Draw so the base drawing runs outside it.
            spriteBatch.End();

            //Book keeping
            base.Draw(gameTime);
        }
    }
}
