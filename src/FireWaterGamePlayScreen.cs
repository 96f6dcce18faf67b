/*
 * Runs the fire-and-ice stage of the falling-piece puzzle on the grid arrays it shares with
 * GamePlayScreen: gridSize holds each cell's piece value (-1 empty, 8 for cells the fire attack
 * left behind, 9 and 10 for the two ice blocks), alongside timerGrid, gemState, gemDropGrid,
 * burnGrid and fireAnimationGrid. Update moves the active piece and, about every twelfth of a
 * second, runs a grid pass that drops pieces and resolves explosions and chains. When the board
 * settles, that pass either hands out the next piece or starts an enemy attack. An attack goes
 * through Animation.Ice, which lowers an ice block to the spot FindIcePosition1 or 2 chose, writes
 * it into the grid and picks cells to burn, and then Animation.Fire, which turns those cells into
 * value 8. Coal and IceExplode later clear burnt cells and crack ice next to cells whose timer
 * reached zero, and Draw renders the arrays plus the attack overlays.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Stage screen whose enemy attacks drop a 3x3 ice block (value 9) at tier one and a 4x4 block
    /// (value 10) at tier two, each followed by fire on randomly chosen cells.
    /// </summary>
    class FireWaterGamePlayScreen : GamePlayScreen
    {
        /// <summary>
        /// Running count of eligible cells used by FindFireValues1 and FindFireValues2 to number
        /// cells in burnGrid; it is reset to 0 only before FindFireValues2.
        /// </summary>
        private int counter;

        /// <summary>
        /// Builds the stage's tuning tables and resets the attack state before the screen is shown.
        /// </summary>
        public FireWaterGamePlayScreen()
        {

            // Two cracks break an ice block: IceExplode starts the break animation once
            // breakCounter1 or breakCounter2 reaches this value, and Draw only has textures for
            // crack counts 0 and 1.
            breakCounterMax = 2;

            // Base per-stage bar requirements, scaled below first by the difficulty and then by
            // the stage multiplier, so the first entry becomes 30 * difficultyModifier *
            // stageModifier.
            bars.stageRequirements = new float[] { 30.0f, 30.0f, 110.0f, 50.0f, 90.0f };
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.difficultyModifier;
            }
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.stageModifier;
            }

            // Per-stage freeze timer factors, scaled by StageData.freezeTimerModifier; with a
            // modifier of 2 the third entry becomes 3.5.
            bars.timerModifer = new float[] { 0.5f, 0.5f, 1.75f, 1.0f, 1.5f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] = bars.timerModifer[i] * StageData.freezeTimerModifier;                
            }

            attackTriggered1 = false;
            attackTriggered2 = false;
            checkIceDrop1 = false;
            checkIceDrop2 = false;
            // (0, 0) doubles as the "nothing found yet" marker in FindIcePosition1 and
            // FindIcePosition2, so it has to start at zero for their fallback rows to apply.
            endLocation = new Vector2(0, 0);
            randomizer = new Random();
            // Starts the fire grid in its initial state, the same call Update makes after each
            // fire animation finishes.
            InitializeFireGrid();
        }

        /// <summary>
        /// Loads the stage textures and positions the background and grid from the viewport size,
        /// then lets the base screen load its shared content.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewPort = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireWaterBackground");
            // Anchors the background to the bottom-right corner: with a 1280x720 viewport and a
            // 1280x720 texture the position is (0, 0).
            backgroundPosition = new Vector2(viewPort.Width - backgroundTexture.Width, viewPort.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireWaterGrid");
            // Centers the grid; integer division drops the odd pixel, so a 280-pixel-wide grid on
            // a 1281-pixel viewport sits at x = 500.
            gridPosition = new Vector2
                (
                (viewPort.Width - gridTexture.Width) / 2,
                (viewPort.Height - gridTexture.Height) / 2
                );

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextWater");
            fireSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/FireAttack");
            iceAttack1a = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack1a");
            iceAttack1b = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack1b");
            iceAttack2a = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2a");
            iceAttack2b = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2b");

            // Called last so the base screen's loading runs after this stage's textures are in
            // place.
            base.LoadContent();
        }

        /// <summary>
        /// Clears burnt cells (value 8) that touch, in the four orthogonal directions, any cell
        /// whose timerGrid value has reached 0, and spawns explosion and smoke particles at each
        /// cleared cell.
        /// </summary>
        void Coal()
        {
            for (int j = 0; j < GridHeight; j++)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int l = 0; l < GridWidth; l++)
                    {
                        // A timer of 0 marks a cell that is going off in this grid pass; only its
                        // direct neighbours are checked, so diagonal burnt cells stay.
                        if (timerGrid[i, l] == 0)
                        {
                            // Each of the four checks guards the grid edge first, so column 0 and
                            // the last column or row never index outside the array.
                            if (l < GridWidth - 1 && gridSize[i, l + 1] == 8)
                            {
                                gridSize[i, l + 1] = -1;
                                // The particle position is the cell's screen corner plus (20, 20),
                                // the middle of a 40-pixel cell, the same cell size
                                // WriteIceToGrid1 divides by.
                                Vector2 coalExplosionLoc = Piece.startingPiecePosition + Piece.GridCoordinates(i, l + 1) + new Vector2(20, 20);
                                coalExplosion.AddParticles(coalExplosionLoc);
                                coalSmoke.AddParticles(coalExplosionLoc);
                            }
                            if (l > 0 && gridSize[i, l - 1] == 8)
                            {
                                gridSize[i, l - 1] = -1;
                                Vector2 coalExplosionLoc = Piece.startingPiecePosition + Piece.GridCoordinates(i, l - 1) + new Vector2(20, 20);
                                coalExplosion.AddParticles(coalExplosionLoc);
                                coalSmoke.AddParticles(coalExplosionLoc);
                            }
                            if (i < GridHeight - 1 && gridSize[i + 1, l] == 8)
                            {
                                gridSize[i + 1, l] = -1;
                                Vector2 coalExplosionLoc = Piece.startingPiecePosition + Piece.GridCoordinates(i + 1, l) + new Vector2(20, 20);
                                coalExplosion.AddParticles(coalExplosionLoc);
                                coalSmoke.AddParticles(coalExplosionLoc);
                            }
                            if (i > 0 && gridSize[i - 1, l] == 8)
                            {
                                gridSize[i - 1, l] = -1;
                                Vector2 coalExplosionLoc = Piece.startingPiecePosition + Piece.GridCoordinates(i - 1, l) + new Vector2(20, 20);
                                coalExplosion.AddParticles(coalExplosionLoc);
                                coalSmoke.AddParticles(coalExplosionLoc);
                            }
                        }

                    }
                }
            }
           
        }

        /// <summary>
        /// Chooses the cells for the tier-one fire by setting fireAnimationGrid to 1 on at most
        /// four random non-empty, non-gem cells.
        /// </summary>
        void FindFireValues1()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    // Numbers eligible cells in reading order, so on a board with six such cells
                    // burnGrid holds 1 to 6 and counter ends at 6 (when it starts at 0).
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0)
                    {
                        counter++;
                        burnGrid[i, j] = counter;
                    }
                }
            }

            // With four or fewer eligible cells, every one of them burns and no random pick is
            // needed.
            if (counter <= 4)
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
            else if (counter > 4)
            {
                // Four distinct draws: each pick removes one number and renumbers the rest, so the
                // same cell cannot be chosen twice.
                for (int m = 0; m < 4; m++)
                {
                    // Random.Next's upper bound is exclusive, so this draws from 1 to counter
                    // inclusive, exactly the numbers still in use.
                    fireValue = randomizer.Next(1, counter + 1);
                    for (int i = 0; i < GridHeight; i++)
                    {
                        for (int j = 0; j < GridWidth; j++)
                        {
                            if (burnGrid[i, j] == fireValue)
                            {
                                fireAnimationGrid[i, j] = 1;    
                                burnGrid[i, j] = 0;                                
                            }
                            // Closes the gap left by the picked number: with counter 6 and a pick
                            // of 3, cells numbered 4, 5 and 6 become 3, 4 and 5 and the counter
                            // drops to 5, so the next draw over 1 to 5 still hits a real cell.
                            if (burnGrid[i, j] > fireValue)
                            {
                                burnGrid[i, j] = burnGrid[i, j] - 1;
                            }
                        }
                    }
                    // Keeps the draw range matched to the renumbered cells.
                    counter--;
                }
            }
        }

        /// <summary>
        /// Tier-two version of FindFireValues1: it burns up to eight random cells.
        /// </summary>
        void FindFireValues2()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    // Cells already at value 8 are left out of the numbering, so random picks only
                    // land on cells that are not yet burnt.
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i, j] != 8)
                    {
                        counter++;
                        burnGrid[i, j] = counter;
                    }
                }
            }

            // When eight or fewer cells qualify, every non-empty, non-gem cell is marked.
            if (counter <= 8)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if(gridSize[i, j] != -1 && gemState[i, j] == 0)
                        {
                            fireAnimationGrid[i, j] = 1;
                        }                        
                    }
                }
            }
            else if (counter > 8)
            {
                for (int m = 0; m < 8; m++)
                {
                    // Same draw-and-renumber step as FindFireValues1, repeated eight times.
                    fireValue = randomizer.Next(1, counter + 1);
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
                                burnGrid[i, j] = burnGrid[i, j] - 1;
                            }
                        }
                    }
                    counter--;
                }
            }
        }

        /// <summary>
        /// Moves each gem, identified by its number 1 to numberOfGems in gemDropGrid, down one row
        /// when every one of its cells can fall, swapping all four per-cell arrays so a cell's
        /// value, timer, gem id and state travel together.
        /// </summary>
        protected override void DropGem(int numberOfGems)
        {
            for (int j = 1; j <= numberOfGems; j++)
            {
                int currentGemCount = 0;
                int totalGemCount = 0;
                // The bottom row is not scanned because nothing below it can receive a cell; a gem
                // lying only in the bottom row gets a total of 0 and is skipped by the
                // totalGemCount > 0 check.
                for (int i = 0; i < GridHeight - 1; i++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        if (gemDropGrid[i, k] == j)
                        {
                            totalGemCount++;
                            // A cell may move when the cell below is part of the same gem (it
                            // moves too) or is empty; cells in the second-to-last row are excluded
                            // here and handled below, because the row under them is never scanned
                            // as part of the gem.
                            if (gemDropGrid[i + 1, k] == gemDropGrid[i, k] || gridSize[i + 1, k] == -1)
                            {
                                if (i != GridHeight - 2)
                                {
                                    currentGemCount++;
                                }
                            }
                            // In the second-to-last row only an empty cell below counts, so a gem
                            // resting on the bottom row, even on its own cells there, ends with
                            // current < total and stays put.
                            if (i == GridHeight - 2 && gridSize[i + 1, k] == -1)
                            {
                                currentGemCount++;
                            }
                        }
                    }
                }


                // Works bottom-up and right-to-left so lower cells step into the empty space
                // first: for a gem in rows 5 and 6 over an empty row 7, row 6 swaps with 7 and
                // then row 5 swaps into the freshly emptied row 6.
                for (int l = GridHeight - 2; l >= 0; l--)
                {
                    for (int k = GridWidth - 1; k >= 0; k--)
                    {
                        // The gem moves only when all its counted cells can fall, so a gem half
                        // blocked by another piece does not tear apart.
                        if (gemDropGrid[l, k] == j && currentGemCount > 0 && totalGemCount > 0 && currentGemCount == totalGemCount)
                        {
                            // A falling ice cell flags its block so the settle step in Update can
                            // add a crack for it.
                            if (gridSize[l, k] == 9)
                            {
                                checkIceDrop1 = true;
                            }
                            if (gridSize[l, k] == 10)
                            {
                                checkIceDrop2 = true;
                            }
                            // Swaps the cell with the one below instead of copying, which leaves
                            // the empty cell above and keeps the rest of the arrays unchanged.
                            int currentPiece = gridSize[l, k];
                            gridSize[l, k] = gridSize[l + 1, k];
                            gridSize[l + 1, k] = currentPiece;

                            int currentTimer = timerGrid[l, k];
                            timerGrid[l, k] = timerGrid[l + 1, k];
                            timerGrid[l + 1, k] = currentTimer;

                            int currentGemDrop = gemDropGrid[l, k];
                            gemDropGrid[l, k] = gemDropGrid[l + 1, k];
                            gemDropGrid[l + 1, k] = currentGemDrop;

                            int currentGemState = gemState[l, k];
                            gemState[l, k] = gemState[l + 1, k];
                            gemState[l + 1, k] = currentGemState;
                            // Tells Update that something fell, which makes it skip the swap and
                            // chain check for this pass.
                            gemDropped = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the left side (columns 0 to 2) or the right side (columns 4 and up) for the 3x3
        /// ice block and lands it on top of the highest row that already holds a piece in that area.
        /// </summary>
        void FindIcePosition1()
        {
            // Next(0, 2) returns 0 or 1, selecting the left or right side; FindIcePosition2 reads
            // this to put the second block on the other side.
            attackLocation1 = randomizer.Next(0, 2);
            if (attackLocation1 == 0)
            {
                // i is the block's top row, from row 1 to three rows above the bottom; the search
                // stops where the row under the block (i + 3) holds a piece, so it rests on it.
                for (int i = 1; i < GridHeight - 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        if (gridSize[i + 3, j] != -1)
                        {
                            // Grid coordinates come back in pixels, which WriteIceToGrid1 divides
                            // by 40 to get the block's top-left cell.
                            endLocation = Piece.GridCoordinates(i, 0);
                            return;
                        }
                        else if(endLocation.X == 0 && endLocation.Y == 0)
                        {
                            // Fallback when no piece is found under the searched columns: the
                            // block is placed at row 14. It only applies while endLocation is
                            // still (0, 0), so a value left from an earlier search is kept, and
                            // the first piece found afterwards still overrides it through the
                            // return above.
                            endLocation = Piece.GridCoordinates(14, 0);
                        }
                    }
                }
            }
            else if (attackLocation1 == 1)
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
                        else if (endLocation.X == 0 && endLocation.Y == 0)
                        {
                            endLocation = Piece.GridCoordinates(14, 4);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places the 4x4 ice block on the side opposite the first block: columns 0 to 3 on the
        /// left, or starting at column 3 on the right, resting on the highest row that holds a
        /// piece under the block (row i + 4).
        /// </summary>
        void FindIcePosition2()
        {
            // Clears the earlier result so the (0, 0) fallback check below can work again.
            endLocation.X = 0;
            endLocation.Y = 0;
            // Mirrors the first attack's side; if attackLocation1 is neither 0 nor 1,
            // attackLocation2 keeps its earlier value.
            if (attackLocation1 == 0)
            {
                attackLocation2 = 1;
            }
            else if (attackLocation1 == 1)
            {
                attackLocation2 = 0;
            }
            if (attackLocation2 == 0)
            {
                // i is the block's top row; it stops at four rows above the bottom so that row i +
                // 4, the row under the block, stays inside the grid.
                for (int i = 1; i < GridHeight - 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (gridSize[i + 4, j] != -1)
                        {
                            endLocation = Piece.GridCoordinates(i, 0);
                            return;
                        }
                        else if (endLocation.X == 0 && endLocation.Y == 0)
                        {
                            // Same (0, 0) fallback as FindIcePosition1, one row higher at row 13
                            // because this block is four rows tall.
                            endLocation = Piece.GridCoordinates(13, 0);
                        }
                    }
                }
            }
            else if (attackLocation2 == 1)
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
                        else if (endLocation.X == 0 && endLocation.Y == 0)
                        {
                            endLocation = Piece.GridCoordinates(13, 3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds at most one crack to each ice block per call when a cell whose timer just hit zero
        /// sits directly above one of its cells, and starts the break animation for a block once
        /// its crack count reaches breakCounterMax.
        /// </summary>
        void IceExplode()
        {
            bool cracked1 = false;
            // The cracked flag stops both loops after the first match, so a block gains only one
            // crack per call even if several zero-timer cells sit on top of it.
            for (int i = 0; i < GridHeight-1 && cracked1 == false; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    // Reads the row above with i - 1; ice is only written from row 1 down (the
                    // FindIcePosition searches start at 1), which keeps that index in range.
                    if (gridSize[i, j] == 9 && timerGrid[i - 1, j] == 0)
                    {
                        breakCounter1++;
                        AudioManager.PlayCue("IceCrack");
                        cracked1 = true;
                        break;
                    }
                }
            }
            bool cracked2 = false;
            for (int i = 0; i < GridHeight-1 && cracked2 == false; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 10 && timerGrid[i-1, j] == 0)
                    {
                        breakCounter2++;
                        AudioManager.PlayCue("IceCrack");
                        cracked2 = true;
                        break;
                    }
                }
            }
            // With breakCounterMax at 2, the second crack sets animateIce1, which makes Update
            // switch to Animation.Piece on this grid pass.
            if (breakCounter1 >= breakCounterMax)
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
            if (breakCounter2 >= breakCounterMax)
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
        /// Stamps the 3x3 ice block into the grid at endLocation and marks it as gem-state 1 with
        /// no running timer; this runs when the falling ice animation reaches its target.
        /// </summary>
        void WriteIceToGrid1()
        {
            // The cast binds before the division, so pixel X 160 becomes column 4 and pixel Y 200
            // becomes row 5; the block then fills rows 5 to 7 and columns 4 to 6, without a bounds
            // check, so FindIcePosition1 must leave room for it.
            int locationXInt = (int)endLocation.X / 40;
            int locationYInt = (int)endLocation.Y / 40;
            for (int i = locationYInt; i < locationYInt + 3; i++)
            {
                for (int j = locationXInt; j < locationXInt + 3; j++)
                {
                    gridSize[i, j] = 9;
                    gemState[i, j] = 1;
                    timerGrid[i, j] = -1;
                }
            }           
        }

        /// <summary>
        /// Same as WriteIceToGrid1 for the 4x4 block (value 10), filling four rows and columns from
        /// the cell at endLocation / 40.
        /// </summary>
        void WriteIceToGrid2()
        {
            int locationXInt = (int)endLocation.X / 40;
            int locationYInt = (int)endLocation.Y / 40;
            for (int i = locationYInt; i < locationYInt + 4; i++)
            {
                for (int j = locationXInt; j < locationXInt + 4; j++)
                {
                    gridSize[i, j] = 10;
                    gemState[i, j] = 1;
                    timerGrid[i, j] = -1;
                }
            }            
        }

        /// <summary>
        /// Sets every non-gem cell's timer to -1, so a cell that was counting down when the ice
        /// landed does not go off afterwards.
        /// </summary>
        void ResetAttackTimer()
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
        /// Slides a freshly written ice block down until the row under it holds anything or the
        /// grid ends; only gridSize and gemState move, since every timer in the block is already
        /// -1.
        /// </summary>
        void DropIce()
        {
            if (attackTriggered2 == false)
            {
                // The row loop follows the block down in one call: after the top row moves to row
                // i + 3 the block's new top row is i + 1, and the next iteration finds it and
                // tests the row below again.
                for (int i = 1; i < GridHeight - 3; i++)
                {
                    // Steps over the possible left edges of the 3x3 block, columns 0 and 4 as
                    // chosen by FindIcePosition1.
                    for (int j = 0; j < GridWidth; j += 4)
                    {
                        if (gridSize[i, j] == 9)
                        {
                            // Stops everything at the first obstruction under any of the three
                            // columns, which leaves the block resting on it.
                            if (gridSize[i + 3, j] != -1 || gridSize[i + 3, j + 1] != -1 || gridSize[i + 3, j + 2] != -1)
                            {
                                return;
                            }

                            // Moving a block down one row only needs its top row emptied and the
                            // row under it filled; the two middle rows stay 9.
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
            else
            {
                // The 4x4 block is handled the same way, with i + 4 as the row under it.
                for (int i = 1; i < GridHeight - 4; i++)
                {
                    // Left edges are tested every third column, covering the block positions at
                    // columns 0 and 3.
                    for (int j = 0; j < GridWidth - 1; j += 3)
                    {
                        if (gridSize[i, j] == 10)
                        {
                            if (gridSize[i + 4, j] != -1 || gridSize[i + 4, j + 1] != -1 || gridSize[i + 4, j + 2] != -1 || gridSize[i + 4, j + 3] != -1)
                            {
                                return;
                            }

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

        /// <summary>
        /// Reports whether any cell's timer is exactly 0, meaning an explosion is still due; Update
        /// waits for this to be false before handing out the next piece.
        /// </summary>
        bool TimerAtZero()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (timerGrid[i, j] == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Per-frame game logic, run only while the game is not over and this screen is active,
        /// apart from the bar fill intro; the attack states Ice and Fire run after the grid logic
        /// in the same update.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (gameOver == false)
            {
                // Intro fill of the stage bars: one BarRoll every fifth update, fifteen times, so
                // it takes 75 updates.
                if (barCounter < 15)
                {
                    if (elementFillPlayed == false)
                    {
                        elementFillPlayed = true;
                        AudioManager.PlayCue("ElementFill");
                    }
                    // barIntervalCounter counts 0 to 4, and the roll happens on the update that
                    // finds 4.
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
                    // The music queue is pushed once, 0.2 seconds after the screen first becomes
                    // active.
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
                            musicTimer = 0.0f;
                        }
                    }

                    float elapsed;
                    if (AnimationState == Animation.None)
                    {
                        elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

                        // ConvertFreeze runs before the timers are advanced, so freeze it produces
                        // already pauses the enemy timer this frame.
                        ConvertFreeze();

                        // The enemy timer advances only while no freeze time is left; freeze time
                        // is spent in whole seconds instead.
                        if (timerFreeze == 0)
                        {                            
                            enemyTimer += elapsed;
                        }
                        else if (timerFreeze > 0)
                        {
                            second += elapsed;
                            if (second >= 1.0f)
                            {
                                timerFreeze--;
                                rollingFreeze--;

                                // Resets to 0 instead of subtracting 1, so the part of a second
                                // beyond 1.0 is dropped.
                                second = 0;
                            }
                        }
                        

                        // The failsafe cooldown counts up to 15 seconds only while TriggerCooldown
                        // is set, and is then cleared with the flag.
                        failSafe.FailsafeTimer += elapsed;
                        if (failSafe.TriggerCooldown == true)
                        {
                            if (failSafe.FailsafeCooldown < 15)
                            {
                                failSafe.FailsafeCooldown += elapsed;
                            }
                            else
                            {
                                failSafe.TriggerCooldown = false;
                                failSafe.FailsafeCooldown = 0;
                            }
                        }
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }

                        DetectCollision();

                        // First contact with the bottom starts a 0.3-second grace period;
                        // pieceHold grows only on frames without a left or right input, so sliding
                        // the piece can keep it alive longer.
                        if (piece.BottomCollision == true && holdCollision == false && piece.HardBottomCollision == false)
                        {
                            // At 0.3 seconds or less the piece is still in its grace period.
                            if (pieceHold <= 0.3f)
                            {
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) || InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (piece.BottomCollision == false)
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
                                // Grace period over: holdCollision makes the next update take the
                                // lock branch below.
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0;
                            }
                        }
                        else if (piece.BottomCollision == true && holdCollision == true || piece.HardBottomCollision == true)
                        {
                            // Runs for a held bottom collision or for a hard bottom collision (&&
                            // binds tighter than ||). Locking writes the piece into the grid,
                            // resets the chain to multiplier 1 and count 0, and sets holdPiece so
                            // no new piece is handed out until the board settles.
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
                            // Falls 1/60 of a row each update, so the speed depends on frame rate:
                            // at 60 updates per second the piece drops one row per second.
                            piece.positionRow += 0.01666666666f;
                        }

                        dropTime += elapsed;
                        // The grid pass runs when more than 1/12 second has built up; keepDropTime
                        // below leaves dropTime as it is so the pass runs again on the next
                        // update.
                        if (dropTime > .08333333333f)
                        {
                            DropPieces();
                            CheckSwap();
                            // Gem grouping and timers are rebuilt once, on the first grid pass
                            // after a piece locks.
                            if (setTimer == true)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }
                            Linkers();
                            // IceExplode runs before Coal and again at the end of the pass, so two
                            // zero-timer hits in one pass can each add a crack.
                            IceExplode();
                            Coal();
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

                            // Any running piece, gem or ice break animation takes the screen into
                            // Animation.Piece and defers explosion handling to later passes.
                            if (animatePiece == true || animateGem == true || animateIce1 == true || animateIce2 == true)
                            {
                                AnimationState = Animation.Piece;          
                            }
                            else
                            {

                                // Explosions are looked for only when nothing is animating.
                                FindExplosions();

                                if (explosionFound == true)
                                {
                                    gemDropped = false;
                                    Gem();
                                    // Groups the remaining cells into numbered gems and drops each
                                    // one a row; several passes are needed for gems that fall more
                                    // than one row.
                                    int numberOfGems = FindMaxValue();
                                    DropGem(numberOfGems);
                                    // Chain processing waits until nothing fell on this pass.
                                    if (gemDropped == false)
                                    {
                                        CheckSwap();
                                        if (isSwapped == true)
                                        {
                                            explosionFound = false;
                                            timerDefault = 0;
                                            // Each link multiplies the score factor by 1.5: after
                                            // two links it is 1.5 * 1.5 = 2.25.
                                            chainMult *= 1.5f;
                                            chain++;
                                            if (chain > MaxChain)
                                            {
                                                MaxChain = chain;
                                            }
                                            // Rebuilds gems and timers for the new arrangement
                                            // with timerDefault at 0, then returns it to 5 for
                                            // later resets.
                                            WriteGemsToGrid();
                                            ResetTimer();
                                            timerDefault = 5;
                                        }
                                    }
                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }

                                // Set when this pass starts an attack or adds an ice crack, so
                                // dropTime is not cleared and the next update runs the grid pass
                                // again at once.
                                bool keepDropTime = false;
                                if (explosionFound == false && isSwapped == true && holdPiece == true && TimerAtZero() == false)
                                {
                                    bool gemsPending = false;
                                    // HoldGemOnSplit runs once per settled piece; if it sets up
                                    // new gems that still have zero timers, the next piece waits.
                                    if (splitHold == false)
                                    {
                                        HoldGemOnSplit();
                                        if (splitHold == true)
                                        {
                                            gemsPending = TimerAtZero();
                                        }

                                    }

                                    if (gemsPending == false)
                                    {
                                        if (failSafe.FailsafeEnabled == false && splitHold == true)
                                        {
                                            // Any broken pieces turn into freeze seconds once,
                                            // then the tally is cleared so they are not counted
                                            // again.
                                            for (int k = 0; k < piecesBroken.Length; k++)
                                            {
                                                if (piecesBroken[k] > 0)
                                                {
                                                    freeze = CalculateFreeze();
                                                    timerFreeze += freeze;
                                                    freeze = 0;
                                                    for (int i = 0; i < piecesBroken.Length; i++)
                                                    {
                                                        piecesBroken[i] = 0;
                                                    }
                                                    break;
                                                }
                                            }

                                            // Attack order: tier one's ice attack, then tier
                                            // two's, then cracks for ice blocks that fell as gems,
                                            // and only then the win check and the next piece.
                                            if (tierOne == true && attackTriggered1 == false)
                                            {
                                                AnimationState = Animation.Ice;
                                                attackTriggered1 = true;
                                                FindIcePosition1();
                                                keepDropTime = true;
                                            }
                                            else if (tierTwo == true && attackTriggered2 == false)
                                            {
                                                AnimationState = Animation.Ice;
                                                attackTriggered2 = true;
                                                FindIcePosition2();
                                                keepDropTime = true;
                                            }
                                            else if (checkIceDrop1 == true)
                                            {
                                                // A moved ice block counts as hit: one crack, and
                                                // explosionFound is set before the next grid pass
                                                // runs.
                                                breakCounter1++;
                                                AudioManager.PlayCue("IceCrack");
                                                checkIceDrop1 = false;
                                                explosionFound = true;
                                                keepDropTime = true;
                                            }
                                            else if (checkIceDrop2 == true)
                                            {
                                                breakCounter2++;
                                                AudioManager.PlayCue("IceCrack");
                                                checkIceDrop2 = false;
                                                explosionFound = true;
                                                keepDropTime = true;
                                            }
                                            else
                                            {
                                                // The game-over check only runs when the win check
                                                // did not pass.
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
                                            // A pending failsafe piece is handed out instead of
                                            // the next regular one and the failsafe is switched
                                            // off.
                                            piece.MoveFailsafeToCurrent();
                                            holdPiece = false;
                                            failSafe.FailsafeEnabled = false;
                                        }
                                    }
                                }
                                // Clearing dropTime restarts the 1/12-second wait for the next
                                // pass.
                                if (keepDropTime == false)
                                {
                                    dropTime = 0;
                                }
                            }
                        }
                    }

                    if (AnimationState == Animation.Ice)
                    {
                        // Moves the falling ice 5 pixels per update until it reaches the target
                        // row's pixel Y.
                        if (iceCounter < endLocation.Y)
                        {
                            iceCounter += 5;
                        }
                        else
                        {
                            AudioManager.PlayCue("IceCrack");
                            AnimationState = Animation.Fire;
                            // On landing the gems are reset before the ice is written, and gems
                            // and timers are rebuilt afterwards so the new block is part of the
                            // grouping.
                            ResetGems();
                            // attackTriggered2 is only set for the tier-two attack, so it selects
                            // which block is being written.
                            if (attackTriggered2 == false)
                            {
                                WriteIceToGrid1();
                            }
                            else
                            {
                                WriteIceToGrid2();
                            }
                            WriteGemsToGrid();
                            // Must follow WriteGemsToGrid, which may set timers, so no cell goes
                            // off right after the attack.
                            ResetAttackTimer();
                            iceCounter = 0;
                            // Lets the block settle when it was placed above empty rows, such as
                            // at a fallback row.
                            DropIce();
                            // Cells to burn are picked after the ice is in place; ice has gemState
                            // 1, so these picks never include it.
                            if (tierOne == true && tierTwo == false)
                            {
                                FindFireValues1();
                            }
                            else if (tierOne == true && tierTwo == true && tierThree == false)
                            {
                                // counter is cleared so the tier-two numbering starts at 1.
                                counter = 0;
                                FindFireValues2();
                            }

                        }
                    }
                    if (AnimationState == Animation.Fire)
                    {
                        if (firePlayed == false)
                        {
                            AudioManager.PlayCue("FireSound");
                            firePlayed = true;
                        }


                        // Fire frames advance on milliseconds, one frame each time fireTimer goes
                        // past fireInterval.
                        fireTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (fireTimer > fireInterval)
                        {
                           fireCurrentFrame++;

                            // After the last frame the marked cells become burnt (value 8), the
                            // fire grid is cleared, and the grid pass resumes under
                            // Animation.None.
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
                                // Must run after the cells are converted, since it clears the
                                // marks that conversion reads.
                                InitializeFireGrid();
                                fireCurrentFrame = 0;
                                firePlayed = false;
                            }
                            fireTimer = 0;
                        }

                        for (int i = 0; i < GridHeight; i++)
                        {
                            for (int j = 0; j < GridWidth; j++)
                            {
                                // From frame 6 the marked cells are emptied so the flames cover a
                                // vacant cell; the state check keeps this from undoing the value 8
                                // just written on the final frame.
                                if (fireCurrentFrame >= 6 && AnimationState == Animation.Fire)
                                {
                                    if (fireAnimationGrid[i, j] == 1)
                                    {
                                        gridSize[i, j] = -1;
                                    }
                                }

                            }
                        }
                        // Picks the current frame from a horizontal sprite strip: frame 3 starts
                        // at x = 3 * spriteWidth.
                        sourceRect = new Rectangle(fireCurrentFrame* spriteWidth, 0, spriteWidth, spriteHeight);
                    }
                }
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        /// <summary>
        /// Draws the board in layers: background and grid, the active piece, settled cells, ice
        /// blocks, gem animations, fire and falling ice, the top band of the screen over the
        /// falling ice, and the chain text last.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {                     
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // NonPremultiplied blending is used because the last chain text layer is drawn with
            // alpha 128.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);
            piece.Draw(this, gameTime);


            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    // Draws settled cells with values 0 to 8 that are not gems and whose timer is
                    // not 0; gem cells and cells going off are left to GemAnimation, and
                    // pieceTextures is indexed by the cell value.
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 9 && timerGrid[i, j] != 0 && gemState[i, j] == 0)
                    {
                        Vector2 drawPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(pieceTextures[gridSize[i, j]], drawPosition, Color.White);                        
                    }
                }
            }


            // Each ice block is one texture drawn at its first cell in reading order, its top-left
            // corner; the flag stops both loops so it is drawn once.
            bool ice1Drawn = false;
            for (int i = 0; i < GridHeight && ice1Drawn == false; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    // Crack count 0 shows the intact texture and 1 the cracked one; from 2 on the
                    // block is not drawn here.
                    if (gridSize[i, j] == 9 && breakCounter1 == 0)
                    {
                        Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1a, pos, Color.White);
                        ice1Drawn = true;
                        break;
                    }
                    else if (gridSize[i, j] == 9 && breakCounter1 == 1)
                    {
                        Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack1b, pos, Color.White);
                        ice1Drawn = true;
                        break;
                    }
                }  
            }

            bool ice2Drawn = false;
            for (int i = 0; i < GridHeight && ice2Drawn == false; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 10 && breakCounter2 == 0)
                    {
                        Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack2a, pos, Color.White);
                        ice2Drawn = true;
                        break;
                    }
                    else if (gridSize[i, j] == 10 && breakCounter2 == 1)
                    {
                        Vector2 pos = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(iceAttack2b, pos, Color.White);
                        ice2Drawn = true;
                        break;
                    }
                }
            }

            // Gem animations are drawn over the settled cells and ice but under fire and falling
            // ice.
            GemAnimation(gameTime, spriteBatch);

            if (AnimationState == Animation.Fire)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (fireAnimationGrid[i, j] == 1)
                        {
                            Vector2 texturePos = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                            // Each burning cell gets one frame of the fire strip, stretched to a
                            // spriteWidth by spriteHeight rectangle at the cell's screen position.
                            destRect = new Rectangle((int)texturePos.X, (int)texturePos.Y, spriteWidth, spriteHeight);

                            spriteBatch.Draw(fireSpriteSheet, destRect, sourceRect, Color.White);
                        }
                    }
                }
            }

            
            if (AnimationState == Animation.Ice)
            {
                if (tierOne == true && tierTwo == false)
                {
                    // Falling ice uses the target column's pixel X and iceCounter as its height,
                    // starting from startingAttackPosition.
                    Vector2 iceAttackLocation = startingAttackPosition + new Vector2(endLocation.X, iceCounter);
                    spriteBatch.Draw(iceAttack1a, iceAttackLocation, Color.White);
                }
                if (tierOne == true && tierTwo == true && tierThree == false)
                {
                    Vector2 iceAttackLocation = startingAttackPosition + new Vector2(endLocation.X, iceCounter);
                    spriteBatch.Draw(iceAttack2a, iceAttackLocation, Color.White);
                }
            }
            

            // Draw Top of grid over Ice attacks
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);//backgroundtop
            // Redraws the background strip and the grid's top 16-pixel band (taken from x = 16 in
            // the grid texture) over the falling ice, so the ice seems to come out from behind the
            // top of the grid.
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);//topofgrid


            //Draw Chain Amount
            // The text is scaled to 0.5833333 (7/12), so its measured width is scaled the same way
            // to center it on the 1280-pixel screen.
            Vector2 chainTextSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * 0.5833333f;
            // Two black copies offset by (-1, -1) and (+1, +1) give the white text a dark edge.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, 
                new Vector2((1280f - chainTextSize.X) / 2 - 1, 599), Color.Black, 
                0.0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, 
                new Vector2((1280f - chainTextSize.X) / 2 + 1, 601), Color.Black, 
                0.0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);

            // The white text goes on top, then a copy at alpha 128 in the other font is blended
            // over it.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280f - chainTextSize.X) / 2, 600), Color.White, 
                0.0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount,new Vector2((1280f - chainTextSize.X) / 2, 600),new Color(255, 255, 255, 128), 
                0.0f, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);

            spriteBatch.End();
            // The base draw runs after this batch ends, so whatever it draws goes on top of the
            // board.
            base.Draw(gameTime);
        }

        
    }
}
