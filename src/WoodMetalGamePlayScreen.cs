/*
 * Runs one stage of a falling-piece gem puzzle in which wood and lightning attacks change the
 * board. The constructor scales the stage's bar requirements and freeze timers, LoadContent
 * fetches the stage art, and Update drives each frame. Update settles the falling piece with
 * DetectCollision and writes it into the grid. Every twelfth of a second it then drops loose gems,
 * marks same-kind 2x2 squares as held through WriteGemsToGrid and ResetTimer, and resolves
 * explosions with DropGem until CheckSwap reports the grid settled. woodGrid and lightningGrid are
 * shared masks: a 1 in woodGrid blocks movement, and a 1 in either keeps a cell out of squares;
 * reaching a tier fills both with fixed patterns, and each is re-initialized after twenty seconds.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Acupwnture
{
    /// <summary>
    /// Works on the grid arrays inherited from GamePlayScreen, where gridSize holds a gem kind or
    /// -1 for an empty cell. The overrides below add the woodGrid test to each free-cell check.
    /// </summary>
    class WoodMetalGamePlayScreen : GamePlayScreen
    {
        /// <summary>
        /// Records which first-tier lightning pattern SetLightning1 picked: 0 or 1, since
        /// Random.Next(0, 2) excludes its upper bound.
        /// </summary>
        private int firstLightningAttack;

        public WoodMetalGamePlayScreen()
        {
            // Each requirement is scaled first by the difficulty modifier and then by the stage
            // modifier, so with modifiers 1.5 and 2 the first entry becomes 110 * 1.5 * 2 = 330.
            bars.stageRequirements = new[]{110f, 50f, 30f, 90f, 30f};
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.difficultyModifier;
            }

            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.stageModifier;
            }

            // These are per-stage timer multipliers, matched by index with stageRequirements and
            // scaled by the freeze timer modifier. With a modifier of 2, the first entry becomes
            // 3.5.
            bars.timerModifer = new[] {1.75f, 1f, .5f, 1.5f, .5f};

            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] *= StageData.freezeTimerModifier;
            }

            // A single Random is kept for SetLightning1's pattern choice. The two grid
            // initializers run here, before any Update, because the collision, square and drop
            // methods index woodGrid and lightningGrid on every step.
            randomizer = new Random();
            InitializeLightningGrid();
            InitializeWoodGrid();
        }

        public override void LoadContent()
        {
            var content = ScreenManager.Game.Content;
            var viewport = ScreenManager.GraphicsDevice.Viewport;
            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WoodMetalBackground");
            // Anchors the background to the bottom-right corner of the viewport. A 1280x720
            // viewport and a 1200x700 texture put it at (80, 20).
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);
            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WoodMetalGrid");
            // Centers the grid using integer division, so an odd leftover rounds down: (1280 -
            // 301) / 2 gives 489.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);
            // There are two wood sheets, one for each attack tier, and Draw chooses between them
            // by tier.
            woodSpriteSheet1 = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/WoodAttack1");
            woodSpriteSheet2 = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/WoodAttack2");
            lightningSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/LightningAttack");
            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextWoodMetal");
            // base.LoadContent runs last, after the stage-specific textures are assigned.
            base.LoadContent();
        }

        /// <summary>
        /// Recomputes the piece's five blocking flags every frame by walking its 3x3 shape table.
        /// The rotation flags test only the Center cell of the shape the piece would have after
        /// turning. The move and landing flags test every Center or Attached cell of the current
        /// shape. A cell blocks when gridSize holds anything but -1 or woodGrid holds 1; lightning
        /// cells never block. The flags are cleared first so a block from an earlier frame cannot
        /// linger, and Update reads BottomCollision right after this call.
        /// </summary>
        protected override void DetectCollision()
        {
            piece.RightCollision = false;
            piece.LeftCollision = false;
            piece.BottomCollision = false;
            piece.CcwRotation = false;
            piece.CwRotation = false;

            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    //CW Rotation Collision Detection
                    int newStateCw = (piece.State + 1) % 4;
                    // The clockwise state wraps with modulo 4, so state 3 turns into state 0.
                    int pieceWCw, pieceHCw;
                    float crCw;
                    // Only the Center cell of the rotated shape is tested. A turn is refused only
                    // when that one cell would land off the board, inside a gem or inside wood.
                    if (Piece.PieceData[newStateCw, r, c] == (int)Piece.PieceValues.Center)
                    {
                        pieceHCw = (int)piece.positionRow + r;
                        pieceWCw = (int)piece.positionCol + c;
                        crCw = piece.positionRow + r;

                        // Any target outside the grid blocks the turn. The array reads in the else
                        // branch are reached only for cells inside the bounds.
                        if (pieceHCw < 0 || pieceHCw >= GridHeight || pieceWCw < 0 || pieceWCw >= GridWidth)
                        {
                            piece.CwRotation = true;
                        }
                        else
                        {
                            // positionRow is fractional while the piece falls. At 4.3 with r = 0,
                            // the whole row is 4 and 4.3 > 4, so the cell also overlaps row 5, and
                            // that row is tested too.
                            if (pieceHCw < GridHeight - 1 && crCw > pieceHCw)
                            {
                                if (gridSize[pieceHCw + 1, pieceWCw] != -1 || woodGrid[pieceHCw + 1, pieceWCw] == 1)
                                {
                                    piece.CwRotation = true;
                                }
                            }

                            // Inside the bounds pieceHCw is at most the last row, but crCw can
                            // still lie past it, for example 16.5 on a 17-row grid. Such a turn is
                            // refused.
                            if (crCw > GridHeight - 1)
                            {
                                piece.CwRotation = true;
                            }

                            // The target cell itself must hold neither a gem nor wood.
                            if (gridSize[pieceHCw, pieceWCw] != -1 || woodGrid[pieceHCw, pieceWCw] == 1)
                            {
                                piece.CwRotation = true;
                            }
                        }
                    }

                    //CCW Rotation Collision Detection
                    int newStateCcw = (piece.State + 3) % 4;
                    // Adding 3 instead of subtracting 1 keeps the modulo non-negative: state 0
                    // becomes 3 and state 2 becomes 1.
                    int pieceWCcw, pieceHCcw;
                    float crCcw;
                    // Runs the same three tests as the clockwise case on the counter-clockwise
                    // shape, writing CcwRotation instead.
                    if (Piece.PieceData[newStateCcw, r, c] == (int)Piece.PieceValues.Center)
                    {
                        pieceHCcw = (int)piece.positionRow + r;
                        pieceWCcw = (int)piece.positionCol + c;
                        crCcw = piece.positionRow + r;

                        if (pieceHCcw < 0 || pieceHCcw >= GridHeight || pieceWCcw < 0 || pieceWCcw >= GridWidth)
                        {
                            piece.CcwRotation = true;
                        }
                        else
                        {
                            if (pieceHCcw < GridHeight - 1 && crCcw > pieceHCcw)
                            {
                                if (gridSize[pieceHCcw + 1, pieceWCcw] != -1 || woodGrid[pieceHCcw + 1, pieceWCcw] == 1)
                                {
                                    piece.CcwRotation = true;
                                }
                            }

                            if (crCcw > GridHeight - 1)
                            {
                                piece.CcwRotation = true;
                            }

                            if (gridSize[pieceHCcw, pieceWCcw] != -1 || woodGrid[pieceHCcw, pieceWCcw] == 1)
                            {
                                piece.CcwRotation = true;
                            }
                        }
                    }


                    //Normal Collision Detection
                    if (Piece.PieceData[piece.State, r, c] == (int)Piece.PieceValues.Center || Piece.PieceData[piece.State, r, c] == (int)Piece.PieceValues.Attached)
                    {
                        // Every occupied cell of the current shape takes part. pieceH and pieceW
                        // give its whole grid cell, and cr gives its exact fractional row.
                        int pieceH = (int)piece.positionRow + r;
                        int pieceW = (int)piece.positionCol + c;
                        float cr = piece.positionRow + r;
                        // Let f = cr - pieceH. The sideways checks test the row below only when f
                        // > 0.1 and the same row only when f < 0.9. At f = 0.5 both rows are
                        // tested, and at f = 0 only the same row is.
                        float gemThreshold = .1f;
                        // Resting on the last row, or on a gem or wood directly below, sets
                        // BottomCollision. Update then starts its landing grace period.
                        if (pieceH == GridHeight - 1)
                        {
                            piece.BottomCollision = true;
                        }
                        if (pieceH < GridHeight - 1)
                        {
                            if (gridSize[pieceH + 1, pieceW] != -1 || woodGrid[pieceH + 1, pieceW] == 1)
                            {
                                piece.BottomCollision = true;
                            }
                        }
                        // The left wall blocks leftward moves.
                        if (pieceW == 0)
                        {
                            piece.LeftCollision = true;
                        }
                        // The below-left cell matters only once the piece has sunk more than 0.1
                        // into the next row.
                        if (pieceH < GridHeight - 1 && cr - pieceH > gemThreshold && pieceW > 0)
                        {
                            if (gridSize[pieceH + 1, pieceW - 1] != -1 || woodGrid[pieceH + 1, pieceW - 1] == 1)
                            {
                                piece.LeftCollision = true;
                            }
                        }
                        // The same-row cell to the left is skipped once the piece is more than 0.9
                        // into the next row.
                        if (1 - (cr - pieceH) > gemThreshold && pieceW > 0)
                        {
                            if (gridSize[pieceH, pieceW - 1] != -1 || woodGrid[pieceH, pieceW - 1] == 1)
                            {
                                piece.LeftCollision = true;
                            }
                        }
                        // The right side mirrors the left: first the wall, then below-right and
                        // same-row right, with the same 0.1 threshold.
                        if (pieceW == GridWidth - 1)
                        {
                            piece.RightCollision = true;
                        }
                        if (pieceH < GridHeight - 1 && cr - pieceH > gemThreshold && pieceW < GridWidth - 1)
                        {
                            if (gridSize[pieceH + 1, pieceW + 1] != -1 || woodGrid[pieceH + 1, pieceW + 1] == 1)
                            {
                                piece.RightCollision = true;
                            }
                        }
                        if (1 - (cr - pieceH) > gemThreshold && pieceW < GridWidth - 1)
                        {
                            if (gridSize[pieceH, pieceW + 1] != -1 || woodGrid[pieceH, pieceW + 1] == 1)
                            {
                                piece.RightCollision = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Checks the grid for gems of the same kind that form a square, skipping cells covered by lightning or wood.
        ///     Marks those gems as held and gives them the default timer if they have none.
        /// </summary>
        protected override void WriteGemsToGrid()
        {
            // The first pass anchors each 2x2 block at its top-left cell, and the three later
            // passes anchor it at the top-right, bottom-left and bottom-right. A kind qualifies
            // only if it is not -1 and is below 6. A held cell, or one whose timer is not -1,
            // keeps its current timer, so repeated calls never restart a running countdown.
            for (int row = 0; row < GridHeight - 1; row++)
            {
                for (int col = 0; col < GridWidth - 1; col++)
                {
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 && gridSize[row, col] == gridSize[row, col + 1] && gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row + 1, col + 1] && lightningGrid[row, col] != 1 &&
                        lightningGrid[row, col + 1] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row + 1, col + 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row, col + 1] != 1 && woodGrid[row + 1, col] != 1 && woodGrid[row + 1, col + 1] != 1)
                    {
                        // Each of the four cells is handled on its own. A cell shared with a
                        // square found earlier is already held and is left untouched.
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

            // This pass anchors at the top-right: the block spans the anchor column and the column
            // to its left, scanned from the right edge.
            for (int row = 0; row < GridHeight - 1; row++)
            {
                for (int col = GridWidth - 1; col > 0; col--)
                {
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 && gridSize[row, col] == gridSize[row, col - 1] && gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row + 1, col - 1] && lightningGrid[row, col] != 1 &&
                        lightningGrid[row, col - 1] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row + 1, col - 1] != 1 &&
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

            // This pass anchors at the bottom-left: the block spans the anchor row and the row
            // above it, scanned from the bottom.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                for (int col = 0; col < GridWidth - 1; col++)
                {
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 && gridSize[row, col] == gridSize[row, col + 1] && gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row - 1, col + 1] && lightningGrid[row, col] != 1 &&
                        lightningGrid[row, col + 1] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row - 1, col + 1] != 1 &&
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

            // This pass anchors at the bottom-right: the block extends up and to the left of the
            // anchor.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                for (int col = GridWidth - 1; col > 0; col--)
                {
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 && gridSize[row, col] == gridSize[row, col - 1] && gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row - 1, col - 1] && lightningGrid[row, col] != 1 &&
                        lightningGrid[row, col - 1] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row - 1, col - 1] != 1 &&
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
        ///     Resets gems that are apart of the same square, set them to the timer default in order to keep
        ///     them flashing together whether they are overriden by each other or played seperately.
        /// </summary>
        protected override void ResetTimer()
        {
            // Where a held anchor cell already shows timerDefault and its 2x2 block is one kind
            // free of lightning and wood, the other three cells get timerDefault too. In this
            // first pass, an updated cell below or to the right becomes a later anchor if it is
            // held, so the value travels down and right through overlapping squares. The later
            // passes carry it down-left, up-right and up-left. Update also calls this while
            // timerDefault is 0, which spreads zeros instead.
            for (int row = 0; row < GridHeight - 1; row++)
            {
                for (int col = 0; col < GridWidth - 1; col++)
                {
                    // This condition has no -1 or below-6 test. Only the anchor's gemState must be
                    // 1; the other three cells' states are not read.
                    if (timerGrid[row, col] == timerDefault && gridSize[row, col] == gridSize[row + 1, col] && gridSize[row, col] == gridSize[row, col + 1]
                        && gridSize[row, col] == gridSize[row + 1, col + 1] && lightningGrid[row, col] != 1 && lightningGrid[row + 1, col] != 1 &&
                        lightningGrid[row, col + 1] != 1 && lightningGrid[row + 1, col + 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row + 1, col] != 1 && woodGrid[row, col + 1] != 1 && woodGrid[row + 1, col + 1] != 1 &&
                        gemState[row, col] == 1)
                    {
                        timerGrid[row + 1, col] = timerDefault;
                        timerGrid[row, col + 1] = timerDefault;
                        timerGrid[row + 1, col + 1] = timerDefault;
                    }
                }
            }

            // Anchors at the top-right, spreading the timer down and to the left.
            for (int row = 0; row < GridHeight - 1; row++)
            {
                for (int col = GridWidth - 1; col > 0; col--)
                {
                    if (timerGrid[row, col] == timerDefault && gridSize[row, col] == gridSize[row + 1, col] && gridSize[row, col] == gridSize[row, col - 1]
                        && gridSize[row, col] == gridSize[row + 1, col - 1] && lightningGrid[row, col] != 1 && lightningGrid[row + 1, col] != 1 &&
                        lightningGrid[row, col - 1] != 1 && lightningGrid[row + 1, col - 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row + 1, col] != 1 && woodGrid[row, col - 1] != 1 && woodGrid[row + 1, col - 1] != 1 &&
                        gemState[row, col] == 1)
                    {
                        timerGrid[row + 1, col] = timerDefault;
                        timerGrid[row, col - 1] = timerDefault;
                        timerGrid[row + 1, col - 1] = timerDefault;
                    }
                }
            }

            // Anchors at the bottom-left, spreading the timer up and to the right.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                for (int col = 0; col < GridWidth - 1; col++)
                {
                    if (timerGrid[row, col] == timerDefault && gridSize[row, col] == gridSize[row - 1, col] && gridSize[row, col] == gridSize[row, col + 1]
                        && gridSize[row, col] == gridSize[row - 1, col + 1] && lightningGrid[row, col] != 1 && lightningGrid[row - 1, col] != 1 &&
                        lightningGrid[row, col + 1] != 1 && lightningGrid[row - 1, col + 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row - 1, col] != 1 && woodGrid[row, col + 1] != 1 && woodGrid[row - 1, col + 1] != 1 &&
                        gemState[row, col] == 1)
                    {
                        timerGrid[row - 1, col] = timerDefault;
                        timerGrid[row, col + 1] = timerDefault;
                        timerGrid[row - 1, col + 1] = timerDefault;
                    }
                }
            }

            // Anchors at the bottom-right, spreading the timer up and to the left.
            for (int row = GridHeight - 1; row > 0; row--)
            {
                for (int col = GridWidth - 1; col > 0; col--)
                {
                    if (timerGrid[row, col] == timerDefault && gridSize[row, col] == gridSize[row - 1, col] && gridSize[row, col] == gridSize[row, col - 1]
                        && gridSize[row, col] == gridSize[row - 1, col - 1] && lightningGrid[row, col] != 1 && lightningGrid[row - 1, col] != 1 &&
                        lightningGrid[row, col - 1] != 1 && lightningGrid[row - 1, col - 1] != 1 &&
                        woodGrid[row, col] != 1 && woodGrid[row - 1, col] != 1 && woodGrid[row, col - 1] != 1 && woodGrid[row - 1, col - 1] != 1 &&
                        gemState[row, col] == 1)
                    {
                        timerGrid[row - 1, col] = timerDefault;
                        timerGrid[row, col - 1] = timerDefault;
                        timerGrid[row - 1, col - 1] = timerDefault;
                    }
                }
            }
        }

        /// <summary>
        ///     Drop pieces that are on the grid and have no gem, piece or wood beneath them. Gems that are held
        ///     are skipped.
        /// </summary>
        protected override void DropPieces()
        {
            // The scan starts at the second-to-last row and moves upward, so the lowest gems move
            // first. Each call moves a gem down at most one cell.
            for (int row = GridHeight - 2; row >= 0; row--)
            {
                for (int col = GridWidth - 1; col >= 0; col--)
                {
                    // A gem falls only if it is not held, the cell below is empty, and that cell
                    // is not wood. Lightning does not stop it.
                    if (gridSize[row, col] != -1 && gemState[row, col] == 0 && gridSize[row + 1, col] == -1 && woodGrid[row + 1, col] != 1)
                    {
                        // Only gridSize is swapped; gemState and timerGrid stay where they are.
                        // DropGem, by contrast, moves all four grids together.
                        int val = gridSize[row, col];
                        gridSize[row, col] = gridSize[row + 1, col];
                        gridSize[row + 1, col] = val;
                    }
                }
            }
        }

        /// <summary>
        ///     Checks the grid to determine if there will be a gem dropped this iteration or not. Sets isSwapped to
        ///     false if a gem is to be dropped next update and true if not; once settled, writes the gems and resets their timers.
        /// </summary>
        protected override void CheckSwap()
        {
            // Uses the same falling test as DropPieces, so it reports whether the next DropPieces
            // call would move anything. The first movable gem sets isSwapped to false and returns
            // at once, skipping the square write below. isSwapped ends true only when the whole
            // scan finds nothing.
            for (int row = GridHeight - 2; row >= 0; row--)
            {
                for (int col = GridWidth - 1; col >= 0; col--)
                {
                    if (gridSize[row, col] != -1 && gemState[row, col] == 0 && gridSize[row + 1, col] == -1 && woodGrid[row + 1, col] != 1)
                    {
                        isSwapped = false;
                        return;
                    }
                    isSwapped = true;
                }
            }
            // While explosionFound is true, squares are not written here. The chain-end block in
            // Update rebuilds them instead once the explosion phase is over.
            if(isSwapped && !explosionFound)
            {
                WriteGemsToGrid();
                ResetTimer();
            }
        }

        /// <summary>
        ///     If split hold is false, checks whether any gem is still falling. If so, sets the timer default to 6;
        ///     otherwise sets it to 5, sets split hold to true and increments the timers.
        /// </summary>
        protected override void HoldGemOnSplit()
        {
            // This falling test requires the wood cell below to be exactly 0. While anything can
            // still fall, timerDefault is 6 and splitHold stays false, so Update calls this again
            // on later settled steps. Once nothing falls, timerDefault becomes 5 and splitHold is
            // set, which keeps the body from running again until Update clears splitHold at the
            // next placement.
            if (!splitHold)
            {
                for (int row = GridHeight - 2; row >= 0; row--)
                {
                    for (int col = GridWidth - 1; col >= 0; col--)
                    {
                        if (gridSize[row, col] != -1 && gemState[row, col] == 0 && gridSize[row + 1, col] == -1 && woodGrid[row + 1, col] == 0)
                        {
                            timerDefault = 6;
                            return;
                        }
                    }
                }
                timerDefault = 5;
                splitHold = true;
                // IncrementTimer runs once each time splitHold goes from false to true.
                IncrementTimer();
            }
        }

        /// <summary>
        ///     For each gem group in the gemDropGrid, moves the whole group down one row if every gem of the group
        ///     has room to fall.
        /// </summary>
        /// <param name="numberOfGems">Total number of gems that need a drop</param>
        protected override void DropGem(int numberOfGems)
        {
            // Groups in gemDropGrid are numbered 1 to numberOfGems. Each group moves as one rigid
            // body, at most one row per call, and a count of 0 runs nothing.
            for (int gemDropCounter = 1; gemDropCounter <= numberOfGems; gemDropCounter++)
            {
                // totalDrops counts the group's cells in rows 0 to GridHeight - 2, and numberBelow
                // counts those of them that have room. The group moves only when the two counts
                // are equal and positive.
                int numberBelow = 0;
                int totalDrops = 0;
                for (int row = 0; row < GridHeight - 1; row++)
                {
                    for (int col = 0; col < GridWidth; col++)
                    {
                        if (gemDropGrid[row, col] == gemDropCounter)
                        {
                            totalDrops++;
                            // A cell has room when the cell below is empty or belongs to the same
                            // group (since that partner moves too) and is not wood. The continue
                            // keeps the check below from counting the same cell twice.
                            if (gemDropGrid[row + 1, col] == gemDropGrid[row, col] || gridSize[row + 1, col] == -1)
                            {
                                if (woodGrid[row + 1, col] != 1 && row != GridHeight - 2)
                                {
                                    numberBelow++;
                                    continue;
                                }
                            }
                            // On the second-to-last row the partner exception does not apply. The
                            // cell below, on the last row, must be empty and free of wood.
                            if (row == GridHeight - 2 && gridSize[row + 1, col] == -1 && woodGrid[row + 1, col] != 1)
                            {
                                numberBelow++;
                            }
                        }
                    }
                }

                // Moving bottom-up keeps the group intact. For a vertical pair in rows 5 and 6
                // over an empty row 7, row 6 moves to 7 first, then row 5 moves into the emptied
                // row 6. Scanning top-down, row 5 would swap with its own partner.
                for (int row = GridHeight - 2; row >= 0; row--)
                {
                    for (int col = GridWidth - 1; col >= 0; col--)
                    {
                        if (gemDropGrid[row, col] == gemDropCounter && numberBelow > 0 && totalDrops > 0 && numberBelow == totalDrops)
                        {
                            // The four grids are swapped together so a gem keeps its timer, group
                            // and held state. gemDropped tells Update that the explosion phase is
                            // still moving gems.
                            int val = gridSize[row, col];
                            gridSize[row, col] = gridSize[row + 1, col];
                            gridSize[row + 1, col] = val;

                            int timer = timerGrid[row, col];
                            timerGrid[row, col] = timerGrid[row + 1, col];
                            timerGrid[row + 1, col] = timer;

                            int gemDrop = gemDropGrid[row, col];
                            gemDropGrid[row, col] = gemDropGrid[row + 1, col];
                            gemDropGrid[row + 1, col] = gemDrop;

                            int state = gemState[row, col];
                            gemState[row, col] = gemState[row + 1, col];
                            gemState[row + 1, col] = state;
                            gemDropped = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the timer to -1 for every cell whose gemState is 0, whether it holds a gem or is
        /// empty, so only held cells keep a countdown. Update runs this right after WriteGemsToGrid
        /// whenever the held squares are rebuilt.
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
        /// While any cell's timer is exactly 0, Update holds back the freeze, the attacks and the
        /// next piece. The chain-end block creates such zeros by writing squares while timerDefault
        /// is 0.
        /// </summary>
        private bool IsAnyTimerAtZero()
        {
            for (int row = 0; row < GridHeight; row++)
            {
                for (int col = 0; col < GridWidth; col++)
                {
                    if (timerGrid[row, col] == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lightning cells are only flagged here. Draw shows them while lightningOn is set, and
        /// they keep gems out of squares. The fixed indexes need at least 14 rows and 7 columns.
        /// </summary>
        private void SetLightning1()
        {
            // Picks one of the two six-cell patterns below with equal odds.
            firstLightningAttack = randomizer.Next(0, 2);
            if (firstLightningAttack == 0)
            {
                lightningGrid[10, 0] = 1;
                lightningGrid[11, 0] = 1;
                lightningGrid[11, 1] = 1;
                lightningGrid[12, 1] = 1;
                lightningGrid[12, 2] = 1;
                lightningGrid[13, 2] = 1;
            }

            if (firstLightningAttack == 1)
            {
                lightningGrid[9, 6] = 1;
                lightningGrid[10, 5] = 1;
                lightningGrid[10, 6] = 1;
                lightningGrid[11, 4] = 1;
                lightningGrid[11, 5] = 1;
                lightningGrid[12, 4] = 1;
            }
        }

        /// <summary>
        /// Second-tier lightning uses one fixed twelve-cell pattern with no random choice.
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
            lightningGrid[11, 4] = 1;
            lightningGrid[12, 4] = 1;
            lightningGrid[12, 5] = 1;
            lightningGrid[13, 5] = 1;
            lightningGrid[13, 6] = 1;
        }

        /// <summary>
        /// Wood cells block falling gems, piece moves and squares until the wood timer in Update
        /// re-initializes woodGrid. Row index 16 needs a grid of at least 17 rows.
        /// </summary>
        private void SetWood1()
        {
            woodGrid[13, 3] = 1;
            woodGrid[14, 3] = 1;
            woodGrid[15, 3] = 1;
            woodGrid[16, 3] = 1;
            woodGrid[14, 2] = 1;
            woodGrid[13, 4] = 1;
        }

        /// <summary>
        /// Second-tier wood sets eleven cells: a column at index 3 from row 11 to 16, with side
        /// cells on rows 12 and 14.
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
            // Once gameOver is set, all of this is skipped, including base.Update.
            if (!gameOver)
            {
                // The bars fill at the start. BarRoll runs on every fifth call (counter 0 to 4),
                // fifteen times, so the fill takes 75 calls. It runs even when the screen is not
                // active.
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

                if (IsActive)
                {
                    if (!musicQueued)
                    {
                        //Adds a short delay before queueing the music.
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // After 0.2 seconds of active time, the three tracks are pushed in the
                        // order three, two, one, and musicQueued stops any repeat.
                        if (musicTimer > .2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("DualWoodThree");
                            AudioManager.PushMusic("DualWoodTwo");
                            AudioManager.PushMusic("DualWoodOne");
                            musicTimer = 0;
                        }
                    }
                    // Board logic runs only when no animation is playing. The Tree and Done blocks
                    // below advance the wood animation instead.
                    if (AnimationState == Animation.None)
                    {
                        //Processes the timerGrid, if gem is on 0 in the timerGrid, turn it into a Hold gem
                        float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // animationStarted marks a frame in which an animation began. In that
                        // frame dropTime is not reset, and the wood and lightning timers do not
                        // advance.
                        bool animationStarted = false;
                        ConvertFreeze();
                        // While freeze time remains, the enemy timer stops and the freeze counts
                        // down in whole seconds. The time past each second is dropped: second at
                        // 1.016 goes back to 0, not 0.016.
                        if (timerFreeze == 0)
                        {
                            enemyTimer += elapsed;
                        }
                        else if (timerFreeze > 0)
                        {
                            second += elapsed;
                            if (second >= 1)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }
                        failSafe.FailsafeTimer += elapsed;
                        // The failsafe cooldown counts up while triggered. The first frame at or
                        // past 15 seconds, or any frame without a trigger, clears both the trigger
                        // and the cooldown.
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15f)
                        {
                            failSafe.FailsafeCooldown += elapsed;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }

                        // The collision flags must be fresh before the landing logic below reads
                        // them.
                        DetectCollision();
                        //Stops input pieces that have bottom collision
                        //BottomCollision: Freezes the piece in place.
                        //HardBottomCollision: Stops input pieces from being falling that are already frozen in place.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            // Landing takes two stages. Touching down opens a 0.3-second grace
                            // period, in which frames with a left or right move add nothing to
                            // pieceHold. When the period runs out, holdCollision is set and the
                            // cue plays, and the next frame with the piece still down writes it
                            // into the grid.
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
                        else if (piece.BottomCollision && holdCollision || piece.HardBottomCollision)
                        {
                            // && binds tighter than ||, so this branch runs when the piece is down
                            // with holdCollision set, or whenever HardBottomCollision is set. The
                            // piece is written and the chain counters reset. holdPiece keeps the
                            // next piece back until the grid settles.
                            setTimer = true;
                            chainMult = 1; //Temporary Chain Mult Setter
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
                            // The piece falls 1/60 of a row per frame, which is one row per second
                            // at 60 updates a second.
                            piece.positionRow += .016666668f; //Dropping input piece
                        }

                        dropTime += elapsed; //Timer for gem dropping

                        // Grid steps run once dropTime passes 1/12 second, so loose gems fall
                        // about twelve rows a second.
                        if (dropTime > .083333336f)
                        {
                            DropPieces(); //Smaller Piece Dropping
                            CheckSwap();
                            // setTimer is raised when a piece is written. It makes the first step
                            // after placement mark squares even while other gems are still
                            // falling.
                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }
                            Linkers();

                            pieceToBreak = FailsafePieceToBreak();
                            // A value of -1 means there is no piece for the failsafe to break.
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
                            // While a piece or gem animation runs, explosions and attacks wait.
                            // Because dropTime is not reset, the step runs again on the first
                            // frame back in the None state.
                            if (animatePiece || animateGem)
                            {
                                AnimationState = Animation.Piece;
                                animationStarted = true;
                            }
                            else
                            {
                                FindExplosions();

                                //When explodables are found, this begins the explosion sequence in the grid
                                if (explosionFound)
                                {
                                    //Sets all gems through the drop method to their respective positions
                                    gemDropped = false;
                                    Gem();
                                    // FindMaxValue supplies the highest group number, which
                                    // DropGem walks through from 1 upward.
                                    int numberOfGems = FindMaxValue();
                                    DropGem(numberOfGems);

                                    //Checks to see if a gem was dropped to exit out of the explosionFound state
                                    if (!gemDropped)
                                    {
                                        // The explosion phase ends only when DropGem moved nothing
                                        // and CheckSwap finds nothing else to fall.
                                        CheckSwap();
                                        if (isSwapped)
                                        {
                                            explosionFound = false;
                                            // While timerDefault is 0, free cells of newly marked
                                            // squares get timer 0, and ResetTimer spreads that
                                            // zero over each square before the default returns to
                                            // 5. chainMult grows by half on each link: 1, then
                                            // 1.5, then 2.25.
                                            timerDefault = 0;
                                            chainMult = chainMult * 1.5f;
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
                                    //Resets variables and clears the grid for the next explosion and drop check.
                                    gemCounter = 0;

                                    // The drop grid and gemCounter are reset after every explosion
                                    // step, whether or not the phase ended.
                                    InitializeDropGrid();
                                }
                                // Once the grid has settled after a placed piece, this block
                                // decides the freeze, the attacks and the next piece, but only
                                // while no timer sits at 0.
                                if (!explosionFound && isSwapped && holdPiece)
                                {
                                    bool timerAtZero = IsAnyTimerAtZero();

                                    if (!timerAtZero && !splitHold)
                                    {
                                        // If HoldGemOnSplit has just set splitHold, it also ran
                                        // IncrementTimer, so the zero check is repeated.
                                        HoldGemOnSplit();
                                        if (splitHold)
                                        {
                                            timerAtZero = IsAnyTimerAtZero();
                                        }
                                    }

                                    if (!timerAtZero)
                                    {
                                        if (!failSafe.FailsafeEnabled && splitHold)
                                        {
                                            // Broken pieces turn into freeze time once. At the
                                            // first positive count, CalculateFreeze adds to
                                            // timerFreeze and every count is zeroed.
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

                                            // Each tier fires its attack once, guarded by
                                            // attackTriggered1 or attackTriggered2. Raising
                                            // explosionFound makes the next steps run the drop
                                            // phase over the new board, and the Tree animation
                                            // begins. holdPiece stays true, so the next piece
                                            // waits.
                                            if (tierOne && !attackTriggered1)
                                            {
                                                // Lightning is set before the squares are rebuilt,
                                                // so lightning cells drop out of them. The wood
                                                // pattern is set after that rebuild.
                                                SetLightning1();
                                                attackTriggered1 = true;
                                                explosionFound = true;
                                                ResetGems();
                                                WriteGemsToGrid();
                                                ResetAttackTimer();
                                                AnimationState = Animation.Tree;
                                                SetWood1();
                                                woodOn = true;
                                                animationStarted = true;
                                            }
                                            else if (tierTwo && !attackTriggered2)
                                            {
                                                SetLightning2();
                                                attackTriggered2 = true;
                                                explosionFound = true;
                                                ResetGems();
                                                WriteGemsToGrid();
                                                ResetAttackTimer();
                                                AnimationState = Animation.Tree;
                                                SetWood2();
                                                woodOn = true;
                                                animationStarted = true;
                                            }

                                            else
                                            {
                                                // With no attack pending, the round either ends
                                                // through WinCondition or GameOver, or the next
                                                // piece is loaded.
                                                WinCondition();
                                                if (!winCondition)
                                                {
                                                    GameOver();
                                                }
                                                if (!gameOver)
                                                {
                                                    ChainAmount();
                                                    piece.MoveToCurrent(); //Loads the next piece after all explodables are found.
                                                    holdPiece = false;
                                                }
                                            }
                                        }
                                        else if (failSafe.FailsafeEnabled && splitHold)
                                        {
                                            // A failsafe piece replaces the normal next piece for
                                            // one turn, and FailsafeEnabled is cleared.
                                            piece.MoveFailsafeToCurrent(); //Loads the next piece after all explodables are found.
                                            holdPiece = false;
                                            failSafe.FailsafeEnabled = false;
                                        }
                                    }
                                }
                                if (!animationStarted)
                                {
                                    // dropTime restarts only after a step that began no animation.
                                    // Otherwise the next frame in the None state runs a step
                                    // straight away.
                                    dropTime = 0; //Reset gem drop timer
                                }
                            }
                        }
                        if (!animationStarted)
                        {
                            // The wood and lightning durations count only in unanimated frames, so
                            // time spent in animations adds nothing.
                            if (woodOn)
                            {
                                woodDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                // After 20 seconds the wood is removed. The Done state plays the
                                // tree animation backwards, woodGrid is re-initialized, squares
                                // are rewritten, and explosionFound lets the next steps drop gems
                                // the wood had held up.
                                if (woodDurationTimer >= 20)
                                {
                                    woodDurationTimer = 0;
                                    woodOn = false;
                                    AnimationState = Animation.Done;
                                    InitializeWoodGrid();
                                    WriteGemsToGrid();
                                    explosionFound = true;
                                }
                            }
                            if (lightningOn)
                            {
                                lightningDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                if (!lightningPlayed)
                                {
                                    AudioManager.PlayCue("Lightning");
                                    lightningPlayed = true;
                                }
                                // Lightning ends after 20 seconds. Clearing lightningPlayed lets
                                // the cue sound again the next time lightning turns on.
                                if (lightningDurationTimer >= 20)
                                {
                                    lightningOn = false;
                                    lightningDurationTimer = 0;
                                    lightningPlayed = false;
                                    InitializeLightningGrid();
                                }
                                lightningTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                                // Frames advance every lightningInterval milliseconds and wrap
                                // after lightningFrameCount. sourceRect takes the frame along a
                                // single row, so frame 3 starts at x = 3 * spriteWidth.
                                if (lightningTimer > lightningInterval)
                                {
                                    currentFrame++;
                                    if (currentFrame > lightningFrameCount - 1)
                                    {
                                        currentFrame = 0;
                                    }
                                    lightningTimer = 0f;
                                }
                                sourceRect = new Rectangle(currentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                            }
                        }
                    }
                    if (AnimationState == Animation.Tree)
                    {
                        // The tree animation is timed in milliseconds, unlike the second-based
                        // timers above.
                        woodTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        // Tier one alone plays Tree1 and both tiers play Tree2, each once per
                        // animation through treePlayed.
                        if (tierOne && !tierTwo)
                        {
                            if (!treePlayed)
                            {
                                AudioManager.PlayCue("Tree1");
                                treePlayed = true;
                            }
                        }
                        else if (tierOne && tierTwo && !treePlayed)
                        {
                            AudioManager.PlayCue("Tree2");
                            treePlayed = true;
                        }
                        // Each woodInterval the frame moves on. Past the last frame, the state
                        // returns to None, the squares are rebuilt with wood and lightning in
                        // place, and lightning switches on. woodCurrentFrame is left one past the
                        // last frame, and Done later counts down from there.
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
                                    lightningOn = true;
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
                                    lightningOn = true;
                                    treePlayed = false;
                                }
                            }
                            woodTimer = 0f;
                        }
                        if (tierOne && !tierTwo)
                        {

                            // Sheet one holds rows of eight frames. Frames 0 to 7 use the top row
                            // and later frames the second, so frame 10 is column 2 at y =
                            // woodSpriteHeight1.
                            if (woodCurrentFrame < 8)
                            {
                                woodSourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth1, 0, woodSpriteWidth1, woodSpriteHeight1);
                            }
                            else if (woodCurrentFrame >= 8)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 8) * woodSpriteWidth1, woodSpriteHeight1, woodSpriteWidth1, woodSpriteHeight1);
                            }
                        }
                        if (tierOne && tierTwo && !tierThree)
                        {
                            // Sheet two holds four rows of six frames, so frame 14 is column 2 of
                            // the third row, at y = 2 * woodSpriteHeight2.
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
                                woodSourceRect = new Rectangle((woodCurrentFrame - 12) * woodSpriteWidth2, woodSpriteHeight2 * 2, woodSpriteWidth2, woodSpriteHeight2);
                            }
                            else if (woodCurrentFrame >= 18)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 18) * woodSpriteWidth2, woodSpriteHeight2 * 3, woodSpriteWidth2, woodSpriteHeight2);
                            }
                        }
                    }
                    // Done plays the animation backwards, one frame per interval, and returns to
                    // None when the frame reaches 0. The source rectangles are picked the same way
                    // as above.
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
                        if (tierOne && !tierTwo)
                        {
                            if (woodCurrentFrame < 8)
                            {
                                woodSourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth1, 0, woodSpriteWidth1, woodSpriteHeight1);
                            }
                            else if (woodCurrentFrame >= 8)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 8) * woodSpriteWidth1, woodSpriteHeight1, woodSpriteWidth1, woodSpriteHeight1);
                            }
                        }
                        if (tierOne && tierTwo && !tierThree)
                        {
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
                                woodSourceRect = new Rectangle((woodCurrentFrame - 12) * woodSpriteWidth2, woodSpriteHeight2 * 2, woodSpriteWidth2, woodSpriteHeight2);
                            }
                            else if (woodCurrentFrame >= 18)
                            {
                                woodSourceRect = new Rectangle((woodCurrentFrame - 18) * woodSpriteWidth2, woodSpriteHeight2 * 3, woodSpriteWidth2, woodSpriteHeight2);
                            }
                        }
                    }
                }
                

                // base.Update runs after this screen's own logic each frame.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Deferred sorting draws in call order, so each later Draw paints over the earlier
            // ones.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);
            piece.Draw(this, gameTime);

            // These two strips at the top of the screen are repainted from the background and grid
            // textures after the piece, and again after the gems, hiding anything drawn there.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            for (int row = 0; row < GridHeight; row++)
            {
                for (int col = 0; col < GridWidth; col++)
                {
                    // Only loose gems are drawn here. Empty cells, held cells and cells with a
                    // zero timer are skipped, and GemAnimation runs next.
                    if (gridSize[row, col] != -1 && timerGrid[row, col] != 0 && gemState[row, col] == 0)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);
                        spriteBatch.Draw(pieceTextures[gridSize[row, col]], position, Color.White);
                    }
                }
            }

            GemAnimation(gameTime, spriteBatch);

            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            // The batch is closed before base.Draw and reopened after it, so the base drawing lies
            // between the board and the overlays below.
            spriteBatch.End();

            base.Draw(gameTime);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            if (lightningOn)
            {
                //Draws lightning Gems
                for (int row = 0; row < GridHeight; row++)
                {
                    for (int col = 0; col < GridWidth; col++)
                    {
                        if (lightningGrid[row, col] == 1)
                        {
                            Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);
                            destRect = new Rectangle((int)position.X, (int)position.Y, spriteWidth, spriteHeight);
                            // Lightning shows at full opacity before 16 seconds, then fades by 51
                            // alpha per second (255 / 5 in integer math). At 18 seconds alpha is
                            // 255 - 2 * 51 = 153, and at 20, when Update ends the lightning, it is
                            // 51.
                            if (lightningDurationTimer > 0 && lightningDurationTimer < 16)
                            {
                                spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, Color.White);
                            }
                            else
                            {
                                spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, new Color(255, 255, 255, (int)(255 - ((lightningDurationTimer - 16) * (255 / 5)))));
                            }
                        }
                    }
                }
                // Outside the Tree and Done states, the wood sprite stays on screen at its current
                // frame only while lightning is on and the frame is not 0.
                if (AnimationState == Animation.None || AnimationState == Animation.Piece)
                {
                    if (woodCurrentFrame != 0)
                    {
                        if (tierOne && !tierTwo)
                        {
                            // The tier-one sprite is anchored at cell (13, 2) and raised 10
                            // pixels; the tier-two sprite at (11, 0), raised 15.
                            Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(13, 2) + new Vector2(0, -10);
                            destRect = new Rectangle((int)position.X, (int)position.Y, woodSpriteWidth1, woodSpriteHeight1);
                            spriteBatch.Draw(woodSpriteSheet1, destRect, woodSourceRect, Color.White);
                        }
                        if (tierOne && tierTwo && !tierThree)
                        {
                            Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0, -15);
                            destRect = new Rectangle((int)position.X, (int)position.Y, woodSpriteWidth2, woodSpriteHeight2);
                            spriteBatch.Draw(woodSpriteSheet2, destRect, woodSourceRect, Color.White);
                        }
                    }
                }
            }
            
            // During the grow and retract animations, the sprite is drawn whether or not lightning
            // is on.
            if (AnimationState == Animation.Tree || AnimationState == Animation.Done)
            {
                if (tierOne && !tierTwo)
                {
                    Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(13, 2) + new Vector2(0, -10);
                    destRect = new Rectangle((int)position.X, (int)position.Y, woodSpriteWidth1, woodSpriteHeight1);
                    spriteBatch.Draw(woodSpriteSheet1, destRect, woodSourceRect, Color.White);
                }
                if (tierOne && tierTwo)
                {
                    Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0, -15);
                    destRect = new Rectangle((int)position.X, (int)position.Y, woodSpriteWidth2, woodSpriteHeight2);
                    spriteBatch.Draw(woodSpriteSheet2, destRect, woodSourceRect, Color.White);
                }
            }

            // The chain text is measured at the 0.5833333 scale it is drawn with and centered on a
            // 1280-pixel width, so a scaled width of 140 gives x = 570. Two black copies offset
            // one pixel up-left and one pixel down-right outline a white copy, and a
            // half-transparent copy in the second font goes on top.
            Vector2 textSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * .5833333f;
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280f - textSize.X) / 2 - 1, 599),
                   Color.Black, 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280f - textSize.X) / 2 + 1, 601),
                Color.Black, 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280f - textSize.X) / 2, 600),
                Color.White, 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280f - textSize.X) / 2, 600),
                new Color((byte)255, (byte)255, (byte)255, (byte)128), 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0.0f);

            spriteBatch.End();
        }
    }
}
