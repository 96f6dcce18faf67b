/*
 * Runs Wood-mode play, in which cells marked 1 in woodGrid act as solid obstacles: pieces collide
 * with them, 2×2 matches can't include them, and loose gems rest on them. The constructor scales
 * stage requirements and freeze multipliers by difficulty and stage modifiers. Each frame, Update
 * advances bar playback, music, the enemy and freeze timers and the failsafe cooldown, then checks
 * collisions and lets the piece fall or lock. Every 1/12 second it runs a fixed pipeline of
 * dropping, matching, explosions and chains; once the board settles, attack entry may stamp a wood
 * shape into woodGrid for 20 seconds and play the tree animation forward, later rewinding it. Draw
 * layers the background, grid, piece and gems, then the tree frame and the chain text.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace Acupwnture
{
    /// <summary>
    /// This screen carries out all of the logic for Wood mode game play
    /// </summary>

	public class WoodGamePlayScreen : GamePlayScreen
	{
        /// <summary>
        /// Chooses one of two five-entry requirement tables: the Easy table, or the other table for
        /// every other difficulty, so the array is always assigned. The two loops below then give
        /// each entry as base × difficultyModifier × stageModifier. For example, with a difficulty
        /// modifier of 1.2 and a stage modifier of 1, the first Easy entry becomes 70 × 1.2 = 84.
        /// </summary>
        public WoodGamePlayScreen()
        {
            #region new attack state

            // set stageRequirements for attack state
            if (MainMenuScreen.difficulty != Difficulty.Easy)
                bars.stageRequirements = new float[5] { 90.0f, 50.0f, 30.0f, 30.0f, 30.0f };
            else if (MainMenuScreen.difficulty == Difficulty.Easy)
                bars.stageRequirements = new float[5] { 70.0f, 42.0f, 30.0f, 30.0f, 30.0f };

            //difficulty modifers
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                // Scales the entries in place, so the stage loop below multiplies values that have
                // already been scaled for difficulty.
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.difficultyModifier;
            }

            // stage rewards
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                // Second scaling pass over the same array; the two multiplications can run in
                // either order with the same result.
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.stageModifier;
            }

            // Default enemy time limit before pause
            bars.timerModifer = new float[5] { 1.50f, 1.25f, 0.75f, 0.5f, 1.0f };

            //difficulty modifers
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                // Scales each per-stage freeze multiplier in place; for example, with a
                // freezeTimerModifier of 2 the second entry becomes 1.25 × 2 = 2.5.
                bars.timerModifer[i] = bars.timerModifer[i] * StageData.freezeTimerModifier;
            }
            #endregion

            //reset for each new attack
            attackTriggered1 = false;
            // Each attack tier fires at most once per screen, because Update sets these flags to
            // true when it stamps that tier's wood shape.
            attackTriggered2 = false;

            // The screen starts with no wood attack running, so the 20-second wood duration timer
            // in Update stays idle until an attack sets this flag.
            woodOn = false;
            // Prepares woodGrid before DetectCollision, WriteGemsToGrid or the drop methods read
            // it; Update calls the same method again when a wood attack expires.
            InitializeWoodGrid();
        }

        /// <summary>
        /// Load textures
        /// </summary>
        public override void LoadContent()
        {
            // Textures come from the game's shared ContentManager, so the assets are looked up by
            // the asset paths below.
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WoodBackGround");
            // Aligns the background's bottom-right corner with the viewport's bottom-right corner;
            // any part larger than the viewport falls off the top-left.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WoodGrid");
            // Centres the grid using integer division; for example, a 1280-wide viewport and a
            // 300-wide texture give x = 490.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextWood");

            // Loads one sprite sheet per attack tier; Update picks the source rectangle within the
            // sheet and Draw chooses the sheet from tierOne and tierTwo.
            woodSpriteSheet1 = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/WoodAttack1");
            woodSpriteSheet2 = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/WoodAttack2");

            // The base class loads its content last, after the Wood-specific textures are
            // assigned.
            base.LoadContent();
        }

        /// <summary>
        /// Determines if there are any collisions between the grid and the current piece
        /// </summary>
        protected override void DetectCollision()
        {
            // The flags are cleared at the start of every call and are only ever set to true
            // below, so they describe just the piece's current position.
            piece.RightCollision = false;
            piece.LeftCollision = false;
            piece.BottomCollision = false;
            piece.CcwRotation = false;
            piece.CwRotation = false;

            // For each cell of the 3×3 piece matrix, three checks run: the next clockwise
            // rotation, the next counter-clockwise rotation, and the current state. A cell counts
            // as blocked when it holds a gem (gridSize is not -1) or wood (woodGrid is 1).
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Takes the next rotation state with wrap-around, for example State 3 gives 0.
                    // Only the Center cell of that state is tested, and CwRotation is set when
                    // that cell would be off the grid or blocked.
                    int state = (piece.State + 1) % 4;

                    if (Piece.PieceData[state, i, j] == (int)Piece.PieceValues.Center)
                    {
                        // Truncation gives the row the cell is in, while PiecePositionRowF keeps
                        // the fraction, because the piece falls 1/60 row per frame. For example,
                        // positionRow 4.3 with i = 1 gives row 5 and F = 5.3.
                        int PiecePositionRow = (int)piece.positionRow + i;
                        int PiecePositionCol = (int)piece.positionCol + j;
                        float PiecePositionRowF = piece.positionRow + i;

                        //wall collision
                        if (PiecePositionRow < 0 || PiecePositionRow >= GamePlayScreen.GridHeight || PiecePositionCol < 0 || PiecePositionCol >= GamePlayScreen.GridWidth)
                        {
                            // A rotated centre outside the grid bounds marks the rotation as
                            // blocked before any array index is taken.
                            piece.CwRotation = true;
                        }
                        else
                        {
                            //block detection
                            if (PiecePositionRow < GamePlayScreen.GridHeight - 1 && PiecePositionRowF > PiecePositionRow)
                            {
                                // When the piece is partway into the next row (F greater than the
                                // whole row), the cell below is also covered and must be free for
                                // the rotation.
                                if (gridSize[PiecePositionRow + 1, PiecePositionCol] != -1 || woodGrid[PiecePositionRow + 1, PiecePositionCol] == 1)
                                {
                                    piece.CwRotation = true;
                                }
                            }
                            //bottom wall detection
                            if (PiecePositionRowF > GamePlayScreen.GridHeight - 1)
                            {
                                // The rotated cell would reach past the last grid row.
                                piece.CwRotation = true;
                            }

                            // The cell the rotated centre would sit in must itself be empty of
                            // both gems and wood.
                            if (gridSize[PiecePositionRow, PiecePositionCol] != -1 || woodGrid[PiecePositionRow, PiecePositionCol] == 1)
                            {
                                piece.CwRotation = true;
                            }
                        }
                    }

                    //Same as above, but rotated the other way
                    state = (piece.State + 3) % 4;

                    // Same tests for the counter-clockwise neighbour state; +3 mod 4 steps back
                    // one state, for example State 0 gives 3.
                    if (Piece.PieceData[state, i, j] == (int)Piece.PieceValues.Center)
                    {
                        int PiecePositionRow = (int)piece.positionRow + i;
                        int PiecePositionCol = (int)piece.positionCol + j;
                        float PiecePositionRowF = piece.positionRow + i;

                        if (PiecePositionRow < 0 || PiecePositionRow >= GamePlayScreen.GridHeight || PiecePositionCol < 0 || PiecePositionCol >= GamePlayScreen.GridWidth)
                        {
                            piece.CcwRotation = true;
                        }
                        else
                        {
                            if (PiecePositionRow < GamePlayScreen.GridHeight - 1 && PiecePositionRowF > PiecePositionRow)
                            {
                                if (gridSize[PiecePositionRow + 1, PiecePositionCol] != -1 || woodGrid[PiecePositionRow + 1, PiecePositionCol] == 1)
                                {
                                    piece.CcwRotation = true;
                                }
                            }
                            if (PiecePositionRowF > GamePlayScreen.GridHeight - 1)
                            {
                                piece.CcwRotation = true;
                            }

                            if (gridSize[PiecePositionRow, PiecePositionCol] != -1 || woodGrid[PiecePositionRow, PiecePositionCol] == 1)
                            {
                                piece.CcwRotation = true;
                            }
                        }
                    }

                    // Movement checks use every filled cell of the current state, both Center and
                    // Attached, not just the centre.
                    if (Piece.PieceData[piece.State, i, j] == (int)Piece.PieceValues.Center || Piece.PieceData[piece.State, i, j] == (int)Piece.PieceValues.Attached)
                    {
                        int PiecePositionRow = (int)piece.positionRow + i;
                        int PiecePositionCol = (int)piece.positionCol + j;
                        float PiecePositionRowF = piece.positionRow + i;
                        // This 0.1-row tolerance decides whether a falling cell counts as
                        // overlapping a row. The diagonal-below checks run only when more than 0.1
                        // of the cell is into the next row, and the same-row checks run while less
                        // than 0.9 is. At F = 5.05, only the same-row side checks run; at F = 5.5,
                        // both run.
                        float distanceLimit = .1f;

                        //bottom wall collision
                        if (PiecePositionRow == GamePlayScreen.GridHeight - 1)
                        {
                            // The last grid row counts as a floor.
                            piece.BottomCollision = true;
                        }

                        //bottom block collision
                        if (PiecePositionRow < GamePlayScreen.GridHeight - 1)
                        {
                            // Any gem or wood directly below stops the fall whatever the fraction;
                            // the row guard keeps the +1 index inside the grid.
                            if (gridSize[PiecePositionRow + 1, PiecePositionCol] != -1 || woodGrid[PiecePositionRow + 1, PiecePositionCol] == 1)
                            {
                                piece.BottomCollision = true;
                            }
                        }

                        //left wall collision
                        if (PiecePositionCol == 0)
                        {
                            piece.LeftCollision = true;
                        }

                        //left bottom block collision
                        if (PiecePositionRow < GamePlayScreen.GridHeight - 1 && (PiecePositionRowF - PiecePositionRow) > distanceLimit && PiecePositionCol > 0)
                        {
                            // The piece is part-way into the row below, so a blocked cell
                            // diagonally down-left also stops leftward movement.
                            if (gridSize[PiecePositionRow + 1, PiecePositionCol - 1] != -1 || woodGrid[PiecePositionRow + 1, PiecePositionCol - 1] == 1)
                            {
                                piece.LeftCollision = true;
                            }
                        }

                        //left block collision
                        if ((1 - (PiecePositionRowF - PiecePositionRow)) > distanceLimit && PiecePositionCol > 0)
                        {
                            // A blocked cell directly to the left stops leftward movement while
                            // the cell is still mostly in its own row.
                            if (gridSize[PiecePositionRow, PiecePositionCol - 1] != -1 || woodGrid[PiecePositionRow, PiecePositionCol - 1] == 1)
                            {
                                piece.LeftCollision = true;
                            }
                        }

                        //right wall collision
                        if (PiecePositionCol == GamePlayScreen.GridWidth - 1)
                        {
                            piece.RightCollision = true;
                        }

                        //right bottom block collision
                        if (PiecePositionRow < GamePlayScreen.GridHeight - 1 && (PiecePositionRowF - PiecePositionRow) > distanceLimit && PiecePositionCol < GamePlayScreen.GridWidth - 1)
                        {
                            // Mirror of the down-left diagonal check, for the right side.
                            if (gridSize[PiecePositionRow + 1, PiecePositionCol + 1] != -1 || woodGrid[PiecePositionRow + 1, PiecePositionCol + 1] == 1)
                            {
                                piece.RightCollision = true;
                            }
                        }

                        //right block collision
                        if ((1 - (PiecePositionRowF - PiecePositionRow)) > distanceLimit && PiecePositionCol < GamePlayScreen.GridWidth - 1)
                        {
                            // Mirror of the same-row left check, for the right side.
                            if (gridSize[PiecePositionRow, PiecePositionCol + 1] != -1 || woodGrid[PiecePositionRow, PiecePositionCol + 1] == 1)
                            {
                                piece.RightCollision = true;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Writes the gems to be removed to an array
        /// </summary>
        protected override void WriteGemsToGrid()
        {
            #region square

            // Finds 2×2 blocks of one colour (equal gridSize, not -1) that contain no wood cell
            // and marks their cells. A cell that was unmarked gets gemState 1, and gets the
            // current timerDefault if its timer was unset (-1). This first pass anchors each
            // window at its top-left cell; the next three passes anchor windows at the other
            // corners and scan in the matching directions.
            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    // For example, if cells (3,4), (3,5), (4,4) and (4,5) all hold value 2, the
                    // block qualifies here.
                    if (gridSize[i, j] != -1 && gridSize[i, j] == gridSize[i, j + 1] && gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i + 1, j + 1])
                    {
                        // A single wood cell anywhere in the window stops the whole block from
                        // being marked, even if the colours match.
                        if (woodGrid[i, j] != 1 && woodGrid[i, j + 1] != 1 && woodGrid[i + 1, j] != 1 && woodGrid[i + 1, j + 1] != 1)
                        {
                            // Cells that are already marked are left alone, so overlapping blocks
                            // and repeated passes never reset a cell's state or timer.
                            if (gemState[i, j] == 0)
                            {
                                gemState[i, j] = 1;
                                // A timer that is already set is kept, so a cell joining a second
                                // block keeps its earlier countdown; ResetTimer then brings block
                                // timers into line.
                                if (GamePlayScreen.timerGrid[i, j] == -1)
                                {
                                    GamePlayScreen.timerGrid[i, j] = timerDefault;
                                }
                            }

                            if (gemState[i, j + 1] == 0)
                            {
                                gemState[i, j + 1] = 1;
                                if (GamePlayScreen.timerGrid[i, j + 1] == -1)
                                {
                                    GamePlayScreen.timerGrid[i, j + 1] = timerDefault;
                                }
                            }

                            if (gemState[i + 1, j] == 0)
                            {
                                gemState[i + 1, j] = 1;
                                if (GamePlayScreen.timerGrid[i + 1, j] == -1)
                                {
                                    GamePlayScreen.timerGrid[i + 1, j] = timerDefault;
                                }
                            }

                            if (gemState[i + 1, j + 1] == 0)
                            {
                                gemState[i + 1, j + 1] = 1;
                                if (GamePlayScreen.timerGrid[i + 1, j + 1] == -1)
                                {
                                    GamePlayScreen.timerGrid[i + 1, j + 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            #region square2

            // Windows anchored at the top-right cell, scanning columns right to left.
            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] == gridSize[i, j - 1] && gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i + 1, j - 1])
                    {
                        if (woodGrid[i, j] != 1 && woodGrid[i, j - 1] != 1 && woodGrid[i + 1, j] != 1 && woodGrid[i + 1, j - 1] != 1)
                        {
                            if (gemState[i, j] == 0)
                            {
                                gemState[i, j] = 1;
                                if (GamePlayScreen.timerGrid[i, j] == -1)
                                {
                                    GamePlayScreen.timerGrid[i, j] = timerDefault;
                                }
                            }

                            if (gemState[i, j - 1] == 0)
                            {
                                gemState[i, j - 1] = 1;
                                if (GamePlayScreen.timerGrid[i, j - 1] == -1)
                                {
                                    GamePlayScreen.timerGrid[i, j - 1] = timerDefault;
                                }
                            }


                            if (gemState[i + 1, j] == 0)
                            {
                                gemState[i + 1, j] = 1;
                                if (GamePlayScreen.timerGrid[i + 1, j] == -1)
                                {
                                    GamePlayScreen.timerGrid[i + 1, j] = timerDefault;
                                }
                            }

                            if (gemState[i + 1, j - 1] == 0)
                            {
                                gemState[i + 1, j - 1] = 1;
                                if (GamePlayScreen.timerGrid[i + 1, j - 1] == -1)
                                {
                                    GamePlayScreen.timerGrid[i + 1, j - 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region square3
            // Windows anchored at the bottom-left cell, scanning rows bottom to top.
            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] == gridSize[i, j + 1] && gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i - 1, j + 1])
                    {
                        if (woodGrid[i, j] != 1 && woodGrid[i, j + 1] != 1 && woodGrid[i - 1, j] != 1 && woodGrid[i - 1, j + 1] != 1)
                        {
                            if (gemState[i, j] == 0)
                            {
                                gemState[i, j] = 1;
                                if (GamePlayScreen.timerGrid[i, j] == -1)
                                {
                                    GamePlayScreen.timerGrid[i, j] = timerDefault;
                                }
                            }

                            if (gemState[i, j + 1] == 0)
                            {
                                gemState[i, j + 1] = 1;
                                if (GamePlayScreen.timerGrid[i, j + 1] == -1)
                                {
                                    GamePlayScreen.timerGrid[i, j + 1] = timerDefault;
                                }
                            }


                            if (gemState[i - 1, j] == 0)
                            {
                                gemState[i - 1, j] = 1;
                                if (GamePlayScreen.timerGrid[i - 1, j] == -1)
                                {
                                    GamePlayScreen.timerGrid[i - 1, j] = timerDefault;
                                }
                            }

                            if (gemState[i - 1, j + 1] == 0)
                            {
                                gemState[i - 1, j + 1] = 1;
                                if (GamePlayScreen.timerGrid[i - 1, j + 1] == -1)
                                {
                                    GamePlayScreen.timerGrid[i - 1, j + 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            #region square4
            // Windows anchored at the bottom-right cell, scanning both axes in reverse.
            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] == gridSize[i, j - 1] && gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i - 1, j - 1])
                    {
                        if (woodGrid[i, j] != 1 && woodGrid[i, j - 1] != 1 && woodGrid[i - 1, j] != 1 && woodGrid[i - 1, j - 1] != 1)
                        {
                            if (gemState[i, j] == 0)
                            {
                                gemState[i, j] = 1;
                                if (GamePlayScreen.timerGrid[i, j] == -1)
                                {
                                    GamePlayScreen.timerGrid[i, j] = timerDefault;
                                }
                            }

                            if (gemState[i, j - 1] == 0)
                            {
                                gemState[i, j - 1] = 1;
                                if (GamePlayScreen.timerGrid[i, j - 1] == -1)
                                {
                                    GamePlayScreen.timerGrid[i, j - 1] = timerDefault;
                                }
                            }


                            if (gemState[i - 1, j] == 0)
                            {
                                gemState[i - 1, j] = 1;
                                if (GamePlayScreen.timerGrid[i - 1, j] == -1)
                                {
                                    GamePlayScreen.timerGrid[i - 1, j] = timerDefault;
                                }
                            }

                            if (gemState[i - 1, j - 1] == 0)
                            {
                                gemState[i - 1, j - 1] = 1;
                                if (GamePlayScreen.timerGrid[i - 1, j - 1] == -1)
                                {
                                    GamePlayScreen.timerGrid[i - 1, j - 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Progression events are symbolized by the gems turning white. 
        /// This resets the timer of gems in an event so they move
        /// in unison.
        /// </summary>
        protected override void ResetTimer()
        {
            #region reset timer square
            // Copies timerDefault from a marked anchor cell to the other three cells of its
            // wood-free, single-colour 2×2 block, so the whole block counts down together. A
            // copied value makes those cells anchors themselves later in the same scan, so one
            // pass can spread the value along a chain of overlapping blocks in its scan direction;
            // the other three passes spread it in the other directions.
            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    if (GamePlayScreen.timerGrid[i, j] == timerDefault)
                    {
                        if (gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i, j + 1] && gridSize[i, j] == gridSize[i + 1, j + 1])
                        {
                            if (woodGrid[i, j] != 1 && woodGrid[i + 1, j] != 1 && woodGrid[i, j + 1] != 1 && woodGrid[i + 1, j + 1] != 1)
                            {
                                // Only marked anchors spread their timer; gemState is 1 only for
                                // cells that WriteGemsToGrid has placed in a block.
                                if (gemState[i, j] == 1)
                                {
                                    GamePlayScreen.timerGrid[i + 1, j] = timerDefault;
                                    GamePlayScreen.timerGrid[i, j + 1] = timerDefault;
                                    GamePlayScreen.timerGrid[i + 1, j + 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            #region reset timer square2
            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (GamePlayScreen.timerGrid[i, j] == timerDefault)
                    {
                        if (gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i, j - 1] && gridSize[i, j] == gridSize[i + 1, j - 1])
                        {
                            if (woodGrid[i, j] != 1 && woodGrid[i + 1, j] != 1 && woodGrid[i, j - 1] != 1 && woodGrid[i + 1, j - 1] != 1)
                            {
                                if (gemState[i, j] == 1)
                                {
                                    GamePlayScreen.timerGrid[i + 1, j] = timerDefault;
                                    GamePlayScreen.timerGrid[i, j - 1] = timerDefault;
                                    GamePlayScreen.timerGrid[i + 1, j - 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            #region reset timer square3
            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    if (GamePlayScreen.timerGrid[i, j] == timerDefault)
                    {
                        if (gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i, j + 1] && gridSize[i, j] == gridSize[i - 1, j + 1])
                        {
                            if (woodGrid[i, j] != 1 && woodGrid[i - 1, j] != 1 && woodGrid[i, j + 1] != 1 && woodGrid[i - 1, j + 1] != 1)
                            {
                                if (gemState[i, j] == 1)
                                {
                                    GamePlayScreen.timerGrid[i - 1, j] = timerDefault;
                                    GamePlayScreen.timerGrid[i, j + 1] = timerDefault;
                                    GamePlayScreen.timerGrid[i - 1, j + 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            #region reset timer square4
            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (GamePlayScreen.timerGrid[i, j] == timerDefault)
                    {
                        if (gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i, j - 1] && gridSize[i, j] == gridSize[i - 1, j - 1])
                        {
                            if (woodGrid[i, j] != 1 && woodGrid[i - 1, j] != 1 && woodGrid[i, j - 1] != 1 && woodGrid[i - 1, j - 1] != 1)
                            {
                                if (gemState[i, j] == 1)
                                {
                                    GamePlayScreen.timerGrid[i - 1, j] = timerDefault;
                                    GamePlayScreen.timerGrid[i, j - 1] = timerDefault;
                                    GamePlayScreen.timerGrid[i - 1, j - 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
        }


        /// <summary>
        /// Drops the pieces downward on wins from complete pieces being broken.
        /// </summary>
        protected override void DropPieces()
        {
            // Moves every unmarked gem that has an empty, non-wood cell below it down one row by
            // swapping gridSize values. Rows are scanned bottom-up from the second-to-last row, so
            // a moved gem lands in a row already visited and moves at most one row per call.
            // Called every 1/12 second, gems therefore fall one row per tick. Only gridSize moves
            // here; gemState and timerGrid stay where they are.
            for (int i = GamePlayScreen.GridHeight - 2; i >= 0; i--)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j >= 0; j--)
                {
                    // Marked gems (gemState 1) stay in place while their block resolves.
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0)
                    {
                        // Wood counts as solid ground, so loose gems come to rest on top of a wood
                        // shape.
                        if (gridSize[i + 1, j] == -1 && woodGrid[i + 1, j] != 1)
                        {
                            int temp = gridSize[i, j];
                            gridSize[i, j] = gridSize[i + 1, j];
                            gridSize[i + 1, j] = temp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks to see if there were any remaining open spaces underneath explosion events
        /// </summary>
        protected override void CheckSwap()
        {
            // isSwapped ends true only when no unmarked gem can still fall, using the same test as
            // DropPieces; at the first gem that can still fall it becomes false and the method
            // returns at once.
            for (int i = GamePlayScreen.GridHeight - 2; i >= 0; i--)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j >= 0; j--)
                {
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i + 1, j] == -1 && woodGrid[i + 1, j] != 1)
                    {
                        isSwapped = false;
                        return;
                    }
                    else
                    {
                        isSwapped = true;
                    }
                }
            }

            // Once the board has settled with no explosion pending, gems that landed into new
            // blocks are marked and their timers synced.
            if(isSwapped == true && explosionFound == false)
            {
                WriteGemsToGrid();
                ResetTimer();
            }

        }

        /// <summary>
        /// Holds a gem in place after the piece is split
        /// </summary>
        protected override void HoldGemOnSplit()
        {
            // Runs only while splitHold is false. If any unmarked gem can still fall, timerDefault
            // becomes 6 and splitHold stays false, so later calls try again. Once nothing can
            // fall, timerDefault becomes 5, splitHold becomes true and IncrementTimer runs, all
            // once per split. Unlike the other drop checks, this one requires woodGrid to be
            // exactly 0 below.
            if (!splitHold)
            {
                for (int i = GamePlayScreen.GridHeight - 2; i >= 0; i--)
                {
                    for (int j = GamePlayScreen.GridWidth - 1; j >= 0; j--)
                    {
                        if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i + 1, j] == -1 && woodGrid[i + 1, j] == 0)
                        {
                            timerDefault = 6;
                            return;
                        }
                    }
                }
                // The settled value 5 is what WriteGemsToGrid assigns to newly matched cells until
                // something changes timerDefault again.
                timerDefault = 5;
                splitHold = true;
                IncrementTimer();
            }
        }

        /// <summary>
        /// Progression on events causes gems to drop. The more drops, the more levels to drop.
        /// </summary>
        protected override void DropGem(int numberOfGems)
        {
            // Moves each drop group labelled 1..numberOfGems in gemDropGrid down one row, but only
            // if every cell of the group can move. For label n, count is the number of cells with
            // that label above the bottom row, and total is the number whose cell below is free. A
            // cell below is free when it is empty or in the same group, and not wood; from the
            // second-to-last row the cell below must be empty. The group moves only when total ==
            // count > 0.
            for (int n = 1; n <= numberOfGems; n++)
            {
                int total = 0;
                int count = 0;
                for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
                {
                    for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                    {
                        if (gemDropGrid[i, j] == n)
                        {
                            count++;
                            // Example: a vertical pair labelled 1 at (5,3) and (6,3), with (7,3)
                            // empty. Row 5 sees its own label below and row 6 sees an empty cell,
                            // so total = count = 2 and the pair drops.
                            if ((gemDropGrid[i + 1, j] == gemDropGrid[i, j] || gridSize[i + 1, j] == -1) && woodGrid[i + 1, j] != 1 && i != GamePlayScreen.GridHeight - 2)
                            {
                                total++;
                            }
                            else if (i == GamePlayScreen.GridHeight - 2 && gridSize[i + 1, j] == -1 && woodGrid[i + 1, j] != 1)
                            {
                                // From the second-to-last row, a same-label cell in the bottom row
                                // does not count as free, because that cell can't move out of the
                                // way.
                                total++;
                            }
                        }
                    }
                }


                // Scanning bottom-up moves the lower cell first, so the cell above then swaps into
                // the space just vacated; in the example above, (6,3) moves to row 7 and then
                // (5,3) moves to row 6.
                for (int i = GamePlayScreen.GridHeight - 2; i >= 0; i--)
                {
                    for (int j = GamePlayScreen.GridWidth - 1; j >= 0; j--)
                    {
                        // The total == count check is the all-or-nothing rule: one blocked cell
                        // holds the whole group in place.
                        if (gemDropGrid[i, j] == n && total > 0 && count > 0 && total == count)
                        {
                            int temp = gridSize[i, j];
                            gridSize[i, j] = gridSize[i + 1, j];
                            gridSize[i + 1, j] = temp;

                            // gridSize, timer, drop label and gemState are all swapped, so a
                            // dropped cell keeps its colour, countdown and marked state as it
                            // falls.
                            int tempTimerGrid = GamePlayScreen.timerGrid[i, j];
                            GamePlayScreen.timerGrid[i, j] = GamePlayScreen.timerGrid[i + 1, j];
                            GamePlayScreen.timerGrid[i + 1, j] = tempTimerGrid;

                            int tempGemDrop = gemDropGrid[i, j];
                            gemDropGrid[i, j] = gemDropGrid[i + 1, j];
                            gemDropGrid[i + 1, j] = tempGemDrop;

                            int tempGem = gemState[i, j];
                            gemState[i, j] = gemState[i + 1, j];
                            gemState[i + 1, j] = tempGem;

                            // Update reads this flag; if it stays false after DropGem, the chain
                            // logic checks whether the board has settled.
                            gemDropped = true;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Sets the timer of every unmarked cell back to unset (-1), so WriteGemsToGrid gives those
        /// cells a fresh timerDefault if they later form a block; marked cells keep their
        /// countdown.
        /// </summary>
        private void ResetWoodTimer()
        {
            for (int i = 0; i < GamePlayScreen.GridHeight; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    if (gemState[i, j] == 0)
                    {
                        GamePlayScreen.timerGrid[i, j] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the grid to block in events
        /// </summary>
        private void SetWood1()
        {
            // Stamps the tier-one wood shape: column 3 from row 13 to row 16 plus (14,2) and
            // (13,4), six cells. Gems already in those cells stay in gridSize but can no longer be
            // matched. Draw places the tier-one sprite at grid cell (13,2).
            woodGrid[13, 3] = 1;
            woodGrid[14, 3] = 1;
            woodGrid[15, 3] = 1;
            woodGrid[16, 3] = 1;
            woodGrid[14, 2] = 1;
            woodGrid[13, 4] = 1;
        }

        /// <summary>
        /// Sets the grid to block in events
        /// </summary>
        private void SetWood2()
        {
            // Stamps the tier-two wood shape: column 3 from row 11 to row 16, row 12 from column 0
            // to column 2, and (14,4) and (14,5), eleven cells. Draw places the tier-two sprite at
            // grid cell (11,0).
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
        /// Update the game play events
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            // make sure the game is not over before updating
            if (!GamePlayScreen.gameOver)
            {
                #region wood bar playback
                // Bar playback is triggered upon soft drop of a gem set. this logic
                // plays the state of the element bars before a new gem set appears so
                // the player can view the current state of the game elements.
                if (barCounter < 15)
                {
                    // The fill cue plays once per playback, because the flag stays true once set.
                    if (!elementFillPlayed)
                    {
                        elementFillPlayed = true;
                        AudioManager.PlayCue("ElementFill");
                    }

                    // BarRoll runs on every fifth Update call (the counter goes 0 to 4 and then
                    // resets), so the 15 steps take 75 calls, about 1.25 seconds at 60 frames per
                    // second.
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

                // make sure this screen is active before proceeding
                if (IsActive)
                {
                    // play appropriate music
                    if (!musicQueued)
                    {
                        // The track is pushed once, after 0.2 seconds of active time; musicQueued
                        // stops later frames from pushing it again.
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (musicTimer > .2f)
                        {
                            musicQueued = true; 
                            AudioManager.PushMusic("WoodOne");
                            musicTimer = 0;
                        }
                    }

                    // if the game is in the normal state, where all gridbased events can update normally
                    if (GamePlayScreen.AnimationState == Animation.None)
                    {
                        #region enemyTimer (pause screen between attacks)
                        // freeze if timer is at the designated number and count to drop, otherwise count up to get the freeze
                        float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // ConvertFreeze runs before the branch below reads timerFreeze. The enemy
                        // timer advances only while there is no freeze; otherwise timerFreeze and
                        // rollingFreeze drop by one each time a full second builds up.
                        ConvertFreeze();
                        if (timerFreeze == 0)
                        {
                            enemyTimer += elapsed;
                        }
                        else if (timerFreeze > 0)
                        {
                            // second is set back to 0 rather than reduced by 1, so the fraction
                            // past 1 is dropped; for example, 1.016 seconds counts as exactly one
                            // second.
                            second += elapsed;
                            if (second >= 1)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }
                        #endregion

                        #region failsafe
                        // makes sure a failsafe doesn't go off at the same time another failsafe ends
                        failSafe.FailsafeTimer += elapsed;
                        // After a failsafe triggers, the cooldown builds up until it reaches 15
                        // seconds; then both the flag and the counter are cleared. While no
                        // trigger is pending, the else branch keeps them at false and 0.
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15.0f)
                        {
                            failSafe.FailsafeCooldown += elapsed;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }
                        #endregion

                        //detect if there are any collisions
                        DetectCollision();

                        #region bottom collision
                        //logic to detect collision on the bottom which causes a pause to the freeze if the player is rotating
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            // The piece has landed but isn't locked yet. pieceHold builds up only
                            // on frames without a left or right action, and after more than 0.3
                            // seconds the piece is marked for locking.
                            if (pieceHold <= 0.3f)
                            {
                                // A left or right action on this frame stops pieceHold from
                                // building up, so the player can keep sliding a resting piece.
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
                                // Plays the landing cue once and sets holdCollision, so that on
                                // the next frame where the piece still rests, the lock branch
                                // below writes it into the grid.
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0;
                            }
                        }
                        else if ((piece.BottomCollision && holdCollision) || piece.HardBottomCollision)
                        {
                            // Locks the piece: setTimer makes the next tick run matching, and the
                            // chain multiplier returns to 1 with the chain count at 0.
                            // WritePieceToGrid places the piece's cells, and HoldGemOnSplit starts
                            // from splitHold false so it re-evaluates timerDefault. holdPiece
                            // keeps the next piece from spawning until attack entry clears it.
                            setTimer = true;

                            // hard Bottom collision causes the piece to be dropped and split apart at different collision points
                            chainMult = 1;
                            chain = 0;
                            WritePieceToGrid();
                            splitHold = false;
                            // If split gems can still fall, this leaves timerDefault at 6 and
                            // splitHold false; attack entry then retries until the board settles.
                            HoldGemOnSplit();
                            holdPiece = true;
                            holdCollision = false;
                            piece.HardBottomCollision = false;
                        }
                        else
                        {
                            // Without a collision the piece falls a fixed 1/60 row per frame,
                            // whatever the elapsed time, which is one row per second at 60 frames
                            // per second.
                            piece.positionRow += (1f / 60);
                        }
                        #endregion

                        // Grid logic runs on a fixed interval of about 0.083 seconds, not every
                        // frame; dropTime is cleared only at the end of that block.
                        dropTime += elapsed;

                        // every 1/12th second, process the next game screen stage and clear gems not in an event, then look for events
                        if (dropTime > (1f / 12))
                        {
                            // Order matters: loose gems first fall one row, and CheckSwap then
                            // decides from the new layout whether the board has settled.
                            DropPieces();
                            CheckSwap();

                            //reset timer causes gems to drop on next row
                            if (setTimer)
                            {
                                // After a lock, matching runs once on the tick that follows, so
                                // blocks made by the new piece are marked and their timers synced.
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }


                            // look for lines that are part of an event
                            Linkers();
                            // A result of -1 means there is no piece for the failsafe to break.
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
                            
                            // if an animation is about to begin, stop everything from looping
                            PieceAnimator();
                            // If an animation starts, the state becomes Piece and the jump skips
                            // both the rest of the pipeline and the dropTime reset. dropTime
                            // therefore stays above the interval, and the pipeline runs again on
                            // the first frame back in the None state.
                            if (animatePiece || animateGem)
                            {
                                GamePlayScreen.AnimationState = Animation.Piece;
                                // This jump also leaves the None block before the wood duration
                                // check, so woodDurationTimer does not grow on this frame.
                                goto EnemyTimerReset;
                            }

                            // FindExplosions sets explosionFound, which decides whether this tick
                            // handles an explosion or tries attack entry.
                            FindExplosions();

                            // set animation flags
                            if (explosionFound == true)
                            {
                                // gemDropped is cleared before DropGem so that it reports whether
                                // any group moved on this tick; FindMaxValue supplies the highest
                                // group label to process.
                                gemDropped = false;
                                Gem();
                                DropGem(FindMaxValue());
                                if (gemDropped == false)
                                {
                                    CheckSwap();
                                    if (isSwapped == true)
                                    {
                                        explosionFound = false;
                                        timerDefault = 0;
                                        // Each settled explosion counts as one more chain link and
                                        // multiplies the score multiplier by 1.5: 1, then 1.5,
                                        // 2.25, 3.375. MaxChain keeps the longest chain so far.
                                        chainMult *= 1.5f;
                                        chain++;

                                        if (chain > MaxChain)
                                        {
                                            MaxChain = chain;
                                        }

                                        // With timerDefault briefly 0, blocks formed by the chain
                                        // get timer 0, which holds attack entry at the check
                                        // below; the value then goes back to 5.
                                        WriteGemsToGrid();
                                        ResetTimer();
                                        timerDefault = 5;
                                    }
                                }
                                // The drop counter and the drop grid are reset on every explosion
                                // tick, whether or not a group moved.
                                gemCounter = 0;
                                InitializeDropGrid();
                            }//end explosionFound
                            // Attack entry runs only when there is no pending explosion, the board
                            // has settled and a locked piece is waiting to be replaced.
                            if (explosionFound == false && isSwapped == true && holdPiece == true)
                            {
                                // Any cell with timer 0 postpones entry to a later tick; the jump
                                // still reaches the dropTime reset.
                                for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                                {
                                    for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                                    {
                                        if (GamePlayScreen.timerGrid[i, j] == 0)
                                        {
                                            goto holdActionPerform;
                                        }
                                    }
                                }


                                #region AttackEntry

                                // If the split hold has not finished, it is retried; if it
                                // finishes now, the timers are scanned again because
                                // IncrementTimer has just run.
                                if (splitHold == false)
                                {
                                    HoldGemOnSplit();

                                    if (splitHold == true)
                                    {
                                        for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                                        {
                                            for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                                            {
                                                if (GamePlayScreen.timerGrid[i, j] == 0)
                                                {
                                                    goto holdActionPerform;
                                                }
                                            }
                                        }
                                    }
                                }


                                // Normal path: the first positive piecesBroken entry adds one
                                // CalculateFreeze result to timerFreeze, then every entry is
                                // cleared and the loop stops, so freeze is added at most once per
                                // entry.
                                if (!(failSafe.FailsafeEnabled) && splitHold == true)
                                {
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

                                    // The first time tierOne holds, this stamps the shape, starts
                                    // the tree animation and jumps out without spawning a piece.
                                    // holdPiece stays true, so entry runs again after the
                                    // animation, when the triggered flag sends it past this
                                    // branch. The jump means at most one tier fires per tick.
                                    if (tierOne && attackTriggered1 == false)
                                    {
                                        GamePlayScreen.AnimationState = Animation.Tree;
                                        SetWood1();
                                        attackTriggered1 = true;
                                        woodOn = true;
                                        goto EnemyTimerReset;
                                    }

                                    // Tier two follows the same pattern as tier one, on a later
                                    // entry.
                                    if (tierTwo && attackTriggered2 == false)
                                    {
                                        GamePlayScreen.AnimationState = Animation.Tree;
                                        SetWood2();
                                        attackTriggered2 = true;
                                        woodOn = true;
                                        goto EnemyTimerReset;
                                    }


                                    // WinCondition sets winCondition; GameOver runs whenever this
                                    // check did not find a win, and a new piece spawns only if
                                    // gameOver is still false.
                                    WinCondition();

                                    if (winCondition == false)
                                    {
                                        GameOver();
                                    }

                                    // ChainAmount prepares the chain text that Draw shows;
                                    // MoveToCurrent brings in the next piece, and clearing
                                    // holdPiece ends attack entry.
                                    if (GamePlayScreen.gameOver == false)
                                    {
                                        ChainAmount();
                                        piece.MoveToCurrent();
                                        holdPiece = false;
                                    }
                                }
                                else if (failSafe.FailsafeEnabled && splitHold == true)
                                {
                                    // Failsafe path: the failsafe piece becomes the current piece
                                    // and the failsafe is switched off; freeze, attacks and the
                                    // win check are skipped on this tick.
                                    piece.MoveFailsafeToCurrent();
                                    holdPiece = false;
                                    failSafe.FailsafeEnabled = false;
                                }

                                #endregion
                            }//end failsafetooperform
                        holdActionPerform:;

                            dropTime = 0;

                        }//end interval check

                        // Wood time builds up only on frames spent in the None state, so the tree
                        // animation itself does not count toward the 20 seconds.
                        if (woodOn)
                        {
                            woodDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            // When the wood expires, InitializeWoodGrid runs and the Done
                            // animation starts to rewind the sprite. WriteGemsToGrid then marks
                            // blocks the wood had been blocking, and explosionFound makes the next
                            // tick take the explosion path.
                            if (woodDurationTimer >= 20.0f)
                            {
                                woodDurationTimer = 0.0f;
                                woodOn = false;
                                GamePlayScreen.AnimationState = Animation.Done;
                                InitializeWoodGrid();
                                WriteGemsToGrid();
                                explosionFound = true;
                            }
                        }
                        
                        

                    }

                // This point is reached both by normal flow and by the jumps above, so the
                // animation section below runs on every active frame, whatever the state.
                EnemyTimerReset:;

                    #region animation and graphic controls

                    // Tree state: woodTimer counts milliseconds. The cue plays once per attack
                    // (Tree1 when only tier one is active, Tree2 when both are), and treePlayed
                    // resets when the animation ends.
                    if (GamePlayScreen.AnimationState == Animation.Tree)
                    {
                        woodTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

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

                        // A new frame every woodInterval milliseconds. Past the last frame the
                        // state returns to None, gems are reset and matched again, and unmarked
                        // timers are cleared. woodCurrentFrame stays at its last value, so Draw
                        // keeps showing the grown tree and Done can rewind from that frame.
                        if (woodTimer > woodInterval)
                        {
                            if (tierOne && !tierTwo)
                            {
                                woodCurrentFrame++;

                                if (woodCurrentFrame > woodFrameCount - 1)
                                {                                
                                    GamePlayScreen.AnimationState = Animation.None;
                                    ResetGems();
                                    WriteGemsToGrid();
                                    ResetWoodTimer();
                                    treePlayed = false;
                                }
                            }
                            else if (tierOne && tierTwo)
                            {
                                woodCurrentFrame++;

                                if (woodCurrentFrame > woodFrameCount2 - 1)
                                {
                                    GamePlayScreen.AnimationState = Animation.None;
                                    ResetGems();
                                    WriteGemsToGrid();
                                    ResetWoodTimer();
                                    treePlayed = false;
                                }
                            }
                            woodTimer = 0f;
                        }

                        // The tier-one sheet holds 8 frames per row; for example, frame 10 is
                        // column 2 of row 1, so x = 2 × width and y = height.
                        if (tierOne && !tierTwo )
                        {
                            if (woodCurrentFrame < 8)
                            {
                                sourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth1, 0, woodSpriteWidth1, woodSpriteHeight1);
                            }
                            else if (woodCurrentFrame >= 8)
                            {
                                sourceRect = new Rectangle((woodCurrentFrame - 8) * woodSpriteWidth1, woodSpriteHeight1, woodSpriteWidth1, woodSpriteHeight1);
                            }
                        }


                        // The tier-two sheet holds 6 frames per row over four rows; for example,
                        // frame 14 is column 2 of row 2, so y = 2 × height.
                        if (tierOne && tierTwo && !tierThree)
                        {
                            if (woodCurrentFrame < 6)
                            {
                                sourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth2, 0, woodSpriteWidth2, woodSpriteHeight2);
                            }
                            else if (woodCurrentFrame >= 6 && woodCurrentFrame < 12)
                            {
                                sourceRect = new Rectangle((woodCurrentFrame - 6 )* woodSpriteWidth2, woodSpriteHeight2, woodSpriteWidth2, woodSpriteHeight2);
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

                    }


                    // Done state: the frames step back one per interval, mapped through the same
                    // sheet layout as during growth.
                    if (GamePlayScreen.AnimationState == Animation.Done)
                    {
                        woodTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (woodTimer > woodInterval)
                        {
                            woodCurrentFrame--;

                            // At frame 0 the state returns to None; Draw then stops showing the
                            // sprite, because it draws in the None state only while the frame is
                            // not 0.
                            if (woodCurrentFrame == 0)
                            {
                                GamePlayScreen.AnimationState = Animation.None;
                            }

                            woodTimer = 0f;
                        }

                        if (tierOne && !tierTwo)
                        {
                            if (woodCurrentFrame < 8)
                            {
                                sourceRect = new Rectangle(woodCurrentFrame * woodSpriteWidth1, 0, woodSpriteWidth1, woodSpriteHeight1);
                            }
                            else if (woodCurrentFrame >= 8)
                            {
                                sourceRect = new Rectangle((woodCurrentFrame - 8 )* woodSpriteWidth1, woodSpriteHeight1, woodSpriteWidth1, woodSpriteHeight1);
                            }
                        }


                        if (tierOne && tierTwo && !tierThree)
                        {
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
                    }
                    #endregion

                }//end isactive

                // get the rest of the screen ready for display
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            }//end gameover
        }

        /// <summary>
        /// Draw game object onto the screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // setup
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // First batch: background, grid, next-piece box, the falling piece, the unmarked gems
            // and the gem animation, drawn in call order with non-premultiplied alpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // draw background room
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            // draw grid box and upcoming pieces box

            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            // draw current piece
            piece.Draw(this, gameTime);

            // covery bottom wall for piece
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            // Redraws a strip of background and the grid's top edge over the area where the piece
            // spawns, so a piece above the visible grid is hidden.
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);


            // draw colored pieces in the grid
            for (int i = 0; i < GamePlayScreen.GridHeight; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    // Only unmarked gems with a timer other than 0 are drawn here, using their
                    // gridSize value as an index into pieceTextures; marked gems are left out of
                    // this loop.
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && GamePlayScreen.timerGrid[i, j] != 0)
                    {
                        Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], pos, Color.White);
                    }
                }
            }


            // GemAnimation draws after the static gems and before the cover strips, so its sprites
            // are also clipped at the top edge.
            GemAnimation(gameTime, spriteBatch);

            // cover any first row pieces
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            // The same cover strips are drawn again so that gems in the first row stay hidden.
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            // The first batch is closed before base.Draw, and a second batch opens afterwards, so
            // the tree and the chain text are drawn on top of whatever the base class draws.
            spriteBatch.End();

            // transfer any sprites needed on top of the screen, such as the pause screen
            base.Draw(gameTime);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            if (GamePlayScreen.AnimationState == Animation.Tree || GamePlayScreen.AnimationState == Animation.Done)
            {
                if (tierOne && !tierTwo)
                {
                    // The tier-one tree is anchored at grid cell (13,2), raised by 10 pixels.
                    Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(13, 2) + new Vector2(0.0f, -10.0f);
                    destRect = new Rectangle((int)pos.X, (int)pos.Y, woodSpriteWidth1, woodSpriteHeight1);
                    spriteBatch.Draw(woodSpriteSheet1, destRect, sourceRect, Color.White);
                }

                if (tierOne && tierTwo)
                {
                    // The tier-two tree is anchored at grid cell (11,0), raised by 15 pixels.
                    Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0.0f, -15.0f);
                    destRect = new Rectangle((int)pos.X, (int)pos.Y, woodSpriteWidth2, woodSpriteHeight2);
                    spriteBatch.Draw(woodSpriteSheet2, destRect, sourceRect, Color.White);

                }
            }

            //this is needed to draw above the grid sprite
            if (GamePlayScreen.AnimationState == Animation.None || GamePlayScreen.AnimationState == Animation.Piece)
            {
                // Outside the Tree and Done states, the last frame stays on screen while
                // woodCurrentFrame is not 0, which keeps a grown tree visible until the Done
                // animation rewinds it.
                if (woodCurrentFrame != 0)
                { 
                    if (tierOne && !tierTwo)
                    {
                        Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(13, 2) + new Vector2(0.0f, -10.0f);
                        destRect = new Rectangle((int)pos.X, (int)pos.Y, woodSpriteWidth1, woodSpriteHeight1);
                        spriteBatch.Draw(woodSpriteSheet1, destRect, sourceRect, Color.White);
                    }

                    if (tierOne && tierTwo && !tierThree)
                    {
                        Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0.0f, -15.0f);
                        destRect = new Rectangle((int)pos.X, (int)pos.Y, woodSpriteWidth2, woodSpriteHeight2);
                        spriteBatch.Draw(woodSpriteSheet2, destRect, sourceRect, Color.White);
                    }
                }
            }
            
            

            //chain amount counter display
            Vector2 size = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * .07f / 0.12f;
            // Draws the chain text four times: black copies offset by one pixel up-left and
            // down-right form an outline, then a white copy sits at the centre. The scale is
            // 0.07/0.12, about 0.583, and is applied to the measured size too, so x = (1280 −
            // width) / 2 centres it; a measured width of 240 gives 140 and x = 570.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size.X) / 2 - 1, 599), Color.Black, 0.0f, Vector2.Zero, .07f / 0.12f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size.X) / 2 + 1, 601), Color.Black, 0.0f, Vector2.Zero, .07f / 0.12f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size.X) / 2, 600), Color.White, 0.0f, Vector2.Zero, .07f / 0.12f, SpriteEffects.None, 0);
            // The last copy uses the other font in white at alpha 128, laid over the white copy at
            // the same position and scale.
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280 - size.X) / 2, 600), new Color(Byte.MaxValue, Byte.MaxValue, Byte.MaxValue, (byte)128), 0.0f, Vector2.Zero, .07f / 0.12f, SpriteEffects.None, 0);

            spriteBatch.End();
        }



	}
}
