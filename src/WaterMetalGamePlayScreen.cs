/*
 * Runs one stage of a falling-piece puzzle. Gems that form same-type 2×2 squares are marked with
 * countdown timers, and two attacks hit the board: lightning bolts that block squares, and a 4×4
 * ice block that drops into the grid and breaks after three cracks. Update drives play: the active
 * piece falls and locks after a short grace period, and about twelve times a second a grid tick
 * drops loose gems, marks squares, resolves explosions and chains, then fires the next attack and
 * brings in the next piece. The grids gridSize (-1 empty, 10 ice), gemState, timerGrid,
 * gemDropGrid and lightningGrid are shared by every method and must stay in step. Draw paints
 * those grids in layers, so its call order decides what covers what.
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
    /// Overrides GamePlayScreen's grid, timer, drop, update and draw steps and adds the lightning
    /// and ice attacks. The class is not partial, so every field used here but not declared, such
    /// as gridSize, timerGrid, piece and failSafe, is inherited from the base screen.
    /// </summary>
    class WaterMetalGamePlayScreen : GamePlayScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public WaterMetalGamePlayScreen()
        {
            // Three cracks break the ice. IceExplode compares breakCounter1 against this value,
            // and Draw has ice images only for crack counts 0 to 2.
            breakCounterMax = 3;
            // Each stage requirement is scaled twice. For example, with a difficultyModifier of
            // 1.5 and a stageModifier of 2, the first entry becomes 40 × 1.5 × 2 = 120.
            bars.stageRequirements = new float[] { 40, 30, 40, 80, 80 };
            for (int i = 0; i < bars.stageRequirements.Length; i++)
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.difficultyModifier;
            for (int i = 0; i < bars.stageRequirements.Length; i++)
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.stageModifier;
            // Per-stage freeze-timer factors are scaled by freezeTimerModifier in the same way.
            // With a modifier of 2, the second entry 0.5 becomes 1.
            bars.timerModifer = new float[] { 1, 0.5f, 1, 1.5f, 1.5f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
                bars.timerModifer[i] = bars.timerModifer[i] * StageData.freezeTimerModifier;
            // All attack flags start clear so that each tier's attack can fire once. The
            // randomized flag keeps AttackSequence to a single run for this screen.
            lightningOn = false;
            attackTriggered1 = false;
            attackTriggered2 = false;
            attackTriggered3 = false;
            randomized = false;
            randomizer = new Random();
            // A value of (0,0) means no target has been chosen yet. FindIcePosition writes its
            // fallback row only while endLocation still holds zero.
            endLocation = new Vector2(0,0);
            
        }

        /// <summary>
        /// Loads graphics and textures needed for the screen.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WaterMetalBackground");
            // Anchors the background to the bottom-right corner by placing its top-left at
            // viewport size minus texture size. A texture larger than the viewport is therefore
            // cut off at its top and left.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);
            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WaterMetalGrid");
            // Centres the grid image. The integer division drops half a pixel when the leftover
            // space is odd.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);
            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextMetal");
            lightningSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/LightningAttack");
            // The three ice images are the crack stages that Draw selects from breakCounter1.
            iceAttack2a = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2a");
            iceAttack2b = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2b");
            iceAttack2c = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2c");

            base.LoadContent();
        }

        #endregion

        #region Grid and timer methods

        /// <summary>
        /// Sets the gamestate in the gem grid to 1, meaning that it will draw.
        /// </summary>
        protected override void WriteGemsToGrid()
        {
            // This first pass anchors each 2×2 square at its top-left cell. A square qualifies
            // when all four cells hold the same ordinary gem type (0 to 5, so neither empty nor
            // ice) and no cell carries a lightning bolt.
            for (int row = 0; row < GridHeight - 1; row++)
            {
                for (int column = 0; column < GridWidth - 1; column++)
                {
                    if (gridSize[row, column] != -1 && gridSize[row, column] < 6 && gridSize[row, column] == gridSize[row, column + 1] && gridSize[row, column] == gridSize[row + 1, column] && gridSize[row, column] == gridSize[row + 1, column + 1] && lightningGrid[row, column] != 1 && lightningGrid[row, column + 1] != 1 && lightningGrid[row + 1, column] != 1 && lightningGrid[row + 1, column + 1] != 1)
                    {
                        // Only unmarked cells change, and a timer is started only if the cell had
                        // none (-1), so a cell already counting down keeps its value. Example: if
                        // (3,2), (3,3), (4,2) and (4,3) all hold type 2 with no lightning, each
                        // becomes state 1 and, if its timer was -1, takes timerDefault. A 2×3 run
                        // of one type is covered by two overlapping squares, so all six cells are
                        // marked.
                        if (gemState[row, column] == 0)
                        {
                            gemState[row, column] = 1;
                            if (timerGrid[row, column] == -1)
                                timerGrid[row, column] = timerDefault;
                        }

                        if (gemState[row, column + 1] == 0)
                        {
                            gemState[row, column + 1] = 1;
                            if (timerGrid[row, column + 1] == -1)
                                timerGrid[row, column + 1] = timerDefault;
                        }
    
                        if (gemState[row + 1, column] == 0)
                        {
                            gemState[row + 1, column] = 1;
                            if (timerGrid[row + 1, column] == -1)
                                timerGrid[row + 1, column] = timerDefault;
                        }
               
                        if (gemState[row + 1, column + 1] == 0)
                        {
                            gemState[row + 1, column + 1] = 1;
                            if (timerGrid[row + 1, column + 1] == -1)
                                timerGrid[row + 1, column + 1] = timerDefault;
                        }
                           
                    }
                }
            }

            // The second pass anchors the same squares at their top-right cell and walks the
            // columns right to left.
            for (int row = 0; row < GridHeight - 1; row++)
            {
                for (int column = GridWidth - 1; column > 0; column--)
                {
                    if (gridSize[row, column] != -1 && gridSize[row, column] < 6 && gridSize[row, column] == gridSize[row, column - 1] && gridSize[row, column] == gridSize[row + 1, column] && gridSize[row, column] == gridSize[row + 1, column - 1] && lightningGrid[row, column] != 1 && lightningGrid[row, column - 1] != 1 && lightningGrid[row + 1, column] != 1 && lightningGrid[row + 1, column - 1] != 1)
                    {
                        
                        if (gemState[row, column] == 0)
                        {
                            gemState[row, column] = 1;
                            if (timerGrid[row, column] == -1)
                                timerGrid[row, column] = timerDefault;
                        }

                        if (gemState[row, column - 1] == 0)
                        {
                            gemState[row, column - 1] = 1;
                            if (timerGrid[row, column - 1] == -1)
                                timerGrid[row, column - 1] = timerDefault;
                        }

                        if (gemState[row + 1, column] == 0)
                        {
                            gemState[row + 1, column] = 1;
                            if (timerGrid[row + 1, column] == -1)
                                timerGrid[row + 1, column] = timerDefault;
                        }

                        if (gemState[row + 1, column - 1] == 0)
                        {
                            gemState[row + 1, column - 1] = 1;
                            if (timerGrid[row + 1, column - 1] == -1)
                                timerGrid[row + 1, column - 1] = timerDefault;
                        }
                               
                    }
                }
            }

            // The third pass anchors at the bottom-left cell and walks the rows bottom to top.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                for (int column = 0; column < GridWidth - 1; column++)
                {

                    if (gridSize[row, column] != -1 && gridSize[row, column] < 6 && gridSize[row, column] == gridSize[row, column + 1] && gridSize[row, column] == gridSize[row - 1, column] && gridSize[row, column] == gridSize[row - 1, column + 1] && lightningGrid[row, column] != 1 && lightningGrid[row, column + 1] != 1 && lightningGrid[row - 1, column] != 1 && lightningGrid[row - 1, column + 1] != 1)
                    {

                        if (gemState[row, column] == 0)
                        {
                            gemState[row, column] = 1;
                            if (timerGrid[row, column] == -1)
                                timerGrid[row, column] = timerDefault;
                        }

                        if (gemState[row, column + 1] == 0)
                        {
                            gemState[row, column + 1] = 1;
                            if (timerGrid[row, column + 1] == -1)
                                timerGrid[row, column + 1] = timerDefault;
                        }

                        if (gemState[row - 1, column] == 0)
                        {
                            gemState[row - 1, column] = 1;
                            if (timerGrid[row - 1, column] == -1)
                                timerGrid[row - 1, column] = timerDefault;
                        }

                        if (gemState[row - 1, column + 1] == 0)
                        {
                            gemState[row - 1, column + 1] = 1;
                            if (timerGrid[row - 1, column + 1] == -1)
                                timerGrid[row - 1, column + 1] = timerDefault;
                        }
                              
                    }
                }
            }

            // The fourth pass anchors at the bottom-right cell and walks both rows and columns
            // backwards.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                for (int column = GridWidth - 1; column > 0; column--)
                {

                    if (gridSize[row, column] != -1 && gridSize[row, column] < 6 && gridSize[row, column] == gridSize[row, column - 1] && gridSize[row, column] == gridSize[row - 1, column] && gridSize[row, column] == gridSize[row - 1, column - 1] && lightningGrid[row, column] != 1 && lightningGrid[row, column - 1] != 1 && lightningGrid[row - 1, column] != 1 && lightningGrid[row - 1, column - 1] != 1)
                    {
     
                        if (gemState[row, column] == 0)
                        {
                            gemState[row, column] = 1;
                            if (timerGrid[row, column] == -1)
                                timerGrid[row, column] = timerDefault;
                        }

                        if (gemState[row, column - 1] == 0)
                        {
                            gemState[row, column - 1] = 1;
                            if (timerGrid[row, column - 1] == -1)
                                timerGrid[row, column - 1] = timerDefault;
                        }

                        if (gemState[row - 1, column] == 0)
                        {
                            gemState[row - 1, column] = 1;
                            if (timerGrid[row - 1, column] == -1)
                                timerGrid[row - 1, column] = timerDefault;
                        }

                        if (gemState[row - 1, column - 1] == 0)
                        {
                            gemState[row - 1, column - 1] = 1;
                            if (timerGrid[row - 1, column - 1] == -1)
                                timerGrid[row - 1, column - 1] = timerDefault;
                        }
                                
                    }
                }
            }


        }

        /// <summary>
        /// Resets timer to match timer values after a pop is registered.
        /// </summary>
        protected override void ResetTimer()
        {
            // Spreads timerDefault through marked squares. When a square's anchor corner holds
            // exactly timerDefault, is marked, and the square has one type and no lightning, its
            // three partners are overwritten with timerDefault even if they were counting down
            // from another value.
            for (int row = 0; row < GridHeight - 1; row++)
            {
                for (int column = 0; column < GridWidth - 1; column++)
                {
                    // Writes feed later checks in the same pass, so the value travels in the walk
                    // direction. Here a default at (r,c) is copied to (r,c+1), which then anchors
                    // the next square to the right, so a long run of one type is synced within one
                    // pass.
                    if (timerGrid[row, column] == timerDefault && gridSize[row, column] == gridSize[row + 1, column] && gridSize[row, column] == gridSize[row, column + 1] && gridSize[row, column] == gridSize[row + 1, column + 1] && lightningGrid[row, column] != 1 && lightningGrid[row + 1, column] != 1 && lightningGrid[row, column + 1] != 1 && lightningGrid[row + 1, column + 1] != 1 && gemState[row, column] == 1)
                    {
                        timerGrid[row + 1, column] = timerDefault;
                        timerGrid[row, column + 1] = timerDefault;
                        timerGrid[row + 1, column + 1] = timerDefault;
                    }

                }
            }

            // The mirrored pass spreads leftward, carrying a default held in a square's top-right
            // corner.
            for (int row = 0; row < GridHeight - 1; row++)
            {
                for (int column = GridWidth - 1; column > 0; column--)
                {
                    if (timerGrid[row, column] == timerDefault && gridSize[row, column] == gridSize[row + 1, column] && gridSize[row, column] == gridSize[row, column - 1] && gridSize[row, column] == gridSize[row + 1, column - 1] && lightningGrid[row, column] != 1 && lightningGrid[row + 1, column] != 1 && lightningGrid[row, column - 1] != 1 && lightningGrid[row + 1, column - 1] != 1 && gemState[row, column] == 1)
                    {
                        timerGrid[row + 1, column] = timerDefault;
                        timerGrid[row, column - 1] = timerDefault;
                        timerGrid[row + 1, column - 1] = timerDefault;
                    }

                }
            }

            // This pass spreads upward from bottom-left anchors.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                for (int column = 0; column < GridWidth - 1; column++)
                {
                    if (timerGrid[row, column] == timerDefault && gridSize[row, column] == gridSize[row - 1, column] && gridSize[row, column] == gridSize[row, column + 1] && gridSize[row, column] == gridSize[row - 1, column + 1] && lightningGrid[row, column] != 1 && lightningGrid[row - 1, column] != 1 && lightningGrid[row, column + 1] != 1 && lightningGrid[row - 1, column + 1] != 1 && gemState[row, column] == 1)
                    {
                        timerGrid[row - 1, column] = timerDefault;
                        timerGrid[row, column + 1] = timerDefault;
                        timerGrid[row - 1, column + 1] = timerDefault;
                    }

                }
            }

            // The last pass spreads up and to the left, so a default in any corner of a square
            // reaches the rest of its group.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                for (int column = GridWidth - 1; column > 0; column--)
                {
                    if (timerGrid[row, column] == timerDefault && gridSize[row, column] == gridSize[row - 1, column] && gridSize[row, column] == gridSize[row, column - 1] && gridSize[row, column] == gridSize[row - 1, column - 1] && lightningGrid[row, column] != 1 && lightningGrid[row - 1, column] != 1 && lightningGrid[row, column - 1] != 1 && lightningGrid[row - 1, column - 1] != 1 && gemState[row, column] == 1)
                    {
                        timerGrid[row - 1, column] = timerDefault;
                        timerGrid[row, column - 1] = timerDefault;
                        timerGrid[row - 1, column - 1] = timerDefault;
                    }

                }
            }
        }

        #endregion

        #region Drop and Swap methods

        /// <summary>
        /// Drops gem to an empty space.
        /// </summary>
        /// <param name="numberOfGems">The current gem one at a time in order to drop.</param>
        protected override void DropGem(int numberOfGems)
        {
            // Handles one piece per outer pass, with pieces numbered 1 to numberOfGems in
            // gemDropGrid. Each piece moves at most one row per call.
            for (int pieceOrder = 1; pieceOrder <= numberOfGems; pieceOrder++)
            {
                // currentDrops counts the piece's cells above the bottom row. neededDrops counts
                // those whose cell below is empty or belongs to the same piece.
                int neededDrops = 0;
                int currentDrops = 0;
                for (int row = 0; row < GridHeight - 1; row++)
                {
                    for (int column = 0; column < GridWidth; column++)
                    {
                        if (gemDropGrid[row, column] == pieceOrder)
                        {
                            currentDrops++;
                            // The two branches differ only in whether row is GridHeight - 2.
                            // Either way, an empty cell below is counted.
                            if ((gemDropGrid[row + 1, column] == gemDropGrid[row, column]) || ((gridSize[row + 1, column] == -1) && (row != GridHeight - 2)))
                            {
                                neededDrops++;
                            }
                            else if (row == GridHeight - 2 && (gridSize[row + 1, column] == -1))
                                neededDrops++;
                        }
                    }
                }

                // The piece moves only when every counted cell can fall. Walking bottom-up lets
                // the lower cells vacate first, so the upper cells swap into space just freed.
                // Example: piece 2 at (5,3) and (6,3) with (7,3) empty gives currentDrops 2 and
                // neededDrops 2, so (6,3) swaps with (7,3) and then (5,3) swaps with (6,3).
                for (int row = GridHeight - 2; row >= 0; row--)
                {
                    for (int column = GridWidth - 1; column >= 0; column--)
                    {
                        if (((gemDropGrid[row, column] == pieceOrder) && (neededDrops > 0) 
                            && (currentDrops > 0) && (neededDrops == currentDrops)))
                        {
                            // Ice carried down by a gem drop is flagged here, and Update counts it
                            // as one crack at the end of the turn.
                            if (gridSize[row, column] == 10)
                                checkIceDrop1 = true;

                            // All four grids are swapped together so that a cell's type, timer,
                            // piece number and mark stay attached to it.
                            int tempGrid = gridSize[row, column];
                            gridSize[row, column] = gridSize[row + 1, column];
                            gridSize[row + 1, column] = tempGrid;

                            int tempTimer = timerGrid[row, column];
                            timerGrid[row, column] = timerGrid[row + 1, column];
                            timerGrid[row + 1, column] = tempTimer;

                            int tempDropGrid = gemDropGrid[row, column];
                            gemDropGrid[row, column] = gemDropGrid[row + 1, column];
                            gemDropGrid[row + 1, column] = tempDropGrid;

                            int tempStateGrid = gemState[row, column];
                            gemState[row, column] = gemState[row + 1, column];
                            gemState[row + 1, column] = tempStateGrid;

                            // Update reads this flag after DropGem; a chain can only advance on a
                            // pass where nothing fell.
                            gemDropped = true;
                        }
                    }
                }
            }
        }

        #endregion

        #region Attack sequences

        /// <summary>
        /// Determines the combination that the lightning will block.
        /// </summary>
        private void FindLightningValues()
        {
            // Random.Next excludes its upper bound, so boltColumn1 is a column from 1 to 5. The bolt
            // starts at row 9 and a second bolt starts at row 7.
            int boltColumn1 = randomizer.Next(1, 6);
            // The second start column depends on the first so that the bolts begin at least two
            // columns apart. Column 1 pairs with 3 to 5, column 2 with 5, column 3 with 1, and
            // columns 4 and 5 with 1 or 2.
            int boltColumn2 = 0;
            lightningGrid[9, boltColumn1] = 1;
            
            if (boltColumn1 == 1)
            {
                boltColumn2 = randomizer.Next(3, 6);
            }
            if (boltColumn1 == 2)
            {
                boltColumn2 = 5;
            }
            if (boltColumn1 == 3)
            {
                boltColumn2 = 1;
            }
            if (boltColumn1 == 4)
            {
                boltColumn2 = randomizer.Next(1, 3);
            }
            if (boltColumn1 == 5)
            {
                boltColumn2 = randomizer.Next(1, 3);
            }
            lightningGrid[7, boltColumn2] = 1;

            // Each bolt then runs down row by row. Each row lands on the start column or one
            // neighbour, never further, because the offset is taken from the start column and not
            // accumulated. Start columns above 2 may step right (offset 0 or 1), and columns 1 and
            // 2 may step left (offset -1 or 0). Example: a start of 4 puts each of rows 10 to 16
            // in column 4 or 5.
            if (boltColumn1 > 2)
            {
                for (int i = 1; i < 8; i++)
                {
                    lightningGrid[9 + i, boltColumn1 + randomizer.Next(0, 2)] = 1;
                }
            }
            else if (boltColumn1 == 1 || boltColumn1 == 2)
            {
                for (int i = 1; i < 8; i++)
                {
                    lightningGrid[9 + i, boltColumn1 + randomizer.Next(-1, 1)] = 1;
                }
            }
            // The second bolt fills rows 8 to 16 by the same rule. Any square touching a cell
            // marked 1 is skipped by WriteGemsToGrid and ResetTimer.
            if (boltColumn2 > 2)
            {
                for (int i = 1; i < 10; i++)
                {
                    lightningGrid[7 + i, boltColumn2 + randomizer.Next(0, 2)] = 1;
                }
            }
            else if (boltColumn2 == 1 || boltColumn2 == 2)
            {
                for (int i = 1; i < 10; i++)
                {
                    lightningGrid[7 + i, boltColumn2 + randomizer.Next(-1, 1)] = 1;
                }
            }
        }

        /// <summary>
        /// Resets the gemTimer to the -1 default value.
        /// </summary>
        private void ResetAttackTimer()
        {
            // Sets the timer of every unmarked cell to -1. Update calls it after ResetGems and
            // WriteGemsToGrid, so cells no longer in a valid square, for example after lightning
            // or ice lands, lose their old countdowns while marked cells keep theirs.
            for (int row = 0; row < GridHeight; row++)
            {
                for (int column = 0; column < GridWidth; column++)
                {
                    if (gemState[row, column] == 0)
                        timerGrid[row, column] = -1;
                }
            }
        }

        /// <summary>
        /// Finds the position of the ice attack.
        /// </summary>
        private void FindIcePosition()
        {
            // A value of 0 drops the ice on the left with its left edge at column 0. A value of 1
            // drops it on the right with its left edge at column 3. The left scan covers columns 0
            // to 3, and the right scan covers columns 3 to GridWidth - 1.
            attackLocation1 = randomizer.Next(0, 2);

            if (attackLocation1 == 0)
            {
                // Finds the first occupied row from the top, starting at row 5, inside the chosen
                // four columns, and aims the block to rest on top of that row.
                for (int row = 1; row < GridHeight - 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        if (gridSize[row + 4, column] != -1)
                        {
                            // Example: the first occupied cell is in row 9, found when row is 5.
                            // The block's top row is then 5, and its rows 5 to 8 sit directly on
                            // row 9.
                            endLocation = Piece.GridCoordinates(row, 0);
                            return;
                        }

                        // Until an occupied cell is found, the target falls back to row 13, but
                        // only if endLocation still holds (0,0). The return above keeps the first
                        // hit.
                        if (endLocation.X == 0 && endLocation.Y == 0)
                            endLocation = Piece.GridCoordinates(13, 0);
                    }
                }
            }

            if (attackLocation1 == 1)
            {
                for (int row = 1; row < GridHeight - 4; row++)
                {
                    for (int column = 3; column < GridWidth; column++)
                    {
                        if (gridSize[row + 4, column] != -1)
                        {
                            // Same search on the right side, with the block's left edge at column
                            // 3.
                            endLocation = Piece.GridCoordinates(row, 3);
                            return;
                        }

                        if (endLocation.X == 0 && endLocation.Y == 0)
                            endLocation = Piece.GridCoordinates(13, 3);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the ice attack to the grid.
        /// </summary>
        private void WriteIceToGrid()
        {
            // endLocation is in pixels. Dividing by 40 turns X into the block's left column and Y
            // into its top row. Example: (120, 200) gives column 3 and row 5, so rows 5 to 8 and
            // columns 3 to 6 become ice.
            int positionX = (int)endLocation.X / 40;
            int positionY = (int)endLocation.Y / 40;

            for (int row = positionY; row < positionY + 4; row++)
            {
                for (int column = positionX; column < positionX + 4; column++)
                {
                    // Ice cells get value 10, which the under-6 test in WriteGemsToGrid keeps out
                    // of squares. They are marked with state 1, which Draw's loose-gem loop skips,
                    // and they carry no timer.
                    gridSize[row, column] = 10;
                    gemState[row, column] = 1;
                    timerGrid[row, column] = -1;
                }
            }
        }

        /// <summary>
        /// Breaks the ice based on if it has been checked if it is in contact with a row of gems.
        /// </summary>
        private void IceExplode()
        {
            // Looks for any ice cell whose cell directly above has a timer of 0. At most one crack
            // is counted per call, because the goto leaves both loops at the first hit. Update
            // calls this twice per tick, so one tick can add up to two cracks.
            for (int row = 0; row < GridHeight - 1; row++)
            {
                for (int column = 0; column < GridWidth; column++)
                {
                    if (gridSize[row, column] == 10 && timerGrid[row - 1, column] == 0)
                    {
                        breakCounter1++;

                        AudioManager.PlayCue("IceCrack");

                        goto CHECK_BREAK;
                    }
                }
            }

            // Once breakCounter1 reaches breakCounterMax (3), every ice cell still on the grid
            // sets animateIce2 and issues the explosion cue. Update's animation check later in the
            // same tick then sees the flag.
            CHECK_BREAK:
            if (breakCounter1 >= breakCounterMax)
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
        /// Drops the ice down if there is space.
        /// </summary>
        private void DropIce()
        {
            // Moves an ice block down until it rests. The column step of 3 tests columns 0, 3, 6
            // and so on below GridWidth - 1, which include the two left edges FindIcePosition
            // uses. A move starts only at a cell holding 10.
            for (int row = 1; row < GridHeight - 4; row++)
            {
                for (int column = 0; column < GridWidth - 1; column += 3)
                {
                    if (gridSize[row, column] == 10)
                    {
                        // If any of the four cells just under the block (row + 4) is filled, the
                        // whole method returns because the block is resting.
                        if (gridSize[row + 4, column] != -1 || gridSize[row + 4, column + 1] != -1 || gridSize[row + 4, column + 2] != -1 || gridSize[row + 4, column + 3] != -1)
                            return;

                        // Clearing the top row and filling the row under the bottom shifts the 4×4
                        // block down one row. The row loop then meets the block again at row + 1,
                        // so one call keeps moving it. Example: a block in rows 5 to 8, with rows
                        // 9 and 10 empty and row 11 filled, moves to 6–9, then to 7–10, then
                        // stops.
                        for (int i = column; i < column + 4; i++)
                        {
                            gridSize[row, i] = -1;
                            gemState[row, i] = 0;
                        }

                        for (int i = column; i < column + 4; i++)
                        {
                            gridSize[row + 4, i] = 10;
                            gemState[row + 4, i] = 1;
                        }
                    }
                }
            }
        }


        #endregion

        #region Update

        /// <summary>
        /// The main update method.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Nothing here runs after the game ends, not even base.Update.
            if (!GamePlayScreen.gameOver)
            {
                // Fills the element bars at the start of the stage. BarRoll runs on every fifth
                // call, as the interval counter goes 0 to 4, for fifteen rolls in all, and the
                // fill cue plays once.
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
                        barIntervalCounter++;
                }

                if (IsActive)
                {
                    // Music is queued once, after 0.2 seconds of active screen time.
                    if (!musicQueued)
                    {
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        if (musicTimer > 0.2f)
                        {
                            musicQueued = true;

                            AudioManager.PushMusic("DualWater6");
                            AudioManager.PushMusic("DualWaterFive");
                            AudioManager.PushMusic("DualWaterFour");
                            AudioManager.PushMusic("DualWaterThree");
                            AudioManager.PushMusic("DualWaterTwo");
                            AudioManager.PushMusic("WaterOne");

                            musicTimer = 0;
                        }
                    }

                    // Play logic runs only while no animation holds the screen. In the Piece or
                    // Ice state this block is skipped, and only the ice drop and lightning frames
                    // below advance.
                    if (GamePlayScreen.AnimationState == Animation.None)
                    {
                        float timeStep = (float)gameTime.ElapsedGameTime.TotalSeconds;

                        ConvertFreeze();

                        // Freeze time pauses the enemy timer. While timerFreeze is positive, each
                        // full second decrements timerFreeze and rollingFreeze instead. Example: a
                        // timerFreeze of 3 holds enemyTimer still for about three seconds.
                        // Whatever part of a frame goes past one second is lost when second resets
                        // to 0.
                        if (timerFreeze == 0)
                            enemyTimer += timeStep;
                        else if (timerFreeze > 0)
                        {
                            second += timeStep;

                            if (second >= 1f)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }

                        failSafe.FailsafeTimer += timeStep;

                        // After a trigger, the failsafe cooldown counts up to 15 seconds. Then the
                        // trigger flag and the cooldown clear together.
                        if (failSafe.TriggerCooldown == true && failSafe.FailsafeCooldown < 15f)
                            failSafe.FailsafeCooldown += timeStep;
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0f;
                        }
                        DetectCollision();

                        // Landing grace: a piece resting on the bottom without a hard collision
                        // gets 0.3 seconds of contact before it sticks. Frames with a left or
                        // right press add nothing to that time. Past 0.3 seconds the collision cue
                        // plays and holdCollision is set, so the piece locks on the next call that
                        // still sees it on the bottom.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            if (pieceHold <= 0.3f)
                            {
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) || InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (!piece.BottomCollision)
                                        pieceHold = 0;
                                }
                                else
                                    pieceHold += timeStep;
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
                            piece.positionRow += 0.016666668f;

                        dropTime += timeStep;

                        // The grid tick runs about twelve times a second. Loose pieces drop and
                        // swaps are checked before squares are marked. IceExplode runs once before
                        // and once after the failsafe, freeze, score and bar passes.
                        if (dropTime > 0.083333333333333333333333333333333f)
                        {
                            DropPieces();
                            CheckSwap();

                            // Squares are marked and their timers synced only on the tick after a
                            // piece locks, while setTimer is set.
                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }
                            Linkers();
                            IceExplode();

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
                            IceExplode();

                            PieceAnimator();
                            
                            // While any piece, gem or ice animation runs, the tick stops here.
                            // dropTime is not reset, so the tick repeats at once the next time the
                            // play block runs.
                            if (animatePiece || animateGem || animateIce1 || animateIce2)
                            {
                                GamePlayScreen.AnimationState = Animation.Piece;
                                goto ANIMATE;
                            }
                            else
                            {
                                FindExplosions();

                                // After an explosion, Gem and DropGem let gems fall. The chain
                                // advances only when nothing fell and CheckSwap sets isSwapped.
                                if (explosionFound)
                                {
                                    gemDropped = false;
                                    Gem();
                                    DropGem(FindMaxValue());

                                    if (!gemDropped)
                                    {
                                        CheckSwap();
                                        if (isSwapped)
                                        {
                                            // Each chain link multiplies chainMult by 1.5, so it
                                            // goes 1, 1.5, 2.25 and so on, and MaxChain keeps the
                                            // longest run. timerDefault is 0 while squares are
                                            // rebuilt, so new squares whose cells had no timer
                                            // start at 0 and ResetTimer spreads 0 through their
                                            // groups. Afterwards timerDefault goes back to 5.
                                            explosionFound = false;
                                            timerDefault = 0;
                                            chainMult *= 1.5f;
                                            chain++;

                                            if (chain > MaxChain)
                                                MaxChain = chain;

                                            ResetGems();
                                            WriteGemsToGrid();
                                            ResetAttackTimer();
                                            ResetTimer();
                                            timerDefault = 5;
                                        }
                                    }
                                    // Drop bookkeeping is cleared after every explosion pass,
                                    // whether or not gems fell.
                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }

                                // End of turn: with no explosion pending, isSwapped set and a
                                // locked piece waiting, the next piece comes in only when no
                                // cell's timer is 0. Otherwise the jump to PREVENT just resets
                                // dropTime, and the check repeats next tick.
                                if (!explosionFound && isSwapped && holdPiece == true)
                                {
                                    for (int row = 0; row < GridHeight; row++)
                                    {
                                        for (int column = 0; column < GridWidth; column++)
                                        {
                                            if (timerGrid[row, column] == 0)
                                                goto PREVENT;
                                        }
                                    }

                                    // HoldGemOnSplit is retried here. If it completes the split,
                                    // the zero-timer check is repeated.
                                    if (splitHold == false)
                                    {
                                        HoldGemOnSplit();

                                        if (splitHold == true)
                                        {
                                            for (int row = 0; row < GridHeight; row++)
                                            {
                                                for (int column = 0; column < GridWidth; column++)
                                                {
                                                    if (timerGrid[row, column] == 0)
                                                        goto PREVENT;
                                                }
                                            }
                                        }
                                    }

                                    // Normal path, with no failsafe piece. Broken pieces are
                                    // turned into freeze time once: the first nonzero entry
                                    // triggers a single CalculateFreeze, then every counter is
                                    // cleared.
                                    if (failSafe.FailsafeEnabled == false && splitHold == true)
                                    {
                                        for (int i = 0; i < piecesBroken.Length; i++)
                                        {
                                            if (piecesBroken[i] > 0)
                                            {
                                                freeze = CalculateFreeze();
                                                timerFreeze += freeze;
                                                freeze = 0;

                                                for (int j = 0; j < piecesBroken.Length; j++)
                                                    piecesBroken[j] = 0;

                                                break;
                                            }
                                        }

                                        // Each of the two tiers fires one attack. AttackSequence
                                        // sets firstAttack once: 0 means lightning at tier one and
                                        // ice at tier two, and 1 the reverse, so each attack is
                                        // used once.
                                        if (tierOne && !attackTriggered1)
                                        {
                                            if (!randomized)
                                            {
                                                AttackSequence();
                                                randomized = true;
                                            }

                                            if (firstAttack == 0)
                                            {
                                                // Lightning lands at once. After the bolts are
                                                // written, ResetGems and WriteGemsToGrid rebuild the
                                                // squares, skipping bolt cells, and ResetAttackTimer
                                                // clears the timers of cells left unmarked.
                                                // explosionFound is also set.
                                                FindLightningValues();
                                                attackTriggered1 = true;
                                                lightningOn = true;
                                                explosionFound = true;
                                                ResetGems();
                                                WriteGemsToGrid();
                                                ResetAttackTimer();
                                            }

                                            else if (firstAttack == 1)
                                            {
                                                // Ice is animated first. The jump to ANIMATE skips
                                                // the rest of the turn, including the next piece,
                                                // and leaves dropTime unreset. The block is written
                                                // to the grid when the drop animation ends.
                                                GamePlayScreen.AnimationState = Animation.Ice;
                                                attackTriggered1 = true;
                                                FindIcePosition();
                                                goto ANIMATE;
                                            }
                                        }

                                        if (tierTwo && !attackTriggered2)
                                        {
                                            if (firstAttack == 1)
                                            {
                                                FindLightningValues();
                                                attackTriggered2 = true;
                                                lightningOn = true;
                                                explosionFound = true;
                                                ResetGems();
                                                WriteGemsToGrid();
                                                ResetAttackTimer();
                                            }

                                            else if (firstAttack == 0)
                                            {
                                                GamePlayScreen.AnimationState = Animation.Ice;
                                                attackTriggered2 = true;
                                                FindIcePosition();
                                                goto ANIMATE;
                                            }
                                        }

                                        // Ice moved by a gem drop during this turn counts as one
                                        // crack.
                                        if (checkIceDrop1)
                                        {
                                            breakCounter1++;
                                            AudioManager.PlayCue("IceCrack");
                                            checkIceDrop1 = false;
                                        }

                                        // The win check comes before the loss check, and the next
                                        // piece is moved in only if the game continues.
                                        WinCondition();

                                        if (!winCondition)
                                        {
                                            GameOver();
                                        }

                                        if (!GamePlayScreen.gameOver)
                                        {
                                            ChainAmount();
                                            piece.MoveToCurrent();
                                            holdPiece = false;
                                        }
                                    }
                                    else if (failSafe.FailsafeEnabled == true && splitHold == true)
                                    {
                                        piece.MoveFailsafeToCurrent();
                                        holdPiece = false;
                                        failSafe.FailsafeEnabled = false;
                                    }
                                }

                                // Reached after each completed tick and from the zero-timer waits;
                                // it restarts the tick interval.
                                PREVENT:
                                dropTime = 0;
                            }
                        }

                        // A strike lasts 20 seconds of unpaused play, and its cue plays once per
                        // strike. At the end, InitializeLightningGrid clears the bolts so squares
                        // can form under them again.
                        if (lightningOn)
                        {
                            lightningDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            if (!lightningPlayed)
                            {
                                AudioManager.PlayCue("Lightning");
                                lightningPlayed = true;
                            }

                            if (lightningDurationTimer >= 20f)
                            {
                                lightningOn = false;
                                lightningDurationTimer = 0;
                                lightningPlayed = false;

                                InitializeLightningGrid();
                            }
                        }
                    }
                  
                    // This section runs even when the play block was skipped. The ice block falls
                    // 5 pixels per call until iceCounter reaches endLocation.Y; for example, an
                    // endLocation.Y of 200 takes 40 calls.
                    ANIMATE:
                    if (GamePlayScreen.AnimationState == Animation.Ice)
                    {
                        if (iceCounter < endLocation.Y)
                        {
                            iceCounter += 5;
                        }
                        else
                        {
                            // On landing, the ice is written, squares are rebuilt around it, stale
                            // timers are cleared, and DropIce settles the block onto whatever lies
                            // beneath. Setting the state back to None lets the play block resume
                            // on the next call.
                            AudioManager.PlayCue("IceCrack");
                            GamePlayScreen.AnimationState = Animation.None;
                            ResetGems();
                            WriteIceToGrid();
                            WriteGemsToGrid();
                            ResetAttackTimer();
                            iceCounter = 0;
                            DropIce();
                        }
                    }

                    // Lightning frames advance every lightningInterval milliseconds and wrap at
                    // lightningFrameCount. sourceRect picks the frame from a horizontal strip,
                    // with frame n starting at n × spriteWidth.
                    if (lightningOn)
                    {
                        lightningTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (lightningTimer > lightningInterval)
                        {
                            currentFrame += 1;
                            if (currentFrame > lightningFrameCount - 1)
                            {
                                currentFrame = 0;
                            }
                            lightningTimer = 0;
                        }

                        sourceRect = new Rectangle(currentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }
                }
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws the game screen on screen. Call order is important because this is drawn in layers.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Deferred sorting draws in call order, so each later call paints over the earlier
            // ones.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            spriteBatch.Draw(gridTexture, gridPosition, Color.White);

            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            piece.Draw(this, gameTime);

            // Repaints the band at x 500 to 780, y 0 to 40 from the background and grid images on
            // top of the piece, hiding any part of it there. The same band is repainted again
            // after the attacks.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            // Loose gems: cells with a value under 9, a timer other than 0 and state 0. Marked
            // cells and cells at timer 0 are left out of this loop.
            for (int row = 0; row < GridHeight; row++)
            {
                for (int column = 0; column < GridWidth; column++)
                {
                    if ((gridSize[row, column] != -1) && (gridSize[row, column] < 9)
                        && timerGrid[row, column] != 0 && gemState[row, column] == 0)
                    {
                        Vector2 finalPiecePosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                        spriteBatch.Draw(pieceTextures[gridSize[row,column]], finalPiecePosition, Color.White);
                    }
                }
            }

            // Ice is drawn as one image at the first ice cell met, which in row-major order is the
            // block's top-left cell; the goto stops after one draw. The image shows crack stage 0,
            // 1 or 2 from breakCounter1. At 3 or more, none of these branches draws.
            for (int row = 0; row < GridHeight; row++)
            {
                for (int column = 0; column < GridWidth; column++)
                {
                    if (gridSize[row, column] == 10 && breakCounter1 == 0)
                    {
                        Vector2 finalAttackPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                        spriteBatch.Draw(iceAttack2a, finalAttackPosition, Color.White);
                        goto ICE_DRAWN;
                    }
                    if (gridSize[row, column] == 10 && breakCounter1 == 1)
                    {
                        Vector2 finalAttackPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                        spriteBatch.Draw(iceAttack2b, finalAttackPosition, Color.White);
                        goto ICE_DRAWN;
                    }
                    if (gridSize[row, column] == 10 && breakCounter1 == 2)
                    {
                        Vector2 finalAttackPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                        spriteBatch.Draw(iceAttack2c, finalAttackPosition, Color.White);
                        goto ICE_DRAWN;
                    }
                }
            }

            // Gem animation is drawn after the settled gems and the ice, so it appears over them.
            ICE_DRAWN:
            GemAnimation(gameTime, spriteBatch);

            for (int row = 0; row < GridHeight; row++)
            {
                for (int column = 0; column < GridWidth; column++)
                {
                    // Bolt frames are drawn on every lightning cell except those covered by ice.
                    if(lightningGrid[row, column] == 1 && gridSize[row,column] != 10)
                    {
                        Vector2 finalAttackPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, column);
                        destRect = new Rectangle((int)finalAttackPosition.X, (int)finalAttackPosition.Y, spriteWidth, spriteHeight);

                        // Bolts draw at full opacity until 16 seconds, then fade over the last
                        // four seconds with alpha = 255 - (t - 16) × 51. That gives 153 at 18
                        // seconds and 51 at 20, when Update ends the strike.
                        if (lightningDurationTimer > 0 && lightningDurationTimer < 16f)
                            spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, Color.White);
                        else
                            spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, new Color((byte)255, (byte)255, (byte)255, (byte)(255f - (lightningDurationTimer - 16f) * 51f)));
                    }
                }
            }

            // The falling ice is drawn at its column offset endLocation.X and current drop offset
            // iceCounter, using the uncracked image.
            if (GamePlayScreen.AnimationState == Animation.Ice)
            {
                Vector2 finalAttackPosition = (startingAttackPosition + new Vector2(endLocation.X, iceCounter));
                spriteBatch.Draw(iceAttack2a, finalAttackPosition, Color.White);
            }

            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            // Chain text is scaled by 0.5833333 and centred on a width of 1280. Two black copies
            // offset one pixel up-left and down-right form a shadow, then a white copy and a
            // WinScreenFont copy at alpha 128 are laid on top.
            Vector2 chainSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * 0.5833333f;
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280f - chainSize.X) / 2f - 1f, 599f), Color.Black, 0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280f - chainSize.X) / 2f + 1f, 601f), Color.Black, 0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280f - chainSize.X) / 2f, 600f), Color.White, 0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280f - chainSize.X) / 2f, 600f), new Color((byte)255, (byte)255, (byte)255, (byte)128), 0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0f);

            spriteBatch.End();

            // base.Draw runs after this batch has ended, so its output is not part of the layered
            // batch above.
            base.Draw(gameTime);
        }

        #endregion
    }
}
