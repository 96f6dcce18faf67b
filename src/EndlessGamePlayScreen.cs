/*
 * Plays the endless mode of a falling-block puzzle on top of GamePlayScreen. Each Update drains
 * the element bars after a level and queues music. Then, while no animation holds the screen, it
 * moves the falling piece and, every twelfth of a second, runs a pipeline that drops cells, forms
 * 2x2 gems, explodes them and drops gem groups. Once the board settles with the landed piece held,
 * one enemy attack per tier starts, chosen by StageData.randomAttack, before the win and game-over
 * checks bring in the next piece. All steps share the grids, where lightning and wood cells block
 * gems and wood also acts as ground. Draw follows AnimationState.
 */
namespace Acupwnture
{
    #region Using Statements
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    #endregion

    /// <summary>
    /// gridSize codes as this class uses them: -1 is an empty cell, only 0 to 5 can form gems, 7 is
    /// a sand cell, 8 is what the fire attack leaves behind, and 9 and 10 are the cells of the
    /// tier-one and tier-two ice blocks. gemState 1 marks a cell inside a gem or an ice block. In
    /// timerGrid, -1 means no countdown, and 0 is treated as run out: Coal reacts to it, and the
    /// piece gate in Update waits while any cell holds it.
    /// </summary>
    public class EndlessGamePlayScreen : GamePlayScreen
    {

        #region Initialization

