/*
 * Runs a timed challenge as a game-play screen. The constructor scales five stage bar requirements
 * and five freeze-timer multipliers by the shared StageData modifiers, and LoadContent loads and
 * places the background, grid and next-box textures. Update advances the puzzle only while the
 * game is not over and the screen is active: it queues the music once, then, while no animation
 * plays, moves timers and the falling piece each frame. Every twelfth of a second it also runs the
 * grid pipeline of dropping, swapping, linking, failsafe, scoring and explosions. Draw layers the
 * scene in call order, and most of the state it reads lives in the GamePlayScreen base.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// The stage and timer tables are built in the constructor, so they reflect the StageData
    /// modifiers at the moment the screen is created; a later change to those statics does not
    /// touch an existing screen.
    /// </summary>
    public class ChallengeFive : GamePlayScreen
    {
        public ChallengeFive()
            : base()
        {
            // Each of the five stages starts at 60 and is then scaled, so a stageModifier of .8
            // gives 48 per stage and 1.2 gives 72. StageData.CalculateStageModifier has to run
            // before this constructor; a static float never assigned is 0, which would make every
            // requirement 0.
            bars.stageRequirements = new float[5] { 60, 60, 60, 60, 60 };

            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.stageModifier;
            }

            // modifies the timers
            bars.timerModifer = new float[5] { .5f, 1.5f, 1.0f, .75f, 1.25f };

            // Each multiplier is scaled in place, so with freezeTimerModifier 2 the table becomes
            // {1, 3, 2, 1.5, 2.5}.
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] *= StageData.freezeTimerModifier;
            }
        }

        // load the background, grid and next box textures
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            Viewport view = this.ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>(@"Graphics/WinScreen/WinScreenBackground");
            // The background is anchored to the bottom-right corner. A texture larger than the
            // viewport gets a negative offset and is cropped on the left and top; a 1400-wide
            // texture on a 1280 viewport starts at x = -120.
            backgroundPosition = new Vector2(view.Width - backgroundTexture.Width, view.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EndlessGrid");
            // The division is integer division on ints before the Vector2 is built, so an odd
            // leftover pixel is dropped: (1280 - 561) / 2 gives 359.
            gridPosition = new Vector2((((view.Width - gridTexture.Width) / 2)), (((view.Height - gridTexture.Height) / 2)));

            nextBoxTexture = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EndlessNextBox");

            base.LoadContent();
        }

        // updates the screen
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Once gameOver is set, nothing below runs, including base.Update, so the screen stays
            // on its last state.
            if (!gameOver)
            {
                if (IsActive)
                {
                    if (!musicQueued)
                    {
                        // Time only accumulates until the music is queued; after that this block
                        // is skipped for the life of the screen.
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        if (musicTimer > .2f)
                        {
                            // The flag is set before pushing so the four tracks are queued exactly
                            // once, 0.2 s after the first active frame.
                            musicQueued = true;
                            AudioManager.PushMusic("DualMetalFour");
                            AudioManager.PushMusic("DualMetalThree");
                            AudioManager.PushMusic("DualMetalTwo");
                            AudioManager.PushMusic("MetalOne");
                            musicTimer = 0;
                        }
                    }

                    // While an animation state is set, no timers advance and the piece does not
                    // move; only the music step and base.Update run.
                    if (AnimationState == Animation.None)
                    {
                        float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        ConvertFreeze();

                        ///
                        /// decide which timers to progress
                        ///
                        if (timerFreeze == 0)
                        {
                            // The enemy timer advances only when no freeze seconds remain. A
                            // negative timerFreeze matches neither branch, so both the enemy timer
                            // and the freeze countdown stop.
                            enemyTimer += elapsedTime;
                        }
                        else if (timerFreeze > 0)
                        {
                            // Frozen time is counted in whole seconds. Each second removes one
                            // from both timerFreeze and rollingFreeze, and second is reset to 0
                            // rather than reduced by 1, so any overshoot is dropped: at 60 fps,
                            // 1.008 s becomes 0, not 0.008.
                            second += elapsedTime;

                            if (second >= 1)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }

                        // The failsafe timer runs whether or not a freeze is active.
                        failSafe.FailsafeTimer += elapsedTime;

                        // makes failsafe wait an additional 15 seconds before being allowed to trigger again
                        if (failSafe.TriggerCooldown == true && failSafe.FailsafeCooldown < 15)
                        {
                            // The cooldown grows only while TriggerCooldown is set. The else
                            // branch runs every other frame, so once the cooldown reaches 15 s the
                            // flag clears and the count returns to 0, and with the flag clear the
                            // count is held at 0.
                            failSafe.FailsafeCooldown += elapsedTime;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }

                        // DetectCollision sets the piece collision flags that choose among the
                        // three branches below.
                        DetectCollision();
                        // if current piece collides with the bottom
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            // check to see if keys are pressed
                            if (pieceHold <= .3f)
                            {
                                // if keys are pressed, nullify the pieceHold
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) || InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (piece.BottomCollision == false)
                                    {
                                        pieceHold = 0;
                                    }
                                }
                                else
                                {
                                    // The piece rests on the bottom and pieceHold grows with frame
                                    // time. Once it passes 0.3 s, the next frame takes the else
                                    // branch and locks the piece.
                                    pieceHold += elapsedTime;
                                }
                            }
                            // if keys are not pressed, stop the piece
                            else
                            {
                                // holdCollision makes the following frame take the write branch,
                                // where the piece is committed to the grid.
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0;
                            }
                        }
                        // if the collision was held and a key is pressed, return the piece status to normal
                        else if ((piece.BottomCollision && holdCollision) || (piece.HardBottomCollision))
                        {
                            // allow the timer to be set
                            setTimer = true;
                            // allow the chain multiplier to reset
                            chainMult = 1;
                            // Landing a piece ends any chain, so the multiplier and chain count
                            // restart at 1 and 0.
                            chain = 0;
                            // write the piece to the drop grid
                            WritePieceToGrid();
                            // allow the split hold to trigger again
                            splitHold = false;
                            // splitHold is cleared first so HoldGemOnSplit can set it again for
                            // the new landing.
                            HoldGemOnSplit();
                            // allow the pieces to swap/ explode
                            holdPiece = true;
                            // allow the collision to register again
                            holdCollision = false;
                            // HardBottomCollision is cleared here so the same landing is not
                            // written a second time on the next frame.
                            piece.HardBottomCollision = false;
                        }
                        // if the collision is not detected, slide down
                        else
                        {
                            // The piece falls a fixed 1/60 row per frame, whatever the elapsed
                            // time, so fall speed follows frame rate: at 60 fps it moves one row
                            // per second.
                            piece.positionRow += .016666668f;
                        }

                        // timer that trigger gem dropping
                        dropTime += elapsedTime;
                        // The pipeline runs at most once per frame, about every fifth frame at 60
                        // fps. dropTime is only reset in the no-animation branch, so after an
                        // animation the pipeline runs again on the first free frame.
                        if (dropTime > 1f / 12f)
                        {
                            DropPieces();

                            // regardless of gems dropped, check to see if swap is available
                            CheckSwap();

                            // set the timers of any gems that were swapped or fell
                            if (setTimer)
                            {
                                // Swapped or fallen gems are written to the grid before their
                                // timers are reset, and setTimer is cleared so this happens once
                                // per landing.
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }

                            // move any used/included gems to a linker grid
                            Linkers();

                            // process failsafe
                            pieceToBreak = FailsafePieceToBreak();
                            // FailsafePieceToBreak returns -1 when there is nothing to break.
                            if (pieceToBreak != -1)
                            {
                                FailsafeBreak(pieceToBreak);
                            }
                            NewFailSafe();

                            // Freeze, score, bars, biggest explosion, enemy timer and piece
                            // animation are processed in this order on every pipeline tick,
                            // whether or not gems moved.
                            ProcessFreeze();
                            ProcessScore();
                            ProcessBars();
                            ProcessBiggestExplosion();
                            TrackEnemyTimer();
                            PieceAnimator();

                            if (animatePiece || animateGem)
                            {
                                // Setting the animation state halts the per-frame block on later
                                // frames until AnimationState returns to None.
                                AnimationState = Animation.Piece;
                            }
                            else
                            {
                                // find any explosions
                                FindExplosions();

                                if (explosionFound)
                                {
                                    gemDropped = false;
                                    Gem();
                                    // gemDropped is cleared before the explosion step so the check
                                    // below sees only drops from this pass.
                                    DropGem(FindMaxValue());

                                    // check to see if there are any swaps
                                    if (!gemDropped)
                                    {
                                        // Swaps are looked for only when the explosion dropped no
                                        // gems.
                                        CheckSwap();

                                        // if there is a swap, reset the chain
                                        if (isSwapped)
                                        {
                                            explosionFound = false;
                                            timerDefault = 0;
                                            // Each swap that follows an explosion extends the
                                            // chain, so the multiplier goes 1, 1.5, 2.25, 3.375;
                                            // MaxChain keeps the longest chain reached.
                                            chainMult *= 1.5f;
                                            chain++;
                                            if (chain > MaxChain)
                                            {
                                                MaxChain = chain;
                                            }
                                            WriteGemsToGrid();
                                            ResetTimer();
                                            // timerDefault is 0 while ResetTimer runs here and is
                                            // 5 afterwards, for later resets.
                                            timerDefault = 5;
                                        }
                                    }

                                    // The gem counter and drop grid are cleared after every
                                    // explosion pass, whether or not a swap followed.
                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }

                                // if there are no explosions, a swap has happened and a piece is held
                                if (!explosionFound && isSwapped && holdPiece)
                                {
                                    // wait while any gem timer in the grid is still at zero
                                    bool gemsPending = false;
                                    // A zero in timerGrid counts as a gem still pending. The scan
                                    // stops at the first zero, and the next piece is held back
                                    // while any is found.
                                    for (int i = 0; i < GridHeight && !gemsPending; i++)
                                    {
                                        for (int j = 0; j < GridWidth; j++)
                                        {
                                            if (timerGrid[i, j] == 0)
                                            {
                                                gemsPending = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (!gemsPending && !splitHold)
                                    {
                                        // HoldGemOnSplit may set splitHold; when it does, the grid
                                        // is scanned again before the piece is released.
                                        HoldGemOnSplit();
                                        if (splitHold == true)
                                        {
                                            for (int i = 0; i < GridHeight && !gemsPending; i++)
                                            {
                                                for (int j = 0; j < GridWidth; j++)
                                                {
                                                    if (timerGrid[i, j] == 0)
                                                    {
                                                        gemsPending = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The current or failsafe piece is handed on only when no gem
                                    // timer is zero and splitHold is set.
                                    if (!gemsPending)
                                    {
                                        if (failSafe.FailsafeEnabled == false && splitHold == true)
                                        {
                                            // Freeze is added once if any entry of piecesBroken is
                                            // positive, and then every entry is cleared; {0, 2, 0}
                                            // gives one CalculateFreeze and leaves {0, 0, 0}.
                                            for (int i = 0; i < piecesBroken.Length; i++)
                                            {
                                                if (piecesBroken[i] > 0)
                                                {
                                                    freeze = CalculateFreeze();
                                                    timerFreeze += freeze;
                                                    freeze = 0;

                                                    for (int j = 0; j < piecesBroken.Length; j++)
                                                    {
                                                        piecesBroken[j] = 0;
                                                    }
                                                    break;
                                                }
                                            }

                                            // GameOver is checked only when WinCondition has not
                                            // set winCondition, and the next piece is moved in
                                            // only if neither ended the game.
                                            WinCondition();
                                            if (!winCondition)
                                            {
                                                GameOver();
                                            }

                                            if (!gameOver)
                                            {
                                                ChainAmount();
                                                piece.MoveToCurrent();
                                                holdPiece = false;
                                            }

                                        }

                                        else if (failSafe.FailsafeEnabled == true && splitHold == true)
                                        {
                                            // In the failsafe path, the failsafe piece becomes
                                            // current and the failsafe is switched off so it is
                                            // not reused.
                                            piece.MoveFailsafeToCurrent();
                                            holdPiece = false;
                                            failSafe.FailsafeEnabled = false;
                                        }
                                    }
                                }

                                // Reached only when no animation started, so the next pipeline
                                // tick waits another twelfth of a second.
                                dropTime = 0;
                            }
                        }
                    }
                }

                // base.Update runs even when the screen is inactive, but not after game over.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // everything is drawn in order of layers
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            // draws the grid and orb backgrounds
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            // draws the current and failsafe pieces
            piece.Draw(this, gameTime);

            // draws the top background
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            // A 280 by 40 strip at x 500 is redrawn from the background and from the grid texture,
            // taken from source x 16, to cover pieces above the grid.
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            // draws the gem animations
            GemAnimation(gameTime, spriteBatch);

            // draws the background back on top of the gem animations to hide a white line from appearing offscreen
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            // draws the chain number
            Vector2 chainSize = (Fonts.WinScreenFontWhite.MeasureString(chainAmount) * .5833333f);
            // The chain text is measured at the same .5833333 scale it is drawn with and centred
            // on a fixed 1280 width. Two black copies offset one pixel up-left and down-right form
            // an outline under it.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2(((1280 - chainSize.X) / 2) - 1, 599), Color.Black, 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2(((1280 - chainSize.X) / 2) + 1, 601), Color.Black, 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0);

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2(((1280 - chainSize.X) / 2), 600), Color.White, 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0);
            // A second font at half alpha is laid over the white text at the same spot.
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2(((1280 - chainSize.X) / 2), 600), new Color(255, 255, 255, 128), 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0);

            spriteBatch.End();

            // base.Draw runs after this batch ends, so whatever it draws follows the scene above.
            base.Draw(gameTime);
        }
    }
}
