/*
 * Runs one puzzle stage on the GamePlayScreen grid, where each cell is described by parallel
 * row-by-column arrays: gridSize holds the contents, with timerGrid, gemState and gemDropGrid
 * alongside it. The constructor scales the stage tuning and places five 3x3 ice blocks with ids 9
 * and 11 to 14. Update moves the falling piece, and every twelfth of a second it runs a step:
 * pieces and gems drop, burnt cells (value 8) next to zero-timer cells are cleared, ice cracks,
 * and then either an animation starts or the next piece is handed over. Two one-time fire attacks
 * burn random free cells, which end up as value 8. Draw renders the same arrays, one crack-stage
 * sprite per ice block, the flames and the chain text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Acupwnture
{
    public class ChallengeTwo : GamePlayScreen
    {
        #region Fields

        /// <summary>
        /// Running count of cells numbered into burnGrid by FindFireValues1 and FindFireValues2.
        /// Neither method resets it, so numbering starts at 1 only when it is 0 on entry.
        /// FindFireValues1 runs once and relies on the field's initial 0, and Update sets it to 0
        /// before calling FindFireValues2.
        /// </summary>
        int counter;

        //Animation Trigger Joints
        int breakCounter3;
        /// <summary>
        /// Cracks counted on the ice block with id 13. IceExplode adds at most one per call, and at
        /// breakCounterMax it sets animateIce5. Draw shows iceAttack1a at 0 cracks and iceAttack1b
        /// at 1.
        /// </summary>
        int breakCounter4;
        /// <summary>
        /// Same for the block with id 14, whose explosion flag is animateIce6.
        /// </summary>
        int breakCounter5;

        //Check Matching Joints
        bool checkIceDrop3;
        /// <summary>
        /// Set by DropGem when a cell of the id 13 block moves down a row. Update turns it into one
        /// extra crack when it reaches the next-piece hand-over.
        /// </summary>
        bool checkIceDrop4;
        /// <summary>
        /// Same for id 14. Update checks the five flags in order 1 to 5 and consumes only one per
        /// step.
        /// </summary>
        bool checkIceDrop5;

        #endregion

        #region Initialization

        /// <summary>
        /// Sets the stage tuning and the starting board. As a constructor it runs before
        /// LoadContent, so it works only with arrays and numbers, not textures.
        /// </summary>
        public ChallengeTwo()
        {
            // Two cracks explode an ice block: IceExplode compares each block's crack counter to
            // this with >=, and Draw only has sprites for counts 0 and 1.
            breakCounterMax = 2;

            // Five per-stage thresholds, scaled in place by StageData.stageModifier; with a
            // modifier of 1.5 the first entry 30 becomes 45 and the third, 110, becomes 165.
            bars.stageRequirements = new float[] { 30f, 30f, 110f, 50f, 90f };
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] =
                    bars.stageRequirements[i] *
                    StageData.stageModifier;
            }

            // Per-stage timer factors scaled by StageData.freezeTimerModifier; with a modifier of
            // 2, .5 becomes 1 and 1.25 becomes 2.5. Both arrays are newly allocated here, so the
            // scaling is applied once per screen instance.
            bars.timerModifer = new float[] { .5f, 1.5f, 1f, .75f, 1.25f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] =
                    bars.timerModifer[i] *
                    StageData.freezeTimerModifier;
            }

            // Each fire attack may run once per screen; Update sets these flags when it starts the
            // matching attack.
            attackTriggered1 = false;
            attackTriggered2 = false;

            // No ice cell has moved yet, so no pending crack is recorded for any of the five
            // blocks.
            checkIceDrop1 = false;
            checkIceDrop2 = false;
            checkIceDrop3 = false;
            checkIceDrop4 = false;
            checkIceDrop5 = false;

            // WriteIceToGrid1 reuses endLocation as scratch space for each block's pixel position.
            endLocation = new Vector2(0.0f, 0.0f);
            // Shared by both FindFireValues methods to pick cells; an unseeded Random is not
            // repeatable between runs.
            randomizer = new System.Random();
            // InitializeFireGrid runs before the ice is placed. WriteIceToGrid1 then writes 45
            // cells, five 3x3 blocks, into gridSize, gemState and timerGrid.
            InitializeFireGrid();
            WriteIceToGrid1();
        }

        /// <summary>
        /// Loads the stage textures from the game's ContentManager and positions them from the
        /// current viewport. base.LoadContent runs last, after these fields are set.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireWaterBackground");
            // Aligns the background's bottom-right corner with the viewport's: a 1280x720 viewport
            // and a 1280x800 texture give Y = -80, so the top 80 pixels fall off screen.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireWaterGrid");
            // Centres the grid with integer division: a 1280-wide viewport and a 401-wide texture
            // give X = 879 / 2 = 439, dropping the half pixel.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextWater");

            fireSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/FireAttack");

            // The two crack stages Draw chooses between for every ice block: 1a for 0 cracks and
            // 1b for 1.
            iceAttack1a = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack1a");
            iceAttack1b = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack1b");

            base.LoadContent();
        }

        #endregion

        #region Coal

        /// <summary>
        /// Clears burnt cells, the value 8 that the fire animation leaves behind, when they share
        /// an edge with a cell whose timer is 0. Each cleared cell gets explosion and smoke
        /// particles. The bounds tests keep the four neighbour reads inside the grid. The outer
        /// loop repeats the full scan GridHeight times.
        /// </summary>
        void Coal()
        {
            for (int j = 0; j < GridHeight; j++)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (timerGrid[i, k] == 0)
                        {
                            // Right neighbour: the k < GridWidth - 1 test keeps the last column
                            // from reading past the edge. Setting -1 makes the cell empty for
                            // every other check in this class.
                            if (k < GridWidth - 1 && gridSize[i, k + 1] == 8)
                            {
                                gridSize[i, k + 1] = -1;
                                // The 20,20 offset is half of the 40 that WriteIceToGrid1 divides
                                // GridCoordinates by per cell, so the particles start mid-cell.
                                Vector2 explosionLocation = Piece.startingPiecePosition + Piece.GridCoordinates(i, k + 1) + new Vector2(20f, 20f);
                                coalExplosion.AddParticles(explosionLocation);
                                coalSmoke.AddParticles(explosionLocation);
                            }
                            if (k > 0 && gridSize[i, k - 1] == 8)
                            {
                                gridSize[i, k - 1] = -1;
                                Vector2 explosionLocation = Piece.startingPiecePosition + Piece.GridCoordinates(i, k - 1) + new Vector2(20f, 20f);
                                coalExplosion.AddParticles(explosionLocation);
                                coalSmoke.AddParticles(explosionLocation);
                            }
                            if (i < GridHeight - 1 && gridSize[i + 1, k] == 8)
                            {
                                gridSize[i + 1, k] = -1;
                                Vector2 explosionLocation = Piece.startingPiecePosition + Piece.GridCoordinates(i + 1, k) + new Vector2(20f, 20f);
                                coalExplosion.AddParticles(explosionLocation);
                                coalSmoke.AddParticles(explosionLocation);
                            }
                            if (i > 0 && gridSize[i - 1, k] == 8)
                            {
                                gridSize[i - 1, k] = -1;
                                Vector2 explosionLocation = Piece.startingPiecePosition + Piece.GridCoordinates(i - 1, k) + new Vector2(20f, 20f);
                                coalExplosion.AddParticles(explosionLocation);
                                coalSmoke.AddParticles(explosionLocation);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Fire

        /// <summary>
        /// Picks up to four cells for the first fire attack. Every occupied cell with gemState 0 is
        /// numbered 1..N in row-major order into burnGrid. If N is 4 or less, all of them burn;
        /// otherwise four distinct numbers are drawn. The picks go to fireAnimationGrid, which
        /// Update turns into flames and then into value 8.
        /// </summary>
        void FindFireValues1()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int k = 0; k < GridWidth; k++)
                {
                    if (gridSize[i, k] != -1 && gemState[i, k] == 0)
                    {
                        // Numbering continues from counter's current value, which is its initial 0
                        // on this method's single run.
                        counter++;
                        burnGrid[i, k] = counter;
                    }
                }
            }

            // With four or fewer candidates, every one is marked and no random draw is made.
            if (counter <= 4)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (gridSize[i, k] != -1 && gemState[i, k] == 0)
                        {
                            fireAnimationGrid[i, k] = 1;
                        }
                    }
                }
            }
            else if (counter > 4)
            {
                for (int l = 0; l < 4; l++)
                {
                    // Next(1, counter + 1) returns 1..counter inclusive. The chosen cell is marked
                    // and zeroed, and every higher number shifts down by one, so after counter--
                    // the numbers still run 1..counter with no gap and no cell is picked twice.
                    // Example: six cells, draw 3: cell 3 burns, cells 4, 5 and 6 become 3, 4 and
                    // 5, and counter is 5.
                    fireValue = randomizer.Next(1, counter + 1);

                    for (int i = 0; i < GridHeight; i++)
                    {
                        for (int k = 0; k < GridWidth; k++)
                        {
                            if (burnGrid[i, k] == fireValue)
                            {
                                fireAnimationGrid[i, k] = 1;
                                // The cell is zeroed before the > test, so the chosen cell is not
                                // shifted; 0 is never drawn again because draws start at 1.
                                burnGrid[i, k] = 0;
                            }
                            if (burnGrid[i, k] > fireValue)
                            {
                                burnGrid[i, k]--;
                            }
                        }
                    }
                    counter--;
                }
            }
        }

        /// <summary>
        /// Second fire attack, picking up to eight cells. The numbering skips cells already burnt
        /// (value 8), so random picks land on other occupied cells, and Update zeroes counter
        /// before the call. The fallback for eight or fewer candidates has no value-8 test, so it
        /// marks every occupied cell with gemState 0, burnt ones included.
        /// </summary>
        void FindFireValues2()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int k = 0; k < GridWidth; k++)
                {
                    if (gridSize[i, k] != -1 && gemState[i, k] == 0 && gridSize[i, k] != 8)
                    {
                        counter++;
                        burnGrid[i, k] = counter;
                    }
                }
            }

            if (counter <= 8)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (gridSize[i, k] != -1 && gemState[i, k] == 0)
                        {
                            fireAnimationGrid[i, k] = 1;
                        }
                    }
                }
            }
            else if (counter > 8)
            {
                for (int l = 0; l < 8; l++)
                {
                    // Same draw-and-shift as FindFireValues1, run eight times: with 10 candidates,
                    // counter goes from 10 down to 2 and eight distinct cells burn.
                    fireValue = randomizer.Next(1, counter + 1);

                    for (int i = 0; i < GridHeight; i++)
                    {
                        for (int k = 0; k < GridWidth; k++)
                        {
                            if (burnGrid[i, k] == fireValue)
                            {
                                fireAnimationGrid[i, k] = 1;
                                burnGrid[i, k] = 0;
                            }
                            if (burnGrid[i, k] > fireValue)
                            {
                                burnGrid[i, k]--;
                            }
                        }
                    }
                    counter--;
                }
            }
        }

        #endregion

        #region Drop Gem

        /// <summary>
        /// Moves each gem id from 1 to numberOfGems down one row, but only when all of its cells
        /// can move. All four parallel arrays are swapped, so timers and states travel with the
        /// cell. A gem falls at most one row per call; Update calls this once per step and reads
        /// gemDropped to learn whether anything moved.
        /// </summary>
        protected override void DropGem(int numberOfGems)
        {
            for (int k = 1; k <= numberOfGems; k++)
            {
                // For each gem, dropsNeeded counts its cells in rows 0 to GridHeight-2, and
                // numberOfGemDrops counts those whose lower neighbour is empty or the same gem.
                int numberOfGemDrops = 0;
                int dropsNeeded = 0;

                //Counting Blocks
                for (int i = 0; i < GridHeight - 1; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (gemDropGrid[i, j] == k)
                        {
                            dropsNeeded++;
                            // A cell on the second-last row counts only when the bottom row below
                            // it is empty, not when that cell holds the same gem; bottom-row cells
                            // are never counted. Example: cells on rows GridHeight-3 and
                            // GridHeight-2 over an empty bottom row give 2 of 2 and fall. Now on
                            // GridHeight-2 and GridHeight-1, they give 0 of 1 and stay.
                            if ((gemDropGrid[i + 1, j] == gemDropGrid[i, j] || gridSize[i + 1, j] == -1) && i != GridHeight - 2)
                            {
                                numberOfGemDrops++;
                            }
                            else if (i == GridHeight - 2 && gridSize[i + 1, j] == -1)
                            {
                                numberOfGemDrops++;
                            }
                        }
                    }
                }

                //Dropping Blocks
                for (int i = GridHeight - 2; i >= 0; i--)
                {
                    for (int j = GridWidth - 1; j >= 0; j--)
                    {
                        // Rows run bottom-up, so a gem's lower cell moves first and the upper cell
                        // then swaps into the space it left. Example: a gem on rows 3 and 4 over
                        // an empty row 5: row 4 swaps with 5, then row 3 with 4, leaving the gem
                        // on rows 4 and 5. The counts are fixed before this loop, so every cell of
                        // a gem moves or none does.
                        if (gemDropGrid[i, j] == k && numberOfGemDrops > 0 && dropsNeeded > 0 && numberOfGemDrops == dropsNeeded)
                        {
                            // When an ice cell is part of the moving gem, a pending crack is
                            // recorded for its block. A block with several moving cells sets the
                            // same flag more than once and still yields one crack.
                            if (gridSize[i, j] == 9)
                            {
                                checkIceDrop1 = true;
                            }

                            if (gridSize[i, j] == 11)
                            {
                                checkIceDrop2 = true;
                            }

                            if (gridSize[i, j] == 12)
                            {
                                checkIceDrop3 = true;
                            }

                            if (gridSize[i, j] == 13)
                            {
                                checkIceDrop4 = true;
                            }

                            if (gridSize[i, j] == 14)
                            {
                                checkIceDrop5 = true;
                            }

                            int gridSizeTemp = gridSize[i, j];
                            gridSize[i, j] = gridSize[i + 1, j];
                            gridSize[i + 1, j] = gridSizeTemp;

                            int timerGridTemp = timerGrid[i, j];
                            timerGrid[i, j] = timerGrid[i + 1, j];
                            timerGrid[i + 1, j] = timerGridTemp;

                            int gemDropGridTemp = gemDropGrid[i, j];
                            gemDropGrid[i, j] = gemDropGrid[i + 1, j];
                            gemDropGrid[i + 1, j] = gemDropGridTemp;

                            int gemStateTemp = gemState[i, j];
                            gemState[i, j] = gemState[i + 1, j];
                            gemState[i + 1, j] = gemStateTemp;

                            // Tells Update that a gem moved, so this step skips the swap check and
                            // the chain count.
                            gemDropped = true;
                        }
                    }
                }
            }
        }

        #endregion

        #region Ice

        /// <summary>
        /// Adds cracks and triggers explosions for the five ice blocks. For each block, a scan
        /// stops at the first cell with that id whose upper neighbour (row i - 1) has timer 0,
        /// adding one crack and a sound. Then each block at breakCounterMax or more that still has
        /// cells sets its flag: ids 9, 11, 12, 13 and 14 map to animateIce1, 3, 4, 5 and 6.
        /// </summary>
        void IceExplode()
        {
            for (int i = 0; i < GridHeight - 1; i++)
            {
                for (int k = 0; k < GridWidth; k++)
                {
                    if (gridSize[i, k] == 9 && timerGrid[i - 1, k] == 0)
                    {
                        breakCounter1++;
                        AudioManager.PlayCue("IceCrack");
                        // The goto leaves both loops at once, so a block gains at most one crack
                        // per call however many of its cells touch a zero-timer cell.
                        goto exitL1;
                    }
                }
            }
            exitL1:

            for (int i = 0; i < GridHeight - 1; i++)
            {
                for (int k = 0; k < GridWidth; k++)
                {
                    if (gridSize[i, k] == 11 && timerGrid[i - 1, k] == 0)
                    {
                        breakCounter2++;
                        AudioManager.PlayCue("IceCrack");
                        goto exitL2;
                    }
                }
            }
            exitL2:

            for (int i = 0; i < GridHeight - 1; i++)
            {
                for (int k = 0; k < GridWidth; k++)
                {
                    if (gridSize[i, k] == 12 && timerGrid[i - 1, k] == 0)
                    {
                        breakCounter3++;
                        AudioManager.PlayCue("IceCrack");
                        goto exitL3;
                    }
                }
            }
            exitL3:

            for (int i = 0; i < GridHeight - 1; i++)
            {
                for (int k = 0; k < GridWidth; k++)
                {
                    if (gridSize[i, k] == 13 && timerGrid[i - 1, k] == 0)
                    {
                        breakCounter4++;
                        AudioManager.PlayCue("IceCrack");
                        goto exitL4;
                    }
                }
            }
            exitL4:

            for (int i = 0; i < GridHeight - 1; i++)
            {
                for (int k = 0; k < GridWidth; k++)
                {
                    if (gridSize[i, k] == 14 && timerGrid[i - 1, k] == 0)
                    {
                        breakCounter5++;
                        AudioManager.PlayCue("IceCrack");
                        goto exitL5;
                    }
                }
            }
            exitL5:

            if (breakCounter1 >= breakCounterMax)
            {
                // The cue plays once for every remaining cell of the block, nine times for an
                // intact 3x3 block. The flag is set again on each call while the counter stays at
                // or above the limit.
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (gridSize[i, k] == 9)
                        {
                            animateIce1 = true;
                            AudioManager.PlayCue("IceXplode3");
                        }
                    }
                }
            }

            if (breakCounter2 >= breakCounterMax)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (gridSize[i, k] == 11)
                        {
                            animateIce3 = true;
                            AudioManager.PlayCue("IceXplode3");
                        }
                    }
                }
            }

            if (breakCounter3 >= breakCounterMax)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (gridSize[i, k] == 12)
                        {
                            animateIce4 = true;
                            AudioManager.PlayCue("IceXplode3");
                        }
                    }
                }
            }

            if (breakCounter4 >= breakCounterMax)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (gridSize[i, k] == 13)
                        {
                            animateIce5 = true;
                            AudioManager.PlayCue("IceXplode3");
                        }
                    }
                }
            }

            if (breakCounter5 >= breakCounterMax)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (gridSize[i, k] == 14)
                        {
                            animateIce6 = true;
                            AudioManager.PlayCue("IceXplode3");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places the five 3x3 ice blocks. Each block's top-left cell comes from the pixel position
        /// GridCoordinates returns, divided by 40 per axis, with Y giving the row and X the column.
        /// The nine cells get the block's id, gemState 1 and timer -1. gemState 1 keeps them out of
        /// the fire picks, which need gemState 0, and out of Draw's pass over settled cells.
        /// </summary>
        void WriteIceToGrid1()
        {
            //Piece 1
            endLocation = Piece.GridCoordinates(14, 0);
            // The cast happens before the integer division, so a position of 85 gives cell 2;
            // positions not on a multiple of 40 round down.
            int xLocation = (int)endLocation.X / 40;
            int yLocation = (int)endLocation.Y / 40;

            for (int i = yLocation; i < yLocation + 3; i++)
            {
                for (int j = xLocation; j < xLocation + 3; j++)
                {
                    // There is no bounds check here, so the block's rows y to y+2 and columns x to
                    // x+2 must lie inside the grid.
                    gridSize[i, j] = 9;
                    gemState[i, j] = 1;
                    timerGrid[i, j] = -1;
                }
            }

            //Piece 2
            endLocation = Piece.GridCoordinates(14, 4);
            xLocation = (int)endLocation.X / 40;
            yLocation = (int)endLocation.Y / 40;

            for (int i = yLocation; i < yLocation + 3; i++)
            {
                for (int j = xLocation; j < xLocation + 3; j++)
                {
                    gridSize[i, j] = 11;
                    gemState[i, j] = 1;
                    timerGrid[i, j] = -1;
                }
            }

            //Piece 3
            endLocation = Piece.GridCoordinates(11, 2);
            xLocation = (int)endLocation.X / 40;
            yLocation = (int)endLocation.Y / 40;

            for (int i = yLocation; i < yLocation + 3; i++)
            {
                for (int j = xLocation; j < xLocation + 3; j++)
                {
                    gridSize[i, j] = 12;
                    gemState[i, j] = 1;
                    timerGrid[i, j] = -1;
                }
            }

            //Piece 4
            endLocation = Piece.GridCoordinates(8, 0);
            xLocation = (int)endLocation.X / 40;
            yLocation = (int)endLocation.Y / 40;

            for (int i = yLocation; i < yLocation + 3; i++)
            {
                for (int j = xLocation; j < xLocation + 3; j++)
                {
                    gridSize[i, j] = 13;
                    gemState[i, j] = 1;
                    timerGrid[i, j] = -1;
                }
            }

            //Piece 5
            endLocation = Piece.GridCoordinates(8, 4);
            xLocation = (int)endLocation.X / 40;
            yLocation = (int)endLocation.Y / 40;

            for (int i = yLocation; i < yLocation + 3; i++)
            {
                for (int j = xLocation; j < xLocation + 3; j++)
                {
                    gridSize[i, j] = 14;
                    gemState[i, j] = 1;
                    timerGrid[i, j] = -1;
                }
            }
        }

        /// <summary>
        /// Sets timer -1 on every cell with gemState 0 and leaves ice cells (gemState 1) unchanged.
        /// </summary>
        void ResetAttackTimer()
        {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (gemState[i, k] == 0)
                        {
                            timerGrid[i, k] = -1;
                        }
                    }
                }           
        }

        /// <summary>
        /// Slides the id 9 ice block down while the row under it is empty, and only before the
        /// second fire attack has been triggered. Columns are scanned in steps of 4, so the block's
        /// left column must be a multiple of 4. gridSize and gemState move with the block;
        /// timerGrid does not.
        /// </summary>
        void DropIce()
        {
            if (attackTriggered2 == false)
            {
                for (int i = 1; i < GridHeight - 3; i++)
                {
                    for (int k = 0; k < GridWidth; k += 4)
                    {
                        if (gridSize[i, k] == 9)
                        {
                            // Each move empties the block's top row and fills the row three below,
                            // shifting it one row, and the scan meets it again on the next row.
                            // Example: a block on rows 2 to 4 with rows 5 and 6 empty and row 7
                            // filled moves to rows 3 to 5, then 4 to 6, then stops at row 7.
                            if (gridSize[i + 3, k] == -1 && gridSize[i + 3, k + 1] == -1 && gridSize[i + 3, k + 2] == -1)
                            {
                                for (int j = k; j < k + 3; j++)
                                {
                                    gridSize[i, j] = -1;
                                    gemState[i, j] = 0;
                                }

                                for (int j = k; j < k + 3; j++)
                                {
                                    gridSize[i + 3, j] = 9;
                                    gemState[i + 3, j] = 1;
                                }
                            }
                            else
                            {
                                // A blocked move ends the whole method, not just this column.
                                return;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Per-frame logic that runs only while the game is not over, base.Update included. An
        /// active screen queues music, then in Animation.None moves the piece and runs the timed
        /// step. The fire animation is advanced after that, so an attack started in this call gets
        /// its first frame tick in the same call.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            #region Exit

            if (gameOver == false)
            {
                if (IsActive)
                {
                    #region Music

                    // Waits for 0.2 s of active time, then pushes eight tracks; musicQueued stops
                    // this from happening again.
                    if (musicQueued == false)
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

                    #endregion

                    // Game logic runs only when no animation is playing; Animation.Piece and
                    // Animation.Fire pause it until AnimationState is None again.
                    if (AnimationState == Animation.None)
                    {
                        #region Timer Updates

                        // This frame's elapsed time drives the freeze, failsafe and landing-hold
                        // timers; the piece's fall below does not use it.
                        float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        ConvertFreeze();

                        // While freeze time remains, enemyTimer is paused and freeze drains one
                        // unit per second. second is reset to 0 rather than reduced by 1, so the
                        // overshoot is dropped: at 0.016 s frames, 63 frames reach 1.008 and the
                        // 0.008 is lost. A negative timerFreeze matches neither branch.
                        if (timerFreeze == 0)
                        {
                            enemyTimer += seconds;
                        }
                        else if (timerFreeze > 0)
                        {
                            second += seconds;
                            if (second >= 1.0f)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }

                        // FailsafeTimer always runs. The cooldown counts up while TriggerCooldown
                        // is set and below 15 s; the first tick at or past 15 s, or any tick
                        // without TriggerCooldown, clears both.
                        failSafe.FailsafeTimer += seconds;
                        if (failSafe.TriggerCooldown == true && failSafe.FailsafeCooldown < 15)
                        {
                            failSafe.FailsafeCooldown += seconds;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }

                        DetectCollision();

                        // Landing grace period for a piece touching bottom without a hard drop.
                        // pieceHold grows on ticks without left or right input. The first tick
                        // with pieceHold over 0.3 s plays the cue and sets holdCollision, and the
                        // tick after that locks the piece.
                        if (piece.BottomCollision == true && holdCollision == false && piece.HardBottomCollision == false)
                        {
                            if (pieceHold <= 0.3f)
                            {
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) == true ||
                                    InputManager.IsActionTriggered(InputManager.Action.PieceLeft) == true)
                                {
                                    if (piece.BottomCollision == false)
                                    {
                                        pieceHold = 0.0f;
                                    }
                                }
                                else
                                {
                                    pieceHold += seconds;
                                }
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
                            // Falls by 1/60 of a row per Update call, not per second: 60 calls a
                            // second give one row a second, and 30 calls give half a row.
                            piece.positionRow += 1.0f / 60.0f;
                        }

                        #endregion

                        // The timed step runs every 1/12 s. dropTime is cleared only at the end of
                        // a step that started no attack and no animation. Otherwise it stays over
                        // the limit, so the first tick back in Animation.None runs a step at once.
                        dropTime += seconds;
                        if (dropTime > 1.0f / 12.0f)
                        {
                            DropPieces();

                            CheckSwap();

                            // setTimer marks a piece locked on this tick; its gems and timers are
                            // written only after DropPieces and CheckSwap have run.
                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }

                            #region Find Where Gems Touch

                            // Coal clears burnt cells next to zero-timer cells as the grid stands
                            // after Linkers, and the failsafe picks its piece after both have run.
                            Linkers();
                            Coal();
                            pieceToBreak = FailsafePieceToBreak();

                            #region Failsafe

                            // A value of -1 from FailsafePieceToBreak means there is no piece to
                            // break.
                            if (pieceToBreak != -1)
                            {
                                FailsafeBreak(pieceToBreak);
                            }

                            NewFailSafe();

                            #endregion

                            #endregion

                            #region Animation Trigger

                            ProcessFreeze();
                            ProcessScore();
                            ProcessBars();
                            ProcessBiggestExplosion();

                            TrackEnemyTimer();
                            // Ice cracks are counted after the process calls and before
                            // PieceAnimator, so an explosion flag IceExplode sets is seen by the
                            // check below in the same step.
                            IceExplode();

                            PieceAnimator();

                            //Trigger Animation State Piece
                            if (animatePiece == true
                                || animateGem == true
                                || animateIce1 == true
                                || animateIce2 == true
                                || animateIce3 == true
                                || animateIce4 == true
                                || animateIce5 == true
                                || animateIce6 == true)
                            {
                                // Any pending piece, gem or ice animation pauses game logic;
                                // explosions and the next piece wait until it ends.
                                AnimationState = Animation.Piece;
                            }
                            else
                            {
                                // No animation is pending, so the step looks for explosions. When
                                // one is found, gems are formed and dropped one row; a swap is
                                // checked only if nothing moved, and a swap counts as a chain
                                // link. chainMult grows by 1.5 per link: 1, 1.5, 2.25, 3.375.
                                FindExplosions();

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
                                            explosionFound = false;
                                            // timerDefault is 0 while WriteGemsToGrid and
                                            // ResetTimer run for the chain, and 5 afterwards.
                                            timerDefault = 0;
                                            chainMult = chainMult * 1.5f;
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
                                    // gemCounter and the drop grid are reset after every explosion
                                    // step, whether or not anything moved, so the next step starts
                                    // from a fresh drop grid.
                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }
                            #endregion

                            #region New Step

                                // attackStarted keeps dropTime from being cleared, so the step
                                // after an attack or an ice crack runs without the 1/12 s wait.
                                bool attackStarted = false;

                                // The next piece is handed over only on a settled board: no
                                // explosion, isSwapped set and a locked piece waiting. Any cell
                                // with timer 0 jumps to exitL, and the step retries later.
                                if (explosionFound == false && isSwapped == true && holdPiece == true)
                                {
                                    for (int i = 0; i < GridHeight; i++)
                                    {
                                        for (int j = 0; j < GridWidth; j++)
                                        {
                                            if (timerGrid[i, j] == 0)
                                            {
                                                goto exitL;
                                            }
                                        }
                                    }

                                    // HoldGemOnSplit is called again if it did not set splitHold
                                    // when the piece locked; if it sets it now, the board is
                                    // checked again for zero timers before going on.
                                    if (splitHold == false)
                                    {
                                        HoldGemOnSplit();
                                        if (splitHold == true)
                                        {
                                            for (int i = 0; i < GridHeight; i++)
                                            {
                                                for (int j = 0; j < GridWidth; j++)
                                                {
                                                    if (timerGrid[i, j] == 0)
                                                    {
                                                        goto exitL;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (failSafe.FailsafeEnabled == false && splitHold == true)
                                    {
                                        // Freeze is tallied once per hand-over. The first non-zero
                                        // entry triggers CalculateFreeze, the result is added to
                                        // timerFreeze, which Update drains one unit per second,
                                        // and every entry is cleared.
                                        for (int i = 0; i < piecesBroken.Length; i++)
                                        {
                                            if (piecesBroken[i] > 0.0f)
                                            {
                                                freeze = CalculateFreeze();
                                                //Tally Total Freeze Time. Thaw 1 Second at a Time
                                                timerFreeze += freeze;
                                                freeze = 0;
                                                for (int j = 0; j < piecesBroken.Length; j++)
                                                {
                                                    piecesBroken[j] = 0;
                                                }
                                                break;
                                            }
                                        }

                                        // One outcome per step, in this order: the first fire
                                        // attack, the second fire attack, one pending ice crack
                                        // (blocks 1 to 5 in order), and only then the win and loss
                                        // checks and the next piece. Each attack flag lets its
                                        // fire run once.
                                        if (tierOne == true && attackTriggered1 == false)
                                        {
                                            AnimationState = Animation.Fire;
                                            attackTriggered1 = true;
                                            FindFireValues1();
                                            attackStarted = true;
                                        }
                                        else if (tierTwo == true && attackTriggered2 == false)
                                        {
                                            AnimationState = Animation.Fire;
                                            attackTriggered2 = true;
                                            // FindFireValues2 numbers cells starting from counter,
                                            // so it is zeroed here; FindFireValues1 may leave it
                                            // non-zero.
                                            counter = 0;
                                            FindFireValues2();
                                            attackStarted = true;
                                        }
                                        else if (checkIceDrop1 == true)
                                        {
                                            breakCounter1++;
                                            AudioManager.PlayCue("IceCrack");
                                            checkIceDrop1 = false;
                                            // Setting explosionFound fails the hand-over test for
                                            // as long as it stays set; the crack also counts
                                            // toward the block's explosion.
                                            explosionFound = true;
                                            attackStarted = true;
                                        }
                                        else if (checkIceDrop2 == true)
                                        {
                                            breakCounter2++;
                                            AudioManager.PlayCue("IceCrack");
                                            checkIceDrop2 = false;
                                            explosionFound = true;
                                            attackStarted = true;
                                        }
                                        else if (checkIceDrop3 == true)
                                        {
                                            breakCounter3++;
                                            AudioManager.PlayCue("IceCrack");
                                            checkIceDrop3 = false;
                                            explosionFound = true;
                                            attackStarted = true;
                                        }
                                        else if (checkIceDrop4 == true)
                                        {
                                            breakCounter4++;
                                            AudioManager.PlayCue("IceCrack");
                                            checkIceDrop4 = false;
                                            explosionFound = true;
                                            attackStarted = true;
                                        }
                                        else if (checkIceDrop5 == true)
                                        {
                                            breakCounter5++;
                                            AudioManager.PlayCue("IceCrack");
                                            checkIceDrop5 = false;
                                            explosionFound = true;
                                            attackStarted = true;
                                        }
                                        else
                                        {
                                            // With no attack left, WinCondition is checked first,
                                            // GameOver runs only if the player has not won, and
                                            // the next piece moves in only if the game is still
                                            // on.
                                            WinCondition();
                                            if (winCondition == false)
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
                                    }
                                    else if (failSafe.FailsafeEnabled == true && splitHold == true)
                                    {
                                        // With the failsafe active, the failsafe piece becomes
                                        // current and the failsafe is switched off; this path runs
                                        // no attacks and no win check.
                                        piece.MoveFailsafeToCurrent();
                                        holdPiece = false;
                                        failSafe.FailsafeEnabled = false;
                                    }
                                }
                            exitL: ;
                            #endregion

                                // Ordinary steps clear dropTime, so the next step waits the full
                                // 1/12 s.
                                if (attackStarted == false)
                                {
                                    dropTime = 0;
                                }
                            }
                        }
                    }

                    #region Fire

                    // Advances the flame sprite sheet, comparing fireTimer in milliseconds with
                    // fireInterval. From frame 6 on, marked cells are emptied (-1). After the last
                    // frame the state returns to None and the same cells become 8, the burnt value
                    // that Coal and FindFireValues2 check for.
                    if (AnimationState == Animation.Fire)
                    {
                        if (firePlayed == false)
                        {
                            AudioManager.PlayCue("FireSound");
                            firePlayed = true;
                        }

                        //Timer update
                        fireTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (fireTimer > fireInterval)
                        {
                            fireCurrentFrame = fireCurrentFrame + 1;

                            // Past the last frame, AnimationState becomes None before the loop
                            // below runs, so that loop's Fire test keeps it from overwriting the
                            // 8s written here.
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

                                // The fire grid is reset only after the cells are set to 8,
                                // because that loop reads fireAnimationGrid.
                                InitializeFireGrid();

                                fireCurrentFrame = 0;
                                firePlayed = false;
                            }

                            fireTimer = 0.0f;
                        }

                        for (int i = 0; i < GridHeight; i++)
                        {
                            for (int j = 0; j < GridWidth; j++)
                            {
                                if (fireCurrentFrame >= 6 && AnimationState == Animation.Fire && fireAnimationGrid[i, j] == 1)
                                {
                                    gridSize[i, j] = -1;
                                }
                            }
                        }

                        // Picks the frame's column in the sheet: with a spriteWidth of 64, frame 3
                        // starts at x 192. On the final tick it is computed after the frame was
                        // reset to 0.
                        sourceRect = new Rectangle(fireCurrentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }

                    #endregion
                }

                // Runs whenever the game is not over, whether or not the screen is active.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
            #endregion
        }

        /// <summary>
        /// Draws everything in one deferred batch with non-premultiplied blending, in call order,
        /// so later items cover earlier ones. The order is background, grid, next box, falling
        /// piece, settled cells, ice, gem animation, flames and chain text.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            #region Normal Piece Draw
            
            piece.Draw(this, gameTime);

            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    // Draws settled cells only: ids 0 to 8 with gemState 0 and a timer other than
                    // 0. pieceTextures is indexed by the id, so it needs an entry for each of 0 to
                    // 8, including 8 for burnt cells. Ice, with ids 9 and up and gemState 1, is
                    // drawn below.
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 9 && timerGrid[i, j] != 0 && gemState[i, j] == 0)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(pieceTextures[gridSize[i, j]], position, Color.White);
                    }
                }
            }
            #endregion

            #region Ice Attack Draw

            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    // Draws one sprite per ice block, at the first cell found scanning rows top to
                    // bottom, which is the top-left of an intact 3x3 block; the goto stops further
                    // draws. 0 cracks uses iceAttack1a, 1 uses iceAttack1b, and 2 or more draws
                    // nothing.
                    if (gridSize[i, j] == 9 && breakCounter1 == 0)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1a, position, Color.White);
                        goto exitL1;
                    }
                    else if (gridSize[i, j] == 9 && breakCounter1 == 1)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1b, position, Color.White);
                        goto exitL1;
                    }
                }
            }
            exitL1:

            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 11 && breakCounter2 == 0)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1a, position, Color.White);
                        goto exitL2;
                    }
                    else if (gridSize[i, j] == 11 && breakCounter2 == 1)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1b, position, Color.White);
                        goto exitL2;
                    }
                }
            }
            exitL2:

            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 12 && breakCounter3 == 0)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1a, position, Color.White);
                        goto exitL3;
                    }
                    else if (gridSize[i, j] == 12 && breakCounter3 == 1)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1b, position, Color.White);
                        goto exitL3;
                    }
                }
            }
            exitL3:

            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 13 && breakCounter4 == 0)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1a, position, Color.White);
                        goto exitL4;
                    }
                    else if (gridSize[i, j] == 13 && breakCounter4 == 1)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1b, position, Color.White);
                        goto exitL4;
                    }
                }
            }
            exitL4:

            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 14 && breakCounter5 == 0)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1a, position, Color.White);
                        goto exitL5;
                    }
                    else if (gridSize[i, j] == 14 && breakCounter5 == 1)
                    {
                        Vector2 position = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1b, position, Color.White);
                        goto exitL5;
                    }
                }
            }
            exitL5:

            #endregion

            GemAnimation(gameTime, spriteBatch);
            
            #region Fire Animation

            if (AnimationState == Animation.Fire)
	        {
		        for (int i = 0; i < GridHeight; i++)
	            {
		            for (int j = 0; j < GridWidth; j++)
	                {
		                // Every marked cell draws the same current frame at spriteWidth by
		                // spriteHeight, so all flames animate together.
		                if (fireAnimationGrid[i, j] == 1)
	                    {
		                    Vector2 firePosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
					        destRect = new Rectangle((int)firePosition.X, (int)firePosition.Y, spriteWidth, spriteHeight);
					        spriteBatch.Draw(fireSpriteSheet, destRect, sourceRect, Color.White);
				        }
			        }
		        }
	        }
	        #endregion
            
            #region Chain Overlay

            // Copies a 280x24 strip of the background onto itself at the top centre (x = 640 - 140
            // = 500), covering anything drawn there earlier. The 1280 width is a fixed number, not
            // read from the viewport.
            spriteBatch.Draw(backgroundTexture,
                             new Rectangle(1280 / 2 - 280 / 2,
                                           0,
                                           280,
                                           24),
                             new Rectangle(1280 / 2 - 280 / 2,
                                           0,
                                           280,
                                           24),
                             Color.White);
            // Then a 280x16 strip of the grid texture, taken from x 16, is drawn just below it at
            // y 24.
            spriteBatch.Draw(gridTexture,
                             new Rectangle(1280 / 2 - 280 / 2,
                                           24,
                                           280,
                                           16),
                             new Rectangle(16,
                                           0,
                                           280,
                                           16),
                             Color.White);

            // The width is measured at full size and scaled by 10/17, the scale the strings use,
            // for centring: a 170-wide string becomes 100, so x = (1280 - 100) / 2 = 590.
            Vector2 chainStringMeasure = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * (10f / 17f);

            // Two black copies, offset one pixel up-left and one pixel down-right, outline the
            // white text drawn after them.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite,
                                   chainAmount,
                                   new Vector2((1280 - chainStringMeasure.X) / 2 - 1,
                                               600 - 1),
                                   Color.Black,
                                   0,
                                   Vector2.Zero,
                                   (10f / 17f),
                                   SpriteEffects.None,
                                   0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite,
                                   chainAmount,
                                   new Vector2((1280 - chainStringMeasure.X) / 2 + 1,
                                               600 + 1),
                                   Color.Black,
                                   0,
                                   Vector2.Zero,
                                   (10f / 17f),
                                   SpriteEffects.None,
                                   0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite,
                                   chainAmount,
                                   new Vector2((1280 - chainStringMeasure.X) / 2,
                                               600),
                                   Color.White,
                                   0,
                                   Vector2.Zero,
                                   (10f / 17f),
                                   SpriteEffects.None,
                                   0);
            // A second font is drawn at half alpha (128 of 255) over the white text at the same
            // spot.
            spriteBatch.DrawString(Fonts.WinScreenFont,
                                   chainAmount,
                                   new Vector2((1280 - chainStringMeasure.X) / 2,
                                               600),
                                   new Color(255, 255, 255, 128),
                                   0,
                                   Vector2.Zero,
                                   (10f / 17f),
                                   SpriteEffects.None,
                                   0);

            #endregion

            // The batch is ended before base.Draw, so no batch from this method is still open when
            // base.Draw runs.
            spriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion
    }
}
