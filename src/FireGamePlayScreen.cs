/*
 * Runs the fire stage of a falling-piece puzzle on top of the shared GamePlayScreen logic. The
 * constructor scales the stage's bar requirements and freeze timers. Each active Update moves the
 * piece, and every twelfth of a second it runs the grid steps: explosions, chains, coal, freeze
 * and score. When the grid settles after a drop and a fire tier is reached, it starts a one-time
 * fire attack. The attack marks random cells in fireAnimationGrid, plays the sprite strip over
 * them, and then turns them into value-8 coal cells. Coal() clears any coal cell next to a cell
 * whose timer entry is 0, and Draw layers the board, the flames and the chain text.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace Acupwnture
{
    /// <summary>
    /// This screen implements the game logic of the fire stage.
    /// </summary>
    public class FireGamePlayScreen : GamePlayScreen
    {
        /// <summary>
        /// Running count of cells that can burn, shared by FindValues1 and FindValues2 as the
        /// highest number written into burnGrid. Update zeroes it before FindValues2 but not before
        /// FindValues1, which relies on it still being 0 from construction.
        /// </summary>
        int counter;

        /// <summary>
        /// Sets the stage's tuning before play starts. Any difficulty other than Easy gets the
        /// harder requirements, and Easy lowers only the third and fourth entries. Both modifiers
        /// then multiply each entry in turn, so with both at 2 the 90 becomes 360. Clearing the two
        /// attack flags allows each fire tier to attack once on this screen.
        /// </summary>
        public FireGamePlayScreen() : base()
        {
            if (MainMenuScreen.difficulty != Difficulty.Easy)
                bars.stageRequirements = new float[] { 30, 30, 90, 50, 30 };
            else if (MainMenuScreen.difficulty == Difficulty.Easy)
                bars.stageRequirements = new float[] { 30, 30, 70, 42, 30 };
            // The difficulty scaling is applied first and the stage scaling second; both are plain
            // multiplications, so the order does not change the result.
            for (int i = 0; i < bars.stageRequirements.Length; i++)
                bars.stageRequirements[i] = bars.stageRequirements[i]*StageData.difficultyModifier;
            for (int i = 0; i < bars.stageRequirements.Length; i++)
                bars.stageRequirements[i] = bars.stageRequirements[i]*StageData.stageModifier;
            // One timer modifier per bar. Each is multiplied by freezeTimerModifier, so a modifier
            // of 0.5 scales 1.5 to 0.75.
            bars.timerModifer = new float[] { 1, 0.75f, 1.5f, 1.25f, .5f };
            for (int i = 0; i < bars.timerModifer.Length; i++)
                bars.timerModifer[i] = bars.timerModifer[i] * StageData.freezeTimerModifier;
            attackTriggered1 = false;
            attackTriggered2 = false;
            InitializeFireGrid();
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // The background is anchored to the bottom-right corner of the viewport, and the grid
            // is centred. For example, a 1280-wide viewport with a 400-wide grid puts the grid at
            // x = 440.
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireBackGround");
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width,
                viewport.Height - backgroundTexture.Height);

            gridTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireGrid");
            gridPosition = new Vector2((viewport.Width - gridTexture.Width) / 2,
                (viewport.Height - gridTexture.Height) / 2);

            nextBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/NextFire");

            fireSpriteSheet = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/FireAttack");

            // The stage textures are loaded before base.LoadContent runs.
            base.LoadContent();
        }

        //Coal gem code///////////////////////////
        private void Coal()
        {
            // Looks for cells whose timerGrid entry is 0 and destroys coal (gridSize 8) in the
            // four cells next to each one. A destroyed cell is set to -1 and gets explosion and
            // smoke particles. The edge checks on k and j keep the neighbour index inside the
            // grid. The outermost loop repeats the whole scan, but a coal cell that has already
            // been cleared is no longer 8, so later passes find nothing new. The middle loop is
            // bounded by GridHeight because j is a row index.
            for(int i = 0; i < GridHeight; i++)
                for(int j = 0; j < GridHeight; j++)
                    for (int k = 0; k < GridWidth; k++)
                    {

                        if (timerGrid[j, k] == 0)
                        {
                            Vector2 explosionPosition;
                            if (k < GridWidth - 1 && gridSize[j, k + 1] == 8)
                            {
                                gridSize[j, k + 1] = -1;
                                explosionPosition = Piece.startingPiecePosition + Piece.GridCoordinates(j, k + 1) ;
                                // Particles are emitted at the cell's grid position shifted by 20
                                // pixels on each axis.
                                explosionPosition += new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionPosition);
                                coalSmoke.AddParticles(explosionPosition);
                            }
                            if (k > 0 && gridSize[j, k - 1] == 8)
                            {
                                gridSize[j, k - 1] = -1;
                                explosionPosition = Piece.startingPiecePosition + Piece.GridCoordinates(j, k - 1) ;
                                explosionPosition += new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionPosition);
                                coalSmoke.AddParticles(explosionPosition);
                            }
                            if (j < GridHeight - 1 && gridSize[j + 1, k] == 8)
                            {
                                gridSize[j + 1, k] = -1;
                                explosionPosition = Piece.startingPiecePosition + Piece.GridCoordinates(j + 1, k) ;
                                explosionPosition += new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionPosition);
                                coalSmoke.AddParticles(explosionPosition);
                            }
                            if (j > 0 && gridSize[j - 1, k] == 8)
                            {
                                gridSize[j - 1, k] = -1;
                                explosionPosition = Piece.startingPiecePosition + Piece.GridCoordinates(j - 1, k);
                                explosionPosition += new Vector2(20, 20);
                                coalExplosion.AddParticles(explosionPosition);
                                coalSmoke.AddParticles(explosionPosition);
                            }
                        }
                    }
        }

        /// <summary>
        /// Chooses the cells burned by the first fire attack. Each non-empty cell with gemState 0
        /// is numbered 1..counter in burnGrid, in row-major order. If there are 4 or fewer such
        /// cells, all of them burn.
        /// </summary>
        private void FindValues1()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0)
                    {
                        counter++;
                        burnGrid[i, j] = counter;
                    }
                }
            }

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
                // Picks 4 distinct cells at random. After each pick, every higher number shifts
                // down by one and counter drops by one, so the numbering stays a gap-free
                // 1..counter. For example, with 6 candidates and a pick of 3, the cells numbered
                // 4, 5 and 6 become 3, 4 and 5, and the next draw is from 1..5. The chosen cell's
                // burnGrid entry is set to 0 so it cannot be chosen again.
                for (int i = 0; i < 4; i++)
                {
                    // Random.Next treats its upper bound as exclusive, so counter + 1 makes
                    // counter itself a possible pick.
                    fireValue = randomizer.Next(1, counter + 1);

                    for (int j = 0; j < GridHeight; j++)
                    {
                        for (int k = 0; k < GridWidth; k++)
                        {
                            if (burnGrid[j, k] == fireValue)
                            {
                                fireAnimationGrid[j, k] = 1;
                                burnGrid[j, k] = 0;
                            }

                            if (burnGrid[j, k] > fireValue)
                                burnGrid[j, k]--;
                        }
                    }

                    counter--;
                }
            }
        }

        /// <summary>
        /// Does the same as FindValues1 for the second fire attack, but with a limit of 8 cells.
        /// Cells that are already coal (value 8) are left out of the numbering. The all-cells
        /// branch below tests only for non-empty cells with gemState 0.
        /// </summary>
        private void FindValues2()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && gridSize[i,j] != 8)
                    {
                        counter++;
                        burnGrid[i, j] = counter;
                    }
                }
            }

            if (counter <= 8)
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
            else if (counter > 8)
            {
                // Eight random draws without repeats, using the same renumbering as FindValues1.
                for (int i = 0; i < 8; i++)
                {
                    fireValue = randomizer.Next(1, counter + 1);

                    for (int j = 0; j < GridHeight; j++)
                    {
                        for (int k = 0; k < GridWidth; k++)
                        {
                            if (burnGrid[j, k] == fireValue)
                            {
                                fireAnimationGrid[j, k] = 1;
                                burnGrid[j, k] = 0;
                            }
                            
                            if (burnGrid[j, k] > fireValue)
                                burnGrid[j, k]--;
                        }
                    }

                    counter--;
                }
            }
        }



        /// <summary>
        /// All of this update runs only while the game is not over, and base.Update is called only
        /// in that case too.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
    bool coveredByOtherScreen)
        {
            if (!gameOver)
            {
                //Bar code/////////////////////////////////////////
                if (barCounter < 15)
                {
                    // The fill cue plays once. The bars then advance through BarRoll once every
                    // fifth update, with barIntervalCounter cycling 0..4. This runs for 15 rolls,
                    // or 75 updates, even when the screen is not active.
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

                if (IsActive)
                {

                    //music code
                    if (!musicQueued)
                    {
                        // Music starts only after 0.2 seconds of active time. The three tracks are
                        // pushed once, and musicQueued stops them from being pushed again.
                        musicTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        if (musicTimer > .2f)
                        {
                            musicQueued = true;
                            AudioManager.PushMusic("FireThree");
                            AudioManager.PushMusic("FireTwo");
                            AudioManager.PushMusic("FireOne");
                            musicTimer = 0;
                        }
                    }


                    // Normal play runs only when no piece or fire animation is in progress. The
                    // fire animation is handled further down in this same update.
                    if (AnimationState == Animation.None)
                    {
                        float totalSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        ConvertFreeze();
                        // While the freeze is active, the enemy timer stops. Each full second of
                        // accumulated time removes one second of freeze. Because second is then
                        // set to 0 rather than reduced by one, any overshoot is dropped; for
                        // example, 1.03 s becomes 0.
                        if (timerFreeze == 0)
                            enemyTimer += totalSeconds;
                        else if (timerFreeze > 0)
                        {
                            second += totalSeconds;
                            if (second >= 1)
                            {
                                timerFreeze--;
                                rollingFreeze--;
                                second = 0;
                            }

                        }
                        failSafe.FailsafeTimer += totalSeconds;
                        // The failsafe cooldown counts up while it is triggered, until it reaches
                        // 15 seconds. The else branch then clears the trigger and the count, and
                        // it also keeps the count at 0 on every update where no cooldown is
                        // running.
                        if (failSafe.TriggerCooldown && failSafe.FailsafeCooldown < 15f)
                            failSafe.FailsafeCooldown += totalSeconds;
                        else
                        {
                            failSafe.TriggerCooldown = false;
                            failSafe.FailsafeCooldown = 0;
                        }

                        DetectCollision();
                        // A soft landing gets a 0.3-second grace period. A left or right input
                        // during that time does not add to the hold, so the player can still slide
                        // the piece. Once the hold passes 0.3 s, the landing is latched in
                        // holdCollision and the piece locks on a later update.
                        if (piece.BottomCollision && !holdCollision && !piece.HardBottomCollision)
                        {
                            if (pieceHold <= .3f)
                            {
                                if (InputManager.IsActionTriggered(InputManager.Action.PieceRight) ||
                                    InputManager.IsActionTriggered(InputManager.Action.PieceLeft))
                                {
                                    if (!piece.BottomCollision)
                                        pieceHold = 0;
                                }
                                else
                                    pieceHold += totalSeconds;
                            }
                            else if (pieceHold > .3f)
                            {
                                AudioManager.PlayCue("BottomCollision");
                                holdCollision = true;
                                pieceHold = 0;
                            }
                        }
                        else if ((piece.BottomCollision && holdCollision) || piece.HardBottomCollision)
                        {
                            // The piece locks when a latched landing is confirmed or on a hard
                            // drop. A new drop begins a new chain, so the multiplier returns to 1.
                            // setTimer delays WriteGemsToGrid and ResetTimer until the next grid
                            // tick.
                            setTimer = true;
                            chainMult = 1;
                            chain = 0;
                            WritePieceToGrid();
                            splitHold = false;
                            HoldGemOnSplit();

                            //Here so the piece still exist after drop for collision purpose
                            holdPiece = true;

                            holdCollision = false;

                            piece.HardBottomCollision = false;
                        }
                        else
                        {
                            //Piece drop by timer interval
                            piece.positionRow += 1f / 60f;
                        }

                        //Gem Animation
                        dropTime += totalSeconds;

                        // The grid steps run at about 12 per second. The order matters: pieces
                        // drop and swap, newly locked gems get their timers, and then linkers,
                        // coal, the failsafe, freeze, score and bars are processed before
                        // explosions are looked for.
                        if (dropTime > 1f / 12f)
                        {
                            DropPieces();
                            CheckSwap();

                            if (setTimer)
                            {
                                WriteGemsToGrid();
                                ResetTimer();
                                setTimer = false;
                            }

                            Linkers();
                            Coal();

                            pieceToBreak = FailsafePieceToBreak();
                            if (pieceToBreak != -1)
                                FailsafeBreak(pieceToBreak);

                            NewFailSafe();
                            ProcessFreeze();
                            ProcessScore();
                            ProcessBars();
                            ProcessBiggestExplosion();
                            TrackEnemyTimer();
                            PieceAnimator();

                            // While a piece or gem animation plays, the state changes to Piece and
                            // explosion handling waits for a later tick.
                            if (animatePiece || animateGem)
                                AnimationState = Animation.Piece;
                            else
                            {
                                FindExplosions();

                                if (explosionFound)
                                {
                                    gemDropped = false;
                                    Gem();
                                    DropGem(FindMaxValue());

                                    // When no gem had to fall and a swap occurred, the explosion
                                    // counts as one more link in the chain. Each link multiplies
                                    // chainMult by 1.5, so after a drop the first link gives 1.5
                                    // and the second gives 2.25. MaxChain keeps the longest chain
                                    // seen.
                                    if (!gemDropped)
                                    {
                                        CheckSwap();

                                        if (isSwapped)
                                        {
                                            explosionFound = false;
                                            timerDefault = 0;
                                            chainMult *= 1.5f;
                                            chain++;
                                            if (chain > MaxChain)
                                                MaxChain = chain;
                                            WriteGemsToGrid();
                                            ResetTimer();
                                            timerDefault = 5;

                                        }
                                    }

                                    gemCounter = 0;
                                    InitializeDropGrid();
                                }

                                bool attackStarted = false;

                                // Decides whether the board has settled after a drop. Any cell
                                // with a timerGrid entry of 0 counts as a running timer and stops
                                // the next piece. HoldGemOnSplit is given one chance to set
                                // splitHold, and the grid is scanned again if it does.
                                if (!explosionFound && isSwapped && holdPiece)
                                {
                                    bool timerRunning = false;
                                    for (int i = 0; i < GridHeight; i++)
                                        for (int j = 0; j < GridWidth; j++)
                                            if (timerGrid[i, j] == 0)
                                                timerRunning = true;


                                    if (!timerRunning && !splitHold)
                                    {
                                        HoldGemOnSplit();

                                        if (splitHold)
                                        {
                                            for (int i = 0; i < GridHeight; i++)
                                                for (int j = 0; j < GridWidth; j++)
                                                    if (timerGrid[i, j] == 0)
                                                        timerRunning = true;
                                        }
                                    }

                                    if (!timerRunning)
                                    {
                                        if (!failSafe.FailsafeEnabled && splitHold)
                                        {
                                            // Freeze time is added once, from the first nonzero
                                            // entry in piecesBroken, and then every entry is
                                            // cleared so the same breaks are not counted again.
                                            for (int i = 0; i < piecesBroken.Length; i++)
                                                if (piecesBroken[i] > 0)
                                                {
                                                    freeze = CalculateFreeze();
                                                    timerFreeze += freeze;
                                                    freeze = 0;
                                                    for (int j = 0; j < piecesBroken.Length; j++)
                                                        piecesBroken[j] = 0;
                                                    break;
                                                }

                                            // The tier-one attack is tried before tier two. Each
                                            // attack fires only once, and starting one sends this
                                            // update into the Fire branch below. Only when neither
                                            // attack starts is the win or loss checked and the
                                            // next piece brought into play.
                                            if (tierOne && !attackTriggered1)
                                            {
                                                AnimationState = Animation.Fire;
                                                attackTriggered1 = true;
                                                FindValues1();
                                                attackStarted = true;
                                            }
                                            else if (tierTwo && !attackTriggered2)
                                            {
                                                AnimationState = Animation.Fire;
                                                attackTriggered2 = true;
                                                counter = 0;
                                                FindValues2();
                                                attackStarted = true;
                                            }
                                            else
                                            {
                                                WinCondition();
                                                if (!winCondition)
                                                    GameOver();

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
                                            // When the failsafe is enabled, its piece becomes the
                                            // current one, and the freeze, attack and win steps
                                            // are skipped for this drop.
                                            piece.MoveFailsafeToCurrent();
                                            holdPiece = false;
                                            failSafe.FailsafeEnabled = false;
                                        }
                                    }
                                }

                                // dropTime is left as it is when an attack starts. When the fire
                                // animation ends and the state returns to None, the grid tick then
                                // runs on the very next update.
                                if (!attackStarted)
                                    dropTime = 0.0f;
                            }
                        }
                    }
                    if (AnimationState == Animation.Fire)
                    {
                        // Plays the fire animation one frame per fireInterval milliseconds. The
                        // cue plays once per attack, and firePlayed is cleared when the attack
                        // ends so the next attack plays it again.
                        if (!firePlayed)
                        {
                            AudioManager.PlayCue("FireSound");
                            firePlayed = true;
                        }
                        
                        fireTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (fireTimer > fireInterval)
                        {
                            currentFrame += 1;

                            // After the last frame, every burned cell becomes coal (value 8),
                            // fireAnimationGrid is reset through InitializeFireGrid, and normal
                            // play resumes.
                            if (currentFrame > fireFrameCount - 1)
                            {
                                AnimationState = Animation.None;

                                //assigns the 1s as 8s 
                                for (int i = 0; i < GridHeight; i++)
                                    for (int j = 0; j < GridWidth; j++)
                                        if (fireAnimationGrid[i, j] == 1)
                                            gridSize[i, j] = 8;

                                InitializeFireGrid();

                                currentFrame = 0;

                                firePlayed = false;
                            }

                            fireTimer = 0;
                        }

                        // From frame 6 until the animation ends, the burned cells are shown as
                        // empty. At the end they come back as coal.
                        for (int i = 0; i < GridHeight; i++)
                            for (int j = 0; j < GridWidth; j++)
                                if (currentFrame >= 6 && AnimationState == Animation.Fire && fireAnimationGrid[i, j] == 1)
                                    gridSize[i, j] = -1;

                        // Selects column currentFrame from a horizontal sprite strip. This runs
                        // after any reset, so it points at frame 0 once an attack has ended.
                        sourceRect = new Rectangle(currentFrame * spriteWidth, 0,
                                                                spriteWidth, spriteHeight);
                    }
                }
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }



        /// <summary>
        /// Draws the stage, the pieces, the fire attack and the chain text.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            // Sprites are drawn in the order they are submitted, so later calls paint over earlier
            // ones. NonPremultiplied blending lets the alpha-128 colour below act as plain 50%
            // transparency.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            //Draws background first
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            //Draws the grid in the center of the screen
            spriteBatch.Draw(gridTexture, gridPosition, Color.White);

            spriteBatch.Draw(nextBoxTexture, nextBoxPosition, Color.White);
            

            piece.Draw(this, gameTime);

            // Repaints a strip of the background, and the grid's top edge taken from x = 16 of its
            // texture, over whatever part of the falling piece lies in that area. The same repaint
            // runs again after the flames.
            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            //For drawing pieces that don't have a timer
            for (int i = 0; i < GridHeight; i++)
                for (int j = 0; j < GridWidth; j++)
                    if (gridSize[i, j] != -1 && gemState[i, j] == 0 && timerGrid[i, j] != 0)
                    {
                        spriteBatch.Draw(pieceTextures[gridSize[i, j]], Piece.startingPiecePosition + Piece.GridCoordinates(i, j), Color.White);
                    }

            GemAnimation(gameTime, spriteBatch);

            if (AnimationState == Animation.Fire)
            {
                //draws the explosion animation
                for (int i = 0; i < GridHeight; i++)
                    for (int j = 0; j < GridWidth; j++)
                        if (fireAnimationGrid[i, j] == 1)
                        {
                            Vector2 temp = Piece.startingPiecePosition + Piece.GridCoordinates(i, j);

                            // Each flame frame is drawn at the cell's top-left corner at the full
                            // sprite size.
                            destRect = (new Rectangle((int)temp.X,
                                (int)temp.Y, spriteWidth, spriteHeight));

                            spriteBatch.Draw(fireSpriteSheet, destRect,
                                sourceRect, Color.White);
                        }
            }


            spriteBatch.Draw(backgroundTexture, new Rectangle(500, 0, 280, 24), new Rectangle(500, 0, 280, 24), Color.White);
            spriteBatch.Draw(gridTexture, new Rectangle(500, 24, 280, 16), new Rectangle(16, 0, 280, 16), Color.White);

            // The chain text is scaled to 0.5833 and centred on a 1280-wide screen. A measured
            // width of 240 scales to 140, which gives x = 570. Two black copies offset by one
            // pixel diagonally give it an outline, then the white text is drawn, and a
            // half-transparent pass of the second font is drawn over it.
            Vector2 size1 = 0.5833333333f * (Fonts.WinScreenFontWhite.MeasureString(chainAmount));
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size1.X) / 2 - 1, 599),
                Color.Black, 0, Vector2.Zero, 0.5833333333f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size1.X) / 2 + 1, 601),
                Color.Black, 0, Vector2.Zero, 0.5833333333f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, chainAmount, new Vector2((1280 - size1.X) / 2, 600),
                Color.White, 0, Vector2.Zero, 0.5833333333f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(Fonts.WinScreenFont, chainAmount, new Vector2((1280 - size1.X) / 2, 600),
                new Color(255, 255, 255, 128), 0, Vector2.Zero, 0.5833333333f, SpriteEffects.None, 0.0f);

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
