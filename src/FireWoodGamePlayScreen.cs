/*
 * Runs one puzzle stage in which a falling piece lands on a block board that two timed hazards
 * also alter: a fixed pattern of wood cells that count as filled, and fire that clears blocks and
 * then leaves value 8 in their place. Update is the driver. It moves the piece, runs a board step
 * every twelfth of a second (drop, settle, mark 2x2 gem squares, move exploding groups, count
 * chains), and, once the board settles, either triggers an attack or spawns the next piece. The
 * methods share state through parallel grids indexed [row, column]: gridSize (block value, -1 for
 * empty), woodGrid, gemState, timerGrid, gemDropGrid, burnGrid and fireAnimationGrid. While
 * AnimationState is anything but None, the board logic pauses and only the tree or fire animation
 * advances. Draw then layers the board, the fire and wood sprites and the chain text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Acupwnture
{
    /// <summary>
    /// Overrides the base screen's board hooks so that every occupancy test reads a woodGrid value
    /// of 1 as a filled cell, just as it reads a gridSize value other than -1.
    /// </summary>
    class FireWoodGamePlayScreen : GamePlayScreen
    {

        /// <summary>
        /// Running number given to burnable cells by FindFireValues. FindFireValues never sets it
        /// to zero, so it starts each call from the value the last call left.
        /// </summary>
        private int counter;

        /// <summary>
        /// Scales the stage tables from StageData and clears the attack state. Every requirement
        /// ends up multiplied by difficultyModifier and then by stageModifier, and every timer
        /// entry by freezeTimerModifier.
        /// </summary>
        public FireWoodGamePlayScreen()
        {
            #region Stage Requirements
            bars.stageRequirements = new float[] { 80, 40, 80, 40, 30 };


            // The two passes together multiply each requirement by difficultyModifier times
            // stageModifier. With factors 1.5 and 2, the first entry of 80 becomes 240.
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.difficultyModifier;
            }

            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.stageModifier;
            }
            #endregion

            #region Stage Timer Modifier
            // With a freezeTimerModifier of 0.5, the entries 1.5, 1.0 and 0.5 become 0.75, 0.5 and
            // 0.25.
            bars.timerModifer = new float[] { 1.5f, 1.0f, 1.5f, 1.0f, 0.5f };

            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] *= StageData.freezeTimerModifier;
            }
            #endregion

            // Each attack flag allows its tier's attack to fire only once. Setting randomized to
            // false makes AttackSequence run on the first tier-one trigger.
            attackTriggered1 = false;
            attackTriggered2 = false;
            attackTriggered3 = false;
            woodOn = false;
            randomized = false;
            randomizer = new Random();
            // Puts both hazard grids in the same state Update restores after fire ends and after
            // wood expires.
            InitializeFireGrid();
            InitializeWoodGrid();
        }
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireWoodBackground");
            // Anchors the background to the bottom-right corner. A 1280x720 viewport and a
            // 1280x720 texture give (0, 0); a narrower texture moves right by the difference.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireWoodGrid");
            // Centres the grid using integer division. A 1280-wide viewport and a 481-wide texture
            // give an X of 399, because 799 / 2 truncates.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);

            woodSpriteSheet2 = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/WoodAttack2");

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextWood");
            fireSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/FireAttack");
            base.LoadContent();
        }

        /// <summary>
        /// Sets five flags for the piece in its 3x3 cell window. Three flags cover sides and
        /// bottom, using the current rotation's Center and Attached cells. The two rotation flags
        /// are set if the Center cell of the next clockwise or anticlockwise state would land off
        /// the grid or on an occupied cell. A cell counts as occupied when gridSize is not -1 or
        /// woodGrid is 1. Only flags set to true carry meaning, so each call starts them all at
        /// false.
        /// </summary>
        protected override void DetectCollision()
        {
            piece.RightCollision = false;
            piece.LeftCollision = false;
            piece.BottomCollision = false; // assume no collision first
            piece.CcwRotation = false;
            piece.CwRotation = false;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Only the Center cell of the rotated shape is tested, not its Attached cells.
                    int rotationtest = (piece.State + 1) % 4; // test rotating the center grid 90 degrees

                    if (Piece.PieceData[rotationtest, i, j] == (int)Piece.PieceValues.Center)
                    {
                        int GridRow = (int)piece.positionRow + i;
                        int GridCol = (int)piece.positionCol + j;
                        float RowWPos = piece.positionRow + i;

                        // For the rotated shape, a Center cell outside the grid sets the flag
                        // before any array index is used, so no out-of-range access happens.
                        if (GridRow < 0 || GridRow >= GamePlayScreen.GridHeight || GridCol < 0 || GridCol >= GamePlayScreen.GridWidth)
                        {
                            piece.CwRotation = true;
                        }
                        else
                        {
                            // collision with another bit of piece already on the field
                            if (GridRow < GamePlayScreen.GridHeight - 1)
                            {
                                // positionRow is fractional. When it sits between rows, for
                                // example 5.4, the truncated GridRow is 5 but the cell also
                                // overlaps row 6, so row 6 must be free as well.
                                if (RowWPos > (float)GridRow)
                                {
                                    if (gridSize[GridRow + 1, GridCol] != -1 || woodGrid[GridRow + 1, GridCol] == 1)
                                    {
                                        piece.CwRotation = true;
                                    }
                                }
                            }

                            // GridRow is at most the last row here, so this catches a cell on the
                            // bottom row that has slid partway past it.
                            if (RowWPos > (GamePlayScreen.GridHeight - 1))
                            {
                                piece.CwRotation = true;
                            }

                            if (gridSize[GridRow, GridCol] != -1 || woodGrid[GridRow, GridCol] == 1)
                            {
                                piece.CwRotation = true;
                            }
                        }
                    }

                    // Adding 3 and taking the result mod 4 is the same as stepping back one state,
                    // and it stays non-negative. From state 0 this gives 3 rather than -1.
                    rotationtest = (piece.State + 3) % 4; // test rotating the center grid 90 degrees CCW

                    if (Piece.PieceData[rotationtest, i, j] == (int)Piece.PieceValues.Center)
                    {

                        int GridRow = (int)piece.positionRow + i;
                        int GridCol = (int)piece.positionCol + j;
                        float RowWPos = piece.positionRow + i;

                        if (GridRow < 0 || GridRow >= GamePlayScreen.GridHeight || GridCol < 0 || GridCol >= GamePlayScreen.GridWidth)
                        {
                            piece.CcwRotation = true;
                        }
                        else
                        {
                            // collision with another bit of piece already on the field
                            if (GridRow < GamePlayScreen.GridHeight - 1)
                            {
                                if (RowWPos > (float)GridRow)
                                {
                                    if (gridSize[GridRow + 1, GridCol] != -1 || woodGrid[GridRow + 1, GridCol] == 1)
                                    {
                                        piece.CcwRotation = true;
                                    }
                                }
                            }

                            if (RowWPos > (GamePlayScreen.GridHeight - 1))
                            {
                                piece.CcwRotation = true;
                            }

                            if (gridSize[GridRow, GridCol] != -1 || woodGrid[GridRow, GridCol] == 1)
                            {
                                piece.CcwRotation = true;
                            }
                        }
                    }

                    // The side and bottom tests index the grid with the current cells' row and
                    // column as they are, so these cells are expected to lie within the grid.
                    if ((Piece.PieceData[piece.State, i, j] == (int)Piece.PieceValues.Center) || Piece.PieceData[piece.State, i, j] == (int)Piece.PieceValues.Attached)
                    {
                        int GridRow = (int)piece.positionRow + i;
                        int GridCol = (int)piece.positionCol + j;
                        float RowWPos = piece.positionRow + i;
                        // Tolerance, as a fraction of a row, for deciding whether the piece
                        // overlaps the row it is in or the row below, when testing sideways.
                        float diffThreshold = .1f;

                        // Bottom collision detection
                        if (GridRow == GamePlayScreen.GridHeight - 1)
                        {
                            piece.BottomCollision = true; // bottom of grid
                        }
                        // The cell directly below is tested whatever the fractional row, so a
                        // piece resting just above a block reports BottomCollision at once.
                        if (GridRow < GamePlayScreen.GridHeight - 1)
                        {
                            if (gridSize[GridRow + 1, GridCol] != -1 || woodGrid[GridRow + 1, GridCol] == 1)
                            {
                                piece.BottomCollision = true; // bit of peice already placed
                            }
                        }

                        // Left Collision Detection
                        if (GridCol == 0)
                        {
                            piece.LeftCollision = true; // far left of grid
                        }
                        // Tests the lower-left neighbour only once the piece is more than 0.1 of a
                        // row into the next row. At positionRow 5.05 it tests row 5 only, at 5.5
                        // it tests rows 5 and 6, and at 5.95 it tests row 6 only.
                        if (GridRow < GamePlayScreen.GridHeight - 1 && RowWPos - (float)GridRow > diffThreshold && GridCol > 0)
                        {
                            if (gridSize[GridRow + 1, GridCol - 1] != -1 || woodGrid[GridRow + 1, GridCol - 1] == 1)
                            {
                                piece.LeftCollision = true; // bit of piece already placed
                            }
                        }
                        // Tests the neighbour in the same row unless the piece is within 0.1 of
                        // leaving that row, that is, with a fractional part of 0.9 or more.
                        if (1.0f - (RowWPos - (float)GridRow) > diffThreshold && GridCol > 0)
                        {
                            if (gridSize[GridRow, GridCol - 1] != -1 || woodGrid[GridRow, GridCol - 1] == 1)
                            {
                                piece.LeftCollision = true; // bit of piece already placed
                            }
                        }

                        // Right Collision Detection
                        if (GridCol == GamePlayScreen.GridWidth - 1)
                        {
                            piece.RightCollision = true; // far right of grid
                        }
                        // Mirrors the left tests on column GridCol + 1, with the same 0.1-row
                        // tolerance for each row.
                        if (GridRow < GamePlayScreen.GridHeight - 1 && RowWPos - (float)GridRow > diffThreshold && GridCol < GamePlayScreen.GridWidth - 1)
                        {
                            if (gridSize[GridRow + 1, GridCol + 1] != -1 || woodGrid[GridRow + 1, GridCol + 1] == 1)
                            {
                                piece.RightCollision = true; // bit of piece already placed
                            }
                        }
                        if (1.0f - (RowWPos - (float)GridRow) > diffThreshold && GridCol < GamePlayScreen.GridWidth - 1)
                        {
                            if (gridSize[GridRow, GridCol + 1] != -1 || woodGrid[GridRow, GridCol + 1] == 1)
                            {
                                piece.RightCollision = true; // bit of piece already placed
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks every cell of each 2x2 square of equal block value as a gem. The value must be
        /// from 0 to 5, and none of the four cells may lie under wood. Each pass covers every 2x2
        /// square of the board, anchored at a different corner and scanned in a different
        /// direction. The test reads only gridSize and woodGrid, and marking only turns 0 into 1,
        /// so the passes mark the same set of cells whatever order they run in.
        /// </summary>
        protected override void WriteGemsToGrid()
        {
            #region Color generation *PROTOTYPE*
            for (int i = 0; i < GridHeight - 1; i++)
            {
                for (int j = 0; j < GridWidth - 1; j++)
                {
                    // Values of 6 and above, such as 7 and the 8 that fire leaves behind, never
                    // form gems. In a 2x3 block of 2s, the two overlapping squares mark all six
                    // cells.
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6 && gridSize[i, j] == gridSize[i, j + 1] && gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i + 1, j + 1] && woodGrid[i, j] != 1 && woodGrid[i, j + 1] != 1 && woodGrid[i + 1, j] != 1 && woodGrid[i + 1, j + 1] != 1)
                    {
                        // A cell already holding another gemState is left alone. A timer is set to
                        // timerDefault only when it reads -1, so a countdown already running is
                        // kept.
                        if (gemState[i, j] == 0)
                        {
                            gemState[i, j] = 1;
                            if (timerGrid[i, j] == -1)
                            {
                                timerGrid[i, j] = timerDefault;
                            }
                        }

                        if (gemState[i, j + 1] == 0)
                        {
                            gemState[i, j + 1] = 1;
                            if (timerGrid[i, j + 1] == -1)
                            {
                                timerGrid[i, j + 1] = timerDefault;
                            }
                        }

                        if (gemState[i + 1, j] == 0)
                        {
                            gemState[i + 1, j] = 1;
                            if (timerGrid[i + 1, j] == -1)
                            {
                                timerGrid[i + 1, j] = timerDefault;
                            }
                        }

                        if (gemState[i + 1, j + 1] == 0)
                        {
                            gemState[i + 1, j + 1] = 1;
                            if (timerGrid[i + 1, j + 1] == -1)
                            {
                                timerGrid[i + 1, j + 1] = timerDefault;
                            }
                        }
                    }
                }
            }

            // Second pass: the square is anchored at its top-right cell, with columns scanned
            // right to left.
            for (int i = 0; i < GridHeight - 1; i++)
            {
                for (int j = GridWidth - 1; j > 0; j--)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6 && gridSize[i, j] == gridSize[i, j - 1] && gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i + 1, j - 1] && woodGrid[i, j] != 1 && woodGrid[i, j - 1] != 1 && woodGrid[i + 1, j] != 1 && woodGrid[i + 1, j - 1] != 1)
                    {
                        if (gemState[i, j] == 0)
                        {
                            gemState[i, j] = 1;
                            if (timerGrid[i, j] == -1)
                            {
                                timerGrid[i, j] = timerDefault;
                            }
                        }

                        if (gemState[i, j - 1] == 0)
                        {
                            gemState[i, j - 1] = 1;
                            if (timerGrid[i, j - 1] == -1)
                            {
                                timerGrid[i, j - 1] = timerDefault;
                            }
                        }

                        if (gemState[i + 1, j] == 0)
                        {
                            gemState[i + 1, j] = 1;
                            if (timerGrid[i + 1, j] == -1)
                            {
                                timerGrid[i + 1, j] = timerDefault;
                            }
                        }

                        if (gemState[i + 1, j - 1] == 0)
                        {
                            gemState[i + 1, j - 1] = 1;
                            if (timerGrid[i + 1, j - 1] == -1)
                            {
                                timerGrid[i + 1, j - 1] = timerDefault;
                            }
                        }
                    }
                }
            }

            // Third pass: anchored at the bottom-left cell, with rows scanned bottom to top.
            for (int i = GridHeight - 1; i > 0; i--)
            {
                for (int j = 0; j < GridWidth - 1; j++)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6 && gridSize[i, j] == gridSize[i, j + 1] && gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i - 1, j + 1] && woodGrid[i, j] != 1 && woodGrid[i, j + 1] != 1 && woodGrid[i - 1, j] != 1 && woodGrid[i - 1, j + 1] != 1)
                    {
                        if (gemState[i, j] == 0)
                        {
                            gemState[i, j] = 1;
                            if (timerGrid[i, j] == -1)
                            {
                                timerGrid[i, j] = timerDefault;
                            }
                        }

                        if (gemState[i, j + 1] == 0)
                        {
                            gemState[i, j + 1] = 1;
                            if (timerGrid[i, j + 1] == -1)
                            {
                                timerGrid[i, j + 1] = timerDefault;
                            }
                        }

                        if (gemState[i - 1, j] == 0)
                        {
                            gemState[i - 1, j] = 1;
                            if (timerGrid[i - 1, j] == -1)
                            {
                                timerGrid[i - 1, j] = timerDefault;
                            }
                        }

                        if (gemState[i - 1, j + 1] == 0)
                        {
                            gemState[i - 1, j + 1] = 1;
                            if (timerGrid[i - 1, j + 1] == -1)
                            {
                                timerGrid[i - 1, j + 1] = timerDefault;
                            }
                        }
                    }
                }
            }

            // Fourth pass: anchored at the bottom-right cell, with rows and columns both scanned
            // in reverse.
            for (int i = GridHeight - 1; i > 0; i--)
            {
                for (int j = GridWidth - 1; j > 0; j--)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6 && gridSize[i, j] == gridSize[i, j - 1] && gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i - 1, j - 1] && woodGrid[i, j] != 1 && woodGrid[i, j - 1] != 1 && woodGrid[i - 1, j] != 1 && woodGrid[i - 1, j - 1] != 1)
                    {
                        if (gemState[i, j] == 0)
                        {
                            gemState[i, j] = 1;
                            if (timerGrid[i, j] == -1)
                            {
                                timerGrid[i, j] = timerDefault;
                            }
                        }

                        if (gemState[i, j - 1] == 0)
                        {
                            gemState[i, j - 1] = 1;
                            if (timerGrid[i, j - 1] == -1)
                            {
                                timerGrid[i, j - 1] = timerDefault;
                            }
                        }

                        if (gemState[i - 1, j] == 0)
                        {
                            gemState[i - 1, j] = 1;
                            if (timerGrid[i - 1, j] == -1)
                            {
                                timerGrid[i - 1, j] = timerDefault;
                            }
                        }

                        if (gemState[i - 1, j - 1] == 0)
                        {
                            gemState[i - 1, j - 1] = 1;
                            if (timerGrid[i - 1, j - 1] == -1)
                            {
                                timerGrid[i - 1, j - 1] = timerDefault;
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Moves every non-gem block down one row when the cell below is empty and not wood. Only
        /// gridSize values are swapped. The scan starts at the second-to-last row and works upward,
        /// so a block that has moved is not visited again in the same call. A stacked column over a
        /// gap therefore falls one row as a whole on each call, because the cell each block vacates
        /// lets the block above it move on the same pass.
        /// </summary>
        protected override void DropPieces()
        {
            for (int i = GridHeight - 2; i >= 0; i--)
            {
                for (int j = GridWidth - 1; j >= 0; j--)
                {
                    // Gem cells (gemState other than 0) stay where they are. DropGem moves them as
                    // groups instead.
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i + 1, j] == -1 && woodGrid[i + 1, j] != 1)
                    {
                        int dropValue = gridSize[i, j];
                        gridSize[i, j] = gridSize[i + 1, j];
                        gridSize[i + 1, j] = dropValue;
                    }
                }
            }
        }

        /// <summary>
        /// Sets isSwapped to false if any cell still meets DropPieces' fall condition, and to true
        /// if none does. When the board has settled and no explosion is pending, it marks gems and
        /// resets the timers.
        /// </summary>
        protected override void CheckSwap()
        {
            for (int i = GridHeight - 2; i >= 0; i--)
            {
                for (int j = GridWidth - 1; j >= 0; j--)
                {
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i + 1, j] == -1 && woodGrid[i + 1, j] != 1)
                    {
                        isSwapped = false;
                        // Leaves both nested loops at the first block still able to fall, so
                        // isSwapped stays false.
                        goto SwapChecked;
                    }
                    else
                    {
                        isSwapped = true;
                    }
                }
            }

        // While explosionFound is true, gem marking is left to the explosion branch of Update.
        SwapChecked:
            if (isSwapped && !explosionFound)
            {
                WriteGemsToGrid();
                ResetTimer();
            }
        }

        /// <summary>
        /// Called after a piece locks, with splitHold cleared. While any block can still fall, it
        /// sets timerDefault to 6 and returns with splitHold still false, so callers can try again.
        /// Once nothing can fall, it sets timerDefault to 5, latches splitHold and calls
        /// IncrementTimer exactly once.
        /// </summary>
        protected override void HoldGemOnSplit()
        {
            if (!splitHold)
            {
                for (int i = GridHeight - 2; i >= 0; i--)
                {
                    for (int j = GridWidth - 1; j >= 0; j--)
                    {
                        // Wood is tested here as woodGrid equal to 0, where DropPieces uses not
                        // equal to 1.
                        if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i + 1, j] == -1 && woodGrid[i + 1, j] == 0)
                        {
                            timerDefault = 6;
                            return;
                        }
                    }
                }
                timerDefault = 5;
                splitHold = true;
                IncrementTimer();
            }
        }

        /// <summary>
        /// Moves each gem group, numbered 1 to numberOfGems in gemDropGrid, down one row, but only
        /// when every cell of that group can move. Groups are tried in ascending number, and each
        /// group moves at most one row per call. gemDropped reports whether any group moved.
        /// </summary>
        protected override void DropGem(int numberOfGems)
        {
            for (int i = 1; i <= numberOfGems; i++)
            {
                int gemsDropped = 0;
                int gemCount = 0;
                for (int j = 0; j < GridHeight - 1; j++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (gemDropGrid[j, k] == i)
                        {
                            gemCount++;
                            // A cell can move if the cell below it belongs to the same group or is
                            // empty, and is not wood. On the second-to-last row it needs an empty
                            // cell below. A group touching the bottom row therefore never moves:
                            // its cell on row GridHeight - 2 sees a same-group cell below, not an
                            // empty one. Cells on the bottom row are never counted.
                            if ((gemDropGrid[j + 1, k] == gemDropGrid[j, k] || gridSize[j + 1, k] == -1) && woodGrid[j + 1, k] != 1 && j != GridHeight - 2)
                            {
                                gemsDropped++;
                            }
                            else if (j == GridHeight - 2 && gridSize[j + 1, k] == -1 && woodGrid[j + 1, k] != 1)
                            {
                                gemsDropped++;
                            }
                        }
                    }
                }

                // The scan works from the bottom up, so a group's lower cells move into the empty
                // space first and free the cells their upper neighbours move into. A 2x2 group on
                // rows 5 and 6, with row 7 empty, counts 4 of 4 cells and lands on rows 6 and 7.
                for (int j = GridHeight - 2; j >= 0; j--)
                {
                    for (int k = GridWidth - 1; k >= 0; k--)
                    {
                        if (gemDropGrid[j, k] == i && gemsDropped > 0 && gemCount > 0 && gemsDropped == gemCount)
                        {
                            // All four grids are swapped together so that a gem's value, timer,
                            // group number and state stay in the same cell.
                            int dropValue = gridSize[j, k];
                            gridSize[j, k] = gridSize[j + 1, k];
                            gridSize[j + 1, k] = dropValue;

                            int timerValue = timerGrid[j, k];
                            timerGrid[j, k] = timerGrid[j + 1, k];
                            timerGrid[j + 1, k] = timerValue;

                            int gemDropValue = gemDropGrid[j, k];
                            gemDropGrid[j, k] = gemDropGrid[j + 1, k];
                            gemDropGrid[j + 1, k] = gemDropValue;

                            int gemStateValue = gemState[j, k];
                            gemState[j, k] = gemState[j + 1, k];
                            gemState[j + 1, k] = gemStateValue;

                            gemDropped = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places the tree attack's wood pattern: column 3 from row 11 to row 16, row 12 from
        /// column 0 to column 2, and row 14 at columns 4 and 5. It writes fixed indexes, so the
        /// board must have at least 17 rows and 6 columns. Blocks already in those cells keep their
        /// gridSize values.
        /// </summary>
        private void SetWood()
        {
            woodGrid[11, 3] = 1;
            woodGrid[12, 3] = 1;
            woodGrid[13, 3] = 1;
            woodGrid[14, 3] = 1;
            woodGrid[15, 3] = 1;
            woodGrid[16, 3] = 1;
            woodGrid[12, 0] = 1;
            woodGrid[12, 1] = 1;
            woodGrid[12, 2] = 1;
            woodGrid[14, 4] = 1;
            woodGrid[14, 5] = 1;
        }

        /// <summary>
        /// Clears the timer to -1 on every cell whose gemState is 0, leaving gem cells' countdowns
        /// as they are. Called when the tree animation ends.
        /// </summary>
        private void ResetAttackTimer()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gemState[i, j] == 0)
                    {
                        timerGrid[i, j] = -1;
                    }
                }
            }
        }
        /// <summary>
        /// For every cell whose timer reads 0, clears each orthogonal neighbour holding value 8
        /// (the value fire leaves) to -1 and emits explosion and smoke particles there. Only
        /// timerGrid values trigger a clear, and clearing changes gridSize alone, so a removed 8
        /// never sets off its own neighbours.
        /// </summary>
        private void Coal()
        {
            // The whole board scan runs GridHeight times.
            for (int k = 0; k < GridHeight; k++)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (timerGrid[i, j] == 0)
                        {
                            if (j < GridWidth - 1 && gridSize[i, j + 1] == 8)
                            {
                                gridSize[i, j + 1] = -1;
                                // The particle origin is the cell's screen position plus a fixed
                                // offset of 20 pixels on each axis.
                                Vector2 startCoalPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j + 1) + new Vector2(20, 20);
                                coalExplosion.AddParticles(startCoalPosition);
                                coalSmoke.AddParticles(startCoalPosition);
                            }
                            if (j > 0 && gridSize[i, j - 1] == 8)
                            {
                                gridSize[i, j - 1] = -1;
                                Vector2 startCoalPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j - 1) + new Vector2(20, 20);
                                coalExplosion.AddParticles(startCoalPosition);
                                coalSmoke.AddParticles(startCoalPosition);
                            }
                            if (i < GridHeight - 1 && gridSize[i + 1, j] == 8)
                            {
                                gridSize[i + 1, j] = -1;
                                Vector2 startCoalPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i + 1, j) + new Vector2(20, 20);
                                coalExplosion.AddParticles(startCoalPosition);
                                coalSmoke.AddParticles(startCoalPosition);
                            }
                            if (i > 0 && gridSize[i - 1, j] == 8)
                            {
                                gridSize[i - 1, j] = -1;
                                Vector2 startCoalPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i - 1, j) + new Vector2(20, 20);
                                coalExplosion.AddParticles(startCoalPosition);
                                coalSmoke.AddParticles(startCoalPosition);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses which blocks burn and marks them in fireAnimationGrid. Non-gem blocks other than
        /// value 7 are numbered in burnGrid, continuing from counter. Ten of them are then drawn at
        /// random without repeats, or every candidate is taken when counter is at most 10.
        /// </summary>
        private void FindFireValues()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i, j] != 7)
                    {
                        // Numbers are given in row-major order, so with counter starting at 0 the
                        // first eligible cell gets 1.
                        counter++;
                        burnGrid[i, j] = counter;
                    }
                }
            }

            // At 10 or fewer, fire marks every non-gem block.
            if (counter <= 10)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        // This branch tests only for a non-empty, non-gem cell, so value 7 blocks
                        // are marked too.
                        if (gridSize[i, j] != -1 && gemState[i, j] == 0)
                        {
                            fireAnimationGrid[i, j] = 1;
                        }
                    }
                }
            }
            else if (counter > 10)
            {
                // Exactly ten draws. Each draw removes one number, so none repeats.
                for (int i = 0; i < 10; i++)
                {
                    // The upper bound of Random.Next is exclusive, so this picks a number from 1
                    // to counter inclusive.
                    fireValue = randomizer.Next(1, counter + 1);

                    for (int k = 0; k < GridHeight; k++)
                    {
                        for (int j = 0; j < GridWidth; j++)
                        {
                            if (burnGrid[k, j] == fireValue)
                            {
                                fireAnimationGrid[k, j] = 1;
                                burnGrid[k, j] = 0;
                            }
                            // Shifts the higher numbers down so the remaining ones run from 1 to
                            // counter - 1 without gaps. With counter 12 and a draw of 5, cell 5 is
                            // marked, cells 6 to 12 become 5 to 11, and counter becomes 11.
                            if (burnGrid[k, j] > fireValue)
                            {
                                burnGrid[k, j]--;
                            }
                        }
                    }
                    counter--;
                }
            }
        }

        /// <summary>
        /// Per-frame driver that runs only until gameOver is set. It fills the bars, queues music
        /// and then does one of two things. When no animation is running, it advances the piece and
        /// runs a board step every twelfth of a second. Otherwise it advances the active tree,
        /// wood-removal or fire animation. Every goto Animations in the board logic skips the rest
        /// of that logic for the frame, including the reset of dropTime at Chaining.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!gameOver)
            {
                // BarRoll runs on a call where barIntervalCounter equals 4, and the counter then
                // goes back to 0. From 0 that gives one roll every fifth call, until 15 rolls have
                // been made.
                if (barCounter < 15)
                {
                    if (!elementFillPlayed)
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
                    // Music is queued once, after 0.2 s of active time. The eight tracks are
                    // pushed in the order shown.
                    if (!musicQueued)
                    {
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (musicTimer > 0.2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("DualFireFive");
                            AudioManager.PushMusic("DualFireFour");
                            AudioManager.PushMusic("DualFireThree");
                            AudioManager.PushMusic("DualFireTwo");
                            AudioManager.PushMusic("DualFireOne");
                            AudioManager.PushMusic("FireThree");
                            AudioManager.PushMusic("FireTwo");
                            AudioManager.PushMusic("FireOne");
                            musicTimer = 0;
                        }
                    }
                    // All board logic below runs only while no animation is playing.
                    if (AnimationState == Animation.None)
                    {
                        float secondPassed = (float)gameTime.ElapsedGameTime.TotalSeconds;

                        ConvertFreeze();

                        // The enemy timer advances only while no freeze is running. During a
                        // freeze, whole seconds are counted down instead.
                        if (timerFreeze == 0)
                        {
                            enemyTimer += secondPassed;
                        }
                        else if (timerFreeze > 0)
                        {
                            second += secondPassed;

                            // second goes back to 0 instead of dropping by one, so any overshoot
                            // is lost. A count of 1.03 starts the next second at 0, not 0.03.
                            if (second >= 1)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }

                        failSafe.FailsafeTimer += secondPassed;

                        // The cooldown runs for up to 15 s while TriggerCooldown is set. Reaching
                        // 15 s, or the flag being unset, clears both.
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15)
                        {
                            failSafe.FailsafeCooldown += secondPassed;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }

                        // The flags must be fresh before the landing logic below reads them.
                        DetectCollision();


                        // On first contact with the bottom, the piece gets a grace period before
                        // it locks. pieceHold grows only on frames without a left or right action.
                        // Past 0.30 s, the cue plays and holdCollision is latched.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            if (pieceHold <= 0.30f)
                            {
                                if ((InputManager.IsActionTriggered(InputManager.Action.PieceRight) == true) || (InputManager.IsActionTriggered(InputManager.Action.PieceLeft) == true))
                                {

                                    if (piece.BottomCollision == false)
                                    {
                                        pieceHold = 0f;
                                    }
                                }
                                else
                                {
                                    pieceHold = pieceHold + secondPassed;
                                }
                            }
                            else
                            {
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0;
                            }
                        }
                        else
                        {
                            // && binds before ||, so this locks either when contact has been
                            // latched or on a hard drop alone.
                            if (piece.BottomCollision && holdCollision || piece.HardBottomCollision)
                            {
                                // setTimer makes the next board step mark gems once. chainMult and
                                // chain restart for this piece. HoldGemOnSplit is first called
                                // with splitHold cleared.
                                setTimer = true;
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
                                // The piece falls 1/60 of a row per call, not per second. At 60
                                // Update calls a second, that is one row per second.
                                piece.positionRow += 0.016666668f;
                            }
                        }

                        dropTime = dropTime + secondPassed;

                        // A board step runs once dropTime passes 1/12 s, about 0.0833. dropTime is
                        // reset only at Chaining.
                        if (dropTime > 0.083333336f)
                        {
                            DropPieces();
                            CheckSwap();

                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }

                            Linkers();
                            Coal();
                            // FailsafePieceToBreak returns -1 when there is nothing to break.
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

                            // While a piece or gem animation is playing, the step jumps past
                            // Chaining. dropTime then stays above the threshold, so the step runs
                            // again on the next frame with no animation.
                            if (animatePiece || animateGem)
                            {
                                AnimationState = Animation.Piece;
                                goto Animations;
                            }
                            else
                            {
                                FindExplosions();

                                if (explosionFound == true)
                                {
                                    gemDropped = false;
                                    Gem();
                                    // FindMaxValue gives the highest group number, which DropGem
                                    // uses as the count of groups to try.
                                    int numberOfGems = FindMaxValue();
                                    DropGem(numberOfGems);
                                    // When no gem group moved and the board has settled, the
                                    // explosion has finished and the chain count goes up.
                                    if (!gemDropped)
                                    {
                                        CheckSwap();
                                        if (isSwapped)
                                        {
                                            explosionFound = false;
                                            // A timerDefault of 0 gives squares formed by the
                                            // chain a timer of 0. Coal then acts on those cells,
                                            // Draw's block pass skips them, and the settle branch
                                            // waits on them. chainMult grows by a factor of 1.5
                                            // for each link, so two links take it from 1 to 2.25.
                                            // timerDefault goes back to 5 afterwards.
                                            timerDefault = 0; //This set of commands runs the chain part of the command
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

                                    // The drop grid is cleared after every explosion step, whether
                                    // or not any gem moved.
                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }

                                // Settle phase: the board is still, no explosion is pending, and a
                                // locked piece is waiting for its successor.
                                if (!explosionFound && isSwapped && holdPiece)
                                {
                                    for (int i = 0; i < GridHeight; i++)
                                    {
                                        for (int j = 0; j < GridWidth; j++)
                                        {
                                            // Any timer at 0 means a chain is still resolving, so
                                            // spawning waits.
                                            if (timerGrid[i, j] == 0)
                                            {
                                                goto Chaining;
                                            }
                                        }
                                    }

                                    // Tries again to finish the split hold. When it succeeds, the
                                    // timers are checked once more, because IncrementTimer may
                                    // have brought some to 0.
                                    if (!splitHold)
                                    {
                                        HoldGemOnSplit();

                                        if (splitHold)
                                        {
                                            for (int i = 0; i < GridHeight; i++)
                                            {
                                                for (int j = 0; j < GridWidth; j++)
                                                {
                                                    if (timerGrid[i, j] == 0)
                                                    {
                                                        goto Chaining;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Without a failsafe, pieces broken since the last spawn turn
                                    // into freeze seconds, all counts are cleared, and then the
                                    // attacks are checked.
                                    if (!failSafe.FailsafeEnabled && splitHold)
                                    {
                                        // The freeze is computed once, on the first non-zero
                                        // entry, and then the whole array is zeroed.
                                        for (int i = 0; i < piecesBroken.Length; i++)
                                        {
                                            if (piecesBroken[i] > 0)
                                            {
                                                freeze = CalculateFreeze();
                                                timerFreeze = timerFreeze + freeze;
                                                freeze = 0;

                                                for (int j = 0; j < piecesBroken.Length; j++)
                                                {
                                                    piecesBroken[j] = 0;
                                                }

                                                break;
                                            }
                                        }

                                        // The first attack to trigger fixes the order for both
                                        // tiers. firstAttack 0 means wood first and fire second; 1
                                        // means the reverse. Each trigger jumps to Animations with
                                        // holdPiece still true, so the settle phase runs again
                                        // after the animation, and only then are the win check and
                                        // spawn reached.
                                        if (tierOne && !attackTriggered1)
                                        {
                                            // The attack order is chosen once per screen.
                                            if (!randomized)
                                            {
                                                AttackSequence();
                                                randomized = true;
                                            }
                                            //Tree appears and places wood on the grid
                                            if (firstAttack == 0)
                                            {
                                                AnimationState = Animation.Tree;
                                                SetWood();
                                                attackTriggered1 = true;
                                                woodOn = true;
                                                goto Animations;
                                            }

                                            //Tercio: Fire Appears and burns random blocks (Set to a max of 10 blocks burning)
                                            if (firstAttack == 1)
                                            {
                                                AnimationState = Animation.Fire;
                                                attackTriggered1 = true;
                                                FindFireValues();
                                                goto Animations;
                                            }
                                        }

                                        // Tier two runs whichever attack tier one did not.
                                        if (tierTwo && !attackTriggered2)
                                        {
                                            //Segundo: Tree
                                            if (firstAttack == 1)
                                            {
                                                AnimationState = Animation.Tree;
                                                SetWood();
                                                attackTriggered2 = true;
                                                woodOn = true;
                                                goto Animations;
                                            }

                                            //Tercio: Fire Appears and burns random blocks (Set to a max of 10 blocks burning)
                                            if (firstAttack == 0)
                                            {
                                                AnimationState = Animation.Fire;
                                                attackTriggered2 = true;
                                                FindFireValues();
                                                goto Animations;
                                            }
                                        }

                                        // If WinCondition does not set winCondition, the game-over
                                        // check runs. The next piece moves in only while the game
                                        // is not over.
                                        WinCondition();

                                        if (!winCondition)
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
                                    else if (failSafe.FailsafeEnabled && splitHold)
                                    {
                                        // A pending failsafe piece takes the place of the normal
                                        // next piece, and then the failsafe is cleared.
                                        piece.MoveFailsafeToCurrent();
                                        holdPiece = false;
                                        failSafe.FailsafeEnabled = false;
                                    }
                                }

                            // Only steps that reach this label start a new 1/12 s wait.
                            Chaining:
                                dropTime = 0;
                            }
                        }
                        // Wood lasts 30 s of time without animation. Then it is removed, the
                        // reverse Done animation starts, and gem squares the wood had blocked are
                        // marked.
                        if (woodOn)
                        {
                            woodDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            if (woodDurationTimer >= 30)
                            {
                                woodDurationTimer = 0;
                                woodOn = false;
                                AnimationState = Animation.Done;

                                InitializeWoodGrid();
                                WriteGemsToGrid();
                                // With explosionFound set, CheckSwap does not mark gems on its
                                // own.
                                explosionFound = true;
                            }
                        }
                    }

                // The animation phase. It is reached by falling through, when AnimationState is
                // not None, or by a goto from the board logic.
                Animations:
                    if (AnimationState == Animation.Tree)
                    {
                        // Frames advance on elapsed milliseconds against woodInterval. woodTimer
                        // goes back to 0 after each step, so any overshoot is dropped.
                        woodTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (!treePlayed)
                        {
                            AudioManager.PlayCue("Tree2");
                            treePlayed = true;
                        }

                        if (woodTimer > woodInterval)
                        {
                            woodCurrentFrame++;

                            // After the last frame, the board is re-marked with the wood in place
                            // and the timers of non-gem cells are cleared. woodCurrentFrame is not
                            // reset, so the wood stays drawn and the Done animation counts down
                            // from it.
                            if (woodCurrentFrame > woodFrameCount2 - 1)
                            {
                                AnimationState = Animation.None;
                                ResetGems();
                                WriteGemsToGrid();
                                ResetAttackTimer();
                                treePlayed = false;
                            }

                            woodTimer = 0f;
                        }
                        // The sheet has six frames per row, so the row is the frame divided by 6
                        // and the column the remainder. Frame 14 uses row 2, at an X of 2 *
                        // woodSpriteWidth2. Every frame from 18 up is taken from row 3.
                        if (woodCurrentFrame < 6)
                        {
                            sourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth2, 0, woodSpriteWidth2, woodSpriteHeight2);
                        }
                        else if (woodCurrentFrame >= 6 && woodCurrentFrame < 12)
                        {
                            sourceRect = new Rectangle((woodCurrentFrame - 6) * woodSpriteWidth2, woodSpriteHeight2, woodSpriteWidth2, woodSpriteHeight2);
                        }
                        else if (woodCurrentFrame >= 12 && woodCurrentFrame < 18)
                        {
                            sourceRect = new Rectangle((woodCurrentFrame - 12) * woodSpriteWidth2, woodSpriteHeight2 * 2, woodSpriteWidth2, woodSpriteHeight2);
                        }
                        else if (woodCurrentFrame >= 18)
                        {
                            sourceRect = new Rectangle((woodCurrentFrame - 18) * woodSpriteWidth2, woodSpriteHeight2 * 3, woodSpriteWidth2, woodSpriteHeight2);
                        }
                    }

                    // Plays the tree frames in reverse, down to frame 0, then goes back to None.
                    if (AnimationState == Animation.Done)
                    {
                        woodTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (woodTimer > woodInterval)
                        {
                            woodCurrentFrame--;

                            // Only an exact 0 ends this animation.
                            if (woodCurrentFrame == 0)
                            {
                                AnimationState = Animation.None;
                            }

                            woodTimer = 0f;
                        }
                        if (woodCurrentFrame < 6)
                        {
                            sourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth2, 0, woodSpriteWidth2, woodSpriteHeight2);
                        }
                        else if (woodCurrentFrame >= 6 && woodCurrentFrame < 12)
                        {
                            sourceRect = new Rectangle((woodCurrentFrame - 6) * woodSpriteWidth2, woodSpriteHeight2, woodSpriteWidth2, woodSpriteHeight2);
                        }
                        else if (woodCurrentFrame >= 12 && woodCurrentFrame < 18)
                        {
                            sourceRect = new Rectangle((woodCurrentFrame - 12) * woodSpriteWidth2, woodSpriteHeight2 * 2, woodSpriteWidth2, woodSpriteHeight2);
                        }
                        else if (woodCurrentFrame >= 18)
                        {
                            sourceRect = new Rectangle((woodCurrentFrame - 18) * woodSpriteWidth2, woodSpriteHeight2 * 3, woodSpriteWidth2, woodSpriteHeight2);
                        }
                    }

                    // Fire runs for fireFrameCount frames of fireInterval milliseconds each,
                    // playing its sound once.
                    if (AnimationState == Animation.Fire)
                    {
                        if (!firePlayed)
                        {
                            AudioManager.PlayCue("FireSound");
                            firePlayed = true;
                        }

                        fireTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (fireTimer > fireInterval)
                        {
                            fireCurrentFrame++;

                            // At the end, every burned cell is set to 8, which WriteGemsToGrid
                            // ignores and Coal clears. The fire grid and frame are then reset.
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

                            fireTimer = 0f;
                        }


                        for (int i = 0; i < GridHeight; i++)
                        {
                            for (int j = 0; j < GridWidth; j++)
                            {
                                // From frame 6 until the end, burning cells are cleared on every
                                // call, so the blocks vanish while the flames are drawn over them.
                                if (fireCurrentFrame >= 6 && AnimationState == Animation.Fire && fireAnimationGrid[i, j] == 1)
                                {
                                    gridSize[i, j] = -1;
                                }
                            }
                        }
                        // The fire sheet is a single row, one frame per spriteWidth.
                        sourceRect = new Rectangle(fireCurrentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }
                }

                // Reached on every call while the game is not over, whatever the animation state.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        /// <summary>
        /// Draws in two batches around base.Draw. The first batch draws the board, the fire overlay
        /// and two covering strips; the second draws the wood sprite and the chain text. Deferred
        /// sorting draws in call order, so later calls cover earlier ones.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            piece.Draw(this, gameTime);

            // Redraws these strips of the background and grid over anything already drawn there,
            // including the falling piece.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    // Cells whose timer is 0 are left out here.
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && timerGrid[i, j] != 0)
                    {
                        spriteBatch.Draw(pieceTextures[gridSize[i, j]], Piece.startingPiecePosition + Piece.GridCoordinates(i, j), Color.White);
                    }
                }
            }
            GemAnimation(gameTime, spriteBatch);

            // During fire, non-gem blocks are drawn again with no timer test, then the gem
            // animation, then a flame frame over each burning cell.
            if (AnimationState == Animation.Fire)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1 && gemState[i, j] == 0)
                        {
                            spriteBatch.Draw(pieceTextures[gridSize[i, j]], Piece.startingPiecePosition + Piece.GridCoordinates(i, j), Color.White);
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
                            Vector2 fireCoordinates = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                            destRect = new Rectangle((int)fireCoordinates.X, (int)(fireCoordinates.Y), spriteWidth, spriteHeight);
                            spriteBatch.Draw(fireSpriteSheet, destRect, sourceRect, Color.White);
                        }
                    }
                }
            }
            // Drawn again so the covering strips also lie over the fire overlay.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            spriteBatch.End();

            // base.Draw runs between the two batches, so the wood sprite and chain text are drawn
            // over what it draws.
            base.Draw(gameTime);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            if (AnimationState == Animation.Tree || AnimationState == Animation.Done)
            {
                // The wood sprite sits at grid cell (11, 0), raised by 15 pixels.
                Vector2 woodPosition = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0, -15);
                destRect = new Rectangle((int)woodPosition.X, (int)(woodPosition.Y), woodSpriteWidth2, woodSpriteHeight2);
                spriteBatch.Draw(woodSpriteSheet2, destRect, sourceRect, Color.White);
            }
            // Between animations, wood still in place is drawn with the last frame rectangle set
            // by Update.
            if (AnimationState == Animation.None && woodOn || AnimationState == Animation.Piece && woodOn)
            {
                if (woodCurrentFrame != 0)
                {
                    Vector2 woodPosition = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0, -15);
                    destRect = new Rectangle((int)woodPosition.X, (int)(woodPosition.Y), woodSpriteWidth2, woodSpriteHeight2);
                    spriteBatch.Draw(woodSpriteSheet2, destRect, sourceRect, Color.White);
                }
            }
            // The text is measured at the same scale it is drawn at, 0.7 / 1.2, or about 0.583, so
            // that it can be centred across 1280 pixels. A string 240 pixels wide unscaled becomes
            // 140 wide, giving an X of 570.
            Vector2 chainTextSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * .7f / 1.2f;


            // Two black copies, offset one pixel up-left and one pixel down-right, form an outline
            // behind the white text.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainTextSize.X) / 2 - 1, 599), Color.Black, 0f, Vector2.Zero, .7f / 1.2f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainTextSize.X) / 2 + 1, 601), Color.Black, 0f, Vector2.Zero, .7f / 1.2f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainTextSize.X) / 2, 600), Color.White, 0f, Vector2.Zero, .7f / 1.2f, SpriteEffects.None, 0);
            // A copy in the second font is drawn over the white text at alpha 128. With
            // NonPremultiplied blending, that draws it at half opacity.
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280 - chainTextSize.X) / 2, 600), new Color(255, 255, 255, 128), 0f, Vector2.Zero, .7f / 1.2f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
