/*
 * Runs a space-themed stage on top of the shared gameplay loop, adding a two-tier attack that
 * plays when tierOne and then tierTwo become true. The constructor scales the five bar
 * requirements and timer modifiers from StageData. Each active update moves the falling piece, and
 * every 1/12 second a drop cycle runs gravity, swaps, gem timers, failsafe, scoring and explosions
 * before the next piece is released. Tier one shrinks pieceScale and relabels the next two pieces
 * to 5. Tier two shrinks the grid's 5 cells, clears them with DrainSpace and takes their count off
 * the selected element's bar. blackholeFound then runs a gem drop before play resumes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Acupwnture
{
    public class SpaceGamePlayScreen : GamePlayScreen
    {
        /// <summary>
        /// Makes the VoidAttack cue play once per attack; the tier-one attack clears it when it
        /// finishes.
        /// </summary>
        bool spacePlayed;
        /// <summary>
        /// Set when the tier-two payout ends and cleared once the gem drop that follows reports
        /// isSwapped.
        /// </summary>
        bool blackholeFound;

        /// <summary>
        /// Percentage used by the tier-one attack, reset to 100 when it reaches 0; being static,
        /// one value is shared by every instance.
        /// </summary>
        public static int pieceScale = 100;
        /// <summary>
        /// Draw scale, in percent, of grid cells holding 5; the tier-two attack lowers it by 2 per
        /// update, so the cells shrink away over 50 updates before DrainSpace runs.
        /// </summary>
        int spaceScale = 100;

        /// <summary>
        /// Cells removed by DrainSpace that are still to be taken off the selected element's bar,
        /// one per payout step.
        /// </summary>
        int spaceCounter;
        /// <summary>
        /// Frame count pacing the payout: it counts 0, 1, 2 and acts on the fourth update, at 3, so
        /// there is one step every four updates.
        /// </summary>
        int timeCounter;
        /// <summary>
        /// False while the 5 cells shrink, true after DrainSpace while spaceCounter is paid out.
        /// </summary>
        bool spaceTransition;

        public SpaceGamePlayScreen()
        {
            blackholeFound = false;
            // All five bars start at 80 and are scaled by both modifiers; with a
            // difficultyModifier of 1.5 and a stageModifier of 1.2, each requirement becomes 80
            // times 1.5 times 1.2 = 144.
            bars.stageRequirements = new float[5] { 80.0f, 80.0f, 80.0f, 80.0f, 80.0f };
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.difficultyModifier;
            }

            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.stageModifier;
            }

            // Each timer modifier ends up equal to freezeTimerModifier, since the base value is 1.
            bars.timerModifer = new float[5] { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] *= StageData.freezeTimerModifier;
            }
            // general variables
            attackTriggered1 = false;
            attackTriggered2 = false;
            spacePlayed = false;
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            
            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/SpaceBackGround");
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

            // load all of the general game graphics
            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/SpaceGrid");
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextSpace");

            base.LoadContent();
        }

        /// <summary>
        /// Called once per tier-two attack, when spaceScale has reached 0.
        /// </summary>
        public void DrainSpace()
        {
            for(int i = 0; i < GridHeight; i++)
            {
                for(int j = 0; j < GridWidth; j++)
                {
                    // Each 5 cell is counted into spaceCounter and set to -1, which the drawing
                    // loop skips; the counter adds to any earlier value rather than restarting.
                    if(gridSize[i,j] == 5)
                    {
                        spaceCounter++;
                        gridSize[i, j] = -1;
                    }
                }
            }
        }

        // true while any cell of the timer grid is still empty
        bool IsAnyTimerAtZero()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (timerGrid[i, j] == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (gameOver == false)
            {
                // Fill-in intro: BarRoll runs on every fifth call (barIntervalCounter counts 0 to
                // 4), 15 times in all, so it spans 75 updates; it runs before the IsActive check.
                if (barCounter < 15)
                {
                    if (elementFillPlayed == false)
                    {
                        elementFillPlayed = true;
                        AudioManager.PlayCue("ElementFill");
                    }
                    if (barIntervalCounter == 4)
                    {
                        BarRoll();
                        barCounter++;
                        barIntervalCounter = 0;
                    }
                    else
                    {
                        barIntervalCounter++;
                    }
                }
                if (IsActive == true)
                {
                    // Music is queued once, after 0.2 seconds of active time.
                    if (musicQueued == false)
                    {
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (musicTimer > 0.2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("SpaceTwo");
                            AudioManager.PushMusic("SpaceOne");
                            musicTimer = 0f;
                        }
                    }
                    if (AnimationState == Animation.None)
                    {
                        // Starting the tier-one attack does not end this pass. The rest of the
                        // drop logic still runs this update, and the Space handling below can
                        // start on the same update.
                        if (tierOne == true && attackTriggered1 == false)
                        {
                            AnimationState = Animation.Space;
                            attackTriggered1 = true;
                            spacePiece = true;
                        }

                        float timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

                        ConvertFreeze();

                        // While timerFreeze is positive the enemy timer stops. Instead, each whole
                        // second of accumulated time lowers timerFreeze and rollingFreeze by one,
                        // and second is reset to 0, so any excess past the second is dropped.
                        if (timerFreeze == 0)
                        {
                            enemyTimer += timeElapsed;
                        }
                        else if (timerFreeze > 0)
                        {
                            second += timeElapsed;
                            if (second >= 1)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }
                        failSafe.FailsafeTimer += timeElapsed;

                        // The cooldown grows only while TriggerCooldown is set; once it reaches 15
                        // seconds, both are cleared together.
                        if (failSafe.TriggerCooldown == true && failSafe.FailsafeCooldown < 15)
                        {
                            failSafe.FailsafeCooldown += timeElapsed;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }

                        DetectCollision();

                        // A soft landing gives 0.3 seconds of grace, accumulated only on updates
                        // without a sideways move. After that the cue plays and holdCollision
                        // makes the next update write the piece; a hard landing writes it at once.
                        if (piece.BottomCollision == true && holdCollision == false && piece.HardBottomCollision == false)
                        {
                            if (pieceHold <= 0.3f)
                            {
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) ||
                                    InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (piece.BottomCollision == false)
                                    {
                                        pieceHold = 0.0f;
                                    }
                                }
                                else
                                {
                                    pieceHold += timeElapsed;
                                }
                            }
                            else
                            {
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0;

                            }
                        }
                        else if (piece.BottomCollision == true && holdCollision == true || piece.HardBottomCollision == true)
                        {
                            setTimer = true;

                            // Writing a new piece ends any chain, so chainMult goes back to 1 and
                            // the chain count to 0.
                            chainMult = 1f;
                            chain = 0;
                            WritePieceToGrid();
                            splitHold = false;
                            HoldGemOnSplit();
                            holdPiece = true;
                            holdCollision = false;
                            piece.HardBottomCollision = false;
                        }
                        else
                        {
                            // With no landing, the piece falls 1/60 of a row per update, so one
                            // row takes 60 updates.
                            piece.positionRow += 1 / 60f;
                        }

                        dropTime += timeElapsed;
                        // The drop cycle runs once dropTime passes 1/12 second; dropTime is reset
                        // only at the end of the explosion branch.
                        if (dropTime > 1 / 12f)
                        {
                            DropPieces();
                            //check for, make swap mid gravity!
                            CheckSwap();

                            // determines when to write the new amount of blue gems down and start the gem timer
                            // moved here in case of a swap at the next available position
                            if (setTimer == true)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }

                            Linkers();

                            // -1 means no piece needs a failsafe break.
                            pieceToBreak = FailsafePieceToBreak();
                            if (pieceToBreak != -1)
                            {
                                FailsafeBreak(pieceToBreak);
                            }

                            NewFailSafe();

                            ProcessFreeze();

                            ProcessScore();

                            ProcessBars();

                            ProcessBiggestExplosion();

                            TrackEnemyTimer();

                            PieceAnimator();

                            // Animations pre-empt the rest of the cycle and dropTime is kept, so
                            // the cycle repeats on the first update after the state returns to
                            // None. A pending tier-one attack is re-armed by clearing
                            // attackTriggered1, so the check above fires it again.
                            if (animatePiece == true || animateGem == true)
                            {
                                if (AnimationState == Animation.Space)
                                {
                                    attackTriggered1 = false;
                                }
                                AnimationState = Animation.Piece;
                            }
                            else
                            {
                                bool spaceAttackStarted = false;

                                // check for an explosion at the end of the drop cycle
                                FindExplosions();

                                if (explosionFound == true)
                                {
                                    gemDropped = false;

                                    Gem();

                                    DropGem(FindMaxValue());
                                    if (gemDropped == false)
                                    {
                                        CheckSwap();
                                        if (isSwapped == true)
                                        {
                                            explosionFound = false;

                                            timerDefault = 0;
                                            
                                            // Each chained swap multiplies chainMult by 1.5, so a
                                            // third link gives 1 times 1.5 three times = 3.375;
                                            // MaxChain keeps the longest chain seen.
                                            chainMult *= 1.5f;
                                            chain++;
                                            if(chain > MaxChain)
                                            {
                                                MaxChain = chain;
                                            }
                                            WriteGemsToGrid();
                                            ResetTimer();
                                            timerDefault = 5;

                                        }
                                    }

                                    // The gem count and drop grid are reset after each pass, so
                                    // the next explosion starts from a fresh drop grid.
                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }

                                // After the tier-two drain, a gem drop pass runs each cycle until
                                // CheckSwap reports isSwapped; while blackholeFound is true, the
                                // block below that releases the next piece is skipped.
                                if (blackholeFound == true)
                                {
                                    gemDropped = false;

                                    Gem();

                                    DropGem(FindMaxValue());
                                    if (gemDropped == false)
                                    {
                                        CheckSwap();
                                        if (isSwapped == true)
                                        {
                                            blackholeFound = false;
                                        }
                                    }

                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }

                                if (explosionFound == false && isSwapped == true && holdPiece == true && blackholeFound == false)
                                {
                                    // The next piece waits while any timer cell is 0.
                                    // HoldGemOnSplit gets one try when splitHold is false, and if
                                    // it sets splitHold the timers are checked again.
                                    bool timersPending = IsAnyTimerAtZero();
                                    if (timersPending == false && splitHold == false)
                                    {
                                        HoldGemOnSplit();
                                        if (splitHold == true)
                                        {
                                            timersPending = IsAnyTimerAtZero();
                                        }

                                    }
                                    if (timersPending == false)
                                    {
                                        if (failSafe.FailsafeEnabled == false && splitHold == true)
                                        {
                                            // Any broken pieces add one CalculateFreeze result to
                                            // timerFreeze, and every piecesBroken entry is then
                                            // zeroed so they count only once.
                                            for (int k = 0; k < piecesBroken.Length; k++)
                                            {
                                                if (piecesBroken[k] > 0)
                                                {
                                                    freeze = CalculateFreeze();
                                                    timerFreeze += freeze;
                                                    freeze = 0;
                                                    for (int n = 0; n < piecesBroken.Length; n++)
                                                    {
                                                        piecesBroken[n] = 0;
                                                    }
                                                    break;
                                                }
                                            }
                                            // Tier two takes the place of the win and game-over
                                            // checks and the next piece for this cycle. holdPiece
                                            // stays true and dropTime is not reset, so this block
                                            // can be reached again once the attack and the gem
                                            // drop after it finish.
                                            if (tierTwo == true && attackTriggered2 == false)
                                            {
                                                AnimationState = Animation.Space;
                                                attackTriggered2 = true;
                                                spaceAttackStarted = true;
                                            }
                                            else
                                            {
                                                WinCondition();
                                                if (winCondition == false)
                                                {
                                                    GameOver();
                                                }
                                                if (gameOver == false)
                                                {
                                                    ChainAmount();
                                                    piece.MoveToCurrent();
                                                    holdPiece = false;
                                                }
                                            }
                                        }
                                        else if (failSafe.FailsafeEnabled == true && splitHold == true)
                                        {
                                            // A pending failsafe piece takes the place of the next
                                            // piece, and the freeze and win checks are not run.
                                            piece.MoveFailsafeToCurrent();
                                            holdPiece = false;
                                            failSafe.FailsafeEnabled = false;
                                        }
                                    }
                                }
                                if (spaceAttackStarted == false)
                                {
                                    dropTime = 0;
                                }
                            }
                        }
                    }
                    if (AnimationState == Animation.Space)
                    {
                        if (tierOne == true && tierTwo == false)
                        {
                            if(spacePlayed == false)
                            {
                                AudioManager.PlayCue("VoidAttack");
                                spacePlayed = true;
                            }
                            // At 5 per update, pieceScale goes from 100 to 0 in 20 updates. The
                            // next two piece labels then become 5, the same value DrainSpace
                            // clears from the grid.
                            pieceScale -= 5;

                            if (pieceScale <= 0)
                            {
                                piece.labelNext1 = 5;
                                piece.labelNext2 = 5;
                                pieceScale = 100;
                                AnimationState = Animation.None;
                                spacePlayed = false;
                            }
                        }
                        else if (tierOne == true && tierTwo == true)
                        {
                            if (spacePlayed == false)
                            {
                                AudioManager.PlayCue("VoidAttack");
                                spacePlayed = true;
                            }
                            // Tier two runs in two phases: first shrink the 5 cells through
                            // spaceScale, then drain them and pay spaceCounter off the bar.
                            if (spaceTransition == false)
                            {
                                if (spaceScale > 0)
                                {
                                    spaceScale -= 2;
                                }
                                else if (spaceScale <= 0)
                                {
                                    DrainSpace();
                                    spaceTransition = true;
                                    AudioManager.PlayCue("ElementDrain");
                                }
                            }
                            else if (spaceTransition == true)
                            {
                                if(timeCounter == 3)
                                {
                                    for (int j = 0; j < 5; j++)
                                    {
                                        if (j == StageData.selectedElement)
                                        {
                                            // The requirement minus pieceCounter differs from the
                                            // requirement only when pieceCounter is nonzero, so
                                            // this checks that the selected bar is not empty.
                                            if ((bars.stageRequirements[j] - pieceCounter[j]) != bars.stageRequirements[j])
                                            {
                                                if (spaceCounter > 0)
                                                {
                                                    // Each step removes one piece from the selected bar
                                                    // and recomputes its fill. With a requirement of 80,
                                                    // 40 pieces and 3 drained cells, three steps over 12
                                                    // updates leave 37 pieces and a fill of 0.4625.
                                                    pieceCounter[j]--;
                                                    barPercentageFull[j] = pieceCounter[j] / bars.stageRequirements[j];
                                                    spaceCounter--;
                                                    timeCounter = 0;
                                                }
                                                else
                                                {
                                                    // No drained cells are left, so the attack ends and
                                                    // blackholeFound hands control to the gem drop.
                                                    spaceCounter = 0;
                                                    AnimationState = Animation.None;
                                                    blackholeFound = true;
                                                    spaceScale = 100;
                                                    spaceTransition = false;
                                                    break;
                                                }

                                            }
                                            else 
                                            { 
                                                // An empty bar ends the payout early, and any cells
                                                // still counted are discarded.
                                                spaceCounter = 0;
                                                AnimationState = Animation.None;
                                                blackholeFound = true;
                                                spaceScale = 100;
                                                spaceTransition = false;
                                                break;
                                            }
                                        }
                                    }
                                }

                                else
                                {
                                    timeCounter++;
                                }
                            }
                        }
                    }
                }
                // Base updates stop once the game is over.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // start drawing the game
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // DRAWS PIECES,GRID,AND NEXT BOX
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            // The falling piece is drawn before the top border, so the border hides any part of it
            // above the grid.
            piece.Draw(this, gameTime);

            //DRAWS THE BORDER FOR THE TOP OF THE GRID
            spriteBatch.Draw(
                backgroundTexture,
                new Rectangle(500, 0, 280, 24),
                new Rectangle(500, 00, 280, 24),
                Color.White);

            spriteBatch.Draw(
                gridTexture,
                new Rectangle(500, 24, 280, 16),
                new Rectangle(16, 0, 280, 16),
                Color.White);


            // goes through and draws the actual pieces in the grid
            // for loop goes through each space in the gridSize and matches the number in that position
            // to the correct piece
            int row, col;
            for (row = 0; row < GridHeight; row++)
            {
                for (col = 0; col < GridWidth; col++)
                {

                    // Empty cells (-1), cells with a nonzero gemState and cells whose timer is 0
                    // are skipped here; GemAnimation draws after this loop.
                    if (gridSize[row, col] != -1 && gemState[row, col] == 0 && timerGrid[row, col] != 0)
                    {
                        Vector2 gemPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);
                        if (gridSize[row, col] != 5)
                        {
                            spriteBatch.Draw(pieceTextures[gridSize[row, col]], gemPosition, Color.White);
                        }
                        else if(gridSize[row, col] == 5)
                        {
                            // 5 cells are scaled by spaceScale about texture point (20, 20). They
                            // are placed at the cell position plus (20, 20), so that point stays
                            // fixed while the sprite shrinks.
                            spriteBatch.Draw(
                                pieceTextures[gridSize[row, col]],
                                new Vector2(gemPosition.X + 20, gemPosition.Y + 20),
                                null, Color.White, 0, new Vector2(20, 20), (float)spaceScale / 100f, SpriteEffects.None, 0);
                        }
                    }
                }
            }

            GemAnimation(gameTime, spriteBatch);

            //REDRAWS THE BORDER FOR THE TOP OF THE GRID
            spriteBatch.Draw(
                backgroundTexture,
                new Rectangle(500, 0, 280, 24),
                new Rectangle(500, 00, 280, 24),
                Color.White);

            // The border is drawn again so that grid cells and gem animation cannot show over the
            // top edge.
            spriteBatch.Draw(
                gridTexture,
                new Rectangle(500, 24, 280, 16),
                new Rectangle(16, 0, 280, 16),
                Color.White);
            // The chain text is drawn at 20/34 scale and centered on a 1280-wide screen; a
            // 170-wide measurement scales to 100 and starts at x 590.
            Vector2 chainSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * (20f / 34f);
            // Black copies offset by one pixel either way give the white text an outline, and a
            // half-transparent WinScreenFont copy goes on top.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
            new Vector2((1280 - chainSize.X) / 2 - 1, 599f), Color.Black, 0, Vector2.Zero, 20f / 34f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
                new Vector2((1280 - chainSize.X) / 2 + 1, 601), Color.Black, 0, Vector2.Zero, 20f / 34f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
                new Vector2((1280 - chainSize.X) / 2, 600), Color.White, 0, Vector2.Zero, 20f / 34f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount,
                new Vector2((1280 - chainSize.X) / 2, 600), new Color(255, 255, 255, 128), 0, Vector2.Zero, 20f / 34f, SpriteEffects.None, 0);

            spriteBatch.End();
            base.Draw(gameTime);


        }
    }
}
