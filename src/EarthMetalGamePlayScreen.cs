/*
 * Runs one stage of a falling-block puzzle in which 2x2 blocks of matching pieces become gems. It
 * adds two enemy attacks: sand, which rotates the grid up three rows and fills the bottom with
 * sand cells (value 7), and lightning, which marks two random jagged columns where gems cannot
 * form. The constructor scales the stage's bar targets and freeze weights, and LoadContent sets
 * the stage art before calling the base loader. Update is a state machine on AnimationState. In
 * the None state, a tick every 5/60 s drops pieces, rebuilds gems, resolves explosions and chains,
 * and only then releases the held piece and may fire an attack. Sand and lightning each last 20
 * seconds of None-state time and share one sprite source rectangle, which Draw uses for both
 * overlays.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
#endregion
namespace Acupwnture
{
    /// <summary>
    /// All attack state lives in inherited fields such as lightningGrid, sandOn, rowCounter and
    /// pieceIncrement. The per-cell grids gridSize, gemState, timerGrid and gemDropGrid are indexed
    /// [row, col]. This class treats gridSize -1 as an empty cell and 7 as a sand cell.
    /// </summary>
    class EarthMetalGamePlayScreen : GamePlayScreen
    {
        public EarthMetalGamePlayScreen()
            : base()
        {
            // Per-stage bar targets, scaled first by the difficulty modifier and then by the stage
            // modifier. With both at 1.5, the first entry becomes 40 × 1.5 × 1.5 = 90.
            bars.stageRequirements = new float[5] { 40, 80, 30, 80, 40 };
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.difficultyModifier;
            }
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] *= StageData.stageModifier;
            }

            // Freeze-timer weights per bar, scaled by the freeze modifier. With a modifier of 2,
            // the array becomes {2, 3, 1, 3, 2}.
            bars.timerModifer = new float[5] { 1, 1.5f, 0.5f, 1.5f, 1 };
            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] *= StageData.freezeTimerModifier;
            }

            // One generator per screen, used by FindLightningValues for every random choice of
            // bolt columns.
            randomizer = new Random();

            // Both attacks start off. Each is switched on only when its tier is reached in Update,
            // and switched off after 20 seconds.
            lightningOn = false;
            sandOn = false;

            // attackTriggered1 and attackTriggered2 gate the tierOne and tierTwo attacks in
            // Update, so each fires at most once per screen.
            attackTriggered1 = false;
            attackTriggered2 = false;
            attackTriggered3 = false;

            // The same call is what ends a lightning attack in Update once its 20 seconds run out.
            InitializeLightningGrid();
            
        }
        

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            #region Grid, Background, Next Box and Piece Textures
            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/EarthMetalGrid");
            // Centres the grid on the viewport using integer division, so an odd leftover drops
            // half a pixel. Example: a 1280-wide viewport and a 281-wide texture give x = 999 / 2
            // = 499.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);
            
            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/EarthMetalBackGround");
            // Anchors the background to the bottom-right corner of the viewport. A texture exactly
            // the viewport's size lands at (0, 0).
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextEarthMetal");

            // This sheet is read through sourceRect, whose frame Update advances while lightning
            // is on.
            lightningSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/LightningAttack");
            #endregion

            // Runs after the stage textures are assigned, so they are already set when the base
            // loader runs.
            base.LoadContent();

            
        }

        /// <summary>
        /// Marks every 2x2 block of matching pieces that is not covered by lightning as a gem
        /// and starts the timer of each newly marked cell.
        /// </summary>
        protected override void WriteGemsToGrid()
        {
            // First of four sweeps, each anchoring the 2x2 block at a different corner (top-left
            // here). A block qualifies when its four values match and are not -1. The value must
            // also be below 6, so sand (7) never forms gems. Finally, none of the four cells may
            // be marked in lightningGrid.
            for (int row = 0; row < GamePlayScreen.GridHeight - 1; row++)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth - 1; col++)
                {
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 && gridSize[row, col] == gridSize[row, col + 1]
                        && gridSize[row, col] == gridSize[row + 1, col] && gridSize[row, col] == gridSize[row + 1, col + 1] && lightningGrid[row,col]!=1
                        && lightningGrid[row, col + 1] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row + 1, col + 1] != 1)
                    {
                        // Only cells with gemState 0 are promoted, and a timer starts only where
                        // none runs (-1). Re-finding a block therefore leaves existing gems and
                        // timers alone. Example: four 2s at rows 3-4, cols 2-3 with timers -1 all
                        // become gems holding timerDefault.
                        if (gemState[row, col] == 0)
                        {
                            gemState[row, col] = 1;

                            if (timerGrid[row, col] == -1)
                            { timerGrid[row, col] = timerDefault; }
                        }
                        if (gemState[row, col + 1] == 0)
                        {
                            gemState[row, col + 1] = 1;

                            if (timerGrid[row, col + 1] == -1)
                            { timerGrid[row, col + 1] = timerDefault; }
                        }
                        if (gemState[row + 1, col] == 0)
                        {
                            gemState[row + 1, col] = 1;

                            if (timerGrid[row + 1, col] == -1)
                            { timerGrid[row + 1, col] = timerDefault; }
                        }
                        if (gemState[row + 1, col + 1] == 0)
                        {
                            gemState[row + 1, col + 1] = 1;

                            if (timerGrid[row + 1, col + 1] == -1)
                            { timerGrid[row + 1, col + 1] = timerDefault; }
                        }
                    }

                }
            }
            // Top-right anchored sweep. col counts down to 1 so col - 1 stays in range.
            for (int row = 0; row < GamePlayScreen.GridHeight - 1; row++)
            {
                for (int col = GamePlayScreen.GridWidth-1; col > 0; col--)
                {
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 && gridSize[row, col] == gridSize[row, col - 1]
                        && gridSize[row, col] == gridSize[row + 1, col] && gridSize[row, col] == gridSize[row + 1, col - 1] && lightningGrid[row,col]!=1
                        && lightningGrid[row, col - 1] != 1 && lightningGrid[row + 1, col] != 1 && lightningGrid[row + 1, col - 1] != 1)
                    {
                        if (gemState[row, col] == 0)
                        {
                            gemState[row, col] = 1;

                            if (timerGrid[row, col] == -1)
                            { timerGrid[row, col] = timerDefault; }
                        }
                        if (gemState[row, col - 1] == 0)
                        {
                            gemState[row, col - 1] = 1;

                            if (timerGrid[row, col - 1] == -1)
                            { timerGrid[row, col - 1] = timerDefault; }
                        }
                        if (gemState[row + 1, col] == 0)
                        {
                            gemState[row + 1, col] = 1;

                            if (timerGrid[row + 1, col] == -1)
                            { timerGrid[row + 1, col] = timerDefault; }
                        }
                        if (gemState[row + 1, col - 1] == 0)
                        {
                            gemState[row + 1, col - 1] = 1;

                            if (timerGrid[row + 1, col - 1] == -1)
                            { timerGrid[row + 1, col - 1] = timerDefault; }
                        }
                    }

                }
            }
            // Bottom-left anchored sweep. row counts down to 1 so row - 1 stays in range.
            for (int row = GamePlayScreen.GridHeight - 1; row > 0; row--)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth - 1; col++)
                {
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 && gridSize[row, col] == gridSize[row, col + 1]
                        && gridSize[row, col] == gridSize[row - 1, col] && gridSize[row, col] == gridSize[row - 1, col + 1] && lightningGrid[row,col]!=1
                        && lightningGrid[row, col + 1] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row - 1, col + 1] != 1)
                    {
                        if (gemState[row, col] == 0)
                        {
                            gemState[row, col] = 1;

                            if (timerGrid[row, col] == -1)
                            { timerGrid[row, col] = timerDefault; }
                        }
                        if (gemState[row, col + 1] == 0)
                        {
                            gemState[row, col + 1] = 1;

                            if (timerGrid[row, col + 1] == -1)
                            { timerGrid[row, col + 1] = timerDefault; }
                        }
                        if (gemState[row - 1, col] == 0)
                        {
                            gemState[row - 1, col] = 1;

                            if (timerGrid[row - 1, col] == -1)
                            { timerGrid[row - 1, col] = timerDefault; }
                        }
                        if (gemState[row - 1, col + 1] == 0)
                        {
                            gemState[row - 1, col + 1] = 1;

                            if (timerGrid[row - 1, col + 1] == -1)
                            { timerGrid[row - 1, col + 1] = timerDefault; }
                        }
                    }

                }
            }
            // Bottom-right anchored sweep, looking up and left from each cell.
            for (int row = GamePlayScreen.GridHeight - 1; row > 0; row--)
            {
                for (int col = GamePlayScreen.GridWidth - 1; col > 0; col--)
                {
                    if (gridSize[row, col] != -1 && gridSize[row, col] < 6 && gridSize[row, col] == gridSize[row, col - 1]
                        && gridSize[row, col] == gridSize[row - 1, col] && gridSize[row, col] == gridSize[row - 1, col - 1] && lightningGrid[row,col]!=1
                        && lightningGrid[row, col - 1] != 1 && lightningGrid[row - 1, col] != 1 && lightningGrid[row - 1, col - 1] != 1)
                    {
                        if (gemState[row, col] == 0)
                        {
                            gemState[row, col] = 1;

                            if (timerGrid[row, col] == -1)
                            { timerGrid[row, col] = timerDefault; }
                        }
                        if (gemState[row, col - 1] == 0)
                        {
                            gemState[row, col - 1] = 1;

                            if (timerGrid[row, col - 1] == -1)
                            { timerGrid[row, col - 1] = timerDefault; }
                        }
                        if (gemState[row - 1, col] == 0)
                        {
                            gemState[row - 1, col] = 1;

                            if (timerGrid[row - 1, col] == -1)
                            { timerGrid[row - 1, col] = timerDefault; }
                        }
                        if (gemState[row - 1, col - 1] == 0)
                        {
                            gemState[row - 1, col - 1] = 1;

                            if (timerGrid[row - 1, col - 1] == -1)
                            { timerGrid[row - 1, col - 1] = timerDefault; }
                        }
                    }

                }
            }
            
        }
        /// <summary>
        /// Spreads the default timer over all four cells of every 2x2 gem block that is not
        /// covered by lightning.
        /// </summary>
        protected override void ResetTimer()
        {
            // Spreads timers outward from an anchor that is already a gem and already holds
            // timerDefault. Unlike WriteGemsToGrid, it overwrites the other three timers whatever
            // they hold, and it does not test for -1. Example: anchor [5,1] at 5 with matching
            // neighbours sets [5,2], [6,1] and [6,2] to 5.
            for (int row = 0; row < GamePlayScreen.GridHeight - 1; row++)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth - 1; col++)
                {
                    //Controls reset of timer for placed elements when all four quadrants are in place
                    if (timerGrid[row, col] == timerDefault && gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row, col + 1] && gridSize[row, col] == gridSize[row + 1, col + 1]&&
                        lightningGrid[row,col]!=1 && lightningGrid[row + 1, col]!=1 && lightningGrid[row, col + 1]!=1 && lightningGrid[row + 1, col + 1]!=1
                        && gemState[row,col]==1)
                    {
                        timerGrid[row + 1, col] = timerDefault;
                        timerGrid[row, col + 1] = timerDefault;
                        timerGrid[row + 1, col + 1] = timerDefault;
                    }
                }
            }
            // Top-right anchored pass, spreading left and down.
            for (int row = 0; row < GamePlayScreen.GridHeight - 1; row++)
            {
                for (int col = GamePlayScreen.GridWidth - 1; col > 0; col--)
                {

                    if (timerGrid[row, col] == timerDefault && gridSize[row, col] == gridSize[row + 1, col] &&
                        gridSize[row, col] == gridSize[row, col - 1] && gridSize[row, col] == gridSize[row + 1, col - 1]&&
                        lightningGrid[row, col]!=1 && lightningGrid[row + 1, col]!=1 && lightningGrid[row, col - 1]!=1 && lightningGrid[row + 1, col - 1]!=1
                        && gemState[row,col]==1)
                    {
                        timerGrid[row + 1, col] = timerDefault;
                        timerGrid[row, col - 1] = timerDefault;
                        timerGrid[row + 1, col - 1] = timerDefault;
                    }
                }
            }
            // Bottom-left anchored pass, spreading right and up.
            for (int row = GamePlayScreen.GridHeight - 1; row > 0; row--)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth - 1; col++)
                {

                    if (timerGrid[row, col] == timerDefault && gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row, col + 1] && gridSize[row, col] == gridSize[row - 1, col + 1]&&
                        lightningGrid[row,col]!=1 && lightningGrid[row - 1, col]!=1 && lightningGrid[row, col + 1]!=1 && lightningGrid[row - 1, col + 1]!=1
                        && gemState[row,col]==1)
                    {
                        timerGrid[row - 1, col] = timerDefault;
                        timerGrid[row, col + 1] = timerDefault;
                        timerGrid[row - 1, col + 1] = timerDefault;
                    }
                }
            }
            // Bottom-right anchored pass, spreading left and up.
            for (int row = GamePlayScreen.GridHeight - 1; row > 0; row--)
            {
                for (int col = GamePlayScreen.GridWidth - 1; col > 0; col--)
                {

                    if (timerGrid[row, col] == timerDefault && gridSize[row, col] == gridSize[row - 1, col] &&
                        gridSize[row, col] == gridSize[row, col - 1] && gridSize[row, col] == gridSize[row - 1, col - 1]&&
                        lightningGrid[row,col]!=1 && lightningGrid[row - 1, col]!=1 && lightningGrid[row, col - 1]!=1 && lightningGrid[row - 1, col - 1]!=1
                        && gemState[row,col]==1)
                    {
                        timerGrid[row - 1, col] = timerDefault;
                        timerGrid[row, col - 1] = timerDefault;
                        timerGrid[row - 1, col - 1] = timerDefault;
                    }
                }
            }
        }

        /// <summary>
        /// Rotates every column up by one row across all four grids. Each step of the ascending row
        /// loop swaps row with row - 1, so row 0's contents bubble down to the last row while every
        /// other row moves up one. Example with three rows A, B, C: after row 1 they read B, A, C;
        /// after row 2 they read B, C, A.
        /// </summary>
        private void WriteSand()
        {
            for (int row = 1; row < GamePlayScreen.GridHeight; row++)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                {
                    int holdGridSize = gridSize[row, col];
                    gridSize[row, col] = gridSize[row - 1, col];
                    gridSize[row - 1, col] = holdGridSize;

                    int holdTimer = timerGrid[row, col];
                    timerGrid[row, col] = timerGrid[row - 1, col];
                    timerGrid[row - 1, col] = holdTimer;

                    int holdDropGrid = gemDropGrid[row, col];
                    gemDropGrid[row, col] = gemDropGrid[row - 1, col];
                    gemDropGrid[row - 1, col] = holdDropGrid;

                    int holdGemState = gemState[row, col];
                    gemState[row, col] = gemState[row - 1, col];
                    gemState[row - 1, col] = holdGemState;
                }
            }
            // Row 16 is then filled with sand in gridSize only; the timer, drop and gem state
            // rotated into that row stay as they are. The index needs a grid of at least 17 rows.
            for (int col = 0; col < GamePlayScreen.GridWidth; col++)
            { gridSize[16, col] = 7; }
        }

        /// <summary>
        /// Runs when sand expires. Every cell still holding 7 gets timer 0 but keeps its value. A
        /// timer of 0 anywhere makes the hold check in Update wait.
        /// </summary>
        private void SandOff()
        {
            for (int row = 0; row < GamePlayScreen.GridHeight; row++)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                {
                    if (gridSize[row, col] == 7)
                    { timerGrid[row, col] = 0; }      
                }
            }
        }

        /// <summary>
        /// Lays two jagged bolts into lightningGrid. The first starts at row 9 in a column from 1
        /// to 5 and adds one cell in each of rows 10 to 16. The second starts at row 7 and adds one
        /// cell in each of rows 8 to 16. Cells are only set to 1 here, never cleared.
        /// </summary>
        private void FindLightningValues()
    {
        int randomPos1 = randomizer.Next(1, 6);
        int randomPos2 = 0;

        lightningGrid[9, randomPos1] = 1;
        // The second start column is picked from the first so the bolts never share a column: 1
        // pairs with 3-5, 2 with 5, 3 with 1, and 4 or 5 with 1-2. After sideways drift, bolt one
        // spans 0-1, 1-2, 3-4, 4-5 or 5-6, and bolt two stays clear of it.
        if (randomPos1 == 1)
        { randomPos2 = randomizer.Next(3, 6); }
        if (randomPos1 == 2)
        { randomPos2 = 5; }
        if (randomPos1 == 3)
        { randomPos2 = 1; }
        if (randomPos1 == 4)
        { randomPos2 = randomizer.Next(1, 3); }
        if (randomPos1 == 5)
        { randomPos2 = randomizer.Next(1, 3); }
        lightningGrid[7, randomPos2] = 1;




        // Bolts starting in column 3 or higher drift right by 0 or 1 (Next(0, 2)). Those starting
        // in 1 or 2 drift left by 0 or 1 (Next(-1, 1)), so every column falls between 0 and 6.
        // Each offset is taken from the start column, not the previous row. Example: start 4 puts
        // one cell in column 4 or 5 on every row from 10 to 16.
        if (randomPos1 > 2)
        {
            for (int i = 1; i < 8; i++)
            {
                lightningGrid[9 + i, randomPos1 + randomizer.Next(0, 2)] = 1;
            }
        }
        else if (randomPos1 == 1 || randomPos1 == 2)
        {
            for (int i = 1; i < 8; i++)
            {
                lightningGrid[9 + i, randomPos1 + randomizer.Next(-1, 1)] = 1;
            }
        }


        // Same drift rule for the second bolt over rows 8 to 16. With start 1, every row lands in
        // column 0 or 1.
        if (randomPos2 > 2)
        {
            for (int i = 1; i < 10; i++)
            {
                lightningGrid[7 + i, randomPos2 + randomizer.Next(0, 2)] = 1;
            }
        }
        else if (randomPos2 == 1 || randomPos2 == 2)
        {
            for (int i = 1; i < 10; i++)
            {
                lightningGrid[7 + i, randomPos2 + randomizer.Next(-1, 1)] = 1;
            }
        }
    }

        /// <summary>
        /// Clears the timer to -1 on every cell that is not a gem. Update calls it right after
        /// WriteGemsToGrid, so any cell that pass did not mark as a gem ends with no running timer,
        /// and a later WriteGemsToGrid can start one again.
        /// </summary>
        private void ResetLightningTimer()
        {
            for (int row = 0; row < GamePlayScreen.GridHeight; row++)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                {
                    if (gemState[row, col] == 0)
                    { timerGrid[row, col] = -1; }
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Nothing here, including base.Update, runs once gameOver is set.
            if (!gameOver)
            {
                // Intro bar fill. BarRoll runs on every fifth call: counter values 0-3 only count
                // up, and 4 rolls and resets. Starting from 0, the 15 rolls take 75 updates. The
                // ElementFill cue plays only once.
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
                    { barIntervalCounter++; }
                }
                // Everything below pauses while the screen is not active, including attack sprite
                // frames.
                if (IsActive)
                {
                    #region Background Music
                    // Queues the stage music once, after 0.2 seconds of active time.
                    if (!musicQueued)
                    {
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (musicTimer > 0.2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("DualMetalFour");
                            AudioManager.PushMusic("DualMetalThree");
                            AudioManager.PushMusic("DualMetalTwo");
                            AudioManager.PushMusic("MetalOne");
                            musicTimer = 0;
                        }
                    }
                    #endregion

                    #region PieceAnimation

                    // Sand rise: each row takes 40 updates, during which Draw lifts pieces by
                    // pieceIncrement pixels (one 40-pixel cell). WriteSand then commits the row.
                    // After three rows the state returns to None and rowCounter is cleared for a
                    // later attack.
                    if (AnimationState == Animation.Sand)
                    {
                        if (rowCounter < 3)
                        {
                            // The != 0 test stops a fresh counter from committing at once. After
                            // the reset, the ++ below makes the counter 1, so the next commit
                            // comes 40 updates later.
                            if (pieceIncrement % 40 == 0 && pieceIncrement!=0)
                            {
                                WriteSand();

                                rowCounter++;

                                pieceIncrement = 0;

                                // A full grid can end the game mid-rise, and the rise stops there.
                                GameOver();
                                if (gameOver)
                                { AnimationState = Animation.None; }

                            }
                        }
                        else
                        {
                            AnimationState = Animation.None;
                            rowCounter = 0;
                        }
                        pieceIncrement++;
                    }

                    if (AnimationState == Animation.None)
                    {
                        //Hold gameTime in float form for use in timing calculations
                        float elapsed = (float)(gameTime.ElapsedGameTime.TotalSeconds);

                        ConvertFreeze();
                        
                        // Freeze time halts the enemy timer. While timerFreeze is above 0, it
                        // counts down in whole seconds instead, and the fraction past each second
                        // is dropped when second resets. A negative timerFreeze advances neither
                        // timer.
                        if (timerFreeze == 0)
                        { enemyTimer += elapsed; }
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
                        
                        // The failsafe cooldown counts up to 15 seconds while triggered. The first
                        // update after it reaches 15, or any update without a trigger, clears both
                        // the trigger and the count.
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15)
                        { failSafe.FailsafeCooldown += elapsed; }
                        else
                        { 
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }

                        {
                            DetectCollision();

                            // Landing grace: a piece resting on the stack, but not hard-dropped,
                            // builds up pieceHold only on updates with no left or right press.
                            // Once that passes 0.3 s, the piece locks and the BottomCollision cue
                            // plays.
                            if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                            {
                                if (pieceHold <= .3f)
                                {
                                    if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) ||
                                    InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                    {
                                        if (!piece.BottomCollision)
                                        { pieceHold = 0f; }
                                    }
                                    else
                                    { pieceHold += elapsed; }
                                }
                                else
                                {
                                    AudioManager.PlayCue("BottomCollision");

                                    // holdCollision sends the next update into the write branch
                                    // below, so the piece is written one update after the cue.
                                    holdCollision = true;
                                    pieceHold = 0f;
                                }
                            }
                            else if (piece.BottomCollision && holdCollision || piece.HardBottomCollision)
                            {
                                setTimer = true;
                                chainMult = 1f;
                                chain = 0;
                                // Write movable Gem to grid
                                WritePieceToGrid();

                                splitHold = false;
                                HoldGemOnSplit();

                                holdPiece = true;
                                holdCollision = false;
                                piece.HardBottomCollision = false;
                            }

                            else
                            {
                                // Gravity: a free piece moves down one row every 60 updates.
                                piece.positionRow += 1f / 60f;
                            }
                            
                        }
                        // Grid processing runs on a 5/60-second tick, not every update. dropTime
                        // resets at SkipHold, which every path through the tick reaches except the
                        // jumps to PieceAnimationSkip.
                        dropTime += elapsed;
                        if (dropTime > 5f / 60f)
                        {
                            DropPieces();

                            CheckSwap();
                            // Gems and their timers are rebuilt only once per written piece.
                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }
                            Linkers();
                            pieceToBreak = FailsafePieceToBreak();

                            // -1 from FailsafePieceToBreak means there is nothing to break.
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
                            // While a piece or gem animation runs, the tick jumps past explosions,
                            // the hold release and the sand and lightning duration timers, so
                            // those timers stop during the animation. dropTime is left unreset, so
                            // the tick runs again on the first update back in None.
                            if (animatePiece || animateGem)
                            {
                                AnimationState = Animation.Piece;
                                goto PieceAnimationSkip;
                            }

                            FindExplosions();
                            if (explosionFound)
                            {
                                gemDropped = false;
                                Gem();
                                DropGem(FindMaxValue());
                                // An explosion that drops no gem and leaves isSwapped set counts
                                // as a chain step. chainMult grows 1.5 times per step (1.5, 2.25,
                                // 3.375), and MaxChain keeps the best chain.
                                if (!gemDropped)
                                {
                                    CheckSwap();
                                    if (isSwapped)
                                    {
                                        explosionFound = false;
                                        // WriteGemsToGrid and ResetTimer copy timerDefault, so
                                        // gems rebuilt during a chain get timer 0. timerDefault is
                                        // then set back to 5. Those 0 timers also make the hold
                                        // check below wait.
                                        timerDefault = 0;
                                        chainMult *= 1.5f;
                                        chain++;
                                        if (chain > MaxChain)
                                        {
                                            MaxChain = chain;
                                        }
                                        ResetGems();


                                        WriteGemsToGrid();
                                        // Runs between WriteGemsToGrid and ResetTimer, so non-gem
                                        // cells lose their timers before ResetTimer spreads 0 from
                                        // gem anchors.
                                        ResetLightningTimer();
                                        ResetTimer();
                                        timerDefault = 5;

                                    }
                                }

                                gemCounter = 0;


                                InitializeDropGrid();
                            }

                            // Check to see if player can hold pieces now that all explosions are done
                            if (!explosionFound && isSwapped && holdPiece)
                            {
                                // Any cell with timer 0 holds back the next piece. The check is
                                // repeated once HoldGemOnSplit has set splitHold.
                                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                                {
                                    for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                                    {
                                        if (timerGrid[row, col] == 0)
                                        { goto SkipHold; }
                                    }
                                }
                                if (!splitHold)
                                {
                                    HoldGemOnSplit();

                                    if (splitHold)
                                    {
                                        for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                                        {
                                            for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                                            {
                                                if (timerGrid[row, col] == 0)
                                                { goto SkipHold; }
                                            }
                                        }
                                    }
                                }
                                // Send hold piece or failsafe down if there are no explosions
                                if (!failSafe.FailsafeEnabled && splitHold)
                                {
                                    // Pieces broken since the last release convert to freeze
                                    // seconds once: the first non-zero entry triggers
                                    // CalculateFreeze, then all counts are zeroed.
                                    for (int i = 0; i < piecesBroken.Length; i++)
                                    {
                                        if (piecesBroken[i] > 0)
                                        {
                                            freeze = CalculateFreeze();
                                            timerFreeze += freeze;
                                            freeze = 0;
                                            for (int j = 0; j < piecesBroken.Length; j++)
                                            { piecesBroken[j] = 0; }
                                            break;
                                        }
                                    }

                                    // Attack order is drawn once by AttackSequence: firstAttack 0
                                    // gives sand at tierOne and lightning at tierTwo, and 1 gives
                                    // the reverse. The shared animationCalled flag makes a sand
                                    // attack take two passes. The first pass starts the rise and
                                    // jumps out; a later tick after the rise marks the attack
                                    // triggered and sets sandOn.
                                    if (tierOne && !attackTriggered1)
                                    {
                                        if (!randomized)
                                        {
                                            AttackSequence();
                                            randomized = true;
                                        }
                                        if (firstAttack == 0)
                                        {
                                            if (!animationCalled)
                                            {
                                                AnimationState = Animation.Sand;
                                                animationCalled = true;
                                                goto PieceAnimationSkip;
                                            }

                                            attackTriggered1 = true;
                                            sandOn = true;
                                            animationCalled = false;
                                        }

                                        else if (firstAttack == 1)
                                        {
                                            // Lightning takes effect at once: the bolts are laid,
                                            // WriteGemsToGrid skips every block touching a
                                            // lightning cell, and ResetLightningTimer clears
                                            // timers on cells left without gem status.
                                            FindLightningValues();
                                            attackTriggered1 = true;
                                            lightningOn = true;
                                            explosionFound = true;
                                            ResetGems();
                                            WriteGemsToGrid();
                                            ResetLightningTimer();
                                        }
                                    }
                                    if (tierTwo && !attackTriggered2)
                                    {
                                        if (firstAttack == 1)
                                        {
                                            if (!animationCalled)
                                            {
                                                AnimationState = Animation.Sand;
                                                animationCalled = true;
                                                goto PieceAnimationSkip;
                                            }

                                            attackTriggered2 = true;
                                            sandOn = true;
                                            animationCalled = false;
                                        }

                                        else if (firstAttack == 0)
                                        {
                                            FindLightningValues();
                                            attackTriggered2 = true;
                                            lightningOn = true;
                                            explosionFound = true;
                                            ResetGems();
                                            WriteGemsToGrid();
                                            ResetLightningTimer();
                                        }
                                    }
                                    // The game-over check runs only when the win check fails. The
                                    // held piece is sent down and holdPiece cleared only if the
                                    // game goes on.
                                    WinCondition();
                                    if (!winCondition)
                                    { GameOver(); }
                                    if (!gameOver)
                                    {
                                        ChainAmount();
                                        piece.MoveToCurrent();
                                        holdPiece = false;
                                    }
                                }
                                else if (failSafe.FailsafeEnabled && splitHold)
                                {
                                    // A pending failsafe piece takes the place of the held piece
                                    // and is consumed here.
                                    piece.MoveFailsafeToCurrent();
                                    holdPiece = false;
                                    failSafe.FailsafeEnabled = false;


                                }
                            }

                SkipHold:
                            dropTime = 0.0f;
                        }
                        // Sand lasts 20 seconds of None-state time. Its cue plays once per attack,
                        // and SandOff runs as it ends.
                        if (sandOn)
                        {
                            sandDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (!sandPlayed)
                            {
                                sandPlayed = true;
                                AudioManager.PlayCue("Sand");
                            }
                            if (sandDurationTimer >= 20)
                            {
                                sandOn = false;
                                sandDurationTimer = 0f;
                                SandOff();
                                sandPlayed = false;
                            }
                        }
                        // Lightning also lasts 20 seconds; InitializeLightningGrid is what removes
                        // the bolts.
                        if (lightningOn)
                        {
                            lightningDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (!lightningPlayed)
                            {
                                AudioManager.PlayCue("Lightning");
                                lightningPlayed = true;
                            }
                            if (lightningDurationTimer >= 20)
                            {
                                lightningOn = false;
                                lightningDurationTimer = 0f;
                                lightningPlayed = false;
                                InitializeLightningGrid();
                            }
                        }
                    }

                // Reached on every active update, including the jumps out of the tick, so attack
                // sprites keep animating during piece and sand animations.
                PieceAnimationSkip:
                    if (lightningOn)
                    {
                        // Lightning frames advance one per lightningInterval milliseconds and wrap
                        // to 0 after the last frame. Any time past the interval is dropped when
                        // the timer resets.
                        lightningTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (lightningTimer > lightningInterval)
                        {
                            currentFrame++;

                            if (currentFrame > lightningFrameCount - 1)
                            { currentFrame = 0; }
                            lightningTimer = 0f;
                        }

                        // Both attacks write the one shared sourceRect using spriteWidth frames.
                        // When both run, the sand frame is written last, and Draw uses it for
                        // both.
                        sourceRect = new Rectangle(currentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }

                    // Sand frames also advance during the rise animation, before sandOn is set.
                    if (sandOn || AnimationState == Animation.Sand)
                    {
                        sandTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (sandTimer > sandInterval)
                        {
                            sandCurrentFrame++;

                            if (sandCurrentFrame > sandFrameCount - 1)
                            { sandCurrentFrame = 0; }
                            sandTimer = 0f;
                        }

                        sourceRect = new Rectangle(sandCurrentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    }
                    #endregion
                }

                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            

            // NonPremultiplied blending matches the straight-alpha fade colours used for sand and
            // lightning below.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);
            // The piece is drawn before the two top strips, so any part of it in those strips is
            // covered.
            piece.Draw(this, gameTime);

            // Each strip copies the same region of the background or grid texture back onto the
            // screen over the play column.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);
            
            

            
            // Static grid view for the None and Piece states. Plain pieces are drawn only if they
            // are not gems, not sand and have a timer other than 0; sand cells use the animated
            // frame and fade out.
            if (AnimationState == Animation.None || AnimationState == Animation.Piece)
            {
                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                {
                    for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                    {
#region Drawing Grid

                        if (gridSize[row, col] != -1)
                        {
                            if (gemState[row, col] == 0 && gridSize[row, col] != 7 && timerGrid[row, col]!=0)
                            {
                                Vector2 tilePosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);

                                spriteBatch.Draw(pieceTextures[gridSize[row, col]], tilePosition, Color.White);
                            }

                            if (gridSize[row, col] == 7)
                            {
                                Vector2 tilePosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);

                                destRect = new Rectangle(
                                (int)tilePosition.X,
                                (int)tilePosition.Y,
                                spriteWidth,
                                spriteHeight);

                                // Sand is opaque before 16 seconds and then loses 51 alpha per
                                // second: 255 at 16 s, 153 at 18 s and 51 at 20 s, when Update
                                // ends it.
                                if (sandDurationTimer > 0 && sandDurationTimer < 16)
                                {
                                    spriteBatch.Draw(pieceTextures[gridSize[row, col]], destRect, sourceRect, Color.White);
                                }
                                else
                                {
                                    spriteBatch.Draw(pieceTextures[gridSize[row, col]], destRect, sourceRect, new Color(255, 255, 255, (int)(255 - ((sandDurationTimer - 16) * 51))));
                                }
                            }
                        }

#endregion
                    }
                }

                GemAnimation(gameTime, spriteBatch);

            }

            // Lightning cells are drawn in every animation state, on top of the grid, with the
            // same 16-to-20-second fade as sand.
            for (int row = 0; row < GamePlayScreen.GridHeight; row++)
            {
                for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                {
                    if (lightningGrid[row, col] == 1)
                    {
                        Vector2 tilePosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);

                        destRect = new Rectangle(
                        (int)tilePosition.X,
                        (int)tilePosition.Y,
                        spriteWidth,
                        spriteHeight);

                        if (lightningDurationTimer > 0f && lightningDurationTimer < 16)
                        {
                            spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, Color.White);
                        }
                        else
                        {
                            spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, new Color(255, 255, 255, (int)(255 - ((lightningDurationTimer - 16) * 51))));
                        }
                    }
                }
            }

            // During the rise, plain pieces are drawn pieceIncrement pixels higher and the sand
            // sheet rises beneath them.
            if (AnimationState == Animation.Sand)
            {
                for (int row = 0; row < GamePlayScreen.GridHeight; row++)
                {
                    for (int col = 0; col < GamePlayScreen.GridWidth; col++)
                    {
                        #region Drawing Grid

                        if (gridSize[row, col] != -1)
                        {
                            if (gemState[row, col] == 0 && gridSize[row, col] != 7)
                            {
                                Vector2 tilePosition = Piece.startingPiecePosition + Piece.GridCoordinates(row, col);

                                spriteBatch.Draw(pieceTextures[gridSize[row, col]], new Vector2(tilePosition.X, tilePosition.Y - pieceIncrement), Color.White);
                                
                            }
                            // The sand sheet, GridHeight + 2 rows of 40-pixel tiles, is drawn
                            // inside the per-cell loop, once for each non-empty cell. Its top sits
                            // at 680 - (pieceIncrement + 40 × rowCounter): with rowCounter 1 and
                            // pieceIncrement 20, it starts at y = 620.
                            for (int cols = 0; cols < GamePlayScreen.GridWidth; cols++)
                            {
                                for (int rows = 0; rows < GamePlayScreen.GridHeight + 2; rows++)
                                {
                                    destRect = new Rectangle(
                                        500 + cols * 40, 680 - (pieceIncrement + 40 * rowCounter) + rows * 40,
                                        spriteWidth,
                                        spriteHeight);

                                    spriteBatch.Draw(pieceTextures[7], destRect, sourceRect, Color.White);
                                    
                                }
                            }
                        }

                        #endregion
                    }
                }

                GemAnimation(gameTime, spriteBatch, pieceIncrement);

            }
            // Mask strips are drawn again at the end, so rising sand and lifted pieces are hidden
            // above y = 40 and below y = 680 within x 500 to 780.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 696, 280, 24), new Rectangle(500, 696, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 680, 280, 16), new Rectangle(16, 656, 280, 16), Color.White);

            // Chain text is scaled to 0.5833 and centred on a fixed 1280-pixel width rather than
            // the viewport.
            Vector2 chainSize = (Fonts.WinScreenFontWhite.MeasureString(chainAmount) * .5833333f);
            // Two black copies, one pixel up-left and one down-right, form an outline under the
            // white text. A half-transparent pass in the second font is drawn on top.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2(((1280 - chainSize.X) / 2) - 1, 599f), Color.Black, 0f, Vector2.Zero, .5833333f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2(((1280 - chainSize.X) / 2) + 1, 601f), Color.Black, 0f, Vector2.Zero, .5833333f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainSize.X) / 2, 600), Color.White, 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280 - chainSize.X) / 2, 600), new Color(255, 255, 255, 128), 0, Vector2.Zero, .5833333f, SpriteEffects.None, 0);


            spriteBatch.End();
            base.Draw(gameTime);

        }
    }

}
