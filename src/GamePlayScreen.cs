/*
 * Runs one falling-block board of 17 rows by 7 columns. A piece laid out in a 3×3 frame is moved
 * by HandleInput and written into gridSize. Same-element 2×2 squares become gems with countdowns
 * in the static timerGrid, and cells whose countdown reaches 0 explode, add to the score, fill the
 * five element bars and are cleared by FindExplosions when the explosion animation ends. gridSize,
 * gemState, timerGrid and gemDropGrid are parallel arrays indexed [row, column] that the grid
 * methods read and change in place, so the order in which callers run settling, gem labelling,
 * chain linking, the Process tallies and FindExplosions decides what each frame sees. Update
 * advances animation, particle, sheen, coin and controller state, Draw renders the HUD and
 * particles in three sprite batches, and GemAnimation draws gem tiles from neighbour flags that
 * the Check helpers set. Many fields and textures are static, so every instance shares them.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace Acupwnture
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public class GamePlayScreen : GameScreen
    {
        #region Fields   

        /// <summary>
        /// One sixtieth of a row. The soft and hard drops in HandleInput advance piece.positionRow
        /// by this step between collision checks, so a hard drop across 6 empty rows takes about
        /// 360 steps.
        /// </summary>
        const float TimerIncrement = 1.0f / 60.0f;
                
        /// <summary>
        /// Set once a pause screen has been pushed for a disconnected controller, so Update does
        /// not push another one every frame; it is cleared as soon as that controller reports
        /// connected again.
        /// </summary>
        protected bool onepause = false;
        /// <summary>
        /// Raised by Update when the controller at SplashScreen.playerIndex is not connected. It is
        /// cleared when the pause screen for it is pushed, or when the player pauses by hand.
        /// </summary>
        protected bool disconnectedController = false;
        protected bool musicQueued = false;
        protected float musicTimer = 0;
        protected bool winCondition = false;
        protected bool firePlayed = false;
        protected bool lightningPlayed = false;
        protected bool treePlayed = false;
        protected bool sandPlayed = false;
        protected bool elementFillPlayed = false;

        /// <summary>
        /// Vertical rise of the failsafe coin in pixels. Update adds 20 per call while the failsafe
        /// is enabled until the value passes 620, so it stops at 640. Draw places the coin at y =
        /// 589 minus this value, and a value of 0 hides it.
        /// </summary>
        private float coinSpinCounter = 0, coinSpinTimer;
        
        protected FireExplosionParticleSystem fireExplosion;
        protected WaterExplosionParticleSystem waterExplosion;
        protected WoodExplosionParticleSystem woodExplosion;
        protected MetalExplosionParticleSystem metalExplosion;
        protected EarthExplosionParticleSystem earthExplosion;

        protected FireSmoke fireSmoke;
        protected WaterSmoke waterSmoke;
        protected WoodSmoke woodSmoke;
        protected MetalSmoke metalSmoke;
        protected EarthSmoke earthSmoke;

        protected IceExplosionParticleSystem iceExplosion;
        protected CoalExplosionParticleSystem coalExplosion;
        protected CoalSmoke coalSmoke;
        
        /// <summary>
        /// Latches the single GemExplode call per explosion animation, so particles are spawned
        /// once rather than on every Update; Update clears it when the animation ends.
        /// </summary>
        protected bool exploded = false;

        protected int barCounter = 0, barIntervalCounter = 0;

        public float failsafeModifier;
        public static bool spacePiece;

        //animation booleans  
        protected bool animateIce1 = false;
        protected bool animateIce2 = false;
        protected bool animateIce3 = false;
        protected bool animateIce4 = false;
        protected bool animateIce5 = false;
        protected bool animateIce6 = false;
        protected bool animateFire = false;

        #region Fire Player/Enemy Animations

        protected Texture2D fireSpriteSheet;
        protected int fireCounter = 0, fireValue = 0;
        /// <summary>
        /// Milliseconds per fire frame, about 15 frames a second, so the 12 frames take roughly 0.8
        /// s.
        /// </summary>
        protected float fireInterval = 66.6667f;
        protected float fireFrameCount = 12, fireTimer = 0;
        protected int fireCurrentFrame = 0;
        /// <summary>
        /// These per-cell grids are sized from the static GridHeight and GridWidth when the
        /// instance is created, and they use the same [row, column] indexing as gridSize.
        /// </summary>
        protected int[,] fireAnimationGrid = new int[GridHeight, GridWidth];
        protected int[,] burnGrid = new int[GridHeight, GridWidth];

        #endregion

        #region Lightning Animations

        protected Texture2D lightningSpriteSheet;
        /// <summary>
        /// At 62.5 ms per frame the animation runs at 16 frames a second, so the 22 lightning
        /// frames last 1.375 s.
        /// </summary>
        protected float lightningInterval = 62.5f;
        protected int lightningFrameCount = 22;
        protected float lightningTimer = 0;
        protected float lightningDurationTimer = 0;
        protected bool lightningOn = false;
        protected int lightningCurrentFrame = 0;
        protected bool animationCalled = false;
        protected int[,] lightningGrid = new int[GridHeight, GridWidth];
        protected int rowCounter = 0, pieceIncrement = 0;

        #endregion

        #region Sand Animations

        /// <summary>
        /// At 100 ms per frame over 10 frames, one sand cycle lasts one second.
        /// </summary>
        protected float sandInterval = 100;
        protected float sandFrameCount = 10;
        protected bool sandOn = false;
        protected float sandDurationTimer = 0;
        protected float sandTimer = 0;        
        protected int sandCurrentFrame = 0;

        #endregion

        #region Ice Animations

        protected Texture2D iceAttack1a;
        protected Texture2D iceAttack1b;
        protected Texture2D iceAttack1c;
        protected Texture2D iceAttack2a;
        protected Texture2D iceAttack2b;
        protected Texture2D iceAttack2c;
        protected readonly Vector2 startingAttackPosition = new Vector2(500, 0);
        protected Vector2 endLocation = new Vector2(0, 0);

        protected int attackLocation1 = 0, attackLocation2 = 0;
        protected int breakCounter1 = 0, breakCounter2 = 0, iceCounter = 0;
        protected bool checkIceDrop1 = false, checkIceDrop2 = false;

        #endregion

        #region Wood Animations

        protected Texture2D woodSpriteSheet1;
        protected Texture2D woodSpriteSheet2;
        /// <summary>
        /// At 62.5 ms per frame, the 15-frame sheet runs about 0.94 s and the 23-frame sheet about
        /// 1.44 s.
        /// </summary>
        protected float woodInterval = 62.5f;
        protected int woodFrameCount = 15;
        protected int woodFrameCount2 = 23;
        protected float woodTimer = 0;
        protected float woodDurationTimer = 0;
        protected bool woodOn = false;
        protected int woodCurrentFrame = 0;
        protected int woodSpriteHeight1 = 178, woodSpriteWidth1 = 138, woodSpriteHeight2 = 267, woodSpriteWidth2 = 257;
        protected Rectangle woodSourceRect;
        /// <summary>
        /// Draw skips the sheen on any cell whose entry here is 1; InitializeWoodGrid zeroes the
        /// whole grid.
        /// </summary>
        protected int[,] woodGrid = new int[GridHeight, GridWidth];

        #endregion

        #region Character Attack System Stuff

        public bool barRoll = false;
        protected bool randomized = false;
        /// <summary>
        /// Created once in the constructor and reused, so successive AttackSequence calls draw from
        /// one sequence.
        /// </summary>
        protected Random randomizer;
        /// <summary>
        /// Holds 0 or 1 after AttackSequence.
        /// </summary>
        protected int firstAttack;

        protected int currentFrame;
        protected Rectangle sourceRect;
        protected Rectangle destRect;
            
            public bool attackTriggered1 = false;
            public bool attackTriggered2 = false;
            public bool attackTriggered3 = false;

        #endregion

        #region Background Variables

        protected int spriteWidth = 40;
        protected int spriteHeight = 40;

        protected Texture2D gridTexture;
        protected Vector2 gridPosition;
        protected Texture2D backgroundTexture;
        protected Vector2 backgroundPosition;

        #endregion

        #region Score and Player Variables

        //deal with multipliers
        protected int timerDefault = 5;
        /// <summary>
        /// Frames the current left or right hold has run since its last move. A fresh press sets it
        /// to 5, so the first held frame reaches 6 and moves at once; see HandleInput for the full
        /// repeat timing.
        /// </summary>
        private int counter = 5;
        /// <summary>
        /// Counts the moves made in the current hold: 0 before the first move, 1 during the long
        /// pause before auto-repeat, and 2 or more while repeating every 6 frames.
        /// </summary>
        private int framesPressed = 0;

        /// <summary>
        /// True when CheckSwap finds no loose cell with an empty cell below it, meaning the board
        /// has settled. Gems are formed, and the hard-drop landing sound is played, only in that
        /// state.
        /// </summary>
        protected bool isSwapped = true;
        /// <summary>
        /// While this is false, HoldGemOnSplit keeps timerDefault at 6 until nothing can fall; it
        /// then restores 5 and sets this back to true.
        /// </summary>
        protected bool splitHold = true;

        //Drop things
        protected float dropTime = 0;

        //Scoring things
        protected float chainMult;
        /// <summary>
        /// Label chosen by ChainAmount from chainMult; it stays empty for the first two multiplier
        /// steps.
        /// </summary>
        protected string chainAmount = "";
        protected float score = 0;
        private Texture2D scoreBoardTexture;
        private Vector2 scoreBoardPosition;
        private Vector2 scorePosition;
        /// <summary>
        /// Score as text, zero-padded by ProcessScore to at least seven characters, so a score of
        /// 1200 is shown as 0001200.
        /// </summary>
        protected string sScore = "0000000";
        private float gameTimer = 0;
        /// <summary>
        /// Largest single-element tally that ProcessBiggestExplosion has seen;
        /// biggestExplosionElement holds the element index from 0 to 4 that produced it.
        /// </summary>
        private int biggestExplosion = 0;
        private int biggestExplosionElement = 0;

        /// <summary>
        /// Per-element scratch tallies for ProcessBiggestExplosion, cleared at the end of each
        /// call.
        /// </summary>
        protected int[] pieceExplosionCounter;
        protected int chain = 0;
        private int maxChain = 0;
        protected float scale = 0;

        protected bool setTimer = false;

        /// <summary>
        /// Board contents by [row, column]. -1 is empty and 0–4 are the five elements in the order
        /// given above barPercentageFull. 6 is the cell that FailsafePieceToBreak and
        /// WritePieceToGrid look for, and higher values hold special cells such as the ice and
        /// fire-special states compared elsewhere.
        /// </summary>
        protected int[,] gridSize = new int[GridHeight, GridWidth];
        /// <summary>
        /// 1 marks a cell that belongs to a gem (a same-element 2×2 square or larger) and 0 marks a
        /// loose cell. Only loose cells fall in DropPieces; gems move as whole units in DropGem.
        /// </summary>
        protected int[,] gemState = new int[GridHeight, GridWidth];
        /// <summary>
        /// Labels written by Gem. Cells of one connected gem share a number from 1 up, and 0 means
        /// unlabelled; DropGem walks the labels to move each gem.
        /// </summary>
        protected int[,] gemDropGrid = new int[GridHeight, GridWidth];
        /// <summary>
        /// Set by FindExplosions when at least one cell was cleared. While it is set, CheckSwap
        /// forms no new gems.
        /// </summary>
        protected bool explosionFound = false;
        protected bool gemDropped = false;
        protected bool holdPiece = false;
        /// <summary>
        /// Last label handed out by Gem. Gem only increments it and never resets it, so labels
        /// continue from the previous call unless a caller sets it back to 0.
        /// </summary>
        protected int gemCounter = 0;
        
        /// <summary>
        /// Neighbour flags for the gem tile being drawn. The Check helpers set them true for
        /// same-value gem neighbours, DrawGemToGridCenter reads them, and GemAnimation clears all
        /// eight before each cell.
        /// </summary>
        protected bool leftUpper = false;
        protected bool centerUpper = false;
        protected bool rightUpper = false;
        protected bool left = false;
        protected bool right = false;
        protected bool leftLower = false;
        protected bool centerLower = false;
        protected bool rightLower = false;

        /// <summary>
        /// Gem tile textures indexed [element 0–4, tile 0–14]. The tile index comes from
        /// DrawGemToGridCenter, and gemDrawA holds the matching overlays whose alpha pulses with
        /// the countdown.
        /// </summary>
        public static Texture2D[,] gemDraw;
        public static Texture2D[,] gemDrawA;

        /// <summary>
        /// The falling piece. States 0–3 are rotations, WritePieceToGrid sets 4 once the piece is
        /// on the board, and positionRow stays fractional while the piece falls.
        /// </summary>
        protected Piece piece;

        /// <summary>
        /// Ten frames of the loose-piece explosion sheet at pieceInterval milliseconds each, about
        /// 0.67 s in total.
        /// </summary>
        protected int pieceFrameCounter = 10;
        protected float pieceInterval = 66.6667f;
        public static Texture2D[] pieceTextures;
        public static Texture2D[] pieceAnimations;
        protected float pieceTimer = 0;
        protected int pieceCurrentFrame = 0;
        protected bool animatePiece = false;
        protected bool animateGem = false;
        protected int pieceSpriteHeight = 40;
        protected int pieceSpriteWidth = 40;
        protected Rectangle pieceSourceRect;
        protected Rectangle pieceDestRect;

        /// <summary>
        /// Nineteen sheen frames: about 0.32 s at the 16.67 ms interval, or 0.95 s when
        /// challengeFive raises the interval to 50 ms.
        /// </summary>
        protected int sheenFrameCounter = 19;

        public static Texture2D[] pieceSheens;
        protected float sheenInterval = 16.666666f;
        protected float sheenTimer = 0; 
        protected float sheenCountTimer = 0;
        protected int sheenCurrentFrame = 0;
        protected int sheenSpriteHeight = 40;
        protected int sheenSpriteWidth = 40;
        protected Rectangle sheenSourceRect;
        protected Rectangle sheenDestRect;

        /// <summary>
        /// Ten coin frames. The frame advances each time more than 50 ms of update time has built
        /// up while the coin rises.
        /// </summary>
        private float coinSpinFrameCounter = 10;
        private float coinSpinInterval = 50f;
        private int coinSpinSpriteHeight = 40;
        private int coinSpinSpriteWidth = 40;
        private Texture2D coinSpin;     
        private int coinSpinCurrentFrame = 0;
        private Rectangle coinSpinSourceRect;
        private Rectangle coinSpinDestRect;

        /// <summary>
        /// While this is not None, HandleInput ignores every piece control and gameTimer stops.
        /// Animation.Piece also turns on particle updates, exploding-piece frames and the particle
        /// draw batches.
        /// </summary>
        public static Animation AnimationState = Animation.None; //you can use this to turn on and off piece animations
        public PlayerBars bars;
        public static Texture2D[] playerBars;
        protected int breakCounterMax = 0;

        /// <summary>
        /// These are static and writable, but every array sized from them is created at type or
        /// instance initialization, so changing them later does not resize existing grids.
        /// GemAnimation also uses the literals 16 and 6 for the last row and column.
        /// </summary>
        public static int GridHeight = 17;
        public static int GridWidth = 7;
        /// <summary>
        /// Countdown per cell, shared through a static field. -1 means no countdown, a positive
        /// value drops by one per IncrementTimer call, and 0 marks the cell to explode.
        /// </summary>
        public static int[,] timerGrid = new int[GridHeight, GridWidth];
        /// <summary>
        /// Set by GameOver when row 0 fills, when the centre cell of row 1 fills, or when the third
        /// enemy tier completes.
        /// </summary>
        public static bool gameOver = false;

        #region win/lose conditions
        //0-fire, 1-metal, 2-stone, 3-water, 4-wood
        protected float[] barPercentageFull = new float[5];
        #endregion
        
        private Texture2D barBackgroundTexture;
        private Vector2 barBackgroundPosition;

        public Texture2D[] barTextures;
        private Texture2D playerBarBox;

        /// <summary>
        /// Alpha of the top silver dial layer. Draw drops it to 0 once tierOneScale reaches 120,
        /// and only the TopAlpha setter can raise it again.
        /// </summary>
        private byte topAlpha = 255; 

        /// <summary>
        /// Read by TrackEnemyTimer and Draw to fill the three enemy tiers: 60 units per tier on
        /// difficulties other than Easy, and 80 units on Easy.
        /// </summary>
        public float enemyTimer = 0;
        private Vector2 enemyBackgroundPosition;
        private Texture2D topFillEnemyBar;
        private Texture2D leftFillEnemyBar;
        private Texture2D rightFillEnemyBar;
        private Texture2D topSilverEnemyBar;
        private Texture2D leftSilverEnemyBar;
        private Texture2D rightSilverEnemyBar;
        private Texture2D challengeEnemyBar;
        private Texture2D enemyBarOverlay;

        protected Texture2D nextBoxTexture;
        protected Vector2 nextBoxPosition;
        private string nextString = "Next";

        /// <summary>
        /// Latched true by TrackEnemyTimer as each tier completes; a true tierThree ends the game
        /// in GameOver.
        /// </summary>
        protected bool tierOne = false, tierTwo = false, tierThree = false;
        private float tierOneScale = 0, tierTwoScale = 0, tierThreeScale = 0;

        #region Freeze Timers

        protected int freeze = 0;
        /// <summary>
        /// Target that ConvertFreeze counts rollingFreeze up to. CalculateFreeze declares a local
        /// with the same name and returns it without writing this field.
        /// </summary>
        protected int timerFreeze = 0;

        #endregion

        #region Failsafe Stuff
        
        private Texture2D lockBoxTexture;
        private Texture2D lockBoxTextureWhite;
        private Vector2 lockBoxPosition;
        /// <summary>
        /// Per-element progress towards bars.stageRequirements, raised by ProcessBars (with a cap)
        /// and by BarRoll. WinCondition needs every entry to equal its requirement.
        /// </summary>
        public float[] pieceCounter;
        /// <summary>
        /// Per-element weighted count of broken cells, gathered by ProcessFreeze and scaled in
        /// place by CalculateFreeze.
        /// </summary>
        protected float[] piecesBroken = new float[5];
        protected float second = 0;
        /// <summary>
        /// Freeze count shown as three digits in the lock box. It climbs by one every second
        /// ConvertFreeze call until it reaches timerFreeze.
        /// </summary>
        protected int rollingFreeze = 0;
        /// <summary>
        /// Call counter for ConvertFreeze's two-call step.
        /// </summary>
        protected int freezeCounter = 0;

        /// <summary>
        /// Holds the failsafe charge count, timer, cooldown and enabled state used by HandleInput,
        /// Update and NewFailSafe; the constructor starts it with one charge.
        /// </summary>
        protected FailSafe failSafe;
        private Texture2D failsafeTexture, failsafeTextureWhite;
        private Vector2 failsafePosition;
        /// <summary>
        /// Value that the score, bar, freeze and biggest-explosion tallies skip, so cells of this
        /// value are not counted when they clear.
        /// </summary>
        protected int pieceToBreak = 0;
        protected bool holdCollision = false;
        protected float pieceHold = 0;
        #endregion
        #endregion
        #endregion

        #region Reinitialization Method

        /// <summary>
        /// Resets the fire, lightning, sand, ice and wood effect state and their grids. It leaves
        /// the score, the bars and the ordinary element cells of the board unchanged.
        /// </summary>
        public void ReinitializeEndless()
        {
             // One-shot flags, timers and frame counters go back to their starting values.
             musicQueued = false;  
             winCondition = false;
             
             fireCounter = 0;  
             fireValue = 0;
             fireTimer = 0;  
             firePlayed = false;
             fireCurrentFrame = 0;
             
             lightningTimer = 0;
             lightningDurationTimer = 0;  
             lightningOn = false; 
             lightningCurrentFrame = 0;
             lightningPlayed = false;
             animationCalled = false;
             rowCounter = 0;
             pieceIncrement = 0;

             sandOn = false;
             sandDurationTimer = 0;
             sandTimer = 0;      
             sandCurrentFrame = 0; 
             sandPlayed = false;

            endLocation = new Vector2(0, 0);
            breakCounter1 = 0;
            breakCounter2 = 0; 
            iceCounter = 0;
            checkIceDrop1 = false;
            checkIceDrop2 = false;
            
             woodTimer = 0;
             woodDurationTimer = 0;
             woodOn = false;
             woodCurrentFrame = 0;
             // Only the X of the wood source rectangle is reset, which returns it to the first
             // frame column.
             woodSourceRect.X = 0;
             treePlayed = false;

            InitializeFireGrid();
            InitializeLightningGrid();
            InitializeWoodGrid();

            // One pass over the board deals with the special cells left by effects.
            for(int i = 0; i < GridHeight; i++)
            {
                for(int j = 0; j < GridWidth; j++)
                {
                    // A cell holding 7 gets a zero countdown, so the next FindExplosions removes
                    // it.
                    if(gridSize[i,j] == 7)
                    {
                        timerGrid[i,j] = 0;
                    }
                    // Fire-special cells are emptied outright.
                    if(gridSize[i,j] == (int)ElementState.FireSpecial)
                    {
                        gridSize[i,j] = -1;
                    }
                    // Ice1 and Ice2 cells are emptied and taken out of gem state; the other ice
                    // types stay on the board.
                    if(gridSize[i,j] == (int)ElementState.Ice1 || gridSize[i,j] == (int)ElementState.Ice2)
                    {
                        gridSize[i, j] = -1;
                        gemState[i, j] = 0;
                    }
                }
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Plain accessors. chainMult is the multiplier applied by ProcessScore, ProcessBars and
        /// ProcessFreeze, and ChainAmount maps its powers of 1.5 to chain labels.
        /// </summary>
        public float ChainMult
        {
            get { return chainMult; }
            set { chainMult = value; }
        }

        public float Score
        {
            get { return score; }
            set { score = value; }
        }

        public float GameTimer
        {
            get { return gameTimer; }
            set { gameTimer = value; }
        }

        public int BiggestExplosion
        {
            get { return biggestExplosion; }
            set { biggestExplosion = value; }
        }

        public int BiggestExplosionElement
        {
            get { return biggestExplosionElement; }
            set { biggestExplosionElement = value; }
        }

        public int MaxChain
        {
            get { return maxChain; }
            set { maxChain = value; }
        }

        public float EnemyTimer
        {
            get { return enemyTimer; }
            set { enemyTimer = value; }
        }

        public byte TopAlpha
        {
            get { return topAlpha; }
            set { topAlpha = value; }
        }

        public bool TierOne
        {
            get { return tierOne; }
            set { tierOne = value; }
        }

        public bool TierTwo
        {
            get { return tierTwo; }
            set { tierTwo = value; }
        }

        public bool TierThree
        {
            get { return tierThree; }
            set { tierThree = value; }
        }

        public float TierOneScale
        {
            get { return tierOneScale; }
            set { tierOneScale = value; }
        }

        public float TierTwoScale
        {
            get { return tierTwoScale; }
            set { tierTwoScale = value; }
        }

        public float TierThreeScale
        {
            get { return tierThreeScale; }
            set { tierThreeScale = value; }
        }

        /// <summary>
        /// The particle systems are sized per effect (32, 16, 9 and 14). The static gameOver,
        /// spacePiece, AnimationState and timerGrid are reset here because they outlive a single
        /// screen.
        /// </summary>
        public GamePlayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            onepause = false;
            disconnectedController = false;
            musicQueued = false;
            musicTimer = 0;
        
            // Each system is built and initialized here, but its texture and origin are assigned
            // only later, in LoadContent.
            fireExplosion = new FireExplosionParticleSystem(32);
            fireExplosion.Initialize();
            waterExplosion = new WaterExplosionParticleSystem(32);
            waterExplosion.Initialize();
            woodExplosion = new WoodExplosionParticleSystem(32);
            woodExplosion.Initialize();
            metalExplosion = new MetalExplosionParticleSystem(32);
            metalExplosion.Initialize();
            earthExplosion = new EarthExplosionParticleSystem(32);
            earthExplosion.Initialize();
            iceExplosion = new IceExplosionParticleSystem(9);
            iceExplosion.Initialize();
            coalExplosion = new CoalExplosionParticleSystem(16);
            coalExplosion.Initialize();

            fireSmoke = new FireSmoke(14);
            fireSmoke.Initialize();
            waterSmoke = new WaterSmoke(14);
            waterSmoke.Initialize();
            woodSmoke = new WoodSmoke(14);
            woodSmoke.Initialize();
            metalSmoke = new MetalSmoke(14);
            metalSmoke.Initialize();
            earthSmoke = new EarthSmoke(14);
            earthSmoke.Initialize();
            coalSmoke = new CoalSmoke(14);
            coalSmoke.Initialize();

            exploded = false;
            animateIce1 = false;
            animateIce2 = false;
            animateIce3 = false;
            animateIce4 = false;
            animateIce5 = false;
            animateIce6 = false;
            animateFire = false;

            winCondition = false;
            elementFillPlayed = false;

            firePlayed = false;
            lightningPlayed = false;
            treePlayed = false;
            sandPlayed = false;

            spacePiece = false;
            AnimationState = Animation.None;

            // One generator per screen, created with the default time-based seed.
            randomizer = new Random(); 
            piece = new Piece();            
            bars = new PlayerBars();
            failSafe = new FailSafe();

            // The failsafe starts disabled, with one charge and no cooldown; NewFailSafe can raise
            // the count to 3.
            failSafe.FailsafeEnabled = false;
            failSafe.TriggerCooldown = false;
            failSafe.FailsafeCount = 1;
            timerDefault = 5;
            enemyTimer = 0;
            tierOneScale = 0;
            tierTwoScale = 0;
            tierThreeScale = 0;
            score = 0;
            biggestExplosion = 0;

            // One slot per element, in the order fire, metal, stone, water, wood.
            pieceCounter = new float[5];
            pieceExplosionCounter = new int[5];

            barCounter = 0;
            barIntervalCounter = 0;
            barRoll = false;

            freeze = 0;
            
            // InitializeGameGrid empties the board and its countdowns, and InitializeDropGrid
            // clears the gem labels.
            gameOver = false;
            InitializeGameGrid();
            InitializeDropGrid();
        }

        /// <summary>
        /// Empties every cell: no element, no gem state and no countdown.
        /// </summary>
        protected void InitializeGameGrid()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    gridSize[i,j] = -1;
                    gemState[i, j] = 0;
                    timerGrid[i, j] = -1;
                }
            }
        }

        /// <summary>
        /// Clears every label to 0, so Gem treats each gem cell as unlabelled.
        /// </summary>
        protected void InitializeDropGrid()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    gemDropGrid[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Clears both the fire animation grid and the burn grid for every cell.
        /// </summary>
        protected void InitializeFireGrid()
        {
            for(int i = 0; i < GridHeight; i++)
            {
                for(int j = 0; j < GridWidth; j++)
                {
                    fireAnimationGrid[i,j] = 0;
                    burnGrid[i, j] = 0;
                }
            }
        }

        protected void InitializeLightningGrid()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    lightningGrid[i, j] = 0;
                }
            }
        }

        protected void InitializeWoodGrid()
        {
            for (int i = 0; i < GridHeight; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    woodGrid[i, j] = 0;
                }
            }
        }

        // Load graphics content for the game
        public override void LoadContent()
        {
            // Textures come from the game's shared ContentManager; the viewport supplies the
            // height used to centre the enemy dial vertically.
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;

            // Each particle texture's origin is set to its centre, so particles are drawn about
            // their middle.
            fireExplosion.texture = content.Load<Texture2D>("Graphics/fireExplosion");
            fireExplosion.origin.X = fireExplosion.texture.Width / 2;
            fireExplosion.origin.Y = fireExplosion.texture.Height / 2;

            waterExplosion.texture = content.Load<Texture2D>("Graphics/waterExplosion");
            waterExplosion.origin.X = waterExplosion.texture.Width / 2;
            waterExplosion.origin.Y = waterExplosion.texture.Height / 2;

            woodExplosion.texture = content.Load<Texture2D>("Graphics/woodExplosion"); 
            woodExplosion.origin.X = woodExplosion.texture.Width / 2;
            woodExplosion.origin.Y = woodExplosion.texture.Height / 2;

            metalExplosion.texture = content.Load<Texture2D>("Graphics/metalExplosion");
            metalExplosion.origin.X = metalExplosion.texture.Width / 2;
            metalExplosion.origin.Y = metalExplosion.texture.Height / 2;

            earthExplosion.texture = content.Load<Texture2D>("Graphics/stoneExplosion");
            earthExplosion.origin.X = earthExplosion.texture.Width / 2;
            earthExplosion.origin.Y = earthExplosion.texture.Height / 2;

            iceExplosion.texture = content.Load<Texture2D>("Graphics/iceExplosion");
            iceExplosion.origin.X = iceExplosion.texture.Width / 2;
            iceExplosion.origin.Y = iceExplosion.texture.Height / 2;

            // Coal particles reuse the fire explosion and fire smoke textures.
            coalExplosion.texture = content.Load<Texture2D>("Graphics/fireExplosion");
            coalExplosion.origin.X = coalExplosion.texture.Width / 2;
            coalExplosion.origin.Y = coalExplosion.texture.Height / 2;

            fireSmoke.texture = content.Load<Texture2D>("Graphics/fireSmoke");
            fireSmoke.origin.X = fireSmoke.texture.Width / 2;
            fireSmoke.origin.Y = fireSmoke.texture.Height / 2;

            waterSmoke.texture = content.Load<Texture2D>("Graphics/waterSmoke");
            waterSmoke.origin.X = waterSmoke.texture.Width / 2;
            waterSmoke.origin.Y = waterSmoke.texture.Height / 2;

            woodSmoke.texture = content.Load<Texture2D>("Graphics/woodSmoke");
            woodSmoke.origin.X = woodSmoke.texture.Width / 2;
            woodSmoke.origin.Y = woodSmoke.texture.Height / 2;

            metalSmoke.texture = content.Load<Texture2D>("Graphics/metalSmoke");
            metalSmoke.origin.X = metalSmoke.texture.Width / 2;
            metalSmoke.origin.Y = metalSmoke.texture.Height / 2;

            earthSmoke.texture = content.Load<Texture2D>("Graphics/stoneSmoke");
            earthSmoke.origin.X = earthSmoke.texture.Width / 2;
            earthSmoke.origin.Y = earthSmoke.texture.Height / 2;

            coalSmoke.texture = content.Load<Texture2D>("Graphics/fireSmoke");
            coalSmoke.origin.X = coalSmoke.texture.Width / 2;
            coalSmoke.origin.Y = coalSmoke.texture.Height / 2;

            coinSpin = content.Load<Texture2D>("Graphics/GameScreenGraphics/CoinSpin");

            //gem draw order (0 - Fire, 1 - Metal, 2 - Stone, 3 - Water, 4 - Wood)
            pieceTextures = new Texture2D[15];
            pieceTextures[0] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Fire");
            pieceTextures[1] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Metal");
            pieceTextures[2] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Stone");
            pieceTextures[3] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Water");
            pieceTextures[4] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Wood");
            // Index 5 and indices 9 to 14 all load the Death texture, which fills the array out to
            // 15 entries.
            pieceTextures[5] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Death");
            pieceTextures[6] = content.Load<Texture2D>("Graphics/GameScreenGraphics/FailSafe");
            // Indices 7 and 8 hold the two enemy-attack textures.
            pieceTextures[7] = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/stoneattack");
            pieceTextures[8] = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyAttacks/Coal");
            pieceTextures[9] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Death");
            pieceTextures[10] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Death");
            pieceTextures[11] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Death");
            pieceTextures[12] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Death");
            pieceTextures[13] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Death");
            pieceTextures[14] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Death");
            
            //Explosion animations
            pieceAnimations = new Texture2D[5];
            // These follow the element order 0–4, because Draw picks a sheet with
            // pieceAnimations[gridSize[r, c]] for exploding loose cells.
            pieceAnimations[0] = content.Load<Texture2D>("Graphics/GameScreenGraphics/PieceAnimations/fireExplode");
            pieceAnimations[1] = content.Load<Texture2D>("Graphics/GameScreenGraphics/PieceAnimations/metalExplode");
            pieceAnimations[2] = content.Load<Texture2D>("Graphics/GameScreenGraphics/PieceAnimations/stoneExplode");
            pieceAnimations[3] = content.Load<Texture2D>("Graphics/GameScreenGraphics/PieceAnimations/waterExplode");
            pieceAnimations[4] = content.Load<Texture2D>("Graphics/GameScreenGraphics/PieceAnimations/woodExplode");

            //Piece Sheens       
            pieceSheens = new Texture2D[6];
            // Sheens 0–4 follow the element order that Draw uses; index 5 is an extra sheen that
            // Draw never selects.
            pieceSheens[0] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Sheens/fireShine");
            pieceSheens[1] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Sheens/metalShine");
            pieceSheens[2] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Sheens/earthShine");
            pieceSheens[3] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Sheens/waterShine");
            pieceSheens[4] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Sheens/woodShine");
            pieceSheens[5] = content.Load<Texture2D>("Graphics/GameScreenGraphics/Sheens/spaceShine");

            // Rows are elements 0–4, and columns are the 15 tile shapes numbered by
            // DrawGemToGridCenter.
            gemDraw = new Texture2D[5, 15];
            //Fire
            gemDraw[0, 0] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem0");
            gemDraw[0, 1] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem1");
            gemDraw[0, 2] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem2");
            gemDraw[0, 3] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem3");
            gemDraw[0, 4] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem4");
            gemDraw[0, 5] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem5");
            gemDraw[0, 6] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem6");
            gemDraw[0, 7] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem7");
            gemDraw[0, 8] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem8");
            gemDraw[0, 9] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem9");
            gemDraw[0, 10] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem10");
            gemDraw[0, 11] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem11");
            gemDraw[0, 12] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem12");
            gemDraw[0, 13] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem13");
            gemDraw[0, 14] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem14");

            //Metal
            gemDraw[1, 0] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem0");
            gemDraw[1, 1] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem1");
            gemDraw[1, 2] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem2");
            gemDraw[1, 3] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem3");
            gemDraw[1, 4] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem4");
            gemDraw[1, 5] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem5");
            gemDraw[1, 6] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem6");
            gemDraw[1, 7] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem7");
            gemDraw[1, 8] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem8");
            gemDraw[1, 9] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem9");
            gemDraw[1, 10] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem10");
            gemDraw[1, 11] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem11");
            gemDraw[1, 12] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem12");
            gemDraw[1, 13] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem13");
            gemDraw[1, 14] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem14");

            //Stone
            gemDraw[2, 0] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem0");
            gemDraw[2, 1] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem1");
            gemDraw[2, 2] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem2");
            gemDraw[2, 3] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem3");
            gemDraw[2, 4] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem4");
            gemDraw[2, 5] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem5");
            gemDraw[2, 6] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem6");
            gemDraw[2, 7] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem7");
            gemDraw[2, 8] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem8");
            gemDraw[2, 9] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem9");
            gemDraw[2, 10] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem10");
            gemDraw[2, 11] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem11");
            gemDraw[2, 12] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem12");
            gemDraw[2, 13] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem13");
            gemDraw[2, 14] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem14");

            //Water
            gemDraw[3, 0] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem0");
            gemDraw[3, 1] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem1");
            gemDraw[3, 2] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem2");
            gemDraw[3, 3] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem3");
            gemDraw[3, 4] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem4");
            gemDraw[3, 5] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem5");
            gemDraw[3, 6] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem6");
            gemDraw[3, 7] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem7");
            gemDraw[3, 8] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem8");
            gemDraw[3, 9] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem9");
            gemDraw[3, 10] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem10");
            gemDraw[3, 11] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem11");
            gemDraw[3, 12] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem12");
            gemDraw[3, 13] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem13");
            gemDraw[3, 14] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem14");

            //Wood
            gemDraw[4, 0] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem0");
            gemDraw[4, 1] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem1");
            gemDraw[4, 2] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem2");
            gemDraw[4, 3] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem3");
            gemDraw[4, 4] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem4");
            gemDraw[4, 5] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem5");
            gemDraw[4, 6] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem6");
            gemDraw[4, 7] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem7");
            gemDraw[4, 8] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem8");
            gemDraw[4, 9] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem9");
            gemDraw[4, 10] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem10");
            gemDraw[4, 11] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem11");
            gemDraw[4, 12] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem12");
            gemDraw[4, 13] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem13");
            gemDraw[4, 14] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem14");

            //gemDrawA
            gemDrawA = new Texture2D[5, 15];
            gemDrawA[0, 0] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem0a");
            gemDrawA[0, 1] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem1a");
            gemDrawA[0, 2] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem2a");
            gemDrawA[0, 3] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem3a");
            gemDrawA[0, 4] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem4a");
            gemDrawA[0, 5] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem5a");
            gemDrawA[0, 6] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem6a");
            gemDrawA[0, 7] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem7a");
            gemDrawA[0, 8] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem8a");
            gemDrawA[0, 9] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem9a");
            gemDrawA[0, 10] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem10a");
            gemDrawA[0, 11] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem11a");
            gemDrawA[0, 12] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem12a");
            gemDrawA[0, 13] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem13a");
            gemDrawA[0, 14] = content.Load<Texture2D>("Graphics/GemGraphics/FireGem14a");

            //Metal
            gemDrawA[1, 0] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem0a");
            gemDrawA[1, 1] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem1a");
            gemDrawA[1, 2] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem2a");
            gemDrawA[1, 3] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem3a");
            gemDrawA[1, 4] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem4a");
            gemDrawA[1, 5] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem5a");
            gemDrawA[1, 6] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem6a");
            gemDrawA[1, 7] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem7a");
            gemDrawA[1, 8] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem8a");
            gemDrawA[1, 9] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem9a");
            gemDrawA[1, 10] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem10a");
            gemDrawA[1, 11] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem11a");
            gemDrawA[1, 12] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem12a");
            gemDrawA[1, 13] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem13a");
            gemDrawA[1, 14] = content.Load<Texture2D>("Graphics/GemGraphics/MetalGem14a");

            //Stone
            gemDrawA[2, 0] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem0a");
            gemDrawA[2, 1] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem1a");
            gemDrawA[2, 2] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem2a");
            gemDrawA[2, 3] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem3a");
            gemDrawA[2, 4] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem4a");
            gemDrawA[2, 5] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem5a");
            gemDrawA[2, 6] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem6a");
            gemDrawA[2, 7] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem7a");
            gemDrawA[2, 8] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem8a");
            gemDrawA[2, 9] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem9a");
            gemDrawA[2, 10] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem10a");
            gemDrawA[2, 11] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem11a");
            gemDrawA[2, 12] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem12a");
            gemDrawA[2, 13] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem13a");
            gemDrawA[2, 14] = content.Load<Texture2D>("Graphics/GemGraphics/StoneGem14a");

            //Water
            gemDrawA[3, 0] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem0a");
            gemDrawA[3, 1] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem1a");
            gemDrawA[3, 2] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem2a");
            gemDrawA[3, 3] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem3a");
            gemDrawA[3, 4] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem4a");
            gemDrawA[3, 5] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem5a");
            gemDrawA[3, 6] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem6a");
            gemDrawA[3, 7] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem7a");
            gemDrawA[3, 8] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem8a");
            gemDrawA[3, 9] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem9a");
            gemDrawA[3, 10] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem10a");
            gemDrawA[3, 11] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem11a");
            gemDrawA[3, 12] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem12a");
            gemDrawA[3, 13] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem13a");
            gemDrawA[3, 14] = content.Load<Texture2D>("Graphics/GemGraphics/WaterGem14a");

            //Wood
            gemDrawA[4, 0] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem0a");
            gemDrawA[4, 1] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem1a");
            gemDrawA[4, 2] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem2a");
            gemDrawA[4, 3] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem3a");
            gemDrawA[4, 4] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem4a");
            gemDrawA[4, 5] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem5a");
            gemDrawA[4, 6] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem6a");
            gemDrawA[4, 7] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem7a");
            gemDrawA[4, 8] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem8a");
            gemDrawA[4, 9] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem9a");
            gemDrawA[4, 10] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem10a");
            gemDrawA[4, 11] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem11a");
            gemDrawA[4, 12] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem12a");
            gemDrawA[4, 13] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem13a");
            gemDrawA[4, 14] = content.Load<Texture2D>("Graphics/GemGraphics/WoodGem14a");


            // Gauge textures per element, in the same element order, kept in a static field.
            playerBars = new Texture2D[5];
            playerBars[0] = content.Load<Texture2D>("Graphics/GameScreenGraphics/FireGauge");
            playerBars[1] = content.Load<Texture2D>("Graphics/GameScreenGraphics/MetalGauge");
            playerBars[2] = content.Load<Texture2D>("Graphics/GameScreenGraphics/StoneGauge");
            playerBars[3] = content.Load<Texture2D>("Graphics/GameScreenGraphics/WaterGauge");
            playerBars[4] = content.Load<Texture2D>("Graphics/GameScreenGraphics/WoodGauge");
            
            barBackgroundTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/BarBackground");
            // Centred horizontally on x = 284 by subtracting half the texture width.
            barBackgroundPosition = new Vector2(284 - barBackgroundTexture.Width / 2, 160);

            scoreBoardTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/ScoreBoard"); 
            // Centred horizontally on x = 289.
            scoreBoardPosition = new Vector2(289 - scoreBoardTexture.Width / 2, 40);
            scorePosition = new Vector2(199, 80);

            failsafeTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/FailsafeBox");
            failsafeTextureWhite = content.Load<Texture2D>("Graphics/GameScreenGraphics/FailSafeBoxWhite");
            // Centred on x = 284 near the bottom, at y = 570.
            failsafePosition = new Vector2(284 - failsafeTexture.Width / 2, 570);
            
            // Draw anchors these at their bottom edge and scales their height by
            // barPercentageFull.
            barTextures = new Texture2D[5];
            barTextures[0] = content.Load<Texture2D>("Graphics/TestGraphics/FireBar");
            barTextures[1] = content.Load<Texture2D>("Graphics/TestGraphics/MetalBar");
            barTextures[2] = content.Load<Texture2D>("Graphics/TestGraphics/StoneBar");
            barTextures[3] = content.Load<Texture2D>("Graphics/TestGraphics/WaterBar");
            barTextures[4] = content.Load<Texture2D>("Graphics/TestGraphics/WoodBar");

            playerBarBox = content.Load<Texture2D>("Graphics/GameScreenGraphics/PlayerbarBox");

            // x 866 matches where Draw places the silver dial layers (768 + 98). The y value
            // centres a 288-pixel band in the viewport, giving 216 for a 720-pixel-tall viewport.
            enemyBackgroundPosition = new Vector2(866, (viewport.Height - 288) / 2);
            topFillEnemyBar = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyTimerGraphics/TopFillEnemyBar");
            leftFillEnemyBar = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyTimerGraphics/LeftFillEnemyBar");
            rightFillEnemyBar = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyTimerGraphics/RightFillEnemyBar");
            topSilverEnemyBar = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyTimerGraphics/TopSilverEnemyBar");
            leftSilverEnemyBar = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyTimerGraphics/LeftSilverEnemyBar");
            rightSilverEnemyBar = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyTimerGraphics/RightSilverEnemyBar");
            enemyBarOverlay = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyTimerGraphics/EnemyBarOverlay");
            challengeEnemyBar = content.Load<Texture2D>("Graphics/GameScreenGraphics/EnemyTimerGraphics/EnemyTimerEmpty");

            lockBoxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/TimerLock");
            lockBoxTextureWhite = content.Load<Texture2D>("Graphics/GameScreenGraphics/TimerLockWhite");
            // Placed 250 px plus half its width plus 20 px in from the right edge of the viewport.
            lockBoxPosition = new Vector2(viewport.Width - 250 - lockBoxTexture.Width / 2 - 20, 580);
            
            nextBoxPosition = new Vector2(825, 100);
        }

        #endregion

        #region Chain Amount
        /// <summary>
        /// Maps the multiplier to a label by exact comparison with the powers of 1.5, from 1.5^0 up
        /// to 1.5^7. These are exact in binary floating point, and the literal 17.085938f rounds to
        /// 1.5^7 = 17.0859375, so a value built by repeated multiplication by 1.5 matches. For
        /// example 1.5^3 = 3.375 gives "3 Chain!". Any other value, such as the initial 0, leaves
        /// chainAmount unchanged.
        /// </summary>
        protected void ChainAmount()
        {
            if (chainMult == 1)
            {
                chainAmount = "";
                return;
            }
            else if (chainMult == 1.5f)
            {
                chainAmount = "";
                return;
            }
            else if (chainMult == 2.25f)
            {
                chainAmount = "2 Chain!";
                return;
            }
            else if (chainMult == 3.375f)
            {
                chainAmount = "3 Chain!";
                return;
            }
            else if (chainMult == 5.0625f)
            {
                chainAmount = "4 Chain!";
                return;
            }
            else if (chainMult == 7.59375f)
            {
                chainAmount = "5 Chain!";
                return;
            }
            else if (chainMult == 11.390625f)
            {
                chainAmount = "6 Chain!";
                return;
            }
            else if (chainMult == 17.085938f)
            {
                chainAmount = "7 Chain";
                return;
            }
            else if (chainMult > 17.085938f)
            {
                // Anything above 1.5^7, such as 1.5^8 ≈ 25.63, is labelled Unreal!!.
                chainAmount = "Unreal!!";
            }

        }
        #endregion

        #region Campaign Mode Goo Bar Counters
        //used to increment the Goo bar for Campaign Mode
        protected void BarRoll()
        {
            // In Standard and Practice modes only, each call adds one to the selected element's
            // counter and recomputes its bar fraction; other modes leave the bars alone.
            if (MainMenuScreen.gameMode == GameMode.Standard || MainMenuScreen.gameMode == GameMode.Practice)
            {
                // Only the i that equals StageData.selectedElement is touched, so a selection
                // outside 0–4 changes nothing.
                for (int i = 0; i < 5; i++)
                {                    
                    if (i == StageData.selectedElement)
                    {
                        pieceCounter[i] = pieceCounter[i] + 1;
                        barPercentageFull[i] = (pieceCounter[i] / bars.stageRequirements[i]);
                    }
                }
            }            
        }   
        #endregion

        #region Generate Enemy Attack
        protected void AttackSequence() 
        {
            // Random.Next treats its upper bound as exclusive, so firstAttack becomes 0 or 1 with
            // equal chance.
            firstAttack = randomizer.Next(0, 2);
        }     
        #endregion

        #region Grid Manipulation

        /* This method will write the data contained in Pieces.cs to the gridSize array as it's added to the board. 
         * It will do this by pulling the PieceData from Piece.Cs and matching the idexes with the "top left" of the array. */
        protected void WritePieceToGrid()
        {            
            // PieceData holds a 3×3 layout per state. Center cells receive Label1 and Attached
            // cells receive Label2, placed relative to the piece's top-left frame cell. The row is
            // truncated, so a piece at row 9.7 writes from row 9 downward.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (Piece.PieceData[piece.State, i, j] == (int)Piece.PieceValues.Center)
                    {
                        gridSize[(int)(piece.positionRow + i), (int)piece.positionCol + j] = piece.Label1;                        
                    }
                    if(Piece.PieceData[piece.State, i, j] == (int)Piece.PieceValues.Attached)
                    {
                        gridSize[(int)(piece.positionRow + i), (int)piece.positionCol + j] = piece.Label2;
                    }
                }
            }

            // Any 6 now on the board gets a zero countdown, so it is cleared by the next
            // FindExplosions along with whatever chain links it.
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (gridSize[r, c] == 6)
                    {
                        timerGrid[r, c] = 0;
                    }
                }
            }
            // State 4 marks the piece as placed. HandleInput refuses to move or rotate it, and
            // rotations wrap only over states 0–3.
            piece.State = 4;
        }

        //Writes out gems to a gem grid
        protected virtual void WriteGemsToGrid()
        {          
            // First of four passes. It tests every 2×2 window anchored at its top-left cell, for
            // rows 0–15 and columns 0–5. When all four cells hold the same element, each cell
            // joins a gem; a cell already in gem state is left untouched.
            for (int r = 0; r < GridHeight - 1; r++)
            {
                for (int c = 0; c < GridWidth - 1; c++)
                {
                        // Only values 0–4 can form gems, so empty cells and special cells never
                        // do.
                        if (gridSize[r, c] != -1 && gridSize[r, c] < 5 && gridSize[r, c] == gridSize[r, c + 1]
                            && gridSize[r, c] == gridSize[r + 1, c] && gridSize[r, c] == gridSize[r + 1, c + 1])
                        {
                            // A cell newly joining a gem gets timerDefault unless it already has a
                            // countdown; ResetTimer later spreads a fresh timerDefault across the
                            // whole gem.
                            if (gemState[r, c] == 0)
                            {
                                gemState[r, c] = 1;
                                if (timerGrid[r, c] == -1)
                                {
                                    timerGrid[r, c] = timerDefault;
                                }
                            }
                            if (gemState[r, c + 1] == 0)
                            {
                                gemState[r, c + 1] = 1;
                                if (timerGrid[r, c + 1] == -1)
                                {
                                    timerGrid[r, c + 1] = timerDefault;
                                }
                            }
                            if (gemState[r + 1, c] == 0)
                            {
                                gemState[r + 1, c] = 1;
                                if (timerGrid[r + 1, c] == -1)
                                {
                                    timerGrid[r + 1, c] = timerDefault;
                                }
                            }
                            if (gemState[r + 1, c + 1] == 0)
                            {
                                gemState[r + 1, c + 1] = 1;
                                if (timerGrid[r + 1, c + 1] == -1)
                                {
                                    timerGrid[r + 1, c + 1] = timerDefault;
                                }
                            }
                        }
                }
            }

            // Second pass: walks columns from the right and tests windows anchored at their
            // top-right cell.
            for (int r = 0; r < GridHeight - 1; r++)
            {
                for (int c = GridWidth - 1; c > 0; c--)
                {
                        if (gridSize[r, c] != -1 && gridSize[r, c] < 5 && gridSize[r, c] == gridSize[r, c - 1]
                            && gridSize[r, c] == gridSize[r + 1, c] && gridSize[r, c] == gridSize[r + 1, c - 1])
                        {
                            if (gemState[r, c] == 0)
                            {
                                gemState[r, c] = 1;
                                if (timerGrid[r, c] == -1)
                                {
                                    timerGrid[r, c] = timerDefault;
                                }
                            }
                            if (gemState[r, c - 1] == 0)
                            {
                                gemState[r, c - 1] = 1;
                                if (timerGrid[r, c - 1] == -1)
                                {
                                    timerGrid[r, c - 1] = timerDefault;
                                }
                            }
                            if (gemState[r + 1, c] == 0)
                            {
                                gemState[r + 1, c] = 1;
                                if (timerGrid[r + 1, c] == -1)
                                {
                                    timerGrid[r + 1, c] = timerDefault;
                                }
                            }
                            if (gemState[r + 1, c - 1] == 0)
                            {
                                gemState[r + 1, c - 1] = 1;
                                if (timerGrid[r + 1, c - 1] == -1)
                                {
                                    timerGrid[r + 1, c - 1] = timerDefault;
                                }
                            }
                        }
                }
            }

            // Third pass: walks rows from the bottom and tests windows anchored at their
            // bottom-left cell.
            for (int r = GridHeight - 1; r > 0; r--)
            {
                for (int c = 0; c < GridWidth - 1; c++)
                {
                        if (gridSize[r, c] != -1 && gridSize[r, c] < 5 && gridSize[r, c] == gridSize[r, c + 1]
                            && gridSize[r, c] == gridSize[r - 1, c] && gridSize[r, c] == gridSize[r - 1, c + 1])
                        {
                            if (gemState[r, c] == 0)
                            {
                                gemState[r, c] = 1;
                                if (timerGrid[r, c] == -1)
                                {
                                    timerGrid[r, c] = timerDefault;
                                }
                            }
                            if (gemState[r, c + 1] == 0)
                            {
                                gemState[r, c + 1] = 1;
                                if (timerGrid[r, c + 1] == -1)
                                {
                                    timerGrid[r, c + 1] = timerDefault;
                                }
                            }
                            if (gemState[r - 1, c] == 0)
                            {
                                gemState[r - 1, c] = 1;
                                if (timerGrid[r - 1, c] == -1)
                                {
                                    timerGrid[r - 1, c] = timerDefault;
                                }
                            }
                            if (gemState[r - 1, c + 1] == 0)
                            {
                                gemState[r - 1, c + 1] = 1;
                                if (timerGrid[r - 1, c + 1] == -1)
                                {
                                    timerGrid[r - 1, c + 1] = timerDefault;
                                }
                            }
                        }
                    }
            }

            // Fourth pass: tests windows anchored at their bottom-right cell, scanning from the
            // bottom-right corner of the board.
            for (int r = GridHeight - 1; r > 0; r--)
            {
                for (int c = GridWidth - 1; c > 0; c--)
                {
                        if (gridSize[r, c] != -1 && gridSize[r, c] < 5 && gridSize[r, c] == gridSize[r, c - 1]
                            && gridSize[r, c] == gridSize[r - 1, c] && gridSize[r, c] == gridSize[r - 1, c - 1])
                        {
                            if (gemState[r, c] == 0)
                            {
                                gemState[r, c] = 1;
                                if (timerGrid[r, c] == -1)
                                {
                                    timerGrid[r, c] = timerDefault;
                                }
                            }
                            if (gemState[r, c - 1] == 0)
                            {
                                gemState[r, c - 1] = 1;
                                if (timerGrid[r, c - 1] == -1)
                                {
                                    timerGrid[r, c - 1] = timerDefault;
                                }
                            }
                            if (gemState[r - 1, c] == 0)
                            {
                                gemState[r - 1, c] = 1;
                                if (timerGrid[r - 1, c] == -1)
                                {
                                    timerGrid[r - 1, c] = timerDefault;
                                }
                            }
                            if (gemState[r - 1, c - 1] == 0)
                            {
                                gemState[r - 1, c - 1] = 1;
                                if (timerGrid[r - 1, c - 1] == -1)
                                {
                                    timerGrid[r - 1, c - 1] = timerDefault;
                                }
                            }
                        }
                }
            }
        }

        //resets gemState to be able to gemState check
        protected void ResetGems()
        {
            // Returns gem cells to loose so the next WriteGemsToGrid can detect gems again; cells
            // holding 9 or more keep gemState 1.
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (gemState[r, c] == 1 && gridSize[r, c] < 9)
                    {
                        gemState[r, c] = 0;
                    }
                }
            }
        }

        //Drops pieces/gems... yes... it's really that simple
        protected virtual void DropPieces()
        {
            // The bottom-up sweep moves each loose cell at most one row per call, because a cell
            // moved from row r to r + 1 is not visited again once the sweep moves on to r − 1. For
            // example, a stack in rows 9–10 over an empty row 11 shifts to rows 10–11 in one call.
            for (int r = GridHeight - 2; r >= 0; r--)
            {
                for (int c = GridWidth - 1; c >= 0; c--)
                {
                    // Gem cells stay where they are, since DropGem moves them as whole gems. Only
                    // gridSize is swapped here; the other grids are left as they are.
                    if (gridSize[r, c] != -1 && gemState[r, c] == 0 && gridSize[r + 1, c] == -1)
                    {
                        int temp = gridSize[r, c];
                        gridSize[r, c] = gridSize[r + 1, c];
                        gridSize[r + 1, c] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Sets isSwapped to whether the board has settled. Once it has settled and no explosion is
        /// pending, new 2×2 squares become gems and their countdowns restart.
        /// </summary>
        protected virtual void CheckSwap()
        {
            bool pieceFalling = false;
            // The outer loop stops once a falling cell is found, and the inner break ends the
            // current row, so isSwapped keeps the false written for that cell.
            for (int r = GridHeight - 2; r >= 0 && !pieceFalling; r--)
            {
                for (int c = GridWidth - 1; c >= 0; c--)
                {
                    if (gridSize[r, c] != -1 && gemState[r, c] == 0 && gridSize[r + 1, c] == -1)
                    {
                        isSwapped = false;
                        pieceFalling = true;
                        break;
                    }
                    else
                    {
                        // Written for each non-falling cell, so a sweep that finds nothing falling
                        // ends with true.
                        isSwapped = true;
                    }
                }
            }
            // ResetTimer runs after WriteGemsToGrid, so a gem that has just grown has its whole
            // countdown restarted at timerDefault.
            if (isSwapped && explosionFound == false)
            {
                WriteGemsToGrid();
                ResetTimer();
            }
        }

        protected virtual void HoldGemOnSplit()
        {
            // While splitHold is false, new countdowns start at 6 as long as any loose cell can
            // still fall. Once nothing can fall, the default returns to 5, splitHold is restored
            // and every running countdown drops by one, so a countdown set to 6 during the fall
            // ends at 5.
            if (splitHold == false)
            {
                for (int r = GridHeight - 2; r >= 0; r--)
                {
                    for (int c = GridWidth - 1; c >= 0; c--)
                    {
                        // Uses the same falling test as CheckSwap and DropPieces: a loose, filled
                        // cell with an empty cell below it.
                        if (gridSize[r, c] != -1 && gemState[r, c] == 0 && gridSize[r + 1, c] == -1)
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

        //Draws the correct gem... a bit tricky to explain without visual cues
        protected int DrawGemToGridCenter(int r, int c)
        {
            /////////SPECIAL CASES/////////
            if (!centerUpper && !left && right && centerLower)
            {
                // Tiles 0–8 form a 3×3 layout read row by row. Tile 0 is the top-left corner, used
                // when same-gem neighbours lie only to the right and below; GemAnimation also
                // draws it for the board corner [0, 0].
                return 0;
            }
            if (!centerUpper && left && right && centerLower)
            {
                // A top-edge cell takes tile 1 unless a lower diagonal is missing: with no
                // lower-right neighbour it becomes a top-right corner (2), and with no lower-left
                // neighbour a top-left corner (0).
                if (!rightLower)
                {
                    return 2;
                }
                if (!leftLower)
                {
                    return 0;
                }
                return 1;
            }
            if (!centerUpper && left && !right && centerLower)
            {
                // Top-right corner: same-gem neighbours only to the left and below.
                return 2;
            }

            if (centerUpper && !left && right && centerLower)
            {
                // Left edge (3), falling back to corner 0 or 6 when the upper-right or lower-right
                // diagonal is missing.
                if (!rightUpper)
                {
                    return 0;
                }
                if (!rightLower)
                {
                    return 6;
                }
                return 3;
            }
            if (leftUpper && centerUpper && rightUpper && left && right &&
                       leftLower && centerLower && rightLower)
            {
                // All eight neighbours present gives interior tile 4; this test comes before the
                // inner-corner tiles 9–14.
                return 4;
            }
            if (centerUpper && left && !right && centerLower)
            {
                // Right edge (5), falling back to 8 or 2 when a lower-left or upper-left diagonal
                // is missing.
                if (!leftLower)
                {
                    return 8;
                }
                if (!leftUpper)
                {
                    return 2;
                }
                return 5;
            }

            if (centerUpper && !left && right && !centerLower)
            {
                // Bottom-left corner: neighbours only above and to the right. The board corner
                // [16, 0] uses this same tile 6.
                return 6;
            }
            if (centerUpper && left && right && !centerLower)
            {
                // Bottom edge (7), falling back to 6 or 8 when an upper diagonal is missing.
                if (!leftUpper)
                {
                    return 6;
                }
                if (!rightUpper)
                {
                    return 8;
                }
                return 7;
            }
            if (centerUpper && left && !right && !centerLower)
            {
                // Bottom-right corner, also used for the board corner [16, 6].
                return 8;
            }

            // Tiles 9–14 cover cells with all four sides present but one or two diagonals missing:
            // 9 lacks the upper-left diagonal, 10 the upper-right, 11 the lower-left and 12 the
            // lower-right.
            if (!leftUpper && centerUpper && rightUpper && left && right &&
                       leftLower && centerLower && rightLower)
            {
                return 9;
            }
            if (leftUpper && centerUpper && !rightUpper && left && right &&
                       leftLower && centerLower && rightLower)
            {
                return 10;
            }
            if (leftUpper && centerUpper && rightUpper && left && right &&
                       !leftLower && centerLower && rightLower)
            {
                return 11;
            }
            if (leftUpper && centerUpper && rightUpper && left && right &&
                       leftLower && centerLower && !rightLower)
            {
                return 12;
            }
            // 13 lacks both the upper-left and lower-right diagonals, and 14 lacks both the
            // upper-right and lower-left.
            if (!leftUpper && centerUpper && rightUpper && left && right &&
                       leftLower && centerLower && !rightLower)
            {
                return 13;
            }
            if (leftUpper && centerUpper && !rightUpper && left && right &&
                       !leftLower && centerLower && rightLower)
            {
                return 14;
            }

            // Any other combination, such as a cell with no same-gem neighbour or with neighbours
            // on opposite sides only, throws, and the exception leaves the caller's drawing.
            throw new ArgumentOutOfRangeException("Out of Bounds");
        }

        //Checks the space around the current gem being analyzed... to determine which gem to draw
        protected void CheckGemSurroundings(int r, int c)
        {
            // A neighbour counts only if it holds the same value and is itself in gem state, so a
            // loose piece of the same element beside a gem does not join its outline. Flags are
            // only ever set here, never cleared, so the caller resets them first.
            if (gridSize[r, c] == gridSize[r - 1, c - 1] && gemState[r - 1, c - 1] == 1)
            {
                leftUpper = true;
            }
            if (gridSize[r, c] == gridSize[r - 1, c] && gemState[r - 1, c] == 1)
            {
                centerUpper = true;
            }
            if (gridSize[r, c] == gridSize[r - 1, c + 1] && gemState[r - 1, c + 1] == 1)
            {
                rightUpper = true;
            }
            if (gridSize[r, c] == gridSize[r, c - 1] && gemState[r, c - 1] == 1)
            {
                left = true;
            }
            if (gridSize[r, c] == gridSize[r, c + 1] && gemState[r, c + 1] == 1)
            {
                right = true;
            }
            if (gridSize[r, c] == gridSize[r + 1, c - 1] && gemState[r + 1, c - 1] == 1)
            {
                leftLower = true;
            }
            if (gridSize[r, c] == gridSize[r + 1, c] && gemState[r + 1, c] == 1)
            {
                centerLower = true;
            }
            if (gridSize[r, c] == gridSize[r + 1, c + 1] && gemState[r + 1, c + 1] == 1)
            {
                rightLower = true;
            }
        }

        //Same as above but only with 5 pieces since the top row doesn't have available pieces above
        protected void CheckTopRow(int r, int c)
        {
            // Row 0 has nothing above it, so the three upper neighbours are never read; this keeps
            // every index inside the array.
            if (gridSize[r, c] == gridSize[r, c - 1] && gemState[r, c - 1] == 1)
            {
                left = true;
            }
            if (gridSize[r, c] == gridSize[r, c + 1] && gemState[r, c + 1] == 1)
            {
                right = true;
            }
            if (gridSize[r, c] == gridSize[r + 1, c - 1] && gemState[r + 1, c - 1] == 1)
            {
                leftLower = true;
            }
            if (gridSize[r, c] == gridSize[r + 1, c] && gemState[r + 1, c] == 1)
            {
                centerLower = true;
            }
            if (gridSize[r, c] == gridSize[r + 1, c + 1] && gemState[r + 1, c + 1] == 1)
            {
                rightLower = true;
            }
        }

        //Same as above but only with 5 pieces since the first column doesn't have available pieces to the left
        protected void CheckFirstColumn(int r, int c)
        {
            // Column 0 has nothing to its left, so the three left-hand neighbours are skipped.
            if (gridSize[r, c] == gridSize[r - 1, c] && gemState[r - 1, c] == 1)
            {
                centerUpper = true;
            }
            if (gridSize[r, c] == gridSize[r - 1, c + 1] && gemState[r - 1, c + 1] == 1)
            {
                rightUpper = true;
            }
            if (gridSize[r, c] == gridSize[r, c + 1] && gemState[r, c + 1] == 1)
            {
                right = true;
            }
            if (gridSize[r, c] == gridSize[r + 1, c] && gemState[r + 1, c] == 1)
            {
                centerLower = true;
            }
            if (gridSize[r, c] == gridSize[r + 1, c + 1] && gemState[r + 1, c + 1] == 1)
            {
                rightLower = true;
            }
        }

        //See CheckTopRow
        protected void CheckBottomRow(int r, int c)
        {
            // The last row has nothing below it, so the three lower neighbours are skipped.
            if (gridSize[r, c] == gridSize[r - 1, c - 1] && gemState[r - 1, c - 1] == 1)
            {
                leftUpper = true;
            }
            if (gridSize[r, c] == gridSize[r - 1, c] && gemState[r - 1, c] == 1)
            {
                centerUpper = true;
            }
            if (gridSize[r, c] == gridSize[r - 1, c + 1] && gemState[r - 1, c + 1] == 1)
            {
                rightUpper = true;
            }
            if (gridSize[r, c] == gridSize[r, c - 1] && gemState[r, c - 1] == 1)
            {
                left = true;
            }
            if (gridSize[r, c] == gridSize[r, c + 1] && gemState[r, c + 1] == 1)
            {
                right = true;
            }
        }

        //See CheckFirstColumn
        protected void CheckLastColumn(int r, int c)
        {
            // The last column has nothing to its right, so the three right-hand neighbours are
            // skipped.
            if (gridSize[r, c] == gridSize[r - 1, c - 1] && gemState[r - 1, c - 1] == 1)
            {
                leftUpper = true;
            }
            if (gridSize[r, c] == gridSize[r - 1, c] && gemState[r - 1, c] == 1)
            {
                centerUpper = true;
            }
            if (gridSize[r, c] == gridSize[r, c - 1] && gemState[r, c - 1] == 1)
            {
                left = true;
            }
            if (gridSize[r, c] == gridSize[r + 1, c - 1] && gemState[r + 1, c - 1] == 1)
            {
                leftLower = true;
            }
            if (gridSize[r, c] == gridSize[r + 1, c] && gemState[r + 1, c] == 1)
            {
                centerLower = true;
            }
        }

        protected virtual void ResetTimer()
        {
            // Restarts whole gems. Wherever a gem cell holds exactly timerDefault and completes a
            // same-value 2×2 window, the other three cells of that window are set to timerDefault
            // as well. For example, if a gem counting at 2 gains a new column, the new cells get 5
            // from WriteGemsToGrid and this copies 5 onto the older cells that share a window with
            // them.
            for (int r = 0; r < GridHeight - 1; r++)
            {
                for (int c = 0; c < GridWidth - 1; c++)
                {
                    if (timerGrid[r, c] == timerDefault && gridSize[r, c] == gridSize[r + 1, c]
                        && gridSize[r, c] == gridSize[r, c + 1] && gridSize[r, c] == gridSize[r + 1, c + 1] && gemState[r, c] == 1)
                    {                      
                        timerGrid[r + 1, c] = timerDefault;
                        timerGrid[r, c + 1] = timerDefault;
                        timerGrid[r + 1, c + 1] = timerDefault;
                    }
                }
            }
            // Same test, with windows anchored at the top-right cell.
            for (int r = 0; r < GridHeight - 1; r++)
            {
                for (int c = GridWidth - 1; c > 0; c--)
                {
                    if (timerGrid[r, c] == timerDefault && gridSize[r, c] == gridSize[r + 1, c]
                        && gridSize[r, c] == gridSize[r, c - 1] && gridSize[r, c] == gridSize[r + 1, c - 1] && gemState[r, c] == 1)
                    {                       
                        timerGrid[r + 1, c] = timerDefault;
                        timerGrid[r, c - 1] = timerDefault;
                        timerGrid[r + 1, c - 1] = timerDefault;
                    }
                }
            }
            // Same test, with windows anchored at the bottom-left cell.
            for (int r = GridHeight - 1; r > 0; r--)
            {
                for (int c = 0; c < GridWidth - 1; c++)
                {
                    if (timerGrid[r, c] == timerDefault && gridSize[r, c] == gridSize[r - 1, c]
                        && gridSize[r, c] == gridSize[r, c + 1] && gridSize[r, c] == gridSize[r - 1, c + 1] && gemState[r, c] == 1)
                    {                       
                        timerGrid[r - 1, c] = timerDefault;
                        timerGrid[r, c + 1] = timerDefault;
                        timerGrid[r - 1, c + 1] = timerDefault;
                    }
                }
            }
            // Same test, with windows anchored at the bottom-right cell; sweeping from all four
            // corners lets the value spread in every direction.
            for (int r = GridHeight - 1; r > 0; r--)
            {
                for (int c = GridWidth - 1; c > 0; c--)
                {
                    if (timerGrid[r, c] == timerDefault && gridSize[r, c] == gridSize[r - 1, c]
                        && gridSize[r, c] == gridSize[r, c - 1] && gridSize[r, c] == gridSize[r - 1, c - 1] && gemState[r, c] == 1)
                    {                       
                        timerGrid[r - 1, c] = timerDefault;
                        timerGrid[r, c - 1] = timerDefault;
                        timerGrid[r - 1, c - 1] = timerDefault;
                    }
                }
            }

        }

        //Handles the enemy timer
        protected void IncrementTimer()
        {
            // Ticks every positive countdown down by one. Cells at 0 stay at 0 for FindExplosions,
            // and cells at -1 are untouched.
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (timerGrid[r, c] > 0)
                    {
                        timerGrid[r, c] = timerGrid[r, c] - 1;
                    }
                }
            }
        }

        #region Linkers
        public void Linkers()
        {
            // Spreads a zero countdown to same-value neighbours above, below and to either side,
            // so a connected group detonates together. One sweep carries the zero right and down
            // along the scan order, but only one step up or left, so the sweep is repeated
            // GridHeight times. For example, a vertical line of five same-value cells triggered at
            // the bottom is fully reached after four sweeps.
            for (int x = 0; x < GridHeight; x++)
            {
                for (int i = 0; i < GridHeight; i++)
                {
                    for (int j = 0; j < GridWidth; j++)
                    {
                        if (timerGrid[i, j] == 0)
                        {
                            // Each side is bounds-checked so the neighbour read stays on the
                            // board.
                            if (j < GridWidth - 1)
                            {
                                if (gridSize[i, j] == gridSize[i, j + 1])
                                {
                                    timerGrid[i, j + 1] = timerGrid[i, j];
                                }
                            }
                            if (j > 0)
                            {
                                if (gridSize[i, j] == gridSize[i, j - 1])
                                {
                                    timerGrid[i, j - 1] = timerGrid[i, j];
                                }
                            }
                            if (i < GridHeight - 1)
                            {
                                if (gridSize[i, j] == gridSize[i + 1, j])
                                {
                                    timerGrid[i + 1, j] = timerGrid[i, j];
                                }
                            }
                            if (i > 0)
                            {
                                if (gridSize[i, j] == gridSize[i - 1, j])
                                {
                                    timerGrid[i - 1, j] = timerGrid[i, j];
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /* This method will change the timerGrid of every cell whose timer reached 0 to -1, 
         * set its gemState to 0 and its gridSize to -1, and flag that an explosion was found. */
        protected void FindExplosions()
        {
            // Any tally that reads the zero countdowns has to run before this, since afterwards
            // those cells are empty with a countdown of -1.
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (timerGrid[r, c] == 0)
                    {
                        timerGrid[r, c] = -1;
                        gridSize[r, c] = -1;                       
                        gemState[r, c] = 0;
                        explosionFound = true;
                    }
                }
            }
        }

        /* This method will evaluate the chained gems and number each connected gem in the gemDropGrid. */
        protected void Gem()
        {
            // Seeds are unlabelled gem cells in rows 0–15 and columns 0–5; cells in the last row
            // or column get a label only through a window that reaches them.
            for (int r = 0; r < GridHeight - 1; r++)
            {
                for (int c = 0; c < GridWidth - 1; c++)
                {
                    if (gemState[r, c] == 1 && gemDropGrid[r, c] == 0)
                    {
                        // Each unlabelled gem cell opens a new label. The four sweeps then copy it
                        // across every 2×2 window whose four cells share the value and gemState of
                        // a labelled corner cell, growing the label over the connected gem.
                        gemCounter++;
                        gemDropGrid[r, c] = gemCounter;
                        // Windows anchored at a labelled top-left cell.
                        for (int r2 = 0; r2 < GridHeight - 1; r2++)
                        {
                            for (int c2 = 0; c2 < GridWidth - 1; c2++)
                            {
                                if (gemDropGrid[r2, c2] == gemCounter && gridSize[r2, c2] == gridSize[r2 + 1, c2]
                                    && gridSize[r2, c2] == gridSize[r2, c2 + 1] && gridSize[r2, c2] == gridSize[r2 + 1, c2 + 1]
                                    && gemState[r2, c2] == gemState[r2 + 1, c2] && gemState[r2, c2] == gemState[r2, c2 + 1]
                                    && gemState[r2, c2] == gemState[r2 + 1, c2 + 1])
                                {
                                    gemDropGrid[r2 + 1, c2] = gemCounter;
                                    gemDropGrid[r2, c2 + 1] = gemCounter;
                                    gemDropGrid[r2 + 1, c2 + 1] = gemCounter;
                                }
                            }
                        }
                        // Windows anchored at a labelled top-right cell.
                        for (int r2 = 0; r2 < GridHeight - 1; r2++)
                        {
                            for (int c2 = GridWidth - 1; c2 > 0; c2--)
                            {
                                if (gemDropGrid[r2, c2] == gemCounter && gridSize[r2, c2] == gridSize[r2 + 1, c2]
                                    && gridSize[r2, c2] == gridSize[r2, c2 - 1] && gridSize[r2, c2] == gridSize[r2 + 1, c2 - 1]
                                    && gemState[r2, c2] == gemState[r2 + 1, c2] && gemState[r2, c2] == gemState[r2, c2 - 1]
                                    && gemState[r2, c2] == gemState[r2 + 1, c2 - 1])
                                {
                                    gemDropGrid[r2 + 1, c2] = gemCounter;
                                    gemDropGrid[r2, c2 - 1] = gemCounter;
                                    gemDropGrid[r2 + 1, c2 - 1] = gemCounter;
                                }
                            }
                        }
                        // Windows anchored at a labelled bottom-left cell.
                        for (int r2 = GridHeight - 1; r2 > 0; r2--)
                        {
                            for (int c2 = 0; c2 < GridWidth - 1; c2++)
                            {
                                if (gemDropGrid[r2, c2] == gemCounter && gridSize[r2, c2] == gridSize[r2 - 1, c2]
                                    && gridSize[r2, c2] == gridSize[r2, c2 + 1] && gridSize[r2, c2] == gridSize[r2 - 1, c2 + 1]
                                    && gemState[r2, c2] == gemState[r2 - 1, c2] && gemState[r2, c2] == gemState[r2, c2 + 1]
                                    && gemState[r2, c2] == gemState[r2 - 1, c2 + 1])
                                {
                                    gemDropGrid[r2 - 1, c2] = gemCounter;
                                    gemDropGrid[r2, c2 + 1] = gemCounter;
                                    gemDropGrid[r2 - 1, c2 + 1] = gemCounter;
                                }
                            }
                        }
                        // Windows anchored at a labelled bottom-right cell.
                        for (int r2 = GridHeight - 1; r2 > 0; r2--)
                        {
                            for (int c2 = GridWidth - 1; c2 > 0; c2--)
                            {
                                if (gemDropGrid[r2, c2] == gemCounter && gridSize[r2, c2] == gridSize[r2 - 1, c2]
                                   && gridSize[r2, c2] == gridSize[r2, c2 - 1] && gridSize[r2, c2] == gridSize[r2 - 1, c2 - 1]
                                   && gemState[r2, c2] == gemState[r2 - 1, c2] && gemState[r2, c2] == gemState[r2, c2 - 1]
                                   && gemState[r2, c2] == gemState[r2 - 1, c2 - 1])
                                {
                                    gemDropGrid[r2 - 1, c2] = gemCounter;
                                    gemDropGrid[r2, c2 - 1] = gemCounter;
                                    gemDropGrid[r2 - 1, c2 - 1] = gemCounter;
                                }
                            }
                        }
                    }
                }
            }
        }

        //Find the greatest numerical value in the gemDropGrid
        protected int FindMaxValue()
        {
            // Returns the highest label, or 0 when no cell is labelled, which makes it usable as
            // the label count for DropGem.
            int max = 0;
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (gemDropGrid[r, c] > max)
                    {
                        max = gemDropGrid[r, c];
                    }
                }
            }
            return max;
        }

        //Drops a gem the specific amount of rows that the gem can drop
        protected virtual void DropGem(int numberOfGems)
        {
            // For each label, counts the gem's cells in rows 0–15 and how many of them have empty
            // space or the same gem below; only when the two counts match does the gem move down
            // one row. For example, a 2×2 gem in rows 10–11 over an empty row 12 counts 4 cells
            // and 4 holes and drops, but with one cell below it filled it counts 3 holes and
            // stays.
            for (int gemLabel = 1; gemLabel <= numberOfGems; gemLabel++)
            {
                int pieceHoles = 0;
                int pieceCount = 0;
                for (int r = 0; r < GridHeight - 1; r++)
                {
                    for (int c = 0; c < GridWidth; c++)
                    {
                        if (gemDropGrid[r, c] == gemLabel)
                        {
                            pieceCount++;
                            // A cell above another cell of the same gem counts as free, because
                            // that cell moves too.
                            if (gemDropGrid[r + 1, c] == gemDropGrid[r, c] || gridSize[r + 1, c] == -1)
                            {
                                // In row 15 the cell below is on the bottom row; a same-gem cell
                                // there is not counted, so a gem that has reached the bottom row
                                // no longer passes the test.
                                if (r != GridHeight - 2)
                                {
                                    pieceHoles++;
                                }
                            }
                            // A row-15 cell counts as free only if the bottom-row cell beneath it
                            // is empty, which lets a gem make its last step onto the bottom row.
                            if (r == GridHeight - 2 && gridSize[r + 1, c] == -1)
                            {
                                pieceHoles++;
                            }
                        }
                    }
                }
                // Bottom-up, so each cell's destination has already been vacated. All four grids
                // are swapped, so the gem keeps its value, countdown, label and gem state as it
                // falls.
                for (int r = GridHeight - 2; r >= 0; r--)
                {
                    for (int c = GridWidth - 1; c >= 0; c--)
                    {
                        // pieceHoles > 0 skips labels that no longer appear on the board.
                        if (gemDropGrid[r, c] == gemLabel && pieceHoles > 0 && pieceCount > 0 && pieceHoles == pieceCount)
                        {
                            int swapGrid = gridSize[r, c];
                            gridSize[r, c] = gridSize[r + 1, c];
                            gridSize[r + 1, c] = swapGrid;
                            int swapTimer = timerGrid[r, c];
                            timerGrid[r, c] = timerGrid[r + 1, c];
                            timerGrid[r + 1, c] = swapTimer;
                            int swapDropGrid = gemDropGrid[r, c];
                            gemDropGrid[r, c] = gemDropGrid[r + 1, c];
                            gemDropGrid[r + 1, c] = swapDropGrid;
                            int swapGemState = gemState[r, c];
                            gemState[r, c] = gemState[r + 1, c];
                            gemState[r + 1, c] = swapGemState;
                            // Reports that at least one gem moved; the flag is never cleared here.
                            gemDropped = true;
                        }
                    }
                }
            }
        }

        protected void TrackEnemyTimer()
        {
            // On difficulties other than Easy, each tier fills at 2 per unit over 60 units, up to
            // a scale of 120. For example, enemyTimer 90 gives tierOneScale 120 with tierOne
            // latched and tierTwoScale 60, and leaves tierThreeScale at its previous value.
            if (MainMenuScreen.difficulty != Difficulty.Easy)
            {
                if (enemyTimer < 60)
                {
                    tierOneScale = (2f * enemyTimer);
                }
                else if (enemyTimer >= 60)
                {
                    tierOneScale = 120;
                    tierOne = true;
                }

                if (enemyTimer >= 60 && enemyTimer < 120)
                {
                    tierTwoScale = 2f * (enemyTimer - 60);
                }
                else if (enemyTimer >= 120)
                {
                    tierTwoScale = 120;
                    tierTwo = true;
                }

                if (enemyTimer >= 120 && enemyTimer < 180)
                {
                    tierThreeScale = 2f * (enemyTimer - 120);
                }
                else if (enemyTimer >= 180)
                {
                    tierThreeScale = 120;
                    tierThree = true;
                }
            }
            else if (MainMenuScreen.difficulty == Difficulty.Easy)
            {
                // Easy: 1.5 per unit over 80-unit windows, reaching the same 120 at 80, 160 and
                // 240.
                if (enemyTimer < 80)
                {
                    tierOneScale = (1.5f * enemyTimer);
                }
                else if (enemyTimer >= 80)
                {
                    tierOneScale = 120;
                    tierOne = true;
                }

                if (enemyTimer >= 80 && enemyTimer < 160)
                {
                    tierTwoScale = 1.5f * (enemyTimer - 80);
                }
                else if (enemyTimer >= 160)
                {
                    tierTwoScale = 120;
                    tierTwo = true;
                }

                if (enemyTimer >= 160 && enemyTimer < 240)
                {
                    tierThreeScale = 1.5f * (enemyTimer - 160);
                }
                else if (enemyTimer >= 240)
                {
                    tierThreeScale = 120;
                    tierThree = true;
                    
                }
            }
        }

        #region Fail-safe functionality     
        protected int FailsafePieceToBreak()
        {
            // Looks for a 6 sitting on a cell holding 0–5 and returns that cell's value, or -1
            // when there is none. The scan runs top to bottom and left to right, so the last match
            // wins: the lowest one, then the rightmost. For example, a 6 at [8, 3] above a water
            // cell returns the water value.
            int pieceType = -1;
            bool found = false;
            for (int i = 0; i < GridHeight - 1; i++)
            {
                for (int j = 0; j < GridWidth; j++)
                {
                    if (gridSize[i, j] == 6 && gridSize[i + 1, j] != -1 && gridSize[i + 1, j] < 6)
                    {
                        pieceType = gridSize[i + 1, j];
                        found = true; 
                    }
                }
            }
            if (found == true)
            {
                return pieceType;
            }
            else return -1;
        }

        protected void FailsafeBreak(int pieceToBreak)
        {
            // Gives every cell of the chosen value a zero countdown, loose or gem and anywhere on
            // the board, so they all clear at the next FindExplosions.
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (gridSize[r, c] == pieceToBreak)
                    {
                        timerGrid[r, c] = 0;
                    }
                }
            }
        }
        
        protected virtual void NewFailSafe()
        {
            // A charge is earned each time FailsafeTimer reaches 60 while fewer than 3 are held.
            // At 3 charges the timer is held at 0, so no progress builds up. For example, count 1
            // with timer 61 becomes count 2 with timer 0.
            if (failSafe.FailsafeCount < 3 && failSafe.FailsafeTimer >= 60f)
            {
                failSafe.FailsafeCount = failSafe.FailsafeCount + 1;
                failSafe.FailsafeTimer = 0;
            }
            if (failSafe.FailsafeCount == 3)
            {
                failSafe.FailsafeTimer = 0;
            }

        }
        #endregion

        protected void GameOver()
        {
            // The game ends when any of the seven cells in row 0 is filled, when the centre cell
            // of row 1 is filled, or when the third enemy tier has completed.
            if (gridSize[0, 0] != -1 || gridSize[0, 1] != -1 || gridSize[0, 2] != -1 || gridSize[0, 3] != -1 || gridSize[0, 4] != -1 || gridSize[0, 5] != -1 || gridSize[0, 6] != -1
                || gridSize[1, 3] != -1 || tierThree)
            {
                gameOver = true;
            }
            // Checks the static flag rather than only this call's result, then stops the music,
            // plays the drain cue and pushes a GamePlayCleanUpScreen holding this screen.
            if (gameOver)
            {
                AudioManager.StopMusic();
                AudioManager.PlayCue("ElementDrain");
                ScreenManager.AddScreen(new GamePlayCleanUpScreen(this));
            }                       
        }

        protected void ProcessBiggestExplosion()
        {
            // For each element, tallies the cells about to explode: 8 for each gem cell that is
            // the top-left of a full same-element 2×2 window, and 1 for each loose cell; cells
            // holding pieceToBreak are skipped. A gem two rows by three columns scores 16, since
            // only two of its cells anchor windows.
            for (int i = 0; i < 5; i++)
            {
                for (int r = 0; r <= GridHeight - 1; r++)
                {
                    for (int c = 0; c <= GridWidth - 1; c++)
                    {
                        if (timerGrid[r, c] == 0 && gemState[r, c] == 1)
                        {
                            // The row and column bounds guard the +1 reads at the last row and
                            // column.
                            if (r != GridHeight - 1 && c != GridWidth - 1 && gridSize[r + 1, c] == gridSize[r, c] && gridSize[r, c + 1] == gridSize[r, c]
                                && gridSize[r + 1, c + 1] == gridSize[r, c]
                                && gridSize[r, c] == i && gridSize[r,c] != pieceToBreak)
                            {
                                pieceExplosionCounter[i] += 8;
                            }
                        }
                        else if (timerGrid[r, c] == 0 && gemState[r, c] == 0 && gridSize[r, c] < 6 && gridSize[r, c] != pieceToBreak && gridSize[r, c] == i)
                        {
                            pieceExplosionCounter[i]++;
                        }
                    }
                }
                // The record keeps the first element to reach a new maximum; a tie does not
                // replace it.
                if (pieceExplosionCounter[i] > biggestExplosion)
                {
                    biggestExplosion = pieceExplosionCounter[i];
                    biggestExplosionElement = i;
                }
            }
            // The counters are cleared so the next call starts from zero.
            for (int i = 0; i < 5; i++)
            {
                pieceExplosionCounter[i] = 0;
            }
        }

        protected virtual void ProcessScore()
        {
            // Adds 800 × chainMult for each gem window and 100 × chainMult for each loose cell
            // about to explode, skipping pieceToBreak, then zero-pads the text to seven
            // characters. For example, at chainMult 2.25 one 2×2 gem and two loose cells add 1800
            // + 450 = 2250, shown as 0002250 when starting from 0.
            int scoreLength = 7;
            string zero = "";
            for(int i = 0; i <= GridHeight - 1; i++)
            {
                for(int j = 0; j <= GridWidth - 1; j++)
                {
                    if (timerGrid[i, j] == 0 && gemState[i, j] == 1 && gridSize[i, j] < 6)
                    {
                        if (i != GridHeight - 1 && j != GridWidth - 1 && gridSize[i + 1, j] == gridSize[i, j] && gridSize[i, j + 1] == gridSize[i, j]
                            && gridSize[i + 1, j + 1] == gridSize[i, j] && gridSize[i,j] != pieceToBreak)
                        {
                            sScore = "";
                            score = score + (800 * chainMult);
                            // The text is rebuilt from the truncated score after every addition.
                            sScore = System.Convert.ToString((int)score);
                        }
                    }
                    else if (timerGrid[i, j] == 0 && gemState[i, j] == 0 && gridSize[i, j] < 6 && gridSize[i,j] != pieceToBreak)
                    {
                        sScore = "";
                        score = score + (100 * chainMult);                        
                        sScore = System.Convert.ToString((int)score);
                    }
                }
            }

            // Padding is added only when the text is shorter than seven characters, so longer
            // scores are shown in full. If nothing scored, the previous padded text is left as it
            // was.
            for (int i = 0; i < (scoreLength - sScore.Length); i++)
            {
                zero = zero + "0";
            }
            sScore = zero + sScore;
        }

        protected virtual void ProcessBars()
        {
                // Uses the same tallies as ProcessScore, but per element and in bar units: 8 ×
                // chainMult per gem window and 1 × chainMult per loose cell, each capped at the
                // stage requirement. The bar fraction is then recomputed for all five elements.
                for (int i = 0; i < 5; i++)
                {                   
                    for (int r = 0; r <= GridHeight - 1; r++)
                    {
                        for (int c = 0; c <= GridWidth - 1; c++)
                        {
                            if (timerGrid[r, c] == 0 && gemState[r, c] == 1)
                            {
                                if (r != GridHeight - 1 && c != GridWidth - 1 && gridSize[r + 1, c] == gridSize[r, c] && gridSize[r, c + 1] == gridSize[r, c]
                                    && gridSize[r + 1, c + 1] == gridSize[r, c]
                                    && gridSize[r, c] == i && gridSize[r,c] != pieceToBreak)
                                {
                                    // When capped, the counter is set to the requirement itself,
                                    // which lets WinCondition test for exact equality. For
                                    // example, with a requirement of 50, a counter of 45 and a gem
                                    // window at chainMult 1, 45 + 8 = 53 exceeds 50, so the
                                    // counter becomes 50.
                                    if (pieceCounter[i] + (8 * chainMult) <= bars.stageRequirements[i])
                                    {
                                        pieceCounter[i] = pieceCounter[i] + (8 * chainMult);
                                    }
                                    else
                                    {
                                        pieceCounter[i] = bars.stageRequirements[i];                                       
                                    }
                                }
                            }
                            else if (timerGrid[r, c] == 0 && gemState[r, c] == 0 && gridSize[r, c] != 6  && gridSize[r,c] != pieceToBreak 
                                && gridSize[r, c] == i)
                            {
                                // Each loose cell adds chainMult, under the same cap.
                                if (pieceCounter[i] + (1 * chainMult) <= bars.stageRequirements[i])
                                {
                                    pieceCounter[i] = pieceCounter[i] + (1 * chainMult);
                                }
                                else
                                {                               
                                    pieceCounter[i] = bars.stageRequirements[i];
                                }
                            }
                        }
                    }
                    // A fraction of 1 draws a full bar in Draw.
                    barPercentageFull[i] = (pieceCounter[i] / bars.stageRequirements[i]);                    
                }
        }

        protected virtual void WinCondition()
        {
            // The player wins when every element counter equals its requirement exactly. A win
            // stops the music, plays the fill cue and pushes the clean-up screen.
            int count = 0;
            for (int i = 0; i < pieceCounter.Length; i++)
            {
                // Relies on ProcessBars setting the counter to the requirement itself whenever it
                // caps.
                if (pieceCounter[i] == bars.stageRequirements[i])
                {
                    count++;
                }
            }
            if (count == pieceCounter.Length)
            {                
                winCondition = true;                
                AudioManager.StopMusic();
                AudioManager.PlayCue("ElementFill");                
                ScreenManager.AddScreen(new GamePlayCleanUpScreen(this));
            }
        }

        protected virtual void ProcessFreeze()
        {
            // Accumulates freeze weight per element using the same 8 and 1 × chainMult rule as
            // ProcessBars, but with no cap and without clearing earlier values.
            for (int i = 0; i < 5; i++)
            {
                for (int r = 0; r <= GridHeight - 1; r++)
                {
                    for (int c = 0; c <= GridWidth - 1; c++)
                    {
                        if (timerGrid[r, c] == 0 && gemState[r, c] == 1)
                        {
                            if (r != GridHeight - 1 && c != GridWidth - 1 && gridSize[r + 1, c] == gridSize[r, c] && gridSize[r, c + 1] == gridSize[r, c]
                                && gridSize[r + 1, c + 1] == gridSize[r, c] && gridSize[r, c] != pieceToBreak && gridSize[r,c] == i)
                            {
                                piecesBroken[i] += (8 * chainMult);
                            }
                        }
                        else if (timerGrid[r, c] == 0 && gemState[r, c] == 0 && gridSize[r, c] != 6 && gridSize[r, c] != pieceToBreak && gridSize[r,c] == i)
                        {
                            piecesBroken[i] += (1 * chainMult);
                        }
                    }
                }
            }
        }

        protected int CalculateFreeze()
        {
            float totalPiecesBroken = 0;
            // Local that hides the field of the same name; the result is returned, not stored.
            int timerFreeze = 0;
            for (int i = 0; i < piecesBroken.Length; i++)
            {
                // Scales each positive tally in place by that element's bars.timerModifer.
                if (piecesBroken[i] > 0)
                {
                    piecesBroken[i] = piecesBroken[i] * bars.timerModifer[i];
                }
            }
            for (int i = 0; i < piecesBroken.Length; i++)
            {
                totalPiecesBroken = totalPiecesBroken + piecesBroken[i];
            }
            // The first freeze costs 16 weighted units and each further one costs 8. A total of 40
            // gives 1 + (40 − 16) / 8 = 4, and anything under 16 gives 0.
            if (totalPiecesBroken >= 16)
            {
                timerFreeze = 1 + (int)((totalPiecesBroken - 16) / 8);
            }
            else
            {
                timerFreeze = 0;
            }
            return timerFreeze;
        }
    
        protected void ConvertFreeze()
        {
                int length = 3;
                string freezeText = System.Convert.ToString(rollingFreeze);
                string zero = "";
                // rollingFreeze climbs one step every second call until it reaches timerFreeze, so
                // the lock display counts up instead of jumping; reaching a target of 3 from 0
                // takes six calls. It never counts down here.
                if (rollingFreeze < timerFreeze)
                {
                    freezeCounter = freezeCounter + 1;
                    if (freezeCounter == 2)
                    {
                        rollingFreeze = rollingFreeze + 1;
                        freezeCounter = 0;
                    }
                }
                for (int i = 0; i < (length - freezeText.Length); i++)
                {
                    zero = zero + "0";
                }
                freezeText = zero + freezeText;
        }

        protected void PieceAnimator()
        {
            // Sets animatePiece if any loose element cell is about to explode. The break ends only
            // the column loop, but the flag is already set by then.
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (timerGrid[r, c] == 0 && gridSize[r, c] < 5 && gemState[r, c] == 0)
                    {
                        animatePiece = true;
                        break;
                    }
                }
            }
            // Sets animateGem and returns at the first gem cell of an element that is about to
            // explode. Neither flag is cleared here; Update clears them when the animation ends.
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (timerGrid[r, c] == 0 && gridSize[r, c] < 5 && gemState[r, c] == 1)
                    {
                        animateGem = true;
                        return;
                    }
                }
            }
        }

        protected void GemExplode()
        {
            // Visits rows 1–15 and columns 0–5, so the window reads at r + 1 and c + 1 stay on the
            // board; windows anchored in row 0 spawn nothing.
            for (int r = 1; r < GridHeight - 1; r++)
            {
                for (int c = 0; c < GridWidth - 1; c++)
                {
                    // Each top-left cell of a full same-element gem window with a zero countdown
                    // spawns smoke and an explosion for its element and plays the explosion cue.
                    // The cue plays once per window, so a gem two rows by three columns plays it
                    // twice.
                    if (timerGrid[r, c] == 0 && gridSize[r, c] < 5 && gemState[r, c] == 1 && gridSize[r+1,c] == gridSize[r,c] 
                        && gridSize[r,c+1] == gridSize[r,c] && gridSize[r+1,c+1] == gridSize[r,c])
                    {                   
                        // Adding 40, 40 aims at the shared corner of the window's four 40-pixel
                        // cells, which is its centre; single cells use 20, 20 instead.
                        Vector2 GemPosition = Piece.startingPiecePosition + Piece.GridCoordinates(r, c) + new Vector2(40, 40);
                        if (gridSize[r, c] == (int)ElementState.Fire)
                        {
                            fireSmoke.AddParticles(GemPosition);
                            fireExplosion.AddParticles(GemPosition);
                        }
                        else if (gridSize[r, c] == (int)ElementState.Metal)
                        {
                            metalSmoke.AddParticles(GemPosition);
                            metalExplosion.AddParticles(GemPosition);
                        }
                        else if (gridSize[r, c] == (int)ElementState.Stone)
                        {
                            earthSmoke.AddParticles(GemPosition);
                            earthExplosion.AddParticles(GemPosition);
                        }
                        else if (gridSize[r, c] == (int)ElementState.Water)
                        {
                            waterSmoke.AddParticles(GemPosition);
                            waterExplosion.AddParticles(GemPosition);
                        }
                        else if (gridSize[r, c] == (int)ElementState.Wood)
                        {
                            woodSmoke.AddParticles(GemPosition);
                            woodExplosion.AddParticles(GemPosition);
                        }
                        AudioManager.PlayCue("Explosion");
                    }
                    // Ice cells of a type whose animateIce flag is set emit ice particles wherever
                    // a full 2×2 window of that type starts.
                    if (gridSize[r, c] == (int)ElementState.Ice1 && animateIce1 || gridSize[r, c] == (int)ElementState.Ice2 && animateIce2
                        || gridSize[r, c] == (int)ElementState.Ice3 && animateIce3 || gridSize[r, c] == (int)ElementState.Ice4 && animateIce4
                        || gridSize[r, c] == (int)ElementState.Ice5 && animateIce5 || gridSize[r, c] == (int)ElementState.Ice6 && animateIce6
                        && gemState[r, c] == 1)
                    {
                        if (gridSize[r + 1, c] == gridSize[r, c] && gridSize[r, c + 1] == gridSize[r, c] && gridSize[r + 1, c + 1] == gridSize[r, c])
                        {
                            Vector2 GemPosition = Piece.startingPiecePosition + Piece.GridCoordinates(r, c) + new Vector2(40, 40);
                                iceExplosion.AddParticles(GemPosition);
                        }
                    }
                    // Fire-special cells emit coal particles at their own centre while animateFire
                    // is set; they are checked only within the same row and column range as above.
                    if (gridSize[r, c] == (int)ElementState.FireSpecial && animateFire)
                    {                    
                        Vector2 GemPosition = Piece.startingPiecePosition + Piece.GridCoordinates(r, c) + new Vector2(20, 20);
                            coalExplosion.AddParticles(GemPosition);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every Ice1 cell, leaving it empty, out of gem state and without a countdown.
        /// ResetIce2 to ResetIce6 do the same for their own types, and Update calls them when an
        /// explosion animation ends.
        /// </summary>
        private void ResetIce1()
        {
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (gridSize[r, c] == (int)ElementState.Ice1)
                    {
                        gridSize[r, c] = -1;
                        gemState[r, c] = 0;
                        timerGrid[r, c] = -1;
                    }
                }
            }
        }

        private void ResetIce2()
        {
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (gridSize[r, c] == (int)ElementState.Ice2)
                    {
                        gridSize[r, c] = -1;
                        gemState[r, c] = 0;
                        timerGrid[r, c] = -1;
                    }
                }
            }
        }

        private void ResetIce3()
        {
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (gridSize[r, c] == (int)ElementState.Ice3)
                    {
                        gridSize[r, c] = -1;
                        gemState[r, c] = 0;
                        timerGrid[r, c] = -1;
                    }
                }
            }
        }

        private void ResetIce4()
        {
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (gridSize[r, c] == (int)ElementState.Ice4)
                    {
                        gridSize[r, c] = -1;
                        gemState[r, c] = 0;
                        timerGrid[r, c] = -1;
                    }
                }
            }
        }

        private void ResetIce5()
        {
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (gridSize[r, c] == (int)ElementState.Ice5)
                    {
                        gridSize[r, c] = -1;
                        gemState[r, c] = 0;
                        timerGrid[r, c] = -1;
                    }
                }
            }
        }

        private void ResetIce6()
        {
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (gridSize[r, c] == (int)ElementState.Ice6)
                    {
                        gridSize[r, c] = -1;
                        gemState[r, c] = 0;
                        timerGrid[r, c] = -1;
                    }
                }
            }
        }

        protected virtual void DetectCollision()
        {                      
            // Recomputes all six collision flags from scratch, so they describe the board only as
            // of the last call. The rotation flags test just the Center cells of the rotated
            // layout, while the movement flags test both the Center and Attached cells of the
            // current layout.
            piece.RightCollision = false;
            piece.SubBottomCollision = false; 
            piece.LeftCollision = false;
            piece.BottomCollision = false;
            piece.CcwRotation = false;
            piece.CwRotation = false;

            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    // Clockwise is the next state modulo 4 and counter-clockwise is three steps
                    // on, which is the previous state: from state 0 they are 1 and 3.
                    int tempCwState = (piece.State + 1) % 4;
                    if (Piece.PieceData[tempCwState, r, c] == (int)Piece.PieceValues.Center)
                    {
                        int tempRow = (int)piece.positionRow + r;
                        int tempCol = (int)piece.positionCol + c;
                        float tempSubRow = piece.positionRow + r;

                        // A rotated Center cell off the board blocks the rotation outright, and
                        // the other tests are skipped so they cannot index outside the arrays.
                        if (tempRow < 0 || tempRow >= GridHeight || tempCol < 0 || tempCol >= GridWidth)
                        {
                            piece.CwRotation = true;
                        }
                        else
                        {
                            // While the piece sits between rows (fractional positionRow), the cell
                            // also overlaps the row below, which must be empty as well.
                            if (tempRow < GridHeight - 1 && tempSubRow > tempRow && gridSize[tempRow + 1, tempCol] != -1)
                            {
                                piece.CwRotation = true;
                            }
                            // A fractional position past the last row also blocks the rotation.
                            if (tempSubRow > GridHeight - 1)
                            {
                                piece.CwRotation = true;
                            }
                            if (gridSize[tempRow, tempCol] != -1)
                            {
                                piece.CwRotation = true;
                            }
                        }
                    }

                    // The counter-clockwise layout gets the same three tests.
                    int tempCcwState = (piece.State + 3) % 4;
                    if (Piece.PieceData[tempCcwState, r, c] == (int)Piece.PieceValues.Center)
                    {
                        int tempRow = (int)piece.positionRow + r;
                        int tempCol = (int)piece.positionCol + c;
                        float tempSubRow = piece.positionRow + r;

                        if (tempRow < 0 || tempRow >= GridHeight || tempCol < 0 || tempCol >= GridWidth)
                        {
                            piece.CcwRotation = true;
                        }
                        else
                        {
                            if (tempRow < GridHeight - 1 && tempSubRow > tempRow && gridSize[tempRow + 1, tempCol] != -1)
                            {
                                piece.CcwRotation = true;
                            }
                            if (tempSubRow > GridHeight - 1)
                            {
                                piece.CcwRotation = true;
                            }
                            if (gridSize[tempRow, tempCol] != -1)
                            {
                                piece.CcwRotation = true;
                            }
                        }
                    }

                    // The movement flags come from every filled cell of the current layout.
                    if (Piece.PieceData[piece.State, r, c] == (int)Piece.PieceValues.Center || Piece.PieceData[piece.State, r, c] == (int)Piece.PieceValues.Attached)
                    {
                        int tempRow = (int)piece.positionRow + r;
                        int tempCol = (int)piece.positionCol + c;
                        float tempSubRow = piece.positionRow + r;
                        // A tolerance of 0.1 row: near a row boundary, the piece counts as
                        // occupying only one row for the side checks. For a cell at row 5, a
                        // position of 5.05 checks only row 5 beside it, 5.95 only row 6, and 5.5
                        // checks both.
                        float fudgeFactor = 0.1f;

                        // Bottom collision: the cell is on the last row, or the cell directly
                        // below it is filled. The fractional part is not considered.
                        if (tempRow == GridHeight - 1)
                        {
                            piece.BottomCollision = true;
                        }
                        if (tempRow < GridHeight - 1 && gridSize[tempRow + 1, tempCol] != -1)
                        {
                            piece.BottomCollision = true;
                        }


                        if (tempCol == 0)
                        {
                            piece.LeftCollision = true;
                        }
                        // The left side is blocked at column 0, by a filled lower-left cell once
                        // the piece is more than 0.1 into the row, or by a filled left cell while
                        // it is less than 0.9 into it.
                        if (tempRow < GridHeight - 1 && tempSubRow - tempRow > fudgeFactor && tempCol > 0 && gridSize[tempRow + 1, tempCol - 1] != -1)
                        {
                            piece.LeftCollision = true;
                        }
                        if ((1 - (tempSubRow - tempRow)) > fudgeFactor && tempCol > 0 && gridSize[tempRow, tempCol - 1] != -1)
                        {
                            piece.LeftCollision = true;
                        }

                        // The right side mirrors the left-side checks.
                        if (tempCol == GridWidth - 1)
                        {
                            piece.RightCollision = true;
                        }
                        if (tempRow < GridHeight - 1 && (tempSubRow - tempRow) > fudgeFactor && tempCol < GridWidth - 1 && gridSize[tempRow + 1, tempCol + 1] != -1)
                        {
                            piece.RightCollision = true;
                        }
                        if ((1 - (tempSubRow - tempRow)) > fudgeFactor && tempCol < GridWidth - 1 && gridSize[tempRow, tempCol + 1] != -1)
                        {
                            piece.RightCollision = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, pausing the game and moving, rotating or dropping
        /// the current piece.
        /// </summary>
        public override void HandleInput()
        {
            // Pause works even during animations: a pause screen is added over this one and the
            // music is paused.
            if (InputManager.IsActionTriggered(InputManager.Action.PauseGame))
            {
                disconnectedController = false;
                ScreenManager.AddScreen(new PauseGameScreen(this));
                AudioManager.PauseMusic();
            }
            // Every piece control is ignored while an explosion animation is running.
            if (AnimationState == Animation.None)
            {

                #region Keyboard

                // A fresh left, right or down press resets the repeat state; setting counter to 5
                // makes the next held frame the first move.
                if (InputManager.IsActionTriggered(InputManager.Action.PieceLeft)
                    || InputManager.IsActionTriggered(InputManager.Action.PieceRight)
                    || InputManager.IsActionTriggered(InputManager.Action.PieceDown))
                {
                    DetectCollision();
                    counter = 5;
                    framesPressed = 0;
                }

                //Left Move Handle Input
                if (InputManager.IsActionPressed(InputManager.Action.PieceLeft)
                    && !InputManager.IsActionPressed(InputManager.Action.PieceRight)
                    && !InputManager.IsActionTriggered(InputManager.Action.PieceLeft)
                    && !InputManager.IsActionPressed(InputManager.Action.PieceDown)
                    && !InputManager.IsActionTriggered(InputManager.Action.PieceDown))
                {
                    // Held left, without right or down and not on the press frame itself. The
                    // first move comes one frame after the press, the second 18 frames later, then
                    // one every 6 frames; a press on frame 0 moves on frames 1, 19, 25, 31 and so
                    // on.
                    DetectCollision();
                    counter++;
                    if (counter == 6 && framesPressed != 1)
                    {
                        // A placed piece (state 4) no longer moves.
                        if (!piece.LeftCollision && piece.State != 4)
                        {              
                            piece.positionCol--;
                            AudioManager.PlayCue("LeftRightMove");                           
                        }
                        counter = 0;
                        framesPressed++;
                    }
                    // 5 + 13 = 18 frames after the first move comes the second; after that
                    // framesPressed is 2 and the 6-frame step above applies.
                    if (framesPressed == 1 && counter == (5 + 13))
                    {
                        if (!piece.LeftCollision && piece.State != 4)
                        {
                            piece.positionCol--;
                            AudioManager.PlayCue("LeftRightMove");                            
                        }
                        counter = 0;
                        framesPressed++;
                    }
                }

                //Right Move Handle Input
                if (InputManager.IsActionPressed(InputManager.Action.PieceRight)
                    && !InputManager.IsActionPressed(InputManager.Action.PieceLeft)
                    && !InputManager.IsActionTriggered(InputManager.Action.PieceRight)
                    && !InputManager.IsActionPressed(InputManager.Action.PieceDown)
                    && !InputManager.IsActionTriggered(InputManager.Action.PieceDown))
                {
                    // Mirror of the left hold, using the right collision flag.
                    DetectCollision();
                    counter++;
                    if (counter == 6 && framesPressed != 1)
                    {
                        if (!piece.RightCollision && piece.State != 4)
                        {                          
                            piece.positionCol++;
                            AudioManager.PlayCue("LeftRightMove");
                        }
                        counter = 0;
                        framesPressed++;
                    }
                    if (framesPressed == 1 && counter == (5 + 13))
                    {
                        if (!piece.RightCollision && piece.State != 4)
                        {                            
                            piece.positionCol++;
                            AudioManager.PlayCue("LeftRightMove");
                        }
                        counter = 0;
                        framesPressed++;
                    }
                }

                //Down Move Handle Input
                if (InputManager.IsActionPressed(InputManager.Action.PieceDown))
                {
                    // Soft drop: advances the piece in 1/60-row steps, re-checking collisions
                    // after each step, for at most 16 steps per call (safetyCheck 0 to 15), which
                    // is up to about 0.27 row.
                    DetectCollision();
                    if (!piece.BottomCollision && piece.State != 4)
                    {               
                        int safetyCheck = 0;
                        while (!piece.BottomCollision && piece.State != 4 && safetyCheck <= 15)
                        {
                            piece.positionRow += TimerIncrement;
                            safetyCheck++;
                            DetectCollision();                            
                        }
                        if (safetyCheck > 15)
                        {
                            safetyCheck = 0;
                        }
                    }
                    // Resets the sideways counter, so a side hold resumed after releasing down
                    // counts again from 0.
                    counter = 0;
                }

                //Counter Clockwise Rotation Handle Input
                if (InputManager.IsActionTriggered(InputManager.Action.RotateLeft))
                {
                    DetectCollision();
                    // Placed pieces (state 4) and state 5 cannot rotate.
                    if (!piece.CcwRotation && piece.State != 4 && piece.State != 5)
                    {
                        piece.State = (piece.State + 3) % 4;
                        AudioManager.PlayCue("BlockRotate");
                    }
                    else if (piece.CcwRotation && piece.CwRotation && piece.RightCollision && piece.LeftCollision && !piece.BottomCollision && piece.State != 4 && piece.State != 5)
                    {
                        // When both rotations are blocked and the piece is wedged on both sides
                        // but free below, it turns 180 degrees instead, without the rotate sound.
                        piece.State = (piece.State + 2) % 4;
                    }
                }

                //Clockwise Rotation Handle Input
                if (InputManager.IsActionTriggered(InputManager.Action.RotateRight))
                {
                    DetectCollision();
                    if (!piece.CwRotation && piece.State != 4 && piece.State != 5)
                    {
                        piece.State = (piece.State + 1) % 4;
                        AudioManager.PlayCue("BlockRotate");
                    }
                    else if (piece.CcwRotation && piece.CwRotation && piece.RightCollision && piece.LeftCollision && !piece.BottomCollision && piece.State != 4 && piece.State != 5)
                    {
                        // Same 180-degree fallback as for the counter-clockwise turn.
                        piece.State = (piece.State + 2) % 4;
                    }
                }

                //Drop Gem Immediately Handle Input
                if (InputManager.IsActionTriggered(InputManager.Action.PieceHardDown))
                {
                    // The hard drop repeats the 1/60-row step with no step limit until a bottom
                    // collision or placement, then sets HardBottomCollision.
                    while (!piece.BottomCollision && piece.State != 4)
                    {
                        piece.positionRow += TimerIncrement;
                        DetectCollision();
                    }
                    piece.HardBottomCollision = true;
                    // The landing sound plays only when the board has settled, with no loose cell
                    // still falling.
                    if (isSwapped)
                    {
                        AudioManager.PlayCue("HardBottomCollision");
                    }
                }
                
                //Failsafe Handle Input
                if (InputManager.IsActionTriggered(InputManager.Action.Failsafe) && failSafe.FailsafeCount > 0 && failSafe.TriggerCooldown == false)
                {
                    // Needs at least one charge and no cooldown. Using it spends a charge and sets
                    // the cooldown, which this method never clears.
                    failSafe.FailsafeEnabled = true;                    
                    piece.GenerateFailSafe();                    
                    failSafe.FailsafeCount = failSafe.FailsafeCount - 1;
                    failSafe.TriggerCooldown = true;
                    AudioManager.PlayCue("coinflip");
                }
                #endregion
            }
        }
        #endregion

        #region Update & Draw

        // Updates the state of the game: animations, timers and the controller connection.
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Challenge five slows the sheen to 50 ms per frame, and this is reapplied on every
            // update.
            if (MainMenuScreen.challengeFive)
            {
                sheenInterval = 50f;
            }

            // While the failsafe is enabled, the coin rises 20 px per update for 32 updates (from
            // 0 to 640) and advances one of its 10 frames each time more than 50 ms have built up.
            // It then stays at 640, which puts its top at y = −51.
            if (failSafe.FailsafeEnabled == true)
            {
                if (coinSpinCounter <= 620)
                {
                    coinSpinTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    coinSpinCounter += 20;
                    if (coinSpinTimer > coinSpinInterval)
                    {
                        coinSpinCurrentFrame = coinSpinCurrentFrame + 1;
                        if (coinSpinCurrentFrame > coinSpinFrameCounter - 1)
                        {
                            coinSpinCurrentFrame = 0;
                        }
                        coinSpinTimer = 0;
                    }
                }
                // The source rectangle is rebuilt even after the rise stops, so it holds the last
                // frame.
                coinSpinSourceRect = new Rectangle(coinSpinCurrentFrame * coinSpinSpriteWidth, 0, coinSpinSpriteWidth, coinSpinSpriteHeight);
            }
            else if (failSafe.FailsafeEnabled == false)
            {
                // Disabling the failsafe resets the coin to 0, which Draw treats as hidden.
                coinSpinCounter = 0;
            }

            // The play clock runs only while no explosion animation is playing and the screen is
            // active.
            if (AnimationState == Animation.None && IsActive)
            {
                gameTimer = gameTimer + (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // Explosion animation: GemExplode fires once and all particle systems advance. The
            // animation ends after 0.625 s when only gems are exploding, or after the 10
            // exploding-piece frames when loose pieces are. When it ends, FindExplosions clears
            // the zero-countdown cells and the flagged ice types are removed.
            if (AnimationState == Animation.Piece)
            {
                if (exploded == false)
                {
                    GemExplode();
                    exploded = true;
                }

                // Every system is updated on each frame of the animation, not only those that were
                // given particles.
                fireExplosion.Update(gameTime);
                waterExplosion.Update(gameTime);
                woodExplosion.Update(gameTime);
                metalExplosion.Update(gameTime);
                earthExplosion.Update(gameTime);

                fireSmoke.Update(gameTime);
                waterSmoke.Update(gameTime);
                woodSmoke.Update(gameTime);
                metalSmoke.Update(gameTime);
                earthSmoke.Update(gameTime);
                coalSmoke.Update(gameTime);

                iceExplosion.Update(gameTime);
                coalExplosion.Update(gameTime);

                if (animatePiece == false)
                {
                    // In this branch pieceTimer counts seconds; the other branch counts
                    // milliseconds, and each branch resets it to 0.
                    pieceTimer = pieceTimer + (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (pieceTimer > .625f)
                    {
                        pieceTimer = 0;
                        AnimationState = Animation.None;
                        // Cells are removed only now, so throughout the animation they keep their
                        // values and zero countdowns.
                        FindExplosions();
                        animateGem = false;

                        //animation booleans  
                        if (animateIce1)
                        {
                            ResetIce1();
                            animateIce1 = false;
                        }
                        if (animateIce2)
                        {
                            ResetIce2();
                            animateIce2 = false;
                        }
                        if (animateIce3)
                        {
                            ResetIce3();
                            animateIce3 = false;
                        }
                        if (animateIce4)
                        {
                            ResetIce4();
                            animateIce4 = false;
                        }
                        if (animateIce5)
                        {
                            ResetIce5();
                            animateIce5 = false;
                        }
                        if (animateIce6)
                        {
                            ResetIce6();
                            animateIce6 = false;
                        }

                        // Re-arms GemExplode for the next animation.
                        exploded = false;
                    }
                }
                else if (animatePiece == true)
                {
                    // Here pieceTimer is in milliseconds, with one sheet frame per pieceInterval
                    // of 66.67 ms, so the 10 frames take about 0.67 s.
                    pieceTimer = pieceTimer + (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    if (pieceTimer > pieceInterval)
                    {
                        pieceCurrentFrame++;
                        // After the last frame the same end-of-animation work runs as in the
                        // gem-only branch, and animatePiece is cleared as well.
                        if (pieceCurrentFrame > pieceFrameCounter - 1)
                        {
                            AnimationState = Animation.None;
                            pieceCurrentFrame = 0;
                            FindExplosions();
                            animateGem = false;
                            animatePiece = false;

                            //animation booleans  
                            if (animateIce1)
                            {
                                ResetIce1();
                                animateIce1 = false;
                            }
                            if (animateIce2)
                            {
                                ResetIce2();
                                animateIce2 = false;
                            }
                            if (animateIce3)
                            {
                                ResetIce3();
                                animateIce3 = false;
                            }
                            if (animateIce4)
                            {
                                ResetIce4();
                                animateIce4 = false;
                            }
                            if (animateIce5)
                            {
                                ResetIce5();
                                animateIce5 = false;
                            }
                            if (animateIce6)
                            {
                                ResetIce6();
                                animateIce6 = false;
                            }
                            exploded = false;
                        }
                        pieceTimer = 0;
                    }
                    // Frames sit side by side in one row of 40-pixel cells, so frame n starts at x
                    // = 40n.
                    pieceSourceRect = new Rectangle(pieceCurrentFrame * pieceSpriteWidth, 0, pieceSpriteWidth, pieceSpriteHeight);
                }
            }
            // The sheen plays one 19-frame sweep after every 6 s of active time; between sweeps
            // its source rectangle is empty.
            if (IsActive)
            {
                sheenCountTimer = sheenCountTimer + (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (sheenCountTimer >= 6)
                {
                    sheenTimer = sheenTimer + (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (sheenTimer > sheenInterval)
                    {
                        sheenCurrentFrame++;
                        if (sheenCurrentFrame > sheenFrameCounter - 1)
                        {
                            sheenCurrentFrame = 0;
                            // After the last frame, the 6-second wait starts over.
                            sheenCountTimer = 0;
                        }
                        sheenTimer = 0;
                    }

                    sheenSourceRect = new Rectangle(sheenCurrentFrame * sheenSpriteWidth, 0, sheenSpriteWidth, sheenSpriteHeight);
                }
                else
                {
                    // A zero-sized source rectangle is used while waiting between sweeps.
                    sheenSourceRect = new Rectangle(0, 0, 0, 0); 
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (IsActive)
            {                 
                // Only the gamepad chosen on the splash screen matters; the loop visits each
                // PlayerIndex value to find it.
                for (PlayerIndex player = 0; player <= PlayerIndex.Four; player++)
                {
                    if (!GamePad.GetState(player).IsConnected && player == SplashScreen.playerIndex)
                    {
                        disconnectedController = true;
                        break;
                    }
                }
                for (PlayerIndex player = 0; player <= PlayerIndex.Four; player++)
                {
                    if (GamePad.GetState(player).IsConnected && player == SplashScreen.playerIndex)
                    {                        
                        onepause = false;
                        break;
                    }
                }

                // One pause screen is pushed per disconnection, and onepause blocks repeats until
                // the pad reports connected again.
                if (disconnectedController && !onepause)
                {
                    disconnectedController = false;
                    onepause = true;
                    ScreenManager.AddScreen(new PauseGameScreen(this));
                    AudioManager.PauseMusic();
                }
            }
        }        
        
        public override void Draw(GameTime gameTime)
        {
            // Draw order: HUD text and boxes, bars, enemy dials, failsafe and score panels, freeze
            // lock digits, exploding pieces, coin and sheens go in one NonPremultiplied batch.
            // Smoke follows in a second NonPremultiplied batch and explosions in an Additive
            // batch, since blend state is fixed per Begin/End pair.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            //Draws the level/mode label on the upper right hand of the game screen
            if (MainMenuScreen.gameMode == GameMode.Standard || MainMenuScreen.gameMode == GameMode.Endless)
            {                
                /////BLACK TEXT///////
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Level " + System.Convert.ToString((StageData.stage + 1)), new Vector2(929, 19), Color.Black, 0, Vector2.Zero, .666666666666667f, SpriteEffects.None, 0);
                // With the copy above, two black copies offset by ±1 px outline the text; six
                // faint grey copies stepping down and to the right form a shadow, and a white copy
                // is drawn on top. The stage index is shown plus one, so stage 0 reads Level 1.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Level " + System.Convert.ToString((StageData.stage + 1)), new Vector2(931, 21), Color.Black, 0, Vector2.Zero, .666666666666667f, SpriteEffects.None, 0);               
               
                //used for rendering the "shadow effect"
                for (int k = 1; k <= 6; k++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Level " + System.Convert.ToString((StageData.stage + 1)), new Vector2(931 + k, 21 + k),
                    new Color((Byte)64, (Byte)64, (Byte)64, (Byte)128), 0, Vector2.Zero, .666666666666667f, SpriteEffects.None, 0);

                /////WHITE TEXT///////
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Level " + System.Convert.ToString((StageData.stage + 1)), new Vector2(930, 20),
                    Color.White, 0, Vector2.Zero, .666666666666667f, SpriteEffects.None, 0);

            }
            else if (MainMenuScreen.gameMode == GameMode.Challenge)
            {                
                /////BLACK TEXT///////
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Challenge", new Vector2(909, 19), Color.Black, 0, Vector2.Zero, .44444444444444f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Challenge", new Vector2(911, 21), Color.Black, 0, Vector2.Zero, .44444444444444f, SpriteEffects.None, 0);
                              
                //used for rendering the "shadow effect"
                for (int k = 1; k <= 6; k++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Challenge", new Vector2(911 + k, 21 + k), new Color((Byte)64, (Byte)64, (Byte)64, (Byte)128), 0, Vector2.Zero, .44444444444444f, SpriteEffects.None, 0);
                    
                /////WHITE TEXT///////
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Challenge", new Vector2(910, 20), Color.White, 0, Vector2.Zero, .44444444444444f, SpriteEffects.None, 0);

            }
            else if (MainMenuScreen.gameMode == GameMode.Practice)
            {                
                /////BLACK TEXT///////
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Practice", new Vector2(909, 19), Color.Black, 0, Vector2.Zero, .44444444444444f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Practice", new Vector2(911, 21), Color.Black, 0, Vector2.Zero, .44444444444444f, SpriteEffects.None, 0);

                //used for rendering the "shadow effect"
                for (int k = 1; k <= 6; k++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Practice", new Vector2(911 + k, 21 + k),
                    new Color((Byte)64, (Byte)64, (Byte)64, (Byte)128), 0, Vector2.Zero, .44444444444444f, SpriteEffects.None, 0);

                /////WHITE TEXT///////
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Practice", new Vector2(910, 20),
                    Color.White, 0, Vector2.Zero, .44444444444444f, SpriteEffects.None, 0);

            }
           
            //Draws the NEXT word on the upper right hand corner of the game screen

            ///////BLACK TEXT///////
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, nextString, new Vector2(826, 61), Color.Black, 0, Vector2.Zero, .33333333333333f, SpriteEffects.None, 0);
           
            //used for rendering the "shadow effect"       
            for (int k = 1; k <= 3; k++)
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, nextString, new Vector2(826 + k, 61 + k), new Color((Byte)64, (Byte)64, (Byte)64, (Byte)128), 0, Vector2.Zero, .33333333333333f, SpriteEffects.None, 0);


            ///////WHITE TEXT///////
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, nextString, new Vector2(825, 60), Color.White, 0, Vector2.Zero, .33333333333333f, SpriteEffects.None, 0);
           
            // The bar backdrop is drawn at 75% opacity (alpha 191 of 255).
            spriteBatch.Draw(barBackgroundTexture, barBackgroundPosition, new Color(255, 255, 255, 191));

            for (int j = 0; j < 5; j++)
            {
                // Bars stand 70 px apart from x = 128. An origin at the texture's bottom pins each
                // bar's base at y = 389, so the bar grows upward; a 200-px texture at 50% full
                // draws 100 px, from y 289 to 389.
                spriteBatch.Draw(barTextures[j], new Rectangle(128 + (j * 70), 389, 30, (int)(barTextures[j].Height * barPercentageFull[j])), null, Color.White, 0,
                    new Vector2(0, barTextures[j].Height), SpriteEffects.None, 0);
            }

            for (int j = 0; j < 5; j++)
            {
                int rightAlignOffset = 0;
                string remainingText = "";
               // The remaining amount is rounded up, so 82.5 left shows as 83. Shorter numbers
               // shift 9 px right per missing digit, up to three digits, which right-aligns them
               // in the box.
               double remaining = System.Math.Ceiling( bars.stageRequirements[j] - pieceCounter[j]);
               remainingText = System.Convert.ToString(remaining);
               if (remainingText.Length == 3)
               {
                   rightAlignOffset = 0;
               }
               else if (remainingText.Length == 2)
               {
                   rightAlignOffset = 9;
               }
               else if (remainingText.Length == 1)
               {
                   rightAlignOffset = 18;
               }
                spriteBatch.Draw(playerBarBox, new Vector2(112 + (j * 70), 470), Color.White);
                spriteBatch.DrawString(Fonts.ScoreFont, remainingText, new Vector2(112 + (j * 70) + rightAlignOffset, 458), Color.White, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
            }

            // Challenge one replaces the three-tier enemy dial with an empty timer graphic.
            if (!MainMenuScreen.challengeOne)
            {
                spriteBatch.Draw(topFillEnemyBar, enemyBackgroundPosition, Color.White);

                spriteBatch.Draw(leftFillEnemyBar, enemyBackgroundPosition, Color.White);

                spriteBatch.Draw(rightFillEnemyBar, enemyBackgroundPosition, Color.White);

                // Each silver layer is rotated about its centre by its tier scale read as degrees
                // (0.0174532925 is π/180), so a finished tier turns it 120 degrees. With the
                // centre as origin, 768 + 98 + width/2 puts the unrotated top-left at x 866, the
                // dial's x position.
                spriteBatch.Draw(topSilverEnemyBar, 
                    new Rectangle(768 + topSilverEnemyBar.Width / 2 + 98, 216 + topSilverEnemyBar.Height / 2, topSilverEnemyBar.Width, topSilverEnemyBar.Height),
                    null, new Color(255, 255, 255, (int)topAlpha),  (float)(-(0.0174532925199433 * tierOneScale)), new Vector2(topSilverEnemyBar.Width / 2, topSilverEnemyBar.Height / 2), SpriteEffects.None, 0);
                // Once tier one is full, the top silver layer is hidden by setting its alpha to 0.
                if (tierOneScale == 120)
                {
                    topAlpha = 0;
                }
                spriteBatch.Draw(leftFillEnemyBar, enemyBackgroundPosition, Color.White);

                spriteBatch.Draw(leftSilverEnemyBar,
                    new Rectangle(768 + leftSilverEnemyBar.Width  / 2 + 98, 216 + leftSilverEnemyBar.Height / 2, leftSilverEnemyBar.Width, leftSilverEnemyBar.Height),
                    null, Color.White, (float)(-(0.0174532925199433 * tierTwoScale)), new Vector2(leftSilverEnemyBar.Width / 2, leftSilverEnemyBar.Height / 2), SpriteEffects.None, 0);

                spriteBatch.Draw(rightFillEnemyBar, enemyBackgroundPosition, Color.White);

                spriteBatch.Draw(rightSilverEnemyBar,
                    new Rectangle(768 + rightSilverEnemyBar.Width  / 2 + 98, 216 + rightSilverEnemyBar.Height / 2, rightSilverEnemyBar.Width, rightSilverEnemyBar.Height),
                    null, Color.White, (float)(-(0.0174532925199433 * tierThreeScale)), new Vector2(rightSilverEnemyBar.Width / 2, rightSilverEnemyBar.Height / 2), SpriteEffects.None, 0);

                // After the first tier (60 units, or 80 on Easy) the top fill is drawn again over
                // the silver layers.
                if (MainMenuScreen.difficulty != Difficulty.Easy)
                {
                    if (enemyTimer > 60)
                    {
                        spriteBatch.Draw(topFillEnemyBar, enemyBackgroundPosition, Color.White);
                    }
                }
                else 
                {
                    if (MainMenuScreen.difficulty == Difficulty.Easy && enemyTimer > 80)
                    {
                        spriteBatch.Draw(topFillEnemyBar, enemyBackgroundPosition, Color.White);
                    }
                }

                // The overlay goes last so it frames the fills and silver layers.
                spriteBatch.Draw(enemyBarOverlay, enemyBackgroundPosition, new Color(255, 255, 255, 255));

            }

            else if (MainMenuScreen.challengeOne)
            {
                spriteBatch.Draw(challengeEnemyBar, enemyBackgroundPosition, Color.White);
            }

            #region Draw Failsafe Background
            // Failsafe panel: a black copy at −1 px, six translucent grey copies offset 2–7 px for
            // a drop shadow, a black copy at +1 px, then the panel itself.
            spriteBatch.Draw(failsafeTextureWhite, new Vector2(failsafePosition.X - 1, failsafePosition.Y - 1), Color.Black);
            for (int i = 2; i <= 7; i++)
            {
                spriteBatch.Draw(failsafeTextureWhite, new Vector2(failsafePosition.X + i, failsafePosition.Y + i),
                    new Color((Byte)96, (Byte)96, (Byte)96, (Byte)48));
            }
            spriteBatch.Draw(failsafeTextureWhite, new Vector2(failsafePosition.X + 1, failsafePosition.Y + 1), Color.Black);
            spriteBatch.Draw(failsafeTexture, failsafePosition, Color.White);
            #endregion

            // FailSafe and PlayerBars draw themselves inside this same batch.
            failSafe.Draw(this, gameTime);
            bars.Draw(this, gameTime);

            spriteBatch.Draw(scoreBoardTexture, scoreBoardPosition, Color.White);
            // Two grey shadow copies at +2 and +3 px, a black copy at +1 px, then the white score
            // on top.
            for (int i = 2; i < 4; i++)
            {
                spriteBatch.DrawString(Fonts.ScoreFont, sScore, new Vector2(161 + i + 2, 10 + i + 2), new Color((Byte)64, (Byte)64, (Byte)64, (Byte)128));
            }
            spriteBatch.DrawString(Fonts.ScoreFont, sScore, new Vector2(164, 13), Color.Black);
            spriteBatch.DrawString(Fonts.ScoreFont, sScore, new Vector2(163, 12), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

            // The Score label uses the same outline and shadow scheme, with eight shadow copies.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Score", new Vector2(scorePosition.X - 1, scorePosition.Y - 1), Color.Black, 0, Vector2.Zero, .6666666667f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Score", new Vector2(scorePosition.X + 1, scorePosition.Y + 1), Color.Black, 0, Vector2.Zero, .6666666667f, SpriteEffects.None, 0);
            for (int i = 0; i < 8; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Score", new Vector2(scorePosition.X + i, scorePosition.Y + i), new Color((Byte)64, (Byte)64, (Byte)64, (Byte)128), 0, Vector2.Zero, .66666666667f, SpriteEffects.None, 0);
            }
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Score", scorePosition, Color.White, 0, Vector2.Zero, .6666666667f, SpriteEffects.None, 0);

            #region Draw Lock Background
            // The lock box uses the same outline and shadow scheme as the failsafe panel.
            spriteBatch.Draw(lockBoxTextureWhite, new Vector2(lockBoxPosition.X - 1, lockBoxPosition.Y - 1), Color.Black);
            for (int i = 2; i <= 7; i++)
            {
                spriteBatch.Draw(lockBoxTextureWhite, new Vector2(lockBoxPosition.X + i, lockBoxPosition.Y + i),
                    new Color((Byte)96, (Byte)96, (Byte)96, (Byte)48));
            }
            spriteBatch.Draw(lockBoxTextureWhite, new Vector2(lockBoxPosition.X + 1, lockBoxPosition.Y + 1), Color.Black);
            spriteBatch.Draw(lockBoxTexture, lockBoxPosition, Color.White);
            #endregion

            // rollingFreeze is zero-padded to three digits, and each digit is drawn 28 px apart
            // from x = 1010, giving fixed-width slots; 7 shows as 0 0 7.
            int lockLength = 3;
            string lockTemp = System.Convert.ToString(rollingFreeze);
            string lockZero = "";
            for (int i = 0; i < (lockLength - lockTemp.Length); i++)
            {
                lockZero = lockZero + "0";
            }
            lockTemp = lockZero + lockTemp;

            string[] lockChars = new string[lockTemp.Length];
            for (int count = 0; count < lockTemp.Length; count++)
            {
                lockChars[count] = lockTemp[count].ToString();
            }
            for (int count = 0; count < lockChars.Length; count++)
            {
                spriteBatch.DrawString(Fonts.EnemyTimerFont, lockChars[count], new Vector2(1010 + (count * 28), 598), 
                    Fonts.enemyTimerColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            }
                        
            // Exploding loose element cells are drawn with their element's explosion sheet at the
            // frame Update chose. The element value indexes pieceAnimations, so only values 0–4
            // are drawn.
            if (AnimationState == Animation.Piece)
            {
                for (int r = 0; r < GridHeight; r++)
                {
                    for (int c = 0; c < GridWidth; c++)
                    {
                        if (timerGrid[r, c] == 0 && gemState[r, c] == 0 && gridSize[r, c] < 5)
                        {
                            Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(r, c);
                            pieceDestRect = new Rectangle((int)screenPosition.X, (int)screenPosition.Y, pieceSpriteHeight, pieceSpriteWidth);
                            spriteBatch.Draw(pieceAnimations[gridSize[r, c]], pieceDestRect,
                                pieceSourceRect, Color.White);
                        }
                    }
                }
            }

            // The coin rises from y 589 as coinSpinCounter grows, and it is drawn only while that
            // counter is positive.
            Vector2 position = new Vector2(319, 589 - coinSpinCounter);
            coinSpinDestRect = new Rectangle((int)position.X, (int)position.Y, coinSpinSpriteWidth, coinSpinSpriteHeight);
            if (coinSpinCounter > 0)
            {
                spriteBatch.Draw(coinSpin, coinSpinDestRect, coinSpinSourceRect, Color.White);
            }
            
            //draw sheen effect
            if (AnimationState == Animation.None)
            {
                // Sheens are drawn only outside animations, on loose filled cells from row 1 down,
                // skipping cells marked in woodGrid; each element gets its own sheen at alpha 150.
                for (int r = 1; r < GridHeight; r++)
                {
                    for (int c = 0; c < GridWidth; c++)
                    {
                        // Gem cells get no sheen here.
                        if (gridSize[r, c] != -1 && gemState[r, c] == 0 && woodGrid[r,c] != 1)
                        {
                            Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(r, c);
                            destRect = new Rectangle((int)screenPosition.X, (int)screenPosition.Y, sheenSpriteWidth, sheenSpriteHeight);


                            if (gridSize[r, c] == (int)ElementState.Fire)
                            {
                                spriteBatch.Draw(pieceSheens[0], destRect, sheenSourceRect, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)150));
                            }
                            if (gridSize[r, c] == (int)ElementState.Metal)
                            {
                                spriteBatch.Draw(pieceSheens[1], destRect, sheenSourceRect, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)150));
                            }
                            if (gridSize[r, c] == (int)ElementState.Stone)
                            {
                                spriteBatch.Draw(pieceSheens[2], destRect, sheenSourceRect, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)150));
                            }
                            if (gridSize[r, c] == (int)ElementState.Water)
                            {
                                spriteBatch.Draw(pieceSheens[3], destRect, sheenSourceRect, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)150));
                            }
                            if (gridSize[r, c] == (int)ElementState.Wood)
                            {
                                spriteBatch.Draw(pieceSheens[4], destRect, sheenSourceRect, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)150));
                            }
                        }
                    }
                }
            }
            //draw all animated smoke and explosions
            spriteBatch.End(); 
            // Smoke gets its own NonPremultiplied batch after the HUD batch, so it is drawn over
            // it.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            if (AnimationState == Animation.Piece)
            {
                fireSmoke.Draw(this, gameTime);
                waterSmoke.Draw(this, gameTime);
                woodSmoke.Draw(this, gameTime);
                metalSmoke.Draw(this, gameTime);
                earthSmoke.Draw(this, gameTime);
                coalSmoke.Draw(this, gameTime);
            }
            spriteBatch.End();
            // Explosions use additive blending, so overlapping particles brighten instead of
            // covering each other.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            if (AnimationState == Animation.Piece)
            {
                fireExplosion.Draw(this, gameTime);
                waterExplosion.Draw(this, gameTime);
                woodExplosion.Draw(this, gameTime);
                metalExplosion.Draw(this, gameTime);
                earthExplosion.Draw(this, gameTime);
                iceExplosion.Draw(this, gameTime);
                coalExplosion.Draw(this, gameTime);
            }
            spriteBatch.End();
            // base.Draw runs after all three batches have ended.
            base.Draw(gameTime);

        }

        /// <summary>
        /// Draws every gem cell as a base tile with an overlay whose alpha pulses faster and
        /// brighter as the cell's countdown falls. The board corners use fixed tiles, and every
        /// other gem cell picks its tile from its same-gem neighbours.
        /// </summary>
        protected virtual void GemAnimation(GameTime gameTime, SpriteBatch spriteBatch)
        {

            double time = gameTime.TotalGameTime.TotalSeconds;
            // The pulse is base + 25 × (sin + 1), so it ranges from base to base + 50. Countdown 5
            // gives 0–50 at 6 rad/s, 4 gives 55–105, 3 gives 105–155, 2 gives 155–205 and 1 gives
            // 205–255, and 255 still fits in a byte.
            float alpha = (((float)System.Math.Sin(time * 6) + 1) * 25) + 0;

            //gemState 1 = gem, 2 = split piece, 3 = tile
            if (gemState[0, 0] == 1 && gridSize[0,0] < 9)
            {
                // The four board corners are drawn first with fixed tiles (0 top-left, 6
                // bottom-left, 2 top-right, 8 bottom-right), since a gem cell in a corner can only
                // be that corner of its gem. The literals 16 and 6 are the last row and column of
                // the default 17 × 7 board.
                if (timerGrid[0, 0] == 5)
                {
                    alpha = (((float)System.Math.Sin(time * 6) + 1) * 25) + 0;
                }
                // The countdown-5 test is a separate if, so the chain below still runs. A
                // countdown outside 1–5 keeps the alpha from the previous cell drawn.
                if (timerGrid[0, 0] == 4)
                {
                    alpha = (((float)System.Math.Sin(time * 10) + 1) * 25) + 55;
                }
                else if (timerGrid[0, 0] == 3)
                {
                    alpha = (((float)System.Math.Sin(time * 14) + 1) * 25) + 105;
                }
                else if (timerGrid[0,0] == 2)
                {
                    alpha = (((float)System.Math.Sin(time * 20) + 1) * 25) + 155;
                }
                else if (timerGrid[0,0] == 1)
                {
                    alpha = (((float)System.Math.Sin(time * 26) + 1) * 25) + 205;
                }


                // Adding 20, 20 with an origin of 20, 20 centres the 40-px tile on its cell.
                Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(0, 0) + new Vector2(20, 20);
                spriteBatch.Draw(gemDraw[gridSize[0, 0], 0], screenPosition,
                            null, Color.White, 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                spriteBatch.Draw(gemDrawA[gridSize[0, 0], 0], screenPosition,
                        null, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)alpha), 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
            }
            if (gemState[16, 0] == 1 && gridSize[16,0] < 9)
            {
                if (timerGrid[16, 0] == 5)
                {
                    alpha = (((float)System.Math.Sin(time * 6) + 1) * 25) + 0;
                }
                if (timerGrid[16, 0] == 4)
                {
                    alpha = (((float)System.Math.Sin(time * 10) + 1) * 25) + 55;
                }
                else if (timerGrid[16, 0] == 3)
                {
                    alpha = (((float)System.Math.Sin(time * 14) + 1) * 25) + 105;
                }
                else if (timerGrid[16, 0] == 2)
                {
                    alpha = (((float)System.Math.Sin(time * 20) + 1) * 25) + 155;
                }
                else if (timerGrid[16, 0] == 1)
                {
                    alpha = (((float)System.Math.Sin(time * 26) + 1) * 25) + 205;
                }
                Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(16, 0) + new Vector2(20, 20);
                spriteBatch.Draw(gemDraw[gridSize[16, 0], 6], screenPosition,
                        null, Color.White, 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                spriteBatch.Draw(gemDrawA[gridSize[16, 0], 6], screenPosition,
                        null, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)alpha), 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
            }
            if (gemState[0, 6] == 1 && gridSize[0,6] < 9)
            {
                if (timerGrid[0, 6] == 5)
                {
                    alpha = (((float)System.Math.Sin(time * 6) + 1) * 25) + 0;
                }
                if (timerGrid[0, 6] == 4)
                {
                    alpha = (((float)System.Math.Sin(time * 10) + 1) * 25) + 55;
                }
                else if (timerGrid[0, 6] == 3)
                {
                    alpha = (((float)System.Math.Sin(time * 14) + 1) * 25) + 105;
                }
                else if (timerGrid[0, 6] == 2)
                {
                    alpha = (((float)System.Math.Sin(time * 20) + 1) * 25) + 155;
                }
                else if (timerGrid[0, 6] == 1)
                {
                    alpha = (((float)System.Math.Sin(time * 26) + 1) * 25) + 205;
                }

                Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(0, 6) + new Vector2(20, 20);
                spriteBatch.Draw(gemDraw[gridSize[0, 6], 2], screenPosition,
                        null, Color.White, 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                spriteBatch.Draw(gemDrawA[gridSize[0, 6], 2], screenPosition,
                        null, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)alpha), 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
            }
            if (gemState[16, 6] == 1 && gridSize[16,6] < 9)
            {
                if (timerGrid[16, 6] == 5)
                {
                    alpha = (((float)System.Math.Sin(time * 6) + 1) * 25) + 0;
                }
                if (timerGrid[16, 6] == 4)
                {
                    alpha = (((float)System.Math.Sin(time * 10) + 1) * 25) + 55;
                }
                else if (timerGrid[16, 6] == 3)
                {
                    alpha = (((float)System.Math.Sin(time * 14) + 1) * 25) + 105;
                }
                else if (timerGrid[16, 6] == 2)
                {
                    alpha = (((float)System.Math.Sin(time * 20) + 1) * 25) + 155;
                }
                else if (timerGrid[16, 6] == 1)
                {
                    alpha = (((float)System.Math.Sin(time * 26) + 1) * 25) + 205;
                }

                Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(16, 6) + new Vector2(20, 20);
                spriteBatch.Draw(gemDraw[gridSize[16, 6], 8], screenPosition,
                        null, Color.White, 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                spriteBatch.Draw(gemDrawA[gridSize[16, 6], 8], screenPosition,
                        null, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)alpha), 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
            }

            // Corners are skipped here because they were drawn above.
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (r == 0 && c == 0)
                    {

                    }
                    else if (r == 0 && c == GridWidth - 1)
                    {

                    }
                    else if (r == GridHeight - 1 && c == 0)
                    {

                    }
                    else if (r == GridHeight - 1 && c == GridWidth - 1)
                    {

                    }
                    else
                    {
                        // gemDraw has five element rows, and WriteGemsToGrid marks only values 0–4
                        // as gems.
                        if (gemState[r, c] == 1 && gridSize[r,c] < 9)
                        {
                            // The neighbour flags are shared fields, so they are cleared before
                            // each cell; otherwise the previous cell's flags would carry over.
                            leftUpper = false;
                            centerUpper = false;
                            rightUpper = false;
                            left = false;
                            right = false;
                            leftLower = false;
                            centerLower = false;
                            rightLower = false;
                            // Edge cells use the helper that skips the missing side. With the
                            // corners excluded, each edge cell has exactly one missing side.
                            if (r == 0)
                            {
                                CheckTopRow(r, c);
                            }
                            else if (c == 0)
                            {
                                CheckFirstColumn(r, c);
                            }
                            else if (r == GridHeight - 1)
                            {
                                CheckBottomRow(r, c);
                            }
                            else if (c == GridWidth - 1)
                            {
                                CheckLastColumn(r, c);
                            }
                            else
                            {
                                CheckGemSurroundings(r, c);
                            }
                            // DrawGemToGridCenter throws if the flags form no known tile shape.
                            int typeGem = DrawGemToGridCenter(r, c);
                            Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(r, c) + new Vector2(20, 20);

                            if (timerGrid[r, c] == 5)
                            {
                                alpha = (((float)System.Math.Sin(time * 6) + 1) * 25) + 0;
                            }
                            if (timerGrid[r, c] == 4)
                            {
                                alpha = (((float)System.Math.Sin(time * 10) + 1) * 25) + 55;
                            }
                            else if (timerGrid[r, c] == 3)
                            {
                                alpha = (((float)System.Math.Sin(time * 14) + 1) * 25) + 105;
                            }
                            else if (timerGrid[r, c] == 2)
                            {
                                alpha = (((float)System.Math.Sin(time * 20) + 1) * 25) + 155;
                            }
                            else if (timerGrid[r, c] == 1)
                            {
                                alpha = (((float)System.Math.Sin(time * 26) + 1) * 25) + 205;
                            }
                            // The base tile is drawn opaque, with the overlay at the countdown
                            // alpha on top.
                            spriteBatch.Draw(gemDraw[gridSize[r, c], typeGem], screenPosition,
                                null, Color.White, 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                            spriteBatch.Draw(gemDrawA[gridSize[r, c], typeGem], screenPosition,
                                    null, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)alpha), 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Same drawing as the other overload, with every gem shifted pieceIncrement pixels up the
        /// screen; the parameter hides the field of the same name.
        /// </summary>
        protected void GemAnimation(GameTime gameTime, SpriteBatch spriteBatch, int pieceIncrement)
        {
            double time = gameTime.TotalGameTime.TotalSeconds;
            // The starting alpha here is only 0–2, nearly invisible, until a countdown case
            // replaces it.
            float alpha = 0 + (((float)System.Math.Sin(time * 10)) + 1);

            //gemState 1 = gem, 2 = split piece, 3 = tile
            if (gemState[0, 0] == 1 && gridSize[0,0] < 9)
            {
                if (timerGrid[0, 0] == 5)
                {
                    alpha = (((float)System.Math.Sin(time * 6) + 1) * 25) + 0;
                }
                if (timerGrid[0, 0] == 4)
                {
                    alpha = (((float)System.Math.Sin(time * 10) + 1) * 25) + 55;
                }
                else if (timerGrid[0, 0] == 3)
                {
                    alpha = (((float)System.Math.Sin(time * 14) + 1) * 25) + 105;
                }
                else if (timerGrid[0,0] == 2)
                {
                    alpha = (((float)System.Math.Sin(time * 20) + 1) * 25) + 155;
                }
                else if (timerGrid[0,0] == 1)
                {
                    alpha = (((float)System.Math.Sin(time * 26) + 1) * 25) + 205;
                }


                Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(0, 0) + new Vector2(20, 20);
                // Subtracting pieceIncrement from Y moves the tile up the screen.
                spriteBatch.Draw(gemDraw[gridSize[0, 0], 0], new Vector2(screenPosition.X, screenPosition.Y - pieceIncrement),
                            null, Color.White, 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                spriteBatch.Draw(gemDrawA[gridSize[0, 0], 0], new Vector2(screenPosition.X, screenPosition.Y - pieceIncrement),
                        null, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)alpha), 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
            }
            if (gemState[16, 0] == 1 && gridSize[16, 0] < 9)
            {
                if (timerGrid[16, 0] == 5)
                {
                    alpha = (((float)System.Math.Sin(time * 6) + 1) * 25) + 0;
                }
                if (timerGrid[16, 0] == 4)
                {
                    alpha = (((float)System.Math.Sin(time * 10) + 1) * 25) + 55;
                }
                else if (timerGrid[16, 0] == 3)
                {
                    alpha = (((float)System.Math.Sin(time * 14) + 1) * 25) + 105;
                }
                else if (timerGrid[16, 0] == 2)
                {
                    alpha = (((float)System.Math.Sin(time * 20) + 1) * 25) + 155;
                }
                else if (timerGrid[16, 0] == 1)
                {
                    alpha = (((float)System.Math.Sin(time * 26) + 1) * 25) + 205;
                }
                Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(16, 0) + new Vector2(20, 20);
                spriteBatch.Draw(gemDraw[gridSize[16, 0], 6], new Vector2(screenPosition.X, screenPosition.Y - pieceIncrement),
                            null, Color.White, 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                spriteBatch.Draw(gemDrawA[gridSize[16, 0], 6], new Vector2(screenPosition.X, screenPosition.Y - pieceIncrement),
                        null, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)alpha), 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
            }
            if (gemState[0, 6] == 1 && gridSize[0,6] < 9)
            {
                if (timerGrid[0, 6] == 5)
                {
                    alpha = (((float)System.Math.Sin(time * 6) + 1) * 25) + 0;
                }
                if (timerGrid[0, 6] == 4)
                {
                    alpha = (((float)System.Math.Sin(time * 10) + 1) * 25) + 55;
                }
                else if (timerGrid[0, 6] == 3)
                {
                    alpha = (((float)System.Math.Sin(time * 14) + 1) * 25) + 105;
                }
                else if (timerGrid[0, 6] == 2)
                {
                    alpha = (((float)System.Math.Sin(time * 20) + 1) * 25) + 155;
                }
                else if (timerGrid[0, 6] == 1)
                {
                    alpha = (((float)System.Math.Sin(time * 26) + 1) * 25) + 205;
                }

                Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(0, 6) + new Vector2(20, 20);
                spriteBatch.Draw(gemDraw[gridSize[0, 6], 2], new Vector2(screenPosition.X, screenPosition.Y - pieceIncrement),
                        null, Color.White, 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                spriteBatch.Draw(gemDrawA[gridSize[0, 6], 2], new Vector2(screenPosition.X, screenPosition.Y - pieceIncrement),
                        null, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)alpha), 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
            }
            if (gemState[16, 6] == 1 && gridSize[16,6] < 9)
            {
                if (timerGrid[16, 6] == 5)
                {
                    alpha = (((float)System.Math.Sin(time * 6) + 1) * 25) + 0;
                }
                if (timerGrid[16, 6] == 4)
                {
                    alpha = (((float)System.Math.Sin(time * 10) + 1) * 25) + 55;
                }
                else if (timerGrid[16, 6] == 3)
                {
                    alpha = (((float)System.Math.Sin(time * 14) + 1) * 25) + 105;
                }
                else if (timerGrid[16, 6] == 2)
                {
                    alpha = (((float)System.Math.Sin(time * 20) + 1) * 25) + 155;
                }
                else if (timerGrid[16, 6] == 1)
                {
                    alpha = (((float)System.Math.Sin(time * 26) + 1) * 25) + 205;
                }

                Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(16, 6) + new Vector2(20, 20);
                spriteBatch.Draw(gemDraw[gridSize[16, 6], 8], new Vector2(screenPosition.X, screenPosition.Y - pieceIncrement),
                        null, Color.White, 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                spriteBatch.Draw(gemDrawA[gridSize[16, 6], 8], new Vector2(screenPosition.X, screenPosition.Y - pieceIncrement),
                        null, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)alpha), 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
            }

            // Non-corner cells are handled as in the other overload, with the same flag reset and
            // edge-helper choice.
            for (int r = 0; r < GridHeight; r++)
            {
                for (int c = 0; c < GridWidth; c++)
                {
                    if (r == 0 && c == 0)
                    {

                    }
                    else if (r == 0 && c == GridWidth - 1)
                    {

                    }
                    else if (r == GridHeight - 1 && c == 0)
                    {

                    }
                    else if (r == GridHeight - 1 && c == GridWidth - 1)
                    {

                    }
                    else
                    {
                        if (gemState[r, c] == 1 && gridSize[r,c] < 9)
                        {
                            leftUpper = false;
                            centerUpper = false;
                            rightUpper = false;
                            left = false;
                            right = false;
                            leftLower = false;
                            centerLower = false;
                            rightLower = false;
                            if (r == 0)
                            {
                                CheckTopRow(r, c);
                            }
                            else if (c == 0)
                            {
                                CheckFirstColumn(r, c);
                            }
                            else if (r == GridHeight - 1)
                            {
                                CheckBottomRow(r, c);
                            }
                            else if (c == GridWidth - 1)
                            {
                                CheckLastColumn(r, c);
                            }
                            else
                            {
                                CheckGemSurroundings(r, c);
                            }
                            int typeGem = DrawGemToGridCenter(r, c);
                            Vector2 screenPosition = Piece.startingPiecePosition + Piece.GridCoordinates(r, c) + new Vector2(20, 20);

                            if (timerGrid[r, c] == 5)
                            {
                                alpha = (((float)System.Math.Sin(time * 6) + 1) * 25) + 0;
                            }
                            if (timerGrid[r, c] == 4)
                            {
                                alpha = (((float)System.Math.Sin(time * 10) + 1) * 25) + 55;
                            }
                            else if (timerGrid[r, c] == 3)
                            {
                                alpha = (((float)System.Math.Sin(time * 14) + 1) * 25) + 105;
                            }
                            else if (timerGrid[r, c] == 2)
                            {
                                alpha = (((float)System.Math.Sin(time * 20) + 1) * 25) + 155;
                            }
                            else if (timerGrid[r, c] == 1)
                            {
                                alpha = (((float)System.Math.Sin(time * 26) + 1) * 25) + 205;
                            }
                            spriteBatch.Draw(gemDraw[gridSize[r, c], typeGem], new Vector2(screenPosition.X, screenPosition.Y - pieceIncrement),
                                null, Color.White, 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                            spriteBatch.Draw(gemDrawA[gridSize[r, c], typeGem], new Vector2(screenPosition.X, screenPosition.Y - pieceIncrement),
                                    null, new Color((Byte)255, (Byte)255, (Byte)255, (Byte)alpha), 0, new Vector2(20, 20), 1.0f, SpriteEffects.None, 0);
                        }

                    }
                }
            }
        }
        #endregion
    }
}
