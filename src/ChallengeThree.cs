using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Stage screen that overrides the base screen's collision, square detection, gravity, update
    /// and draw so that wood cells count as occupied everywhere and lightning cells never join a
    /// square.
    /// </summary>
    public class ChallengeThree : GamePlayScreen
    {
        /// <summary>
        /// Set to true when the scripted lightning and wood event fires in Update. This class never
        /// sets it back to false, so the event happens at most once for each instance of the
        /// screen.
        /// </summary>
        private bool animationTriggered;
        /// <summary>
        /// Seconds of unpaused play, counted only while AnimationState is None. The scripted event
        /// waits until this reaches 0.1.
        /// </summary>
        private float animationTimer;

        public ChallengeThree()
            : base()
        {
            // Five per-stage bar targets, each scaled by the shared stage modifier. For example, a
            // modifier of 2 turns them into 220, 100, 60, 180 and 60.
            bars.stageRequirements = new float[] { 110, 50, 30, 90, 30 };
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.stageModifier;
            }

            // Five per-stage timer factors, scaled in place in the same way. For example, a freeze
            // modifier of 0.8 gives 1.4, 0.8, 0.4, 1.2 and 0.4.
            bars.timerModifer = new float[] { 1.75f, 1, .5f, 1.5f, .5f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] *= StageData.freezeTimerModifier;
            }

            animationTriggered = false;
            animationTimer = 0;

            randomizer = new Random();

            // Collision and matching read woodGrid and lightningGrid from the very first Update,
            // and SetLightning2 and SetWood2 later index into them, so both grids are set up here
            // in the constructor.
            InitializeLightningGrid();
            InitializeWoodGrid();
        }

        public override void LoadContent()
        {
            // The stage's textures come from the game-wide content manager, and positions are
            // worked out from the current viewport size.
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WoodMetalBackground");
            // Anchors the background to the bottom-right corner of the viewport, so on a screen
            // larger than the texture the uncovered margin is at the top and left.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width,
                                              viewport.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WoodMetalGrid");
            // Centers the grid using integer division. For example, a 1280x720 viewport with a
            // 400x600 grid texture gives the position (440, 60).
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);

            woodSpriteSheet2 = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/WoodAttack2");
            lightningSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/LightningAttack");

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextWoodMetal");

            // The stage-specific textures are assigned before the shared base content load runs.
            base.LoadContent();
        }

        /// <summary>
        /// Recomputes all five movement flags from scratch on every call. In each flag, true means
        /// the move is blocked. The code checks each cell of the piece's 3x3 template three times:
        /// once against the next clockwise state, once against the previous state, and once against
        /// the current state for falling and sideways moves.
        /// </summary>
        protected override void DetectCollision()
        {
            // Clearing the flags first means one blocking cell anywhere in the template is enough
            // to leave a flag true for this frame.
            piece.RightCollision = false;
            piece.LeftCollision = false;
            piece.BottomCollision = false;
            piece.CcwRotation = false;
            piece.CwRotation = false;

            //Collision by side of the window and existing gems
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    //Detect CW direction
                    int cwState = ((piece.State + 1) % 4);

                    // Only the template cell marked Center in the rotated state decides whether a
                    // clockwise turn is allowed. For example, from State 3 the check uses state
                    // (3+1)%4 = 0.
                    if (Piece.PieceData[cwState, i, j] == (int)Piece.PieceValues.Center)
                    {
                        // positionRow is fractional while the piece falls, and the int cast
                        // truncates it. For example, positionRow 4.6 with i = 1 gives row 5 and
                        // rowCheck 5.6.
                        int row = (int)piece.positionRow + i;
                        int col = (int)piece.positionCol + j;

                        float rowCheck = piece.positionRow + i;

                        // Off of board check
                        if (row < 0 || row >= GridHeight || col < 0 || col >= GridWidth)
                        {
                            // A rotation target outside the board blocks the turn outright, and no
                            // grid index is read in that case.
                            piece.CwRotation = true;
                        }
                        else
                        {
                            // When rowCheck has a fractional part, the piece already overlaps the
                            // row below, so an occupied or wood cell there also blocks the turn.
                            // The row guard keeps row + 1 inside the array.
                            if (row < GridHeight - 1 && rowCheck > row)
                            {
                                if (gridSize[row + 1, col] != -1 || woodGrid[row + 1, col] == 1)
                                {
                                    piece.CwRotation = true;
                                }
                            }

                            // A fractional position in the last row means the rotated cell would
                            // reach past the bottom edge.
                            if (rowCheck > GridHeight - 1)
                            {
                                piece.CwRotation = true;
                            }

                            // The target cell itself must be empty (-1) and must not be wood.
                            if (gridSize[row, col] != -1 || woodGrid[row, col] == 1)
                            {
                                piece.CwRotation = true;
                            }
                        }
                    }

                    //Detect CCW direction

                    int ccwState = ((piece.State + 3) % 4);

                    // (State+3)%4 is the previous state with wraparound, so State 0 checks state
                    // 3. The same four tests as the clockwise case then set CcwRotation.
                    if (Piece.PieceData[ccwState, i, j] == (int)Piece.PieceValues.Center)
                    {
                        int row = (int)piece.positionRow + i;
                        int col = (int)piece.positionCol + j;

                        float rowCheck = piece.positionRow + i;

                        // Off of board check
                        if (row < 0 || row >= GridHeight || col < 0 || col >= GridWidth)
                        {
                            piece.CcwRotation = true;
                        }
                        else
                        {
                            if (row < GridHeight - 1 && rowCheck > row)
                            {
                                if (gridSize[row + 1, col] != -1 || woodGrid[row + 1, col] == 1)
                                {
                                    piece.CcwRotation = true;
                                }
                            }

                            if (rowCheck > GridHeight - 1)
                            {
                                piece.CcwRotation = true;
                            }

                            if (gridSize[row, col] != -1 || woodGrid[row, col] == 1)
                            {
                                piece.CcwRotation = true;
                            }
                        }
                    }

                    // Both Center and Attached cells of the current state take part in the falling
                    // and sideways tests. These tests do not check whether row or col is negative.
                    if (Piece.PieceData[piece.State, i, j] == (int)Piece.PieceValues.Center || Piece.PieceData[piece.State, i, j] == (int)Piece.PieceValues.Attached)
                    {
                        int row = (int)piece.positionRow + i;
                        int col = (int)piece.positionCol + j;

                        float rowCheck = piece.positionRow + i;
                        // The 0.1-row margin decides which rows a sideways move must clear. With a
                        // fraction of 0.05, only the current row's neighbour is tested, because
                        // 0.05 is not above 0.1 and 0.95 is. With a fraction of 0.95, only the
                        // lower row's neighbour is tested.
                        float padding = 0.1f;

                        // Reaching the last row counts as landing, whatever the fractional offset.
                        if (row == GridHeight - 1)
                        {
                            piece.BottomCollision = true;
                        }

                        if (row < GridHeight - 1)
                        {
                            // An occupied or wood cell directly below any solid cell of the piece
                            // lands it.
                            if (gridSize[row + 1, col] != -1 || woodGrid[row + 1, col] == 1)
                            {
                                piece.BottomCollision = true;
                            }
                        }

                        // Column 0 is the left wall. The right wall is handled the same way
                        // further down.
                        if (col == 0)
                        {
                            piece.LeftCollision = true;
                        }

                        // The piece has sunk more than 0.1 into the next row, so the lower-left
                        // diagonal neighbour also blocks a move to the left.
                        if (row < GridHeight - 1 && rowCheck - row > padding && col > 0)
                        {
                            if (gridSize[row + 1, col - 1] != -1 || woodGrid[row + 1, col - 1] == 1)
                            {
                                piece.LeftCollision = true;
                            }
                        }

                        // More than 0.1 of the current row is still covered, so the left neighbour
                        // on the same row counts.
                        if (1 - (rowCheck - row) > padding && col > 0)
                        {
                            if (gridSize[row, col - 1] != -1 || woodGrid[row, col - 1] == 1)
                            {
                                piece.LeftCollision = true;
                            }
                        }

                        // The rightmost column blocks any move to the right.
                        if (col == GridWidth - 1)
                        {
                            piece.RightCollision = true;
                        }

                        // This mirrors the lower-left test for the lower-right neighbour.
                        if (row < GridHeight - 1 && rowCheck - row > padding && col < GridWidth - 1)
                        {
                            if (gridSize[row + 1, col + 1] != -1 || woodGrid[row + 1, col + 1] == 1)
                            {
                                piece.RightCollision = true;
                            }
                        }

                        // This mirrors the same-row left test for the right neighbour.
                        if (1 - (rowCheck - row) > padding && col < GridWidth - 1)
                        {
                            if (gridSize[row, col + 1] != -1 || woodGrid[row, col + 1] == 1)
                            {
                                piece.RightCollision = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the cells of every 2x2 block that qualifies as a square, setting gemState to 1,
        /// and gives each newly marked cell without a timer the current timerDefault. It runs four
        /// passes that anchor each block at a different corner. The test reads only gridSize,
        /// lightningGrid and woodGrid, and changes only gemState from 0 to 1 and timerGrid from -1,
        /// so cells that are already marked keep their timers.
        /// </summary>
        protected override void WriteGemsToGrid()
        {
            for (int row = 0; row < GridHeight - 1; row++)
            {
                //Left to Right TopDown
                for (int col = 0; col < GridWidth - 1; col++)
                {
                    // A block qualifies only when all four values are equal, not -1 and below 6,
                    // and none of the four cells is lightning or wood. For example, four 2s with
                    // no lightning or wood all become squares, while four 6s never do.
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 &&
                        gridSize[row, col] == gridSize[row, col + 1] &&
                        gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row + 1, col + 1] &&
                        lightningGrid[row, col] != 1 && lightningGrid[row, col + 1] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row + 1, col + 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row, col + 1] != 1 && woodGrid[row + 1, col] != 1 && woodGrid[row + 1, col + 1] != 1)
                    {
                        // A cell that is already part of a square is left alone, and an existing
                        // countdown (anything other than -1) is not restarted.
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

            // Same test, anchored at the top-right cell of each block, with columns scanned from
            // right to left.
            for (int row = 0; row < GridHeight - 1; row++)
            {
                // Right to Left TOPDOWN
                for (int col = GridWidth - 1; col > 0; col--)
                {
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 &&
                        gridSize[row, col] == gridSize[row, col - 1] &&
                        gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row + 1, col - 1] &&
                        lightningGrid[row, col] != 1 && lightningGrid[row, col - 1] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row + 1, col - 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row, col - 1] != 1 && woodGrid[row + 1, col] != 1 && woodGrid[row + 1, col - 1] != 1)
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

            // Same test, anchored at the bottom-left cell, with rows scanned from the bottom up.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                // Left to right BOTTOMUP
                for (int col = 0; col < GridWidth - 1; col++)
                {
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 &&
                        gridSize[row, col] == gridSize[row, col + 1] &&
                        gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row - 1, col + 1] &&
                        lightningGrid[row, col] != 1 && lightningGrid[row, col + 1] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row - 1, col + 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row, col + 1] != 1 && woodGrid[row - 1, col] != 1 && woodGrid[row - 1, col + 1] != 1)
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

            // Same test, anchored at the bottom-right cell, bottom-up and right to left.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                // Right to left BOTTOMUP
                for (int col = GridWidth - 1; col > 0; col--)
                {
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 &&
                        gridSize[row, col] == gridSize[row, col - 1] &&
                        gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row - 1, col - 1] &&
                        lightningGrid[row, col] != 1 && lightningGrid[row, col - 1] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row - 1, col - 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row, col - 1] != 1 && woodGrid[row - 1, col] != 1 && woodGrid[row - 1, col - 1] != 1)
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

        /// <summary>
        /// Spreads timerDefault across a square. When a block's anchor cell is marked, holds
        /// exactly timerDefault, and the block still has four equal values with no lightning or
        /// wood, the other three cells are set to timerDefault too. Callers run it straight after
        /// WriteGemsToGrid, so newly marked anchors pass their fresh timer on to neighbours that
        /// still hold another count. For example, an anchor at 5 lifts neighbours holding 3 up to
        /// 5.
        /// </summary>
        protected override void ResetTimer()
        {
            for (int row = 0; row < GridHeight - 1; row++)
            {
                // Left to Right
                for (int col = 0; col < GridWidth - 1; col++)
                {
                    // Unlike WriteGemsToGrid, this test does not check for -1 or for values of 6
                    // and above. It relies on the anchor's gemState being 1 instead.
                    if (timerGrid[row, col] == timerDefault &&
                        gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row, col + 1] &&
                        gridSize[row, col] == gridSize[row + 1, col + 1] &&
                        lightningGrid[row, col] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row, col + 1] != 1 && lightningGrid[row + 1, col + 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row + 1, col] != 1 && woodGrid[row, col + 1] != 1 && woodGrid[row + 1, col + 1] != 1 && gemState[row, col] == 1)
                    {
                        timerGrid[row + 1, col] = timerDefault;
                        timerGrid[row, col + 1] = timerDefault;
                        timerGrid[row + 1, col + 1] = timerDefault;
                    }
                }
            }

            // The same spread, anchored top-right.
            for (int row = 0; row < GridHeight - 1; row++)
            {
                // Right to left
                for (int col = GridWidth - 1; col > 0; col--)
                {
                    if (timerGrid[row, col] == timerDefault &&
                        gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row, col - 1] &&
                        gridSize[row, col] == gridSize[row + 1, col - 1] &&
                        lightningGrid[row, col] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row, col - 1] != 1 && lightningGrid[row + 1, col - 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row + 1, col] != 1 && woodGrid[row, col - 1] != 1 && woodGrid[row + 1, col - 1] != 1 && gemState[row, col] == 1)
                    {
                        timerGrid[row + 1, col] = timerDefault;
                        timerGrid[row, col - 1] = timerDefault;
                        timerGrid[row + 1, col - 1] = timerDefault;
                    }
                }

            }

            // The same spread, anchored bottom-left.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                // Left to Right
                for (int col = 0; col < GridWidth - 1; col++)
                {
                    if (timerGrid[row, col] == timerDefault &&
                        gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row, col + 1] &&
                        gridSize[row, col] == gridSize[row - 1, col + 1] &&
                        lightningGrid[row, col] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row, col + 1] != 1 && lightningGrid[row - 1, col + 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row - 1, col] != 1 && woodGrid[row, col + 1] != 1 && woodGrid[row - 1, col + 1] != 1 && gemState[row, col] == 1)
                    {
                        timerGrid[row - 1, col] = timerDefault;
                        timerGrid[row, col + 1] = timerDefault;
                        timerGrid[row - 1, col + 1] = timerDefault;
                    }
                }
            }

            // The same spread, anchored bottom-right.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                // Right to left
                for (int col = GridWidth - 1; col > 0; col--)
                {
                    if (timerGrid[row, col] == timerDefault &&
                        gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row, col - 1] &&
                        gridSize[row, col] == gridSize[row - 1, col - 1] &&
                        lightningGrid[row, col] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row, col - 1] != 1 && lightningGrid[row - 1, col - 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row - 1, col] != 1 && woodGrid[row, col - 1] != 1 && woodGrid[row - 1, col - 1] != 1 && gemState[row, col] == 1)
                    {
                        timerGrid[row - 1, col] = timerDefault;
                        timerGrid[row, col - 1] = timerDefault;
                        timerGrid[row - 1, col - 1] = timerDefault;
                    }
                }

            }
        }

        /// <summary>
        /// Gravity for loose cells. Each unmarked occupied cell that has an empty, non-wood cell
        /// below it swaps down one row. Rows are scanned from the second-last row upward, and a
        /// cell that moves lands in a row already visited, so each cell falls at most one row per
        /// call. Only gridSize moves here.
        /// </summary>
        protected override void DropPieces()
        {
            for (int row = GridHeight - 2; row >= 0; row--)
            {
                for (int col = GridWidth - 1; col >= 0; col--)
                {
                    // Cells already in a square (gemState not 0) stay put, and wood stops a fall
                    // even when gridSize below is -1.
                    if (gridSize[row, col] != -1 && gemState[row, col] == 0 && gridSize[row + 1, col] == -1 && woodGrid[row + 1, col] != 1)
                    {
                        int temp = gridSize[row, col];
                        gridSize[row, col] = gridSize[row + 1, col];
                        gridSize[row + 1, col] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Sets isSwapped to true only when no cell would still fall under DropPieces' rule. On the
        /// first falling cell it sets isSwapped to false and jumps past the scan. When the board
        /// has settled and no explosion is pending, squares are recomputed and their timers synced.
        /// </summary>
        protected override void CheckSwap()
        {
            for (int row = GridHeight - 2; row >= 0; row--)
            {
                for (int col = GridWidth - 1; col >= 0; col--)
                {
                    // This condition must stay identical to the one in DropPieces. Otherwise the
                    // board could count as settled while cells are still moving.
                    if (gridSize[row, col] != -1 && gemState[row, col] == 0 && gridSize[row + 1, col] == -1 && woodGrid[row + 1, col] != 1)
                    {
                        isSwapped = false;
                        goto noSwap;
                    }
                    // Written for every cell that doesn't fall, so the final value is true only
                    // when the whole scan ran to the end.
                    isSwapped = true;
                }
            }

        noSwap:
            {

                if (isSwapped && !explosionFound)
                {
                    WriteGemsToGrid();
                    ResetTimer();
                }
            }
        }

        /// <summary>
        /// Runs only while splitHold is false. While any loose cell can still fall, it sets
        /// timerDefault to 6 and leaves splitHold false, so a later call can retry. Once nothing
        /// can fall, it sets timerDefault to 5, sets splitHold, and calls IncrementTimer exactly
        /// once for that piece.
        /// </summary>
        protected override void HoldGemOnSplit()
        {
            if (!splitHold)
            {
                for (int row = GridHeight - 2; row >= 0; row--)
                {
                    for (int col = GridWidth - 1; col >= 0; col--)
                    {
                        // The wood test here is == 0, while the matching rule in DropPieces uses
                        // != 1.
                        if (gridSize[row, col] != -1 && gemState[row, col] == 0 && gridSize[row + 1, col] == -1 && woodGrid[row + 1, col] == 0)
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
        /// Moves each numbered gem group in gemDropGrid down one row, but only when every counted
        /// cell of the group can move. Groups run in index order from 1 to numberOfGems. Each group
        /// first gets a counting pass, then a bottom-up shifting pass that swaps value, timer,
        /// group number and gemState together.
        /// </summary>
        protected override void DropGem(int numberOfGems)
        {
            for (int gemIndex = 1; gemIndex <= numberOfGems; gemIndex++)
            {
                int movedGems = 0;
                int totalGems = 0;

                for (int row = 0; row < GridHeight - 1; row++)
                {
                    for (int col = 0; col < GridWidth; col++)
                    {
                        // The counting scan stops at the second-last row, so cells sitting on the
                        // bottom row are never counted.
                        if (gemDropGrid[row, col] == gemIndex)
                        {
                            totalGems++;
                            // A cell can move when the cell below is either part of its own group
                            // (and so moves with it) or empty, as long as that cell is not wood.
                            // Cells on the second-last row drop through to the stricter test
                            // below.
                            if (gemDropGrid[row + 1, col] == gemDropGrid[row, col] || gridSize[row + 1, col] == -1)
                            {
                                if (woodGrid[row + 1, col] != 1 && row != GridHeight - 2)
                                {
                                    movedGems++;
                                    continue;
                                }
                            }

                            // On the second-last row, the bottom cell must actually be empty,
                            // because no group cell can move out of the way beneath it.
                            if (row == GridHeight - 2 && gridSize[row + 1, col] == -1 && woodGrid[row + 1, col] != 1)
                            {
                                movedGems++;

                            }
                        }
                    }
                }


                for (int row = GridHeight - 2; row >= 0; row--)
                {
                    for (int col = GridWidth - 1; col >= 0; col--)
                    {
                        // Every counted cell must be able to move. For example, a 2x2 group over
                        // two empty cells counts 4 of 4 and shifts. If one of those empty cells is
                        // wood, it counts 3 of 4 and the group stays put.
                        if (gemDropGrid[row, col] == gemIndex && movedGems > 0 && totalGems > 0 && movedGems == totalGems)
                        {
                            // Swapping bottom-up means a group's lower cells move into the empty
                            // row before its upper cells move into the row they just left.
                            int temp = gridSize[row, col];
                            gridSize[row, col] = gridSize[row + 1, col];
                            gridSize[row + 1, col] = temp;

                            int tempTimer = timerGrid[row, col];
                            timerGrid[row, col] = timerGrid[row + 1, col];
                            timerGrid[row + 1, col] = tempTimer;

                            int tempDrop = gemDropGrid[row, col];
                            gemDropGrid[row, col] = gemDropGrid[row + 1, col];
                            gemDropGrid[row + 1, col] = tempDrop;

                            int tempState = gemState[row, col];
                            gemState[row, col] = gemState[row + 1, col];
                            gemState[row + 1, col] = tempState;

                            // Tells Update that some group moved this tick, so the chain step
                            // waits until the groups come to rest.
                            gemDropped = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the countdown (sets it to -1) of every cell not marked as a square. The next
        /// WriteGemsToGrid can then give these cells a fresh timerDefault if they join a square.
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
        /// Writes the fixed lightning layout: a diagonal from (7,0) to (10,3) and row 11 across
        /// columns 0 to 2. The indexes need at least 12 rows and 4 columns.
        /// </summary>
        private void SetLightning2()
        {
            lightningGrid[7, 0] = 1;
            lightningGrid[8, 1] = 1;
            lightningGrid[9, 2] = 1;
            lightningGrid[10, 3] = 1;

            lightningGrid[11, 0] = 1;
            lightningGrid[11, 1] = 1;
            lightningGrid[11, 2] = 1;
        }

        /// <summary>
        /// Writes the fixed wood layout: column 3 from row 11 to row 16, row 12 across columns 0 to
        /// 2, and row 14 at columns 4 and 5. The indexes need at least 17 rows and 6 columns.
        /// </summary>
        private void SetWood2()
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

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Once the game is over, nothing here runs, base.Update included.
            if (!gameOver)
            {
                if (IsActive)
                {
                    // After 0.2 seconds on the active screen, three music tracks are pushed once,
                    // in this order.
                    if (!musicQueued)
                    {
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (musicTimer > .2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("DualWoodThree");
                            AudioManager.PushMusic("DualWoodTwo");
                            AudioManager.PushMusic("DualWoodOne");

                            musicTimer = 0;
                        }
                    }

                    // Gameplay advances only while no animation is playing. The Piece and Tree
                    // states freeze the pipeline, and dropTime keeps its value until they end.
                    if (AnimationState == Animation.None)
                    {
                        float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        bool animationStarted = false;

                        animationTimer += dt;

                        ConvertFreeze();

                        // The enemy timer only advances while there is no freeze. During a freeze,
                        // whole seconds are counted off instead: timerFreeze 3 pauses it for about
                        // three seconds. Resetting second to 0 drops the overshoot of each second.
                        if (timerFreeze == 0)
                        {
                            enemyTimer += dt;
                        }
                        else if (timerFreeze > 0)
                        {
                            second += dt;

                            if (second >= 1)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }

                        failSafe.FailsafeTimer += dt;

                        // The failsafe cooldown runs for up to 15 seconds after it is triggered.
                        // When it reaches 15, or when it isn't triggered, the flag and the count
                        // are both cleared.
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15f)
                        {
                            failSafe.FailsafeCooldown += dt;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0f;
                        }

                        // The flags must be fresh before the landing logic below reads them.
                        DetectCollision();

                        // Landing grace period. pieceHold builds up while the piece rests on
                        // something, and frames with a left or right press add nothing to it. Once
                        // pieceHold passes 0.3 seconds, the landing cue plays and holdCollision is
                        // set, so the next frame locks the piece.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            if (pieceHold <= .3f)
                            {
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
                                    pieceHold += dt;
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
                            // Falls a fixed 1/60 of a row per update, not scaled by dt, so at 60
                            // updates a second the piece falls one row per second.
                            piece.positionRow += 1 / 60.0f;
                        }

                        dropTime += dt;

                        // The grid pipeline runs once dropTime passes 1/12 of a second. The order
                        // matters: gravity first, then the settle check, and only then square
                        // detection and the processing steps that read the result.
                        if (dropTime > 1.0f / 12.0f)
                        {
                            DropPieces();
                            CheckSwap();

                            // Set when a piece locks, so new squares get timers on the first tick
                            // after it is written into the grid.
                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }

                            Linkers();

                            // A value of -1 means the failsafe has no piece to break.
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

                            // A started piece or gem animation takes over this tick, and the
                            // explosion search waits until it ends.
                            if (animatePiece || animateGem)
                            {
                                AnimationState = Animation.Piece;
                                animationStarted = true;
                            }
                            else
                            {
                                FindExplosions();

                                if (explosionFound)
                                {
                                    gemDropped = false;

                                    // Gem and FindMaxValue number the exploding groups. DropGem
                                    // then tries to shift each group down by one row.
                                    Gem();

                                    int numberOfGems = FindMaxValue();

                                    DropGem(numberOfGems);

                                    // The chain advances only on a tick where no group moved and
                                    // the board has settled. chainMult grows by half each step,
                                    // from 1 to 1.5 to 2.25, and MaxChain keeps the longest chain.
                                    if (!gemDropped)
                                    {
                                        CheckSwap();

                                        if (isSwapped)
                                        {
                                            explosionFound = false;
                                            // While timerDefault is 0, WriteGemsToGrid gives any
                                            // newly timed cell a timer of 0. Draw skips such cells
                                            // in its plain-cell loop, and the settle check below
                                            // waits while any timer is 0. timerDefault goes back
                                            // to 5 before ResetTimer syncs squares.
                                            timerDefault = 0;

                                            chainMult *= 1.5f;
                                            chain++;
                                            if (chain > MaxChain)
                                            {
                                                MaxChain = chain;
                                            }

                                            ResetGems();
                                            WriteGemsToGrid();
                                            ResetAttackTimer();
                                            ResetTimer();
                                            timerDefault = 5;
                                        }
                                    }

                                    // The gem counter and drop grid are reset on every tick that
                                    // found an explosion, whether or not a group moved.
                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }

                                // The board is settled, nothing is exploding and a locked piece is
                                // waiting. Any cell with a timer of 0 postpones the next piece
                                // until a later tick.
                                if (!explosionFound && isSwapped && holdPiece)
                                {
                                    for (int row = 0; row < GridHeight; row++)
                                    {
                                        for (int col = 0; col < GridWidth; col++)
                                        {
                                            if (timerGrid[row, col] == 0)
                                            {
                                                goto skip;
                                            }
                                        }
                                    }

                                    // HoldGemOnSplit can set splitHold and call IncrementTimer, so
                                    // the zero-timer check is repeated straight after it.
                                    if (!splitHold)
                                    {
                                        HoldGemOnSplit();

                                        if (splitHold)
                                        {
                                            for (int row = 0; row < GridHeight; row++)
                                            {
                                                for (int col = 0; col < GridWidth; col++)
                                                {
                                                    if (timerGrid[row, col] == 0)
                                                    {
                                                        goto skip;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (!failSafe.FailsafeEnabled && splitHold)
                                    {
                                        // If any pieces were broken, the freeze they earn is added
                                        // once and every count is cleared. For example, a freeze
                                        // of 2 pauses the enemy timer for about two seconds.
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

                                        // The one-time scripted event. Lightning and wood are
                                        // written first, so the square rescan that follows leaves
                                        // those cells out. explosionFound stops CheckSwap from
                                        // rescanning. holdPiece stays true, so this settle path
                                        // runs again after the tree animation, this time taking
                                        // the else branch.
                                        if (animationTimer >= .1f && !animationTriggered)
                                        {
                                            SetLightning2();

                                            animationTriggered = true;
                                            explosionFound = true;
                                            ResetGems();
                                            WriteGemsToGrid();
                                            ResetAttackTimer();
                                            // The Tree block further down in this same Update call
                                            // starts the animation at once.
                                            AnimationState = Animation.Tree;
                                            SetWood2();
                                            woodOn = true;
                                            animationStarted = true;
                                        }
                                        else
                                        {
                                            // No win and no game over means the next piece becomes
                                            // current and the hold is released.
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
                                        piece.MoveFailsafeToCurrent();
                                        holdPiece = false;
                                        failSafe.FailsafeEnabled = false;
                                    }
                                }
                            }

                        // Target of both zero-timer jumps. dropTime is reset only when no
                        // animation started, so after an animation the pipeline runs again on its
                        // first free frame.
                        skip:

                            if (!animationStarted)
                            {
                                dropTime = 0;
                            }
                        }

                        // The lightning sprite steps through frames from 0 to
                        // lightningFrameCount-1 on a millisecond interval and then wraps. The cue
                        // plays only once, guarded by lightningPlayed.
                        if (lightningOn && !animationStarted)
                        {
                            lightningTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                            lightningDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            if (!lightningPlayed)
                            {
                                AudioManager.PlayCue("Lightning");
                                lightningPlayed = true;
                            }

                            if (lightningTimer > lightningInterval)
                            {
                                currentFrame++;

                                if (currentFrame > lightningFrameCount - 1)
                                {
                                    currentFrame = 0;
                                }

                                lightningTimer = 0;
                            }

                            // Frames sit side by side in one row of the sheet. For example, frame
                            // 3 with a 64-pixel sprite width starts at x = 192.
                            sourceRect = new Rectangle((currentFrame * spriteWidth), 0, spriteWidth, spriteHeight);
                        }
                    }

                    // The tree animation advances on woodInterval in milliseconds. When it moves
                    // past its last frame, the pipeline resumes, squares are recomputed around the
                    // new wood and lightning, and lightningOn is set. woodCurrentFrame is not
                    // reset to 0.
                    if (AnimationState == Animation.Tree)
                    {
                        woodTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (!treePlayed)
                        {
                            AudioManager.PlayCue("Tree2");
                            treePlayed = true;
                        }

                        if (woodTimer > woodInterval)
                        {
                            woodCurrentFrame++;

                            if (woodCurrentFrame > woodFrameCount2 - 1)
                            {
                                AnimationState = Animation.None;
                                ResetGems();
                                WriteGemsToGrid();
                                ResetAttackTimer();
                                lightningOn = true;
                                treePlayed = false;
                            }

                            woodTimer = 0;
                        }

                        // The wood sheet holds six frames per row, and the row is the frame number
                        // divided by six. For example, frame 8 is column 2 of row 1, giving x = 2
                        // × width and y = height.
                        if (woodCurrentFrame < 6)
                        {
                            woodSourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth2, 0, woodSpriteWidth2, woodSpriteHeight2);
                        }
                        else if (woodCurrentFrame >= 6 && woodCurrentFrame < 12)
                        {
                            woodSourceRect = new Rectangle((woodCurrentFrame - 6) * woodSpriteWidth2, woodSpriteHeight2, woodSpriteWidth2, woodSpriteHeight2);
                        }
                        else if (woodCurrentFrame >= 12 && woodCurrentFrame < 18)
                        {
                            woodSourceRect = new Rectangle((woodCurrentFrame - 12) * woodSpriteWidth2, (woodSpriteHeight2 * 2), woodSpriteWidth2, woodSpriteHeight2);
                        }
                        else if (woodCurrentFrame >= 18)
                        {
                            woodSourceRect = new Rectangle((woodCurrentFrame - 18) * woodSpriteWidth2, (woodSpriteHeight2 * 3), woodSpriteWidth2, woodSpriteHeight2);
                        }
                    }
                }
                // The base screen updates on every frame while the game isn't over, even when this
                // screen is inactive or paused by an animation.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // First pass: static art, then the active piece. The two strip draws repaint the area
            // above the board's top edge, 280 pixels wide at x = 500, covering any part of the
            // piece drawn there.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            piece.Draw(this, gameTime);

            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24),
                     new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16),
                     new Rectangle(16, 0, 280, 16), Color.White);

            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    // Only unmarked settled cells with a nonzero timer are drawn here. Cells
                    // marked as squares are handled by GemAnimation.
                    if (gridSize[i, j] != -1 && timerGrid[i, j] != 0 && gemState[i, j] == 0)
                    {
                        Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);

                        // The cell value indexes pieceTextures directly, so every non-empty value
                        // must be a valid texture index.
                        spriteBatch.Draw(pieceTextures[gridSize[i, j]], pos, Color.White);
                    }
                }
            }

            GemAnimation(gameTime, spriteBatch);

            // The top strips are painted again so that gems above the board's top edge are covered
            // as well.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24),
                     new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16),
                     new Rectangle(16, 0, 280, 16), Color.White);

            // The batch ends before base.Draw, which draws between the two passes. The second
            // batch then puts lightning, wood and text above it.
            spriteBatch.End();

            base.Draw(gameTime);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            if (lightningOn)
            {
                for (int row = 0; row < GridHeight; row++)
                {
                    for (int col = 0; col < GridWidth; col++)
                    {
                        // Every lightning cell shows the same current frame, sized to the sprite
                        // rather than to the grid cell.
                        if (lightningGrid[row, col] == 1)
                        {
                            Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);
                            destRect = new Rectangle((int)pos.X, (int)pos.Y, spriteWidth, spriteHeight);

                            spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, Color.White);
                        }
                    }
                }

                if (AnimationState == Animation.None || AnimationState == Animation.Piece)
                {
                    // Once the tree animation has finished and lightning is on, the wood sprite
                    // stays on screen at cell (11,0), 15 pixels higher, drawn with its last source
                    // rectangle.
                    if (woodCurrentFrame != 0)
                    {
                        Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0, -15);
                        destRect = new Rectangle((int)pos.X, (int)pos.Y, woodSpriteWidth2, woodSpriteHeight2);

                        spriteBatch.Draw(woodSpriteSheet2, destRect, woodSourceRect, Color.White);
                    }
                }
            }

            if (AnimationState == Animation.Tree)
            {
                Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0, -15);
                destRect = new Rectangle((int)pos.X, (int)pos.Y, woodSpriteWidth2, woodSpriteHeight2);

                spriteBatch.Draw(woodSpriteSheet2, destRect, woodSourceRect, Color.White);
            }

            // The text is measured at the same 0.5833333 scale it is drawn at, then centered on a
            // 1280-pixel width. For example, a measured width of 240 scales to 140, giving x =
            // 570.
            Vector2 textWidth = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * .5833333f;


            // Two black copies offset by one pixel up-left and down-right form an outline behind
            // the white text.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280f - textWidth.X) / 2 - 1, 599),
                Color.Black, 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280f - textWidth.X) / 2 + 1, 601),
                Color.Black, 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280f - textWidth.X) / 2, 600),
            Color.White, 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0);
            // With NonPremultiplied blending, alpha 128 draws the second font at about half
            // opacity over the white text.
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280f - textWidth.X) / 2, 600),
                new Color(255, 255, 255, 128), 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
