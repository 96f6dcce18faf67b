/*
 * Runs one falling-piece puzzle stage on a space-themed board whose border cells are set before
 * play starts. The constructor scales the inherited bar requirements and freeze-timer factors by
 * StageData values and seeds the border; LoadContent fetches the three stage textures. Update
 * makes the piece fall each update and lock after a short grace period on landing. About twelve
 * times a second it then runs a grid step that drops pieces, resolves explosions and swap chains,
 * refreshes bars and score, and checks for a win or game over before releasing the next piece.
 * Draw layers background, grid, piece, settled cells, gems and the chain text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    public class ChallengeFour : GamePlayScreen
    {
        #region initialisation
        public ChallengeFour()
        {
            // Five stages, each with a base requirement of 80 scaled by StageData.stageModifier; a
            // modifier of 1.5 gives 120 for every stage.
            bars.stageRequirements = new float[] { 80, 80, 80, 80, 80 };
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.stageModifier;
            }
            // Every factor starts at 1.0, so after scaling each entry equals
            // StageData.freezeTimerModifier itself.
            bars.timerModifer = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] = bars.timerModifer[i] * StageData.freezeTimerModifier;
            }

            // The border has to be in gridSize before the first Update, because collision and
            // drawing both read that array.
            SetSpace();
        }
        #endregion


        #region content and textures
        public override void LoadContent()
        {

            ContentManager content = ScreenManager.Game.Content;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/SpaceBackGround");
            // Anchors the background to the bottom-right corner: the position is the viewport size
            // minus the texture size, which is (0,0) when the two match.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/SpaceGrid");
            // Centres the grid; the integer division drops the half pixel when the size difference
            // is odd.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextSpace");

            base.LoadContent();
        }
        #endregion


        #region game logic
        /// <summary>
        /// Writes cell value 5 into every column of the bottom row, and into the first and last
        /// columns of rows 1 to GridHeight-2. Row 0 and the inner cells are left as they were. With
        /// GridHeight 4 and GridWidth 3, row 3 becomes all 5, rows 1 and 2 get 5 at columns 0 and
        /// 2, and row 0 is unchanged, giving a U-shaped wall open at the top.
        /// </summary>
        private void SetSpace()
        {

            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (i == GridHeight - 1)
                    {
                        gridSize[i, j] = 5;
                    }

                    if (j == 0 || j == GridWidth - 1)
                    {
                        if (i != GridHeight - 1 && i != 0)
                        {
                            gridSize[i, j] = 5;
                        }
                    }

                }
            }

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!gameOver)
            {
                if (IsActive)
                {
                    // The two tracks are pushed once, after 0.2 seconds of active time;
                    // musicQueued stops this block from running again.
                    if (!musicQueued)
                    {
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (musicTimer > 0.2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("SpaceTwo");
                            AudioManager.PushMusic("SpaceOne");

                            musicTimer = 0;
                        }
                    }


                    if (AnimationState == Animation.None)
                    {

                        float timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

                        ConvertFreeze();

                        // While freeze time remains, the enemy timer stands still. Instead, second
                        // gathers elapsed time and each whole second takes one off both
                        // timerFreeze and rollingFreeze, so a timerFreeze of 3 pauses the enemy
                        // timer for about three seconds. Resetting second to 0 instead of
                        // subtracting 1 drops any leftover fraction.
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
                                second = 0f;
                            }
                        }

                        // While TriggerCooldown is set, the cooldown counts up to 15 seconds. At
                        // that point, or whenever TriggerCooldown is false, the else branch clears
                        // both fields, so the cooldown stays at 0 between triggers.
                        failSafe.FailsafeTimer += timeElapsed;
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15.0f)
                        {
                            failSafe.FailsafeCooldown += timeElapsed;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0.0f;
                        }


                        //detect when the is a collision with the bottom wall
                        DetectCollision();

                        // A soft landing does not lock the piece at once. pieceHold gathers time
                        // on each update without a left or right input, and once it passes 0.3
                        // seconds holdCollision is set, so the lock branch below runs on the next
                        // update. A hard bottom collision skips this grace period entirely.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {

                            if (pieceHold <= 0.3f)
                            {
                                //If either left or right is pressed while the piece is bottom collided, reset the counter, else increase it
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) || InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (!piece.BottomCollision)
                                        pieceHold = 0f;
                                }
                                else
                                {
                                    pieceHold += timeElapsed;
                                }
                            }
                            else
                            {
                                //Trigger a collision
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0f;
                            }

                        }
                        else if ((piece.BottomCollision && holdCollision) || piece.HardBottomCollision)
                        {

                            // setTimer makes the next grid step write the gems and reset the
                            // timers. The chain count and multiplier restart for the new
                            // placement.
                            setTimer = true;
                            chainMult = 1;
                            chain = 0;

                            WritePieceToGrid();

                            splitHold = false;

                            HoldGemOnSplit();

                            // holdPiece keeps the next piece from being released until the
                            // resolution block further down finds the grid settled.
                            holdPiece = true;

                            holdCollision = false;
                            piece.HardBottomCollision = false;
                        }
                        else
                        {
                            // The fall speed is counted in updates, not seconds: each update adds
                            // 1/60 of a row, so 60 updates move the piece one row.
                            piece.positionRow += 1f / 60f;
                        }


                        // The grid step below runs once more than 1/12 of a second has built up,
                        // about twelve times a second.
                        dropTime += timeElapsed;

                        if (dropTime > 1f / 12f)
                        {

                            //Drops pieces and gems that have non-explicit keys
                            DropPieces();

                            //Detect if there is a chance to move a gem to create a swap
                            CheckSwap();

                            //Update the values we just changed.
                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }

                            //Goes through the chain linker slots and becomes them to gems
                            Linkers();


                            // A value of -1 means no piece is chosen, and the break is skipped.
                            pieceToBreak = FailsafePieceToBreak();
                            

                            if (pieceToBreak != -1)
                            {
                                FailsafeBreak(pieceToBreak);
                            }

                            NewFailSafe();

                            //Processess the freeze bar
                            ProcessFreeze();

                            ProcessScore();
                            //Sets the bars to the same length as the timers
                            ProcessBars();

                            //Finds the largest explosion shape in the grid
                            ProcessBiggestExplosion();

                            //Checks if the player can win
                            TrackEnemyTimer();



                            //Animates all existing pieces by moving downwards
                            PieceAnimator();

                            // While anything is still moving, the state switches to piece
                            // animation, so this whole logic block is skipped until AnimationState
                            // is None again. dropTime is not reset on this path, so the first
                            // update after the animation runs a grid step straight away.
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


                                    // The gem drop uses the result of FindMaxValue over the
                                    // explosion just found; the swap check below runs only if no
                                    // gem was dropped.
                                    DropGem(FindMaxValue());

                                    if (!gemDropped)
                                    {
                                        CheckSwap();

                                        // Each successful swap grows the multiplier by half:
                                        // consecutive swaps give 1.5, 2.25, then 3.375. chain
                                        // counts them, and MaxChain keeps the highest count
                                        // reached.
                                        if (isSwapped)
                                        {
                                            explosionFound = false;
                                            // timerDefault is 0 while WriteGemsToGrid and
                                            // ResetTimer run, and is set back to 5 after them.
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

                                    gemCounter = 0;                                    

                                    InitializeDropGrid();
                                }

                                if (!explosionFound)
                                {
                                    if (isSwapped)
                                    {
                                        if (holdPiece)
                                        {
                                            bool swapHoldOn = false;

                                            // swapHoldOn becomes true if any cell's timer is 0.
                                            // The break leaves only the inner loop, but the outer
                                            // loop keeps scanning, so the result is unchanged.
                                            for (int i = 0; i < GridHeight; i++)
                                            {
                                                for (int j = 0; j < GridWidth; j++)
                                                {
                                                    if (timerGrid[i, j] == 0)
                                                    {
                                                        swapHoldOn = true;
                                                        break;
                                                    }

                                                }
                                            }

                                            bool pieceHoldOn = false;

                                            if (!swapHoldOn && !splitHold)
                                            {

                                                // HoldGemOnSplit may set splitHold; if it does, the
                                                // timer grid is scanned again, since that call can
                                                // leave new zero timers.
                                                HoldGemOnSplit();

                                                if (splitHold)
                                                {
                                                    for (int i = 0; i < GridHeight; i++)
                                                    {
                                                        for (int j = 0; j < GridWidth; j++)
                                                        {
                                                            if (timerGrid[i, j] == 0)
                                                            {
                                                                pieceHoldOn = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }

                                            }


                                            // The next piece is released only when no cell has a
                                            // zero timer, either before or after the split hold.
                                            if (!swapHoldOn && !pieceHoldOn)
                                            {
                                                if (!failSafe.FailsafeEnabled)
                                                {
                                                    if (splitHold)
                                                    {


                                                        // Broken pieces become freeze time once per
                                                        // resolution: CalculateFreeze is called a single
                                                        // time when any count is positive, and then the
                                                        // whole array is cleared so the same breaks are not
                                                        // counted twice.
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


                                                        // GameOver is checked only when the win check fails,
                                                        // and the next piece is brought in only if the game
                                                        // is still running.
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
                                                }
                                                else if (failSafe.FailsafeEnabled && splitHold)
                                                {
                                                    // When the failsafe is active, its prepared piece
                                                    // becomes the current piece instead, and the
                                                    // failsafe is switched off.
                                                    piece.MoveFailsafeToCurrent();
                                                    holdPiece = false;
                                                    failSafe.FailsafeEnabled = false;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The step timer restarts only after a step that ended without
                                // animation.
                                dropTime = 0f;

                            }


                        }
                    }
                }

                // Once gameOver is set, base.Update is no longer called from this override.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }
        #endregion


        #region drawing methods
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // NonPremultiplied blending matches the colours with alpha values below 255 that are
            // passed further down.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);


            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            spriteBatch.Draw(gridTexture, gridPosition, Color.White);

            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            piece.Draw(this, gameTime);

            // These strips repaint the top band of the background and the first row of the grid
            // texture over the falling piece, so a piece above the grid's top edge is covered. The
            // same strips are drawn again after the gems.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    // A cell is drawn only if it holds a piece value, has no gem state and has a
                    // timer that is not zero; cells with a zero timer are left to the gem
                    // animation.
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && timerGrid[i, j] != 0)
                    {
                        Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);

                        if (gridSize[i, j] != 5)
                        {
                            spriteBatch.Draw(pieceTextures[gridSize[i, j]], pos, Color.White);
                        }
                        else if (gridSize[i, j] == 5)
                        {
                            // Border cells (value 5) are drawn around their centre point, with a
                            // 20-pixel origin and a 20-pixel offset. With rotation 0 and scale 1,
                            // they land where the other cells do.
                            spriteBatch.Draw(pieceTextures[gridSize[i, j]], new Vector2(pos.X + 20, pos.Y + 20), null,
                                Color.White, 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0f);
                        }
                    }
                }
            }

            GemAnimation(gameTime, spriteBatch);


            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            // The scale 0.35/0.6, about 0.58, is applied to the measured size so the text is
            // centred within a width of 1280.
            Vector2 textSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * (0.35f / 0.6f);

            // The two black copies, one pixel up-left and one pixel down-right, outline the white
            // text drawn after them.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - textSize.X) / 2 - 1, 599),
                Color.Black, 0f, Vector2.Zero, 0.35f / 0.6f, SpriteEffects.None, 0f);

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - textSize.X) / 2 + 1, 601),
                Color.Black, 0f, Vector2.Zero, 0.35f / 0.6f, SpriteEffects.None, 0f);

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - textSize.X) / 2, 600),
                Color.White, 0f, Vector2.Zero, 0.35f / 0.6f, SpriteEffects.None, 0f);

            // A second font drawn on top at half alpha blends with the white text beneath it.
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280 - textSize.X) / 2, 600),
                new Color(255, 255, 255, 128), 0f, Vector2.Zero, 0.35f / 0.6f, SpriteEffects.None, 0f);

            spriteBatch.End();

            base.Draw(gameTime);

        }
        #endregion
    }
}
