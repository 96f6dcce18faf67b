#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace Acupwnture
{
    // This is a class for the Stone stage's variant of GamePlaySceen
    public class StoneGamePlayScreen : GamePlayScreen
    {
        #region Constructor
        // Default constructor
        public StoneGamePlayScreen()
        {
            // Class's bar requirements
            if (MainMenuScreen.difficulty != Difficulty.Easy)
                bars.stageRequirements = new float[] { 30, 90, 30, 30, 50 };
            else if (MainMenuScreen.difficulty == Difficulty.Easy)
                bars.stageRequirements = new float[] { 30, 70, 30, 30, 42 };

            // Scale the bar requirements by the difficulty and stage modifiers
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                // Both the difficulty and the stage modifier scale each requirement; Easy at 30
                // with modifiers 1.2 and 1.5 gives 54.
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.difficultyModifier;
            }
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.stageModifier;
            }

            // Values for timer length that stage tiers implement
            bars.timerModifer = new float[] { 0.5f, 1.5f, 1.0f, 0.75f, 1.25f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                // Each tier's freeze timer factor is scaled by the stage's freeze modifier, e.g.
                // 1.5 × 2 = 3.
                bars.timerModifer[i] = bars.timerModifer[i] * StageData.freezeTimerModifier;
            }

            // Class bools for sand animations
            sandOn = false;
            attackTriggered1 = false;
            attackTriggered2 = false;
        }
        #endregion

        #region Overriden methods
        // Loads class's textures
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;

            // Background Texture
            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/StoneBackGround");
            // The background is aligned to the bottom-right corner of the viewport.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

            // Grid Texture
            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/StoneGrid");
            // Integer division centres the grid and rounds down to a whole pixel.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);
            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextStone");

            // Destination rectangle for the sand attack
            destRect = new Rectangle(500, 640, spriteWidth, spriteHeight);

            base.LoadContent();
        }

        // Method to process adding sand to the bottom 10 rows. If sand is on the 10-20 rows are at risk of being full again
        private void WriteSand()
        {
            for (int i = 1; i < GamePlayScreen.GridHeight; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    // Shift all pieces if they are free to move the space up.
                    // Piece moves the space the piece was occupying as well. So each required index is moved one at a time in a specific order
                    int tempGrid = gridSize[i, j];
                      // Each pass swaps row i with row i-1, moving the content of row i-1 down
                      // into row i, so one full pass rotates every column down by one row and the
                      // bottom row's content ends up in row 0.
                      gridSize[i, j] =  gridSize[i - 1, j];
                      gridSize[i - 1, j] = tempGrid;

                      // The timer, gem drop and gem state grids are swapped with the same index
                      // pair, so all four grids stay aligned per cell after the shift.
                      int tempTimer = GamePlayScreen.timerGrid[i, j];
                      GamePlayScreen.timerGrid[i, j] = GamePlayScreen.timerGrid[i - 1, j];
                      GamePlayScreen.timerGrid[i - 1, j] = tempTimer;

                      int tempGem = gemDropGrid[i, j];
                      gemDropGrid[i, j] = gemDropGrid[i - 1, j];
                      gemDropGrid[i - 1, j] = tempGem;

                      int tempState = gemState[i, j];
                      gemState[i, j] = gemState[i - 1, j];
                      gemState[i - 1, j] = tempState;
                }
            }
            // This assumes GridHeight is at least 17; a smaller grid throws
            // IndexOutOfRangeException here.
            for (int i = 0; i < GamePlayScreen.GridWidth; i++)
            {
                // Row 16 is filled with sand (value 7) after the shift, overwriting whatever the
                // rotation moved there; rows past 16, if the grid has any, keep their rotated
                // content.
                gridSize[16, i] = 7; // Place sand to start
            }
        }

        // Dummy freeze method makes permanent freezes act as a normal cleansed freeze would
        private void SandOff()
        {
            for (int i = 0; i < GamePlayScreen.GridHeight; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    // Only sand cells (value 7) have their timer cleared; other cells keep their
                    // explosion timers.
                    if (gridSize[i, j] == 7)
                        GamePlayScreen.timerGrid[i, j] = 0;
                }
            }
        }

        // Checks whether any grid position still has no explosion timer
        private bool IsAnyTimerAtZero()
        {
            for (int i = 0; i < GamePlayScreen.GridHeight; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    // A zero timer marks a position not yet written by WriteGemsToGrid and
                    // ResetTimer, so settling waits until none remain.
                    if (GamePlayScreen.timerGrid[i, j] == 0)
                        return true;
                }
            }
            return false;
        }

        // Update method to manage class' game code
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Pauses updating regardless if game over condition is met
            if (!GamePlayScreen.gameOver)
            {
                // At the start of the stage the bars will roll until they are at a specific point
                if (barCounter < 15)
                {
                    // Stone-specific sfx
                    if(!elementFillPlayed)
                    {
                        elementFillPlayed = true;
                         AudioManager.PlayCue("ElementFill");
                    }

                    // Filling the bars
                    if (barIntervalCounter == 4)
                    {
                        BarRoll();
                        barCounter++;
                        barIntervalCounter = 0;
                    }
                    else
                        barIntervalCounter++;
                }

                if (IsActive)
                {
                    // Music looped here
                    if (!musicQueued)
                    {
                        // Music is queued 0.2 seconds after the screen becomes active; the pieces
                        // are pushed in reverse of their names' numbering.
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if(musicTimer > 0.2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("StoneFour");
                            AudioManager.PushMusic("StoneThree");
                            AudioManager.PushMusic("StoneTwo");
                            AudioManager.PushMusic("StoneOne");
                            musicTimer = 0.0f;
                        }
                    }

                    // Process sand attacks after stones have cleared from screen
                    if (GamePlayScreen.AnimationState == Animation.Sand)
                    {
                        // Tier 2 attack needs a cycle to push pieces downward then drop
                        if (tierOne && !tierTwo)
                        {
                            // The first tier writes one row after exactly 40 increments and then
                            // leaves the Sand state; pieceIncrement is reset so the next attack
                            // starts at 0.
                            if (pieceIncrement == 40)
                            {
                                GamePlayScreen.AnimationState = Animation.None;
                                pieceIncrement = 0;
                                WriteSand();
                            }
                        }
                        // Tier 3 attack needs two cycles ot push pieces downard then drop
                        else if (tierOne && tierTwo)
                        {
                            // After two rows rowCounter goes back to 0 so a later attack starts
                            // counting from scratch.
                            if (rowCounter < 2)
                            {
                                // The sand rises one row every 40 increments, matching the
                                // 40-pixel row height used in Draw; the zero check keeps a row
                                // from being written on the first frame of the animation.
                                if (pieceIncrement % 40 == 0 && pieceIncrement != 0)
                                {
                                    WriteSand();
                                    rowCounter++;
                                    pieceIncrement = 0;
                                    // GameOver is checked after each row is written, because a
                                    // second sand row can push the stack past the top
                                    // mid-animation.
                                    GameOver();
                                    // Leaving the Sand state here stops the animation from running
                                    // on while the game-over screen shows.
                                    if(GamePlayScreen.gameOver)
                                    {// Need this to end sand animation before gameover screen
                                        GamePlayScreen.AnimationState = Animation.None;
                                    }
                                }
                            }
                            else
                            {
                                GamePlayScreen.AnimationState = Animation.None;
                                rowCounter = 0;
                            }
                        }
                        // This runs on every frame in the Sand state, which also drives the upward
                        // offset of pieces in Draw.
                        pieceIncrement++;
                    }

                    // If no animation is playing when level is playing
                    if (GamePlayScreen.AnimationState == Animation.None)
                    {
                        // Time works starting from 0
                        float t = (float)gameTime.ElapsedGameTime.TotalSeconds;

                        // Set when an animation starts; the rest of this update is skipped
                        bool animationStarted = false;

                        // Convert and process freeze time
                        ConvertFreeze();
                        // If freeze is not enabled enemy timer (explosion timer) updates
                        if (timerFreeze == 0)
                        {
                            enemyTimer += t;
                        }
                        // If freeze is enabled, a per second count down on freeze until it reaches 0
                        else if (timerFreeze > 0)
                        {
                            second += t;
                            // Freeze counts down in whole seconds; leftover time beyond one second
                            // is dropped when second is reset to 0.
                            if (second >= 1.0f)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0.0f;
                            }
                        }


                        #region Failsafe-related code
                        failSafe.FailsafeTimer += t;
                        // The cooldown builds up to 15 seconds while triggered; at that point, or
                        // when no trigger is pending, it resets to 0.
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15.0f)
                        {
                            failSafe.FailsafeCooldown += t;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0.0f;
                        }
                        #endregion


                        // Dectect collisions for the piece and gems
                        DetectCollision();

                        #region Piece position move-related code
                        // Bottom collisions, need to hold for 0.3 seconds before locking in the piece
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            // A piece resting on the bottom gets 0.3 seconds in which a left or
                            // right move can reset the hold, if the move leaves it no longer
                            // touching the bottom.
                            if (pieceHold <= 0.3f)
                            {
                                
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) || InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (!piece.BottomCollision)
                                        pieceHold = 0;
                                }
                                else
                                    pieceHold += t;
                            }
                            else if (pieceHold > 0.3f)
                            {
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0;
                            }
                        }

                        // Hard bottom collision
                        else if ((piece.BottomCollision && holdCollision) || piece.HardBottomCollision)
                        {
                            // Landing resets the chain state; each later chain in this drop
                            // multiplies chainMult by 1.5, so the third chain gives 1 × 1.5³ =
                            // 3.375.
                            setTimer = true;
                            chainMult = 1f;
                            chain = 0;

                            // Sets the actual piece/gem to the grid
                            WritePieceToGrid();

                            // Boolean checks for failsafe mode
                            splitHold = false;
                            HoldGemOnSplit();
                            holdPiece = true;

                            holdCollision = false;
                            piece.HardBottomCollision = false;
                        }
                        // Movement
                        else
                        {
                            // The piece falls 1/60 of a row per update, so one row takes 60
                            // updates when nothing collides.
                            piece.positionRow += (1.0f / 60.0f);
                        }
                        #endregion


                        // Timers that drive the dropping of pieces above 0 into an open spot and writes gems to the grid
                        dropTime += t;
                        // Drop and swap logic runs about every 5/60 second (roughly every 5 frames
                        // at 60 FPS), not every frame.
                        if (dropTime > (5.0f / 60.0f))
                        {
                            #region Movement and swap logic
                            // Order of logic matters a lot
                            DropPieces();
                            CheckSwap();
                            if (setTimer)
                            {
                                // Sets explosion timer for whatever positions are free on the grid
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }
                            Linkers();
                            pieceToBreak = FailsafePieceToBreak();
                            if (pieceToBreak != -1)
                            {
                                FailsafeBreak(pieceToBreak);
                            }
                            #endregion


                            #region Failsafe/freeze-related code

                            // Sets failsafe
                            NewFailSafe();

                            // Processes freeze, counters and cooldown cycles
                            ProcessFreeze();

                            // Processes score
                            ProcessScore();

                            // Processes bars
                            ProcessBars();

                            ProcessBiggestExplosion();
                            #endregion


                            // Tracks enemy times
                            TrackEnemyTimer();


                            #region Animators
                            // Piece processing
                            PieceAnimator();

                            // Skip the rest of the update if an animation is to be played
                            if (animatePiece ||animateGem)
                            {
                                GamePlayScreen.AnimationState = Animation.Piece;
                                animationStarted = true;
                            }

                            if (!animationStarted)
                            {
                                // Explosion finder
                                FindExplosions();
                                if (explosionFound)
                                {
                                    // Reset bool
                                    gemDropped = false;

                                    // Gem-based actions when explosion is found
                                    Gem();

                                    // This needs to be done every loop, gets the max value on the grid and assigns a single gem with that value with data from adjacent gems
                                    DropGem(FindMaxValue());


                                    if (!gemDropped)
                                    {
                                        #region Chain-related code
                                        // Revert swap boolean, account for chain on explosion
                                        CheckSwap();
                                        if (isSwapped)
                                        {
                                            explosionFound = false;

                                            // timerDefault is set to 0 only while these gems'
                                            // timers are written, then goes back to 5 for later
                                            // pieces.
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
                                        #endregion
                                    }
                                    // Reset for next piece
                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }
                            }
                            #endregion


                            #region Failsafe/Sand Attack 

                            // Settle the piece once nothing explodes and every grid position has an explosion timer
                            if (!animationStarted && !explosionFound && isSwapped && holdPiece)
                            {
                                // HoldGemOnSplit can add cells with no timer yet, so the check is
                                // repeated after it runs.
                                bool timersPending = IsAnyTimerAtZero();
                                if (!timersPending && !splitHold)
                                {
                                    HoldGemOnSplit();
                                    if (splitHold)
                                        timersPending = IsAnyTimerAtZero();
                                }

                                if (!timersPending)
                                {
                                    if (!failSafe.FailsafeEnabled && splitHold)
                                    {
                                        // Converts broken pieces into freeze time
                                        for (int i = 0; i < piecesBroken.Length; i++)
                                        {
                                            // One nonzero entry is enough: freeze is computed once
                                            // for all broken pieces and then the whole array is
                                            // cleared, so the time is not added twice.
                                            if (piecesBroken[i] > 0f)
                                            {
                                                freeze = CalculateFreeze();
                                                timerFreeze += freeze;
                                                freeze = 0;
                                                for (int j = 0; j < piecesBroken.Length; j++)
                                                {
                                                    piecesBroken[j] = 0f;
                                                }
                                                break;
                                            }
                                        }

                                        // Sand Attack processing
                                        // Class specific tier triggers
                                        if (tierOne && !attackTriggered1)
                                        {
                                            // A sand attack takes two passes: the first starts the
                                            // Sand animation and skips the rest of this update,
                                            // the second, once the animation has ended, marks the
                                            // tier as done and turns sand on.
                                            if(!animationCalled)
                                            {
                                                 GamePlayScreen.AnimationState = Animation.Sand;
                                                animationCalled = true;
                                                animationStarted = true;
                                            }
                                            else
                                            {
                                                attackTriggered1 = true;
                                                sandOn = true;
                                                animationCalled = false;
                                            }
                                        }
                                        // The tier-two attack is checked only if tier one did not
                                        // start an animation this update, so two attacks never
                                        // start together.
                                        if (!animationStarted && tierTwo && !attackTriggered2)
                                        {
                                            if(!animationCalled)
                                            {
                                                 GamePlayScreen.AnimationState = Animation.Sand;
                                                animationCalled = true;
                                                animationStarted = true;
                                            }
                                            else
                                            {
                                                attackTriggered2 = true;
                                                sandOn = true;
                                                animationCalled = false;
                                            }
                                        }

                                        // Win and game-over checks wait until no sand attack is
                                        // starting, so the board is judged after the sand rows are
                                        // written.
                                        if (!animationStarted)
                                        {
                                            #region Game Over Conditions
                                            // WinCondition call
                                            WinCondition();
                                            // Game Over if game is not won
                                            if (!winCondition)
                                            {
                                                GameOver();
                                            }
                                            #endregion

                                            // Count moves if both a gem is swapped/piece is settled and player did not fail
                                            if (!GamePlayScreen.gameOver)
                                            {
                                                // Tracks chains per stage
                                                ChainAmount();

                                                // Failsafe/nonfailsafe move piece to the middle and change boolean/data states
                                                piece.MoveToCurrent();
                                                holdPiece = false;
                                            }
                                        }
                                    }
                                    else if (failSafe.FailsafeEnabled && splitHold)
                                    {
                                        piece.MoveFailsafeToCurrent();
                                        holdPiece = false;
                                        failSafe.FailsafeEnabled = false;
                                    }
                                }
                            }
                            #endregion

                            // dropTime is kept while an animation starts, so the drop logic runs
                            // again right after the animation ends instead of waiting another 5/60
                            // second.
                            if (!animationStarted)
                                dropTime = 0.0f;
                        }

                        #region Sand animation-related code
                        // The sand timer only runs during normal play, not while an animation is
                        // playing.
                        if (!animationStarted && sandOn)
                        {
                            sandDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if(!sandPlayed)
                            {
                                sandPlayed = true;
                                AudioManager.PlayCue("Sand");
                            }
                            // After if a buffet of seconds has gone by drawing sand animation cancels
                            if (sandDurationTimer >= 20.0f)
                            {
                                sandOn = false;
                                sandDurationTimer = 0.0f;
                                SandOff();
                                sandPlayed = false;
                            }
                        }
                        #endregion
                    }
                    #region Sprite animation-related code
                    // Called regardless if an animation is triggered or not. Animations detract from game's major blocks during 1 or 2 or several frames. 
                    if (sandOn || GamePlayScreen.AnimationState == Animation.Sand)
                    {
                        sandTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (sandTimer > sandInterval)
                        {
                            currentFrame++;
                            // Frames wrap from sandFrameCount - 1 back to 0, so the sand sprite
                            // loops.
                            if (currentFrame > sandFrameCount - 1)
                            {
                                currentFrame = 0;
                            }
                            sandTimer = 0;
                        }

                        // The source rectangle selects frame currentFrame from a horizontal strip
                        // of spriteWidth-wide frames.
                        sourceRect = new Rectangle(currentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }
                    #endregion
                }
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        // Manages drawing all major class game assets
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spritebatch = this.ScreenManager.SpriteBatch;
            spritebatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spritebatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spritebatch.Draw(gridTexture, gridPosition, Color.White);
            spritebatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);
            piece.Draw(this, gameTime);

            // Draws two rectangles with padding below and above the stone grid with darker colored textures taken from stone tileset.
            spritebatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spritebatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            #region Animator-related code

            // Standard pieces draw: pieces, gems, and sand per draw
            if (GamePlayScreen.AnimationState == Animation.None || GamePlayScreen.AnimationState == Animation.Piece)
            {
                for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                {
                    for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1)
                        {
                            // Draws a an element from gridSize if the corresponding position on gemState has set to 0 i.e. no gem
                            if (gemState[i, j] == 0 && gridSize[i, j] != 7 && GamePlayScreen.timerGrid[i,j] != 0)
                            {
                                Vector2 startPos = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                                spritebatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], startPos, Color.White);
                            }

                            if (gridSize[i, j] == 7)
                            {
                                Vector2 startPos = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                                destRect = new Rectangle((int)startPos.X, (int)startPos.Y, spriteWidth, spriteHeight);
                                // Draws a darker sand
                                if (sandDurationTimer > 0.0f && sandDurationTimer < 16.0f)
                                    spritebatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], destRect, sourceRect, Color.White);
                                // Draws a transparent color so sand "fades" from gem background
                                else
                                    spritebatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], destRect, sourceRect, new Color(255, 255, 255, (int)(255f - (sandDurationTimer - 16f) * 51f)));
                            }
                        }
                    }
                }
                GemAnimation(gameTime, spritebatch);
            }

            // Sand animation draw: frame count effect that makes sand appear to rise from bottom to top
            else if (GamePlayScreen.AnimationState == Animation.Sand)
            {
                for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                {
                    for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1)
                        {
                            if (gemState[i, j] == 0 && gridSize[i, j] != 7)
                            {
                                Vector2 startPos = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                                // Pieces move up by pieceIncrement pixels, so they rise alongside
                                // the sand.
                                spritebatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], new Vector2(startPos.X, startPos.Y - pieceIncrement), Color.White);
                            }
                            // The sand sheet is drawn once for every occupied cell, so it is
                            // overdrawn many times per frame; the result is the same each time.
                            for (int p = 0; p < GamePlayScreen.GridWidth; p++)
                            {
                                for (int k = 0; k < GamePlayScreen.GridHeight + 2; k++)
                                {
                                    // The sand sheet starts at y = 680 and rises pieceIncrement
                                    // pixels plus 40 per row already written; GridHeight + 2 rows
                                    // cover the board after it has risen.
                                    destRect = new Rectangle(500 + p * 40, 680 - (pieceIncrement + (40 * rowCounter)) + k * 40, spriteWidth, spriteHeight);
                                    spritebatch.Draw(GamePlayScreen.pieceTextures[7], destRect, sourceRect, Color.White);
                                }     
                            }
                        }
                    }
                }
                GemAnimation(gameTime, spritebatch, pieceIncrement); // Extra parameter needed to keep gems and sand on same draw
            }
            #endregion


            // Re-draws the bounding box to make pieces draw within rectangle past beginning of animation
            spritebatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spritebatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            // Goes a third further than the actual grid for the window to both clear the grid and look natural
            spritebatch.Draw(backgroundTexture, new Rectangle(500, 696, 280, 24), new Rectangle(500, 696, 280, 24), Color.White);
            spritebatch.Draw(gridTexture, new Rectangle(500, 680, 280, 16), new Rectangle(16, 656, 280, 16), Color.White);

            #region Chain Amount-related code

            // Display chainAmount, the variable to track chains
            Vector2 chainTextSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * 0.5833333f; // Determined by font sizes

             // Font Shadow
             spritebatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
                 new Vector2((1280 - chainTextSize.X) / 2 - 1, 599), Color.Black, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
             spritebatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
                 new Vector2((1280 - chainTextSize.X) / 2 + 1, 601), Color.Black, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);

             // Font
             spritebatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
                 new Vector2((1280 - chainTextSize.X) / 2, 600), Color.White, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
             // A half-transparent second font is drawn on top of the white text at the same spot.
             spritebatch.DrawString(Fonts.WinScreenFont, chainAmount,
                 new Vector2((1280 - chainTextSize.X) / 2, 600), new Color(255, 255, 255, 128), 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
            #endregion

            spritebatch.End();
            base.Draw(gameTime);
        }
        #endregion
    }
}
