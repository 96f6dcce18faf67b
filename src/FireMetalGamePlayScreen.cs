/*
 * Runs one stage of a falling-gem puzzle with its own scaled requirements, textures and enemy
 * attacks. Update fills the bars, queues music, moves and lands the current piece, and about
 * twelve times a second runs a fixed chain of grid passes. Those passes cover dropping, swapping,
 * marking blocks, removing coal, failsafe, freeze and scoring, after which FinishTurn may launch a
 * lightning-and-fire attack. The attack marks cells in lightningGrid and fireAnimationGrid, and
 * the fire animation empties burned cells midway. At the end of that animation the burned cells
 * become value 8, which Coal removes beside exploding gems, and lightning stays on for 20 seconds.
 * The shared 2D arrays gridSize, gemState, timerGrid, lightningGrid, burnGrid and
 * fireAnimationGrid carry all state between Update, the helper passes and Draw.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Acupwnture
{
    /// <summary>
    /// The grid arrays, piece, bars, failsafe and most helper passes used here are declared outside
    /// this class; this class supplies the stage numbers, block marking, timer syncing and attack
    /// patterns.
    /// </summary>
    class FireMetalGamePlayScreen : GamePlayScreen
    {
    /// <summary>
    /// Running count of cells numbered in burnGrid by the FindFireValues methods. FinishTurn sets
    /// it to 0 only before FindFireValues2, so FindFireValues1 starts from the field's current
    /// value.
    /// </summary>
    int counter;
    /// <summary>
    /// Each of the five stage requirements is multiplied by both difficultyModifier and
    /// stageModifier. For example, with 1.5 and 2 the first requirement 50 becomes 150. Each timer
    /// modifier is multiplied by freezeTimerModifier, so 0.50 with a modifier of 2 becomes 1.0.
    /// </summary>
    public FireMetalGamePlayScreen()
    {
        bars.stageRequirements = new float[5] { 50, 30, 90, 110, 30 };
        for (int i = 0; i < bars.stageRequirements.Length; i++)
        {
            bars.stageRequirements[i] *= StageData.difficultyModifier;
        }
        for (int i = 0; i < bars.stageRequirements.Length; i++)
        {
            bars.stageRequirements[i] *= StageData.stageModifier;
        }
        bars.timerModifer = new float[5] { 1.00f, 0.50f, 1.50f, 1.75f, 0.50f };
        for (int i = 0; i < bars.timerModifer.Length; i++)
        {
            bars.timerModifer[i] *= StageData.freezeTimerModifier;
        }
        // Each tier's attack is guarded by its flag in FinishTurn, so a fresh screen can fire each
        // tier's attack once.
        attackTriggered1 = false;
        attackTriggered2 = false;
        attackTriggered3 = false;
        // Shared by the lightning and fire selection methods for every random pick.
        randomizer = new Random();
        // These are the same initializers Update calls when lightning expires and when the fire
        // animation ends.
        InitializeLightningGrid();
        InitializeFireGrid();
    }

    public override void LoadContent()
    {
        ContentManager content = ScreenManager.Game.Content;
        Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

        // load background
        backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireMetalBackground");
        // Anchors the background to the viewport's bottom-right corner. A texture larger than the
        // viewport gets a negative offset and is cropped on the top and left.
        backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

        // load grid
        gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireMetalGrid");
        // Centres the grid; the integer division drops half a pixel when the size difference is
        // odd.
        gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);

        //load fire animation
        fireSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/FireAttack");

        // load lightning animation
        lightningSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/LightningAttack");

        // load text for next three gems
        nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextMetal");

        base.LoadContent();
    }

    /// <summary>
    /// Marks every 2x2 block of four equal values that is occupied, below 6 and free of lightning.
    /// Each of its cells with gemState 0 gets gemState 1, and a cell without a timer (-1) starts at
    /// timerDefault. Cells already marked keep their running timer, so a block that grows does not
    /// restart older cells. Value 8 and every other value of 6 or more never form a block. For
    /// example, four 4s at rows 3-4, columns 2-3 are all marked, and each cell whose timer was -1
    /// gets timerDefault.
    /// </summary>
    protected override void WriteGemsToGrid()// converts filled in grids to 1 so they can be affected by other mechanics like freeze and lightning
    {
        // The bounds stop one short of the last row and column so row + 1 and col + 1 stay inside
        // the arrays.
        for (int row = 0; row < GridHeight - 1; row++)// vertical condition 
        {
            for (int col = 0; col < GridWidth - 1; col++)
            {
                if (gridSize[row, col] != -1 && gridSize[row, col] < 6)
                {
                    if (gridSize[row, col] == gridSize[row, col + 1] && gridSize[row, col] == gridSize[row + 1, col] && gridSize[row, col] == gridSize[row + 1, col + 1])
                    {
                        if (lightningGrid[row, col] != 1 && lightningGrid[row, col + 1] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row + 1, col + 1] != 1)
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
            }
        }
        // Same block test anchored at the top-right cell. Columns run down to 1 so col - 1 never
        // goes below 0.
        for (int row = 0; row < GridHeight - 1; row++)// reverse vertical condition 
        {
            for (int col = GridWidth - 1; col > 0; col--)
            {
                if (gridSize[row, col] != -1 && gridSize[row, col] < 6)
                {
                    if (gridSize[row, col] == gridSize[row, col - 1] && gridSize[row, col] == gridSize[row + 1, col] && gridSize[row, col] == gridSize[row + 1, col - 1])
                    {
                        if (lightningGrid[row, col] != 1 && lightningGrid[row, col - 1] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row + 1, col - 1] != 1)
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
            }
        }
        // Anchored at the bottom-left cell. Rows run down to 1 so row - 1 stays in range.
        for (int row = GridHeight - 1; row > 0; row--)// vertical inverted condition 
        {
            for (int col = 0; col < GridWidth - 1; col++)
            {
                if (gridSize[row, col] != -1 && gridSize[row, col] < 6)
                {
                    if (gridSize[row, col] == gridSize[row, col + 1] && gridSize[row, col] == gridSize[row - 1, col] && gridSize[row, col] == gridSize[row - 1, col + 1])
                    {
                        if (lightningGrid[row, col] != 1 && lightningGrid[row, col + 1] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row - 1, col + 1] != 1)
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
            }
        }
        // Anchored at the bottom-right cell, with both row and column stopping at 1.
        for (int row = GridHeight - 1; row > 0; row--)// reverse vertical inverted condition 
        {
            for (int col = GridWidth - 1; col > 0; col--)
            {
                if (gridSize[row, col] != -1 && gridSize[row, col] < 6)
                {
                    if (gridSize[row, col] == gridSize[row, col - 1] && gridSize[row, col] == gridSize[row - 1, col] && gridSize[row, col] == gridSize[row - 1, col - 1])
                    {
                        if (lightningGrid[row, col] != 1 && lightningGrid[row, col - 1] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row - 1, col - 1] != 1)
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
        }
    }

    /// <summary>
    /// Spreads a fresh timer across a whole block. Take a marked cell whose timer equals
    /// timerDefault and that heads a lightning-free 2x2 of equal values: its three partners get
    /// timerDefault too. For example, timers 5, 3, 3, 3 become 5, 5, 5, 5. Update calls this with
    /// timerDefault set to 0 after a chain, so one zero-timer cell makes its whole block explode
    /// together.
    /// </summary>
    protected override void ResetTimer()// resets timer so netire block matches timer
    {
        // A partner's timer is overwritten even if it was -1 or already running.
        for (int row = 0; row < GridHeight - 1; row++)// Basic condition
        {
            for (int col = 0; col < GridWidth - 1; col++)
            {
                if (timerGrid[row, col] == timerDefault)
                {
                    if (gridSize[row, col] == gridSize[row + 1, col])
                    {
                        if (gridSize[row, col] == gridSize[row, col + 1])
                        {
                            if (gridSize[row, col] == gridSize[row + 1, col + 1])
                            {
                                if (lightningGrid[row, col] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row, col + 1] != 1 && lightningGrid[row + 1, col + 1] != 1 && gemState[row, col] == 1)
                                {
                                        timerGrid[row + 1, col] = timerDefault;
                                        timerGrid[row, col + 1] = timerDefault;
                                        timerGrid[row + 1, col + 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Same sync anchored at the top-right cell, copying leftward.
        for (int row = 0; row < GridHeight - 1; row++)// reverse basic condition 
        {
            for (int col = GridWidth - 1; col > 0; col--)
            {
                if (timerGrid[row, col] == timerDefault)
                {
                    if (gridSize[row, col] == gridSize[row + 1, col])
                    {
                        if (gridSize[row, col] == gridSize[row, col - 1])
                        {
                            if (gridSize[row, col] == gridSize[row + 1, col - 1])
                            {
                                if (lightningGrid[row, col] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row, col - 1] != 1 && lightningGrid[row + 1, col - 1] != 1 && gemState[row, col] == 1)
                                {
                                        timerGrid[row + 1, col] = timerDefault;
                                        timerGrid[row, col - 1] = timerDefault;
                                        timerGrid[row + 1, col - 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Anchored at the bottom-left cell, copying upward.
        for (int row = GridHeight - 1; row > 0; row--)// basic inverted condition 
        {
            for (int col = 0; col < GridWidth - 1; col++)
            {
                if (timerGrid[row, col] == timerDefault)
                {
                    if (gridSize[row, col] == gridSize[row - 1, col])
                    {
                        if (gridSize[row, col] == gridSize[row, col + 1])
                        {
                            if (gridSize[row, col] == gridSize[row - 1, col + 1])
                            {
                                if (lightningGrid[row, col] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row, col + 1] != 1 && lightningGrid[row - 1, col + 1] != 1 && gemState[row, col] == 1)
                                {
                                        timerGrid[row - 1, col] = timerDefault;
                                        timerGrid[row, col + 1] = timerDefault;
                                        timerGrid[row - 1, col + 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Anchored at the bottom-right cell, copying up and to the left.
        for (int row = GridHeight - 1; row > 0; row--)// reverse basic inverted condition 
        {
            for (int col = GridWidth - 1; col > 0; col--)
            {
                if (timerGrid[row, col] == timerDefault)
                {
                    if (gridSize[row, col] == gridSize[row - 1, col])
                    {
                        if (gridSize[row, col] == gridSize[row, col - 1])
                        {
                            if (gridSize[row, col] == gridSize[row - 1, col - 1])
                            {
                                if (lightningGrid[row, col] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row, col - 1] != 1 && lightningGrid[row - 1, col - 1] != 1 && gemState[row, col] == 1)
                                {
                                        timerGrid[row - 1, col] = timerDefault;
                                        timerGrid[row, col - 1] = timerDefault;
                                        timerGrid[row - 1, col - 1] = timerDefault;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the timer (-1) of every unmarked cell. It is called after WriteGemsToGrid, so only
    /// cells that still belong to a block keep a countdown.
    /// </summary>
    private void ResetAttackTimer()
    {
        for (int row = 0; row < GridHeight; row++)
        {
            for (int col = 0; col < GridWidth; col++)
            {
                if (gemState[row, col] == 0)
                {
                    timerGrid[row, col] = -1;
                }
            }
        }
    }

    /// <summary>
    /// Both random draws use Next's exclusive upper bound. The start column is 1..5 and is marked
    /// in row 11. Each of rows 12-16 then marks one cell chosen on its own relative to the start
    /// column, not the previous row. For columns 3-5 that cell is the start column or the one to
    /// its right; for columns 1-2 it is the start column or the one to its left. For example, a
    /// start of 5 touches columns 5-6 and a start of 1 touches columns 0-1. lightningGrid must
    /// therefore have at least 17 rows and 7 columns.
    /// </summary>
    private void FindLightningValues()// first lightning position
    {
        int column = randomizer.Next(1, 6);
        lightningGrid[11, column] = 1;
        if (column > 2)
        {
            for (int i = 1; i < 6; i++)
            {
                // Next(0, 2) yields 0 or 1, so the bolt shifts at most one column right.
                lightningGrid[11 + i, column + randomizer.Next(0, 2)] = 1;
            }
        }
        else if (column == 1 || column == 2)
        {
            for (int i = 1; i < 6; i++)
            {
                // Next(-1, 1) yields -1 or 0, so the bolt shifts at most one column left.
                lightningGrid[11 + i, column + randomizer.Next(-1, 1)] = 1;
            }
        }
    }

    /// <summary>
    /// Draws two bolts. The first follows the same rule as FindLightningValues from row 11. The
    /// second starts in row 9 in a column chosen by the first bolt's column and runs through rows
    /// 10-16.
    /// </summary>
    private void FindLightningValues2()// second lighting position
    {
        int column = randomizer.Next(1, 6);
        int column2 = 0;
        lightningGrid[11, column] = 1;
        // The second start column depends on the first: 1 gives 3..5, 2 gives 5, 3 gives 1, and 4
        // or 5 gives 1..2. Because the first column is always 1..5, column2 is never left at 0.
        // For example, a first column of 4 puts the first bolt in columns 4-5 and the second in
        // columns 0-2.
        if (column == 1)
        {
            column2 = randomizer.Next(3, 6);
        }
        if (column == 2)
        {
            column2 = 5;
        }
        if (column == 3)
        {
            column2 = 1;
        }
        if (column == 4)
        {
            column2 = randomizer.Next(1, 3);
        }
        if (column == 5)
        {
            column2 = randomizer.Next(1, 3);
        }
        lightningGrid[9, column2] = 1;
        if (column > 2)
        {
            for (int i = 1; i < 6; i++)
            {
                lightningGrid[11 + i, column + randomizer.Next(0, 2)] = 1;
            }
        }
        else if (column == 1 || column == 2)
        {
            for (int i = 1; i < 6; i++)
            {
                lightningGrid[11 + i, column + randomizer.Next(-1, 1)] = 1;
            }
        }
        if (column2 > 2)
        {
            // The second bolt has seven rows below its start (rows 10-16), against five for the
            // first.
            for (int i = 1; i < 8; i++)
            {
                lightningGrid[9 + i, column2 + randomizer.Next(0, 2)] = 1;
            }
        }
        else if (column2 == 1 || column2 == 2)
        {
            for (int i = 1; i < 8; i++)
            {
                lightningGrid[9 + i, column2 + randomizer.Next(-1, 1)] = 1;
            }
        }
    }

    /// <summary>
    /// Any cell whose timer has reached 0 clears each of its four neighbours holding value 8 to -1.
    /// Each cleared neighbour gets explosion and smoke particles, placed 20 pixels right and down
    /// from that cell's grid coordinate.
    /// </summary>
    private void Coal()//destroys coal next to exploding gems
    {
        // The outer r loop repeats the whole scan GridHeight times. A coal cell becomes -1 the
        // first time it is found, so later repeats leave it alone.
        for (int r = 0; r < GridHeight; r++)
        {
            for (int row = 0; row < GridHeight; row++)
            {
                for (int col = 0; col < GridWidth; col++)
                {
                    if (timerGrid[row, col] == 0)
                    {
                        Vector2 explosionPosition;
                        // The edge checks keep neighbour indexes inside the grid on the last
                        // column, first column, last row and first row.
                        if (col < GridWidth-1 && gridSize[row, col + 1] == 8)
                        {
                            gridSize[row, col + 1] = -1;

                            explosionPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, col + 1) + new Vector2(20, 20);
                            coalExplosion.AddParticles(explosionPosition);
                            coalSmoke.AddParticles(explosionPosition);
                        }
                        if (col > 0 && gridSize[row, col - 1] == 8)
                        {
                            gridSize[row, col - 1] = -1;

                            explosionPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, col - 1) + new Vector2(20, 20);
                            coalExplosion.AddParticles(explosionPosition);
                            coalSmoke.AddParticles(explosionPosition);
                        }
                        if (row < GridHeight-1 && gridSize[row+1, col] == 8)
                        {
                            gridSize[row + 1, col] = -1;

                            explosionPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row + 1, col) + new Vector2(20, 20);
                            coalExplosion.AddParticles(explosionPosition);
                            coalSmoke.AddParticles(explosionPosition);
                        }
                        if (row > 0 && gridSize[row-1, col] == 8)
                        {
                            gridSize[row - 1, col] = -1;

                            explosionPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row - 1, col) + new Vector2(20, 20);
                            coalExplosion.AddParticles(explosionPosition);
                            coalSmoke.AddParticles(explosionPosition);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets up the tier-one burn. Every occupied unmarked cell is numbered 1..counter in row-major
    /// order in burnGrid. If four or fewer exist, all of them burn. Otherwise four distinct cells
    /// are drawn at random. Marked block cells are never numbered, so blocks being built are
    /// spared.
    /// </summary>
    private void FindFireValues1()
    {
        for (int row = 0; row < GridHeight; row++)
        {
            for (int col = 0; col < GridWidth; col++)
            {
                if (gridSize[row, col] != -1)
                {
                    if (gemState[row, col] == 0)
                    {
                        counter++;
                        burnGrid[row, col] = counter;
                    }
                }
            }
        }
        if (counter <= 4)
        {
            for (int row = 0; row < GridHeight; row++)
            {
                for (int col = 0; col < GridWidth; col++)
                {
                    if (gridSize[row, col] != -1)
                    {
                        if (gemState[row, col] == 0)
                        {
                            fireAnimationGrid[row, col] = 1;
                        }
                    }
                }
            }
        }
        else if (counter > 4)
        {
            // Each draw removes one number without replacement. The picked cell is zeroed and
            // every higher number shifts down by one, so the numbering stays 1..counter-1. For
            // example, with six cells a draw of 3 burns cell 3, renumbers 4-6 to 3-5 and leaves
            // counter at 5.
            for (int i = 0; i < 4; i++)
            {
                fireValue = randomizer.Next(1, counter + 1);
                for (int row = 0; row < GridHeight; row++)
                {
                    for (int col = 0; col < GridWidth; col++)
                    {
                        if (burnGrid[row, col] == fireValue)
                        {
                            fireAnimationGrid[row, col] = 1;
                            burnGrid[row, col] = 0;
                        }
                        // This runs after the equality test on the same cell, so a cell just
                        // decremented to fireValue is not also burned in this pass.
                        if (burnGrid[row, col] > fireValue)
                        {
                            burnGrid[row, col] = burnGrid[row, col] - 1;
                        }
                    }
                }
                counter--;
            }
        }
    }

    /// <summary>
    /// Tier-two burn, like FindFireValues1 but up to eight cells. Cells already holding value 8 are
    /// left out of the random numbering. In the eight-or-fewer branch that value-8 test is not
    /// applied, so such cells are marked as well.
    /// </summary>
    private void FindFireValues2()
    {
        for (int row = 0; row < GridHeight; row++)
        {
            for (int col = 0; col < GridWidth; col++)
            {
                if (gridSize[row, col] != -1 && gemState[row, col] == 0 && gridSize[row, col] != 8)
                {
                    counter++;
                    burnGrid[row, col] = counter;
                }
            }
        }
        if (counter <= 8)
        {
            for (int row = 0; row < GridHeight; row++)
            {
                for (int col = 0; col < GridWidth; col++)
                {
                    if (gridSize[row, col] != -1 && gemState[row, col] == 0)
                    {
                        fireAnimationGrid[row, col] = 1;
                    }
                }
            }
        }
        else if (counter > 8)
        {
            for (int i = 0; i < 8; i++)
            {
                fireValue = randomizer.Next(1, counter + 1);
                for (int row = 0; row < GridHeight; row++)
                {
                    for (int col = 0; col < GridWidth; col++)
                    {
                        if (burnGrid[row, col] == fireValue)
                        {
                            fireAnimationGrid[row, col] = 1;
                            burnGrid[row, col] = 0;
                        }
                        if (burnGrid[row, col] > fireValue)
                        {
                            burnGrid[row, col] = burnGrid[row, col] - 1;
                        }
                    }
                }
                counter--;
            }
        }
    }

    private bool IsGemExploding()// true while any gem's timer has run out
    {
        for (int row = 0; row < GridHeight; row++)
        {
            for (int col = 0; col < GridWidth; col++)
            {
                if (timerGrid[row, col] == 0) { return true; }
            }
        }
        return false;
    }

    /// <summary>
    /// While any timer is at 0 the turn waits, so explosions resolve first. Once the split hold is
    /// in place and no failsafe is active, broken pieces are turned into freeze time once. A
    /// pending tier attack is then launched, and otherwise the turn proceeds to the win and
    /// game-over checks and brings the next piece in. Returning true tells Update an animation has
    /// begun, so dropTime is kept and the grid tick runs again as soon as the animation ends.
    /// </summary>
    private bool FinishTurn()// returns true when an enemy attack has started
    {
        if (IsGemExploding()) { return false; }
        if (!splitHold)
        {
            HoldGemOnSplit();
            // HoldGemOnSplit can start a new explosion, so the turn waits again if it did.
            if (splitHold && IsGemExploding()) { return false; }
        }
        if (!failSafe.FailsafeEnabled && splitHold)
        {
            // The first nonzero entry triggers a single freeze calculation for all entries, then
            // every entry is cleared so the same breakage is not counted on a later turn.
            for (int j = 0; j < piecesBroken.Length; j++)
            {
                if (piecesBroken[j] > 0)
                {
                    freeze = CalculateFreeze();
                    timerFreeze += freeze;
                    freeze = 0;
                    for (int k = 0; k < piecesBroken.Length; k++)
                    {
                        piecesBroken[k] = 0f;
                    }
                    break;
                }
            }

            // Tier one is tested first. If both tiers are pending, tier one fires this turn and
            // tier two on a later turn.
            if (tierOne)
            {
                if (!attackTriggered1)
                {
                    // Lightning is placed before WriteGemsToGrid runs, so blocks touching newly
                    // struck cells are not marked. ResetAttackTimer then drops the timers of cells
                    // no longer in a block. FindFireValues1 then burns only unmarked cells.
                    FindLightningValues();
                    attackTriggered1 = true;
                    explosionFound = true;
                    ResetGems();
                    WriteGemsToGrid();
                    ResetAttackTimer();
                    AnimationState = Animation.Fire;
                    FindFireValues1();
                    return true;
                }
            }
            if (tierTwo)
            {
                if (!attackTriggered2)
                {
                    FindLightningValues2();
                    attackTriggered2 = true;
                    explosionFound = true;
                    ResetGems();
                    WriteGemsToGrid();
                    ResetAttackTimer();
                    AnimationState = Animation.Fire;
                    // The counter restarts so tier two numbers its cells from 1.
                    counter = 0;
                    FindFireValues2();
                    return true;
                }
            }
            // The turn only reaches here when no attack was launched. The next piece moves in only
            // if the game is not over.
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
        else if (failSafe.FailsafeEnabled && splitHold)
        {
            // A failsafe piece replaces the normal next piece, and the failsafe is switched off so
            // it is used once.
            piece.MoveFailsafeToCurrent();
            holdPiece = false;
            failSafe.FailsafeEnabled = false;
        }
        return false;
    }

    /// <summary>
    /// All of this runs only while the game is not over, including base.Update.
    /// </summary>
    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        if (!gameOver)
        {
            // The first 15 bar rolls are spaced out: barIntervalCounter counts 0..4, so a roll
            // happens every fifth update and all 15 take 75 updates.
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
                else { barIntervalCounter++; }
            }
            if (IsActive)
            {
                // Music is queued once, after the screen has been active for more than 0.2
                // seconds.
                if(!musicQueued)
                {
                    musicTimer+=(float)gameTime.ElapsedGameTime.TotalSeconds;
                    if(musicTimer>0.2f)
                    {
                        musicQueued = true;
                        AudioManager.PushMusic("DualMetalFour");
                        AudioManager.PushMusic("DualMetalThree");
                        AudioManager.PushMusic("DualMetalTwo");
                        AudioManager.PushMusic("MetalOne");
                        musicTimer = 0;
                    }
                }
                if (AnimationState == Animation.None)
                {
                    float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    bool animationStarted = false;
                    ConvertFreeze();
                    // While freeze time remains, enemyTimer stops and each whole second removes
                    // one unit from timerFreeze and rollingFreeze. Setting second back to 0 drops
                    // any overshoot past the second. For example, timerFreeze 3 holds enemyTimer
                    // for about three seconds.
                    if (timerFreeze == 0) //converts frames via timerFreeze to detect when enemyTimer should be used
                    {
                        enemyTimer += elapsed;
                    }
                    else if (timerFreeze > 0)
                    {
                        second = second + elapsed;
                        if (second >= 1)
                        {
                            timerFreeze = timerFreeze - 1;
                            rollingFreeze = rollingFreeze - 1;
                            second = 0f;
                        }
                    }
                    failSafe.FailsafeTimer += elapsed;
                    // The cooldown counts up to 15 seconds while triggered, then both the flag and
                    // the count are cleared.
                    if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15)
                    {
                        failSafe.FailsafeCooldown += elapsed;
                    }
                    else
                    {
                        failSafe.TriggerCooldown = false;
                        failSafe.FailsafeCooldown = 0f;
                    }
                    DetectCollision();
                    // On first contact the piece gets a grace period of about 0.3 seconds. A left
                    // or right input restarts the grace only if BottomCollision has already
                    // cleared by this point. When the grace runs out, holdCollision is set, and
                    // the next frame with contact lands the piece.
                    if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                    {
                        if (pieceHold <= 0.3f)
                        {
                            if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) || InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                            {
                                if (!piece.BottomCollision)
                                {
                                    pieceHold = 0f;
                                }
                            }
                            else { pieceHold += elapsed; }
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
                        // setTimer defers block marking and timer syncing to the next grid tick.
                        // The chain multiplier and count restart for this piece.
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
                        // The piece falls a fixed 1/60 row per update, not per elapsed second.
                        piece.positionRow += 0.016666668f; // consistent 60 fps
                    }
                    dropTime += elapsed;
                    // The grid tick runs about twelve times a second. The order matters: cells
                    // drop and swaps are checked before blocks are marked, and coal and failsafe
                    // are handled before scoring and bars read the grid.
                    if (dropTime > .0833333333f)
                    {
                        DropPieces();
                        CheckSwap();
                        if(setTimer)
                        {
                            WriteGemsToGrid();
                            ResetTimer();
                            setTimer = false;
                        }
                        Linkers();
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

                        PieceAnimator();
                        // While a piece or gem animates, the screen enters the Piece state.
                        // dropTime is kept so the tick repeats as soon as it finishes.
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
                                Gem();
                                DropGem(FindMaxValue());
                                if (!gemDropped)
                                {
                                    CheckSwap();
                                    // Once the grid has settled after an explosion, the chain
                                    // advances. The multiplier grows by 1.5 each link: 1, then
                                    // 1.5, then 2.25. Setting timerDefault to 0 around the
                                    // re-marking makes blocks formed by the fall explode
                                    // immediately, with ResetTimer spreading the 0 across each
                                    // block. timerDefault is 5 again afterwards.
                                    if (isSwapped)
                                    {
                                            explosionFound = false;
                                            timerDefault = 0;
                                            chainMult *= 1.5f;
                                            chain++;
                                            if(chain > MaxChain)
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
                                // The gem counter and drop grid are cleared after every explosion
                                // pass, whether or not the chain advanced.
                                gemCounter = 0;
                                InitializeDropGrid();
                            }
                            // A turn ends only when no explosion is pending, the grid has settled
                            // and a landed piece is being held.
                            if (!explosionFound && isSwapped && holdPiece)
                            {
                                animationStarted = FinishTurn();
                            }
                            // dropTime restarts only when nothing was started, so the tick runs
                            // again right after any animation.
                            if (!animationStarted)
                            {
                                dropTime = 0f;
                            }
                        }
                    }
                    // Lightning lasts 20 seconds of frames in which no animation was started. Its
                    // cue plays once per strike. At 20 seconds the lightning grid is reinitialized
                    // and the flags reset for the next strike.
                    if (lightningOn && !animationStarted)
                    {
                        lightningDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if(!lightningPlayed)
                        {
                            AudioManager.PlayCue("Lightning");
                            lightningPlayed=true;
                        }
                        if(lightningDurationTimer>=20)
                        {
                            lightningOn = false;
                            lightningDurationTimer = 0f;
                            lightningPlayed = false;
                            InitializeLightningGrid();
                        }
                        // Frames advance every lightningInterval milliseconds and wrap to 0 after
                        // the last frame. sourceRect picks that frame from a horizontal strip of
                        // spriteWidth-wide frames.
                        lightningTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (lightningTimer > lightningInterval)
                        {
                            currentFrame++;
                            if (currentFrame > lightningFrameCount - 1) currentFrame = 0;
                            lightningTimer = 0.0f;
                        }
                        sourceRect = new Rectangle(currentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }
                }


                if (AnimationState == Animation.Fire)
                {
                if(!firePlayed)
                {
                    AudioManager.PlayCue("FireSound");
                    firePlayed=true;
                }
                // When the last frame passes, every burned cell becomes value 8 and the fire grid
                // is reinitialized. Lightning is also switched on, so the lightning drawn by the
                // attack appears only after the fire.
                fireTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (fireTimer > fireInterval)
                    {
                        fireCurrentFrame++;
                        if (fireCurrentFrame > fireFrameCount - 1)
                        {
                            AnimationState = Animation.None;
                            for (int row = 0; row < GridHeight; row++)
                            {
                                for (int col = 0; col < GridWidth; col++)
                                {
                                    if (fireAnimationGrid[row, col] == 1)
                                    {
                                        gridSize[row, col] = 8;
                                    }
                                }
                            }
                            InitializeFireGrid();
                            fireCurrentFrame = 0;
                            firePlayed = false;
                            lightningOn = true;

                        }
                        fireTimer = 0.0f;
                    }
                    // From frame 6 until the end, burned cells are emptied to -1, so they vanish
                    // during the fire. After the last frame the state is None, so the value 8
                    // written above stays.
                    for (int row = 0; row < GridHeight; row++)
                    {
                        for (int col = 0; col < GridWidth; col++)
                        {
                            if (fireCurrentFrame >= 6 && AnimationState == Animation.Fire && fireAnimationGrid[row, col] == 1)
                            {
                                gridSize[row, col] = -1;
                            }
                        }
                    }

                    // Both animations share sourceRect, spriteWidth and spriteHeight.
                    sourceRect = new Rectangle(fireCurrentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }

    public override void Draw(GameTime gameTime)
    {
        SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

        // The background, grid, next box and current piece come first, then gems, lightning and
        // fire, with the chain text last.
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        // Draw the background, grid, and piece.
        spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
        spriteBatch.Draw(gridTexture, gridPosition, Color.White);
        spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);
        piece.Draw(this, gameTime);

        // Redraws a 280x24 strip of background and a 280x16 strip of grid texture over the piece,
        // so any part of the piece in that band is covered. The same two draws repeat after the
        // grid contents for the same band.
        spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
        spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(500 - 484, 0, 280, 16), Color.White);

        for (int row = 0; row < GridHeight; row++)
        {
            for (int col = 0; col < GridWidth; col++)
            {
                if (gridSize[row, col] != -1)
                {
                    // Exploding cells (timer 0) and marked cells (gemState 1) are not drawn here;
                    // only occupied unmarked cells are.
                    if(timerGrid[row, col] !=0)
                    {
                        if(gemState[row,col]==0)
                        {
                            Vector2 pPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);

                            spriteBatch.Draw(pieceTextures[gridSize[row, col]], pPosition, Color.White);
                        }
                    }
                }
            }
        }

        if (lightningOn)
        {
            for (int row = 0; row < GridHeight; row++)
            {
                for (int col = 0; col < GridWidth; col++)
                {
                    if (lightningGrid[row, col] == 1)
                    {
                        Vector2 lightningLocation = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);
                        destRect = new Rectangle((int)lightningLocation.X, (int)lightningLocation.Y, spriteWidth, spriteHeight);
                        // The bolt is fully opaque between 0 and 16 seconds. After that, alpha
                        // falls by 51 per second, so at 18 seconds it is 255 - 2 * 51 = 153.
                        if (lightningDurationTimer > 0 && lightningDurationTimer < 16)
                        {
                            spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, Color.White);
                        }
                        else { spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, new Color((byte)255, (byte)255, (byte)255, (byte)(255 - ((lightningDurationTimer - 16) * 51)))); }
                    }
                }
            }
        }
        GemAnimation(gameTime, spriteBatch);

        // During the fire animation, unmarked gems and gem animations are drawn again so the
        // flames are layered on top of them. Each flame uses the frame Update chose in sourceRect.
        if (AnimationState == Animation.Fire)
        {
            for (int row = 0; row < GridHeight; row++)
            {
                for (int col = 0; col < GridWidth; col++)
                {
                    if (gridSize[row, col] != -1)
                    {
                        if (gemState[row, col] == 0)
                        {
                            Vector2 pPosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);
                            spriteBatch.Draw(pieceTextures[gridSize[row, col]], pPosition, Color.White);
                        }
                    }
                }
            }
            GemAnimation(gameTime, spriteBatch);

            for (int row = 0; row < GridHeight; row++)
            {
                for (int col = 0; col < GridWidth; col++)
                {
                    if (fireAnimationGrid[row, col] == 1)
                    {
                        Vector2 firePosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);
                        destRect = new Rectangle((int)firePosition.X, (int)firePosition.Y, spriteWidth, spriteHeight);
                        spriteBatch.Draw(fireSpriteSheet, destRect, sourceRect, Color.White);
                    }
                }
            }

        }

        spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
        spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(500 - 484, 0, 280, 16), Color.White);

        // The text is drawn at a scale of 0.5833333 and centred on a 1280-pixel width. Two black
        // copies offset one pixel up-left and down-right sit under a white copy, then a
        // half-transparent copy in the second font goes on top.
        Vector2 chainTextSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * 0.5833333f;
        spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainTextSize.X) / 2 - 1, 599), Color.Black, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
        spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainTextSize.X) / 2 + 1, 601), Color.Black, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
        spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainTextSize.X) / 2, 600), Color.White, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
        spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280 - chainTextSize.X) / 2, 600), new Color(255, 255, 255, 128), 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
        spriteBatch.End();
        base.Draw(gameTime);
    }
    }
}
