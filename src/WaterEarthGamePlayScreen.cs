/*
 * Runs one game-play screen in which falling pieces fill a grid, groups of gems explode and drop,
 * and an enemy answers settled pieces with two ice-block attacks, each followed by a rising layer
 * of sand. Update drives a small state machine through GamePlayScreen.AnimationState: Ice makes a
 * block fall pixel by pixel until it reaches endLocation and is written into the grid, Sand
 * scrolls the field up by whole 40-pixel rows through WriteSand, Piece waits on gem animations,
 * and None runs the timed logic pass. Grid contents live in parallel arrays gridSize, timerGrid,
 * gemDropGrid and gemState indexed [row, column], which the helpers here read or swap together;
 * gridSize 9 and 10 mark the cells of the two ice blocks and 7 marks sand. Draw reads the same
 * arrays and state to draw each block once, fade the sand and lift everything by pieceIncrement
 * while sand rises.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Acupwnture
{
    /// <summary>
    /// Adds the ice and sand attack sequence to GamePlayScreen. iceCalled records that the current
    /// attack's block has already been placed, so the next settle moves on to the sand step.
    /// holdIce is set when a sand period ends and cleared when a chain swap follows an explosion;
    /// while it is set, DropGem does not turn a falling ice cell into a pending crack.
    /// </summary>
    class WaterEarthGamePlayScreen : GamePlayScreen
    {
      // Fields
        bool iceCalled,
             holdIce;

      //Constructors
        public WaterEarthGamePlayScreen()
            : base()
        {
            // Two cracks break an ice block: IceExplode sets animateIce1 or animateIce2 once
            // breakCounter1 or breakCounter2 reaches this value, and Draw has textures only for
            // zero cracks and one crack.
            breakCounterMax = 2;

            // Five stage targets, each scaled first by the difficulty modifier and then by the
            // stage modifier; with both at 1.5, the first target becomes 30 × 1.5 × 1.5 = 67.5.
            bars.stageRequirements = new float[5] {30, 90, 50, 30, 110};
            for (int i = 0; i < bars.stageRequirements.Length; i++)
                bars.stageRequirements[i] *= StageData.difficultyModifier;
            for (int i = 0; i < bars.stageRequirements.Length; i++)
                bars.stageRequirements[i] *= StageData.stageModifier;

            // One timer factor per stage, the same length as the targets, each scaled by the
            // freeze-timer modifier; a modifier of 2 turns the list into 1, 3, 2, 1, 3.5.
            bars.timerModifer = new float[] { .5f, 1.5f, 1, .5f, 1.75f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
                bars.timerModifer[i] *= StageData.freezeTimerModifier;
            
            // Sand starts off; Update turns it on only after the sand step of an attack has
            // finished.
            sandOn = false;

            // No attack has run yet; attackTriggered1 and attackTriggered2 also choose which ice
            // writer Update calls and which branch of DropIce runs.
            attackTriggered1 = false;
            attackTriggered2 = false;
            attackTriggered3 = false;
            // No ice cell has moved during a gem drop yet, so no crack is pending.
            checkIceDrop1 = false;
            checkIceDrop2 = false;

            // endLocation at the origin is the "nothing picked yet" value that FindIcePosition1
            // and FindIcePosition2 test before falling back to a bottom row.
            endLocation = new Vector2(0, 0);
            randomizer = new Random();
        }

      //LoadContent Method
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WaterEarthBackground");
            // Places the background so its bottom-right corner meets the viewport's bottom-right
            // corner; a texture larger than the viewport gets a negative offset.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);
            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WaterEarthGrid");
            // Centres the grid in the viewport; integer division rounds the offset down, so a
            // leftover of 101 pixels puts the grid 50 pixels in.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);
            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextWater");

            // Each attack has two textures, the a version for an unbroken block and the b version
            // after one crack; Draw chooses between them with breakCounter1 and breakCounter2.
            iceAttack1a = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack1a");
            iceAttack1b = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack1b");
            iceAttack2a = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2a");
            iceAttack2b = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2b");

            base.LoadContent();
        }

      //Drop Gems
        protected override void DropGem(int numberOfGems)
        {
            // A system to lower each collection of gems individually on their own specified number in 'gemDropGrid'.
            for (int i = 1; i <= numberOfGems; i++)
            {
                // Each group number i in gemDropGrid moves as a unit. numberMatches counts the
                // group's cells, and swapMatches counts those with room below: an empty square
                // (gridSize -1), or, above the second-to-last row, another cell of the same group
                // that will move too.
                int swapMatches = 0;
                int numberMatches = 0;

                // Rows stop before GridHeight - 1 because row + 1 is read; a group cell in the
                // bottom row is therefore never counted or moved here.
                for (int row = 0; row < GridHeight - 1; row++)
                {
                    for (int column = 0; column < GridWidth; column++)
                    {
                        if (gemDropGrid[row, column] == i)
                        {
                            numberMatches++;

                            if ((gemDropGrid[row + 1, column] == gemDropGrid[row, column] || gridSize[row + 1, column] == -1) && row != GridHeight - 2)
                                swapMatches++;

                            // On the second-to-last row only an empty square below counts, because
                            // the bottom row is never moved to make room.
                            if (row == GridHeight - 2 && gridSize[row + 1, column] == -1)
                                swapMatches++;
                        }
                    }
                }

                // The group drops one row only if every cell has room. For example, a group in
                // rows 5 and 6 of one column with row 7 empty gives numberMatches 2 and
                // swapMatches 2. Scanning bottom-up moves row 6 into row 7 first, so row 5 then
                // swaps with the newly emptied row 6. Scanning top-down, row 5 would swap with its
                // own group's cell, and the group would end in rows 5 and 7.
                for (int row = GridHeight - 2; row >= 0; row--)
                {
                    for (int column = GridWidth - 1; column >= 0; column--)
                    {
                        if (gemDropGrid[row, column] == i && swapMatches > 0 && numberMatches > 0 && swapMatches == numberMatches)
                        {
                            //New ice cracking logic
                            if (gridSize[row, column] == 9 && !holdIce)
                                checkIceDrop1 = true;
                            // A moving cell of either ice block only raises a pending-crack flag.
                            // Once pieces settle, Update turns the flag into one breakCounter
                            // increment. While holdIce is set after a sand period, blocks can move
                            // without being flagged.
                            if (gridSize[row, column] == 10 && !holdIce)
                                checkIceDrop2 = true;

                          //Change corresponding values in multiple two-dimensional integer arrays when gems drop.
                            int storeGemSize = gridSize[row, column];
                            // All four arrays swap together so each cell's size, timer, group and
                            // state stay on the same square; leaving one out would, for example,
                            // leave a timer behind in the old row.
                            gridSize[row, column] = gridSize[row + 1, column];
                            gridSize[row + 1, column] = storeGemSize;

                            int storeGemTimer = timerGrid[row, column];
                            timerGrid[row, column] = timerGrid[row + 1, column];
                            timerGrid[row + 1, column] = storeGemTimer;

                            int storeGemDrop = gemDropGrid[row, column];
                            gemDropGrid[row, column] = gemDropGrid[row + 1, column];
                            gemDropGrid[row + 1, column] = storeGemDrop;

                            int storeGemState = gemState[row, column];
                            gemState[row, column] = gemState[row + 1, column];
                            gemState[row + 1, column] = storeGemState;

                            // Any swap marks the drop as still moving; Update checks gemDropped
                            // after the call to decide whether to look for a swap and score a
                            // chain instead.
                            gemDropped = true;
                        }
                    }
                }
            }
        }

      // Water Earth Stuff
        private void FindIcePosition1()
        {
            // Next(0, 2) returns 0 or 1: 0 aims the 3×3 block at columns 0 to 2, and 1 aims it at
            // columns from 4 on. The search runs downward from row 1 and stops at the first row
            // whose row + 3 holds anything in those columns.
            attackLocation1 = randomizer.Next(0, 2);

            if (attackLocation1 == 0)
            {
                // Row stays below GridHeight - 3 so that row + 3 is always inside the grid.
                for (int row = 1; row < GridHeight - 3; row++)
                {
                    for (int column = 0; column < 3; column++)
                    {
                        if (gridSize[row + 3, column] != -1)
                        {
                            // The block rests on the first row from the top that holds anything in
                            // its three columns, so its top row is three rows above that one.
                            endLocation = Piece.GridCoordinates(row, 0);
                            return;
                        }

                        // Until an occupied square is found, the top row defaults to 14, giving
                        // rows 14 to 16, the bottom three rows up to the row that WriteSand
                        // refills. The default is used only while endLocation is still at the
                        // origin, and a later hit overwrites it and returns.
                        if (endLocation.X == 0 && endLocation.Y == 0)
                        {
                            endLocation = Piece.GridCoordinates(14, 0);
                        }
                    }
                }
            }

            if (attackLocation1 == 1)
            {
                for (int row = 1; row < GridHeight - 3; row++)
                {
                    for (int column = 4; column < GridWidth; column++)
                    {
                        if (gridSize[row + 3, column] != -1)
                        {
                            // The block is anchored at column 4 whichever of columns 4 onward held
                            // the hit, just as the left side always anchors at column 0.
                            endLocation = Piece.GridCoordinates(row, 4);
                            return;
                        }

                        if (endLocation.X == 0 && endLocation.Y == 0)
                        {
                            endLocation = Piece.GridCoordinates(14, 4);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places the 4×4 second block on the side opposite the first, after clearing endLocation
        /// so the origin test below works again. If the first block went left (columns 0 to 2),
        /// this one takes columns from 3 on; if the first went right (from 4 on), this one takes
        /// columns 0 to 3, so the two never share a column. The search stops at the first row whose
        /// row + 4 is occupied and otherwise falls back to row 13, the top of rows 13 to 16.
        /// </summary>
        private void FindIcePosition2()
        {
            endLocation.X = 0;
            endLocation.Y = 0;

            if (attackLocation1 == 0)
                attackLocation2 = 1;
            else if (attackLocation1 == 1)
                attackLocation2 = 0;

            if (attackLocation2 == 0)
            {
                for (int row = 1; row < GridHeight - 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        if (gridSize[row + 4, column] != -1)
                        {
                            endLocation = Piece.GridCoordinates(row, 0);
                            return;
                        }

                        if (endLocation.X == 0 && endLocation.Y == 0)
                        {
                            endLocation = Piece.GridCoordinates(13, 0);
                        }
                    }
                }
            }

            if (attackLocation2 == 1)
            {
                for (int row = 1; row < GridHeight - 4; row++)
                {
                    for (int column = 3; column < GridWidth; column++)
                    {
                        if (gridSize[row + 4, column] != -1)
                        {
                            endLocation = Piece.GridCoordinates(row, 3);
                            return;
                        }

                        if (endLocation.X == 0 && endLocation.Y == 0)
                        {
                            endLocation = Piece.GridCoordinates(13, 3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts at most one crack per block per call. The first cell of block 9, and then of
        /// block 10, whose square directly above has a timer of 0 adds one to that block's
        /// breakCounter and plays the crack cue. The goto then leaves the scan, so a block under
        /// several such squares still gains only one crack. The scans start at row 1 because row -
        /// 1 is read.
        /// </summary>
        private void IceExplode()
        {
            for (int row = 1; row < GridHeight - 1; row++)
            {
                for (int column = 0; column < GridWidth; column++)
                {
                    if (gridSize[row, column] == 9 && timerGrid[row - 1, column] == 0)
                    {
                        breakCounter1++;
                        AudioManager.PlayCue("IceCrack");
                        goto skipIceCrack1;
                    }
                }
            }

            skipIceCrack1:

            for (int row = 1; row < GridHeight - 1; row++)
            {
                for (int column = 0; column < GridWidth; column++)
                {
                    if (gridSize[row, column] == 10 && timerGrid[row - 1, column] == 0)
                    {
                        breakCounter2++;
                        AudioManager.PlayCue("IceCrack");
                        goto skipIceCrack2;
                    }
                }
            }

            skipIceCrack2:

            if (breakCounter1 >= breakCounterMax)
            {
                // Once a block has reached breakCounterMax cracks, its explosion flag is set if
                // any of its cells is still in the grid; Update then switches to Animation.Piece
                // on the same logic pass.
                for (int row = 0; row < GridHeight; row++)
                {
                    for (int column = 0; column < GridWidth; column++)
                    {
                        if (gridSize[row, column] == 9)
                        {
                            animateIce1 = true;
                            AudioManager.PlayCue("IceXplode3");
                        }
                    }
                }
            }

            if (breakCounter2 >= breakCounterMax)
            {
                for (int row = 0; row < GridHeight; row++)
                {
                    for (int column = 0; column < GridWidth; column++)
                    {
                        if (gridSize[row, column] == 10)
                        {
                            animateIce2 = true;
                            AudioManager.PlayCue("IceXplode3");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns endLocation's pixel position back into grid indices by dividing by 40, with X
        /// giving the column and Y the row, and stamps a 3×3 block of 9 there. A position of (160,
        /// 560) becomes column 4, row 14, filling columns 4 to 6 and rows 14 to 16; the int cast
        /// truncates, so 179 / 40 is still column 4.
        /// </summary>
        private void WriteIceToGrid1()
        {
            int positionX = (int)endLocation.X / 40;
            int positionY = (int)endLocation.Y / 40;

            for (int row = positionY; row < positionY + 3; row++)
            {
                for (int column = positionX; column < positionX + 3; column++)
                {
                    gridSize[row, column] = 9;
                    // gemState 1 keeps these cells out of Draw's plain-gem passes, which draw only
                    // cells with gemState 0.
                    gemState[row, column] = 1;
                    timerGrid[row, column] = -1;
                }
            }
        }

        /// <summary>
        /// Same conversion as WriteIceToGrid1 but stamps a 4×4 block of 10; a position of (120,
        /// 520) fills columns 3 to 6 and rows 13 to 16.
        /// </summary>
        private void WriteIceToGrid2()
        {
            int positionX = (int)endLocation.X / 40;
            int positionY = (int)endLocation.Y / 40;

            for (int row = positionY; row < positionY + 4; row++)
            {
                for (int column = positionX; column < positionX + 4; column++)
                {
                    gridSize[row, column] = 10;
                    gemState[row, column] = 1;
                    timerGrid[row, column] = -1;
                }
            }
        }

        /// <summary>
        /// Gives every cell with gemState 0 the timer -1 that the ice writers also use; Update
        /// calls this right after WriteGemsToGrid when a block lands.
        /// </summary>
        private void ResetAttackTimer()
        {
            for (int row = 0; row < GridHeight; row++)
            {
                for (int column = 0; column < GridWidth; column++)
                {
                    if (gemState[row, column] == 0)
                    {
                        timerGrid[row, column] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Lets a landed block fall straight down until something is under it. Scanning top-down,
        /// the first row holding the block's left-edge cell is its top row. If the row just under
        /// the block is empty across its width, the top row is cleared and that row is filled,
        /// moving the block down one. The scan then meets the block again on the next row, so one
        /// call drops it all the way. A blocked block ends the whole call through return.
        /// </summary>
        private void DropIce()
        {
            if (!attackTriggered2)
            {
                for (int row = 1; row < GridHeight - 3; row++)
                {
                    // Column steps by 4, visiting 0 and 4, the left edges FindIcePosition1 uses;
                    // before attackTriggered2 is set, only 9 blocks move.
                    for (int column = 0; column < GridWidth; column += 4)
                    {
                        if (gridSize[row, column] == 9)
                        {
                            // Any cell under the block's three columns stops the fall here.
                            if (gridSize[row + 3, column] != -1 || gridSize[row + 3, column + 1] != -1 || gridSize[row + 3, column + 2] != -1)
                            {
                                return;
                            }

                            // Only gridSize and gemState move; the vacated top row gets gemState 0
                            // so Draw treats it as a plain cell again.
                            for (int prevIce = column; prevIce < column + 3; prevIce++)
                            {
                                gridSize[row, prevIce] = -1;
                                gemState[row, prevIce] = 0;
                            }

                            for (int currentIce = column; currentIce < column + 3; currentIce++)
                            {
                                gridSize[row + 3, currentIce] = 9;
                                gemState[row + 3, currentIce] = 1;
                            }
                        }
                    }
                }
            }

            if (attackTriggered2)
            {
                for (int row = 1; row < GridHeight - 4; row++)
                {
                    // Steps of 3 visit 0 and 3, the left edges FindIcePosition2 uses; once
                    // attackTriggered2 is set, only 10 blocks move.
                    for (int column = 0; column < GridWidth - 1; column += 3)
                    {
                        if (gridSize[row, column] == 10)
                        {
                            if (gridSize[row + 4, column] != -1 || gridSize[row + 4, column + 1] != -1 || gridSize[row + 4, column + 2] != -1 || gridSize[row + 4, column + 3] != -1)
                            {
                                return;
                            }

                            for (int prevIce = column; prevIce < column + 4; prevIce++)
                            {
                                gridSize[row, prevIce] = -1;
                                gemState[row, prevIce] = 0;
                            }

                            for (int currentIce = column; currentIce < column + 4; currentIce++)
                            {
                                gridSize[row + 4, currentIce] = 10;
                                gemState[row + 4, currentIce] = 1;
                            }
                        }
                    }
                }
            }
        }

      // Sand Write
        private void WriteSand()
        {
            // Raises the whole field by one row. Swapping each row with the one above, from row 1
            // downward, carries the old top row down one step at a time: rows A, B, C become B, A,
            // C and then B, C, A. Every row rises by one, and the old top row ends in the bottom
            // row.
            for (int row = 1; row < GridHeight; row++)
            {
                for (int column = 0; column < GridWidth; column++)
                {

                  // Storage value
                    int storeGemSize = gridSize[row, column];

                  // Moving the below space into the current space
                    gridSize[row, column] = gridSize[row - 1, column];

                    gridSize[row - 1, column] = storeGemSize;
                  // *** End ***

                  // We are moving all the integer values successively like we did above.
                    int storeGemTimer = timerGrid[row, column];
                    timerGrid[row, column] = timerGrid[row - 1, column];
                    timerGrid[row - 1, column] = storeGemTimer;

                    int storeGemDrop = gemDropGrid[row, column];
                    gemDropGrid[row, column] = gemDropGrid[row - 1, column];
                    gemDropGrid[row - 1, column] = storeGemDrop;

                    int storeGemState = gemState[row, column];
                    gemState[row, column] = gemState[row - 1, column];
                    gemState[row - 1, column] = storeGemState;
                }
            }

            // Only gridSize of row 16 becomes sand; that row keeps the timer, group and state that
            // came down from the old top row. Each call therefore adds one row of sand at row 16.
            for (int column = 0; column < GridWidth; column++)
            {
                gridSize[16, column] = 7;
            }
        }

      // Sand Turn Off
        private void SandOff()
        {
            // A timer of 0 puts each sand cell in the timed-out state that Update's settle check
            // and IceExplode's crack test look for.
            for (int row = 0; row < GridHeight; row++)
            {
                for (int column = 0; column < GridWidth; column++)
                {
                    if (gridSize[row, column] == 7)
                        timerGrid[row, column] = 0;
                }
            }
        }

      // Update Method
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Nothing here runs once gameOver is set, including base.Update.
            if (!gameOver)
            {
              // Background element fill, runs one time at screen being activated
                if (barCounter < 15)
                {
                    // The fill cue plays only on the first of these updates.
                    if (!elementFillPlayed)
                    {
                        elementFillPlayed = true;
                        AudioManager.PlayCue("ElementFill");
                    }

                    // BarRoll runs on every fifth update, because barIntervalCounter first counts
                    // 0 to 4; fifteen rolls therefore take 75 updates.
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

              // Game Screen controls
                if (IsActive)
                {
                  // Level Select Music Que
                    if (!musicQueued)
                    {
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        // Music waits until more than 0.2 seconds of active time have passed, then
                        // all six tracks are pushed once; musicQueued keeps this from repeating.
                        if (musicTimer > 0.2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("DualWater6");
                            AudioManager.PushMusic("DualWaterFive");
                            AudioManager.PushMusic("DualWaterFour");
                            AudioManager.PushMusic("DualWaterThree");
                            AudioManager.PushMusic("DualWaterTwo");
                            AudioManager.PushMusic("WaterOne");
                            musicTimer = 0f;
                        }
                    }

                  // Clunky-ish way of animating ice. When animationState == Ice, all it does is roll a single image of ice.
                    if (GamePlayScreen.AnimationState == Animation.Sand)
                    {
                        // pieceIncrement counts the pixels the field has scrolled up, one per
                        // update in this state, and Draw subtracts it from y positions. For the
                        // first attack one row of 40 pixels is enough; WriteSand then makes the
                        // shift real in the grid, and the offset is cleared.
                        if (tierOne && !tierTwo)
                        {
                            if (pieceIncrement == 40)
                            {
                                GamePlayScreen.AnimationState = Animation.None;
                                pieceIncrement = 0;
                                WriteSand();
                            }
                        }

                        else if (tierOne && tierTwo && !tierThree)
                        {
                            // The second attack raises the field two rows. At each nonzero
                            // multiple of 40 the grid shifts up, endLocation moves up 40 pixels to
                            // follow it, both ice writers run at that row, and GameOver is
                            // checked. A game over ends the animation at once.
                            if (rowCounter < 2)
                            {
                                if (pieceIncrement % 40 == 0 && pieceIncrement != 0)
                                {
                                    WriteSand();

                                    endLocation.Y -= 40;
                                    WriteIceToGrid1();
                                    WriteIceToGrid2();
                                    rowCounter++;
                                    pieceIncrement = 0;

                                    GameOver();

                                    if (gameOver)
                                        GamePlayScreen.AnimationState = Animation.None;
                                }
                            }
                            else
                            {
                                // After two rows the sand step ends and rowCounter is cleared for
                                // the next attack.
                                GamePlayScreen.AnimationState = Animation.None;
                                rowCounter = 0;
                            }
                        }
                        // The increment comes after the checks, so right after a reset the counter
                        // already reads 1.
                        pieceIncrement++;
                    }

                  //All logic stuff. This is all basically the same as in other classes. 
                  //It does a check to make sure the game screen is currently inactive. E.g. nothing happening, no pieces dropping, nothing exploding, no freeze happening.
                    if (GamePlayScreen.AnimationState == Animation.None)
                    {
                        // Time feeds the enemy clock only while no freeze time remains. Otherwise
                        // whole seconds come off timerFreeze and rollingFreeze; second is zeroed
                        // rather than reduced, so any part beyond 1.0 is dropped, and 1.03 s
                        // counts as exactly one second.
                        float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        ConvertFreeze();
                        if (timerFreeze == 0)
                        {
                            enemyTimer += dt;
                        }
                        else if (timerFreeze > 0)
                        {
                            second += dt;

                            if (second >= 1.0f)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }

                        failSafe.FailsafeTimer += dt;

                        // The failsafe cooldown runs up to 15 seconds while TriggerCooldown is
                        // set; once it reaches 15, or whenever the trigger is off, both are
                        // cleared.
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15)
                        {
                            failSafe.FailsafeCooldown += dt;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0f;
                        }

                        // DetectCollision runs first because every branch below reads the piece's
                        // collision flags.
                        DetectCollision();

                        // A soft bottom contact gets a grace period. While pieceHold is at most
                        // 0.3 s, a sideways press to a spot with no contact resets it, and
                        // otherwise it accumulates. After 0.3 s the cue plays and holdCollision
                        // latches, so the next update locks the piece. HardBottomCollision skips
                        // the grace period and locks at once.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            if (pieceHold <= 0.3f)
                            {
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) ||
                                    InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (!piece.BottomCollision)
                                        pieceHold = 0;
                                }
                                else
                                {
                                    pieceHold += dt;
                                }
                            }
                            else
                            {
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0f;
                            }
                        }

                        else if ((piece.BottomCollision && holdCollision) || piece.HardBottomCollision)
                        {
                            // Locking the piece restarts the chain at multiplier 1 and count 0,
                            // and setTimer asks the next logic pass to write gems and reset
                            // timers.
                            setTimer = true;

                            chainMult = 1;
                            chain = 0;
                            WritePieceToGrid();
                 
                            splitHold = false;
                            HoldGemOnSplit();
                            // holdPiece keeps a new piece from being spawned until the settle
                            // check below lets the field go.
                            holdPiece = true;

                            holdCollision = false;
                            piece.HardBottomCollision = false;
                        }

                        else
                        {
                          // Moves the piece down slowly
                            piece.positionRow += 0.016666668f; 
                        }

                        // The piece falls 0.016666668 of a row per update, one row every 60
                        // updates. The grid logic runs on its own clock: dropTime must pass
                        // 0.083333336 s, about a twelfth of a second, before each logic pass.
                        dropTime += dt;

                        if (dropTime > 0.083333336f)
                        {
                            DropPieces();
                            CheckSwap();
                            // Gems and timers for a newly locked piece are written only after that
                            // pass's drop and swap, and only once, because setTimer is cleared
                            // here.
                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }
                            Linkers();

                            // A result of -1 means nothing is to be broken this pass.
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

                            // IceExplode runs before PieceAnimator and the animation check, so a
                            // block that has just reached its crack limit starts animating on this
                            // same pass.
                            IceExplode(); // New code
                            PieceAnimator();
                            if (animatePiece || animateGem || animateIce1 || animateIce2)
                            {
                                // Jumping to L1 skips the dropTime reset, so the next update that
                                // finds the state back at None runs a logic pass straight away.
                                GamePlayScreen.AnimationState = Animation.Piece;
                                goto L1;
                            }
                            else
                            {
                                FindExplosions();

                                if (explosionFound)
                                {
                                    // gemDropped is cleared so DropGem can report whether any
                                    // group moved; FindMaxValue's result sets how many group
                                    // numbers DropGem tries.
                                    gemDropped = false;
                                    Gem();
                                    DropGem(FindMaxValue());

                                    // The drop counts as finished only when no group moved. A swap
                                    // then counts as a new chain link: the multiplier goes 1, 1.5,
                                    // 2.25, and MaxChain keeps the longest chain. WriteGemsToGrid
                                    // and ResetTimer run with timerDefault at 0, and it is set
                                    // back to 5 afterward.
                                    if (!gemDropped)
                                    {
                                        CheckSwap();
                                        if (isSwapped)
                                        {
                                            // A chain swap lets falling ice cells in DropGem raise
                                            // cracks again.
                                            holdIce = false;

                                            explosionFound = false;
                                            timerDefault = 0;
                                            chainMult *= 1.5f;
                                            chain++;
                                            if (chain > MaxChain)
                                                MaxChain = chain;
                                            WriteGemsToGrid();
                                            ResetTimer();
                                            timerDefault = 5;
                                        }
                                    }
                                    // The group counter and drop grid are cleared after every
                                    // explosion pass, whether or not a chain was scored.
                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }

                                if (!explosionFound && isSwapped)
                                {
                                    // The field counts as settled only when no square has a timer
                                    // of 0. Any such square jumps to skipHold, and the check
                                    // repeats on the next logic pass.
                                    if (holdPiece)
                                    {
                                      // Check to see if pieces on the grid are timered out.
                                        for (int row = 0; row < GridHeight; row++)
                                        {
                                            for (int column = 0; column < GridWidth; column++)
                                            {
                                                if (timerGrid[row, column] == 0)
                                                {
                                                    goto skipHold;
                                                }
                                            }
                                        }

                                        if (!splitHold)
                                       // Logic that determines whether pieces should be held off or hold off has already been initialized
                                        {
                                            HoldGemOnSplit();
                                            // Timers are checked again after HoldGemOnSplit before
                                            // the field can count as settled.
                                            if (splitHold)
                                            {
                                                for (int row = 0; row < GridHeight; row++)
                                                {
                                                    for (int column = 0; column < GridWidth; column++)
                                                    {
                                                        if (timerGrid[row, column] == 0)
                                                        {
                                                            goto skipHold;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Freeze, attacks and spawning run only on the normal
                                        // path, with the failsafe off and the split hold settled.
                                        if (!failSafe.FailsafeEnabled && splitHold)
                                        {
                                            // Freeze is worked out once per settle: the first
                                            // broken count above 0 triggers CalculateFreeze, the
                                            // whole array is then cleared, and the loop stops, so
                                            // later entries add nothing more.
                                            for (int i = 0; i < piecesBroken.Length; i++)
                                            {
                                                if (piecesBroken[i] > 0)
                                                {
                                                    freeze = CalculateFreeze();
                                                  // Add the freeze value that has been calculated to the current freeze time.
                                                    timerFreeze += freeze; 
                                                  // Reset the individual variable to 0.
                                                    freeze = 0; 
                                                    for (int reset = 0; reset < piecesBroken.Length; reset++)
                                                      // Set all values in the pieces broken array back to 0. 
                                                        piecesBroken[reset] = 0;
                                                    break;
                                                }
                                            }

                                            // Each attack takes three passes through this point.
                                            // First the ice block is placed and Animation.Ice
                                            // shows it falling. Next Animation.Sand scrolls the
                                            // field up. On the third pass the attack is marked
                                            // done and sand turns on. Each goto L1 leaves dropTime
                                            // above its threshold, so the next pass comes as soon
                                            // as the animation has ended.
                                            if (tierOne && !attackTriggered1)
                                            {
                                                if (!iceCalled)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Ice;
                                                    FindIcePosition1();
                                                    iceCalled = true;
                                                    goto L1;
                                                }
                                                else if (iceCalled && !animationCalled)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Sand;
                                                    animationCalled = true;
                                                    goto L1;
                                                }
                                                else
                                                {
                                                    // Clearing both flags here lets the second attack
                                                    // start its own three steps from the beginning.
                                                    attackTriggered1 = true;
                                                    sandOn = true;

                                                    // Resetting variables to keep animations going.
                                                    animationCalled = false;
                                                    iceCalled = false;
                                                }
                                            }

                                            // The second attack follows the same three steps but
                                            // uses FindIcePosition2. Because this check comes
                                            // after the first one, a pass that finishes the first
                                            // attack while tierTwo is already set starts the
                                            // second on that same pass.
                                            if (tierTwo && !attackTriggered2)
                                            {
                                                if (!iceCalled)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Ice;
                                                    FindIcePosition2();
                                                    iceCalled = true;
                                                    goto L1;
                                                }
                                                else if (iceCalled && !animationCalled)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Sand;
                                                    animationCalled = true;
                                                    goto L1;
                                                }
                                                else
                                                {
                                                    attackTriggered2 = true;
                                                    sandOn = true;

                                                    // Resetting variables.
                                                    animationCalled = false;
                                                    iceCalled = false;
                                                }
                                            }

                                            // A pending crack from DropGem adds one to its block's
                                            // counter here instead of a new piece being spawned.
                                            // Only one flag is handled per pass, and the other
                                            // waits for the next. Jumping to L1 keeps dropTime
                                            // above its threshold, so that next pass follows at
                                            // once.
                                            if (checkIceDrop1)
                                            {
                                                breakCounter1++;
                                                AudioManager.PlayCue("IceCrack");
                                                checkIceDrop1 = false;
                                                explosionFound = true;
                                                goto L1;
                                            }

                                            else if (checkIceDrop2)
                                            {
                                                breakCounter2++;
                                                AudioManager.PlayCue("IceCrack");
                                                checkIceDrop2 = false;
                                                explosionFound = true;
                                                goto L1;
                                            }

                                            else
                                            {
                                                // GameOver is checked only when the win test fails,
                                                // and a new piece comes in unless gameOver is set.
                                                WinCondition();

                                                if (!winCondition)
                                                    GameOver();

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
                                            // A failsafe piece replaces the normal spawn, and the
                                            // failsafe is switched off in the same step.
                                            piece.MoveFailsafeToCurrent();
                                            holdPiece = false;
                                            failSafe.FailsafeEnabled = false;
                                        }
                                    }
                                }
                              // End Logic
                            }

                          // Jump statement to label "skipHold", used to skip logic within the "holdPiece" conditional.
                            skipHold:

                            dropTime = 0f;
                        }

                        // The sand timer runs only in the None state and only when no goto L1 was
                        // taken, so scrolling and other animations do not use up its 20 seconds.
                        if (sandOn)
                        {
                            sandDurationTimer += (float) gameTime.ElapsedGameTime.TotalSeconds;

                            if (!sandPlayed)
                            {
                                // sandPlayed keeps the cue to once per sand period until it is
                                // cleared at the end.
                                sandPlayed = true;
                                AudioManager.PlayCue("Sand");
                            }
                          // Basically like a currentFrame
                            if (sandDurationTimer >= 20f)
                            {
                              // Turning sand off
                                sandOn = false;
                                // Reseting the duration to 0 so it can be re-used.
                                sandDurationTimer = 0f;
                                // Setting all sand gems' timers to 0, removing it
                                SandOff();
                                // Keeping gems from breaking on drop, maintaining a 5-attack sequence
                                holdIce = true;
                                // Reset sandPlayed to play again.
                                sandPlayed = false;
                            }
                        }
                    }

                  // Label to jump to if the game screen is active.
                    L1:

                  // Keeping track of where the sand animation is at.
                    if (sandOn || GamePlayScreen.AnimationState == Animation.Sand)
                    {
                        // The sand sprite sheet advances one frame each time more than
                        // sandInterval milliseconds have built up, and wraps to frame 0 after the
                        // last frame; frame 3, for example, starts at x = 3 × spriteWidth.
                        sandTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                      // Keeps track of row that the sprite sheet is in. 
                        if (sandTimer > sandInterval)
                        {
                            sandCurrentFrame++;

                          // When goes to frame bigger than number of frames, reset the frame back to the first frame.
                            if (sandCurrentFrame > sandFrameCount - 1)
                            {
                                sandCurrentFrame = 0;
                            }
                            sandTimer = 0f;
                        }

                      // Where the spritesheet starts from.
                        sourceRect = new Rectangle(sandCurrentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }

                  // Grab pixel coordinates 
                    if (GamePlayScreen.AnimationState == Animation.Ice)
                    {
                        // The falling block moves 5 pixels per update from iceCounter 0, so a
                        // target y of 560 takes 112 updates. On arrival the block is written into
                        // the grid: WriteIceToGrid1 while the first attack is not yet marked done,
                        // and WriteIceToGrid2 after. ResetAttackTimer then sets timers, and
                        // DropIce lets the block settle onto whatever is below.
                        if (iceCounter < endLocation.Y)
                        {
                            iceCounter += 5;
                        }
                        else
                        {
                            AudioManager.PlayCue("IceCrack");
                            GamePlayScreen.AnimationState = Animation.None;
                            ResetGems();
                            if (!attackTriggered1)
                                WriteIceToGrid1();
                            else
                                WriteIceToGrid2();
                            WriteGemsToGrid();
                            ResetAttackTimer();
                            iceCounter = 0;
                            DropIce();
                        }
                    }
                }

                // base.Update runs after this screen's own logic on every update that is not game
                // over, whether or not the screen is active.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

      //Draw Method
        public override void Draw(GameTime gameTime)
        {
          // Create the spriteBatch                   
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // NonPremultiplied blending applies each colour's alpha to straight-alpha textures,
            // which the sand fade and the half-transparent chain text use.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Background, grid and next box are drawn first; with Deferred sorting, everything
            // drawn later in this batch appears over them.
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

          // End of basic setup.

            piece.Draw(this, gameTime);

            // Outside the sand state, each ice block is drawn as one texture at its first cell in
            // row-major order, its top-left corner, and the goto stops the scan so the block is
            // not drawn again for its other cells. The a texture is drawn for no cracks and the b
            // texture for one; from two cracks on, neither is drawn here.
            if (GamePlayScreen.AnimationState != Animation.Sand)
            {
                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                {
                    for (int column = 0; column < GamePlayScreen.GridWidth; column++)
                    {
                        if (gridSize[row, column] == 9 && breakCounter1 == 0)
                        {
                            Vector2 enemyPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                            spriteBatch.Draw(iceAttack1a, enemyPosition, Color.White);

                            goto skipAttackDraw;
                        }

                        if (gridSize[row, column] == 9 && breakCounter1 == 1)
                        {
                            Vector2 enemyPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                            spriteBatch.Draw(iceAttack1b, enemyPosition, Color.White);

                            goto skipAttackDraw;
                        }
                    }
                }

              // Skip draw label
                skipAttackDraw:

                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                {
                    for (int column = 0; column < GamePlayScreen.GridWidth; column++)
                    {
                        // The 4×4 block follows the same first-cell rule with its own counter and
                        // textures.
                        if (gridSize[row, column] == 10 && breakCounter2 == 0)
                        {
                            Vector2 enemyPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                            spriteBatch.Draw(iceAttack2a, enemyPosition, Color.White);

                            goto skipIceDraw;
                        }

                        if (gridSize[row, column] == 10 && breakCounter2 == 1)
                        {
                            Vector2 enemyPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                            spriteBatch.Draw(iceAttack2b, enemyPosition, Color.White);

                            goto skipIceDraw;
                        }
                    }
                }
            }

          // Skip draw label
            skipIceDraw:

          // Drawing ice method, there's a lot of different animations that gems can go through here. Let's take them one at a time.
            if (GamePlayScreen.AnimationState == Animation.Ice)
            {
              // First, run through all the gems and create them as they are.
                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                {
                    for (int column = 0; column < GamePlayScreen.GridWidth; column++)
                    {
                        // While a block falls, every grid cell below 9, plain gems and sand alike,
                        // is drawn at rest; a timer of 0 or a gemState other than 0 skips the
                        // cell.
                        if (gridSize[row, column] != -1 && gridSize[row, column] < 9 && timerGrid[row, column] != 0 && gemState[row, column] == 0)
                        {
                            Vector2 gemPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                            spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[row, column]], gemPosition, Color.White);
                        }
                    }
                }

              // Now we run processes for gems that are available for animation. Second layer...
                GemAnimation(gameTime, spriteBatch);

              // Third layer, the attacks. Ice attack 1 and 2.
                if (tierOne && !tierTwo)
                {
                    // The falling block is drawn at endLocation.X and the current iceCounter,
                    // offset by startingAttackPosition: the 3×3 texture for the first attack, and
                    // the 4×4 texture once tierTwo is set.
                    Vector2 iceLocation = startingAttackPosition + new Vector2(endLocation.X, iceCounter);
                    spriteBatch.Draw(iceAttack1a, iceLocation, Color.White);
                }

                if (tierOne && tierTwo && !tierThree)
                {
                  // Drawing three-by-four
                    Vector2 iceLocation = startingAttackPosition + new Vector2(endLocation.X, iceCounter);
                    spriteBatch.Draw(iceAttack2a, iceLocation, Color.White);
                }
            }

          // Where there's no animation occurring, or otherwise.
            if (GamePlayScreen.AnimationState == Animation.None || GamePlayScreen.AnimationState == Animation.Piece)
            {
              // Go through everything in the loop. If the gem is not animating (gemState == 0), then draw it regularly.
                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                {
                    for (int column = 0; column < GamePlayScreen.GridWidth; column++)
                    {
                        if (gridSize[row, column] != -1)
                        {
                            // Plain gems below 7 with a nonzero timer draw as usual.
                            if (gemState[row, column] == 0 && gridSize[row, column] < 7 && timerGrid[row, column] != 0)
                            {
                                Vector2 gemPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                                spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[row, column]], gemPosition, Color.White);
                            }

                            // Sand (7) is drawn with the current sprite-sheet frame whatever its
                            // timer says.
                            if (gridSize[row, column] == 7)
                            {
                                Vector2 point = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                                destRect = new Rectangle((int)point.X, (int)point.Y, spriteWidth, spriteHeight);

                                // Sand stays opaque while its timer is between 0 and 16 s, then
                                // loses 51 alpha per second: 16 s gives 255, 18 s gives 153, and
                                // 20 s, when SandOff runs, gives 51.
                                if (sandDurationTimer > 0 && sandDurationTimer < 16)
                                {
                                    spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[row, column]], destRect, sourceRect, Color.White);
                                }
                                else
                                {
                                    spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[row, column]], destRect, sourceRect, new Color(255, 255, 255, (int)(255 - ((sandDurationTimer-16) * 51))));
                                }
                            }
                        }
                    }
                }

              // Gem animation is run.
                GemAnimation(gameTime, spriteBatch);
            }
            
            else if (GamePlayScreen.AnimationState == Animation.Sand)
            {
              // Go through every gem...
                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                {
                    for (int column = 0; column < GamePlayScreen.GridWidth; column++)
                    {
                        if (gridSize[row, column] != -1)
                        {
                            // While sand rises, every non-sand gem is drawn pieceIncrement pixels
                            // higher, in step with the scrolling sand.
                            if (gemState[row, column] == 0 && gridSize[row, column] != 7)
                            {
                                Vector2 gemPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                                spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[row, column]], new Vector2(gemPosition.X, gemPosition.Y - pieceIncrement), Color.White);
                            }

                          // Vertical Scroller Section
                            for (int column2 = 0; column2 < GridWidth; column2++)
                            {
                                for (int widthCounter = 0; widthCounter < GridHeight + 2; widthCounter++)
                                {
                                    // The scroller tiles GridWidth columns by GridHeight + 2 rows
                                    // of sand frames from x 500, with the first row at 680 minus
                                    // the scroll so far. With pieceIncrement 10 on the second row
                                    // (rowCounter 1), that first row sits at 680 - (10 + 40) =
                                    // 630, and each further row is 40 pixels lower.
                                    destRect = new Rectangle(500 + (40 * column2), 680 - (pieceIncrement + (40 * rowCounter)) + (40 * widthCounter), spriteWidth, spriteHeight);
                                    spriteBatch.Draw(GamePlayScreen.pieceTextures[7], destRect, sourceRect, Color.White);
                                }
                            }
                          // End Vertical Scroller
                        }
                    }
                }
                
              // Animating the gem drops on top of the vertical scroller.
                GemAnimation(gameTime, spriteBatch, pieceIncrement);

              // Draw the ice.
                if (tierOne && !tierTwo)
                {
                    // For the first attack, the block is drawn at endLocation and lifted by the
                    // scroll.
                    Vector2 iceLocation = startingAttackPosition + new Vector2(endLocation.X, endLocation.Y - pieceIncrement);
                    spriteBatch.Draw(iceAttack1a, iceLocation, Color.White);
                }

                if (tierOne && tierTwo && !tierThree)
                {
                    // For the second attack, the 3×3 block is drawn from its grid cells and the
                    // 4×4 block from endLocation, both lifted by pieceIncrement; the local goto
                    // again draws the 3×3 block only once.
                    for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                    {
                        for (int column = 0; column < GamePlayScreen.GridWidth; column++)
                        {
                            if (gridSize[row, column] == 9 && breakCounter1 == 0)
                            {
                                Vector2 enemyPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column) + 
                                    new Vector2(0, -pieceIncrement);
                                spriteBatch.Draw(iceAttack1a, enemyPosition, Color.White);

                                goto skipAttackDraw;
                            }

                            if (gridSize[row, column] == 9 && breakCounter1 == 1)
                            {
                                Vector2 enemyPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column) +
                                    new Vector2(0, -pieceIncrement);
                                spriteBatch.Draw(iceAttack1b, enemyPosition, Color.White);
                                goto skipAttackDraw;
                            }
                        }
                    }

                    // Skipping animation to go to next iteration (Code to not draw animation more than once per cycle
                    skipAttackDraw:

                  // Drawing ice blocks here
                    Vector2 iceLocation = startingAttackPosition + new Vector2(endLocation.X, endLocation.Y - pieceIncrement);
                    spriteBatch.Draw(iceAttack2a, iceLocation, Color.White);
                }
            }

          // Border for sand background
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), 
                new Rectangle(500, 0, 280, 24), Color.White);
            // Strips of background and grid, 280 pixels wide from x 500, are redrawn above the
            // playfield (y 0 to 40) and below it (y 680 to 720) after everything else, so sand
            // tiles and lifted gems that scroll past the grid edges are covered.
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), 
                new Rectangle(16, 0, 280, 16), Color.White);
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 696, 280, 24), 
                new Rectangle(500, 696, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 680, 280, 16), 
                new Rectangle(16, 656, 280, 16), Color.White);

            // The chain text is scaled by 0.5833333 and centred on a 1280-pixel width, so a scaled
            // width of 200 puts it at x = 540. Two black copies offset one pixel up-left and one
            // pixel down-right form an outline, then the white text and a half-alpha copy in the
            // other font go on top.
            Vector2 chainSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * .5833333f;
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2(((1280 - chainSize.X) / 2) - 1, 599), 
                Color.Black, 0f, Vector2.Zero, .5833333f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2(((1280 - chainSize.X) / 2) + 1, 601),
                Color.Black, 0f, Vector2.Zero, .5833333f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2(((1280 - chainSize.X) / 2), 600), 
                Color.White, 0f, Vector2.Zero, .5833333f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2(((1280 - chainSize.X) / 2), 600), 
                new Color(255, 255, 255, 128), 0f, Vector2.Zero, .5833333f, SpriteEffects.None, 0f);


          // Draw end here
            spriteBatch.End();

          // End call for the gameTime draw call
            base.Draw(gameTime); 
        }
    }
}
