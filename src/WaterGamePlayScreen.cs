/*
 * Runs the water stage of the falling-piece game: it sets the stage's bar targets and freeze
 * timings, loads the water textures, and each frame drives piece landing, gem explosions and
 * chains, and two ice-block attacks. Update advances the falling piece and, about twelve times a
 * second, runs one board step that writes pieces into the shared grids, resolves explosions and
 * drops, and then starts the next piece or an attack. The attacks all work on the same cell
 * arrays: FindPosition or FindPosition2 picks a landing spot, the Ice animation carries the block
 * down, WriteIceToGrid1 or WriteIceToGrid2 stamps it in, and DropIce lowers it. Ice blocks use
 * cell values 9 and 10 in gridSize. IceExplode and the checkIceDrop flags count hits on them until
 * breakCounterMax is reached. Draw layers background, piece, grid cells, ice, falling attack and
 * chain text, redrawing a top strip so anything above the board stays hidden.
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
    /// Adds the ice attacks and a gem-drop routine to the shared gameplay in GamePlayScreen, and
    /// reuses its grids (gridSize, timerGrid, gemState, gemDropGrid) and counters.
    /// </summary>
    public class WaterGamePlayScreen : GamePlayScreen
    {
        /// <summary>
        /// attackTriggered1 and attackTriggered2 make each attack tier fire only once per screen.
        /// checkIceDrop1 and checkIceDrop2 are raised by DropGem when an ice cell is moved and are
        /// used up by Update as an extra crack on that block.
        /// </summary>
        bool attackTriggered1, attackTriggered2, checkIceDrop1, checkIceDrop2;

        /// <summary>
        /// A single generator, created once in the constructor, so repeated FindPosition calls draw
        /// from one sequence.
        /// </summary>
        System.Random randomizer;
        /// <summary>
        /// 0 means the block goes to the left columns and 1 to the right ones; attackLocation2 is
        /// always the side attackLocation1 did not pick.
        /// </summary>
        int attackLocation1, attackLocation2;
        /// <summary>
        /// Pixel offset of the attack's landing cell, relative to the grid. (0, 0) doubles as the
        /// "nothing found yet" marker in the position searches, and the falling animation runs
        /// until iceCounter reaches its Y.
        /// </summary>
        Vector2 endLocation;

        /// <summary>
        /// Initializes a new instance of the WaterGamePlayScreen class.
        /// </summary>
        public WaterGamePlayScreen()
        {
            #region Water Specific
            // Two hits break an ice block: Draw shows the "a" texture at 0 hits and the "b"
            // texture at 1, and IceExplode starts the explosion once the count reaches 2.
            breakCounterMax = 2;

            // Only the third and fifth targets differ by difficulty: 50 and 90 normally, 42 and 70
            // on Easy.
            if (MainMenuScreen.difficulty != Difficulty.Easy)
            {
                bars.stageRequirements = new float[5] { 30, 30, 50, 30, 90 };
            }

            else if (MainMenuScreen.difficulty == Difficulty.Easy)
            {
                bars.stageRequirements = new float[5] { 30, 30, 42, 30, 70 };
            }

            // The base targets are multiplied by both stage modifiers in turn. For example, with a
            // difficulty modifier of 2 and a stage modifier of 1.5, the normal third target 50
            // becomes 50 × 2 × 1.5 = 150.
            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.difficultyModifier;

            }

            for (int i = 0; i < bars.stageRequirements.Length; i++)
            {
                bars.stageRequirements[i] = bars.stageRequirements[i] * StageData.stageModifier;
            }

            // One freeze-time factor per bar, in the same order as stageRequirements, scaled by
            // the stage's freeze modifier. A modifier of 2 turns 0.75 into 1.5.
            bars.timerModifer = new float[5] { .75f, .5f, 1.25f, 1f, 1.5f };

            for (int i = 0; i < bars.timerModifer.Length; i++)
            {
                bars.timerModifer[i] = bars.timerModifer[i] * StageData.freezeTimerModifier;

            }

            attackTriggered1 = false;
            attackTriggered2 = false;

            checkIceDrop1 = false;
            checkIceDrop2 = false;

            randomizer = new System.Random();
            // Starts at the (0, 0) marker so the first FindPosition call can apply its bottom-row
            // fallback.
            endLocation = new Vector2(0, 0);
            #endregion
        }


        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            //Textures and Positions 

            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WaterBackGround");
            // Anchors the background to the bottom-right corner of the viewport, so a texture
            // larger than the screen is cropped at the top and left.
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/WaterGrid");
            // Centres the grid in the viewport; integer division can leave it half a pixel left or
            // up.
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2, (viewport.Height - gridTexture.Height) / 2);

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextWater");

            iceAttack1a = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/IceAttack1a");
            iceAttack1b = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/IceAttack1b");

            iceAttack2a = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2a");
            iceAttack2b = content.Load<Texture2D>(@"Graphics/GameScreenGraphics/EnemyAttacks/IceAttack2b");


            // Runs after the water textures are set, so the shared loading in the base class sees
            // them already assigned.
            base.LoadContent();
        }

        /// <summary>
        /// Moves each numbered exploded gem group down one row if every one of its cells can move.
        /// numberOfGems is the highest group number in gemDropGrid, so groups 1 to numberOfGems are
        /// tried in turn, and gemDropped records whether any group moved.
        /// </summary>
        protected override void DropGem(int numberOfGems)
        {
            //drops exploded gems
            for (int i = 1; i <= numberOfGems; i++)
            {
                // dropCounter counts the group's cells that may move down; gemCounter counts all
                // of its cells above the bottom row. The group moves only when the two are equal
                // and non-zero.
                int dropCounter = 0;

                int gemCounter = 0;

                for (int rows = 0; rows < GridHeight - 1; rows++)
                {
                    for (int columns = 0; columns < GridWidth; columns++)
                    {
                        if (gemDropGrid[rows, columns] == i)
                        {
                            gemCounter++;

                            // A cell may move if the cell below is empty (-1) or belongs to the
                            // same group, because that cell moves too. For example, a vertical
                            // pair in rows 5 and 6 with row 7 empty gives dropCounter = gemCounter
                            // = 2, so the pair drops.
                            if (gemDropGrid[rows + 1, columns] == gemDropGrid[rows, columns] || gridSize[rows + 1, columns] == -1)
                            {
                                if (rows != GridHeight - 2)
                                {
                                    dropCounter++;

                                }
                            }

                            // On the second-to-last row only an empty cell below counts, so a
                            // group sitting on the bottom row stays put.
                            if (rows == GridHeight - 2 && gridSize[rows + 1, columns] == -1)
                            {
                                dropCounter++;
                            }
                        }
                    }
                }

                // Scanning bottom-up moves the lower cells of a group first. Moving an upper cell
                // first would swap it with its own group-mate, and the group would not move.
                for (int rows = GridHeight - 2; rows >= 0; rows--)
                {
                    for (int columns = GridWidth - 1; columns >= 0; columns--)
                    {
                        if (gemDropGrid[rows, columns] == i && dropCounter > 0 && gemCounter > 0 && dropCounter == gemCounter)
                        {

                            // Marks that an ice block was shifted here, which Update later counts
                            // as a crack on that block.
                            if (gridSize[rows, columns] == 9)
                            {
                                checkIceDrop1 = true;
                            }
                            
                            if (gridSize[rows, columns] == 10)
                            {
                                checkIceDrop2 = true;
                            }

                            // All four grids are swapped together so a cell's kind, timer, group
                            // number and state stay aligned. The cell above takes whatever was
                            // below, normally an empty cell.
                            int swapMovement = gridSize[rows, columns];
                            gridSize[rows, columns] = gridSize[rows + 1, columns];
                            gridSize[rows + 1, columns] = swapMovement;

                            int swapTimer = timerGrid[rows, columns];
                            timerGrid[rows, columns] = timerGrid[rows + 1, columns];
                            timerGrid[rows + 1, columns] = swapTimer;

                            int swapDropGrid = gemDropGrid[rows, columns];
                            gemDropGrid[rows, columns] = gemDropGrid[rows + 1, columns];
                            gemDropGrid[rows + 1, columns] = swapDropGrid;

                            int swapState = gemState[rows, columns];
                            gemState[rows, columns] = gemState[rows + 1, columns];
                            gemState[rows + 1, columns] = swapState;

                            gemDropped = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a random side for the 3×3 ice block and finds the row it should land on. The
        /// result is stored in endLocation as the block's top-left cell offset.
        /// </summary>
        void FindPosition()
        {
            // Next(0, 2) returns 0 or 1.
            attackLocation1 = randomizer.Next(0, 2);

            if (attackLocation1 == 0)
            {
                // Scans rows from the top, starting at row 4. The first row with any occupied cell
                // under the attack's columns sets the landing row: the block rests on top of it.
                for (int i = 1; i < GridHeight - 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        if (gridSize[i + 3, j] != -1)
                        {
                            endLocation = Piece.GridCoordinates(i, 0);
                            return;
                        }

                        // If no occupied cell has been seen yet, the spot defaults to row 14. A
                        // later hit overwrites it and returns, so row 14 is kept only when the
                        // scan finds nothing in these columns.
                        if (endLocation.X == 0 && endLocation.Y == 0)
                        {
                            endLocation = Piece.GridCoordinates(14, 0);
                        }
                    }

                }
            }

            // The right-hand block starts at column 4, but the scan checks every column from 4 to
            // the grid's right edge.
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
        /// Places the 4×4 block on the side opposite the first attack, using the same search as
        /// FindPosition but one row deeper, with a fallback to row 13.
        /// </summary>
        void FindPosition2()
        {

            // Clears the previous attack's spot so the (0, 0) check below acts as "nothing found
            // yet" again.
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

            if (attackLocation2 == 0)
            {
                // Row i + 4 is the row just under a 4-row block whose top is at row i.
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
                    // The right-hand block starts at column 3, so a 4-wide block starting there
                    // overlaps the column range scanned for the left side.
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
        /// Counts at most one crack per ice kind on each call. A crack happens when some ice cell
        /// has a timer of 0 (an exploding cell) directly above it. When a block's count reaches
        /// breakCounterMax, its explosion animation flag is set.
        /// </summary>
        void IceExplode()
        {
            bool iceCracked1 = false;

            // The cracked flag ends the outer loop once the inner break has fired, so several
            // exploding cells above one block still give a single hit per call.
            for (int i = 0; i < GridHeight - 1 && !iceCracked1; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 9)
                    {
                        if (timerGrid[i - 1, j] == 0)
                        {
                            breakCounter1++;
                            AudioManager.PlayCue("IceCrack");
                            iceCracked1 = true;
                            break;
                        }
                    }
                }
            }

            bool iceCracked2 = false;

            for (int i = 0; i < GridHeight - 1 && !iceCracked2; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 10)
                    {
                        if (timerGrid[i - 1, j] == 0)
                        {
                            breakCounter2++;
                            AudioManager.PlayCue("IceCrack");
                            iceCracked2 = true;
                            break;
                        }
                    }
                }
            }

            // With breakCounterMax at 2, the second crack sets animateIce1. The cue is played once
            // for every ice cell found, not once per block.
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
        /// Stamps the 3×3 block into the grids at endLocation, converting pixels to cells by
        /// dividing by 40. For endLocation (160, 240) that gives column 4 and row 6, so rows 6 to 8
        /// and columns 4 to 6 become ice with state 1 and no timer.
        /// </summary>
        void WriteIceToGrid1()
        {
            int x = (int)endLocation.X / 40;
            int y = (int)endLocation.Y / 40;

            for (int row = y; row < y + 3; row++)
            {
                for (int column = x; column < x + 3; column++)
                {
                    gridSize[row, column] = 9;
                    gemState[row, column] = 1;
                    timerGrid[row, column] = -1;
                }
            }
        }

        /// <summary>
        /// Same as WriteIceToGrid1, but fills a 4×4 area with value 10.
        /// </summary>
        void WriteIceToGrid2()
        {
            int x = (int)endLocation.X / 40;
            int y = (int)endLocation.Y / 40;

            for (int row = y; row < y + 4; row++)
            {
                for (int column = x; column < x + 4; column++)
                {
                    gridSize[row, column] = 10;
                    gemState[row, column] = 1;
                    timerGrid[row, column] = -1;
                }
            }
        }

        /// <summary>
        /// Clears the timer on every cell whose gemState is 0. Ice cells are skipped because they
        /// have state 1 and already hold -1.
        /// </summary>
        void ResetIceTimer()
        {
            for (int rows = 0; rows < GridHeight; rows++)
            {
                for (int columns = 0; columns < GridWidth; columns++)
                {
                    if (gemState[rows, columns] == 0)
                    {
                        timerGrid[rows, columns] = -1;
                    }
                }
            }

        }

        /// <summary>
        /// Lowers the most recently placed ice block as far as it will go. The rows loop finds the
        /// block again after each one-row move, so a single call moves it down until something
        /// blocks it or it reaches the bottom row.
        /// </summary>
        void DropIce()
        {
            if (!attackTriggered2)
            {
                // Before the second attack only the 3×3 block (value 9) is moved. It is found by
                // its top-left cell in column 0 or 4, the two columns FindPosition places it in.
                for (int rows = 1; rows < GridHeight - 3; rows++)
                {
                    for (int columns = 0; columns < GridWidth; columns += 4)
                    {
                        if (gridSize[rows, columns] == 9)
                        {
                            // If any cell just below the block is occupied, the whole method
                            // returns and the block stays where it is.
                            if (gridSize[rows + 3, columns] != -1 || gridSize[rows + 3, columns + 1] != -1 || gridSize[rows + 3, columns + 2] != -1)
                            {
                                return;
                            }
                            else
                            {
                                // Shifting down one row only needs the top row cleared and the row
                                // below the block filled in; the middle rows stay ice.
                                for(int i = columns; i < columns+3; i ++)
                                {
                                    gridSize[rows, i] = -1;
                                    gemState[rows, i] = 0;
                                }

                                for (int i = columns; i < columns + 3; i++)
                                {
                                    gridSize[rows + 3, i] = 9;
                                    gemState[rows + 3, i] = 1;
                                }
                            }

                        }
                    }
                }
            }
            else
            {
                // After the second attack only the 4×4 block (value 10) is moved. Its possible
                // left columns are 0 and 3, matching the columns FindPosition2 uses.
                for (int rows = 1; rows < GridHeight - 4; rows++)
                {
                    for (int columns = 0; columns < GridWidth - 1; columns += 3)
                    {
                        if (gridSize[rows, columns] == 10)
                        {
                            if (gridSize[rows + 4, columns] != -1 || gridSize[rows + 4, columns + 1] != -1 || gridSize[rows + 4, columns + 2] != -1 || gridSize[rows+4,columns+3] != -1)
                            {
                                return;
                            }
                            else
                            {
                                for (int i = columns; i < columns + 4; i++)
                                {
                                    gridSize[rows, i] = -1;
                                    gemState[rows, i] = 0;
                                }

                                for (int i = columns; i < columns + 4; i++)
                                {
                                    gridSize[rows + 4, i] = 10;
                                    gemState[rows + 4, i] = 1;
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// A timer of 0 marks a cell that is exploding, so any such cell means the board has not
        /// settled yet.
        /// </summary>
        bool TimerExplosionPending()
        {
            //check the grid for any 0's in the timer grid indicating an explosion
            for (int rows = 0; rows < GridHeight; rows++)
            {
                for (int columns = 0; columns < GridWidth; columns++)
                {
                    if (timerGrid[rows, columns] == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Runs the stage loop. The falling piece moves every update, while the board logic runs as
        /// a step each time dropTime passes one twelfth of a second. Attacks pause the board
        /// through AnimationState until the ice block lands.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Once the game is over nothing here runs, including base.Update.
            if (!gameOver)
            {
                // Intro bar fill: the counter reaches 4 on every fifth update, so the 15 BarRoll
                // calls take 75 updates. This runs even while the screen is inactive.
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
                    // Music starts once, after 0.2 seconds of active play.
                    if (!musicQueued)
                    {
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (musicTimer > .2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("WaterTwo");
                            AudioManager.PushMusic("WaterOne");
                            musicTimer = 0;
                        }
                    }

                    // Piece and board logic runs only while no piece or ice animation is playing.
                    if (AnimationState == Animation.None)
                    {
                        float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        ConvertFreeze();

                        // While freeze time is left the enemy timer stops. Each full second
                        // removes one unit from timerFreeze and rollingFreeze. second is set back
                        // to 0, so any overshoot past 1 second is dropped.
                        if (timerFreeze == 0)
                        {
                            enemyTimer += elapsedTime;
                        }

                        else if (timerFreeze > 0)
                        {
                            second += elapsedTime;
                            if (second >= 1f)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }
                        }

                        // The failsafe cooldown grows only while it is triggered and under 15
                        // seconds. The first update after that clears both the trigger and the
                        // cooldown.
                        failSafe.FailsafeTimer += elapsedTime;

                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15)
                        {
                            failSafe.FailsafeCooldown += elapsedTime;
                        }

                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }

                        DetectCollision();

                        // A piece touching the bottom gets a 0.3-second grace period before it
                        // locks. Updates with a left or right action do not add to pieceHold, so
                        // sliding the piece keeps it free longer.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            if (pieceHold <= 0.3f)
                            {

                                // if we do less than the key delay speed here in Update, it will never get +=
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) || InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (!piece.BottomCollision)
                                    {
                                        pieceHold = 0;
                                    }
                                }

                                else
                                {
                                    pieceHold += elapsedTime;
                                }

                            }

                            else
                            {
                                // When the grace period ends, holdCollision is set and the piece
                                // locks on the next update, through the branch below.
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0;
                            }
                        }

                        else if (piece.BottomCollision && holdCollision || piece.HardBottomCollision)
                        {
                            // This branch reads as (BottomCollision && holdCollision) ||
                            // HardBottomCollision, so a hard drop locks at once without the grace
                            // period. Locking resets the chain and sets setTimer so the next board
                            // step writes the gems and their timers.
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
                            // A piece with nothing under it falls 1/60 of a row per update.
                            piece.positionRow += 0.016666668f;
                        }

                        dropTime += elapsedTime;

                        // One board step. The order matters: pieces are dropped and swaps checked
                        // before newly written gems get timers, and links, failsafe, freeze, score
                        // and bars are processed before ice cracks and animations are decided.
                        if (dropTime > 0.083333336f) // 12 hertz fall rate
                        {
                            DropPieces(); // keeps pieces falling if they are not in position.Y
                            CheckSwap(); // checks for a previous swap that could cause a gem to drop after two pieces get written to a grid

                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }

                            Linkers();// links adjacent gems together to prevent individual gem drop issues

                            pieceToBreak = FailsafePieceToBreak();

                            if (pieceToBreak != -1)
                            {
                                FailsafeBreak(pieceToBreak);
                            }

                            NewFailSafe(); //creates a new fail safe if one does not exist already and one is needed

                            // adds a second of freeze per pieceBroken in the array          
                            ProcessFreeze();

                            // the score the player gains by exploding a piece
                            ProcessScore();

                            ProcessBars();
                            ProcessBiggestExplosion();
                            TrackEnemyTimer();
                            IceExplode();
                            PieceAnimator();

                            // If any animation started, the board waits. dropTime is not reset
                            // here, so the first update after the animation runs the next step at
                            // once.
                            if (animatePiece || animateGem || animateIce1 || animateIce2)
                            {
                                AnimationState = Animation.Piece;

                            }

                            else
                            {
                                bool resetDropTime = true;

                                FindExplosions();

                                // Explosions are resolved one row of falling at a time. While any
                                // exploded group can still drop, gemDropped stays true and no
                                // chain is scored on this step.
                                if (explosionFound)
                                {
                                    gemDropped = false;
                                    Gem(); //sets up an explosion
                                    int numberOfGems = FindMaxValue(); // looks for the highest int in the array to determine number of explosions
                                    DropGem(numberOfGems);

                                    if (!gemDropped)
                                    {
                                        CheckSwap();

                                        // The board has settled after a swap, so this is a chain
                                        // step: the multiplier grows by half each time, giving 1 →
                                        // 1.5 → 2.25 → 3.375, and chain and MaxChain are updated.
                                        if (isSwapped)
                                        {
                                            explosionFound = false;
                                            timerDefault = 0; // reset timer default so that when it reaches 5 you are writing the new gems instead of looping this if statement
                                            chainMult *= 1.5f; // chain multiplier on exploded pieces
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

                                    // Clears the group bookkeeping so the next step numbers the
                                    // explosion groups again from scratch.
                                    gemCounter = 0;
                                    InitializeDropGrid();

                                }

                                // second check for swaps only comes into play when a swap goes into holdPiece
                                if (!explosionFound && isSwapped && holdPiece)
                                {
                                    // Once nothing is exploding, the held gems may be split and
                                    // dropped. The pending check is repeated because splitting can
                                    // expose new explosions.
                                    bool explosionPending = TimerExplosionPending();

                                    if (!explosionPending && !splitHold)
                                    {
                                        HoldGemOnSplit(); //keeps gems falling after swaps                      

                                        if (splitHold)
                                        {
                                            explosionPending = TimerExplosionPending();
                                        }
                                    }

                                    if (!explosionPending)
                                    {
                                        if (!failSafe.FailsafeEnabled && splitHold)
                                        {
                                            // Converts the broken-piece counts into freeze time
                                            // once: the first non-zero entry triggers
                                            // CalculateFreeze, then every count is zeroed.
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

                                            //Master if statement for enemy attacks
                                            if (tierOne && !attackTriggered1)
                                            {
                                                // Only one attack or ice crack is handled per
                                                // settled board, and in this order: first attack,
                                                // second attack, then cracks from moved ice. The
                                                // next piece is spawned only when none of them
                                                // applies. Keeping dropTime unreset lets the step
                                                // run again straight after the attack animation.
                                                AnimationState = Animation.Ice;
                                                attackTriggered1 = true;
                                                FindPosition();
                                                resetDropTime = false;
                                            }

                                            else if (tierTwo && !attackTriggered2)
                                            {
                                                AnimationState = Animation.Ice;
                                                attackTriggered2 = true;
                                                FindPosition2();
                                                resetDropTime = false;
                                            }
                                            else if (checkIceDrop1)
                                            {
                                                // A block moved by a gem drop counts as one crack.
                                                // The next piece is not spawned on this step, and
                                                // holdPiece stays true, so the board is checked
                                                // again on a later step.
                                                breakCounter1++;
                                                checkIceDrop1 = false;
                                                explosionFound = true;
                                                AudioManager.PlayCue("IceCrack");
                                                resetDropTime = false;
                                            }

                                            else if (checkIceDrop2)
                                            {
                                                breakCounter2++;
                                                checkIceDrop2 = false;
                                                explosionFound = true;
                                                AudioManager.PlayCue("IceCrack");
                                                resetDropTime = false;
                                            }

                                            else
                                            {
                                                // No attack is pending, so the game checks for a
                                                // win, then a loss, and if still playing shows the
                                                // chain text and brings in the next piece.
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
                                            // A failsafe piece, when enabled, replaces the normal
                                            // next piece, and the failsafe is then disabled.
                                            piece.MoveFailsafeToCurrent();
                                            holdPiece = false;
                                            failSafe.FailsafeEnabled = false;
                                        }
                                    }
                                }

                                if (resetDropTime)
                                {
                                    dropTime = 0;
                                }
                            }
                        }
                    }

                    // This check follows the block above in the same update, so an attack started
                    // this step also begins falling now.
                    if (AnimationState == Animation.Ice)
                    {
                        // The block falls 5 pixels per update. A landing Y of 240 takes 48
                        // updates.
                        if (iceCounter < endLocation.Y)
                        {
                            iceCounter += 5;
                        }

                        else
                        {
                            // On landing, the gems are reset and rewritten around the new block.
                            // Timers on state-0 cells are cleared, and DropIce lowers the block if
                            // the cells under it are empty.
                            AudioManager.PlayCue("IceCrack");
                            AnimationState = Animation.None;
                            ResetGems();

                            // attackTriggered2 decides which block is stamped, so the second
                            // attack always writes the 4×4 block.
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
                }

                // The base class update runs every frame while the game is not over, whether or
                // not this screen is active.
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Everything below is drawn in one deferred batch, in order, so later draws cover
            // earlier ones.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // NonPremultiplied blending treats the textures' alpha as straight (not
            // premultiplied).
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            #region Draw Background and Grid
            // Draw the background image.
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            // Draw the game board.
            // Positions the grid here.
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);

            // Draw the NextPiceBox.
            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);
            #endregion


            // The piece is drawn before the grid cells and the top strips, so those draw over it.
            piece.Draw(this, gameTime);


            #region Draw Background Wipes
            // draws the background with sections removed to give the highlighted area effect
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0 * 1, 40 * GridWidth, 3 * 8), new Rectangle(500, 0 * 1, 40 * GridWidth, 3 * 8), Color.White);
            // Both strips copy the same texture pixels back to their own places, hiding the part
            // of the piece that has not yet reached the board.
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 40 * GridWidth, 2 * 8), new Rectangle(2 * 8, 0 * 1, 40 * GridWidth, 2 * 8), Color.White);

            #endregion

            #region Draw Grid
            //DRAWS PiECES THAT ARE ON THE GRID

            for (int rows = 0; rows < GridHeight; rows++)
            {
                for (int columns = 0; columns < GridWidth; columns++)
                {
                    // Draws only settled, non-ice cells: values 0 to 8 index pieceTextures. Cells
                    // with a timer of 0 or a gemState other than 0 are skipped here.
                    if (gridSize[rows, columns] != -1 && gridSize[rows, columns] < 9 && timerGrid[rows, columns] != 0 && gemState[rows, columns] == 0)
                    {
                        Vector2 blockPosition = Piece.startingPiecePosition + Piece.GridCoordinates(rows, columns);
                        spriteBatch.Draw(pieceTextures[gridSize[rows, columns]], blockPosition, Color.White);
                    }
                }
            }
            #endregion

            #region Drawing IceTextures

            // Each ice block is drawn as a single texture at its first cell in scan order, which
            // is its top-left corner. After two cracks neither texture is drawn and the explosion
            // animation takes over.
            bool ice1Drawn = false;

            for (int rows = 0; rows < GridHeight && !ice1Drawn; rows++)
            {
                for (int columns = 0; columns < GridWidth; columns++)
                {
                    if (gridSize[rows, columns] == 9 && breakCounter1 == 0)
                    {
                        Vector2 blockPosition = Piece.startingPiecePosition + Piece.GridCoordinates(rows, columns);
                        spriteBatch.Draw(iceAttack1a, blockPosition, Color.White);
                        ice1Drawn = true;
                        break;
                    }

                    else if (gridSize[rows, columns] == 9 && breakCounter1 == 1)
                    {
                        Vector2 blockPosition = Piece.startingPiecePosition + Piece.GridCoordinates(rows, columns);
                        spriteBatch.Draw(iceAttack1b, blockPosition, Color.White);
                        ice1Drawn = true;
                        break;
                    }
                }
            }

            bool ice2Drawn = false;

            for (int rows = 0; rows < GridHeight && !ice2Drawn; rows++)
            {
                for (int columns = 0; columns < GridWidth; columns++)
                {
                    if (gridSize[rows, columns] == 10 && breakCounter2 == 0)
                    {
                        Vector2 blockPosition = Piece.startingPiecePosition + Piece.GridCoordinates(rows, columns);
                        spriteBatch.Draw(iceAttack2a, blockPosition, Color.White);
                        ice2Drawn = true;
                        break;
                    }

                    else if (gridSize[rows, columns] == 10 && breakCounter2 == 1)
                    {
                        Vector2 blockPosition = Piece.startingPiecePosition + Piece.GridCoordinates(rows, columns);
                        spriteBatch.Draw(iceAttack2b, blockPosition, Color.White);
                        ice2Drawn = true;
                        break;
                    }
                }

            }
            #endregion
            GemAnimation(gameTime, spriteBatch);

            // The falling block uses the landing column and the current iceCounter height. The
            // tier flags choose which texture is shown.
            if (AnimationState == Animation.Ice)
            {
                if (tierOne && !tierTwo)
                {
                    spriteBatch.Draw(iceAttack1a, startingAttackPosition + new Vector2(endLocation.X, iceCounter), Color.White);
                }

                if (tierOne && tierTwo && !tierThree)
                {
                    spriteBatch.Draw(iceAttack2a, startingAttackPosition + new Vector2(endLocation.X, iceCounter), Color.White);
                }
            }

            #region Slime Border on Top
            // redraws the top strip of background and grid over the falling attacks

            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0 * 1, 40 * GridWidth, 3 * 8), new Rectangle(500, 0 * 1, 40 * GridWidth, 3 * 8), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 40 * GridWidth, 2 * 8), new Rectangle(2 * 8, 0 * 1, 40 * GridWidth, 2 * 8), Color.White);


            #endregion

            #region ChainString
            // The text size at scale 0.5833, used to center the text.
            Vector2 chainTextSize = Fonts.WinScreenFontWhite.MeasureString(chainAmount) * 0.5833333f;

            // Two black copies, shifted diagonally by one pixel each way, outline the centred
            // white text. For a scaled width of 240, x = (1280 − 240) / 2 = 520.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainTextSize.X) / 2 - 1, 599), Color.Black, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainTextSize.X) / 2 + 1, 601), Color.Black, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - chainTextSize.X) / 2, 600), Color.White, 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
            // A second font drawn at half alpha (128) over the white text.
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280 - chainTextSize.X) / 2, 600), new Color(255, 255, 255, 128), 0, Vector2.Zero, 0.5833333f, SpriteEffects.None, 0);
            #endregion



            // The batch is ended before base.Draw, so anything the base class draws goes on top.
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
