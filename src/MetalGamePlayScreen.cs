/*
 * Runs one puzzle stage on top of GamePlayScreen. The constructor scales the stage's bar
 * requirements and timer factors from StageData, and LoadContent adds the stage's textures. Update
 * then drives each frame through bar filling, music, falling-piece collision, 2x2 block marking,
 * chain explosions and a lightning attack. A strike lives in lightningGrid, filled by FindValues
 * or FindValues2 when tierOne or tierTwo is reached; a cell marked 1 can never be part of a block,
 * and Draw paints an animated bolt over it that fades from 16 seconds and is cleared at 20.
 * WriteGemsToGrid must run before ResetTimer, which relies on the gemState marks it sets to spread
 * one timer value through joined blocks. Two particle systems at the end differ in their speed,
 * acceleration, particle count and blend constants.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Acupwnture
{
   /// <summary>
   /// Keeps the base screen's piece, bar, score and failsafe machinery and adds this stage's
   /// targets, textures, block rules that skip lightning cells, and the lightning attack.
   /// </summary>
   public class MetalGamePlayScreen : GamePlayScreen
    {
        #region constructor

        /// <summary>
        /// New arrays are built on every construction, so the StageData multipliers apply once per
        /// screen and never compound. The two difficulty branches together cover every value; Easy
        /// only lowers the first and fourth targets.
        /// </summary>
        public MetalGamePlayScreen()
        {
            //Stage 1
            if (MainMenuScreen.difficulty != Difficulty.Easy)
                bars.stageRequirements = new float[] { 50, 30, 30, 90, 30 };
            else if (MainMenuScreen.difficulty == Difficulty.Easy)
                bars.stageRequirements = new float[] { 42, 30, 30, 72, 30 };

            //Adjust requirements based on data set on the before going into the stage
            for (int i = 0; i < bars.stageRequirements.Length; i++ )
            {
                // Example: a non-Easy first target of 50 with difficultyModifier 1.2 becomes 60,
                // and the next loop's stageModifier of 1.5 then makes it 90. Both steps are plain
                // products, so their order does not change the result.
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.difficultyModifier;
            }

            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.stageModifier;
            }

            //Timer modification based on data set before going into the stage
            bars.timerModifer = new float[] { 1.25f, 1f, 0.5f, 1.5f, 0.75f };

            // Each of the five timerModifer entries is scaled the same way; with
            // freezeTimerModifier 2 the third entry 0.5 becomes 1.
            for(int i = 0; i < bars.timerModifer.Length; i++ )
            {
                bars.timerModifer[i] = bars.timerModifer[i] * StageData.freezeTimerModifier;
            }

            //Lightning
            lightningOn = false;
            // Both flags start false here and nothing in this class sets them back, so each
            // lightning attack can fire at most once per screen.
            attackTriggered1 = false;
            attackTriggered2 = false;

            // The same call Update makes when a strike has lasted 20 seconds, so every strike
            // starts from the state set here.
            InitializeLightningGrid();
        }
        #endregion

       #region Load methods


        /// <summary>
        /// Loads content for the local assets
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            // Read once here; the background, grid and fade code below all place textures relative
            // to this viewport size.
            Viewport viewPort = ScreenManager.GraphicsDevice.Viewport;

            //Grid
            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/MetalBackGround");
            // Anchors the background's bottom-right corner to the viewport's bottom-right. A
            // texture larger than the viewport gets a negative offset and is cropped at its top
            // and left.
            backgroundPosition = new Vector2(viewPort.Width - backgroundTexture.Width, viewPort.Height - backgroundTexture.Height);
            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/MetalGrid");
            // Centres the grid using integer division of int widths: a 1280-wide viewport and a
            // 600-wide texture give x = 340.
            gridPosition = new Vector2((viewPort.Width - gridTexture.Width) / 2, (viewPort.Height - gridTexture.Height) / 2);

            //Next Box
            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextMetal");


            // Its frames sit side by side in one row; Update picks the current frame through
            // sourceRect and Draw stretches it over each lightning cell.
            lightningSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/LightningAttack");

            // The base content is loaded only after this screen's own textures have been assigned.
            base.LoadContent();
        }

        #endregion
        #region gemexplosionhelp - uses complementary colors
        /// <summary>
        /// Marks one bolt in lightningGrid. It starts at row 11 in a random column from 1 to 5
        /// (Random.Next excludes its upper bound), then sets one cell in each of rows 12 to 16.
        /// </summary>
        void FindValues()
        {
            //generate left or rigth - left if
            int cornerPos = randomizer.Next(1, 6);
            // This start cell always belongs to the bolt, whichever direction the following rows
            // take.
            lightningGrid[11, cornerPos] = 1;

            //enters right side
            if (cornerPos > 2)
            {
                // Start columns 3 to 5 use offsets 0 or 1. Every offset is taken from the start
                // column, not from the previous row, so start 4 can give columns 4,5,4,4,5 down
                // rows 12 to 16 but never reaches 6.
                for (int i = 1; i < 6; i++) //place 5 more per column left to right
                {
                    lightningGrid[11 + i, cornerPos + randomizer.Next(0, 2)] = 1;
                }
            }
                //enters left side
            else if (cornerPos == 1 || cornerPos == 2)
            {
                // Start columns 1 and 2 use offsets -1 or 0 instead.
                for (int i = 1; i < 6; i++) //place 5 more per column left to right
                {
                    // Next(-1, 1) yields -1 or 0, so start column 1 can touch column 0 but never
                    // go below it.
                    lightningGrid[11 + i, cornerPos + randomizer.Next(-1, 1)] = 1;
                }
            }
        }

        /// <summary>
        /// Marks two bolts. The first follows exactly the FindValues pattern in rows 11 to 16. The
        /// second starts in row 9 and runs down through row 16, beginning in a column chosen from
        /// the first bolt's start.
        /// </summary>
        void FindValues2()
        {
            int cornerPos;
            // Start pairs: first start 1 gives a second start of 3 to 5, 2 gives 5, 3 gives 1, and
            // 4 or 5 give 1 or 2. Checked case by case with the drift rules below, the two bolts
            // never share a column. Example: first start 3 covers columns 3 and 4, while second
            // start 1 covers 0 and 1.
            int cornerPos2 = 0;

            //generate left or right - left if
            cornerPos = randomizer.Next(1, 6);

            //set left side
            lightningGrid[11, cornerPos] = 1;

            //randomize the make sure the pos is different -- 
            //this is rough, but wee. strike 1 is left side. then to counteract it
            //strike 2 will spawn in the right side. strike 2 can move side to side just like
            //strike 1, so we need to  counteract the right sides limitations
            if (cornerPos == 1)
                cornerPos2 = randomizer.Next(3, 6);
            if (cornerPos == 2)
                cornerPos2 = 5;
            if (cornerPos == 3)
                cornerPos2 = 1;
            if (cornerPos == 4)
                cornerPos2 = randomizer.Next(1, 3);
            if (cornerPos == 5)
                cornerPos2 = randomizer.Next(1, 3);

            //right corner = first off left 9,x, then setup left and right like strike 1 previous
            lightningGrid[9, cornerPos2] = 1;

            //finish strike 1
            //enters right side
            if (cornerPos > 2)
            {
                // First bolt again, identical to FindValues, so its cells in rows 12 to 16 stay
                // within one column of its start.
                for (int i = 1; i < 6; i++) //place 5 more per column left to right
                {
                    lightningGrid[11 +i, cornerPos + randomizer.Next(0, 2)] = 1;
                }
            }
            //enters left side
            else if (cornerPos == 1 || cornerPos == 2)
            {
                for (int i = 1; i < 6; i++) //place 5 more per column left to right
                {
                    lightningGrid[11 + i, cornerPos + randomizer.Next(-1, 1)] = 1;
                }
            }

            //flip it over to done on the right -----------------------------------
            //enters left side
            if (cornerPos2 > 2)
            {
                // The second bolt gets seven more cells in rows 10 to 16 under the same drift
                // rule, so it is two rows taller than the first and overlaps it in rows 11 to 16.
                for (int i = 1; i < 8; i++) //place 7 more per column left to right
                {
                    lightningGrid[9 + i, cornerPos2 + randomizer.Next(0, 2)] = 1;
                }
            }
            //enters right side
            else if (cornerPos2 == 1 || cornerPos2 == 2)
            {
                for (int i = 1; i < 8; i++) //place 7 more per column left to right
                {
                    // With second start 1 this reaches column 0 or 1; with 2 it reaches 1 or 2.
                    lightningGrid[9 + i, cornerPos2 + randomizer.Next(-1, 1)] = 1;
                }
            }
        }
        /// <summary>
        /// Find row rotations, columns rotations, and checks horizontally
        /// more of checking column and by row
        /// </summary>
        protected override void WriteGemsToGrid()
        {

            //check the 2x2 grid rotations
            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                // First pass: each block is anchored at its top-left cell. The bounds GridHeight -
                // 1 and GridWidth - 1 keep i + 1 and j + 1 inside the arrays.
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    // A block qualifies when all four cells hold the same value, that value is
                    // neither -1 nor 6 or more, and no cell carries lightning. Example: four cells
                    // of value 2 at (3,4), (3,5), (4,4) and (4,5) all become gemState 1 with timer
                    // timerDefault, but the same block with (4,5) under a bolt is not marked at
                    // all.
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6 && gridSize[i, j] == gridSize[i, j + 1] &&
                        gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i + 1, j + 1]
                            && lightningGrid[i, j] != 1 && lightningGrid[i, j + 1] != 1 && lightningGrid[i + 1, j] != 1 && lightningGrid[i + 1, j + 1] != 1)
                    {
                        // Only cells still at gemState 0 change, and only a timer of -1 is
                        // replaced. A countdown already running is therefore never restarted here,
                        // and cells shared by overlapping blocks, such as a 2x3 run, are marked
                        // once.
                        if (gemState[i, j] == 0)
                        {
                            gemState[i, j] = 1;
                            if (timerGrid[i, j] == -1)
                            {
                                timerGrid[i, j] = timerDefault;
                            }
                        }
                        if (gemState[i, j + 1] == 0)
                        {
                            gemState[i, j + 1] = 1;
                            if (timerGrid[i, j + 1] == -1)
                            {
                                timerGrid[i, j + 1] = timerDefault;
                            }
                        }
                        if (gemState[i + 1, j] == 0)
                        {
                            gemState[i + 1, j] = 1;
                            if (timerGrid[i + 1, j] == -1)
                            {
                                timerGrid[i + 1, j] = timerDefault;
                            }
                        }
                        if (gemState[i + 1, j + 1] == 0)
                        {
                            gemState[i + 1, j + 1] = 1;
                            if (timerGrid[i + 1, j + 1] == -1)
                            {
                                timerGrid[i + 1, j + 1] = timerDefault;
                            }
                        }
                    }
                }
            }

            //check the 2x2 grid rotations
            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                // Second pass: anchors each block at its top-right cell and walks columns right to
                // left. j stops at 1 so j - 1 stays in range.
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6 && gridSize[i, j] == gridSize[i, j - 1] &&
                        gridSize[i, j] == gridSize[i + 1, j] && gridSize[i, j] == gridSize[i + 1, j - 1]
                            && lightningGrid[i, j] != 1 && lightningGrid[i, j - 1] != 1 && lightningGrid[i + 1, j] != 1 && lightningGrid[i + 1, j - 1] != 1)
                    {
                        if (gemState[i, j] == 0)
                        {
                            gemState[i, j] = 1;
                            if (timerGrid[i, j] == -1)
                            {
                                timerGrid[i, j] = timerDefault;
                            }
                        }
                        if (gemState[i, j - 1] == 0)
                        {
                            gemState[i, j - 1] = 1;
                            if (timerGrid[i, j - 1] == -1)
                            {
                                timerGrid[i, j - 1] = timerDefault;
                            }
                        }
                        if (gemState[i + 1, j] == 0)
                        {
                            gemState[i + 1, j] = 1;
                            if (timerGrid[i + 1, j] == -1)
                            {
                                timerGrid[i + 1, j] = timerDefault;
                            }
                        }
                        if (gemState[i + 1, j - 1] == 0)
                        {
                            gemState[i + 1, j - 1] = 1;
                            if (timerGrid[i + 1, j - 1] == -1)
                            {
                                timerGrid[i + 1, j - 1] = timerDefault;
                            }
                        }
                    }
                }
            }

            // Third pass: anchors at the bottom-left cell and walks rows upward from the last one.
            // i stops at 1 so i - 1 stays in range.
            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6 && gridSize[i, j] == gridSize[i, j + 1] &&
                        gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i - 1, j + 1]
                            && lightningGrid[i, j] != 1 && lightningGrid[i, j + 1] != 1 && lightningGrid[i - 1, j] != 1 && lightningGrid[i - 1, j + 1] != 1)
                    {
                        if (gemState[i, j] == 0)
                        {
                            gemState[i, j] = 1;
                            if (timerGrid[i, j] == -1)
                            {
                                timerGrid[i, j] = timerDefault;
                            }
                        }
                        if (gemState[i, j + 1] == 0)
                        {
                            gemState[i, j + 1] = 1;
                            if (timerGrid[i, j + 1] == -1)
                            {
                                timerGrid[i, j + 1] = timerDefault;
                            }
                        }
                        if (gemState[i - 1, j] == 0)
                        {
                            gemState[i - 1, j] = 1;
                            if (timerGrid[i - 1, j] == -1)
                            {
                                timerGrid[i - 1, j] = timerDefault;
                            }
                        }
                        if (gemState[i - 1, j + 1] == 0)
                        {
                            gemState[i - 1, j + 1] = 1;
                            if (timerGrid[i - 1, j + 1] == -1)
                            {
                                timerGrid[i - 1, j + 1] = timerDefault;
                            }
                        }
                    }
                }

            }

            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                // Fourth pass: anchors at the bottom-right cell and walks both rows and columns
                // backwards.
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (gridSize[i, j] != -1 && gridSize[i, j] < 6 && gridSize[i, j] == gridSize[i, j - 1] &&
                        gridSize[i, j] == gridSize[i - 1, j] && gridSize[i, j] == gridSize[i - 1, j - 1]
                            && lightningGrid[i, j] != 1 && lightningGrid[i, j - 1] != 1 && lightningGrid[i - 1, j] != 1 && lightningGrid[i - 1, j - 1] != 1)
                    {
                        if (gemState[i, j] == 0)
                        {
                            gemState[i, j] = 1;
                            if (timerGrid[i, j] == -1)
                            {
                                timerGrid[i, j] = timerDefault;
                            }
                        }
                        if (gemState[i, j - 1] == 0)
                        {
                            gemState[i, j - 1] = 1;
                            if (timerGrid[i, j - 1] == -1)
                            {
                                timerGrid[i, j - 1] = timerDefault;
                            }
                        }
                        if (gemState[i - 1, j] == 0)
                        {
                            gemState[i - 1, j] = 1;
                            if (timerGrid[i - 1, j] == -1)
                            {
                                timerGrid[i - 1, j] = timerDefault;
                            }
                        }
                        if (gemState[i - 1, j - 1] == 0)
                        {
                            gemState[i - 1, j - 1] = 1;
                            if (timerGrid[i - 1, j - 1] == -1)
                            {
                                timerGrid[i - 1, j - 1] = timerDefault;
                            }
                        }
                    }
                }
            }
        }//end of write gems to grid

        //resetes the timer when pieces are formed btw

        /// <summary>
        /// checks rotated either by column or by row for writing gems to
        /// grid
        /// </summary>
        protected override void ResetTimer()
        {
            // Copies timerDefault to the other three cells of each equal, lightning-free 2x2 block
            // whose anchor is at gemState 1 and already holds exactly timerDefault. A block
            // touching a freshly marked cell is therefore pulled onto the same full countdown,
            // even where one of its cells had begun counting earlier. Run before WriteGemsToGrid,
            // it would find no fresh marks.
            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    // A copied value can travel within one pass. Here a cell set at (i, j + 1) is
                    // examined as an anchor one column later, so a run of equal blocks to the
                    // right can all take the value in one call, as long as each new anchor is at
                    // gemState 1.
                    if (timerGrid[i, j] == timerDefault && gridSize[i, j] == gridSize[i + 1, j]
                        && gridSize[i, j] == gridSize[i, j + 1] &&
                            gridSize[i, j] == gridSize[i + 1, j + 1] && lightningGrid[i, j] != 1
                            && lightningGrid[i + 1, j] != 1 && lightningGrid[i, j + 1] != 1
                            && lightningGrid[i + 1, j + 1] != 1 && gemState[i, j] == 1 )
                    {
                        timerGrid[i + 1, j] = timerDefault;
                        timerGrid[i, j + 1] = timerDefault;
                        timerGrid[i + 1, j + 1] = timerDefault;
                    }
                }
            }


            // Same copy with a top-right anchor, so values travel leftward within this pass.
            for (int i = 0; i < GamePlayScreen.GridHeight - 1; i++)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (timerGrid[i, j] == timerDefault && gridSize[i, j] == gridSize[i + 1, j]
                        && gridSize[i, j] == gridSize[i, j - 1] &&
                            gridSize[i, j] == gridSize[i + 1, j - 1] && lightningGrid[i, j] != 1
                            && lightningGrid[i + 1, j] != 1 && lightningGrid[i, j - 1] != 1
                            && lightningGrid[i + 1, j - 1] != 1 && gemState[i, j] == 1)
                    {
                        timerGrid[i + 1, j] = timerDefault;
                        timerGrid[i, j - 1] = timerDefault;
                        timerGrid[i + 1, j - 1] = timerDefault;
                    }
                }
            }

            // Bottom-left anchor with rows walked upward, so values travel toward lower row
            // indices.
            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth - 1; j++)
                {
                    if (timerGrid[i, j] == timerDefault && gridSize[i, j] == gridSize[i - 1, j]
                        && gridSize[i, j] == gridSize[i, j + 1] &&
                            gridSize[i, j] == gridSize[i - 1, j + 1] && lightningGrid[i, j] != 1
                            && lightningGrid[i - 1, j] != 1 && lightningGrid[i, j + 1] != 1
                            && lightningGrid[i - 1, j + 1] != 1 && gemState[i, j] == 1)
                    {
                        timerGrid[i - 1, j] = timerDefault;
                        timerGrid[i, j + 1] = timerDefault;
                        timerGrid[i - 1, j + 1] = timerDefault;
                    }
                }

            }

            // Bottom-right anchor, so values travel toward lower row and column indices.
            for (int i = GamePlayScreen.GridHeight - 1; i > 0; i--)
            {
                for (int j = GamePlayScreen.GridWidth - 1; j > 0; j--)
                {
                    if (timerGrid[i, j] == timerDefault && gridSize[i, j] == gridSize[i - 1, j]
                        && gridSize[i, j] == gridSize[i, j - 1] &&
                            gridSize[i, j] == gridSize[i - 1, j - 1] && lightningGrid[i, j] != 1
                            && lightningGrid[i - 1, j] != 1 && lightningGrid[i, j - 1] != 1
                            && lightningGrid[i - 1, j - 1] != 1 && gemState[i, j] == 1)
                    {
                        timerGrid[i - 1, j] = timerDefault;
                        timerGrid[i, j - 1] = timerDefault;
                        timerGrid[i - 1, j - 1] = timerDefault;
                    }
                }
            }
        } //end of resettimer

        /// <summary>
        /// Reset the lightning timegrid only because lightnign strikes through gems and 
        /// shouldn't explode because of it
        /// </summary>
        private void ResetLightningTimer()
        {
            for (int i = 0; i < GamePlayScreen.GridHeight; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    // Cells left at gemState 0 have any timer set back to -1. This includes cells
                    // that WriteGemsToGrid refused to mark because of lightning, so they stop
                    // counting down with their neighbours. Cells at any other state keep their
                    // timers.
                    if (gemState[i, j] == 0)
                        timerGrid[i, j] = -1;
                }
            }
        }
        #endregion

        #region Update methods
        /// <summary>
        /// Excluded method for normal update on game play screen. Excludes bar alone
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Once gameOver is set, nothing below runs, including base.Update.
            if (!gameOver)
            {
                #region Bar Fill
                //Bar Filling Status
                if (barCounter < 15)
                {
                    // The ElementFill cue is guarded to play once while the bars fill.
                    if (!elementFillPlayed)
                    {
                        elementFillPlayed = true;
                        AudioManager.PlayCue("ElementFill");
                    }
                    // BarRoll runs on every fifth call (counter 0 to 4). After 15 rolls the block
                    // stops, so filling takes 75 updates.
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


                #region music
                // Music, the game step and the lightning frame advance only while the screen is
                // active; base.Update below still runs when it is not.
                if (IsActive)
                {
                    //only do this once

                    if (!musicQueued)
                    {
                        // Time accumulates only until the two tracks are queued, 0.2 seconds of
                        // active play later. After that, musicQueued keeps this block from running
                        // again.
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (musicTimer > 0.2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("MetalTwo");
                            AudioManager.PushMusic("MetalOne");
                            musicTimer = 0f;
                        }
                    }
                #endregion


                    // Only Animation.None runs the game step. In any other state, only the
                    // lightning frame timer below advances.
                    switch (GamePlayScreen.AnimationState)
                    {
                        #region case-0 game running
                        case Animation.None:


                            #region timer/collision code
                            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;


                            //if freeze is over account time
                            ConvertFreeze();
                            // The enemy timer stands still while freeze seconds remain. Each full
                            // second collected in second removes one from both timerFreeze and
                            // rollingFreeze, and second restarts from 0.
                            if (timerFreeze == 0)
                            {
                                enemyTimer += elapsed;
                            }
                            else if (timerFreeze > 0)
                            {
                                second += elapsed;
                                if (second >= 1f)
                                {
                                    timerFreeze--;
                                    rollingFreeze--;
                                    second = 0;
                                }
                            }

                            //failsafe timer
                            failSafe.FailsafeTimer += elapsed;
                            //failsafe cooldown
                            if (failSafe.TriggerCooldown == true && failSafe.FailsafeCooldown < 15)
                            {
                                failSafe.FailsafeCooldown += elapsed;
                            }
                            //resets cooldown after 15 seconds and can restart the timer
                            else
                            {
                                // Reached both when no cooldown is active and once the cooldown
                                // has reached 15 seconds. A triggered cooldown therefore lasts 15
                                // seconds of Animation.None time before TriggerCooldown clears.
                                failSafe.TriggerCooldown = false;
                                failSafe.FailsafeCooldown = 0f;
                            }

                            //gotta be before drop pieces to react to key pressing
                            DetectCollision();
                            #region collision mods
                            // A soft landing gives a grace period. pieceHold grows on each update
                            // without a left or right action; once it passes 0.3 seconds, the
                            // landing cue plays and holdCollision is set, so a following update
                            // still in bottom collision takes the lock branch below.
                            if (piece.BottomCollision == true && holdCollision == false && piece.HardBottomCollision == false)
                            {

                                if (pieceHold <= 0.3f)
                                {


                                    if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) || InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                    {
                                        if (piece.BottomCollision != true)
                                        {
                                            pieceHold = 0f;
                                        }
                                    }
                                    else
                                    {
                                        pieceHold += elapsed;
                                    }
                                }
                                else
                                {
                                    // pieceHold is cleared here so the next piece starts its grace
                                    // period from zero.
                                    AudioManager.PlayCue("BottomCollision");
                                    holdCollision = true;
                                    pieceHold = 0f;
                                }
                            }
                            else if ((piece.BottomCollision == true && holdCollision == true) || piece.HardBottomCollision == true)
                            {
                                #region New timer 30 seconds each piece drop
                                // Locks the piece. setTimer asks the next drop step to mark
                                // blocks, the chain multiplier and count restart at 1 and 0, and
                                // holdPiece marks the piece as waiting for the settling path
                                // below, which alone calls MoveToCurrent and clears it.
                                setTimer = true;

                                chainMult = 1f;
                                chain = 0;
                                WritePieceToGrid();

                                // splitHold is cleared before HoldGemOnSplit so the settling path
                                // can later tell whether the split has been held.
                                splitHold = false;
                                HoldGemOnSplit();
                                holdPiece = true;
                                holdCollision = false;
                                piece.HardBottomCollision = false;
                                #endregion
                            }
                                /*if not on hard collision spot likely hit start of holding*/
                            else
                            {
                                // With no collision, the piece sinks one sixtieth of a row per
                                // update, so 60 updates move it one row.
                                piece.positionRow = piece.positionRow + 1f / 60f;
                            }

                            dropTime += elapsed;
                            #endregion

                            #region collision methods
                            // The game logic steps once more than 1/12 second has collected.
                            // WriteGemsToGrid must mark gemState before ResetTimer reads it;
                            // dropTime is cleared at SkipDrop.
                            if (dropTime > 1f / 12)
                            {
                                DropPieces();
                                CheckSwap();
                                if (setTimer == true)
                                {
                                    WriteGemsToGrid();
                                    ResetTimer();
                                    setTimer = false;
                                }
                                #region swap and failsafe
                                Linkers();
                                //freeze piece method
                                pieceToBreak = FailsafePieceToBreak();
                                //head in the right direction, is in active state
                                if (pieceToBreak != -1)
                                {
                                    FailsafeBreak(pieceToBreak);
                                }
                                #endregion

                                #region timer/fail safe
                                NewFailSafe();
                                #endregion

                                #region bar and freeze animation
                                // Freeze, score, bars, biggest explosion, enemy timer and piece
                                // animation are processed in this order on every step, before any
                                // explosion is looked for.
                                ProcessFreeze();
                                ProcessScore();
                                ProcessBars();
                                ProcessBiggestExplosion();
                                TrackEnemyTimer();
                                PieceAnimator();
                                #endregion


                                // The break leaves the switch before SkipDrop. dropTime is not
                                // cleared, so the next Animation.None update steps again at once,
                                // and the lightning duration below also pauses while the animation
                                // plays.
                                if (animatePiece == true || animateGem == true)
                                {
                                    GamePlayScreen.AnimationState = Animation.Piece;
                                    break;
                                }
                                else
                                {
                                    FindExplosions();
                                    //checks if gem is gone or not
                                    if (explosionFound)
                                    {
                                        // gemDropped is cleared first so that only a drop made by
                                        // Gem or DropGem in this step blocks the chain check.
                                        gemDropped = false;
                                        Gem();
                                        DropGem(FindMaxValue());
                                        //test if it is connected to a gem
                                        if (gemDropped == false)
                                        {
                                            CheckSwap();
                                            if (isSwapped == true)
                                            {
                                                explosionFound = false;
                                                // Chain step: timerDefault drops to 0 while blocks
                                                // are rebuilt and spread, so the cells joining this
                                                // chain get timer 0, which Draw hides and the
                                                // settling path waits on; it then returns to 5. Over
                                                // three chained drops, chainMult grows 1, 1.5, 2.25,
                                                // 3.375.
                                                timerDefault = 0;

                                                //incrmeent chain amount
                                                chainMult *= 1.5f;
                                                chain++;
                                                if (chain > MaxChain)
                                                {
                                                    // MaxChain keeps the longest chain reached on this
                                                    // screen.
                                                    MaxChain = chain;
                                                }

                                                ResetGems();
                                                WriteGemsToGrid();
                                                ResetLightningTimer();
                                                ResetTimer();
                                                timerDefault = 5;
                                            }
                                        }
                                        // gemCounter and the drop grid are reset after every
                                        // explosion pass, whether or not a chain followed.
                                        gemCounter = 0;
                                        InitializeDropGrid();
                                    }
                                    #region is sqap s
                                    // Settling path after a lock: runs only with no explosion
                                    // pending and isSwapped set. While any cell still has timer 0,
                                    // it jumps to SkipDrop and tries again next step.
                                    if (explosionFound == false && isSwapped == true && holdPiece == true)
                                    {
                                        //if not because of gemstate 
                                        for (int i = 0; i < GamePlayScreen.GridHeight; i++)
                                        {
                                            for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                                            {
                                                //Conditions needed to fulfill
                                                //Animation has ended with explosion and its parts are apart of the correct grid so we
                                                //don't have rouge drops
                                                if (GamePlayScreen.timerGrid[i, j] == 0)
                                                {

                                                    goto SkipDrop;
                                                }
                                            }
                                        }

                                        // HoldGemOnSplit is retried on each step until it sets
                                        // splitHold. Once it does, the zero-timer check is
                                        // repeated before the piece is released.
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

                                                            goto SkipDrop;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Normal release: broken pieces become freeze time, a
                                        // lightning attack may fire, the win and loss checks run,
                                        // and if play continues the next piece becomes current.
                                        if (failSafe.FailsafeEnabled == false && splitHold == true)
                                        {
                                            //Sees if we hit the floor
                                            for (int i = 0; i < piecesBroken.Length; i++)
                                            {
                                                // Only the first positive entry matters.
                                                // CalculateFreeze runs once, its result is added to
                                                // timerFreeze, and every entry is zeroed so the same
                                                // breaks are not counted again.
                                                if (piecesBroken[i] > 0)
                                                {
                                                    //Freeze enemy from timer
                                                    freeze = CalculateFreeze();
                                                    timerFreeze += freeze;
                                                    freeze = 0;

                                                    for (int j = 0; j < piecesBroken.Length; j++)
                                                    {
                                                        piecesBroken[j] = 0f;
                                                    }
                                                    break;
                                                }
                                            }


                                            // Tier one places a single bolt. explosionFound is
                                            // raised, ResetGems and WriteGemsToGrid then run with
                                            // the bolt's cells excluded, and ResetLightningTimer
                                            // clears timers on cells left at gemState 0.
                                            if (tierOne && attackTriggered1 == false)
                                            {
                                                FindValues();
                                                attackTriggered1 = true;
                                                lightningOn = true;

                                                explosionFound = true;
                                                ResetGems();
                                                WriteGemsToGrid();
                                                ResetLightningTimer();
                                            }


                                            // Tier two places the two-bolt pattern through the
                                            // same steps. FindValues2 adds to the current grid
                                            // without clearing it, and both tiers can fire in one
                                            // step.
                                            if (tierTwo && attackTriggered2 == false)
                                            {
                                                FindValues2();

                                                attackTriggered2 = true;
                                                lightningOn = true;
                                                explosionFound = true;
                                                ResetGems();
                                                WriteGemsToGrid();
                                                ResetLightningTimer();
                                            }
                                            #endregion


                                            // WinCondition sets winCondition; GameOver is asked
                                            // only while the stage is not yet won.
                                            WinCondition();
                                            if (winCondition == false)
                                            {
                                                GameOver();

                                            }

                                            //Else do what is here.
                                            if (GamePlayScreen.gameOver == false)
                                            {
                                                //This is now considered you beat that piece. so just give him info on probability pieces sorta idea...
                                                ChainAmount();

                                                // Skipped if GameOver ended the game, in which case
                                                // holdPiece stays set.
                                                piece.MoveToCurrent();
                                                holdPiece = false;

                                            }


                                        }
                                        else if (failSafe.FailsafeEnabled == true && splitHold == true)
                                        {

                                            // Failsafe release: the failsafe piece becomes current
                                            // and the failsafe switches off, with no freeze,
                                            // lightning or win checks in this step.
                                            piece.MoveFailsafeToCurrent();
                                            holdPiece = false;
                                            failSafe.FailsafeEnabled = false;
                                        }
                                    }
                                    #endregion
                                }
                            // Every step that reaches here clears dropTime, including steps that
                            // jumped here while waiting on a zero timer.
                            SkipDrop:
                                dropTime = 0;
                            }



                            //Lightning timer
                            if (lightningOn == true)
                            {
                                // Measures how long the bolt has been on. The Lightning cue plays
                                // only on the first update of a strike.
                                lightningDurationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                                //lightning sound play
                                if (lightningPlayed == false)
                                    AudioManager.PlayCue("Lightning");

                                lightningPlayed = true;

                                // At 20 seconds the strike ends: the grid is reset, the timer
                                // restarts, and the sound is re-armed for the next strike.
                                if (lightningDurationTimer >= 20)
                                {
                                    lightningOn = false;
                                    lightningDurationTimer = 0f;
                                    lightningPlayed = false;
                                    InitializeLightningGrid();
                                }
                            }
                            #endregion

                            break;
                        #endregion

                    }

                    #region lightningstrike timer & animation
                    //Lightning strike animation
                    //Lightning Frame Timer
                    //We are on the last frame is it was strikeframe * strikeduraton has change
                    lightningTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    //Lightning Adjusts Frames of Piece
                    if (lightningTimer > lightningInterval)
                    {
                        //Change the animation frame
                        currentFrame++;

                        //If the currect frame is off the sprite sheet
                        //then adjust it back to the beginning
                        if (currentFrame > lightningFrameCount - 1)
                        {
                            currentFrame = 0;
                        }

                        lightningTimer = 0f;
                    }
                    // Frames are spriteWidth apart on one row: with spriteWidth 64, frame 3 starts
                    // at x = 192. The frame advances each time more than lightningInterval
                    // milliseconds pass and wraps after lightningFrameCount frames.
                    sourceRect = new Rectangle(currentFrame * spriteWidth, 0, spriteWidth, spriteHeight);
                    #endregion
                }
                // Called on every update while the game is not over, whether or not the screen is
                // active.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }
            #endregion

            #region Draw methods
        /// <summary>
        /// This is the standard draw method in all forms of the screen manager its a typical
        /// draw method
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            #region draw methods to draw the game
            #region start of main code drawing

            // NonPremultiplied lets the alpha of the colour passed for the lightning fade the bolt
            // without premultiplied colour values.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            //Grid
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);

            //Next Box
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);
            // The falling piece is drawn over the grid. The two draws after it repaint a
            // 280-pixel-wide band from y 0 to 40, using the background and the grid texture's top
            // edge, so any part of the piece inside that band is covered.
            piece.Draw(this, gameTime);

            //So boxes don't draw on top
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);
            for (int i = 0; i < GamePlayScreen.GridHeight; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    //drawn pieces/gems
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && GamePlayScreen.timerGrid[i, j] != 0)
                    {
                        // Settled cells are drawn from their value's texture only while at
                        // gemState 0 and not at timer 0. Marked gems are left to GemAnimation, and
                        // timer-0 cells stay hidden.
                        Vector2 pieceGridPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);
                        spriteBatch.Draw(pieceTextures[gridSize[i, j]], pieceGridPosition, Color.White);
                    }
                }
            }
            // GemAnimation draws after the plain cells, so animated gems appear over them.
            GemAnimation(gameTime, spriteBatch);

            #endregion

            #region Lightning
            for (int i = 0; i < GamePlayScreen.GridHeight; i++)
            {
                for (int j = 0; j < GamePlayScreen.GridWidth; j++)
                {
                    if (lightningGrid[i, j] == 1)
                    {
                        Vector2 pieceGridPosition = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);

                        // Each bolt frame is stretched to spriteWidth by spriteHeight at the
                        // cell's screen position.
                        destRect = new Rectangle((int)pieceGridPosition.X, (int)pieceGridPosition.Y, spriteWidth, spriteHeight);
                        // Full opacity between the start of a strike and 16 seconds. After that,
                        // alpha = 255 - (t - 16) * 51, which gives 153 at 18 seconds and 51 at 20,
                        // when Update resets the grid.
                        if (lightningDurationTimer > 0 && lightningDurationTimer < 16)
                            spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, Color.White);
                        else
                            //fading out we start at 16 seconds
                            spriteBatch.Draw(lightningSpriteSheet, destRect, sourceRect, new Color(255, 255, 255,
                                (int)(255 - (lightningDurationTimer - 16) * 51)));
                    }
                }
            }
            #endregion



            #region start of getting which frame
            // The same band is repainted after the lightning so bolts do not show there either.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);
            #endregion


            //Measuring string with scale (somewhat complicated)
            Vector2 textLength;

            //Have chain string
            textLength = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * 7f / 12f;
            // The chain text is scaled by 7/12 and centred on a 1280-pixel width at y 600; a
            // scaled width of 240 puts it at x 520. Two black copies offset one pixel up-left and
            // down-right form its outline.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
                new Vector2((1280 - textLength.X) / 2 - 1, 600 - 1), Color.Black, 0f, Vector2.Zero, 7f / 12f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
                new Vector2((1280 - textLength.X) / 2 + 1, 600 + 1), Color.Black, 0f, Vector2.Zero, 7f / 12f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount,
                new Vector2((1280 - textLength.X) / 2, 600), Color.White, 0f, Vector2.Zero, 7f / 12f, SpriteEffects.None, 0f);

            // A half-transparent pass with the other font is laid over the white text.
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount,
                new Vector2((1280 - textLength.X) / 2, 600), new Color(255, 255, 255, 128), 0f, Vector2.Zero, 7f / 12f, SpriteEffects.None, 0f);
            spriteBatch.End();

            #endregion

            // base.Draw runs only after this batch has ended.
            base.Draw(gameTime);
        }
        #endregion
    }

    #region particle classes

    #region coal smoke

    public class CoalSmoke : ParticleSystem
    {
        /// <summary>
        /// The count is passed straight to the base constructor unchanged.
        /// </summary>
        public CoalSmoke(int howManyEffects)
            : base(howManyEffects)
        {
        }

        /// <summary>
        /// Speeds of 90 to 180 with the second speed fixed at 0, a second acceleration between -100
        /// and -50, and lifetimes of 0.4 to 0.625 seconds. Each burst holds 40 to 50 particles.
        /// </summary>
        protected override void InitializeConstants()
        {
            minInitialSpeed = 90;
            maxInitialSpeed = 180;
            minInitialSpeed2 = 0;
            maxInitialSpeed2 = 0;

            minAcceleration = 0;
            maxAcceleration = 0;

            minAcceleration2 = -100;
            maxAcceleration2 = -50;

            minLifetime = 0.4f;
            maxLifetime = 0.625f;

            minScale = 0.25f;
            maxScale = 0.3f;

            minNumParticles = 40;
            maxNumParticles = 50;


            // Spin rate is picked between minus and plus a quarter turn of pi.
            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;


            // Alpha blending lets overlapping particles cover each other instead of adding
            // brightness.
            spriteBlendMode = BlendState.AlphaBlend;
        }

        protected override void InitializeParticle(Particles p, Vector2 where)
        {
            base.InitializeParticle(p, where);
            // Replaces whatever acceleration base.InitializeParticle set, so the velocity runs
            // down to zero over the lifetime. Example: velocity 120 and lifetime 0.5 give
            // acceleration -240, and 120 - 240 * 0.5 = 0.
            p.acceleration = -p.velocity / p.lifetime;
        }
    }
    #endregion

    #region water explosion
    public class WaterExplosionParticleSystem : ParticleSystem
    {
        public WaterExplosionParticleSystem(int howManyEffects)
            : base(howManyEffects)
        {
        }

        /// <summary>
        /// Same lifetimes, scales and spin as CoalSmoke, but the second speed is fixed at -150, the
        /// second acceleration runs from 200 to 300, and bursts hold 60 to 90 particles.
        /// </summary>
        protected override void InitializeConstants()
        {
            minInitialSpeed = 90;
            maxInitialSpeed = 180;
            minInitialSpeed2 = -150;
            maxInitialSpeed2 = -150;

            minAcceleration = 0;
            maxAcceleration = 0;

            minAcceleration2 = 200;
            maxAcceleration2 = 300;

            minLifetime = 0.4f;
            maxLifetime = 0.625f;

            minScale = 0.25f;
            maxScale = 0.3f;

            minNumParticles = 60;
            maxNumParticles = 90;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;


            // Additive blending makes overlapping particles brighter rather than hiding each
            // other.
            spriteBlendMode = BlendState.Additive;
        }
        /// <summary>
        /// Initialize the ParticleSystem; no texture is loaded here.
        /// </summary>
        public override void LoadContent()
        {
        }
        protected override void InitializeParticle(Particles p, Vector2 where)
        {
            base.InitializeParticle(p, where);
            // As in CoalSmoke, the acceleration from the base call is replaced so the velocity
            // reaches zero at the end of the particle's life.
            p.acceleration = -p.velocity / p.lifetime;
        }
    }

    #endregion
    #endregion
}
