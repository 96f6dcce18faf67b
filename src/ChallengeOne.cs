/*
 * Runs one challenge stage of the falling-piece game: each update lowers, lands and writes the
 * current piece, then on a fixed interval resolves drops, swaps, failsafe breaks, scoring and
 * explosions before bringing in the next piece. A separate row timer, paused while freeze time
 * remains, periodically plays a sand animation that shifts every grid layer up one row and puts
 * sand in the bottom row. The screen shares its grids (gridSize, timerGrid, gemDropGrid, gemState)
 * and animation state with the inherited GamePlayScreen helpers, and Draw reads the same
 * AnimationState and pieceIncrement to render the grid either still or scrolling.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    #region Challenge One
    public class ChallengeOne : GamePlayScreen
    {
        #region Initialization
        /// <summary>
        /// Seconds of unfrozen play since the last sand row; once it reaches 10, the next piece
        /// spawn can start the sand animation.
        /// </summary>
        float rowTimer;
        public ChallengeOne()
            : base()
        {
            // Only the third requirement is non-zero, and every entry is scaled by the stage
            // modifier, so a modifier of 2 makes it 200.
            bars.stageRequirements = new float[5] { 0, 0, 100f, 0, 0 };
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.stageModifier;
            }
            // Each per-slot timer factor is multiplied by StageData.freezeTimerModifier; with a
            // modifier of 2 the factors become 1, 3, 2, 1.5 and 2.5.
            bars.timerModifer = new float[5] { .5f, 1.5f, 1f, 0.75f, 1.25f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] *= StageData.freezeTimerModifier;
            }
            rowTimer = 0;
        }

        /// <summary>
        /// This loads the background, grid and next box textures.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager MyContent = this.ScreenManager.Game.Content;
            Viewport view = this.ScreenManager.GraphicsDevice.Viewport;
            backgroundTexture = MyContent.Load<Texture2D>("Graphics/GameScreenGraphics/StoneBackGround");
            // Subtracting the texture size from the viewport size anchors the background to the
            // bottom-right corner; the grid below is centred using integer division.
            backgroundPosition = new Vector2(view.Width - backgroundTexture.Width, view.Height - backgroundTexture.Height);
            gridTexture = MyContent.Load<Texture2D>("Graphics/GameScreenGraphics/StoneGrid");
            gridPosition = new Vector2((view.Width - gridTexture.Width) / 2, (view.Height - gridTexture.Height) / 2);
            nextBoxTexture = MyContent.Load<Texture2D>("Graphics/GameScreenGraphics/NextStone");
            // Starting destination for the sand sprite; Draw replaces it for each sand cell it
            // renders.
            destRect = new Rectangle(500, 640, spriteWidth, spriteHeight);
            base.LoadContent();
        }
        /// <summary>
        /// This function shifts every row of the grid up by one
        /// and fills the bottom row with sand.
        /// </summary>
        private void WriteSand()
        {
            // Swapping each row with the one above, working from the top down, bubbles the old top
            // row down to the last row while every other row moves up one, so rows A B C D become
            // B C D A. All four grids are rotated together so that a cell's piece, timer, drop and
            // gem data stay aligned.
            for (int row = 1; row < GridHeight; row++)
            {
                for (int col = 0; col < GridWidth; col++)
                {
                    int temp = gridSize[row, col];
                    gridSize[row, col] = gridSize[row - 1, col];
                    gridSize[row - 1, col] = temp;
                    int tempWrite = timerGrid[row, col];
                    timerGrid[row, col] = timerGrid[row - 1, col];
                    timerGrid[row - 1, col] = tempWrite;
                    int tempDrop = gemDropGrid[row, col];
                    gemDropGrid[row, col] = gemDropGrid[row - 1, col];
                    gemDropGrid[row - 1, col] = tempDrop;
                    int gemTemp = gemState[row, col];
                    gemState[row, col] = gemState[row - 1, col];
                    gemState[row - 1, col] = gemTemp;
                }
            }
            // Only gridSize is overwritten in row 16, with 7, the value Draw renders using the
            // animated sand frame; the other three grids in that row keep what the old top row
            // carried down.
            for (int i = 0; i < GridWidth; i++)
            {
                gridSize[16, i] = 7;
            }
        }
        #endregion
        #region Updating
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Nothing here, including base.Update, runs once the game is over.
            if (!gameOver)
            {
                if (IsActive)
                {
                    // After 0.2 seconds of active play the four tracks are queued; musicQueued
                    // stops this from repeating.
                    if (!musicQueued)
                    {
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (musicTimer > .2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("DualStoneFour");
                            AudioManager.PushMusic("DualStoneThree");
                            AudioManager.PushMusic("DualStoneTwo");
                            AudioManager.PushMusic("DualStoneOne");
                            musicTimer = 0;
                        }
                    }
                    if (AnimationState == Animation.Sand)
                    {
                        // The sand scroll lasts 40 updates at one pixel each, matching the
                        // 40-pixel cell spacing used in Draw. The grid data is shifted and
                        // rowCounter raised only at the end, so until then Draw can offset the old
                        // layout by pieceIncrement.
                        if (pieceIncrement == 40)
                        {
                            AnimationState = Animation.None;
                            pieceIncrement = 0;
                            WriteSand();
                            rowCounter++;
                            if (!sandPlayed)
                            {
                                sandPlayed = true;
                                AudioManager.PlayCue("Sand");
                            }
                        }
                        pieceIncrement++;
                    }
                    if (AnimationState == Animation.None)
                    {
                        float elapsed;
                        elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        ConvertFreeze();
                        // Freeze time pauses enemyTimer and rowTimer. Instead, each full second of
                        // freeze spends one unit of timerFreeze and rollingFreeze, and any
                        // leftover fraction is dropped when second resets.
                        if (timerFreeze == 0)
                        {
                            enemyTimer += elapsed;
                            rowTimer += elapsed;
                        }
                        else if (timerFreeze > 0)
                        {
                            second += elapsed;
                            if (second >= 1)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0f;
                            }
                        }
                        // The failsafe cooldown advances only while triggered and under 15
                        // seconds; once it reaches 15, or whenever it is not triggered, both the
                        // flag and the counter are cleared.
                        failSafe.FailsafeTimer += elapsed;
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15)
                        {
                            failSafe.FailsafeCooldown += elapsed;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }
                        DetectCollision();
                        // A landed piece gets a grace period: while no left or right action fires,
                        // pieceHold accumulates. Past 0.3 seconds the landing cue plays and
                        // holdCollision latches, so the next update writes the piece.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            if (pieceHold <= .3f)
                            {
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) || InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (!piece.BottomCollision)
                                    {
                                        pieceHold = 0;
                                    }
                                }
                                else
                                {
                                    pieceHold += elapsed;
                                }
                            }
                            else
                            {
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0;
                            }
                        }
                        else if ((piece.BottomCollision && holdCollision) || piece.HardBottomCollision)
                        {
                            // The piece is written on a latched soft landing, or at once on a hard
                            // one. The chain resets, setTimer defers gem writing and the timer
                            // reset to the next drop tick, and holdPiece waits for a new piece.
                            setTimer = true;
                            chainMult = 1;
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
                            // Falling is counted per update, not per second: 1/60 of a row each
                            // update, which is one row per second at 60 updates a second.
                            piece.positionRow += (1.0f / 60.0f);
                        }
                        dropTime += elapsed;
                        // The board logic below runs only once dropTime has built up more than
                        // 5/60 seconds, about 0.083 s.
                        if (dropTime > (5.0f / 60.0f))
                        {
                            DropPieces();
                            CheckSwap();
                            // setTimer is raised when a piece is written, so its gems and timers
                            // are set on the first tick after landing, after DropPieces and
                            // CheckSwap have run.
                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }

                            Linkers();
                            //Fail Safe here
                            pieceToBreak = FailsafePieceToBreak();
                            // FailsafePieceToBreak returns -1 when nothing should break.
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
                            // While a piece or gem animation is pending, explosions wait and
                            // AnimationState switches to Piece, which keeps the None branch from
                            // running; dropTime is not reset in that case.
                            if (animatePiece || animateGem)
                            {
                                AnimationState = Animation.Piece;
                            }
                            else
                            {
                                FindExplosions();
                                if (explosionFound)
                                {
                                    gemDropped = false;
                                    Gem();
                                    DropGem(FindMaxValue());
                                    // When no gem dropped, a successful swap counts as another
                                    // chain link. chainMult grows by 1.5 each time, so three links
                                    // give 1.5 × 1.5 × 1.5 = 3.375, and MaxChain keeps the highest
                                    // chain reached.
                                    if (!gemDropped)
                                    {
                                        CheckSwap();
                                        if (isSwapped)
                                        {
                                            explosionFound = false;
                                            // ResetTimer runs while timerDefault is 0, and the
                                            // value 5 is restored right after it.
                                            timerDefault = 0;
                                            chainMult *= 1.5f;
                                            chain++;
                                            if (chain > MaxChain)
                                            {
                                                MaxChain = chain;
                                            }
                                            WriteGemsToGrid();
                                            ResetTimer();
                                            timerDefault = 5;
                                        }
                                    }
                                    // The gem counter and drop grid are cleared after every
                                    // explosion pass, whether or not a swap followed.
                                    gemCounter = 0;
                                    InitializeDropGrid();

                                }
                                bool sandStarted = false;
                                // A new piece comes in only when no explosion is pending,
                                // isSwapped is set and the old piece has been written.
                                if (!explosionFound && isSwapped && holdPiece)
                                {
                                    bool timerEmpty = false;
                                    // Any cell with a zero timer blocks the new piece; the scan is
                                    // repeated when HoldGemOnSplit sets splitHold.
                                    for (int i = 0; i < GridHeight && !timerEmpty; i++)
                                    {
                                        for (int j = 0; j < GridWidth; j++)
                                        {
                                            if (timerGrid[i, j] == 0)
                                            {
                                                timerEmpty = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (!timerEmpty && !splitHold)
                                    {
                                        HoldGemOnSplit();
                                        if (splitHold)
                                        {
                                            for (int i = 0; i < GridHeight && !timerEmpty; i++)
                                            {
                                                for (int j = 0; j < GridWidth; j++)
                                                {
                                                    if (timerGrid[i, j] == 0)
                                                    {
                                                        timerEmpty = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (!timerEmpty && !failSafe.FailsafeEnabled && splitHold)
                                    {

                                        // If any entry of piecesBroken is positive,
                                        // CalculateFreeze runs once for the whole set, its result
                                        // is added to timerFreeze, and all broken counts are
                                        // cleared.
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
                                        // Sand starts after 10 unfrozen seconds, but
                                        // animationCalled alternates: a pass that finds it already
                                        // set only clears it, so the sand starts on the next
                                        // qualifying pass.
                                        if (rowTimer >= 10)
                                        {
                                            if (!animationCalled)
                                            {
                                                AnimationState = Animation.Sand;
                                                sandOn = true;
                                                sandPlayed = false;
                                                animationCalled = true;
                                                rowTimer = 0;
                                                sandStarted = true;
                                            }
                                            else
                                            {
                                                animationCalled = false;
                                            }
                                        }
                                        // Win and loss are checked only when no sand has started.
                                        // GameOver runs only if the win check failed, and the next
                                        // piece moves in only if the game continues.
                                        if (!sandStarted)
                                        {
                                            #region GameOverAndWinCondition
                                            WinCondition();
                                            if (!winCondition)
                                            {
                                                GameOver();
                                            }
                                            #endregion
                                            if (!gameOver)
                                            {
                                                ChainAmount();
                                                piece.MoveToCurrent();
                                                holdPiece = false;
                                            }
                                        }
                                    }
                                    else if (!timerEmpty && failSafe.FailsafeEnabled && splitHold)
                                    {
                                        // A failsafe piece replaces the normal next piece and
                                        // clears the failsafe flag, skipping the freeze, sand and
                                        // win checks for this pass.
                                        piece.MoveFailsafeToCurrent();
                                        holdPiece = false;
                                        failSafe.FailsafeEnabled = false;
                                    }
                                }
                                // Because dropTime is left untouched when sand starts, the tick
                                // logic runs again as soon as the sand animation returns to None.
                                if (!sandStarted)
                                {
                                    dropTime = 0;
                                }
                            }

                        }
                    }
                    // Sand frames advance by elapsed milliseconds rather than per update and wrap
                    // at sandFrameCount; sourceRect picks frame currentFrame from a horizontal
                    // strip of spriteWidth-wide frames.
                    if (sandOn || AnimationState == Animation.Sand)
                    {
                        sandTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (sandTimer > sandInterval)
                        {
                            currentFrame++;
                            if (currentFrame > (sandFrameCount - 1))
                            {
                                currentFrame = 0;
                            }
                            sandTimer = 0;
                        }
                        sourceRect = new Rectangle(currentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }
                }
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }
        #endregion
        #region Drawing
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sp = this.ScreenManager.SpriteBatch;
            sp.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Order matters here: the background, grid and next box go under the piece, and the
            // top strips of background and grid are redrawn after it to cover any part above the
            // grid.
            sp.Draw(backgroundTexture, backgroundPosition, Color.White);
            sp.Draw(gridTexture, gridPosition, Color.White);
            sp.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            piece.Draw(this, gameTime);
            sp.Draw(backgroundTexture, new Rectangle(500, 00, 280, 24), new Rectangle(500, 00, 280, 24), Color.White);
            sp.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);
            // Static cells are drawn only when gemState is 0, the value is not 7 and the timer is
            // non-zero; cells holding 7 are drawn with the current sand frame instead.
            if (AnimationState == Animation.None || AnimationState == Animation.Piece)
            {
                for (int row = 0; row < GridHeight; row++)
                {
                    for (int col = 0; col < GridWidth; col++)
                    {
                        if (gridSize[row, col] != -1)
                        {
                            if (gemState[row, col] == 0 && gridSize[row, col] != 7 && timerGrid[row, col] != 0)
                            {
                                Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);
                                sp.Draw(pieceTextures[gridSize[row, col]], pos, Color.White);
                            }
                            if (gridSize[row, col] == 7)
                            {
                                Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);
                                destRect = new Rectangle((int)pos.X, (int)pos.Y, spriteWidth, spriteHeight);
                                sp.Draw(pieceTextures[gridSize[row, col]], destRect, sourceRect, Color.White);
                            }
                        }
                    }
                }
                GemAnimation(gameTime, sp);
            }
            else if (AnimationState == Animation.Sand)
            {
                // During the sand scroll, grid cells are drawn pieceIncrement pixels higher. For
                // each occupied cell, the inner loops tile the sand frame over GridWidth columns
                // and GridHeight + 2 rows, starting at y = 680 - (pieceIncrement + 40 ×
                // rowCounter); with rowCounter 2 and pieceIncrement 10, the first tile row is at y
                // 590.
                for (int row = 0; row < GridHeight; row++)
                {
                    for (int col = 0; col < GridWidth; col++)
                    {
                        if (gridSize[row, col] != -1)
                        {
                            if (gemState[row, col] == 0 && gridSize[row, col] != 7)
                            {
                                Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);
                                sp.Draw(pieceTextures[gridSize[row, col]], new Vector2(pos.X, pos.Y - pieceIncrement), Color.White);
                            }
                            for (int i = 0; i < GridWidth; i++)
                            {
                                for (int j = 0; j < GridHeight + 2; j++)
                                {
                                    destRect = new Rectangle(500 + (i * 40),
                                        680 - (pieceIncrement + (40 * rowCounter)) + (j * 40), spriteWidth, spriteHeight);
                                    sp.Draw(pieceTextures[7], destRect, sourceRect, Color.White);
                                }
                            }

                        }
                    }
                }
                GemAnimation(gameTime, sp, pieceIncrement);
            }
            // The top and bottom strips, covering y 0 to 40 and 680 to 720, are redrawn last to
            // mask anything scrolled or drawn past the grid edges.
            sp.Draw(backgroundTexture, new Rectangle(500, 00, 280, 24), new Rectangle(500, 00, 280, 24), Color.White);
            sp.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);
            sp.Draw(backgroundTexture, new Rectangle(500, 696, 280, 24), new Rectangle(500, 696, 280, 24), Color.White);
            sp.Draw(gridTexture, new Rectangle(500, 680, 280, 16), new Rectangle(16, 656, 280, 16), Color.White);
            // The chain text is scaled by 7/12 and centred in a 1280-pixel width, then drawn as
            // two black offset copies, the white text and a half-alpha WinScreenFont overlay.
            Vector2 size = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * (7 / 12f);
            sp.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size.X) / 2 - 1, 599), Color.Black,
                0, Vector2.Zero, 7 / 12f, SpriteEffects.None, 0);
            sp.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size.X) / 2 + 1, 601), Color.Black,
                0, Vector2.Zero, 7 / 12f, SpriteEffects.None, 0);
            sp.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size.X) / 2, 600), Color.White,
            0, Vector2.Zero, 7 / 12f, SpriteEffects.None, 0);
            sp.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280 - size.X) / 2, 600), new Color(255, 255, 255, 128),
            0, Vector2.Zero, 7 / 12f, SpriteEffects.None, 0);
            sp.End();
            // base.Draw runs after this batch ends, so whatever it draws appears on top.
            base.Draw(gameTime);
        }
        #endregion
    }
    #endregion
}
