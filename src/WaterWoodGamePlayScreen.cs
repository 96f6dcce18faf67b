/*
 * Runs one stage of a falling-piece gem puzzle in which the opponent attacks with a wooden barrier
 * on fixed cells or a 4x4 ice block that breaks after repeated hits. Update drives each frame: it
 * moves the falling piece, and on a drop tick runs the grid passes in order: gravity, settle
 * check, square marking, timer spreading, explosions, freeze, score and attacks. The grids
 * gridSize, gemState, timerGrid, gemDropGrid and woodGrid belong to the base screen and share
 * [row, column] indices, and a woodGrid value of 1 blocks movement and matching just like a solid
 * cell. AnimationState and goto labels decide which part of Update runs in a frame, and Draw
 * renders the board, ice and wood from that same state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Acupwnture
{
    /// <summary>
    /// Level screen whose opponent alternates two attacks: a wooden barrier that blocks fixed grid
    /// cells and a 4x4 ice block that cracks after repeated hits. Grid cells are read as
    /// gridSize[row, column] throughout.
    /// </summary>
    class WaterWoodGamePlayScreen : GamePlayScreen
    {
        #region WoodVariables
        /// <summary>
        /// Sprite sheet for the wood barrier; Update cuts sourceRect from it using the frame count
        /// and frame size below.
        /// </summary>
        Texture2D woodSpriteSheet2;
        /// <summary>
        /// 24 frames laid out six to a sheet row over four rows, so frame n comes from column n -
        /// 6*(n/6) and row n/6; frame 14, for example, sits at x = 100, y = 150.
        /// </summary>
        int woodFrameCount2 = 24;
        int woodSpriteWidth2 = 50;
        int woodSpriteHeight2 = 75;  
        #endregion
        #region IceVariables
        /// <summary>
        /// Ice images for breakCounter1 values 0, 1 and 2. With breakCounterMax at 3, Draw picks
        /// none of them once the count reaches 3.
        /// </summary>
        Texture2D iceAttack2a;
        Texture2D iceAttack2b;
        Texture2D iceAttack2c;
        /// <summary>
        /// Pixel drop of the falling ice during the Ice animation. It grows by 5 each update until
        /// it reaches endLocation.Y, then goes back to 0.
        /// </summary>
        int iceCounter = 0;
        #endregion
        /// <summary>
        /// Crack count in breakCounter1 at which IceExplode starts the break animation; the
        /// constructor sets it to 3.
        /// </summary>
        int breakCounterMax;

        /// <summary>
        /// attackTriggered1 and attackTriggered2 latch the tier-one and tier-two attacks, so each
        /// fires at most once per screen.
        /// </summary>
        bool attackTriggered1;
        bool attackTriggered2;
        bool attackTriggered3;

        /// <summary>
        /// True while the wood barrier is up. Update counts woodDurationTimer only while this is
        /// set, and Draw keeps showing the raised wood frame.
        /// </summary>
        Boolean woodOn;
        /// <summary>
        /// One Random per screen, so repeated Next calls draw from one sequence; FindIcePosition
        /// uses it to pick the ice side.
        /// </summary>
        System.Random randomizer;
        /// <summary>
        /// Makes AttackSequence run once, before the first attack, so the same firstAttack value
        /// decides the order for both tiers.
        /// </summary>
        Boolean randomized;
        /// <summary>
        /// 0 selects the left band (columns 0-3), 1 selects the band that starts at column 3.
        /// </summary>
        int attackLocation1;
        /// <summary>
        /// Pixel offset of the ice's top-left cell, as returned by Piece.GridCoordinates. (0,0)
        /// tells FindIcePosition that no fallback has been written yet, and WriteIceToGrid divides
        /// by 40 to turn it back into a cell.
        /// </summary>
        Vector2 endLocation;

        /// <summary>
        /// The base constructor runs first; this one then replaces the stage tuning arrays and
        /// resets the attack state.
        /// </summary>
        public WaterWoodGamePlayScreen() : base()
        {
            breakCounterMax = 3;
            // Each requirement is scaled by both the difficulty and stage modifiers; with both at
            // 1.5, the first entry becomes 80 × 1.5 × 1.5 = 180.
            bars.stageRequirements = new float[] { 80f, 40f, 40f, 30f, 80f };
            for (int i = 0; i < bars.stageRequirements.Length; i++)
                bars.stageRequirements[i] *= StageData.difficultyModifier;
            for (int i = 0; i < bars.stageRequirements.Length; i++)
                bars.stageRequirements[i] *= StageData.stageModifier;
            // Timer modifiers are scaled only by the freeze timer modifier, entry by entry; with a
            // modifier of 2, they become 3, 2, 2, 1, 3.
            bars.timerModifer = new float[] { 1.5f, 1f, 1f, 0.5f, 1.5f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
                bars.timerModifer[i] *= StageData.freezeTimerModifier;

            attackTriggered1 = false;
            attackTriggered2 = false;
            attackTriggered3 = false;
            woodOn = false;
            randomized = false;
            // Seeded from the clock by the parameterless constructor, so the ice side varies from
            // run to run.
            randomizer = new System.Random();

            // Starts at zero so the first FindIcePosition call can write its fallback row.
            endLocation = new Vector2(0, 0);
        }

        /// <summary>
        /// Loads the stage's textures and positions the background and grid from the viewport
        /// before handing on to base.LoadContent.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/WaterWoodBackground");
            // Aligns the background with the bottom-right corner of the viewport; a texture larger
            // than the viewport gets a negative position and is cropped at the top-left.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width,
                viewport.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/WaterWoodGrid");
            // Centres the grid with integer division, so an odd leftover pixel is dropped; a
            // 1280-wide viewport and a 300-wide grid give x = 490.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2,
                (viewport.Height - gridTexture.Height) / 2);

            nextBoxTexture = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/NextWood");

            woodSpriteSheet2 = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/WoodAttack2");
            // All three ice stages are loaded here, so Draw can switch images by crack count
            // without loading anything during play.
            iceAttack2a = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2a");
            iceAttack2b = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2b");
            iceAttack2c = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2c");

            base.LoadContent();
        }

        /// <summary>
        /// Recomputes the falling piece's five collision flags from its 3x3 local cells. For every
        /// cell it tests three shapes: the next clockwise state, the next counter-clockwise state
        /// and the current state. The first two decide whether rotation is blocked, and the current
        /// one decides bottom, left and right contact. A wood cell counts as occupied exactly like
        /// a gem.
        /// </summary>
        protected override void DetectCollision()
        {
            #region Collision Detection
            //Reset locals
            piece.RightCollision = false;
            // The loops below only ever set flags to true, so clearing them first stops a contact
            // from an earlier frame sticking after the piece has moved away.
            piece.LeftCollision = false;
            piece.BottomCollision = false;
            piece.CcwRotation = false;
            piece.CwRotation = false;


            //Loop through the current piece's local array
            for (int k = 0; k < 3; k++)
            {
                for (int i = 0; i < 3; i++)
                {
                    #region CW Rotation Detection
                    //Check rotated CW part of the local array
                    int cwState = ((piece.State + 1) % 4);
                    // (State + 1) % 4 is the next clockwise state, wrapping 3 back to 0. Only
                    // cells equal to Center in that shape are tested here.
                    if (Piece.PieceData[cwState, k, i] == (int)Piece.PieceValues.Center)
                    {
                        //Convert the index of the local array cell to its equivalent grid array
                        int gridRow = (int)piece.positionRow + k;
                        int gridCol = (int)piece.positionCol + i;
                        // gridRow truncates the fractional position and floatRow keeps it;
                        // positionRow 7.4 with k = 1 gives gridRow 8 and floatRow 8.4.
                        float floatRow = piece.positionRow + k;

                        //Logic for CW rotation wall collision
                        if (gridRow < 0 || gridRow >= GridHeight || gridCol < 0 || gridCol >= GridWidth)
                        {
                            // A Center cell that would land outside the grid on any side blocks
                            // clockwise rotation.
                            piece.CwRotation = true;
                        }
                        else
                        {
                            //Logic for CW rotation set collision
                            if (gridRow < GridHeight - 1 && (floatRow > (float)gridRow))
                            {
                                // When the piece sits between rows (floatRow 8.4 with gridRow 8),
                                // it also overlaps row 9, so an occupied or wooden cell there
                                // blocks the rotation too.
                                if (gridSize[gridRow + 1, gridCol] != -1 || woodGrid[gridRow + 1, gridCol] == 1)
                                {
                                    piece.CwRotation = true;
                                }
                            }
                            // Covers a cell in the last row that has already sunk past it, where
                            // there is no row below for the previous test to read.
                            if ((floatRow > (float)GridHeight - 1))
                            {
                                piece.CwRotation = true;
                            }
                            // The target cell itself being occupied or wooden blocks the rotation.
                            if (gridSize[gridRow, gridCol] != -1 || woodGrid[gridRow, gridCol] == 1)
                            {
                                piece.CwRotation = true;
                            }
                        }
                    }
                    #endregion
                    #region CCW Rotation Detection
                    //Check the part of the piece data that will be rotated CCW
                    int ccwState = ((piece.State + 3) % 4);
                    // (State + 3) % 4 steps one state counter-clockwise without going negative;
                    // State 0 gives 3.
                    if (Piece.PieceData[ccwState, k, i] == (int)Piece.PieceValues.Center)
                    {
                        //Convert the index of the local array cell to its equivalent grid array
                        int gridRow = (int)piece.positionRow + k;
                        int gridCol = (int)piece.positionCol + i;
                        float floatRow = piece.positionRow + k;

                        //Logic for counter-clockwise rotation wall collision
                        if (gridRow < 0 || gridRow >= GridHeight || gridCol < 0 || gridCol >= GridWidth)
                        {
                            // Same wall, overlap and occupancy rules as the clockwise check,
                            // applied to the counter-clockwise shape.
                            piece.CcwRotation = true;
                        }
                        else
                        {
                            //check set collisions
                            if (gridRow < GridHeight - 1 && (floatRow > (float)gridRow))
                            {
                                if (gridSize[gridRow + 1, gridCol] != -1 || woodGrid[gridRow + 1, gridCol] == 1)
                                {
                                    piece.CcwRotation = true;
                                }
                            }
                            if ((floatRow > (float)GridHeight - 1))
                            {
                                piece.CcwRotation = true;
                            }
                            if (gridSize[gridRow, gridCol] != -1 || woodGrid[gridRow, gridCol] == 1)
                            {
                                piece.CcwRotation = true;
                            }
                        }
                    }
                    #endregion
                    #region Gravity Detection
                    //check the actual piece
                    //if the current piece state has a 1 or 2 at this cell
                    if (Piece.PieceData[piece.State, k, i] == (int)Piece.PieceValues.Center || Piece.PieceData[piece.State, k, i] == (int)Piece.PieceValues.Attached)
                    {
                        // Both Center and Attached cells of the current shape take part in landing
                        // and side contact.
                        int gridRow = (int)piece.positionRow + k;
                        int gridCol = (int)piece.positionCol + i;
                        float floatRow = piece.positionRow + k;

                        //tolerance for floatRow to differ from gridRow before having to detect collision on the leftBottom or rightBottom corners
                        float floatAllowance = 0.1f;

                        //Logic for bottom collision
                        if (gridRow == GridHeight - 1)
                            piece.BottomCollision = true;
                        // Bottom contact comes from the cell directly below whatever the fraction,
                        // so a piece touching a gem or wood is held from its first frame of
                        // contact.
                        if (gridRow < GridHeight - 1)
                        {
                            if (gridSize[gridRow + 1, gridCol] != -1 || woodGrid[gridRow + 1,gridCol] == 1)
                                piece.BottomCollision = true;
                            //when the floatRow becomes larger than grid allowance, checks below to check direction
                        }
                        // Column 0 is the left wall.
                        if (gridCol == 0)
                        {
                            piece.LeftCollision = true;
                        }
                        //if past the floatAllowance to the left, check collision
                        if (gridRow < GridHeight - 1 && (floatRow - gridRow) > floatAllowance && gridCol > 0)
                        {
                            // Once the piece has sunk more than 0.1 of a row it also overlaps the
                            // row below, so the lower-left cell counts; floatRow 8.3 at column 2
                            // checks [9, 1].
                            if (gridSize[gridRow + 1, gridCol - 1] != -1 || woodGrid[gridRow + 1, gridCol - 1] == 1)
                                piece.LeftCollision = true;
                        }
                        // While the piece is less than 0.9 of the way down (1 - fraction > 0.1),
                        // it still overlaps its own row, so the left neighbour there counts. At
                        // fraction 0.95 only the lower-left cell is checked.
                        if ((1 - (floatRow - gridRow)) > floatAllowance && gridCol > 0)
                        {
                            if (gridSize[gridRow, gridCol - 1] != -1 || woodGrid[gridRow,gridCol - 1] == 1)
                                piece.LeftCollision = true;
                        }
                        //Logic for right collision
                        if (gridCol == GridWidth - 1)
                            piece.RightCollision = true;
                        // Mirror of the left tests: lower-right once past 0.1 of a row, with the
                        // last column as the right wall.
                        if (gridRow < GridHeight - 1 && (floatRow - gridRow) > floatAllowance && gridCol < GridWidth - 1)
                        {
                            if (gridSize[gridRow + 1, gridCol + 1] != -1 || woodGrid[gridRow + 1,gridCol + 1] == 1)
                                piece.RightCollision = true;
                        }
                        // Same-row right neighbour while the fraction is below 0.9.
                        if (1 - (floatRow - gridRow) > floatAllowance && gridCol < GridWidth - 1)
                        {
                            if (gridSize[gridRow, gridCol + 1] != -1 || woodGrid[gridRow, gridCol + 1] == 1)
                                piece.RightCollision = true;
                        }

                    }
                    #endregion
                }
            }
            #endregion
        }

        /// <summary>
        /// Marks each gem of every single-value, wood-free 2x2 block (gemState 1) and starts its
        /// timer at timerDefault if it had none (-1). Four passes anchor the block at its top-left,
        /// top-right, bottom-left and bottom-right corner. Each test reads only gridSize and
        /// woodGrid, and a cell is only changed while its gemState is 0, so a cell is marked once
        /// whichever pass finds it.
        /// </summary>
        protected override void WriteGemsToGrid()
        {
            #region BoxDetectionToDisplay
            //Check if there are 2x2 square matches
            for (int gridRow = 0; gridRow < GridHeight - 1; gridRow++)
            {
                // The loop stops one short of the last row and column, because the block reaches
                // into row + 1 and column + 1.
                for (int gridCol = 0; gridCol < GridWidth - 1; gridCol++)
                {
                    // Only non-empty cells with a value below 6 can match, so ice (10) never forms
                    // a square.
                    if (gridSize[gridRow, gridCol] != -1 && gridSize[gridRow, gridCol] < 6)
                    {
                        // All four cells must hold the same value and none may be wood; a block
                        // crossing the barrier is not a square.
                        if (gridSize[gridRow, gridCol] == gridSize[gridRow, gridCol + 1] && gridSize[gridRow, gridCol] == gridSize[gridRow + 1, gridCol] && gridSize[gridRow, gridCol] == gridSize[gridRow + 1, gridCol + 1] && woodGrid[gridRow,gridCol] != 1 && woodGrid[gridRow,gridCol + 1] != 1 && woodGrid[gridRow + 1,gridCol] != 1 && woodGrid[gridRow + 1,gridCol + 1] != 1)
                        {
                            // A new mark only starts a timer that was unset (-1), so a countdown
                            // already running on that cell is left as it is.
                            if (gemState[gridRow, gridCol] == 0)
                            {
                                gemState[gridRow, gridCol] = 1;
                                if (timerGrid[gridRow, gridCol] == -1)
                                    timerGrid[gridRow, gridCol] = timerDefault;
                            }
                            if (gemState[gridRow, gridCol + 1] == 0)
                            {
                                gemState[gridRow, gridCol + 1] = 1;
                                if (timerGrid[gridRow, gridCol + 1] == -1)
                                    timerGrid[gridRow, gridCol + 1] = timerDefault;
                            }
                            if (gemState[gridRow + 1, gridCol] == 0)
                            {
                                gemState[gridRow + 1, gridCol] = 1;
                                if (timerGrid[gridRow + 1, gridCol] == -1)
                                    timerGrid[gridRow + 1, gridCol] = timerDefault;
                            }
                            if (gemState[gridRow + 1, gridCol + 1] == 0)
                            {
                                gemState[gridRow + 1, gridCol + 1] = 1;
                                if (timerGrid[gridRow + 1, gridCol + 1] == -1)
                                    timerGrid[gridRow + 1, gridCol + 1] = timerDefault;
                            }

                        }
                    }
                }
            }
            //Check if there are 2x2 square matches BOTTTOM LEFT
            for (int gridRow = 0; gridRow < GridHeight - 1; gridRow++)
            {
                // Anchors at the top-right cell and looks left and down; the column runs down to 1
                // because column - 1 is read.
                for (int gridCol = GridWidth - 1; gridCol > 0; gridCol--)
                {
                    if (gridSize[gridRow, gridCol] != -1 && gridSize[gridRow, gridCol] < 6)
                    {
                        if (gridSize[gridRow, gridCol] == gridSize[gridRow, gridCol - 1] && gridSize[gridRow, gridCol] == gridSize[gridRow + 1, gridCol] && gridSize[gridRow, gridCol] == gridSize[gridRow + 1, gridCol - 1] && woodGrid[gridRow,gridCol] != 1 && woodGrid[gridRow,gridCol - 1] != 1 && woodGrid[gridRow + 1,gridCol] != 1 && woodGrid[gridRow + 1,gridCol - 1] != 1)
                        {
                            if (gemState[gridRow, gridCol] == 0)
                            {
                                gemState[gridRow, gridCol] = 1;
                                if (timerGrid[gridRow, gridCol] == -1)
                                    timerGrid[gridRow, gridCol] = timerDefault;
                            }
                            if (gemState[gridRow, gridCol - 1] == 0)
                            {
                                gemState[gridRow, gridCol - 1] = 1;
                                if (timerGrid[gridRow, gridCol - 1] == -1)
                                    timerGrid[gridRow, gridCol - 1] = timerDefault;
                            }
                            if (gemState[gridRow + 1, gridCol] == 0)
                            {
                                gemState[gridRow + 1, gridCol] = 1;
                                if (timerGrid[gridRow + 1, gridCol] == -1)
                                    timerGrid[gridRow + 1, gridCol] = timerDefault;
                            }
                            if (gemState[gridRow + 1, gridCol - 1] == 0)
                            {
                                gemState[gridRow + 1, gridCol - 1] = 1;
                                if (timerGrid[gridRow + 1, gridCol - 1] == -1)
                                    timerGrid[gridRow + 1, gridCol - 1] = timerDefault;
                            }
                        }
                    }
                }
            }
            //Check if there are 2x2 square matches BOTTOM RIGHT
            for (int gridRow = GridHeight - 1; gridRow > 0; gridRow--)
            {
                // Anchors at the bottom-left cell and looks up and right; the row runs down to 1
                // because row - 1 is read.
                for (int gridCol = 0; gridCol < GridWidth - 1; gridCol++)
                {
                    if (gridSize[gridRow, gridCol] != -1 && gridSize[gridRow, gridCol] < 6)
                    {
                        if (gridSize[gridRow, gridCol] == gridSize[gridRow, gridCol + 1] && gridSize[gridRow, gridCol] == gridSize[gridRow - 1, gridCol] && gridSize[gridRow, gridCol] == gridSize[gridRow - 1, gridCol + 1] && woodGrid[gridRow,gridCol] != 1 && woodGrid[gridRow,gridCol + 1] != 1 && woodGrid[gridRow - 1,gridCol] != 1 && woodGrid[gridRow - 1,gridCol + 1] != 1)
                        {
                            if (gemState[gridRow, gridCol] == 0)
                            {
                                gemState[gridRow, gridCol] = 1;
                                if (timerGrid[gridRow, gridCol] == -1)
                                    timerGrid[gridRow, gridCol] = timerDefault;
                            }
                            if (gemState[gridRow, gridCol + 1] == 0)
                            {
                                gemState[gridRow, gridCol + 1] = 1;
                                if (timerGrid[gridRow, gridCol + 1] == -1)
                                    timerGrid[gridRow, gridCol + 1] = timerDefault;
                            }
                            if (gemState[gridRow - 1, gridCol] == 0)
                            {
                                gemState[gridRow - 1, gridCol] = 1;
                                if (timerGrid[gridRow - 1, gridCol] == -1)
                                    timerGrid[gridRow - 1, gridCol] = timerDefault;
                            }
                            if (gemState[gridRow - 1, gridCol + 1] == 0)
                            {
                                gemState[gridRow - 1, gridCol + 1] = 1;
                                if (timerGrid[gridRow - 1, gridCol + 1] == -1)
                                    timerGrid[gridRow - 1, gridCol + 1] = timerDefault;
                            }
                        }
                    }
                }
            }
            //Check if there are 2x2 square matches BOTTTOM RIGHT
            for (int gridRow = GridHeight - 1; gridRow > 0; gridRow--)
            {
                // Anchors at the bottom-right cell and looks up and left.
                for (int gridCol = GridWidth - 1; gridCol > 0; gridCol--)
                {
                    if (gridSize[gridRow, gridCol] != -1 && gridSize[gridRow, gridCol] < 6)
                    {
                        if (gridSize[gridRow, gridCol] == gridSize[gridRow, gridCol - 1] && gridSize[gridRow, gridCol] == gridSize[gridRow - 1, gridCol] && gridSize[gridRow, gridCol] == gridSize[gridRow - 1, gridCol - 1] && woodGrid[gridRow,gridCol] != 1 && woodGrid[gridRow,gridCol - 1] != 1 && woodGrid[gridRow - 1,gridCol] != 1 && woodGrid[gridRow - 1,gridCol - 1] != 1)
                        {
                            if (gemState[gridRow, gridCol] == 0)
                            {
                                gemState[gridRow, gridCol] = 1;
                                if (timerGrid[gridRow, gridCol] == -1)
                                    timerGrid[gridRow, gridCol] = timerDefault;
                            }
                            if (gemState[gridRow, gridCol - 1] == 0)
                            {
                                gemState[gridRow, gridCol - 1] = 1;
                                if (timerGrid[gridRow, gridCol - 1] == -1)
                                    timerGrid[gridRow, gridCol - 1] = timerDefault;
                            }
                            if (gemState[gridRow - 1, gridCol] == 0)
                            {
                                gemState[gridRow - 1, gridCol] = 1;
                                if (timerGrid[gridRow - 1, gridCol] == -1)
                                    timerGrid[gridRow - 1, gridCol] = timerDefault;
                            }
                            if (gemState[gridRow - 1, gridCol - 1] == 0)
                            {
                                gemState[gridRow - 1, gridCol - 1] = 1;
                                if (timerGrid[gridRow - 1, gridCol - 1] == -1)
                                    timerGrid[gridRow - 1, gridCol - 1] = timerDefault;
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Brings every cell of a marked square back to timerDefault whenever one of its cells is
        /// already there, so the whole square counts down together. A cell set here can anchor a
        /// later check in the same or a later pass, so the value spreads through overlapping
        /// squares. Unlike WriteGemsToGrid, this overwrites timers that were already running.
        /// </summary>
        protected override void ResetTimer()
        {
            #region ResetTimerOnSquares
            for (int gridRow = 0; gridRow < GridHeight - 1; gridRow++)
            {
                for (int gridCol = 0; gridCol < GridWidth - 1; gridCol++)
                {
                    // Only an anchor whose timer already equals timerDefault can spread it, and
                    // only if the anchor is marked (gemState 1) and the block is wood-free.
                    if (timerGrid[gridRow, gridCol] == timerDefault)
                    {
                        //Check for squares
                        if (gridSize[gridRow, gridCol] == gridSize[gridRow + 1, gridCol] && gridSize[gridRow, gridCol] == gridSize[gridRow, gridCol + 1] && gridSize[gridRow, gridCol] == gridSize[gridRow + 1, gridCol + 1] && woodGrid[gridRow,gridCol] != 1 && woodGrid[gridRow + 1,gridCol] != 1 && woodGrid[gridRow,gridCol + 1] != 1 && woodGrid[gridRow + 1,gridCol + 1] != 1 && gemState[gridRow,gridCol] == 1)
                        {
                            // Example: with timerDefault 5, an anchor [4, 2] at 5 and a matching
                            // block, [5, 2], [4, 3] and [5, 3] all become 5 even if they had
                            // counted lower.
                            timerGrid[gridRow + 1, gridCol] = timerDefault;
                            timerGrid[gridRow, gridCol + 1] = timerDefault;
                            timerGrid[gridRow + 1, gridCol + 1] = timerDefault;
                        }
                    }
                }
            }
            //Check for squares BOTTOM LEFt
            for (int gridRow = 0; gridRow < GridHeight - 1; gridRow++)
            {
                // Anchors at the top-right cell and looks left and down.
                for (int gridCol = GridWidth - 1; gridCol > 0; gridCol--)
                {
                    if (timerGrid[gridRow, gridCol] == timerDefault)
                    {
                        //Check for squares
                        if (gridSize[gridRow, gridCol] == gridSize[gridRow + 1, gridCol] && gridSize[gridRow, gridCol] == gridSize[gridRow, gridCol - 1] && gridSize[gridRow, gridCol] == gridSize[gridRow + 1, gridCol - 1] && woodGrid[gridRow,gridCol] != 1 && woodGrid[gridRow + 1,gridCol] != 1 && woodGrid[gridRow,gridCol - 1] != 1 && woodGrid[gridRow + 1,gridCol - 1] != 1 && gemState[gridRow,gridCol] == 1)
                        {
                            timerGrid[gridRow + 1, gridCol] = timerDefault;
                            timerGrid[gridRow, gridCol - 1] = timerDefault;
                            timerGrid[gridRow + 1, gridCol - 1] = timerDefault;
                        }
                    }
                }
            }
            //Check for squares BOTTOM RIGHT
            for (int gridRow = GridHeight - 1; gridRow > 0; gridRow--)
            {
                // Anchors at the bottom-left cell and looks up and right.
                for (int gridCol = 0; gridCol < GridWidth - 1; gridCol++)
                {
                    if (timerGrid[gridRow, gridCol] == timerDefault)
                    {
                        //Check for squares
                        if (gridSize[gridRow, gridCol] == gridSize[gridRow - 1, gridCol] && gridSize[gridRow, gridCol] == gridSize[gridRow, gridCol + 1] && gridSize[gridRow, gridCol] == gridSize[gridRow - 1, gridCol + 1] && woodGrid[gridRow,gridCol] != 1 && woodGrid[gridRow - 1,gridCol] != 1 && woodGrid[gridRow,gridCol + 1] != 1 && woodGrid[gridRow - 1,gridCol + 1] != 1 && gemState[gridRow,gridCol] == 1)
                        {
                            timerGrid[gridRow - 1, gridCol] = timerDefault;
                            timerGrid[gridRow, gridCol + 1] = timerDefault;
                            timerGrid[gridRow - 1, gridCol + 1] = timerDefault;
                        }
                    }
                }
            }
            //Check for squares BOTTOM RIGHT
            for (int gridRow = GridHeight - 1; gridRow > 0; gridRow--)
            {
                // Anchors at the bottom-right cell and looks up and left.
                for (int gridCol = GridWidth - 1; gridCol > 0; gridCol--)
                {
                    if (timerGrid[gridRow, gridCol] == timerDefault)
                    {
                        //Check for squares
                        if (gridSize[gridRow, gridCol] == gridSize[gridRow - 1, gridCol] && gridSize[gridRow, gridCol] == gridSize[gridRow, gridCol - 1] && gridSize[gridRow, gridCol] == gridSize[gridRow - 1, gridCol - 1] && woodGrid[gridRow,gridCol] != 1 && woodGrid[gridRow - 1,gridCol] != 1 && woodGrid[gridRow,gridCol - 1] != 1 && woodGrid[gridRow - 1,gridCol - 1] != 1 && gemState[gridRow,gridCol] == 1)
                        {
                            timerGrid[gridRow - 1, gridCol] = timerDefault;
                            timerGrid[gridRow, gridCol - 1] = timerDefault;
                            timerGrid[gridRow - 1, gridCol - 1] = timerDefault;
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// One step of gravity for loose gems: each unmarked gem (gemState 0) drops one row if the
        /// cell below is empty and not wood. The scan starts at the second-to-last row and moves
        /// upward, so a gem moved into row + 1 is never visited again in the same call and falls at
        /// most one row per call. A gem above can still step into the cell just vacated, so a whole
        /// column moves down together.
        /// </summary>
        protected override void DropPieces()
        {
            #region GravityDetection
            for (int gridRow = GridHeight - 2; gridRow >= 0; gridRow--)
            {
                // Moves are only vertical, so the column order does not affect the result.
                for (int gridCol = GridWidth - 1; gridCol >= 0; gridCol -= 1)
                {
                    // Marked gems (gemState 1), including ice, stay in place and hold up the loose
                    // gems resting on them.
                    if (gridSize[gridRow, gridCol] != -1 && gemState[gridRow, gridCol] == 0) //first if/else(gem state)
                    {
                        if (gridSize[gridRow + 1, gridCol] == -1 && woodGrid[gridRow + 1,gridCol] != 1) //second if/else(falling gem)
                        {
                            // Swapping with the empty cell below moves the gem down and leaves -1
                            // behind.
                            int temp = gridSize[gridRow, gridCol];
                            gridSize[gridRow, gridCol] = gridSize[gridRow + 1, gridCol];
                            gridSize[gridRow + 1, gridCol] = temp;
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Sets isSwapped to false when any unmarked gem still has an empty, non-wood cell below
        /// it, and to true when nothing can fall. When the board has settled and no explosion is
        /// pending, it marks squares and spreads timers again, because gems that just landed may
        /// have formed new squares.
        /// </summary>
        protected override void CheckSwap()
        {
            #region SwapDetection
            bool gemFalling = false;
            // gemFalling ends the row loop once a falling gem is found; the break on its own would
            // only leave the column loop.
            for (int gridRow = GridHeight - 2; gridRow >= 0 && !gemFalling; gridRow--)
            {
                for (int gridCol = GridWidth - 1; gridCol >= 0; gridCol -= 1)
                {
                    if (gridSize[gridRow, gridCol] != -1 && gemState[gridRow, gridCol] == 0) //first if/else(gem state)
                    {
                        if (gridSize[gridRow + 1, gridCol] == -1 && woodGrid[gridRow + 1,gridCol] != 1) //second if/else(if swapped)
                        {
                            isSwapped = false;
                            gemFalling = true;
                            break;
                        }
                    }
                    // Runs for every cell visited without finding a fall. When a fall is found,
                    // the break skips this line and the outer loop stops, so the false value
                    // stays.
                    isSwapped = true;
                }
            }
            //Third if/else(trigger re-explosions)
            if (isSwapped == true && explosionFound == false)
            {
                // Marking runs before ResetTimer, because ResetTimer only spreads from cells that
                // are already marked.
                WriteGemsToGrid();
                ResetTimer();
            }
            #endregion
        }

        /// <summary>
        /// Runs only while splitHold is false. If any loose gem can still fall, it sets
        /// timerDefault to 6 and returns without changing splitHold, so Update calls it again on a
        /// later tick. Once nothing can fall, it sets timerDefault back to 5, sets splitHold and
        /// calls IncrementTimer.
        /// </summary>
        protected override void HoldGemOnSplit()
        {
            if(splitHold == false)
            {
                for (int gridRow = GridHeight - 2; gridRow >= 0; gridRow--)
                {
                    for (int gridCol = GridWidth - 1; gridCol >= 0; gridCol -= 1)
                    {
                        if (gridSize[gridRow, gridCol] != -1 && gemState[gridRow, gridCol] == 0) //first if/else(gem state)
                        {
                            // The cell below must be empty with a wood value of 0 for the gem to
                            // count as still falling.
                            if (gridSize[gridRow + 1, gridCol] == -1 && woodGrid[gridRow + 1, gridCol] == 0) //second if/else(if swapped)
                            {
                                // Returning here keeps splitHold false, which is the state Update
                                // checks before retrying.
                                timerDefault = 6;
                                return;
                            }
                        }
                    }
                }
                // Reached only after the whole grid has been checked without finding a falling
                // gem.
                timerDefault = 5;
                splitHold = true;
                IncrementTimer();
            }
        }

        /// <summary>
        /// Moves explosion groups down one row each, group numbers 1 through numberOfGems in turn.
        /// A group moves only if all of its cells can move: the first scan counts the group's cells
        /// and the cells with room below, and the second scan moves them only when the two counts
        /// are equal and non-zero. Example: a 2x2 group has 4 cells, and the top two always count
        /// because their same-group cells are below. If one bottom cell is blocked, 3 ≠ 4 and
        /// nothing moves. gemDropped tells Update that something moved this tick.
        /// </summary>
        protected override void DropGem(int numberOfGems)
        {
            #region DropExplosiveGemsOneRow
            //Drop explosions one row at a time
            for (int i = 1; i <= numberOfGems; i++)
            {
                // Both counters start fresh for each group number.
                int gemDropCounter = 0;
                int currentGemCounter = 0;

                //Loop through the gridSize array ignoring the bottom row, to check if explosions should drop
                for (int gridRow = 0; gridRow < GridHeight - 1; gridRow++)
                {
                    for (int gridCol = 0; gridCol < GridWidth; gridCol++)
                    {
                        if (gemDropGrid[gridRow, gridCol] == i)
                        {
                            // Every cell of group i counts here; the room check below decides
                            // whether it also counts as movable.
                            currentGemCounter++;
                            //if not empty space, not wood, not last row, and underneath is the same type, increment
                            if (((gemDropGrid[gridRow + 1, gridCol] == gemDropGrid[gridRow, gridCol]) || gridSize[gridRow + 1, gridCol] == -1) && (woodGrid[gridRow + 1, gridCol] != 1 && gridRow != GridHeight - 2))
                            {
                                // Above the second-to-last row, a cell can move when the cell
                                // below is empty or belongs to the same group (which moves with
                                // it), and is not wood.
                                gemDropCounter++;
                            }
                            // if on the second to last row, underneat of bottom row is  empty, and no wood, increment
                            else if (gridRow == GridHeight - 2 && gridSize[gridRow + 1, gridCol] == -1 && woodGrid[gridRow + 1, gridCol] != 1)
                            {
                                // On the second-to-last row only an empty, non-wood cell below
                                // counts, because a same-group cell in the bottom row could not
                                // move itself.
                                gemDropCounter++;
                            }
                        }
                    }
                }
                //Loop trough the array, ignoring the last row, to for-real check if explosions should drop
                for (int gridRow = GridHeight - 2; gridRow >= 0; gridRow -= 1)
                {
                    // The bottom-up scan moves lower cells first, so each upper cell steps into a
                    // spot just vacated. Moved cells land in rows already visited, so each cell
                    // moves only once per group.
                    for (int gridCol = GridWidth - 1; gridCol >= 0; gridCol -= 1)
                    {
                        //if not empty space, is the correct explsion number from gemDropGrid, and the gemCounter number does equal the gemDropCounter number
                        if (gemDropGrid[gridRow, gridCol] == i && gemDropCounter != 0 && currentGemCounter != 0 && gemDropCounter == currentGemCounter)
                        {
                            // If a moving group holds ice (10), checkIceDrop1 is set; Update later
                            // counts it as one crack.
                            if (gridSize[gridRow, gridCol] == 10)
                                checkIceDrop1 = true;

                            // The value, timer, group number and mark are swapped together, so all
                            // four grids stay aligned for the moved cell.
                            int temp = gridSize[gridRow, gridCol];
                            gridSize[gridRow, gridCol] = gridSize[gridRow + 1, gridCol];
                            gridSize[gridRow + 1, gridCol] = temp;

                            int tempTimerGrid = timerGrid[gridRow, gridCol];
                            timerGrid[gridRow, gridCol] = timerGrid[gridRow + 1, gridCol];
                            timerGrid[gridRow + 1, gridCol] = tempTimerGrid;

                            int tempGemDrop = gemDropGrid[gridRow, gridCol];
                            gemDropGrid[gridRow, gridCol] = gemDropGrid[gridRow + 1, gridCol];
                            gemDropGrid[gridRow + 1, gridCol] = tempGemDrop;

                            int tempGem = gemState[gridRow, gridCol];
                            gemState[gridRow, gridCol] = gemState[gridRow + 1, gridCol];
                            gemState[gridRow + 1, gridCol] = tempGem;

                            // Set on every move; Update only treats the chain as settled when a
                            // tick passes with this still false.
                            gemDropped = true;
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Raises a fixed barrier: column 3 from row 11 to 16, row 12 across columns 0-2, and row
        /// 14 across columns 4-5. The grid needs at least 17 rows and 6 columns. Only cells are set
        /// here; Update clears the whole barrier with InitializeWoodGrid after 30 seconds.
        /// </summary>
        private void SetWood()
        {
            // A gem already in one of these cells keeps its value; from now on the wood flag keeps
            // the cell out of squares and blocks movement into it.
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
        /// Sets the timer of every unmarked cell to -1 (no timer), so after an attack rebuilds the
        /// board only cells in squares keep a countdown. Update calls it after ResetGems and
        /// WriteGemsToGrid, once the marks are current.
        /// </summary>
        private void ResetAttackTimer()
        {
            for (int gridRow = 0; gridRow < GridHeight; gridRow++)
            {
                for (int gridCol = 0; gridCol < GridWidth; gridCol++)
                {
                    if (gemState[gridRow, gridCol] == 0)
                    {
                        timerGrid[gridRow, gridCol] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the topmost row from row 5 on that has a gem in the chosen four-column band, and puts
        /// the ice on top of it. Row 13 is the fallback when the band is empty.
        /// </summary>
        private void FindIcePosition()
        {
            //See which side to spawn ice
            attackLocation1 = randomizer.Next(0, 2);

            //Corrosponding to left side
            if (attackLocation1 == 0)
            {
                // Starting at gridRow 1 and reading row gridRow + 4 puts the 4-row ice directly
                // above the first band row that holds a gem. If that gem is in row 9, the ice's
                // top row is 5.
                for (int gridRow = 1; gridRow < GridHeight - 4; gridRow++)
                {
                    for (int gridCol = 0; gridCol < 4; gridCol++)
                    {
                        // The first gem found in the band decides the position, and the return
                        // ends the search so no later row can override it.
                        if (gridSize[gridRow + 4, gridCol] != -1)
                        {
                            endLocation = Piece.GridCoordinates(gridRow, 0);
                            return;
                        }
                        // The fallback row 13 is written on the first empty cell, but only while
                        // endLocation is still (0,0); a gem found later in the scan replaces it.
                        if (endLocation.X == 0 && endLocation.Y == 0)
                        {
                            endLocation = Piece.GridCoordinates(13, 0);
                        }
                    }
                }
            }

            //Corrosponding to right side
            if (attackLocation1 == 1)
            {
                // The right band scans from column 3 to the last column and always anchors the ice
                // at column 3.
                for (int gridRow = 1; gridRow < GridHeight - 4; gridRow++)
                {
                    for (int gridCol = 3; gridCol < GridWidth; gridCol++)
                    {
                        if (gridSize[gridRow + 4, gridCol] != -1)
                        {
                            endLocation = Piece.GridCoordinates(gridRow, 3);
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

        private void WriteIceToGrid()
        {
            // Divides by 40 pixels per cell, so endLocation (120, 200) maps to column 3, row 5,
            // and the block fills rows 5-8 and columns 3-6.
            int indexCol = ((int)endLocation.X) / 40;
            int indexRow = ((int)endLocation.Y) / 40;

            for (int i = indexRow; i < indexRow + 4; i++)
            {
                for (int j = indexCol; j < indexCol + 4; j++)
                {
                    // 10 marks ice. gemState 1 keeps DropPieces from moving these cells, and timer
                    // -1 leaves them without a countdown.
                    gridSize[i, j] = 10;
                    gemState[i, j] = 1;
                    timerGrid[i, j] = -1;

                }
            }
        }

        /// <summary>
        /// Counts at most one crack per call, then starts the break animation once the crack count
        /// reaches breakCounterMax. Update calls it on every drop tick, so the count can grow tick
        /// by tick.
        /// </summary>
        private void IceExplode()
        {
            bool iceCracked = false;
            // The row loop starts at 0, so it reads row gridRow - 1 = -1 whenever there is ice in
            // the top row.
            for (int gridRow = 0; gridRow < GridHeight - 1 && !iceCracked; gridRow++)
            {
                for (int gridCol = 0; gridCol < GridWidth; gridCol++)
                {
                    // A cell above the ice whose timer is 0 counts as a hit on the ice.
                    if (gridSize[gridRow, gridCol] == 10 && timerGrid[gridRow - 1, gridCol] == 0)
                    {
                        // The flag and the break stop both loops, so one call adds at most one
                        // crack however many ice cells are hit.
                        breakCounter1 += 1;
                        AudioManager.PlayCue("IceCrack");
                        iceCracked = true;
                        break;
                    }
                }
            }
            // With breakCounterMax 3, the third crack triggers the break. The loop sets
            // animateIce2 and plays the cue once for each ice cell found.
            if (breakCounter1 >= breakCounterMax)
            {
                for (int gridRow = 0; gridRow < GridHeight; gridRow++)
                {
                    for (int gridCol = 0; gridCol < GridWidth; gridCol++)
                    {
                        if (gridSize[gridRow, gridCol] == 10)
                        {
                            animateIce2 = true;
                            AudioManager.PlayCue("IceXplode3");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the ice block fall. Only columns 0, 3, 6 and so on are read. When the four cells
        /// four rows below an ice top row are all empty, that top row is cleared and the row below
        /// the block is filled, which moves the 4x4 block down one row. The loop then reaches the
        /// block's new top row, so the block keeps falling within one call until blocked.
        /// </summary>
        private void DropIce()
        {
            for (int gridRow = 1; gridRow < GridHeight - 4; gridRow++)
            {
                for (int gridCol = 0; gridCol < GridWidth - 1; gridCol += 3)
                {
                    if (gridSize[gridRow, gridCol] == 10)
                    {
                        // Only gridSize is read here; the four cells must all be empty.
                        if (gridSize[gridRow + 4, gridCol] == -1 && gridSize[gridRow + 4, gridCol + 1] == -1 && gridSize[gridRow + 4, gridCol + 2] == -1 && gridSize[gridRow + 4, gridCol + 3] == -1)
                        {
                            // Clearing the old top row also unmarks it (gemState 0), so the
                            // emptied cells act as free space again.
                            for (int i = gridCol; i < gridCol + 4; i++)
                            {
                                gridSize[gridRow, i] = -1;
                                gemState[gridRow, i] = 0;
                            }
                            for (int i = gridCol; i < gridCol + 4; i++)
                            {
                                gridSize[gridRow + 4, i] = 10;
                                gemState[gridRow + 4, i] = 1;
                            }
                        }
                        else
                        {
                            // The first ice cell that cannot fall ends the whole call.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame driver. Bar rolling and music start come first. When no animation is running,
        /// it handles freeze and enemy timing, the failsafe, piece landing and, at most 12 times a
        /// second, the drop tick with gravity, matching, explosions, attacks and the next piece.
        /// goto animationUpdate leaves the tick to run an animation in the same frame, and goto
        /// gameUpdate ends a tick early without spawning a piece. Nothing runs once gameOver is
        /// set, including base.Update.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!gameOver)
            {
                #region Bar Rolling
                // The bars roll 15 times, once every fifth update, because barIntervalCounter
                // counts 0 to 4 before each roll: 75 updates in all.
                if (barCounter < 15)
                {
                    // elementFillPlayed makes the fill cue play only once.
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
                #endregion
                if (IsActive)
                {
                    #region AudioQueue
                    // The three tracks are queued once, after 0.2 seconds of active play;
                    // musicQueued then stays true.
                    if (!musicQueued)
                    {
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (musicTimer > 0.2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("DualWoodThree");
                            AudioManager.PushMusic("DualWoodTwo");
                            AudioManager.PushMusic("DualWoodOne");
                            musicTimer = 0.0f;
                        }
                    }
                    #endregion
                    #region AnimationState = None
                    if (GamePlayScreen.AnimationState == Animation.None)
                    {
                        //Track the gametime
                        float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // While timerFreeze is above 0, enemyTimer stops and timerFreeze and
                        // rollingFreeze each drop by 1 for every full second collected in second;
                        // a freeze of 3 pauses the enemy for about 3 seconds.
                        ConvertFreeze();
                        if (timerFreeze == 0)
                        {
                            enemyTimer += elapsed;
                        }
                        else if (timerFreeze > 0)
                        {
                            second += elapsed;
                            if (second >= 1.0f)
                            {
                                timerFreeze -= 1;
                                rollingFreeze -= 1;
                                second = 0;
                            }
                        }

                        #region Fail-safe
                        // The cooldown counts up to 15 seconds while TriggerCooldown is set. After
                        // that, or whenever it is not set, both go back to false and 0.
                        failSafe.FailsafeTimer += elapsed;
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15.0f)
                        {
                            failSafe.FailsafeCooldown += elapsed;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0f;
                        }
                        #endregion

                        #region OnUpdate - Engine functions
                        #region Detect Collision
                        // Collision flags must be fresh before the landing logic below reads them.
                        DetectCollision();
                        #endregion
                        #region Bottom collision pause detection
                        // Landing grace period: while the piece rests on something and is not yet
                        // held, pieceHold builds up. After more than 0.3 seconds the piece is held
                        // and the cue plays. A hard bottom collision skips the grace period.
                        if (piece.BottomCollision == true && holdCollision == false && piece.HardBottomCollision == false)
                        {
                            if (pieceHold <= 0.3f)
                            {
                                // A left or right input in this frame stops pieceHold from
                                // growing.
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) ||
                                    InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (piece.BottomCollision == false)
                                    {
                                        pieceHold = 0.0f;
                                    }
                                }
                                else
                                    pieceHold += elapsed;
                            }
                            else
                            {
                                AudioManager.PlayCue("BottomCollision");

                                holdCollision = true;
                                pieceHold = 0.0f;
                            }
                        }
                        else if ((piece.BottomCollision == true && holdCollision == true) || piece.HardBottomCollision == true)
                        {
                            // A held or hard-dropped piece is written into the grid, and the chain
                            // resets to multiplier 1 and count 0. setTimer makes the next drop
                            // tick mark squares. splitHold is cleared so HoldGemOnSplit runs, and
                            // holdPiece tells the spawn step below that a piece has landed.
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
                            // A free piece sinks 1/60 of a row per update, so one row takes 60
                            // updates.
                            piece.positionRow += 1f / 60f;
                        }
                        #endregion
                        #region Drop up to 12 times a second
                        // Drop tick: runs once dropTime passes 1/12 second; dropTime is cleared at
                        // the gameUpdate label.
                        dropTime += elapsed;
                        if (dropTime > (1f / 12f))
                        {
                            //Check to see which gems must drop
                            DropPieces();

                            // CheckSwap runs right after one gravity step, so isSwapped reflects
                            // whether anything can still fall.
                            CheckSwap();
                            // Squares are marked only once after a landing, then setTimer is
                            // cleared.
                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }

                            //Detect lined gems
                            Linkers();

                            // -1 means no piece needs breaking.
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
                            // Ice hits are checked on every tick, after the timers have been
                            // processed.
                            IceExplode();

                            PieceAnimator();

                            // While any piece, gem or ice animation is running, the state switches
                            // to Piece and the rest of the tick (explosions, attacks, spawning) is
                            // skipped.
                            if (animatePiece == true || animateGem == true || animateIce1 == true || animateIce2 == true)
                            {
                                GamePlayScreen.AnimationState = Animation.Piece;
                                goto animationUpdate;
                            }

                            else
                            {
                                //Check for explosions to trigger animations
                                FindExplosions();

                                //If there are explosions found, do the following
                                if (explosionFound == true)
                                {

                                    //Gem returns true to trigger gem animations
                                    gemDropped = false;
                                    // gemDropped is cleared before DropGem, so afterwards it shows
                                    // whether any group moved this tick.
                                    Gem();

                                    //find highest number in each chain

                                    //drop the other gems
                                    DropGem(FindMaxValue());
                                    // A chain link counts only when nothing dropped and nothing
                                    // can fall. The multiplier grows ×1.5 per link (1, 1.5, 2.25),
                                    // and MaxChain keeps the longest chain.
                                    if (!gemDropped)
                                    {
                                        CheckSwap();
                                        if (isSwapped)
                                        {
                                            explosionFound = false;
                                            // With timerDefault at 0 during these calls, squares
                                            // formed by the cascade get a zero timer instead of 5.
                                            // It is set back to 5 before the tick continues.
                                            timerDefault = 0;
                                            #region CHAIN NUMBER
                                            chainMult *= 1.5f;
                                            chain += 1;
                                            if (chain > MaxChain)
                                                MaxChain = chain;
                                            #endregion
                                            ResetGems();
                                            WriteGemsToGrid();
                                            ResetAttackTimer();
                                            ResetTimer();
                                            timerDefault = 5;
                                        }
                                    }
                                    // Counters and group data are cleared on every tick that found
                                    // explosions, whether or not anything dropped.
                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }
                                // Spawn step: only when the board has settled, no explosion is
                                // pending and a piece has landed.
                                if (explosionFound == false && isSwapped == true && holdPiece == true)
                                {
                                    // Any cell whose timer is still 0 postpones the spawn until a
                                    // later tick.
                                    for (int gridRow = 0; gridRow < GridHeight; gridRow++)
                                    {
                                        for (int gridCol = 0; gridCol < GridWidth; gridCol++)
                                        {
                                            if (timerGrid[gridRow, gridCol] == 0)
                                            {
                                                goto gameUpdate;
                                            }
                                        }
                                    }
                                    // HoldGemOnSplit is retried here; if it finally sets
                                    // splitHold, the zero-timer check runs again before spawning.
                                    if (splitHold == false)
                                    {
                                        HoldGemOnSplit();
                                        if (splitHold == true)
                                        {
                                            for (int gridRow = 0; gridRow < GridHeight; gridRow++)
                                            {
                                                for (int gridCol = 0; gridCol < GridWidth; gridCol++)
                                                {
                                                    if (timerGrid[gridRow, gridCol] == 0)
                                                        goto gameUpdate;
                                                }
                                            }
                                        }
                                    }
                                    // The normal path handles freeze, attacks, win/lose and the
                                    // next piece. When the failsafe is enabled, the failsafe piece
                                    // comes next instead.
                                    if (failSafe.FailsafeEnabled == false && splitHold == true)
                                    {
                                        #region FREEZE
                                        // If any piecesBroken count is positive, CalculateFreeze
                                        // is added to timerFreeze once and every count is cleared.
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

                                        #endregion
                                        #region Attacks
                                        // Tier one fires the attack chosen by firstAttack (0 wood,
                                        // 1 ice) and tier two fires the other one. Jumping to
                                        // animationUpdate starts the animation this frame and
                                        // skips win/lose and spawning. holdPiece stays true, so
                                        // the spawn step runs again on a later tick.
                                        if (tierOne)
                                        {
                                            if (!attackTriggered1)
                                            {
                                                // AttackSequence sets firstAttack once, so both
                                                // tiers read the same value.
                                                if (!randomized)
                                                {
                                                    AttackSequence();
                                                    randomized = true;
                                                }

                                                if (firstAttack == 0)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Tree;
                                                    // Wood cells are set before the raise animation, so
                                                    // collision and matching respect the barrier at
                                                    // once.
                                                    SetWood();
                                                    attackTriggered1 = true;
                                                    woodOn = true;
                                                    goto animationUpdate;
                                                }

                                                if (firstAttack == 1)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Ice;
                                                    attackTriggered1 = true;
                                                    // Only the landing spot is chosen here; the ice is
                                                    // written into the grid when the fall animation
                                                    // ends.
                                                    FindIcePosition();
                                                    goto animationUpdate;
                                                }
                                            }
                                        }

                                        if (tierTwo)
                                        {
                                            if (!attackTriggered2)
                                            {
                                                if (firstAttack == 1)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Tree;
                                                    SetWood();
                                                    attackTriggered2 = true;
                                                    woodOn = true;
                                                    goto animationUpdate;
                                                }

                                                if (firstAttack == 0)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Ice;
                                                    attackTriggered2 = true;
                                                    FindIcePosition();
                                                    goto animationUpdate;
                                                }
                                            }
                                        }

                                        // An ice cell moved by DropGem adds one crack here, and
                                        // the flag is cleared so it counts once.
                                        if (checkIceDrop1 == true)
                                        {
                                            breakCounter1 += 1;
                                            AudioManager.PlayCue("IceCrack");
                                            checkIceDrop1 = false;
                                        }
                                        #endregion
                                        #region Win & Lose Condition 

                                        // GameOver is consulted only when WinCondition has not set
                                        // winCondition.
                                        WinCondition();
                                        if (winCondition == false)
                                        {
                                            GameOver();
                                        }
                                        #endregion

                                        #region O update reset vars
                                        // ChainAmount runs before the next piece comes in; nothing
                                        // spawns once the game is over.
                                        if (!gameOver)
                                        {
                                            ChainAmount();

                                            piece.MoveToCurrent();
                                            holdPiece = false;
                                        }
                                        #endregion
                                    }

                                    else if (failSafe.FailsafeEnabled == true && splitHold == true)
                                    {
                                        // The failsafe piece replaces the normal next piece, and
                                        // the failsafe turns off after one use.
                                        piece.MoveFailsafeToCurrent();
                                        holdPiece = false;
                                        failSafe.FailsafeEnabled = false;
                                    }
                                }

                            // Every tick that reaches this label clears dropTime, including ticks
                            // that end early at a zero timer.
                            gameUpdate:;
                                //Reset the timer waaay down here mayne
                                dropTime = 0.0f;
                            }
                        }
                        #endregion
                        #endregion

                        // The barrier lasts 30 seconds, counted only while no animation is
                        // running. It is then cleared, squares are re-marked because cells freed
                        // from wood can now match, explosionFound is set, and the retract
                        // animation starts through the Done state.
                        if (woodOn)
                        {
                            woodDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (woodDurationTimer >= 30)
                            {
                                woodDurationTimer = 0;
                                woodOn = false;
                                GamePlayScreen.AnimationState = Animation.Done;
                                InitializeWoodGrid();
                                WriteGemsToGrid();
                                explosionFound = true;
                            }
                        }
                    }
                    #endregion
                // Attack code jumps here so its animation starts in the same frame.
                animationUpdate:;
                    #region Wood Animation
                    // Raise animation: a frame advances each time woodTimer passes woodInterval
                    // milliseconds, and the tree cue plays once per raise.
                    if (GamePlayScreen.AnimationState == Animation.Tree)
                    {
                        //Add to Timer
                        woodTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (!treePlayed)
                        {
                            AudioManager.PlayCue("Tree2");
                            treePlayed = true;
                        }

                        //woodInterval is basically our fps
                        if (woodTimer > woodInterval)
                        {
                            //Advance the frame index;
                            woodCurrentFrame++;

                            // After the last frame of the wood-up animation, play goes back to
                            // normal. woodCurrentFrame stays at the last frame, and the retract
                            // animation counts down from there.
                            if (woodCurrentFrame > (woodFrameCount2 - 1))
                            {
                                // The last frame (23) is kept as the resting wood image. Play
                                // returns to None, and squares and timers are rebuilt around the
                                // new wood cells.
                                woodCurrentFrame = woodFrameCount2 - 1;
                                //Back to not animation state
                                GamePlayScreen.AnimationState = Animation.None;
                                ResetGems();
                                WriteGemsToGrid();
                                ResetAttackTimer();
                                treePlayed = false;
                            }

                            //reset the timer
                            woodTimer = 0f;
                        }
                        // Frame to source rectangle, six frames per sheet row; frame 20 gives x =
                        // (20 - 18) × 50 = 100 and y = 75 × 3 = 225.
                        if (woodCurrentFrame < 6)
                            sourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth2, 0, woodSpriteWidth2, woodSpriteHeight2);
                        else if (woodCurrentFrame >= 6 && woodCurrentFrame < 12)
                            sourceRect = new Rectangle((woodCurrentFrame - 6) * woodSpriteWidth2, woodSpriteHeight2, woodSpriteWidth2, woodSpriteHeight2);
                        else if (woodCurrentFrame >= 12 && woodCurrentFrame < 18)
                            sourceRect = new Rectangle((woodCurrentFrame - 12) * woodSpriteWidth2, woodSpriteHeight2 * 2, woodSpriteWidth2, woodSpriteHeight2);
                        else if (woodCurrentFrame >= 18)
                            sourceRect = new Rectangle((woodCurrentFrame - 18) * woodSpriteWidth2, woodSpriteHeight2 * 3, woodSpriteWidth2, woodSpriteHeight2);

                    }
                    #endregion

                    #region Wood Animation Down
                    // Retract animation: counts frames down from the last one, with the same
                    // timing and slicing as the raise.
                    if (GamePlayScreen.AnimationState == Animation.Done)
                    {
                        //Add to Timer
                        woodTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        //woodInterval is basically our fps
                        if (woodTimer > woodInterval)
                        {
                            //Advance the frame index;
                            woodCurrentFrame -= 1;
                            // Only exactly 0 ends the retract, which starting from 23 takes 23
                            // frame steps.
                            if (woodCurrentFrame == 0)
                            {
                                GamePlayScreen.AnimationState = Animation.None;
                            }

                            //reset the timer
                            woodTimer = 0f;
                        }
                        if (woodCurrentFrame < 6)
                            sourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth2, 0, woodSpriteWidth2, woodSpriteHeight2);
                        else if (woodCurrentFrame >= 6 && woodCurrentFrame < 12)
                            sourceRect = new Rectangle((woodCurrentFrame - 6) * woodSpriteWidth2, woodSpriteHeight2, woodSpriteWidth2, woodSpriteHeight2);
                        else if (woodCurrentFrame >= 12 && woodCurrentFrame < 18)
                            sourceRect = new Rectangle((woodCurrentFrame - 12) * woodSpriteWidth2, woodSpriteHeight2 * 2, woodSpriteWidth2, woodSpriteHeight2);
                        else if (woodCurrentFrame >= 18)
                            sourceRect = new Rectangle((woodCurrentFrame - 18) * woodSpriteWidth2, woodSpriteHeight2 * 3, woodSpriteWidth2, woodSpriteHeight2);
                    }
                    #endregion

                    #region Ice Animation
                    // The ice falls 5 pixels per update until iceCounter reaches endLocation.Y; a
                    // target of 200 takes 40 updates.
                    if (GamePlayScreen.AnimationState == Animation.Ice)
                    {
                        if (iceCounter < endLocation.Y)
                        {
                            iceCounter += 5;
                        }
                        else
                        {
                            // On arrival the ice is written into the grid, squares and timers are
                            // rebuilt, the counter is reset, and DropIce lets the block fall
                            // further if the cells under it are empty.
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
                    #endregion
                }
                // base.Update runs every frame until gameOver is set.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        /// <summary>
        /// Draws in two sprite batches around base.Draw. The first holds the board, piece, gems and
        /// ice plus a repaint of the top strip, and the second holds the wood and chain text, so
        /// both appear over whatever base.Draw renders.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // NonPremultiplied blending matches textures whose colour is not premultiplied by
            // alpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            spriteBatch.Draw(gridTexture, gridPosition, Color.White);

            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            // The piece is drawn before the strip repaint below, so any part of it inside that
            // strip is hidden.
            piece.Draw(this, gameTime);

            // Repaints the area at x 500-780, y 0-40 from the background and grid textures; the
            // same two draws come again after the ice fall so falling ice is hidden there too.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            #region Blocks

            for (int i = 0; i < GamePlayScreen.GridHeight; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    // Only unmarked gems with a value below 9 and a timer other than 0 are drawn
                    // here, so ice (10) and marked cells are left out of this loop.
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 9 && timerGrid[i, j] != 0 && gemState[i, j] == 0)
                    {
                        Vector2 gemPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        
                        // The cell value is used directly as the index into pieceTextures.
                        spriteBatch.Draw(pieceTextures[gridSize[i, j]], gemPosition, Color.White);
                    }
                }
            }
            #endregion

            #region Draw Ice
            // The ice is one image drawn at the first ice cell found in row-major order, its
            // top-left corner. The image is picked by breakCounter1 (0, 1 or 2), and nothing is
            // drawn here at 3 or more.
            bool iceDrawn = false;
            for (int i = 0; i < GamePlayScreen.GridHeight && !iceDrawn; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    if (gridSize[i, j] == 10 && breakCounter1 == 0)
                    {
                        Vector2 drawIce = Piece.startingPiecePosition + Piece.GridCoordinates(i,j);
                        spriteBatch.Draw(iceAttack2a, drawIce, Color.White);
                        iceDrawn = true;
                        break;
                    }
                    else if (gridSize[i, j] == 10 && breakCounter1 == 1)
                    {
                        Vector2 drawIce = Piece.startingPiecePosition + Piece.GridCoordinates(i,j);
                        spriteBatch.Draw(iceAttack2b, drawIce, Color.White);
                        iceDrawn = true;
                        break;
                    }
                    else if (gridSize[i, j] == 10 && breakCounter1 == 2)
                    {
                        Vector2 drawIce = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack2c, drawIce, Color.White);
                        iceDrawn = true;
                        break;
                    }
                }
            }
            #endregion

            GemAnimation(gameTime, spriteBatch);

            #region Ice Fall Animation
            // The falling ice is always drawn uncracked, at startingAttackPosition offset by
            // endLocation.X and the current drop.
            if (GamePlayScreen.AnimationState == Animation.Ice)
            {
                Vector2 iceAnimation = (startingAttackPosition + new Vector2(endLocation.X, (float)iceCounter));
                spriteBatch.Draw(iceAttack2a, iceAnimation, Color.White);
            }


            #endregion
            #region Cover Piece
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);
            #endregion

            // The batch ends before base.Draw and a new one begins after it, so the wood and chain
            // text below are drawn over the base's output.
            spriteBatch.End();
            base.Draw(gameTime);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            #region Down Wood Animation Draw
            // During both raise and retract, the current frame is drawn at grid cell (11, 0) moved
            // up 15 pixels, at the sheet's 50x75 frame size.
            if (GamePlayScreen.AnimationState == Animation.Tree || GamePlayScreen.AnimationState == Animation.Done)
            {
                //Logic for the wood position
                Vector2 woodAttackLocation = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0,-15);
                //Convert location into a rectangle
                destRect = new Rectangle((int)woodAttackLocation.X, (int)woodAttackLocation.Y, woodSpriteWidth2, woodSpriteHeight2);
                //Draw the frames in the destination where the sprite belongs;
                spriteBatch.Draw(woodSpriteSheet2, destRect, sourceRect, Color.White);

            }
            #endregion
            #region Stay Down Wood Animation
            // After the raise finishes, the wood stays drawn with the last sourceRect in None or
            // Piece state while woodOn is set; frame 0 is not drawn.
            if ((GamePlayScreen.AnimationState == Animation.None && woodOn == true) || (GamePlayScreen.AnimationState == Animation.Piece && woodOn == true))
            {
                //Logic for the wood position
                if (woodCurrentFrame != 0)
                {
                    Vector2 woodAttackLocation = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0, -15);
                    //Convert location into a rectangle
                    destRect = new Rectangle((int)woodAttackLocation.X, (int)woodAttackLocation.Y, woodSpriteWidth2, woodSpriteHeight2);
                    //Draw the frames in the destination where the sprite belongs;
                    spriteBatch.Draw(woodSpriteSheet2, destRect, sourceRect, Color.White);
                }

            }
            #endregion

            //CHAIN
            Vector2 chainWidth = Fonts.WinScreenFontWhite.MeasureString(chainAmount);
            // The measured width is scaled by the same factor used when drawing, so the centring
            // uses the drawn width; text measuring 240 becomes 140 wide and starts at x = (1280 -
            // 140) / 2 = 570.
            chainWidth *= 0.5833333f;

            // Two black copies offset by (-1, -1) and (+1, +1) outline the text before the white
            // copy is drawn on top.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainWidth.X) / 2 - 1, 599), Color.Black, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainWidth.X) / 2 + 1, 601), Color.Black, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainWidth.X) / 2, 600), Color.White, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
            // A second font drawn at alpha 128 is blended over the white text at the same position
            // and scale.
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280 - chainWidth.X) / 2, 600), new Color(255, 255, 255, 128), 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