        /// <summary>
        /// Configures the stage goals and clears every attack flag and overlay, so each tier attack
        /// can fire once for this screen instance.
        /// </summary>
        public EndlessGamePlayScreen()
        {
            this.drainPlayed = false;
            this.newLevelDrop = false;

            // WinCondition compares each piece count with these values for exact equality, so
            // every one of the five bars has to land on exactly 16.
            bars.stageRequirements = new float[] { 16, 16, 16, 16, 16 };
            // All five multipliers start at 1, so after the loop each equals
            // StageData.freezeTimerModifierEndless. With a value of 0.5, every entry would become
            // 0.5.
            bars.timerModifer = new float[] { 1, 1, 1, 1, 1 };
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] *= StageData.freezeTimerModifierEndless;
            }
            attackTriggered1 = false;
            attackTriggered2 = false;
            // The fire, lightning and wood overlays start empty, so no cell is blocked or marked
            // to burn before the first attack.
            InitializeFireGrid();
            InitializeLightningGrid();
            lightningOn = false;
            // One generator per screen drives the fire targets, the lightning paths and the side
            // the ice block falls on.
            randomizer = new Random();
            sandOn = false;
            checkIceDrop1 = false;
            checkIceDrop2 = false;
            // (0,0) is the "not placed yet" value that FindPosition tests before writing its
            // fallback row, so it has to hold here before the first ice attack.
            endLocation = new Vector2(0, 0);
            InitializeWoodGrid();
            woodOn = false;
            // With a modifier of 0, NewFailSafe grants a failsafe charge after every 60 seconds of
            // play.
            failsafeModifier = 0f;

        
        }

        #endregion

        #region Loading

        /// <summary>
        /// Loads graphics content for this screen. 
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>(@"Graphics/WinScreen/WinScreenBackground");

            // Anchors the background to the bottom-right corner: the position is the viewport size
            // minus the texture size. A 1280x720 texture in a 1280x720 viewport lands at (0,0); a
            // larger texture gets a negative offset that pushes its top-left off screen.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EndlessGrid");
            // Centres the grid. The division is on ints, so an odd size difference drops the half
            // pixel: (1280 - 305) / 2 gives 487.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);

            nextBoxTexture = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EndlessNextBox");

            fireSpriteSheet = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/FireAttack");
            lightningSpriteSheet = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/LightningAttack");

            iceAttack1a = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/IceAttack1a");
            iceAttack1b = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/IceAttack1b");
            iceAttack2a = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2a");
            iceAttack2b = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2b");

            woodSpriteSheet1 = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/WoodAttack1");
            woodSpriteSheet2 = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/WoodAttack2");

            // The base loading step runs last, after the endless-mode textures above are in place.
            base.LoadContent();
        }

        #endregion

        #region Initialization Methods

        /// <summary>
        /// Clears fire-left cells that touch an expired cell. Wherever timerGrid is 0, any
        /// orthogonal neighbour holding 8 becomes empty and gets explosion and smoke particles.
        /// Only direct neighbours are cleared, not the expired cell itself. A cleared cell becomes
        /// -1 rather than getting a 0 timer, so a run of 8 cells loses one layer per expired cell
        /// rather than burning through.
        /// </summary>
        private void Coal()
        {
            // The outer counter is not used inside, so the whole board scan repeats GridHeight
            // times. The repeats find nothing new, because a cleared cell is -1 and no longer
            // matches 8.
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridHeight; j++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (GamePlayScreen.timerGrid[j, k] == 0)
                        {
                            Vector2 explosionPos;

                            // The k < GridWidth - 1, k > 0, j < GridHeight - 1 and j > 0 guards
                            // keep every neighbour index inside the board for cells on an edge.
                            if (k < GridWidth - 1 && gridSize[j, k + 1] == 8)
                            {
                                gridSize[j, k + 1] = -1;
                                // The particle origin is the grid's screen origin plus the cell's
                                // pixel offset plus (20,20), half of a 40-pixel cell, which puts
                                // it at the cell's centre.
                                explosionPos = Piece.startingPiecePosition + Piece.GridCoordinates(j, k + 1) + new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionPos);
                                coalSmoke.AddParticles(explosionPos);
                            }
                            if (k > 0 && gridSize[j, k - 1] == 8)
                            {
                                gridSize[j, k - 1] = -1;
                                explosionPos = Piece.startingPiecePosition + Piece.GridCoordinates(j, k - 1) + new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionPos);
                                coalSmoke.AddParticles(explosionPos);
                            }
                            if (j < GridHeight - 1 && gridSize[j + 1, k] == 8)
                            {
                                gridSize[j + 1, k] = -1;
                                explosionPos = Piece.startingPiecePosition + Piece.GridCoordinates(j + 1, k) + new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionPos);
                                coalSmoke.AddParticles(explosionPos);
                            }
                            if (j > 0 && gridSize[j - 1, k] == 8)
                            {
                                gridSize[j - 1, k] = -1;
                                explosionPos = Piece.startingPiecePosition + Piece.GridCoordinates(j - 1, k) + new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionPos);
                                coalSmoke.AddParticles(explosionPos);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks up to four random non-gem pieces to burn in the tier-one fire attack. The
        /// candidates are numbered in row-major order into burnGrid. A chosen cell is flagged in
        /// fireAnimationGrid, which the Fire animation in Update later turns into code 8.
        /// </summary>
        private void FindFireValues1()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0)
                    {
                        // fireCounter is not reset here, so the numbering continues from whatever
                        // value it holds. The tier-two call site zeroes it before calling
                        // FindFireValues2.
                        fireCounter++;
                        burnGrid[i, j] = fireCounter;
                    }
                }
            }

            // With four or fewer candidates there is nothing to choose from, so each one is
            // marked.
            if (fireCounter <= 4)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1 && gemState[i, j] == 0)
                        {
                            fireAnimationGrid[i, j] = 1;
                        }
                    }
                }
            }
            else if (fireCounter > 4)
            {
                // Draws four distinct cells without building a list. Each round picks a number in
                // 1..fireCounter, marks the cell that holds it and sets that cell to 0. It then
                // shifts every higher number down by one and shrinks the counter, keeping the
                // numbers contiguous. Example with six candidates: a draw of 3 marks cell 3, cells
                // 4-6 become 3-5, and the next draw comes from 1..5, so no cell is picked twice.
                for (int k = 0; k < 4; k++)
                {
                    // Random.Next excludes its upper bound, hence fireCounter + 1 so the highest
                    // number can be drawn.
                    fireValue = randomizer.Next(1, fireCounter + 1);
                    for (int i = 0; i < GridHeight; i++)
                    {
                        for (int j = 0; j < GridWidth; j++)
                        {
                            if (burnGrid[i, j] == fireValue)
                            {
                                fireAnimationGrid[i, j] = 1;
                                burnGrid[i, j] = 0;
                            }
                            if (burnGrid[i, j] > fireValue)
                            {
                                burnGrid[i, j]--;
                            }
                        }
                    }
                    fireCounter--;
                }
            }
        }

        /// <summary>
        /// Tier-two fire uses the same numbering and draw as FindFireValues1 but takes up to eight
        /// cells, and cells already holding 8 are left out of the numbering.
        /// </summary>
        private void FindFireValues2()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i, j] != 8)
                    {
                        fireCounter++;
                        burnGrid[i, j] = fireCounter;
                    }
                }
            }

            // With eight or fewer numbered candidates, every occupied non-gem cell is marked
            // instead of drawing.
            if (fireCounter <= 8)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                       if (gridSize[i, j] != -1 && gemState[i, j] == 0)
                        {
                            fireAnimationGrid[i, j] = 1;
                        }
                    }
                }
            }

            else if (fireCounter > 8)
            {
                // Eight rounds of the contiguous-number draw described in FindFireValues1.
                for (int k = 0; k < 8; k++)
                {
                    fireValue = randomizer.Next(1, fireCounter + 1);
                    for (int i = 0; i < GridHeight; i++)
                    {
                        for (int j = 0; j < GridWidth; j++)
                        {
                            if (burnGrid[i, j] == fireValue)
                            {
                                fireAnimationGrid[i, j] = 1;
                                burnGrid[i, j] = 0;
                            }
                            if (burnGrid[i, j] > fireValue)
                            {
                                burnGrid[i, j]--;
                            }
                        }
                    }
                    fireCounter--;
                }
            }
        }

        /// <summary>
        /// Builds the tier-one bolt in lightningGrid: a strike cell in row 11 at a column from 1 to
        /// 5, then one cell in each of rows 12 to 16. Each lower cell is placed relative to the
        /// strike column, not to the row above, so the bolt can zigzag by one column from row to
        /// row.
        /// </summary>
        private void FindLightningValues1()
        {
            int strikePoint = randomizer.Next(1, 6);
            lightningGrid[11, strikePoint] = 1;

            // Strike columns 3 to 5 spread right (offset 0 or 1 from Next(0, 2)); columns 1 and 2
            // spread left (offset -1 or 0 from Next(-1, 1)). Example: strike column 4 gives each
            // of rows 12-16 column 4 or 5, and strike column 1 gives column 0 or 1.
            if (strikePoint > 2)
            {
                for (int i = 1; i < 6; i++)
                {
                    lightningGrid[11 + i, strikePoint + randomizer.Next(0, 2)] = 1;
                }
            }
            else if (strikePoint == 1 || strikePoint == 2)
            {
                for (int i = 1; i < 6; i++)
                {
                    lightningGrid[11 + i, strikePoint + randomizer.Next(-1, 1)] = 1;
                }
            }
        }

        /// <summary>
        /// Tier-two lightning draws the first bolt as in FindLightningValues1. It adds a second
        /// bolt that starts two rows higher, in row 9, and runs down through row 16.
        /// </summary>
        private void FindLightningValues2()
        {
            int strikePoint = randomizer.Next(1, 6);
            int secondStrikePoint = 0;

            lightningGrid[11, strikePoint] = 1;

            // The second strike column depends on the first so the bolts start apart: 1 picks 3-5,
            // 2 picks 5, 3 picks 1, and 4 or 5 pick 1 or 2. strikePoint is drawn from 1..5, so one
            // of these cases always applies and secondStrikePoint never stays 0.
            if (strikePoint == 1)
            {
                secondStrikePoint = randomizer.Next(3, 6);
            }
            if (strikePoint == 2)
            {
                secondStrikePoint = 5;
            }
            if (strikePoint == 3)
            {
                secondStrikePoint = 1;
            }
            if (strikePoint == 4)
            {
                secondStrikePoint = randomizer.Next(1, 3);
            }
            if (strikePoint == 5)
            {
                secondStrikePoint = randomizer.Next(1, 3);
            }

            lightningGrid[9, secondStrikePoint] = 1;

            if (strikePoint > 2)
            {
                for (int i = 1; i < 6; i++)
                {
                    lightningGrid[11 + i, strikePoint + randomizer.Next(0, 2)] = 1;
                }
            }
            else if (strikePoint == 1 || strikePoint == 2)
            {
                for (int i = 1; i < 6; i++)
                {
                    lightningGrid[11 + i, strikePoint + randomizer.Next(-1, 1)] = 1;
                }
            }

            // The second bolt spans seven rows (10 to 16), with the same left/right spreading rule
            // keyed on its own column.
            if (secondStrikePoint > 2)
            {
                for (int i = 1; i < 8; i++)
                {
                    lightningGrid[9 + i, secondStrikePoint + randomizer.Next(0, 2)] = 1;
                }
            }
            else if (secondStrikePoint == 1 || secondStrikePoint == 2)
            {
                for (int i = 1; i < 8; i++)
                {
                    lightningGrid[9 + i, secondStrikePoint + randomizer.Next(-1, 1)] = 1;
                }
            }
        }

        /// <summary>
        /// Clears the countdown of every cell outside a gem, empty cells included, by setting it to
        /// -1. Update calls this right after ResetGems and WriteGemsToGrid, so only cells that are
        /// in a gem after the rebuild around the new lightning keep their timer values.
        /// </summary>
        private void ResetLightningTimer()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gemState[i, j] == 0)
                    {
                        GamePlayScreen.timerGrid[i, j] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the whole board by one row. Each row is swapped with the one above, from row 1
        /// downward, which carries the old top row to the bottom while every other row moves up
        /// one. After the loop, row k holds old row k+1 and the last row holds old row 0. gridSize,
        /// timerGrid, gemDropGrid and gemState move together, so gems stay aligned with their
        /// timers and drop groups.
        /// </summary>
        private void WriteSand()
        {
            for (int i = 1; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    int placeHolder = gridSize[i, j];
                    gridSize[i, j] = gridSize[i - 1, j];
                    gridSize[i - 1, j] = placeHolder;

                    int placeHolder2 = GamePlayScreen.timerGrid[i, j];
                    GamePlayScreen.timerGrid[i, j] = GamePlayScreen.timerGrid[i - 1, j];
                    GamePlayScreen.timerGrid[i - 1, j] = placeHolder2;

                    int placeHolder3 = gemDropGrid[i, j];
                    gemDropGrid[i, j] = gemDropGrid[i - 1, j];
                    gemDropGrid[i - 1, j] = placeHolder3;

                    int placeHolder4 = gemState[i, j];
                    gemState[i, j] = gemState[i - 1, j];
                    gemState[i - 1, j] = placeHolder4;

                }
            }

            // Every cell of row 16 becomes sand (7) in gridSize; the other grids in that row keep
            // what the swaps left there.
            for (int j = 0; j < GridWidth; j++)
            {
                gridSize[16, j] = 7;
            }
        }

        /// <summary>
        /// Ends the sand attack by giving every sand cell a timer of 0, the value the rest of the
        /// update treats as expired. While any such cell remains, the piece gate in Update waits
        /// instead of bringing in the next piece.
        /// </summary>
        private void SandOff()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 7)
                    {
                        GamePlayScreen.timerGrid[i, j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the left side (columns 0..2) or right side (columns 4..) for the tier-one 3x3 ice
        /// block. It lands on top of the first occupied row found from the top, searching rows 4
        /// to GridHeight-1. If the search finds nothing, the fallback is row 14, so the 3x3 block
        /// ends on the bottom row.
        /// </summary>
        private void FindPosition()
        {
            // 0 puts the block on the left and 1 on the right. FindPosition2 reads this value to
            // send the tier-two block to the other side.
            attackLocation1 = randomizer.Next(0, 2);
            if (attackLocation1 == 0)
            {
                // Row i is a candidate top for the block. It is taken when row i + 3, just below
                // the block's three rows, holds a piece in one of the three columns, so the first
                // hit from the top is where the block lands. Example: if the highest occupied cell
                // in columns 0-2 is in row 12, the hit comes at i = 9 and the block covers rows 9
                // to 11.
                for (int i = 1; i < GridHeight - 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        if (gridSize[i + 3, j] != -1)
                        {
                            // GridCoordinates returns a pixel offset; WriteIceToGrid1 divides it
                            // by 40 to recover the row and column.
                            endLocation = Piece.GridCoordinates(i, 0);
                            return;
                        }
                        // The fallback is written on the first empty cell checked and then left
                        // alone, because endLocation is no longer (0,0). A later hit still
                        // overwrites it and returns.
                        if (endLocation.X == 0 && endLocation.Y == 0)
                        {
                            endLocation = Piece.GridCoordinates(14, 0);
                        }
                    }
                }
            }
            if (attackLocation1 == 1)
            {
                for (int i = 1; i < GridHeight - 3; i++)
                {
                    for (int j = 4; j < GridWidth; j++)
                    {
                        if (gridSize[i + 3, j] != -1)
                        {
                            endLocation = Piece.GridCoordinates(i, 4);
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
        /// Places the tier-two 4x4 ice block on the side opposite the tier-one block. It uses the
        /// same first-hit search, now looking four rows below each candidate top. The fallback is
        /// row 13, which puts the block's last row on row 16.
        /// </summary>
        private void FindPosition2()
        {
            // Reset so the fallback test below works, since FindPosition left the tier-one
            // location here.
            endLocation.X = 0;
            endLocation.Y = 0;

            if (attackLocation1 == 0)
            {
                attackLocation2 = 1;
            }
            else if (attackLocation1 == 1)
            {
                attackLocation2 = 0;
            }
            // On the right the block starts at column 3, and WriteIceToGrid2 fills four columns
            // from there.
            if (attackLocation2 == 0)
            {
                for (int i = 1; i < GridHeight - 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (gridSize[i + 4, j] != -1)
                        {
                            endLocation = Piece.GridCoordinates(i, 0);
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
                for (int i = 1; i < GridHeight - 4; i++)
                {
                    for (int j = 3; j < GridWidth; j++)
                    {
                        if (gridSize[i + 4, j] != -1)
                        {
                            endLocation = Piece.GridCoordinates(i, 3);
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
        /// Counts hits on the ice blocks and starts their break animation. A hit is an ice cell
        /// whose cell directly above has an expired timer (0). Each scan stops at the first such
        /// cell, so one call adds at most one hit per block type, however many cells qualify.
        /// </summary>
        private void IceExplode()
        {
            bool cracked = false;
            for (int i = 0; i < GridHeight - 1 && !cracked; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 9 && GamePlayScreen.timerGrid[i - 1, j] == 0)
                    {
                        // Draw shows the intact texture at 0 hits and the cracked one at 1.
                        breakCounter1++;
                        AudioManager.PlayCue("IceCrack");
                        cracked = true;
                        break;
                    }
                }
            }

            cracked = false;
            for (int i = 0; i < GridHeight - 1 && !cracked; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 10 && GamePlayScreen.timerGrid[i - 1, j] == 0)
                    {
                        breakCounter2++;
                        AudioManager.PlayCue("IceCrack");
                        cracked = true;
                        break;
                    }
                }
            }

            // From two hits on, animateIce1 is raised while any cell still holds 9. On this tick
            // Update then switches to the Piece animation state.
            if (breakCounter1 >= 2)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (gridSize[i, j] == 9)
                        {
                            animateIce1 = true;
                            AudioManager.PlayCue("IceXplode3");
                        }
                    }
                }
            }

            // The tier-two block follows the same rule with code 10 and breakCounter2.
            if (breakCounter2 >= 2)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (gridSize[i, j] == 10)
                        {
                            animateIce2 = true;
                            AudioManager.PlayCue("IceXplode3");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stamps the tier-one block onto the board where FindPosition chose. Pixels become cells
        /// by dividing by 40: an endLocation of (160, 520) gives column 4 and row 13, so rows 13-15
        /// and columns 4-6 become 9. gemState 1 keeps DropPieces from treating these cells as
        /// loose, and a timer of -1 means they are not counting down.
        /// </summary>
        private void WriteIceToGrid1()
        {
            int x = (int)endLocation.X / 40;
            int y = (int)endLocation.Y / 40;

            for (int i = y; i < (y + 3); i++)
            {
                for (int j = x; j < (x + 3); j++)
                {
                    gridSize[i, j] = 9;
                    gemState[i, j] = 1;
                    GamePlayScreen.timerGrid[i, j] = -1;
                }
            }
        }

        /// <summary>
        /// Same as WriteIceToGrid1 for the tier-two block, a 4x4 square of code 10. For example,
        /// (120, 520) fills rows 13-16 and columns 3-6.
        /// </summary>
        private void WriteIceToGrid2()
        {
            int x = (int)endLocation.X / 40;
            int y = (int)endLocation.Y / 40;

            for (int i = y; i < (y + 4); i++)
            {
                for (int j = x; j < (x + 4); j++)
                {
                    gridSize[i, j] = 10;
                    gemState[i, j] = 1;
                    GamePlayScreen.timerGrid[i, j] = -1;
                }
            }
        }

        /// <summary>
        /// Same clearing as ResetLightningTimer, run after the ice block is written and gems are
        /// rebuilt, so only cells with gemState 1 keep their timer values.
        /// </summary>
        private void ResetIceTimer()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gemState[i, j] == 0)
                    {
                        GamePlayScreen.timerGrid[i, j] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Lets a freshly placed ice block sink into empty space under it. The scan finds the
        /// block's top row at its column, and checks whether the row right below the block is empty
        /// across its width. If it is, the top row is cleared and the code is written into that
        /// lower row, moving the block down by one. The loop then reaches the next row, now the new
        /// top, so one call keeps sinking the block until the row below is occupied. The return
        /// then ends the whole call.
        /// </summary>
        private void DropIce()
        {
            // attackTriggered2 is still false during tier one, so this branch handles the 3x3
            // block of code 9, and the else branch the 4x4 block of code 10.
            if (!attackTriggered2)
            {
                for (int i = 1; i < GridHeight - 3; i++)
                {
                    // Steps of four visit columns 0 and 4, the two columns where FindPosition puts
                    // a 3x3 block.
                    for (int j = 0; j < GridWidth; j += 4)
                    {
                        if (gridSize[i, j] == 9)
                        {
                            if (gridSize[i + 3, j] != -1 || gridSize[i + 3, j + 1] != -1 || gridSize[i + 3, j + 2] != -1)
                            {
                                return;
                            }
                            else
                            {
                                // Only gridSize and gemState move. After ResetIceTimer, both the
                                // block rows and the empty rows below hold a timer of -1.
                                for (int k = j; k < j + 3; k++)
                                {
                                    gridSize[i, k] = -1;
                                    gemState[i, k] = 0;
                                }
                                for (int k = j; k < j + 3; k++)
                                {
                                    gridSize[i + 3, k] = 9;
                                    gemState[i + 3, k] = 1;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 1; i < GridHeight - 4; i++)
                {
                    // Steps of three visit column 0, column 3 and on, which covers the two origins
                    // FindPosition2 uses.
                    for (int j = 0; j < GridWidth - 1; j += 3)
                    {
                        if (gridSize[i, j] == 10)
                        {
                            if (gridSize[i + 4, j] != -1 || gridSize[i + 4, j + 1] != -1 || gridSize[i + 4, j + 2] != -1 || gridSize[i + 4, j + 3] != -1)
                            {
                                return;
                            }
                            else
                            {
                                for (int k = j; k < j + 4; k++)
                                {
                                    gridSize[i, k] = -1;
                                    gemState[i, k] = 0;
                                }
                                for (int k = j; k < j + 4; k++)
                                {
                                    gridSize[i + 4, k] = 10;
                                    gemState[i + 4, k] = 1;
                                }
                            }
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Same timer clearing as the other attacks, run once the tree has finished growing and
        /// gems have been rebuilt around it.
        /// </summary>
        private void ResetWoodTimer()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gemState[i, j] == 0)
                    {
                        GamePlayScreen.timerGrid[i, j] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the tier-one tree: a trunk in column 3 from row 13 to row 16, plus single branch
        /// cells at (14, 2) and (13, 4). woodGrid cells act as solid ground in collision and
        /// dropping, and cannot be part of a gem, until InitializeWoodGrid clears them when the
        /// attack expires.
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
        /// Tier-two tree: a trunk in column 3 from row 11 to row 16, a branch across row 12 in
        /// columns 0-2, and one across row 14 in columns 4-5.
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

        #endregion

        #region Update and Draw

        /// <summary>
        /// Recomputes the falling piece's five collision flags on each call from its 3x3 data in
        /// Piece.PieceData. For the two rotations a true flag means blocked: the rotated shape's
        /// Center cells are tested against the board edges, occupied cells and wood. The bottom,
        /// left and right flags come from every Center or Attached cell of the current state.
        /// </summary>
        protected override void DetectCollision()
        {
            // Cleared first, so a flag is true only when this call finds a blocker.
            piece.RightCollision = false;
            piece.LeftCollision = false;
            piece.BottomCollision = false;
            piece.CcwRotation = false;
            piece.CwRotation = false;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // (State + 1) % 4 is the clockwise state. From state 3 it wraps to 0.
                    int cwState = (piece.State + 1) % 4;

                    if (Piece.PieceData[cwState, i, j] == (int)Piece.PieceValues.Center)
                    {
                        int row = (int)piece.positionRow + i;
                        int col = (int)piece.positionCol + j;

                        float rowFloat = piece.positionRow + i;

                        // Any part of the rotated shape outside the board blocks the rotation.
                        if ((row < 0 || row >= GamePlayScreen.GridHeight) || (col < 0 || col >= GamePlayScreen.GridWidth))
                        {
                            piece.CwRotation = true;
                        }
                        else
                        {
                            // positionRow is fractional while falling and row is its truncation.
                            // rowFloat > row means the cell straddles row and row + 1, so both
                            // must be free. Example: positionRow 3.4 with i = 1 gives row 4 and
                            // rowFloat 4.4, so rows 4 and 5 are both checked.
                            if (row < GamePlayScreen.GridHeight - 1 && rowFloat > row)
                            {
                                if (gridSize[row + 1, col] != -1 || woodGrid[row + 1, col] == 1)
                                {
                                    piece.CwRotation = true;
                                }
                            }
                            if (rowFloat > GamePlayScreen.GridHeight - 1)
                            {
                                piece.CwRotation = true;
                            }
                            if (gridSize[row, col] != -1 || woodGrid[row, col] == 1)
                            {
                                piece.CwRotation = true;
                            }
                        }
                    }

                    // (State + 3) % 4 steps one state back, the counter-clockwise one: from state
                    // 0 it gives 3, from 2 it gives 1. The same tests follow.
                    int ccwState = (piece.State + 3) % 4;

                    if (Piece.PieceData[ccwState, i, j] == (int)Piece.PieceValues.Center)
                    {
                        int row = (int)piece.positionRow + i;
                        int col = (int)piece.positionCol + j;

                        float rowFloat = piece.positionRow + i;
                        
                        if ((row < 0 || row >= GamePlayScreen.GridHeight) || (col < 0 || col >= GamePlayScreen.GridWidth))
                        {
                            piece.CcwRotation = true;
                        }
                        else
                        {
                            if (row < GamePlayScreen.GridHeight - 1 && rowFloat > row)
                            {
                                if (gridSize[row + 1, col] != -1 || woodGrid[row + 1, col] == 1)
                                {
                                    piece.CcwRotation = true;
                                }
                            }
                            if (rowFloat > GamePlayScreen.GridHeight - 1)
                            {
                                piece.CcwRotation = true;
                            }
                            if (gridSize[row, col] != -1 || woodGrid[row, col] == 1)
                            {
                                piece.CcwRotation = true;
                            }
                        }
                    }

                    // The side and bottom tests use every filled cell of the current state, not
                    // only the centre.
                    if (Piece.PieceData[piece.State, i, j] == (int)Piece.PieceValues.Center || Piece.PieceData[(piece.State), i, j] == (int)Piece.PieceValues.Attached)
                    {
                        // A 0.1-row tolerance for how far the piece has sunk into the next row.
                        float difference = .1f;

                        int row = (int)piece.positionRow + i;
                        int col = (int)piece.positionCol + j;

                        float rowFloat = piece.positionRow + i;

                        if (row == GamePlayScreen.GridHeight - 1)
                        {
                            piece.BottomCollision = true;
                        }
                        // A cell resting on anything in the row below, piece or wood, stops the
                        // fall.
                        if (row < GamePlayScreen.GridHeight - 1)
                        {
                            if (gridSize[row + 1, col] != -1 || woodGrid[row + 1, col] == 1)
                            {
                                piece.BottomCollision = true;
                            }
                        }
                        //LEFT
                        if (col == 0)
                        {
                            piece.LeftCollision = true;
                        }
                        // The left checks depend on the fraction f = rowFloat - row. If f > 0.1,
                        // the piece reaches into the row below, so the cell below-left must be
                        // free. If f < 0.9, it still occupies its own row, so the cell to the left
                        // must be free. With f = 0.05 only the same row is tested, with 0.5 both
                        // rows, and with 0.95 only the row below.
                        if ((row < GamePlayScreen.GridHeight - 1 && rowFloat - row > difference) && col > 0)
                        {
                            if (gridSize[row + 1, col - 1] != -1 || woodGrid[row + 1, col - 1] == 1)
                            {
                                piece.LeftCollision = true;
                            }
                        }
                        if ((1 - (rowFloat - row)) > difference && col > 0)
                        {
                            if (gridSize[row, col - 1] != -1 || woodGrid[row, col - 1] == 1)
                            {
                                piece.LeftCollision = true;
                            }
                        }
                        //RIGHT
                        if (col == GamePlayScreen.GridWidth - 1)
                        {
                            piece.RightCollision = true;
                        }
                        // The right side applies the same two fraction tests to the cells on the
                        // right.
                        if ((row < GamePlayScreen.GridHeight - 1 && rowFloat - row > difference) && col < GamePlayScreen.GridWidth - 1)
                        {
                            if (gridSize[row + 1, col + 1] != -1 || woodGrid[row + 1, col + 1] == 1)
                            {
                                piece.RightCollision = true;
                            }
                        }
                        if ((1 - (rowFloat - row)) > difference && col < GamePlayScreen.GridWidth - 1)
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

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Everything, base.Update included, sits behind this test, so the screen stops
            // updating once the game has ended.
            if (!GamePlayScreen.gameOver)
            {
                // Bar drain after a completed level: each frame takes 0.01 from all five bars
                // until any one reaches 0, so a bar at 0.5 empties after 50 frames. Stopping sets
                // newLevelDrop, which makes the pipeline drop gems until the board settles.
                if (barRoll == true)
                {
                    // drainPlayed limits the cue to one play per drain and is cleared when the
                    // drain stops.
                    if (this.drainPlayed == false)
                    {
                        AudioManager.PlayCue("ElementDrain");
                        this.drainPlayed = true;
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        barPercentageFull[i] -= .01f;
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        if (barPercentageFull[i] <= 0)
                        {
                            barRoll = false;
                            this.drainPlayed = false;
                            this.newLevelDrop = true;
                            break;
                        }
                    }
                }


                // Play only advances while the screen is active and the bars are not draining.
                if (IsActive && !barRoll)
                {
                    // Music is queued once, after 0.2 s of play. StageData.randomMusic 0-4 selects
                    // the track list; any other value marks the music queued without pushing a
                    // track.
                    if (this.musicQueued == false)
                    {
                        this.musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (this.musicTimer > .2f)
                        {
                            this.musicQueued = true;
                            if (StageData.randomMusic == 0)
                            {
                                AudioManager.PushMusic("DualFireFive");
                                AudioManager.PushMusic("DualFireFour");
                                AudioManager.PushMusic("DualFireThree");
                                AudioManager.PushMusic("DualFireTwo");
                                AudioManager.PushMusic("DualFireOne");
                                AudioManager.PushMusic("FireThree");
                                AudioManager.PushMusic("FireTwo");
                                AudioManager.PushMusic("FireOne");
                            }
                            else if (StageData.randomMusic == 1)
                            {
                                AudioManager.PushMusic("DualMetalFour");
                                AudioManager.PushMusic("DualMetalThree");
                                AudioManager.PushMusic("DualMetalTwo");
                                AudioManager.PushMusic("MetalOne");
                            }
                            else if (StageData.randomMusic == 2)
                            {
                                AudioManager.PushMusic("DualStoneFour");
                                AudioManager.PushMusic("DualStoneThree");
                                AudioManager.PushMusic("DualStoneTwo");
                                AudioManager.PushMusic("DualStoneOne");
                            }
                            else if (StageData.randomMusic == 3)
                            {
                                AudioManager.PushMusic("DualWater6");
                                AudioManager.PushMusic("DualWaterFive");
                                AudioManager.PushMusic("DualWaterFour");
                                AudioManager.PushMusic("DualWaterThree");
                                AudioManager.PushMusic("DualWaterTwo");
                                AudioManager.PushMusic("WaterOne");
                            }
                            else if (StageData.randomMusic == 4)
                            {
                                AudioManager.PushMusic("DualWoodThree");
                                AudioManager.PushMusic("DualWoodTwo");
                                AudioManager.PushMusic("DualWoodOne");
                            }
                            this.musicTimer = 0;
                        }
                    }

                    // Sand rise: pieceIncrement counts frames, and Draw lifts the board by that
                    // many pixels. After 40 frames the board has risen one 40-pixel cell and
                    // WriteSand commits the shift. Tier one rises one row and returns to None.
                    // Tier two rises two rows, checks GameOver after each, and returns to None on
                    // the frame after rowCounter reaches 2.
                    if(GamePlayScreen.AnimationState == Animation.Sand)
                    {
                        if (tierOne && !tierTwo)
                        {
                            if (pieceIncrement == 40)
                            {
                                GamePlayScreen.AnimationState = Animation.None;
                                pieceIncrement = 0;
                                WriteSand();
                            }
                        }
                        if (tierOne && tierTwo)
                        {
                            if (rowCounter < 2)
                            {
                                if (pieceIncrement % 40 == 0 && pieceIncrement != 0)
                                {
                                    WriteSand();
                                    rowCounter++;
                                    pieceIncrement = 0;
                                    // Raising the board can push pieces over the top, so GameOver
                                    // is checked after each committed row, and the animation stops
                                    // if the game ended.
                                    GameOver();
                                    if (GamePlayScreen.gameOver)
                                    {
                                        GamePlayScreen.AnimationState = Animation.None;
                                    }
                                }
                            }
                            else
                            {
                                GamePlayScreen.AnimationState = Animation.None;
                                rowCounter = 0;
                            }
                        }
                        pieceIncrement++;
                    }
                    // The main logic runs only when no attack or piece animation holds the screen.
                    if (GamePlayScreen.AnimationState == Animation.None)
                    {
                        // Seconds since the last frame, used by every timer in this block.
                        float timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // Records that this tick started an animation or attack step. It stops
                        // dropTime from resetting, so the pipeline runs again on the first frame
                        // the board is back in None. It also pauses the lightning, sand and wood
                        // duration timers.
                        bool interrupted = false;

                        ConvertFreeze();
                        
                        // enemyTimer only advances while no freeze is pending. While frozen, each
                        // second of accumulated time removes one from timerFreeze and
                        // rollingFreeze, so a freeze of 3 holds the enemy for about three seconds.
                        // The leftover fraction is dropped when second resets to 0.
                        if (timerFreeze == 0)
                        {
                            enemyTimer += timeElapsed;
                        }
                        else if (timerFreeze > 0)
                        {
                            second += timeElapsed;
                            if (second >= 1)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }

                        // The failsafe timer runs throughout play. A triggered cooldown
                        // accumulates until it reaches 15 s, then the else branch clears both the
                        // trigger and the cooldown. With no trigger, the cooldown is held at 0.
                        failSafe.FailsafeTimer += timeElapsed;
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15f)
                        {
                            failSafe.FailsafeCooldown += timeElapsed;
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }

                        // The flags are computed before the piece moves this frame, so the landing
                        // test below uses the current position.
                        DetectCollision();

                        // Landing grace: on a bottom contact, the piece waits up to 0.3 s before
                        // locking. Time only accumulates on frames with no left or right input, so
                        // moving along the floor extends the grace. When the grace runs out, the
                        // landing cue plays and holdCollision is set, and the next frame that
                        // still has bottom contact locks the piece. HardBottomCollision skips the
                        // grace.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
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
                                    pieceHold += timeElapsed;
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
                            // Lock: setTimer asks the next pipeline tick to form gems and reset
                            // timers, and chain and chainMult restart for what this piece sets
                            // off. splitHold is cleared and rechecked so a piece whose parts can
                            // still fall is held. holdPiece keeps the next piece from coming in
                            // until the board settles.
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
                            // Falls 1/60 of a row per update, which is one row per second at 60
                            // updates a second.
                            piece.positionRow += 0.016666668f;

                        }


                        dropTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        // The pipeline ticks once more than 1/12 s has gathered. Leftover time is
                        // discarded when dropTime resets to 0, and DropPieces moves each loose
                        // cell by at most one row per tick.
                        if (dropTime > 0.083333336f)
                        {
                            DropPieces();

                            // CheckSwap reports whether anything can still fall. When the board
                            // has settled and no explosion is pending, it also forms gems.
                            CheckSwap();
                            if (setTimer)
                            {
                                // Gems for the piece that just locked are formed on this tick's
                                // grid, after DropPieces has moved any loose cells.
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }

                            Linkers();

                            Coal();

                            pieceToBreak = FailsafePieceToBreak();
                            // FailsafePieceToBreak returns -1 when there is no piece to break.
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

                            // IceExplode may raise animateIce1 or animateIce2, which the test
                            // below treats like a piece or gem animation.
                            IceExplode();

                            PieceAnimator();

                            // Any pending animation hands the frame to the Piece state and skips
                            // the explosion handling and the piece gate for this tick.
                            if (animatePiece || animateGem || animateIce1 || animateIce2)
                            {
                                GamePlayScreen.AnimationState = Animation.Piece;
                                interrupted = true;
                            }

                            else
                            {


                                FindExplosions();

                                // An explosion, found by FindExplosions or set by an attack, lets
                                // gems fall: Gem groups them and DropGem moves each group at most
                                // one row. Once nothing dropped and the board has settled, the
                                // chain advances. The new gems are formed with a timer of 0, so
                                // they count as expired at once and keep the chain going.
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
                                            explosionFound = false;
                                            timerDefault = 0;

                                            // Each chain step multiplies by 1.5: 1.0, 1.5, 2.25,
                                            // 3.375. MaxChain keeps the longest chain reached.
                                            chainMult *= 1.5f;
                                            chain++;

                                            if (chain > MaxChain)
                                            {
                                                MaxChain = chain;
                                            }

                                            WriteGemsToGrid();
                                            ResetTimer();
                                            // Back to the normal countdown of 5 for gems formed
                                            // afterwards.
                                            timerDefault = 5;
                                        }
                                    }

                                    // The drop grouping is rebuilt from scratch on every tick.
                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }

                                // After a bar drain, gems are dropped until nothing moves and the
                                // board settles. The flag then clears and the piece gate can open.
                                if (this.newLevelDrop == true)
                                {
                                    gemDropped = false;

                                    Gem();
                                    DropGem(FindMaxValue());

                                    if (!gemDropped)
                                    {
                                        CheckSwap();
                                        if (isSwapped)
                                        {
                                            this.newLevelDrop = false;
                                        }
                                    }

                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }



                                // Piece gate: the next piece comes only with no explosion pending,
                                // the board settled, a piece being held and no level drop in
                                // progress. Any expired cell (timer 0) jumps to Done, since it
                                // still has to explode first.
                                if (!explosionFound && isSwapped && holdPiece && !this.newLevelDrop)
                                {
                                    for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                                    {
                                        for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                                        {
                                            if (GamePlayScreen.timerGrid[i, j] == 0)
                                            {

                                                goto Done;
                                            }
                                        }
                                    }
                                    // HoldGemOnSplit sets splitHold only when no loose cell can
                                    // fall, and it runs IncrementTimer. The zero-timer scan is
                                    // then repeated on the updated timers.
                                    if (!splitHold)
                                    {
                                        HoldGemOnSplit();
                                    }
                                    if (splitHold)
                                    {
                                        for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                                        {
                                            for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                                            {
                                                if (GamePlayScreen.timerGrid[i, j] == 0)
                                                {

                                                    goto Done;
                                                }
                                            }
                                        }
                                    }
                                    // With no failsafe pending, a settled board first turns broken
                                    // pieces into freeze time. It may then start an attack, and
                                    // after that checks for ice hits, the win and game over.
                                    if (!failSafe.FailsafeEnabled)
                                    {
                                        if (splitHold)
                                        {
                                            // If any piecesBroken entry is positive,
                                            // CalculateFreeze runs once, its result is added to
                                            // timerFreeze, and all entries are cleared.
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
                                            // StageData.randomAttack picks the enemy: 0 fire, 1
                                            // lightning, 2 sand, 3 ice, 4 wood. attackTriggered1
                                            // and attackTriggered2 keep each tier from starting
                                            // again once done.
                                            if (StageData.randomAttack == 0)
                                            {
                                                // Fire starts its animation, and the marked cells
                                                // are burned when it ends. Because of the else-if,
                                                // tier two cannot start in the same tick as tier
                                                // one.
                                                if (tierOne && !attackTriggered1)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Fire;
                                                    attackTriggered1 = true;
                                                    FindFireValues1();
                                                    interrupted = true;
                                                }
                                                else if (tierTwo && !attackTriggered2)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Fire;
                                                    attackTriggered2 = true;
                                                    // Zeroed so the tier-two numbering starts at 1.
                                                    fireCounter = 0;
                                                    FindFireValues2();
                                                    interrupted = true;
                                                }
                                            }
                                            else if (StageData.randomAttack == 1)
                                            {
                                                // Lightning takes effect at once, without an
                                                // animation state. Gems are rebuilt so none includes
                                                // a lightning cell, loose timers are cleared, and
                                                // explosionFound forces another explosion pass. Both
                                                // tiers can apply in the same tick, since these are
                                                // separate ifs.
                                                if (tierOne && !attackTriggered1)
                                                {
                                                    FindLightningValues1();
                                                    attackTriggered1 = true;
                                                    lightningOn = true;
                                                    explosionFound = true;
                                                    ResetGems();
                                                    WriteGemsToGrid();
                                                    ResetLightningTimer();
                                                }
                                                if (tierTwo && !attackTriggered2)
                                                {
                                                    FindLightningValues2();
                                                    attackTriggered2 = true;
                                                    lightningOn = true;
                                                    explosionFound = true;
                                                    ResetGems();
                                                    WriteGemsToGrid();
                                                    ResetLightningTimer();
                                                }
                                            }
                                            else if (StageData.randomAttack == 2)
                                            {
                                                // Sand runs in two visits. The first starts the Sand
                                                // animation and sets animationCalled. When the
                                                // animation has ended and the board passes the gate
                                                // again, the second visit marks the attack done and
                                                // starts the 20-second sand timer.
                                                if (tierOne && !attackTriggered1)
                                                {
                                                    if (!animationCalled)
                                                    {
                                                        GamePlayScreen.AnimationState = Animation.Sand;
                                                        animationCalled = true;
                                                        interrupted = true;
                                                    }
                                                    else
                                                    {
                                                        attackTriggered1 = true;
                                                        sandOn = true;
                                                        animationCalled = false;
                                                    }
                                                    
                                                }
                                                // !interrupted keeps tier two from starting a second
                                                // animation in the tick where tier one just started
                                                // one.
                                                if (!interrupted && tierTwo && !attackTriggered2)
                                                {
                                                    if (!animationCalled)
                                                    {
                                                        GamePlayScreen.AnimationState = Animation.Sand;
                                                        animationCalled = true;
                                                        interrupted = true;
                                                    }
                                                    else
                                                    {
                                                        attackTriggered2 = true;
                                                        sandOn = true;
                                                        animationCalled = false;
                                                    }
                                                }
                                            }
                                            else if (StageData.randomAttack == 3)
                                            {
                                                // Ice picks the landing spot now. The Ice animation
                                                // drops the block and writes it to the board when it
                                                // arrives.
                                                if (tierOne && !attackTriggered1)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Ice;
                                                    attackTriggered1 = true;
                                                    FindPosition();
                                                    interrupted = true;
                                                }
                                                else if (tierTwo && !attackTriggered2)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Ice;
                                                    attackTriggered2 = true;
                                                    FindPosition2();
                                                    interrupted = true;
                                                }
                                            }
                                            else if (StageData.randomAttack == 4)
                                            {
                                                // Wood writes the tree cells at once, so they block
                                                // pieces while the Tree animation grows.
                                                if (tierOne && !attackTriggered1)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Tree;
                                                    SetWood1();
                                                    attackTriggered1 = true;
                                                    woodOn = true;
                                                    interrupted = true;
                                                }
                                                else if (tierTwo && !attackTriggered2)
                                                {
                                                    GamePlayScreen.AnimationState = Animation.Tree;
                                                    SetWood2();
                                                    attackTriggered2 = true;
                                                    woodOn = true;
                                                    interrupted = true;
                                                }
                                            }

                                            // With no attack started, a pending ice-drop hit comes
                                            // first. DropGem raises that flag when it moves an ice
                                            // cell, and here it adds a crack and forces another
                                            // explosion pass.
                                            if (!interrupted)
                                            {
                                                if (checkIceDrop1)
                                                {
                                                    breakCounter1++;
                                                    checkIceDrop1 = false;
                                                    explosionFound = true;
                                                    AudioManager.PlayCue("IceCrack");
                                                    interrupted = true;
                                                }
                                                else if (checkIceDrop2)
                                                {
                                                    breakCounter2++;
                                                    checkIceDrop2 = false;
                                                    explosionFound = true;
                                                    AudioManager.PlayCue("IceCrack");
                                                    interrupted = true;
                                                }
                                                else
                                                {
                                                    // GameOver is skipped when the win condition was
                                                    // met. The next piece comes in whenever gameOver is
                                                    // still false after that.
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
                                            }
                                        }
                                    }
                                    else if(failSafe.FailsafeEnabled)
                                    {
                                        // With a failsafe pending, the failsafe piece replaces the
                                        // normal next piece once the board has settled. Attacks
                                        // and the win and game-over checks wait for a later
                                        // settle.
                                        if (splitHold)
                                        {
                                            piece.MoveFailsafeToCurrent();
                                            holdPiece = false;
                                            failSafe.FailsafeEnabled = false;
                                        }
                                    }
                                }
                            }
                        // Every exit from the gate lands here. An uninterrupted tick restarts the
                        // 1/12-second wait.
                        Done:
                            //RESET TIMER
                            if (!interrupted)
                            {
                                dropTime = 0;
                            }
                        }                        

                        // Lightning lasts 20 seconds of uninterrupted play, since its timer only
                        // advances in frames where no animation holds the pipeline. Draw fades it
                        // over the last 4 seconds, and then the grid is cleared.
                        if (lightningOn && !interrupted)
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

                        // Sand also lasts 20 seconds, after which SandOff expires its cells. Draw
                        // fades the sand cells from 16 s with alpha 255 - (t - 16) * 63.75, which
                        // gives 191 at 17 s and 0 at 20 s.
                        if (sandOn && !interrupted)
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
                                sandDurationTimer = 0;
                                SandOff();
                                sandPlayed = false;
                            }
                        }

                        // When the tree's 20 seconds are up, the Done state plays the tree
                        // backwards and the wood cells are removed. Gems are rebuilt now that wood
                        // no longer blocks them, and explosionFound forces a pass.
                        if (woodOn && !interrupted)
                        {
                            woodDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (woodDurationTimer >= 20f)
                            {
                                woodDurationTimer = 0f;
                                woodOn = false;
                                GamePlayScreen.AnimationState = Animation.Done;
                                InitializeWoodGrid();
                                WriteGemsToGrid();
                                explosionFound = true;
                            }
                        }

                    }

                    // Sprite frames advance by elapsed milliseconds and wrap. sourceRect is shared
                    // by lightning, sand, fire and the wood overlay, so when several are active,
                    // the one set last in this method is the frame Draw uses for all of them.
                    if (lightningOn)
                    {
                        lightningTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (lightningTimer > lightningInterval)
                        {
                            lightningCurrentFrame++;
                            if (lightningCurrentFrame > lightningFrameCount - 1)
                            {
                                lightningCurrentFrame = 0;
                            }
                            lightningTimer = 0f;
                        }
                        sourceRect = new Rectangle(lightningCurrentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }

                    if (sandOn || GamePlayScreen.AnimationState == Animation.Sand)
                    {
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
                        sourceRect = new Rectangle(sandCurrentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }

                    // Fire plays once per attack: the frame advances every fireInterval ms. After
                    // the last frame, the marked cells become code 8, the marks are cleared, and
                    // play returns to None.
                    if (GamePlayScreen.AnimationState == Animation.Fire)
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

                            if (fireCurrentFrame > fireFrameCount - 1)
                            {
                                GamePlayScreen.AnimationState = Animation.None;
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
                        // From frame 6 on, the marked cells are emptied so the pieces vanish under
                        // the flames. They come back as 8 when the animation finishes.
                        for (int i = 0; i < GridHeight; i++)
                        {
                            for (int j = 0; j < GridWidth; j++)
                            {
                                if (fireCurrentFrame >= 6 && GamePlayScreen.AnimationState == Animation.Fire && fireAnimationGrid[i, j] == 1)
                                {
                                    gridSize[i, j] = -1;
                                }
                            }
                        }
                        sourceRect = new Rectangle(fireCurrentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }

                    // The ice block falls 5 pixels per frame until iceCounter reaches its target
                    // Y; with endLocation.Y = 520 that takes 104 frames. On arrival the block is
                    // written, gems are rebuilt, loose timers are cleared, and DropIce settles the
                    // block.
                    if (GamePlayScreen.AnimationState == Animation.Ice)
                    {
                        if (iceCounter < endLocation.Y)
                        {
                            iceCounter += 5;
                        }
                        else
                        {
                            AudioManager.PlayCue("IceCrack");
                            GamePlayScreen.AnimationState = Animation.None;
                            ResetGems();
                            // attackTriggered2 tells which block is falling: it is false during
                            // tier one and true for tier two.
                            if (!attackTriggered2)
                            {
                                WriteIceToGrid1();
                            }
                            else
                            {
                                WriteIceToGrid2();
                            }
                            WriteGemsToGrid();
                            ResetIceTimer();
                            iceCounter = 0;
                            DropIce();
                        }
                    }

                    // Tree growth: the cue plays once per growth, and the frame advances every
                    // woodInterval ms. At the end the frame is left one past the last. That keeps
                    // the tree drawn, since Draw tests woodCurrentFrame != 0, until Done counts it
                    // back to 0.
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
                        if (tierOne && tierTwo && !treePlayed)
                        {
                            AudioManager.PlayCue("Tree2");
                            treePlayed = true;
                        }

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
                        // The tier-one sheet holds 8 frames per row, so frame 10 is column 2 of
                        // the second row.
                        if (tierOne && !tierTwo)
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
                        // The tier-two sheet holds 6 frames per row over four rows, so frame 13 is
                        // column 1 of the third row.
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

                    // Done plays the tree backwards, one frame per woodInterval, and returns to
                    // None when the frame reaches 0.
                    if (GamePlayScreen.AnimationState == Animation.Done)
                    {
                        woodTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (woodTimer > woodInterval)
                        {

                            woodCurrentFrame--;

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
                                sourceRect = new Rectangle((woodCurrentFrame - 8) * woodSpriteWidth1, woodSpriteHeight1, woodSpriteWidth1, woodSpriteHeight1);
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
                }

                // base.Update runs after this screen's own logic on every frame the game is not
                // over.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        /// <summary>
        /// Draws in two batches. The first holds the board, the piece and the attack effects. The
        /// second, drawn after base.Draw, holds the wood foreground and the chain text, so they sit
        /// above whatever the base draws.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);

            piece.Draw(this, gameTime);

            // Redraws the background strip and the grid's top edge over the piece, hiding any part
            // of it that is still above the board.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            if (GamePlayScreen.AnimationState == Animation.None || GamePlayScreen.AnimationState == Animation.Piece)
            {
                for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                {
                    for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1)
                        {
                            // Only plain pieces are drawn here. Gem cells are skipped
                            // (GemAnimation runs after), sand has its own branch, and cells with a
                            // timer of 0 are hidden.
                            if (gemState[i, j] == 0 && gridSize[i, j] != 7 && GamePlayScreen.timerGrid[i, j] != 0)
                            {
                                Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                                spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], cellPosition, Color.White);
                            }

                            if (gridSize[i, j] == 7)
                            {
                                Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                                destRect = new Rectangle((int)cellPosition.X, (int)cellPosition.Y, spriteWidth, spriteHeight);
                                // Sand opacity follows its 20-second timer: full from just above 0
                                // up to 16 s, then fading to 0 over 16-20 s. At 0, the value
                                // before the timer starts, the sand is drawn fully transparent.
                                if (sandDurationTimer > 0 && sandDurationTimer < 16f)
                                {
                                    spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], destRect, sourceRect, Color.White);
                                }
                                else if (sandDurationTimer >= 16f && sandDurationTimer < 20f)
                                {
                                    spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], destRect, sourceRect, new Color(255, 255, 255, (int)(255 - (sandDurationTimer - 16f) * 63.75f)));
                                }
                                else
                                {
                                    spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], destRect, sourceRect, new Color(255, 255, 255, 0));
                                }
                            }
                        }
                    }
                }

                GemAnimation(gameTime, spriteBatch);

                // With the wood attack chosen, the tree base stays drawn in the normal states
                // while its tier is current.
                if (StageData.randomAttack == 4)
                {
                    if (tierOne && !tierTwo)
                    {
                        Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(13, 2);
                        destRect = new Rectangle((int)cellPosition.X, (int)cellPosition.Y, woodSpriteWidth1, woodSpriteHeight1);
                        spriteBatch.Draw(woodSpriteSheet1, destRect, woodSourceRect, Color.White);
                    }
                    if (tierOne && tierTwo && !tierThree)
                    {
                        Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0);
                        destRect = new Rectangle((int)cellPosition.X, (int)cellPosition.Y, woodSpriteWidth2, woodSpriteHeight2);
                        spriteBatch.Draw(woodSpriteSheet2, destRect, woodSourceRect, Color.White);
                    }
                }
            }

            // During the sand rise, every plain cell is drawn pieceIncrement pixels higher. Sand
            // tiles, GridWidth by GridHeight + 2, rise from y = 680 - (pieceIncrement + 40 *
            // rowCounter); with pieceIncrement 20 in the second row (rowCounter 1), that is y =
            // 620.
            if (GamePlayScreen.AnimationState == Animation.Sand)
            {
                for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                {
                    for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1)
                        {
                            if (gemState[i, j] == 0 && gridSize[i, j] != 7)
                            {
                                Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                                spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], new Vector2(cellPosition.X, cellPosition.Y - pieceIncrement), Color.White);
                            }

                            for (int k = 0; k < GamePlayScreen.GridWidth; k++)
                            {
                                for (int l = 0; l < GamePlayScreen.GridHeight + 2; l++)
                                {
                                    destRect = new Rectangle(500 + k * 40, 680 - (pieceIncrement + 40 * rowCounter) + l * 40, spriteWidth, spriteHeight);
                                    spriteBatch.Draw(GamePlayScreen.pieceTextures[7], destRect, sourceRect, Color.White);
                                }
                            }
                        }
                    }
                }
                GemAnimation(gameTime, spriteBatch, pieceIncrement);
            }

            // Fire: the board is drawn as it stands, then a flame frame over each marked cell.
            if (GamePlayScreen.AnimationState == Animation.Fire)
            {
                for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                {
                    for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1 && gemState[i, j] == 0)
                        {
                            Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                            spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], cellPosition, Color.White);
                        }
                    }
                }

                GemAnimation(gameTime, spriteBatch);

                for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                {
                    for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                    {
                        if (fireAnimationGrid[i, j] == 1)
                        {
                            Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                            destRect = new Rectangle((int)cellPosition.X, (int)cellPosition.Y, spriteWidth, spriteHeight);
                            spriteBatch.Draw(fireSpriteSheet, destRect, sourceRect, Color.White);
                        }                      
                    }
                }
            }
            // Lightning cells are drawn in every state. After 16 s the alpha falls by 51 per
            // second, for example to 153 at 18 s.
            for (int i = 0; i < GamePlayScreen.GridHeight; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    if (lightningGrid[i, j] == 1)
                    {
                        Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        destRect = new Rectangle((int)cellPosition.X, (int)cellPosition.Y, spriteWidth, spriteHeight);
                        if (lightningDurationTimer > 0 && lightningDurationTimer < 16)
                        {
                            spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, Color.White);
                        }
                        else
                        {
                            spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, new Color(255, 255, 255, (int)(255 - (lightningDurationTimer - 16f) * 51)));
                        }
                        
                    }
                }
            }
            // Each ice block is drawn as one texture at the first of its cells in row-major order,
            // its top-left corner, and the scan stops there. At 0 hits it uses the intact texture
            // and at 1 the cracked one; at 2 or more this loop draws nothing.
            bool iceDrawn = false;
            for (int i = 0; i < GamePlayScreen.GridHeight && !iceDrawn; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    if (gridSize[i, j] == 9 && breakCounter1 == 0)
                    {
                        Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1a, cellPosition, Color.White);
                        iceDrawn = true;
                        break;
                    }
                    if (gridSize[i, j] == 9 && breakCounter1 == 1)
                    {
                        Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1b, cellPosition, Color.White);
                        iceDrawn = true;
                        break;
                    }
                }
            }

            iceDrawn = false;
            for (int i = 0; i < GamePlayScreen.GridHeight && !iceDrawn; i++)
            {

                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    if (gridSize[i, j] == 10 && breakCounter2 == 0)
                    {
                        Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack2a, cellPosition, Color.White);
                        iceDrawn = true;
                        break;
                    }
                    if (gridSize[i, j] == 10 && breakCounter2 == 1)
                    {
                        Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack2b, cellPosition, Color.White);
                        iceDrawn = true;
                        break;
                    }
                }
            }

            // While the ice falls, plain cells with codes below 9 are drawn. The block is drawn at
            // startingAttackPosition, offset by its target X and the current fall distance.
            if (GamePlayScreen.AnimationState == Animation.Ice)
            {
                for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                {
                    for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1 && gridSize[i, j] < 9 && GamePlayScreen.timerGrid[i, j] != 0 && gemState[i, j] == 0)
                        {
                            Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                            spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], cellPosition, Color.White);
                        }
                    }
                }

                GemAnimation(gameTime, spriteBatch);


                if (tierOne && !tierTwo)
                {
                    Vector2 cellPosition = startingAttackPosition + new Vector2(endLocation.X, iceCounter);
                    spriteBatch.Draw(iceAttack1a, cellPosition, Color.White);
                }
                if (tierOne && tierTwo && !tierThree)
                {
                    Vector2 cellPosition = startingAttackPosition + new Vector2(endLocation.X, iceCounter);
                    spriteBatch.Draw(iceAttack2a, cellPosition, Color.White);
                }
            }

            // Tree and Done draw the board, then the tree base from its sprite sheet, anchored at
            // cell (13, 2) for tier one or (11, 0) for tier two.
            if (GamePlayScreen.AnimationState == Animation.Tree || GamePlayScreen.AnimationState == Animation.Done)
            {
                for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                {
                    for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                    {
                        if (gridSize[i, j] != -1 && gemState[i, j] == 0 && GamePlayScreen.timerGrid[i, j] != 0)
                        {
                            Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                            spriteBatch.Draw(GamePlayScreen.pieceTextures[gridSize[i, j]], cellPosition, Color.White);
                        }
                    }
                }

                GemAnimation(gameTime, spriteBatch);

                if (tierOne && !tierTwo)
                {
                    Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(13, 2);
                    destRect = new Rectangle((int)cellPosition.X, (int)cellPosition.Y, woodSpriteWidth1, woodSpriteHeight1);
                    spriteBatch.Draw(woodSpriteSheet1, destRect, woodSourceRect, Color.White);
                }
                if (tierOne && tierTwo)
                { 
                    Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0);
                    destRect = new Rectangle((int)cellPosition.X, (int)cellPosition.Y, woodSpriteWidth2, woodSpriteHeight2);
                    spriteBatch.Draw(woodSpriteSheet2, destRect, woodSourceRect, Color.White);
                }
                
            }

            // Masks the top and bottom edges over everything drawn so far. The strips are copied
            // from the background and from the grid texture's rows at y 0 and y 656.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 696, 280, 24), new Rectangle(500, 696, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 680, 280, 16), new Rectangle(16, 656, 280, 16), Color.White);

            spriteBatch.End();

            // base.Draw runs between the two batches, so this screen's batch has to be ended
            // first.
            base.Draw(gameTime);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The tree's foreground is drawn above the base's output, 10 pixels (tier one) or 15
            // pixels (tier two) higher than the tree base.
            if (GamePlayScreen.AnimationState == Animation.None || GamePlayScreen.AnimationState == Animation.Piece)
            {
                if (StageData.randomAttack == 4 && woodCurrentFrame != 0)
                {
                    if (tierOne && !tierTwo)
                    {
                        Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(13, 2) + new Vector2(0, -10);
                        destRect = new Rectangle((int)cellPosition.X, (int)cellPosition.Y, woodSpriteWidth1, woodSpriteHeight1);
                        spriteBatch.Draw(woodSpriteSheet1, destRect, sourceRect, Color.White);
                    }
                    if (tierOne && tierTwo && !tierThree)
                    {
                        Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0, -15);
                        destRect = new Rectangle((int)cellPosition.X, (int)cellPosition.Y, woodSpriteWidth2, woodSpriteHeight2);
                        spriteBatch.Draw(woodSpriteSheet2, destRect, sourceRect, Color.White);
                    }
                }
            }

            if (GamePlayScreen.AnimationState == Animation.Tree || GamePlayScreen.AnimationState == Animation.Done)
            {
                if (tierOne && !tierTwo)
                {
                    Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(13, 2) + new Vector2(0, -10);
                    destRect = new Rectangle((int)cellPosition.X, (int)cellPosition.Y, woodSpriteWidth1, woodSpriteHeight1);
                    spriteBatch.Draw(woodSpriteSheet1, destRect, sourceRect, Color.White);
                }
                if (tierOne && tierTwo && !tierThree)
                {
                    Vector2 cellPosition = Piece.startingPiecePosition + Piece.GridCoordinates(11, 0) + new Vector2(0, -15);
                    destRect = new Rectangle((int)cellPosition.X, (int)cellPosition.Y, woodSpriteWidth2, woodSpriteHeight2);
                    spriteBatch.Draw(woodSpriteSheet2, destRect, sourceRect, Color.White);
                }
            }

            // Chain text is scaled by 0.5833333 (7/12) and centred on a 1280-wide screen, so a
            // string measuring 240 pixels at that scale starts at x = 520. Two black copies offset
            // one pixel up-left and down-right outline it. A white copy and a half-transparent
            // copy in the second font are drawn on top.
            Vector2 chainSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * 0.5833333f;

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainSize.X) / 2 - 1, 599), Color.Black, 0.0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainSize.X) / 2 + 1, 601), Color.Black, 0.0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainSize.X) / 2, 600), Color.White, 0.0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280 - chainSize.X) / 2, 600), new Color(255, 255, 255, 128), 0.0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0f);

            spriteBatch.End();

        }

        #endregion

        #region Fields

        #region General Fields

        /// <summary>
        /// Limits the bar-drain cue to one play per drain.
        /// </summary>
        private bool drainPlayed;
        /// <summary>
        /// Set when a bar drain finishes. It keeps the gem-drop step running and the piece gate
        /// closed until the board settles.
        /// </summary>
        private bool newLevelDrop;

        #endregion

        #endregion

        /// <summary>
        /// Moves every loose cell (one not in a gem) down one row where the cell below is empty and
        /// not wood. The bottom-up scan lets a stack of floating cells all move one row in the same
        /// call. No cell moves twice, because a moved cell lands in a row that has already been
        /// scanned.
        /// </summary>
        protected override void DropPieces()
        {
            for (int i = GamePlayScreen.GridHeight - 2; i >= 0; i--)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j >= 0; j--)
                {
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i + 1, j] == -1 && woodGrid[i + 1, j] != 1)
                    {
                        int placeHolder = gridSize[i, j];
                        gridSize[i, j] = gridSize[i + 1, j];
                        gridSize[i + 1, j] = placeHolder;
                    }
                }
            }
        }

        /// <summary>
        /// Sets isSwapped to true only when no loose cell has empty, non-wood space below it; the
        /// scan stops at the first such cell. A settled board with no explosion pending also gets
        /// its gems formed and its timers spread.
        /// </summary>
        protected override void CheckSwap()
        {
            isSwapped = true;
            for (int i = GamePlayScreen.GridHeight - 2; i >= 0 && isSwapped; i--)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j >= 0; j--)
                {
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i + 1, j] == -1 && woodGrid[i + 1, j] != 1)
                    {
                        isSwapped = false;
                        break;
                    }
                }
            }

            if (isSwapped && !explosionFound)
            {
                WriteGemsToGrid();
                ResetTimer();
            }
        }

        /// <summary>
        /// Decides whether the board has settled after a split; this check only runs while
        /// splitHold is false. While any loose cell can still fall, gems formed meanwhile get timer
        /// 6 and splitHold stays false. Once nothing can fall, the default goes back to 5,
        /// splitHold is set and IncrementTimer runs.
        /// </summary>
        protected override void HoldGemOnSplit()
        {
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
                timerDefault = 5;
                splitHold = true;
                IncrementTimer();
            }
        }

        /// <summary>
        /// Forms gems: any 2x2 square of one colour from 0 to 5, with no lightning or wood on its
        /// cells, becomes four gem cells. A cell already counting down keeps its timer, and one
        /// with no timer (-1) gets timerDefault. Newly formed gems therefore start at 5 normally,
        /// at 6 while pieces are still falling and at 0 during a chain. The four passes anchor the
        /// square at each of its corners in turn.
        /// </summary>
        protected override void WriteGemsToGrid()
        {
            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6)
                    {
                        if (gridSize[i, j] == gridSize[i, j + 1] && gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i + 1, j + 1] && lightningGrid[i, j] != 1 && lightningGrid[i, j + 1] != 1 && lightningGrid[i + 1, j] != 1 && lightningGrid[i + 1, j + 1] != 1 && woodGrid[i, j] != 1 && woodGrid[i, j + 1] != 1 && woodGrid[i + 1, j] != 1 && woodGrid[i + 1, j + 1] != 1)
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

            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6)
                    {
                        if (gridSize[i, j] == gridSize[i, j - 1] && gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i + 1, j - 1] && lightningGrid[i, j] != 1 && lightningGrid[i, j - 1] != 1 && lightningGrid[i + 1, j] != 1 && lightningGrid[i + 1, j - 1] != 1 && woodGrid[i, j] != 1 && woodGrid[i, j - 1] != 1 && woodGrid[i + 1, j] != 1 && woodGrid[i + 1, j - 1] != 1)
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

            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6)
                    {
                        if (gridSize[i, j] == gridSize[i, j + 1] && gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i - 1, j + 1] && lightningGrid[i, j] != 1 && lightningGrid[i, j + 1] != 1 && lightningGrid[i - 1, j] != 1 && lightningGrid[i - 1, j + 1] != 1 && woodGrid[i, j] != 1 && woodGrid[i, j + 1] != 1 && woodGrid[i - 1, j] != 1 && woodGrid[i - 1, j + 1] != 1)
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

            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6)
                    {
                        if (gridSize[i, j] == gridSize[i, j - 1] && gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i - 1, j - 1] && lightningGrid[i, j] != 1 && lightningGrid[i, j - 1] != 1 && lightningGrid[i - 1, j] != 1 && lightningGrid[i - 1, j - 1] != 1 && woodGrid[i, j] != 1 && woodGrid[i, j - 1] != 1 && woodGrid[i - 1, j] != 1 && woodGrid[i - 1, j - 1] != 1)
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
        }

        /// <summary>
        /// Spreads timerDefault through connected squares. When a gem cell holds exactly
        /// timerDefault and anchors a same-colour square free of lightning and wood, the other
        /// three cells are set to timerDefault, overwriting older counts. Each pass writes ahead of
        /// its own scan direction, so the value can cross a large block in one pass. For example, a
        /// new cell at 5 beside a square whose cells hold 2 brings them all back to 5.
        /// </summary>
        protected override void ResetTimer()
        {
            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    if (GamePlayScreen.timerGrid[i, j] == timerDefault && gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i, j + 1] && gridSize[i, j] == gridSize[i + 1, j + 1] && lightningGrid[i, j] != 1 && lightningGrid[i + 1, j] != 1 && lightningGrid[i, j + 1] != 1 && lightningGrid[i + 1, j + 1] != 1 && woodGrid[i, j] != 1 && woodGrid[i + 1, j] != 1 && woodGrid[i, j + 1] != 1 && woodGrid[i + 1, j + 1] != 1 && gemState[i, j] == 1)
                    {
                        GamePlayScreen.timerGrid[i + 1, j] = timerDefault;
                        GamePlayScreen.timerGrid[i, j + 1] = timerDefault;
                        GamePlayScreen.timerGrid[i + 1, j + 1] = timerDefault;
                    }
                }
            }
            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (GamePlayScreen.timerGrid[i, j] == timerDefault && gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i, j - 1] && gridSize[i, j] == gridSize[i + 1, j - 1] && lightningGrid[i, j] != 1 && lightningGrid[i + 1, j] != 1 && lightningGrid[i, j - 1] != 1 && lightningGrid[i + 1, j - 1] != 1 && woodGrid[i, j] != 1 && woodGrid[i + 1, j] != 1 && woodGrid[i, j - 1] != 1 && woodGrid[i + 1, j - 1] != 1 && gemState[i, j] == 1)
                    {
                        GamePlayScreen.timerGrid[i + 1, j] = timerDefault;
                        GamePlayScreen.timerGrid[i, j - 1] = timerDefault;
                        GamePlayScreen.timerGrid[i + 1, j - 1] = timerDefault;
                    }
                }
            }
            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    if (GamePlayScreen.timerGrid[i, j] == timerDefault && gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i, j + 1] && gridSize[i, j] == gridSize[i - 1, j + 1] && lightningGrid[i, j] != 1 && lightningGrid[i - 1, j] != 1 && lightningGrid[i, j + 1] != 1 && lightningGrid[i - 1, j + 1] != 1 && woodGrid[i, j] != 1 && woodGrid[i - 1, j] != 1 && woodGrid[i, j + 1] != 1 && woodGrid[i - 1, j + 1] != 1 && gemState[i, j] == 1)
                    {
                        GamePlayScreen.timerGrid[i - 1, j] = timerDefault;
                        GamePlayScreen.timerGrid[i, j + 1] = timerDefault;
                        GamePlayScreen.timerGrid[i - 1, j + 1] = timerDefault;
                    }
                }
            }
            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (GamePlayScreen.timerGrid[i, j] == timerDefault && gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i, j - 1] && gridSize[i, j] == gridSize[i - 1, j - 1] && lightningGrid[i, j] != 1 && lightningGrid[i - 1, j] != 1 && lightningGrid[i, j - 1] != 1 && lightningGrid[i - 1, j - 1] != 1 && woodGrid[i, j] != 1 && woodGrid[i - 1, j] != 1 && woodGrid[i, j - 1] != 1 && woodGrid[i - 1, j - 1] != 1 && gemState[i, j] == 1)
                    {
                        GamePlayScreen.timerGrid[i - 1, j] = timerDefault;
                        GamePlayScreen.timerGrid[i, j - 1] = timerDefault;
                        GamePlayScreen.timerGrid[i - 1, j - 1] = timerDefault;
                    }
                }
            }
        }

        /// <summary>
        /// Moves each gem group in gemDropGrid, numbered 1..numberOfGems, down one row when all of
        /// it can fall. hollowBase counts group cells whose cell below is empty or in the same
        /// group, with no wood there; cells in row GridHeight - 2 count only over an empty,
        /// non-wood bottom row. Example: a 2x2 gem in rows 10-11 over an empty row 12 scores 4 of 4
        /// and drops; with one bottom cell on a piece it scores 3 and stays.
        /// </summary>
        protected override void DropGem(int numberOfGems)
        {
            for (int i = 1; i <= numberOfGems; i++)
            {
                int hollowBase = 0;
                int totalGemCount = 0;

                for (int j = 0; j < (GridHeight - 1); j++)
                {

                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (gemDropGrid[j, k] == i)
                        {
                            totalGemCount++;
                            if (gemDropGrid[j + 1, k] == gemDropGrid[j, k] || gridSize[j + 1, k] == -1)
                            {
                                if (woodGrid[j + 1, k] != 1 && j != GridHeight - 2)
                                {
                                    hollowBase++;
                                }
                            }
                            if (j == GridHeight - 2 && gridSize[j + 1, k] == -1 && woodGrid[j + 1, k] != 1)
                            { 
                                    hollowBase++;
                            }
                        }
                    }
                }
                // The group is shifted bottom-up, so the lower cells vacate their rows before the
                // upper ones move into them. All four grids move together.
                for (int j = GridHeight - 2; j >= 0; j--)
                {
                    for (int k = GridWidth - 1; k >= 0; k--)
                    {
                        if (gemDropGrid[j, k] == i)
                        {
                            if (hollowBase > 0 && totalGemCount > 0)
                            {
                                if (hollowBase == totalGemCount)
                                {
                                    // Moving an ice cell records a hit for that block, which
                                    // Update applies at the next settle.
                                    if (gridSize[j, k] == 9)                                        
                                    {
                                        checkIceDrop1 = true;
                                    }

                                    if (gridSize[j, k] == 10)
                                    {
                                        checkIceDrop2 = true;
                                    }

                                    int placeHolder = gridSize[j, k];
                                    gridSize[j, k] = gridSize[j + 1, k];
                                    gridSize[j + 1, k] = placeHolder;

                                    int placeHolder2 = GamePlayScreen.timerGrid[j, k];
                                    GamePlayScreen.timerGrid[j, k] = GamePlayScreen.timerGrid[j + 1, k];
                                    GamePlayScreen.timerGrid[j + 1, k] = placeHolder2;

                                    int placeHolder3 = gemDropGrid[j, k];
                                    gemDropGrid[j, k] = gemDropGrid[j + 1, k];
                                    gemDropGrid[j + 1, k] = placeHolder3;

                                    int placeHolder4 = gemState[j, k];
                                    gemState[j, k] = gemState[j + 1, k];
                                    gemState[j + 1, k] = placeHolder4;
                                    gemDropped = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grants a failsafe charge every 60 + failsafeModifier seconds, up to three. With three
        /// charges the timer is held at 0, so no time builds toward a fourth.
        /// </summary>
        protected override void NewFailSafe()
        {
            if (failSafe.FailsafeCount < 3 && failSafe.FailsafeTimer >= 60f + failsafeModifier)
            {
                failSafe.FailsafeCount++;
                failSafe.FailsafeTimer = 0;
            }

            if (failSafe.FailsafeCount == 3)
            {
                failSafe.FailsafeTimer = 0;
            }
        }
        /// <summary>
        /// Wins only when each of the five counts equals its requirement exactly (16 here). The
        /// music then stops and a cleanup screen is pushed on top of this one.
        /// </summary>
        protected override void WinCondition()
        {
            int trueCount = 0;
            for (int i = 0; i < pieceCounter.Length; i++)
            {
                if (pieceCounter[i] == bars.stageRequirements[i])
                {
                    trueCount++;
                }
            }
            if (trueCount == pieceCounter.Length)
            {
                winCondition = true;
                AudioManager.StopMusic();
                ScreenManager.AddScreen(new GamePlayCleanUpScreen(this));
            }
        }
    }
}
