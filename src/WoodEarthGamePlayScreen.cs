/*
 * Runs one stage of a falling-block puzzle in which enemy attacks push sand rows up from the
 * bottom of the board and grow wood cells that block movement and matching. The constructor scales
 * the stage tables and LoadContent fetches the stage art. The overridden board routines
 * (collision, gem forming, timer spreading, falling and group dropping) all treat a cell marked 1
 * in woodGrid as solid, alongside the shared gridSize, timerGrid, gemState and gemDropGrid arrays.
 * Update steps through AnimationState: Sand raises the floor, Tree grows the wood, None is normal
 * play, Piece hands off to piece animation, and Done shrinks the wood back. Draw renders the board
 * for that state, then lays the wood sprite and chain text over it after base.Draw.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Every board array here is indexed [row, col], with row 0 at the top and row GridHeight - 1
    /// at the bottom. In gridSize, -1 marks an empty cell and 7 a sand cell. In woodGrid, 1 marks a
    /// wood cell.
    /// </summary>
    class WoodEarthGamePlayScreen : GamePlayScreen
    {
        public WoodEarthGamePlayScreen() : base()
        {
            // Five goals per stage, scaled first by the difficulty modifier and then by the stage
            // modifier. With modifiers 1.2 and 1.5, the first goal becomes 90 × 1.2 × 1.5 = 162.
            bars.stageRequirements = new float[] {90, 110, 30, 30, 50};
            // Together the two passes multiply each goal by the product of both modifiers, so
            // their order changes nothing beyond float rounding.
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.difficultyModifier;
            }
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.stageModifier;
            }

            // Five freeze-timer factors, each scaled by freezeTimerModifier. A modifier of 2 turns
            // 1.5 into 3 and 0.5 into 1.
            bars.timerModifer = new float[] { 1.5f, 1.75f, 0.5f, 0.5f, 1f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] = bars.timerModifer[i] * StageData.freezeTimerModifier;
            }

            // Each of the two attack tiers fires at most once per screen. Update sets these flags
            // only after that attack's sand and tree animations have run.
            attackTriggered1 = false;
            attackTriggered2 = false;
            attackTriggered3 = false;
            // woodGrid must be built before DetectCollision or any board routine reads it. Update
            // calls the same initializer again when a wood attack runs out.
            InitializeWoodGrid();
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WoodEarthBackGround");
            // Anchors the background's bottom-right corner to the viewport's bottom-right corner.
            // A background larger than the viewport gets a negative offset.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width,
                viewport.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WoodEarthGrid");
            // Centres the grid. The sums are int before the Vector2 is built, so an odd difference
            // loses its half pixel: (1280 - 297) / 2 gives 491.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);

            // One sprite sheet per attack tier. Draw uses sheet 1 while only tier one is reached
            // and sheet 2 once tier two is.
            woodSpriteSheet1 = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/WoodAttack1");
            woodSpriteSheet2 = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/WoodAttack2");

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextStone");

            // The stage textures are already in place when the base class loads its own content.
            base.LoadContent();
        }

        // Writes the sand into the bottom of the grid and pushes the other pieces up
        // Will need to be executed during the animation state
        private void WriteSand()
        {
            // Each pass swaps row r with row r - 1, so the old top row bubbles down to the bottom
            // and every other row shifts up by one: rows A, B, C become B, C, A. All four arrays
            // swap together, so each cell keeps its size, timer, drop group and gem state.
            for (int row = 1; row < GamePlayScreen.GridHeight; row++)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                {
                    int tempGridSize = gridSize[row, col];
                    gridSize[row, col] = gridSize[row - 1, col];
                    gridSize[row - 1, col] = tempGridSize;

                    int tempTimerGrid = timerGrid[row, col];
                    timerGrid[row, col] = timerGrid[row - 1, col];
                    timerGrid[row - 1, col] = tempTimerGrid;

                    int tempGemDrop = gemDropGrid[row, col];
                    gemDropGrid[row, col] = gemDropGrid[row - 1, col];
                    gemDropGrid[row - 1, col] = tempGemDrop;

                    int tempGem = gemState[row, col];
                    gemState[row, col] = gemState[row - 1, col];
                    gemState[row - 1, col] = tempGem;
                }
            }
            // Row 16 then gets value 7 in every column. Only gridSize is written here, so the
            // timer, drop-group and gem-state values carried down with the old top row stay in
            // that row.
            for (int col = 0; col < GamePlayScreen.GridWidth; col++)
            {
                gridSize[16, col] = 7;
            }
        }

        private void SandOff()
        {
            // Gives every sand cell (value 7) timer 0. Sand is not erased here. While any cell
            // holds timer 0, Update keeps back the next piece.
            for (int row = 0; row < GamePlayScreen.GridHeight; row++)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                {
                    if (gridSize[row, col] == 7)
                    {
                        timerGrid[row, col] = 0;
                    }
                }
            }
        }


        /// <summary>
        /// Recomputes five flags from the piece's 3×3 shape at positionRow/positionCol. A rotation
        /// flag means the rotated shape would be blocked, not that the turn is allowed. Each test
        /// counts a cell as occupied when gridSize is not -1 or woodGrid is 1.
        /// </summary>
        protected override void DetectCollision()
        {
            // Initialize the collision values to false, then check for each if true
            piece.RightCollision = false;
            piece.LeftCollision = false;
            piece.BottomCollision = false;
            piece.CcwRotation = false;
            piece.CwRotation = false;

            /* Runs 3 times per index for each Col and Row to detect three things:
             * - Collision on the rotation of the current piece
             * - Left, right and bottom collisions
             */
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    // State is set to +1 to represent the cw rotation
                    int cwState = (piece.State + 1) % 4;

                    // If the clockwise rotation is a 1 indicating an empty space...
                    if (Piece.PieceData[cwState, row, col] == (int)Piece.PieceValues.Center)
                    {
                        // positionRow is a float that grows by 1/60 on each falling frame. The int
                        // cast gives the row holding the cell's top edge, and floatRow keeps the
                        // fraction for the straddle test. For example, positionRow 4.25 with row 1
                        // gives gridRow 5 and floatRow 5.25.
                        int gridRow = (int)piece.positionRow + row;
                        int gridCol = (int)piece.positionCol + col;
                        float floatRow = piece.positionRow + row;

                        // Check to see if the next space has an object; if so, set CWRotation to true
                        if (gridRow < 0 || gridRow >= GamePlayScreen.GridHeight ||
                            gridCol < 0 || gridCol >= GamePlayScreen.GridWidth)
                        {
                            // A rotated cell outside the grid blocks the clockwise turn. Testing
                            // this first also keeps every index below in range.
                            piece.CwRotation = true;
                        }
                        else
                        {
                            // A cell caught between rows (floatRow 5.25 against gridRow 5) also
                            // covers the row beneath, so that row must be free too. The GridHeight
                            // - 1 bound keeps gridRow + 1 inside the array.
                            if (gridRow < GamePlayScreen.GridHeight - 1  && floatRow > gridRow)
                            {
                                if (gridSize[gridRow + 1, gridCol] != -1 || woodGrid[gridRow + 1, gridCol] == 1)
                                {
                                    piece.CwRotation = true;
                                }
                            }
                            // Collision detection for the bottom
                            if (floatRow > GamePlayScreen.GridHeight - 1)
                            {
                                // A cell in the last row that has moved part-way down would hang
                                // below the board, so the turn is refused.
                                piece.CwRotation = true;
                            }
                            // The cell the rotated shape would occupy must itself be empty and not
                            // wood.
                            if (gridSize[gridRow, gridCol] != -1 || woodGrid[gridRow, gridCol] == 1)
                            {
                                piece.CwRotation = true;
                            }
                        }
                    }

                    // State is set to +3 to represent the ccw rotation
                    int ccwState = (piece.State + 3) % 4;

                    // If the counter-clockwise rotation is a 1 indicating an empty space...
                    if (Piece.PieceData[ccwState, row, col] == (int)Piece.PieceValues.Center)
                    {
                        // State + 3 modulo 4 is one step back: state 0 tests shape 3 and state 2
                        // tests shape 1. The checks below mirror the clockwise ones exactly.
                        int gridRow = (int)piece.positionRow + row;
                        int gridCol = (int)piece.positionCol + col;
                        float floatRow = piece.positionRow + row;

                        // Check to see if the next space has an object; if so, set CcwRotation to true
                        if (gridRow < 0 || gridRow >= GamePlayScreen.GridHeight ||
                            gridCol < 0 || gridCol >= GamePlayScreen.GridWidth)
                        {
                            piece.CcwRotation = true;
                        }
                        else
                        {
                            if (gridRow < GamePlayScreen.GridHeight - 1 && floatRow > gridRow)
                            {
                                if (gridSize[gridRow + 1, gridCol] != -1 || woodGrid[gridRow + 1, gridCol] == 1)
                                {
                                    piece.CcwRotation = true;
                                }
                            }
                            // Collision detection for the bottom
                            if (floatRow > GamePlayScreen.GridHeight - 1)
                            {
                                piece.CcwRotation = true;
                            }
                            if (gridSize[gridRow, gridCol] != -1 || woodGrid[gridRow, gridCol] == 1)
                            {
                                piece.CcwRotation = true;
                            }
                        }
                    }

                    // If the object is not sitting on an empty space; perform bottom, left and right collision
                    if (Piece.PieceData[piece.State, row, col] == (int)Piece.PieceValues.Center || Piece.PieceData[piece.State, row, col] == (int)Piece.PieceValues.Attached)
                    {
                        // Only filled cells of the current shape (Center or Attached) take part in
                        // the bottom, left and right tests. Empty cells of the 3×3 frame may lie
                        // off the board without effect.
                        int gridRow = (int)piece.positionRow + row;
                        int gridCol = (int)piece.positionCol + col;

                        // Floating point value of the piece's position
                        float piecePositionRow = piece.positionRow + row;

                        // Elevation from the floor to compare
                        float elevation = 0.100f;

                        // Bottom Collision
                        if (gridRow == GamePlayScreen.GridHeight - 1)
                        {
                            // A filled cell in the last row is resting on the floor.
                            piece.BottomCollision = true;
                        }

                        if (gridRow < GamePlayScreen.GridHeight - 1)
                        {
                            // Any block or wood cell in the row below stops the fall. Only the
                            // whole-row index is used, so a cell part-way into row 5 is stopped by
                            // anything in row 6.
                            if (gridSize[gridRow + 1, gridCol] != -1 || woodGrid[gridRow + 1, gridCol] == 1)
                            {
                                piece.BottomCollision = true;
                            }
                        }

                        // Left Collision
                        // When the grid is on the left edge of the grid
                        if (gridCol == 0)
                        {
                            // A filled cell in column 0 blocks any move to the left.
                            piece.LeftCollision = true;
                        }

                        // When the grid has a block under it
                        if (gridRow < GamePlayScreen.GridHeight - 1 && 
                            piecePositionRow - gridRow > elevation &&
                            gridCol > 0)
                        {
                            // Once a cell has sunk more than elevation (0.1) into its row, it also
                            // overlaps the row below, so the lower-left neighbour counts. At
                            // piecePositionRow 5.3 the cell (6, col - 1) is tested; at 5.05 it is
                            // not.
                            if (gridSize[gridRow + 1, gridCol - 1] != -1 || woodGrid[gridRow + 1, gridCol - 1] == 1)
                            {
                                piece.LeftCollision = true;
                            }
                        }

                        // When the row does not totally occupy the indexed area
                        if (1 - (piecePositionRow - gridRow) > elevation && gridCol > 0)
                        {
                            // While less than 0.9 of the way down, the cell still overlaps its own
                            // row, so the left neighbour in that row counts. At 5.0 only this
                            // neighbour is tested, at 5.95 only the lower-left one, and in between
                            // both.
                            if (gridSize[gridRow, gridCol - 1] != -1 || woodGrid[gridRow, gridCol - 1] == 1)
                            {
                                piece.LeftCollision = true;
                            }
                        }

                        // Right Collision
                        // When the grid is on the right edge of the grid
                        if (gridCol == GamePlayScreen.GridWidth - 1)
                        {
                            // A filled cell in the last column blocks any move to the right.
                            piece.RightCollision = true;
                        }

                        // When the grid has an object under it
                        if (gridRow < GamePlayScreen.GridHeight -1 && 
                            (piecePositionRow - gridRow) > elevation &&
                            gridCol < GamePlayScreen.GridWidth - 1)
                        {
                            // Same 0.1 threshold as the left side, tested against the lower-right
                            // neighbour.
                            if (gridSize[gridRow + 1, gridCol + 1] != -1 || woodGrid[gridRow + 1, gridCol + 1] == 1)
                            {
                                piece.RightCollision = true;
                            }
                        }

                        // When the row does not totally occupy the indexed area
                        if (1 - (piecePositionRow - gridRow) > elevation && gridCol < GamePlayScreen.GridWidth - 1)
                        {
                            // Same 0.9 threshold as the left side, tested against the right
                            // neighbour in the cell's own row.
                            if (gridSize[gridRow, gridCol + 1] != -1 || woodGrid[gridRow, gridCol + 1] == 1)
                            {
                                piece.RightCollision = true;
                            }
                        }
                    }
                }
            }
        }

        // Overload needs for woodGrid
        protected override void WriteGemsToGrid()
        {

            // Turns each 2×2 block of equal, non-wood cells into gems. A block qualifies when all
            // four gridSize values match, are not -1 and are below 6, so sand (7) never forms
            // gems, and none of its cells is wood. Each of the four passes visits every 2×2 block
            // once, anchored at a different corner and scanned in a different order.
            for (int row = 0; row < GamePlayScreen.GridHeight - 1; row++)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth - 1; col++)
                {
                    // Only the anchor is compared with -1 and 6. The other three cells equal the
                    // anchor, so they pass as well.
                    if (gridSize[row, col] != -1 &&
                        gridSize[row, col] < 6 &&
                        gridSize[row, col] == gridSize[row, col + 1] &&
                        gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row + 1, col + 1] &&
                        woodGrid[row, col] != 1 &&
                        woodGrid[row, col + 1] != 1 &&
                        woodGrid[row + 1, col] != 1 &&
                        woodGrid[row + 1, col + 1] != 1)
                    {
                        // A cell that is already a gem is left untouched. A new gem keeps any
                        // running timer, and only a cell at -1 gets timerDefault. For example, in
                        // a 2×3 area of one value, the middle column is set by the first block and
                        // skipped by the second.
                        if (gemState[row, col] == 0)
                        {
                            gemState[row, col] = 1;

                            if (timerGrid[row, col] == -1)
                            {
                                timerGrid[row, col] = timerDefault;
                            }
                        }
                        if (gemState[row, col + 1] == 0)
                        {
                            gemState[row, col + 1] = 1;

                            if (timerGrid[row, col + 1] == -1)
                            {
                                timerGrid[row, col + 1] = timerDefault;
                            }
                        }
                        if (gemState[row + 1, col] == 0)
                        {
                            gemState[row + 1, col] = 1;

                            if (timerGrid[row + 1, col] == -1)
                            {
                                timerGrid[row + 1, col] = timerDefault;
                            }
                        }
                        if (gemState[row + 1, col + 1] == 0)
                        {
                            gemState[row + 1, col + 1] = 1;

                            if (timerGrid[row + 1, col + 1] == -1)
                            {
                                timerGrid[row + 1, col + 1] = timerDefault;
                            }
                        }
                    }
                }
            }

            // Same test with the block's top-right cell as the anchor, scanning columns right to
            // left.
            for (int row = 0; row < GamePlayScreen.GridHeight - 1; row++)
            {
                for (int col = GamePlayScreen.GridWidth - 1; col > 0; col--)
                {
                    if (gridSize[row, col] != -1 &&
                        gridSize[row, col] < 6 &&
                        gridSize[row, col] == gridSize[row, col - 1] &&
                        gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row + 1, col - 1] &&
                        woodGrid[row, col] != 1 &&
                        woodGrid[row, col - 1] != 1 &&
                        woodGrid[row + 1, col] != 1 &&
                        woodGrid[row + 1, col - 1] != 1)
                    {
                        if (gemState[row, col] == 0)
                        {
                            gemState[row, col] = 1;

                            if (timerGrid[row, col] == -1)
                            {
                                timerGrid[row, col] = timerDefault;
                            }
                        }
                        if (gemState[row, col - 1] == 0)
                        {
                            gemState[row, col - 1] = 1;

                            if (timerGrid[row, col - 1] == -1)
                            {
                                timerGrid[row, col - 1] = timerDefault;
                            }
                        }
                        if (gemState[row + 1, col] == 0)
                        {
                            gemState[row + 1, col] = 1;

                            if (timerGrid[row + 1, col] == -1)
                            {
                                timerGrid[row + 1, col] = timerDefault;
                            }
                        }
                        if (gemState[row + 1, col - 1] == 0)
                        {
                            gemState[row + 1, col - 1] = 1;

                            if (timerGrid[row + 1, col - 1] == -1)
                            {
                                timerGrid[row + 1, col - 1] = timerDefault;
                            }
                        }
                    }
                }
            }

            // Same test with the bottom-left cell as the anchor, scanning rows bottom-up.
            for (int row = GamePlayScreen.GridHeight - 1; row > 0; row--)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth - 1; col++)
                {
                    if (gridSize[row, col] != -1 &&
                        gridSize[row, col] < 6 &&
                        gridSize[row, col] == gridSize[row, col + 1] &&
                        gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row - 1, col + 1] &&
                        woodGrid[row, col] != 1 &&
                        woodGrid[row, col + 1] != 1 &&
                        woodGrid[row - 1, col] != 1 &&
                        woodGrid[row - 1, col + 1] != 1)
                    {
                        if (gemState[row, col] == 0)
                        {
                            gemState[row, col] = 1;

                            if (timerGrid[row, col] == -1)
                            {
                                timerGrid[row, col] = timerDefault;
                            }
                        }
                        if (gemState[row, col + 1] == 0)
                        {
                            gemState[row, col + 1] = 1;

                            if (timerGrid[row, col + 1] == -1)
                            {
                                timerGrid[row, col + 1] = timerDefault;
                            }
                        }
                        if (gemState[row - 1, col] == 0)
                        {
                            gemState[row - 1, col] = 1;

                            if (timerGrid[row - 1, col] == -1)
                            {
                                timerGrid[row - 1, col] = timerDefault;
                            }
                        }
                        if (gemState[row - 1, col + 1] == 0)
                        {
                            gemState[row - 1, col + 1] = 1;

                            if (timerGrid[row - 1, col + 1] == -1)
                            {
                                timerGrid[row - 1, col + 1] = timerDefault;
                            }
                        }
                    }
                }
            }

            // Same test with the bottom-right cell as the anchor, scanning both rows and columns
            // in reverse.
            for (int row = GamePlayScreen.GridHeight - 1; row > 0; row--)
            {
                for (int col = GamePlayScreen.GridWidth - 1; col > 0; col--)
                {
                    if (gridSize[row, col] != -1 &&
                        gridSize[row, col] < 6 &&
                        gridSize[row, col] == gridSize[row, col - 1] &&
                        gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row - 1, col - 1] &&
                        woodGrid[row, col] != 1 &&
                        woodGrid[row, col - 1] != 1 &&
                        woodGrid[row - 1, col] != 1 &&
                        woodGrid[row - 1, col - 1] != 1)
                    {
                        if (gemState[row, col] == 0)
                        {
                            gemState[row, col] = 1;

                            if (timerGrid[row, col] == -1)
                            {
                                timerGrid[row, col] = timerDefault;
                            }
                        }
                        if (gemState[row, col - 1] == 0)
                        {
                            gemState[row, col - 1] = 1;

                            if (timerGrid[row, col - 1] == -1)
                            {
                                timerGrid[row, col - 1] = timerDefault;
                            }
                        }
                        if (gemState[row - 1, col] == 0)
                        {
                            gemState[row - 1, col] = 1;

                            if (timerGrid[row - 1, col] == -1)
                            {
                                timerGrid[row - 1, col] = timerDefault;
                            }
                        }
                        if (gemState[row - 1, col - 1] == 0)
                        {
                            gemState[row - 1, col - 1] = 1;

                            if (timerGrid[row - 1, col - 1] == -1)
                            {
                                timerGrid[row - 1, col - 1] = timerDefault;
                            }
                        }
                    }
                }
            }
        }

        //Cycles through the entire grid and resets certain gem timers;
        //made for when a split most likely welds another gem to the end of another;
        //looked to add this functionality to the timer.
        //Needed override for wood grid
        protected override void ResetTimer()
        {
            // Spreads a fresh timer through joined gem blocks. When a gem cell holds exactly
            // timerDefault and its 2×2 block is one non-wood value, the other three cells get
            // timerDefault, even over a running countdown. The write lands on cells the scan has
            // not reached, so within one pass the value chains along overlapping blocks. Example:
            // a 2×4 gem strip with timerDefault only in its left column holds timerDefault in all
            // eight cells after this pass.
            for (int row = 0; row < GamePlayScreen.GridHeight - 1; row++)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth - 1; col++)
                {
                    if (timerGrid[row, col] == timerDefault &&
                        gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row, col + 1] &&
                        gridSize[row, col] == gridSize[row + 1, col + 1] &&
                        woodGrid[row, col] != 1 &&
                        woodGrid[row + 1, col] != 1 &&
                        woodGrid[row, col + 1] != 1 &&
                        woodGrid[row + 1, col + 1] != 1 && 
                        gemState[row, col] == 1)
                    {
                        timerGrid[row + 1, col] = timerDefault;
                        timerGrid[row, col + 1] = timerDefault;
                        timerGrid[row + 1, col + 1] = timerDefault;
                    }
                }
            }

            // Mirrored anchor, scanned right to left, so the fresh timer chains leftward.
            for (int row = 0; row < GamePlayScreen.GridHeight - 1; row++)
            {
                for (int col = GamePlayScreen.GridWidth - 1; col > 0; col--)
                {
                    if (timerGrid[row, col] == timerDefault &&
                        gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row, col - 1] &&
                        gridSize[row, col] == gridSize[row + 1, col - 1] &&
                        woodGrid[row, col] != 1 &&
                        woodGrid[row + 1, col] != 1 &&
                        woodGrid[row, col - 1] != 1 &&
                        woodGrid[row + 1, col - 1] != 1 &&
                        gemState[row, col] == 1)
                    {
                        timerGrid[row + 1, col] = timerDefault;
                        timerGrid[row, col - 1] = timerDefault;
                        timerGrid[row + 1, col - 1] = timerDefault;
                    }
                }
            }

            // Anchor in the lower row, rows scanned bottom-up, so the fresh timer chains upward
            // and to the right.
            for (int row = GamePlayScreen.GridHeight - 1; row > 0; row--)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth - 1; col++)
                {
                    if (timerGrid[row, col] == timerDefault &&
                        gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row, col + 1] &&
                        gridSize[row, col] == gridSize[row - 1, col + 1] &&
                        woodGrid[row, col] != 1 &&
                        woodGrid[row - 1, col] != 1 &&
                        woodGrid[row, col + 1] != 1 &&
                        woodGrid[row - 1, col + 1] != 1 &&
                        gemState[row, col] == 1)
                    {
                        timerGrid[row - 1, col] = timerDefault;
                        timerGrid[row, col + 1] = timerDefault;
                        timerGrid[row - 1, col + 1] = timerDefault;
                    }
                }
            }

            // Both directions reversed, so the fresh timer chains upward and to the left.
            for (int row = GamePlayScreen.GridHeight - 1; row > 0; row--)
            {
                for (int col = GamePlayScreen.GridWidth - 1; col > 0; col--)
                {
                    if (timerGrid[row, col] == timerDefault &&
                        gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row, col - 1] &&
                        gridSize[row, col] == gridSize[row - 1, col - 1] &&
                        woodGrid[row, col] != 1 &&
                        woodGrid[row - 1, col] != 1 &&
                        woodGrid[row, col - 1] != 1 &&
                        woodGrid[row - 1, col - 1] != 1 &&
                        gemState[row, col] == 1)
                    {
                        timerGrid[row - 1, col] = timerDefault;
                        timerGrid[row, col - 1] = timerDefault;
                        timerGrid[row - 1, col - 1] = timerDefault;
                    }
                }
            }
        }

        // Once a break occurs, the pieces that are on top of those pieces need to fall
        // Added a state check condition for unprocessed explosions and decreased timer value consideration
        //Needed override for wood grid
        protected override void DropPieces()
        {
            // Lets loose blocks fall: a non-gem block over an empty, non-wood cell swaps into it.
            // Rows run bottom-up, so a stack of loose blocks moves together. A moved block is not
            // seen again, so it falls at most one row per call. Update calls this once per board
            // tick, so a block over five empty rows needs five ticks to land. Only gridSize moves,
            // and wood acts as a floor.
            for (int row = GamePlayScreen.GridHeight - 2; row >= 0; row--)
            {
                for (int col = GamePlayScreen.GridWidth - 1; col >= 0; col--)
                {
                    if (gridSize[row, col] != -1 &&
                        gemState[row, col] == 0 &&
                        gridSize[row + 1, col] == -1 && woodGrid[row + 1, col] != 1)
                    {
                        int temp = gridSize[row, col];
                        gridSize[row, col] = gridSize[row + 1, col];
                        gridSize[row + 1, col] = temp;
                    }
                }
            }
        }

        //Needed override for wood grid
        protected override void CheckSwap()
        {
            // Uses DropPieces' test to ask whether anything could still fall. isSwapped ends false
            // at the first such block and true when none is found. The inner break leaves only the
            // column loop, so the outer check is needed to stop the row loop.
            for (int row = GamePlayScreen.GridHeight - 2; row >= 0; row--)
            {
                for (int col = GamePlayScreen.GridWidth - 1; col >= 0; col--)
                {
                    if (gridSize[row, col] != -1 &&
                        gemState[row, col] == 0 &&
                        gridSize[row + 1, col] == -1 && woodGrid[row + 1, col] != 1)
                    {
                        isSwapped = false;
                        break;
                    }
                    isSwapped = true;
                }
                if (!isSwapped) break;
            }
            // Once the board has settled and no explosion is pending, gems and timers are rebuilt
            // for the new layout.
            if (isSwapped && !explosionFound)
            {
                WriteGemsToGrid();
                ResetTimer();
            }
        }

        //Needed override for wood tiles
        protected override void HoldGemOnSplit()
        {
            // Runs once per lock. While any loose block still has an empty cell under it,
            // timerDefault becomes 6 and splitHold stays false, so a later call from Update checks
            // again. When nothing can fall, timerDefault returns to 5, splitHold is set and
            // IncrementTimer runs, once until the next lock clears splitHold.
            if (!splitHold)
            {
                for (int row = GamePlayScreen.GridHeight - 2; row >= 0; row--)
                {
                    for (int col = GamePlayScreen.GridWidth - 1; col >= 0; col--)
                    {
                        if (gridSize[row, col] != -1 &&
                            gemState[row, col] == 0 &&
                            gridSize[row + 1, col] == -1 && woodGrid[row + 1, col] == 0)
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

        //Needed override for wood grid
        protected override void DropGem(int numberOfGems)
        {
            // Drops whole gem groups, numbered 1 to numberOfGems in gemDropGrid. A group moves
            // down one row only if all of its cells can. The first scan counts the group's cells
            // (actualCount) and those with a free cell below (matching). A cell below that belongs
            // to the same group counts as free, because it moves too.
            for (int num = 1; num <= numberOfGems; num++)
            {
                int matching = 0;
                int actualCount = 0;
                for (int row = 0; row < GamePlayScreen.GridHeight - 1; row++)
                {
                    for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                    {
                        if (gemDropGrid[row, col] == num)
                        {
                            actualCount++;
                            // In the second-to-last row, a same-group cell below does not count as
                            // free: the last row never moves, so a group resting on it stays.
                            // Cells already in the last row are not counted at all.
                            if ((gemDropGrid[row + 1, col] == gemDropGrid[row, col] || 
                                gridSize[row + 1, col] == -1) && 
                                woodGrid[row + 1, col] != 1 && 
                                row != GamePlayScreen.GridHeight - 2)
                            {
                                matching++;
                            }
                            else if (row == GamePlayScreen.GridHeight - 2 && gridSize[row + 1, col] == -1 &&
                                woodGrid[row + 1, col] != 1)
                            {
                                matching++;
                            }
                        }
                    }
                }

                for (int row = GamePlayScreen.GridHeight - 2; row >= 0; row--)
                {
                    for (int col = GamePlayScreen.GridWidth - 1; col >= 0; col--)
                    {
                        // Example: a 2×2 group 1 in rows 4–5 over two empty cells in row 6 gives
                        // actualCount 4 and matching 4, so it falls. One wood cell under it gives
                        // 3 against 4, and it stays. Moving bottom-up empties row 5 before row 4
                        // drops into it.
                        if (gemDropGrid[row, col] == num && matching > 0 && actualCount > 0 && matching == actualCount)
                        {
                            int tempGridSize = gridSize[row, col];
                            gridSize[row, col] = gridSize[row + 1, col];
                            gridSize[row + 1, col] = tempGridSize;

                            int tempTimerGrid = timerGrid[row, col];
                            timerGrid[row, col] = timerGrid[row + 1, col];
                            timerGrid[row + 1, col] = tempTimerGrid;

                            int tempGemDrop = gemDropGrid[row, col];
                            gemDropGrid[row, col] = gemDropGrid[row + 1, col];
                            gemDropGrid[row + 1, col] = tempGemDrop;

                            int tempGem = gemState[row, col];
                            gemState[row, col] = gemState[row + 1, col];
                            gemState[row + 1, col] = tempGem;

                            // Update reads gemDropped as "the board is still moving" and skips the
                            // chain check for this tick.
                            gemDropped = true;
                        }
                    }
                }
            }
        }

        private void ResetAttackTimer()
        {
            // Clears the timer (-1) on every non-gem cell, so plain blocks moved by sand or by a
            // fall keep no countdown. Gems keep theirs.
            for (int row = 0; row < GamePlayScreen.GridHeight; row++)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                {
                    if (gemState[row, col] == 0) timerGrid[row, col] = -1;
                }
            }
        }

        /// <summary>
        /// Marks six wood cells in rows 12 to 15 and columns 2 to 4. Draw places the tier-one wood
        /// sprite at grid cell (12, 2), the top-left of this set. The cells stay wood until Update
        /// rebuilds woodGrid when the wood timer runs out.
        /// </summary>
        private void SetWood1()
        {
            woodGrid[12, 3] = 1;
            woodGrid[13, 3] = 1;
            woodGrid[14, 3] = 1;
            woodGrid[15, 3] = 1;
            woodGrid[13, 2] = 1;
            woodGrid[12, 4] = 1;
        }

        /// <summary>
        /// Marks eleven wood cells spanning rows 9 to 14 and columns 0 to 5. It only writes 1s and
        /// clears nothing. The tier-two sprite is drawn from grid cell (9, 0).
        /// </summary>
        private void SetWood2()
        {
            woodGrid[9, 3] = 1;
            woodGrid[10, 3] = 1;
            woodGrid[11, 3] = 1;
            woodGrid[12, 3] = 1;
            woodGrid[13, 3] = 1;
            woodGrid[14, 3] = 1;
            woodGrid[10, 0] = 1;
            woodGrid[10, 1] = 1;
            woodGrid[10, 2] = 1;
            woodGrid[12, 4] = 1;
            woodGrid[12, 5] = 1;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Once gameOver is set, nothing below runs, base.Update included.
            if (!gameOver)
            {
                // Opening bar fill: barIntervalCounter counts 0 to 4, so BarRoll runs on every
                // fifth call, and 15 rolls take 75 calls. The ElementFill cue plays on the first
                // of them.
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

                    else barIntervalCounter++;
                }

                if (IsActive)
                {
                    // Music is queued once, after more than 0.2 s of active game time. The four
                    // tracks are pushed in the order shown.
                    if (!musicQueued)
                    {
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        if (musicTimer > 0.2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("DualStoneFour");
                            AudioManager.PushMusic("DualStoneThree");
                            AudioManager.PushMusic("DualStoneTwo");
                            AudioManager.PushMusic("DualStoneOne");
                            musicTimer = 0;
                        }
                    }

                    #region AnimationSand
                    // Begins animation state for the sand animation
                    if (AnimationState == Animation.Sand)
                    {
                        // In the Sand state, pieceIncrement counts frames and also serves as
                        // Draw's pixel lift. Draw spaces rows 40 pixels apart, so after 40 frames
                        // the picture has risen one row and WriteSand makes the board match. Tier
                        // one raises one row, plants the first wood set and moves on to Tree.
                        if (tierOne && !tierTwo)
                        {
                            if (pieceIncrement == 40)
                            {
                                AnimationState = Animation.Tree;
                                pieceIncrement = 0;
                                WriteSand();
                                SetWood1();
                                woodOn = true;
                                sandOn = true;
                            }
                        }
                        else if (tierOne && tierTwo)
                        {
                            // Tier two raises two rows and calls GameOver after each, because the
                            // rising floor pushes every block up. rowCounter feeds Draw's lift at
                            // 40 pixels per finished row.
                            if (rowCounter < 2)
                            {
                                if ((pieceIncrement % 40 == 0) && (pieceIncrement != 0))
                                {
                                    WriteSand();
                                    rowCounter++;
                                    pieceIncrement = 0;
                                    GameOver();
                                    // If the push ended the game, the sand animation stops at
                                    // once.
                                    if (gameOver) AnimationState = Animation.None;
                                }
                            }
                            else
                            {
                                // After both rows, wood set 2 is planted. rowCounter returns to 0
                                // for the next Sand state.
                                AnimationState = Animation.Tree;
                                rowCounter = 0;
                                SetWood2();
                                sandOn = true;
                                woodOn = true;
                            }
                        }
                        // Counted on every Sand frame, including the one that reset it to 0. The
                        // second tier-two row is therefore written 39 frames after the first.
                        pieceIncrement++;
                    }

                    // Normal play runs only in the None state. Sand, Tree, Done and Piece frames
                    // go straight to the sprite code below.
                    if (AnimationState == Animation.None)
                    {
                        // Timer related variables
                        var timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;

                        // Timer related functions
                        ConvertFreeze();

                        // When the freeze timer is 0, the attacks count down
                        // Else, the freeze timer counts down based
                        if (timerFreeze == 0)
                        {
                            // Freeze and enemy progress never run in the same frame. enemyTimer
                            // advances only with no freeze left, and freeze is paid off in whole
                            // seconds: timerFreeze 3 holds the enemy for about three seconds.
                            enemyTimer += timeDelta;
                        }
                        else if (timerFreeze > 0)
                        {
                            second += timeDelta;

                            if (second >= 1f)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                // second is reset to 0 rather than reduced by 1, so the overshoot
                                // of the frame that crosses one second is dropped.
                                second = 0;
                            }
                        }

                        // Update the failsafe timer for an automatic break after 30 seconds of inactivity
                        failSafe.FailsafeTimer += timeDelta;

                        // An active failsafe cooldown counts up to 15 s. After that, or whenever
                        // no cooldown is active, both the flag and the counter are cleared.
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15f)
                        {
                            failSafe.FailsafeCooldown += timeDelta;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0f;
                        }

                        // Essentially, the game is in the falling state in the case it isn't breaking
                        
                        DetectCollision();
                        // Lock delay: while the piece rests on something and no left or right
                        // input arrives, pieceHold grows. Once it passes 0.30 s, the
                        // BottomCollision cue plays and holdCollision is set, so the next branch
                        // locks the piece on a later frame.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            // The pieceHold floating point value counts up to 0.3s and once
                            // reached, no further movement is possible
                            if (pieceHold <= 0.30f)
                            {
                                // If the player tries to press the left or right button
                                // Movement is allowed but only on the condition they are different from the bottom collision (obviously)
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) ||
                                    InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (!piece.BottomCollision)
                                    {
                                        pieceHold = 0f;
                                    }
                                }
                                    
                                else
                                {
                                    pieceHold += timeDelta;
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
                        else // without a bottom collision, gravity acts on the piece
                        {
                            // Fall speed is per frame, not per second: 1/60 row per call, which is
                            // one row per second only at 60 calls a second.
                            float fallingRate = (1f / 60f);
                            piece.positionRow += fallingRate;
                        }

                        // Used to slow the speed of the falling pieces
                        dropTime += timeDelta;

                        // A board tick runs once dropTime passes 1/12 s, about every sixth frame
                        // at 60 fps. DropPieces runs before CheckSwap so the settle test sees this
                        // tick's fall. dropTime is reset only at EndPtr, so after a jump to
                        // AnimateSprites the next None-state frame ticks again.
                        if (dropTime > (1f / 12f)) // basically variable state operations
                        {
                            DropPieces();
                            CheckSwap();

                            // setTimer comes from a lock. Gems for the locked piece are formed
                            // here, and fresh timers spread through the blocks they join.
                            if (setTimer)
                            {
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

                            NewFailSafe();

                            ProcessFreeze();
                            ProcessScore();
                            ProcessBars();
                            ProcessBiggestExplosion();

                            TrackEnemyTimer();
                            PieceAnimator();

                            //Checks for any animations regarding the pieces or gems that need to play. 
                            //If found, it jumps to that animation. 
                            if (animatePiece == true || animateGem == true)
                            {
                                // The jump also skips the sand and wood duration counters for this
                                // frame. The None block stays skipped until AnimationState returns
                                // to None.
                                AnimationState = Animation.Piece;
                                goto AnimateSprites;
                            }

                            // Running explosions, recursive - begins when there are gems ready to explode
                            FindExplosions();

                            // Gem() runs, then DropGem moves groups numbered up to FindMaxValue().
                            // While a group still falls, the chain check waits. When nothing fell
                            // and the board has settled, one chain link completes. chainMult grows
                            // by half per link (1.0, 1.5, 2.25, then 3.375), and MaxChain keeps
                            // the best run.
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
                                        // timerDefault is 0 while gems are rebuilt, so blocks
                                        // formed by the fall get timer 0, the value the hand-off
                                        // below waits on. ResetAttackTimer runs in between so
                                        // loose blocks keep no stale countdown. timerDefault then
                                        // returns to 5.
                                        explosionFound = false;
                                        timerDefault = 0;
                                        chainMult *= 1.5f;
                                        chain++;
                                        if (chain > MaxChain) MaxChain = chain;
                                        ResetGems();
                                        WriteGemsToGrid();
                                        ResetAttackTimer();
                                        ResetTimer();
                                        timerDefault = 5;
                                    }
                                }
                                // The drop groups are rebuilt on every explosion tick, whether or
                                // not anything moved.
                                gemCounter = 0;
                                InitializeDropGrid();
                            }
                            // Next-piece hand-off happens only when no explosion is pending,
                            // nothing can fall and a locked piece is waiting. Any timer at 0
                            // anywhere pushes it to a later tick.
                            if (explosionFound == false && isSwapped && holdPiece)
                            {
                                for (int r = 0; r < GamePlayScreen.GridHeight; r++)
                                {
                                    for (int cl = 0; cl < GamePlayScreen.GridWidth; cl++)
                                    {
                                        if (timerGrid[r, cl] == 0) goto EndPtr;
                                    }
                                }

                                // HoldGemOnSplit may only succeed now. IncrementTimer has just run
                                // in that case, so the board is checked again for timers at 0.
                                if (splitHold == false)
                                {
                                    HoldGemOnSplit();

                                    if (splitHold)
                                    {
                                        for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                                            for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                                                if (timerGrid[row, col] == 0)
                                                    goto EndPtr;
                                    }
                                }

                                // Normal hand-off, with no failsafe break in progress.
                                if (!failSafe.FailsafeEnabled && splitHold)
                                {
                                    // Create the length for the freeze, this keeps the timestamp for 0f
                                    for (int i = 0; i < piecesBroken.Length; i++)
                                    {
                                        // Pieces broken since the last hand-off become one
                                        // CalculateFreeze amount added to timerFreeze. The record
                                        // is then cleared so it is paid only once.
                                        if (piecesBroken[i] > 0f)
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

                                    // Tier one's attack takes two visits. The first starts the
                                    // Sand state. Once Sand and Tree have run and the state is
                                    // back to None, this point is reached again and the attack is
                                    // marked done. Both visits jump past the hand-off, so the next
                                    // piece waits a further tick.
                                    if (tierOne && !attackTriggered1)
                                    {
                                        if (!animationCalled)
                                        {
                                            AnimationState = Animation.Sand;
                                            animationCalled = true;
                                            goto AnimateSprites;
                                        }
                                        animationCalled = false;
                                        attackTriggered1 = true;
                                        
                                        goto AnimateSprites;
                                    }
                                    // Tier two follows the same two-visit pattern. It is checked
                                    // only after tier one's attack has been marked done.
                                    if (tierTwo && !attackTriggered2)
                                    {
                                        if (!animationCalled)
                                        {
                                            AnimationState = Animation.Sand;
                                            animationCalled = true;
                                            goto AnimateSprites;
                                        }
                                        attackTriggered2 = true;
                                        animationCalled = false;
                                        goto AnimateSprites;
                                    }
                                    
                                    // With no attack pending, the win check runs first, and
                                    // GameOver runs only when the stage is not won. The next piece
                                    // is released only if the game goes on.
                                    WinCondition();
                                    if (!winCondition) GameOver();
                                    if (!gameOver)
                                    {
                                        ChainAmount();
                                        piece.MoveToCurrent();
                                        holdPiece = false;
                                    }
                                }
                                else if (failSafe.FailsafeEnabled && splitHold)
                                {
                                    piece.MoveFailsafeToCurrent();
                                    holdPiece = false;
                                    failSafe.FailsafeEnabled = false;
                                }
                            }
                        // Every path through the tick ends here except the jumps to
                        // AnimateSprites.
                        EndPtr:
                            dropTime = 0;
                        }

                        // Sand lasts 20 s of None-state time, after which SandOff gives every sand
                        // cell timer 0. The cue plays once per sand period.
                        if (sandOn)
                        {
                            sandDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            if (!sandPlayed)
                            {
                                sandPlayed = true;
                                AudioManager.PlayCue("Sand");
                            }

                            if (sandDurationTimer >= 20f)
                            {
                                sandOn = false;
                                sandDurationTimer = 0f;
                                SandOff();
                                sandPlayed = false;
                            }
                        }
                        // Wood also lasts 20 s. When it runs out, the Done state plays the wood
                        // shrinking and woodGrid is rebuilt. Gems are then re-formed over the
                        // freed cells, and explosionFound is set.
                        if (woodOn)
                        {
                            woodDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            if (woodDurationTimer >= 20f)
                            {
                                woodDurationTimer = 0f;
                                woodOn = false;
                                AnimationState = Animation.Done;
                                InitializeWoodGrid();
                                WriteGemsToGrid();
                                explosionFound = true;
                            }
                        }
                    }
                // Reached on every active frame, either directly or by a jump.
                AnimateSprites:
                    // Sand sprite animation
                    if (sandOn || AnimationState == Animation.Sand)
                    {
                        // The sand frame advances once more than sandInterval ms have passed and
                        // wraps to 0 after sandFrameCount - 1. sourceRect picks column
                        // sandCurrentFrame of a single-row strip: frame 3 with spriteWidth 40
                        // starts at x 120.
                        sandTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (sandTimer > sandInterval)
                        {
                            sandCurrentFrame++;

                            if (sandCurrentFrame > sandFrameCount - 1)
                            {
                                sandCurrentFrame = 0;
                            }

                            sandTimer = 0f;
                        }

                        sourceRect = new Rectangle(sandCurrentFrame * spriteWidth, 
                                               0,
                                               spriteWidth, 
                                               spriteHeight);

                    }
                    #endregion

                    #region AnimationTree
                    // Begins animation state for the tree animation
                    if (AnimationState == Animation.Tree)
                    {
                        // woodTimer counts milliseconds. Each tier's tree cue plays once per
                        // growth, and treePlayed is cleared when growth ends.
                        woodTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (tierOne && !tierTwo)
                        {
                            if (!treePlayed)
                            {
                                AudioManager.PlayCue("Tree1");
                                treePlayed = true;
                            }
                        }
                        else if (tierOne && tierTwo)
                        {
                            if (!treePlayed)
                            {
                                AudioManager.PlayCue("Tree2");
                                treePlayed = true;
                            }
                        }
                        // Each interval adds one frame. Passing the last frame returns to None and
                        // rebuilds gems and attack timers. woodCurrentFrame is left one past the
                        // last index, and Done later counts it back to 0.
                        if (woodTimer > woodInterval)
                        {
                            if (tierOne && !tierTwo)
                            {
                                woodCurrentFrame++;
                                if (woodCurrentFrame > woodFrameCount - 1)
                                {
                                    AnimationState = Animation.None;
                                    ResetGems();
                                    WriteGemsToGrid();
                                    ResetAttackTimer();
                                    treePlayed = false;
                                }
                            }
                            else if (tierOne && tierTwo)
                            {
                                woodCurrentFrame++;
                                if (woodCurrentFrame > woodFrameCount2 - 1)
                                {
                                    AnimationState = Animation.None;
                                    ResetGems();
                                    WriteGemsToGrid();
                                    ResetAttackTimer();
                                    treePlayed = false;
                                }
                            }

                            woodTimer = 0f;
                        }
                        // Sheet 1 holds 8 frames per row, so frame 11 reads column 3 of the second
                        // row.
                        if (tierOne && !tierTwo)
                        {
                            if (woodCurrentFrame < 8)
                            {
                                woodSourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth1,
                                    0,
                                    woodSpriteWidth1,
                                    woodSpriteHeight1);
                            }
                            else if (woodCurrentFrame >= 8)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 8) * woodSpriteWidth1,
                                    woodSpriteHeight1,
                                    woodSpriteWidth1,
                                    woodSpriteHeight1);
                            }
                        }
                        // Sheet 2 holds 6 frames per row over four rows, so frame 14 reads column
                        // 2 of the third row.
                        if (tierOne && tierTwo && !tierThree)
                        {
                            if (woodCurrentFrame < 6)
                            {
                                woodSourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth2,
                                    0,
                                    woodSpriteWidth2,
                                    woodSpriteHeight2);
                            }
                            else if (woodCurrentFrame >= 6 && woodCurrentFrame < 12)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 6) * woodSpriteWidth2,
                                    woodSpriteHeight2,
                                    woodSpriteWidth2,
                                    woodSpriteHeight2);
                            }
                            else if (woodCurrentFrame >= 12 && woodCurrentFrame < 18)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 12) * woodSpriteWidth2,
                                    woodSpriteHeight2 * 2,
                                    woodSpriteWidth2,
                                    woodSpriteHeight2);
                            }
                            else if (woodCurrentFrame >= 18)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 18) * woodSpriteWidth2,
                                    woodSpriteHeight2 * 3,
                                    woodSpriteWidth2,
                                    woodSpriteHeight2);
                            }
                        }
                    }
                    // Done plays the same frames backward, one per interval, until frame 0 ends
                    // the state.
                    if (AnimationState == Animation.Done)
                    {
                        woodTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (woodTimer > woodInterval)
                        {
                            woodCurrentFrame--;
                            if (woodCurrentFrame == 0)
                            {
                                AnimationState = Animation.None;
                            }

                            woodTimer = 0f;
                        }
                        // Same sheet layouts as during growth, so the backward frames map to the
                        // same cells.
                        if (tierOne && !tierTwo)
                        {
                            if (woodCurrentFrame < 8)
                            {
                                woodSourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth1,
                                    0,
                                    woodSpriteWidth1,
                                    woodSpriteHeight1);
                            }
                            else if (woodCurrentFrame >= 8)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 8) * woodSpriteWidth1,
                                    woodSpriteHeight1,
                                    woodSpriteWidth1,
                                    woodSpriteHeight1);
                            }
                        }
                        if (tierOne && tierTwo && !tierThree)
                        {
                            if (woodCurrentFrame < 6)
                            {
                                woodSourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth2,
                                    0,
                                    woodSpriteWidth2,
                                    woodSpriteHeight2);
                            }
                            else if (woodCurrentFrame >= 6 && woodCurrentFrame < 12)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 6) * woodSpriteWidth2,
                                    woodSpriteHeight2,
                                    woodSpriteWidth2,
                                    woodSpriteHeight2);
                            }
                            else if (woodCurrentFrame >= 12 && woodCurrentFrame < 18)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 12) * woodSpriteWidth2,
                                    woodSpriteHeight2 * 2,
                                    woodSpriteWidth2,
                                    woodSpriteHeight2);
                            }
                            else if (woodCurrentFrame >= 18)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 18) * woodSpriteWidth2,
                                    woodSpriteHeight2 * 3,
                                    woodSpriteWidth2,
                                    woodSpriteHeight2);
                            }
                        }
                    }
                    #endregion
                }
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        /// <summary>
        /// Draws in two batches around base.Draw. The first draws the board for the current
        /// AnimationState; the second lays the wood sprite and chain text over everything.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // NonPremultiplied blending lets the alpha values below fade the sand.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            spriteBatch.Draw(gridTexture, gridPosition, Color.White);

            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            // The active piece is drawn before the copied strips of background and grid edge,
            // which then cover any part of it above the board.
            piece.Draw(this, gameTime);

            // Top text box
            // pulled from bar texture: 500, 0, 280, 24
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24),
                new Rectangle(500, 0, 280, 24), Color.White);

            // pulled from grid texture: 16, 0, 280, 16
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16),
                new Rectangle(16, 0, 280, 16), Color.White);

            // Every time the Sand plays
            #region SandAnimation
            if (sandOn)
            {
                // Sand cells draw at full colour for the first 16 s. Then alpha 255 - (t - 16) ×
                // 51 fades them over the last 4 s: 204 at 17 s, 102 at 19 s, 51 at 20 s.
                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                {
                    for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                    {
                        if (gridSize[row, col] != -1 && gridSize[row, col] == 7)
                        {
                            Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(row, col) + new Vector2(0, 0);

                            destRect = new Rectangle((int)position.X, (int)position.Y, spriteWidth, spriteHeight);
                            if (sandDurationTimer >= 0f && sandDurationTimer < 16f)
                            {
                                spriteBatch.Draw(pieceTextures[gridSize[row, col]], destRect, sourceRect, Color.White);
                            }
                            else
                            {
                                spriteBatch.Draw(pieceTextures[gridSize[row, col]], destRect, sourceRect, new Color(255, 255, 255, (int)(255f - ((sandDurationTimer - 16f) * 51f))));
                            }
                        }
                    }
                }
            }
            #endregion

            #region AnimationTime

            // While sand rises, plain blocks are drawn pieceIncrement pixels higher. A sheet of
            // sand tiles, GridWidth wide and GridHeight + 2 tall, is drawn at 40-pixel spacing
            // from y = 680 - (pieceIncrement + 40 × rowCounter). With rowCounter 1 and
            // pieceIncrement 20, the first tile row sits at y 620.
            if (AnimationState == Animation.Sand)
            {
                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                {
                    for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                    {
                        if (gridSize[row, col] != -1)
                        {
                            if (gemState[row, col] == 0 && gridSize[row, col] != 7)
                            {
                                Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(row, col) + new Vector2(0, 0 - pieceIncrement);
                                spriteBatch.Draw(pieceTextures[gridSize[row, col]], position, Color.White);
                            }
                            for (int i = 0; i < GamePlayScreen.GridWidth; i++)
                            {
                                for (int j = 0; j < GamePlayScreen.GridHeight + 2; j++)
                                {
                                    destRect = new Rectangle(500 + (i * 40), 680 - (pieceIncrement + (40 * rowCounter)) + (j * 40), spriteWidth, spriteHeight);
                                    spriteBatch.Draw(pieceTextures[7], destRect, sourceRect, Color.White);
                                }
                            }
                        }
                    }
                }

                // The gem overlay gets the same upward lift as the blocks.
                GemAnimation(gameTime, spriteBatch, pieceIncrement);
            }
            // Normal drawing leaves out plain blocks whose timer is 0. Sand cells use the animated
            // source rect with the same 16 s and 20 s fade.
            if (AnimationState == Animation.None || AnimationState == Animation.Piece)
            {
                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                {
                    for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                    {
                        if (gridSize[row, col] != -1)
                        {
                            if (gemState[row, col] == 0 && gridSize[row, col] != 7 && timerGrid[row, col] != 0)
                            {
                                Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(row, col) + new Vector2(0, 0);
                                spriteBatch.Draw(pieceTextures[gridSize[row, col]], position, Color.White);
                            }
                            else if (gridSize[row, col] == 7)
                            {
                                Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(row, col) + new Vector2(0, 0);

                                destRect = new Rectangle((int)position.X, (int)position.Y, spriteWidth, spriteHeight);
                                // Same fade as above, but nothing is drawn once the sand timer
                                // passes 20 s.
                                if (sandDurationTimer > 0 && sandDurationTimer < 16f)
                                {
                                    spriteBatch.Draw(pieceTextures[gridSize[row, col]], destRect, sourceRect, Color.White);
                                }
                                else if (sandDurationTimer <= 20f)
                                {
                                    spriteBatch.Draw(pieceTextures[gridSize[row, col]], destRect, sourceRect, new Color(255, 255, 255, (int)(255f - ((sandDurationTimer - 16f) * 51f))));
                                }
                            }
                        }
                    }
                }

                GemAnimation(gameTime, spriteBatch);
            }

            // While the tree grows or shrinks, only plain, non-sand blocks whose timer is not 0
            // are drawn.
            if (AnimationState == Animation.Tree || AnimationState == Animation.Done)
            {
                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                {
                    for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                    {
                        if (gridSize[row, col] != -1 && timerGrid[row,col] != 0 && gemState[row, col] == 0 && gridSize[row, col] != 7)
                        {
                            Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(row, col) + new Vector2(0, 0);
                            spriteBatch.Draw(pieceTextures[gridSize[row, col]], position, Color.White);
                        }
                    }
                }

                GemAnimation(gameTime, spriteBatch);
            }

            // Top text box
            // pulled from bar texture: 500, 0, 280, 24
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24),
                new Rectangle(500, 0, 280, 24), Color.White);

            // pulled from grid texture: 16, 0, 280, 16
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16),
                new Rectangle(16, 0, 280, 16), Color.White);

            // Bottom text box
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 696, 280, 24),
                new Rectangle(500, 696, 280, 24), Color.White);

            // pulled from grid texture: 16, 656, 280, 16
            spriteBatch.Draw(gridTexture, new Rectangle(500, 680, 280, 16),
                new Rectangle(16, 656, 280, 16), Color.White);
            #endregion

            // The batch is closed so base.Draw can draw, then reopened so the overlays below sit
            // on top of it.
            spriteBatch.End();

            base.Draw(gameTime);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            #region AnimationDraws
            // Animation drawing
            if (AnimationState == Animation.None || AnimationState == Animation.Piece)
            {
                // The wood sprite stays visible while woodCurrentFrame is not 0. That includes
                // None after growth ends, since Tree leaves the frame past its last index. Tier
                // one's sprite sits at grid cell (12, 2) raised 18 pixels; tier two's sits at (9,
                // 0) raised 23.
                if (woodCurrentFrame != 0)
                {
                    if (tierOne && !tierTwo)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(12, 2) + new Vector2(0, -18);
                        destRect = new Rectangle((int)position.X, (int)position.Y, woodSpriteWidth1, woodSpriteHeight1);
                        spriteBatch.Draw(woodSpriteSheet1, destRect, woodSourceRect, Color.White);
                    }
                    if (tierOne && tierTwo)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(9, 0) + new Vector2(0, -23);
                        destRect = new Rectangle((int)position.X, (int)position.Y, woodSpriteWidth2, woodSpriteHeight2);
                        spriteBatch.Draw(woodSpriteSheet2, destRect, woodSourceRect, Color.White);
                    }
                }
            }
            // Same placement while the wood grows or shrinks.
            if (AnimationState == Animation.Tree || AnimationState == Animation.Done)
            {
                if (woodCurrentFrame != 0)
                {
                    if (tierOne && !tierTwo)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(12, 2) + new Vector2(0, -18);
                        destRect = new Rectangle((int)position.X, (int)position.Y, woodSpriteWidth1, woodSpriteHeight1);
                        spriteBatch.Draw(woodSpriteSheet1, destRect, woodSourceRect, Color.White);
                    }
                    if (tierOne && tierTwo)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(9, 0) + new Vector2(0, -23);
                        destRect = new Rectangle((int)position.X, (int)position.Y, woodSpriteWidth2, woodSpriteHeight2);
                        spriteBatch.Draw(woodSpriteSheet2, destRect, woodSourceRect, Color.White);
                    }
                }
            }

            // The chain text is scaled by 0.7 / 24 × 20 ≈ 0.583 and centred on a 1280-pixel width.
            // MeasureString is scaled the same way, so the centring uses the drawn size.
            Vector2 chainTextSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * 0.7f / 24f * 20f;
            // Two black copies, offset one pixel up-left and one down-right, form an outline
            // before the white text.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
                new Vector2((1280f - chainTextSize.X) / 2 - 1f, 599), Color.Black, 0f,
                Vector2.Zero, 0.7f / 24f * 20f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
                new Vector2((1280f - chainTextSize.X) / 2 + 1f, 601), Color.Black, 0f,
                Vector2.Zero, 0.7f / 24f * 20f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
                new Vector2((1280f - chainTextSize.X) / 2, 600), Color.White, 0f, 
                Vector2.Zero, 0.7f / 24f * 20f, SpriteEffects.None, 0f);
            // A half-transparent pass in WinScreenFont is laid over the white text at the same
            // spot.
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount,
                new Vector2((1280f - chainTextSize.X) / 2, 600), new Color(255, 255, 255, 128), 0f,
                Vector2.Zero, 0.7f / 24f * 20f, SpriteEffects.None, 0f);
            #endregion
            spriteBatch.End();
        }
    }
}
