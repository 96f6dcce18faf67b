/*
 * Runs the screen for one stage of a falling-piece puzzle on a grid of cells. The grid state is
 * several parallel arrays indexed [row, column]: gridSize holds what sits in each cell, timerGrid
 * its timer, gemState and gemDropGrid gem data, burnGrid and fireAnimationGrid the fire attack.
 * Update steps the current piece each frame and runs the grid logic about twelve times a second,
 * which can set AnimationState to Sand, Fire or Piece. Gameplay pauses until the animation hands
 * control back to None. Draw reads the same arrays and AnimationState, so what it shows follows
 * the last Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Acupwnture
{
    /// <summary>
    /// Stage with two attacks, rising sand rows and fire. Fire turns cells into coal, and a zero
    /// timer next to coal blasts that coal out of the grid.
    /// </summary>
    internal class FireEarthGamePlayScreen : GamePlayScreen
    {
        /// <summary>
        /// Number of fire candidates still in the draw. FindFireValues adds to it and takes from
        /// it, and nothing else here resets it.
        /// </summary>
        int counter;

        /// <summary>
        /// Scales the base tables by the stage modifiers before play starts, then clears the attack
        /// flags and the fire grids.
        /// </summary>
        public FireEarthGamePlayScreen()
            : base()
        {

            // Each base requirement is multiplied by both modifiers in turn. For example, 30 with
            // a difficulty modifier of 1.5 and a stage modifier of 2 becomes 30 × 1.5 × 2 = 90.
            bars.stageRequirements = new float[] { 30, 80, 80, 40, 40 };
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.difficultyModifier;
            }

            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.stageModifier;
            }

          // The per-stage timer factors are scaled by the freeze modifier in the same way.
          bars.timerModifer = new float[] { 0.5f, 1.5f, 1.5f, 1,1 };
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] *= StageData.freezeTimerModifier;
            }
            // A new screen starts with no sand on the board and neither attack tier spent.
            // AttackSequence has not yet been run for it.
            sandOn = false;
            attackTriggered1 = false;
            attackTriggered2 = false;
            attackTriggered3 = false;
            randomized = false;
            // Leaves fireAnimationGrid with no burning cells for the first fire attack.
            InitializeFireGrid();
        }

        /// <summary>
        /// Loads this stage's art, places it against the viewport and then lets the base load the
        /// shared content.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireEarthBackground");
            // The background's bottom-right corner sits on the viewport's bottom-right corner, so
            // a texture larger than the viewport gets negative coordinates.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireEarthGrid");
            // Centres the grid, with integer division dropping a leftover pixel. A viewport 1280
            // wide and a texture 301 wide give x = 979 / 2 = 489.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextStone");
            fireSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/FireAttack");
            base.LoadContent();
        }

        /// <summary>
        /// Turns coal into empty space. Each cell whose timer is 0 checks its four neighbours,
        /// staying inside the grid at the edges. Any neighbour holding 8 (the value fire leaves
        /// behind) becomes -1, empty, with a blast and smoke at its centre.
        /// </summary>
        private void Coal()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridHeight; j++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        // A timer of 0 is the trigger. SandOff also produces zero timers on sand
                        // cells, so expiring sand blasts the coal beside it.
                        if (timerGrid[j, k] == 0)
                        {
                            if (k < GridWidth - 1 && gridSize[j, k + 1] == 8)
                            {
                                gridSize[j, k + 1] = -1;
                                // Adding 20 pixels to the cell's top-left corner gives the middle
                                // of the 40-pixel cell for the particles.
                                Vector2 explosionLocation = Piece.startingPiecePosition + Piece.GridCoordinates(j, k + 1) + new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionLocation);
                                coalSmoke.AddParticles(explosionLocation);
                            }

                            if (k > 0 && gridSize[j, k - 1] == 8)
                            {
                                gridSize[j, k - 1] = -1;
                                Vector2 explosionLocation = Piece.startingPiecePosition + Piece.GridCoordinates(j, k - 1) + new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionLocation);
                                coalSmoke.AddParticles(explosionLocation);
                            }

                            if (j < GridHeight - 1 && gridSize[j + 1, k] == 8)
                            {
                                gridSize[j + 1, k] = -1;
                                Vector2 explosionLocation = Piece.startingPiecePosition + Piece.GridCoordinates(j + 1, k) + new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionLocation);
                                coalSmoke.AddParticles(explosionLocation);
                            }

                            if (j > 0 && gridSize[j - 1, k] == 8)
                            {
                                gridSize[j - 1, k] = -1;
                                Vector2 explosionLocation = Piece.startingPiecePosition + Piece.GridCoordinates(j - 1, k) + new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionLocation);
                                coalSmoke.AddParticles(explosionLocation);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses which cells the fire attack burns. Every ordinary cell (not empty, not a gem,
        /// not sand) is numbered 1, 2, 3… in row order in burnGrid. If there are ten or fewer, all
        /// of them burn. Otherwise ten distinct ones are drawn at random. Burning cells are marked
        /// 1 in fireAnimationGrid.
        /// </summary>
        private void FindFireValues()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    //checks to see that the piece isn't a blank space or a gem.
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i, j] != 7)
                    {
                        counter++;
                        // The running count doubles as the cell's draw number.
                        burnGrid[i, j] = counter;
                    }
                }
            }

            // With ten or fewer candidates, every candidate cell burns and no random draw
            // is needed.
            if (counter <= 10)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i, j] != 7)
                        {
                            fireAnimationGrid[i, j] = 1;
                        }
                    }
                }
            }
            else if (counter > 10)
            {
                // Each pass picks one number out of 1..counter and then closes the gap, so the
                // numbers stay contiguous and no cell can be drawn twice.
                for (int burn = 0; burn < 10; burn++)
                {
                    // Next's upper bound is exclusive, so counter + 1 keeps the last candidate in
                    // range.
                    fireValue = randomizer.Next(1, counter + 1);
                    for (int i = 0; i < GridHeight; i++)
                    {
                        for (int j = 0; j < GridWidth; j++)
                        {
                            // The match is tested before the decrement on each cell. A cell that
                            // moves down onto fireValue in this pass is therefore not burned in
                            // the same pass.
                            if (burnGrid[i, j] == fireValue)
                            {
                                fireAnimationGrid[i, j] = 1;
                                burnGrid[i, j] = 0;
                            }

                            // Renumbers the cells above the drawn one. With 12 candidates and a
                            // draw of 5, cells 6..12 become 5..11 and counter drops to 11. The
                            // burned cell is now 0 and is never drawn again, because draws start
                            // at 1.
                            if (burnGrid[i, j] > fireValue)
                            {
                                burnGrid[i, j]--;
                            }
                        }
                    }
                    // One candidate fewer for the next draw.
                    counter--;
                }
            }
        }

        /// <summary>
        /// Raises the whole grid one row and lays a row of sand in row 16. The timers and gem data
        /// travel with their cells.
        /// </summary>
        private void WriteSand()
        {
            // Swapping row i with row i − 1 for each i from the top down carries old row 0 to the
            // last row. Every other row moves up by one, so the contents that leave the top come
            // back at the bottom.
            for (int i = 1; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    int cellDestination = gridSize[i, j];
                    gridSize[i, j] = gridSize[i - 1, j];
                    gridSize[i - 1, j] = cellDestination;

                    int timerDestination = timerGrid[i, j];
                    timerGrid[i, j] = timerGrid[i - 1, j];
                    timerGrid[i - 1, j] = timerDestination;

                    int dropDestination = gemDropGrid[i, j];
                    gemDropGrid[i, j] = gemDropGrid[i - 1, j];
                    gemDropGrid[i - 1, j] = dropDestination;

                    int gemDestination = gemState[i, j];
                    gemState[i, j] = gemState[i - 1, j];
                    gemState[i - 1, j] = gemDestination;
                }
            }

            // Overwrites row 16 with 7, the value Draw renders as sand.
            for (int i = 0; i < GridWidth; i++)
            {
                gridSize[16, i] = 7;
            }
        }

        /// <summary>
        /// Ends the sand effect by zeroing the timers of all sand cells. Coal then treats those
        /// cells as triggers, and the check that holds back the next piece sees them.
        /// </summary>
        private void SandOff()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 7)
                    {
                        timerGrid[i, j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Stops at the first zero it meets.
        /// </summary>
        private bool HasZeroTimer()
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

        /// <summary>
        /// Runs one frame of play while the game is not over. The order is: the opening bar roll,
        /// queued music, the sand rise, normal play with its grid step, then the fire and sand
        /// sprite timing.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                     bool coveredByOtherScreen)
        {
            if (!gameOver)
            {
                #region Timer Bars
                // Opening fill: BarRoll runs on every fifth frame (the interval counter counts 0
                // to 4). After 15 rolls, which take 75 frames, the bars stop.
                if (barCounter < 15)
                {
                    if (elementFillPlayed == false)
                    {
                        elementFillPlayed = true;
                        AudioManager.PlayCue("ElementFill");
                    }
                    // The fill cue plays once, on the first frame of the roll.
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
                #endregion

                #region Music
                if (IsActive)
                {
                    // Waits 0.2 seconds of active time, then queues the four stage tracks once.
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
                    #endregion

                    #region Sand

                    if (AnimationState == Animation.Sand)
                    {
                        // Three rows of sand rise per attack. pieceIncrement counts frames and is
                        // also the pixel lift Draw applies, so a 40-pixel row climbs one pixel per
                        // frame. WriteSand commits the shift when the lift reaches 40.
                        if (rowCounter < 3)
                        {

                            // Zero is excluded so that the first frame of the animation does not
                            // shift a row at once.
                            if (pieceIncrement % 40 == 0 && pieceIncrement != 0)
                            {
                                WriteSand();
                                rowCounter++;
                                pieceIncrement = 0;
                                // Each new row can push the stack past the top, so the end of the
                                // game is checked after every shift and the animation stops at
                                // once if it has come.
                                GameOver();
                                if (gameOver)
                                {
                                    AnimationState = Animation.None;
                                }
                            }
                        }
                        else
                        {
                            AnimationState = Animation.None;
                            rowCounter = 0;
                        }
                        pieceIncrement++;
                    }

                    #endregion

                    #region Normal State
                    bool animationStarted = false;
                    if (AnimationState == Animation.None)
                    {
                        float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        ConvertFreeze();

                        // While freeze seconds remain, the enemy's timer does not advance. Each
                        // full second of play removes one freeze second from timerFreeze and from
                        // rollingFreeze.
                        if (timerFreeze == 0)
                        {
                            enemyTimer += elapsed;
                        }
                        else if (timerFreeze > 0)
                        {
                            // second is reset to 0 rather than reduced by 1, so time beyond the
                            // full second in that frame is not carried over.
                            second += elapsed;
                            if (second >= 1.0f)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }

                        // Once triggered, the cooldown runs for 15 seconds. It is then cleared
                        // together with its trigger flag.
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
                        // Lock delay: a piece resting on the stack may still slide for 0.3
                        // seconds. A hard bottom collision skips the delay.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            if (pieceHold <= .3f)
                            {
                                // A sideways move restarts the delay only when the piece no longer
                                // reports resting. Otherwise the wait keeps growing.
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) ||
                                    InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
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
                                // The delay is over. holdCollision sends the next frame into the
                                // lock branch.
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0;
                            }
                        }
                        else if (piece.BottomCollision && holdCollision || piece.HardBottomCollision)
                        {
                            // The piece is locked. The chain restarts at ×1, and setTimer asks the
                            // next grid step to write gems and reset timers once.
                            setTimer = true;
                            chainMult = 1.0f;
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
                            // Falling speed is fixed per frame, not per second: 1/60 of a row per
                            // Update, which is one row every 60 frames.
                            piece.positionRow += 0.016666668f;
                        }
                        dropTime += elapsed;
                        // The grid logic runs about twelve times a second. dropTime is left alone
                        // while an animation starts, so the step runs again on the first frame
                        // back in the None state.
                        if (dropTime > 0.083333336f)
                        {
                            DropPieces();
                            CheckSwap();
                            // setTimer is cleared here so that one lock writes the gems and resets
                            // the timers only once.
                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }
                            Linkers();
                            Coal();

                            // A value of -1 means there is no piece for the failsafe to break.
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

                            // When pieces or gems must animate, control goes to the Piece state.
                            // Explosions and the next piece wait until it ends.
                            PieceAnimator();
                            if (animatePiece || animateGem)
                            {
                                AnimationState = Animation.Piece;
                                animationStarted = true;
                            }
                            else
                            {
                            // Each explosion found in this step can start another chain link if
                            // the grid settles.
                            FindExplosions();
                            if (explosionFound)
                            {
                                gemDropped = false;

                                Gem();
                                DropGem(FindMaxValue());

                                if (!gemDropped)
                                {
                                    // When no gem dropped and CheckSwap reports isSwapped, the
                                    // explosion counts as a chain link. The multiplier grows by
                                    // half each time: 1, 1.5, 2.25, and so on.
                                    CheckSwap();
                                    if (isSwapped)
                                    {
                                        explosionFound = false;
                                        // ResetTimer runs while timerDefault is 0, and the default
                                        // goes back to 5 once it has run.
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

                            // The next piece is released only when there is no explosion left,
                            // isSwapped is set, a locked piece is waiting and no cell's timer is
                            // 0.
                            if (!explosionFound && isSwapped && holdPiece && !HasZeroTimer())
                            {
                                if (splitHold == false)
                                {
                                    HoldGemOnSplit();
                                }

                                if (splitHold == true && !HasZeroTimer())
                                {
                                if (failSafe.FailsafeEnabled == false)
                                {
                                    //Attack Things
                                    #region freeze
                                    for (int i = 0; i < piecesBroken.Length; i++)
                                    {
                                        // Any broken-piece count above zero adds one
                                        // CalculateFreeze result. All the counts are then cleared,
                                        // so the same breaks are not counted twice.
                                        if (piecesBroken[i] > 0)
                                        {
                                            freeze = CalculateFreeze();
                                            timerFreeze += freeze;
                                            freeze = 0;
                                            for (int k = 0; k < piecesBroken.Length; k++)
                                            {
                                                piecesBroken[k] = 0;
                                            }
                                            break;
                                        }
                                    }

                                    #endregion

                                    // AttackSequence runs once per screen to set firstAttack. With
                                    // 0, the first tier brings sand and the second brings fire.
                                    // With 1, the order is reversed.
                                    if (tierOne && !attackTriggered1)
                                    {
                                        if (!randomized)
                                        {
                                            AttackSequence();
                                            randomized = true;
                                        }
                                        if (firstAttack == 0)
                                        {
                                            // The sand attack takes two passes. The first starts
                                            // the animation. After the Sand state returns to None
                                            // and the grid step reaches here again, the second
                                            // pass marks the tier as spent and turns sandOn on.
                                            if (!animationCalled)
                                            {
                                                AnimationState = Animation.Sand;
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
                                        else if (firstAttack == 1)
                                        {
                                            // Fire is marked as spent as soon as it starts.
                                            // FindFireValues picks its cells before the Fire state
                                            // runs.
                                            AnimationState = Animation.Fire;
                                            attackTriggered1 = true;
                                            FindFireValues();
                                            animationStarted = true;
                                        }
                                    }
                                    // animationStarted keeps the second tier from starting in the
                                    // same step as the first.
                                    if (!animationStarted && tierTwo && !attackTriggered2)
                                    {
                                        if (firstAttack == 1)
                                        {
                                            if (!animationCalled)
                                            {
                                                AnimationState = Animation.Sand;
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
                                        else if (firstAttack == 0)
                                        {
                                            AnimationState = Animation.Fire;
                                            attackTriggered2 = true;
                                            FindFireValues();
                                            animationStarted = true;
                                        }
                                    }
                                    // With no attack animation pending, the win and loss checks
                                    // run. Only a game that goes on gets its next piece.
                                    if (!animationStarted)
                                    {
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
                                else
                                {
                                    // While the failsafe is enabled, its piece takes the place of
                                    // the normal next piece and the failsafe is switched off.
                                    piece.MoveFailsafeToCurrent();
                                    holdPiece = false;
                                    failSafe.FailsafeEnabled = false;
                                }
                                }
                            }
                            }
                            // Keeping dropTime makes the step repeat at once after the animation.
                            if (!animationStarted)
                            {
                                dropTime = 0;
                            }
                        }

                        // Sand lasts 20 seconds of normal-state time and does not count during an
                        // animation. The cue plays once per sand spell.
                        if (sandOn && !animationStarted)
                        {
                            sandDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (!sandPlayed)
                            {
                                sandPlayed = true;
                                AudioManager.PlayCue("Sand");
                            }
                            // At 20 seconds the sand ends, and SandOff zeros the sand cells'
                            // timers.
                            if (sandDurationTimer >= 20)
                            {
                                sandOn = false;
                                sandDurationTimer = 0;
                                SandOff();
                                sandPlayed = false;
                            }
                        }
                    }
                    #endregion

                    #region Fire State
                    if (AnimationState == Animation.Fire)
                    {
                        #region Play Animation
                        if (!firePlayed)
                        {
                            AudioManager.PlayCue("FireSound");
                            firePlayed = true;
                        }
                        fireTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        // Advances one flame frame per fireInterval milliseconds.
                        if (fireTimer > fireInterval)
                        {
                            fireCurrentFrame++;
                            // After the last frame, the burned cells become coal (8), the marks
                            // are cleared and the frame counter starts over for the next attack.
                            if (fireCurrentFrame > fireFrameCount - 1)
                            {
                                AnimationState = Animation.None;
                                for (int i = 0; i < GridHeight; i++)
                                {
                                    for (int j = 0; j < GridWidth; j++)
                                    {
                                        if (fireAnimationGrid[i, j] == 1)
                                        {
                                            gridSize[i, j] = 8;
                                        }
                                    }
                                }
                                InitializeFireGrid();
                                fireCurrentFrame = 0;
                                firePlayed = false;
                            }
                            fireTimer = 0;
                        }
                        for (int i = 0; i < GridHeight; i++)
                        {
                            for (int j = 0; j < GridWidth; j++)
                            {
                                // From frame 6 on, the marked cells are emptied so that only
                                // flames show there. The coal is written back when the animation
                                // ends.
                                if (fireCurrentFrame >= 6 && AnimationState == Animation.Fire)
                                {
                                    if (fireAnimationGrid[i, j] == 1)
                                    {
                                        gridSize[i, j] = -1;
                                    }
                                }
                            }
                        }
                        // Picks the frame's column from the horizontal strip: x = frame ×
                        // spriteWidth, so frame 3 with 40-pixel frames starts at x = 120.
                        sourceRect = new Rectangle(fireCurrentFrame * spriteWidth, 0, spriteWidth, spriteHeight);

                        #endregion
                    }
                    // Sand frames loop without end. sourceRect is shared with the fire, so the
                    // sand frame set here is the one used when both are running.
                    if (sandOn || AnimationState == Animation.Sand)
                    {
                        sandTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (sandTimer > sandInterval)
                        {
                            sandCurrentFrame++;
                            if (sandCurrentFrame > sandFrameCount - 1)
                            {
                                sandCurrentFrame = 0;
                            }
                            sandTimer = 0;
                        }
                        sourceRect = new Rectangle(sandCurrentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }
                    #endregion
                }

                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        /// <summary>
        /// Draws the board for the current AnimationState inside one non-premultiplied alpha batch,
        /// then draws the chain text and hands over to the base.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);
            piece.Draw(this, gameTime);
            #region draw transparent bg
            // Redraws the strip above the field, from x 500 to 780, out of the background and the
            // grid texture's top edge. This covers whatever part of the piece has been drawn
            // there.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);
            #endregion
            #region No Animation
            // The Piece state draws like the normal state; GemAnimation shows the moving gems.
            if (AnimationState == Animation.None || AnimationState == Animation.Piece)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1)
                        {
                            #region pieces
                            // Gems, sand and cells whose timer is 0 are left out of this layer.
                            if (gemState[i, j] == 0 && gridSize[i, j] != 7 && timerGrid[i, j] != 0)
                            {
                                Vector2 location = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                                spriteBatch.Draw(pieceTextures[gridSize[i, j]], location, Color.White);
                            }
                            #endregion

                            #region sand
                            if (gridSize[i, j] == 7)
                            {
                                Vector2 location2 = Piece.startingPiecePosition +
                                                    Piece.GridCoordinates(i, j);
                                destRect = new Rectangle((int)location2.X,
                                                         (int)location2.Y,
                                                         spriteWidth, spriteHeight);
                                // Sand is fully opaque up to 16 seconds, then fades by 51 alpha
                                // per second. At 18 seconds the alpha is 255 − 2 × 51 = 153.
                                if (sandDurationTimer > 0 && sandDurationTimer < 16)
                                {
                                    spriteBatch.Draw(pieceTextures[gridSize[i, j]], destRect, sourceRect, Color.White);
                                }
                                else
                                {
                                    // The fade reaches 0 at 21 seconds, after the 20 seconds at
                                    // which Update ends the sand.
                                    spriteBatch.Draw(pieceTextures[gridSize[i, j]], destRect, sourceRect,
                                                 new Color(255, 255, 255, (int)(255 - (sandDurationTimer - 16.0f) * 51.0f)));
                                }
                            }
                            #endregion
                        }
                    }
                }
                GemAnimation(gameTime, spriteBatch);
            }
            #endregion

            #region Sand Animation
            if (AnimationState == Animation.Sand)
            {

                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {

                        if (gridSize[i, j] != -1)
                        {
                            #region pieces
                            // During the rise, the pieces are lifted by pieceIncrement pixels to
                            // match the sand below them.
                            if (gemState[i, j] == 0 && gridSize[i, j] != 7)
                            {
                                Vector2 location = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                                spriteBatch.Draw(pieceTextures[gridSize[i, j]], new Vector2(location.X, location.Y - pieceIncrement), Color.White);
                            }
                            #endregion
                            for (int column = 0; column < GridWidth; column++)
                            {
                                for (int row = 0; row < GridHeight + 2; row++)
                                {
                                    // The sand band starts at y 680 and climbs 40 pixels per
                                    // committed row plus the current lift. With rowCounter 1 and
                                    // pieceIncrement 10, its top is at 680 − 50 = 630.
                                    destRect = new Rectangle(500 + column * 40, 680 - (pieceIncrement + 40 * rowCounter) + row * 40, spriteWidth, spriteHeight);
                                    spriteBatch.Draw(pieceTextures[7], destRect, sourceRect, Color.White);
                                }
                            }
                        }
                    }
                }
                GemAnimation(gameTime, spriteBatch, pieceIncrement);
            }
            #endregion

            #region fire
            // During fire, all non-gem cells are drawn, sand included, then the gems, and the
            // flame frame goes on top of each marked cell.
            if (AnimationState == Animation.Fire)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1 && gemState[i, j] == 0)
                        {
                            #region pieces
                                Vector2 location = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                                spriteBatch.Draw(pieceTextures[gridSize[i, j]], location, Color.White);
                            #endregion
                        }
                    }
                }
                GemAnimation(gameTime, spriteBatch);
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (fireAnimationGrid[i, j] == 1)
                        {
                            Vector2 location = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                            destRect = new Rectangle((int)location.X, (int)location.Y, spriteWidth, spriteHeight);
                            spriteBatch.Draw(fireSpriteSheet, destRect, sourceRect, Color.White);
                        }
                    }
                }
            }
            #endregion
            #region draw more transparen bg
            // Redraws the top strip and also the bottom strip, from y 680 to 720. This hides the
            // rising sand band and any piece drawn past the field's edges.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 696, 280, 24), new Rectangle(500, 696, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 680, 280, 16), new Rectangle(16, 656, 280, 16), Color.White);
            #endregion
            // The text is scaled by 0.35 / 0.6, about 0.58, and centred on a width of 1280: a
            // scaled width of 200 gives x = 540.
            Vector2 size = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * (0.35f / 0.6f);
            // Two black copies offset by one pixel up-left and down-right form an outline behind
            // the white text.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size.X) / 2 - 1, 599), Color.Black, 0, Vector2.Zero, .35f / 0.6f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size.X) / 2 + 1, 601), Color.Black, 0, Vector2.Zero, .35f / 0.6f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size.X) / 2, 600), Color.White, 0, Vector2.Zero, .35f / 0.6f, SpriteEffects.None, 0);
            // A half-transparent pass in the second font is laid over the white text.
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280 - size.X) / 2, 600), new Color(255, 255, 255, 128), 0, Vector2.Zero, .35f / 0.6f, SpriteEffects.None, 0);

            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
