/*
 * Element selection screen that places five element balls on a circle around (640, 360) over a
 * rotating wheel image. The player turns the ring one slot at a time, and once an element is
 * chosen the screen fades to black and starts the next screen. The constructor builds the five
 * entries and their starting angles, and LoadContent adds textures and music once the
 * ScreenManager can supply content. HandleInput arms a turn, Update advances it over 30 frames and
 * later steps the fade, and the Selected handlers only record the element and raise transitionOff.
 * When the fade reaches full black, Update writes the choice into the shared StageData and either
 * queues the intro screen or, in practice mode, lets SelectStage pick a gameplay screen from the
 * element and StageData.stage.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Acupwnture
{
    /// <summary>
    /// Keeps each ball's angle in theta and the wheel sprite's angle in rotation; both change by
    /// the same step every frame, so the balls and the wheel art stay aligned while turning.
    /// </summary>
    public class ElementMenuScreen : ElementScreen
    {
        private Vector2 position = new Vector2(640, 360);
        /// <summary>
        /// Ring radius in pixels around the fixed point (640, 360) that every position formula in
        /// the constructor and Update uses.
        /// </summary>
        private float radius = 180;
        /// <summary>
        /// Current angle of each ball in radians, indexed fire, earth, metal, water, wood to match
        /// the constructor and Update. The starting values are 270°, 342°, 54°, 126° and 198°, each
        /// 72° (a fifth of a turn) from the next, and a full turn shifts all five by 72°, so after
        /// each turn every ball sits one slot along the same five slots.
        /// </summary>
        private double[] theta = { 3 * MathHelper.Pi / 2, 3 * MathHelper.Pi / 2 + 2 * MathHelper.Pi / 5, 3 * MathHelper.Pi / 10, 7 * MathHelper.Pi / 10, 11 * MathHelper.Pi / 10 };
        private Texture2D wheelTexture;
        /// <summary>
        /// Point where the wheel's center is drawn, because Draw uses the texture center as the
        /// origin.
        /// </summary>
        private Vector2 wheelPosition;
        private Texture2D backgroundTexture;
        private Vector2 backgroundPosition;
        /// <summary>
        /// Passed in by the caller and only copied to StageData.difficultyModifier when the fade
        /// completes.
        /// </summary>
        private float difficultyModifier;
        /// <summary>
        /// Element enum value stored as an int, set by the Selected handlers and read by Update and
        /// SelectStage; it stays 0 until a handler runs.
        /// </summary>
        private int selectedElement;
        /// <summary>
        /// True from the moment an element is chosen until the fade reaches 255; while it is set,
        /// Update raises transitionAlpha every frame.
        /// </summary>
        private bool transitionOff;
        /// <summary>
        /// Fade amount passed to FadeBackBufferToBlack; it starts at 0 and rises by 5 per frame, so
        /// it equals 255 exactly on the 51st frame.
        /// </summary>
        private int transitionAlpha;
        /// <summary>
        /// False while a turn is running. It also starts false, but with neither direction flag set
        /// Update moves nothing until the first cursor action.
        /// </summary>
        private bool turnFinished;
        /// <summary>
        /// Direction of the current or last turn; HandleInput always sets one of these and clears
        /// the other.
        /// </summary>
        private bool turningDown;
        private bool turningUp;
        /// <summary>
        /// Frames elapsed in the current turn, 0 to 30. HandleInput only accepts a new turn when it
        /// is 0 (no turn yet) or 30 (last turn done), so presses made during a turn are ignored.
        /// </summary>
        private int counter;

        /// <summary>
        /// The same five objects are also in ElementEntries; these fields let Update and
        /// LoadContent reach each one directly.
        /// </summary>
        private ElementEntry fire, earth, metal, water, wood;

        /// <summary>
        /// Wheel sprite angle in radians, changed by the same 2.4° per frame as theta so the wheel
        /// art turns with the balls.
        /// </summary>
        float rotation = 0f;

        /// <summary>
        /// Texture-center origin for drawing the wheel, set in LoadContent; the rotation pivots
        /// around it.
        /// </summary>
        Vector2 center;

        Vector2 descriptionTextPosition;

        private Texture2D fireTexture, earthTexture, metalTexture, waterTexture, woodTexture;

        /// <summary>
        /// Creates the five entries in the same order as theta, places each at (640 + cos θ·180,
        /// 360 + sin θ·180) and wires its Selected event to a handler that records the element.
        /// Textures are not set here; LoadContent assigns them later. The order of the
        /// ElementEntries.Add calls fixes each entry's index, which Draw compares with
        /// selectedElementEntry.
        /// </summary>
        public ElementMenuScreen(float difficultyModifier)
        {
            this.difficultyModifier = difficultyModifier;

            transitionOff = false;

            // Every entry uses Fonts.MenuFont, which Draw also uses to measure and draw the
            // selected entry's Description.
            fire = new ElementEntry();
            fire.Description = "Fire";
            fire.Font = Fonts.MenuFont;
            // Example: theta[0] = 3π/2 gives cos = 0 and sin = −1, so fire starts at (640, 180),
            // straight above the center because screen y grows downward.
            fire.Position = new Vector2(640f + (float)Math.Cos(theta[0]) * radius, 360f + (float)Math.Sin(theta[0]) * radius);
            fire.Selected += FireElementEntrySelected;
            ElementEntries.Add(fire);

            earth = new ElementEntry();
            // The entry for Element.Earth is labelled Stone; Draw shows this text under the wheel,
            // and SelectStage loads StoneGamePlayScreen as this element's own stage.
            earth.Description = "Stone";
            earth.Font = Fonts.MenuFont;
            // Example: theta[1] = 342° gives cos ≈ 0.951 and sin ≈ −0.309, so earth starts near
            // (811, 304).
            earth.Position = new Vector2(640f + (float)Math.Cos(theta[1]) * radius, 360f + (float)Math.Sin(theta[1]) * radius);
            earth.Selected += EarthElementEntrySelected;
            ElementEntries.Add(earth);

            metal = new ElementEntry();
            metal.Description = "Metal";
            metal.Font = Fonts.MenuFont;
            metal.Position = new Vector2(640f + (float)Math.Cos(theta[2]) * radius, 360f + (float)Math.Sin(theta[2]) * radius);
            metal.Selected += MetalElementEntrySelected;
            ElementEntries.Add(metal);

            water = new ElementEntry();
            water.Description = "Water";
            water.Font = Fonts.MenuFont;
            water.Position = new Vector2(640f + (float)Math.Cos(theta[3]) * radius, 360f + (float)Math.Sin(theta[3]) * radius);
            water.Selected += WaterElementEntrySelected;
            ElementEntries.Add(water);

            wood = new ElementEntry();
            wood.Description = "Wood";
            wood.Font = Fonts.MenuFont;
            wood.Position = new Vector2(640f + (float)Math.Cos(theta[4]) * radius, 360f + (float)Math.Sin(theta[4]) * radius);
            wood.Selected += WoodElementEntrySelected;
            ElementEntries.Add(wood);
        }

        /// <summary>
        /// Loads the background, wheel and five ball textures through the game's ContentManager and
        /// hands each ball texture to its entry, so it has to run after the constructor has built
        /// those entries. It also computes the wheel placement from the viewport and starts this
        /// screen's music with PushMusic, which Update later stops with StopMusic in standard and
        /// practice mode.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            backgroundTexture = content.Load<Texture2D>("Graphics/ElementBackground");
            wheelTexture = content.Load<Texture2D>("Graphics/ElementWheelBase");

            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            backgroundPosition = new Vector2(0, 0);
            // The wheel is drawn with its center as origin, so this is where its center lands: ((W
            // − w) / 2 + 250, (H − h) / 2 + 250) with integer division, which equals the viewport
            // center only when the texture is 500 pixels wide and high.
            wheelPosition = new Vector2((viewport.Width - wheelTexture.Width) / 2 + 250, (viewport.Height - wheelTexture.Height) / 2 + 250);

            // Integer halves of the texture size, so an odd width or height rounds the pivot down
            // by half a pixel.
            center = new Vector2(wheelTexture.Width / 2, wheelTexture.Height / 2);

            descriptionTextPosition = wheelPosition + new Vector2(-50, 250);

            fireTexture = content.Load<Texture2D>("Graphics/fireball");
            fire.Texture = fireTexture;

            earthTexture = content.Load<Texture2D>("Graphics/stoneball");
            earth.Texture = earthTexture;

            metalTexture = content.Load<Texture2D>("Graphics/metalball");
            metal.Texture = metalTexture;

            waterTexture = content.Load<Texture2D>("Graphics/waterball");
            water.Texture = waterTexture;

            woodTexture = content.Load<Texture2D>("Graphics/woodball");
            wood.Texture = woodTexture;
            AudioManager.PushMusic("ElementScreen1");
        }

        /// <summary>
        /// Arms a 30-frame turn when a cursor action fires and no turn is running; Update does the
        /// actual movement. Down increases the angles and Up decreases them, and base.HandleInput
        /// runs afterwards in every case.
        /// </summary>
        public override void HandleInput()
        {

            if (InputManager.IsActionTriggered(InputManager.Action.CursorDown))
            {
                // Any counter value from 1 to 29 means a turn is still running, so the press is
                // dropped rather than queued.
                if (counter == 0 || counter == 30)
                {
                    turningDown = true;
                    turningUp = false;
                    // Resetting counter and turnFinished starts a new 30-frame turn in Update.
                    counter = 0;
                    turnFinished = false;
                    AudioManager.PlayCue("ElementRotate");
                }
            }

            if (InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                // This check runs after the Down branch in the same call, and that branch resets
                // counter to 0, so if both actions fire in one frame this one passes too and the
                // Up turn replaces the Down turn.
                if (counter == 0 || counter == 30)
                {
                    turningUp = true;
                    turningDown = false;
                    counter = 0;
                    turnFinished = false;
                    AudioManager.PlayCue("ElementRotate");
                }
            }
            base.HandleInput();
        }

        /// <summary>
        /// Records the choice and starts the fade; nothing is loaded here. Update only reads
        /// selectedElement once transitionAlpha reaches 255, so a later Selected event during the
        /// fade replaces the choice.
        /// </summary>
        private void FireElementEntrySelected(object sender, EventArgs e)
        {

            selectedElement = (int)Element.Fire;
            transitionOff = true;

        }

        /// <summary>
        /// The Stone entry stores Element.Earth.
        /// </summary>
        private void EarthElementEntrySelected(object sender, EventArgs e)
        {
            selectedElement = (int)Element.Earth;
            transitionOff = true;
        }

        private void MetalElementEntrySelected(object sender, EventArgs e)
        {
            selectedElement = (int)Element.Metal;
            transitionOff = true;
        }

        private void WaterElementEntrySelected(object sender, EventArgs e)
        {
            selectedElement = (int)Element.Water;
            transitionOff = true;
        }

        private void WoodElementEntrySelected(object sender, EventArgs e)
        {
            selectedElement = (int)Element.Wood;
            transitionOff = true;
        }

        /// <summary>
        /// Update calls this in practice mode. It picks the gameplay screen for the pair
        /// (selectedElement, StageData.stage) and passes it to LoadingScreen.Load with true and a
        /// new GamePlaySetUpScreen, the same arguments in every branch. Stages 0 to 4 are
        /// single-element screens, 5 to 14 are two-element screens and 15 is SpaceGamePlayScreen.
        /// Within each element's row every single screen appears once in stages 0 to 4 and each of
        /// the ten pair screens once in 5 to 14. A stage outside 0 to 15 or an element outside the
        /// five cases loads nothing.
        /// </summary>
        public void SelectStage()
        {
            switch (selectedElement) {
                // Fire's order for stages 0 to 4 is Wood, Metal, Fire, Water, Stone. In every row,
                // stage 2 is the element's own screen (StoneGamePlayScreen for Earth) and stage 5
                // is a pair screen containing the element, for example FireWood here.
                case (int)Element.Fire:
                    if (StageData.stage == 0)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 1)
                    {
                        LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 2)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 3)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 4)
                    {
                        LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 5)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 6)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 7)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 8)
                    {
                        LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 9)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 10)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 11)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 12)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());

                    }                                
                    if (StageData.stage == 13)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 14)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 15)
                    {
                        // Stage 15 loads SpaceGamePlayScreen in all five element cases.
                        LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    break;
                // Metal's order for stages 0 to 4 is Stone, Wood, Metal, Fire, Water.
                case (int)Element.Metal:
                    if (StageData.stage == 0)
                    {
                        LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 1)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 2)
                    {
                        LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 3)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 4)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 5)
                    {
                        LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 6)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 7)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 8)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 9)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 10)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 11)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 12)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 13)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 14)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 15)
                    {
                        LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    break;
                // Earth's order for stages 0 to 4 is Fire, Water, Stone, Wood, Metal.
                case (int)Element.Earth:
                    if (StageData.stage == 0)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 1)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 2)
                    {
                        LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 3)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                        
                    }
                    if (StageData.stage == 4)
                    {
                        LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 5)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                        
                    }
                    if (StageData.stage == 6)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                        
                    }
                    if (StageData.stage == 7)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 8)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 9)
                    {
                        LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 10)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 11)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 12)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 13)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 14)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 15)
                    {
                        LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    break;
                // Water's order for stages 0 to 4 is Metal, Fire, Water, Stone, Wood.
                case (int)Element.Water:
                    if (StageData.stage == 0)
                    {
                        LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 1)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 2)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 3)
                    {
                        LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 4)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 5)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                        
                    }
                    if (StageData.stage == 6)
                    {
                        LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                        
                    }
                    if (StageData.stage == 7)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 8)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 9)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 10)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 11)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 12)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 13)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());

                    }
                    if (StageData.stage == 14)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 15)
                    {
                        LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    break;
                // Wood's order for stages 0 to 4 is Water, Stone, Wood, Metal, Fire.
                case (int)Element.Wood:
                    if (StageData.stage == 0)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 1)
                    {
                        LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 2)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 3)
                    {
                        LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 4)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 5)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 6)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 7)
                    {
                        LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 8)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 9)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 10)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 11)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 12)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 13)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 14)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    if (StageData.stage == 15)
                    {
                        LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs one step of any running turn, then one step of the fade, then base.Update. A turn
        /// step changes rotation and every theta by 2.4° and recomputes all five ball positions.
        /// After 30 frames turnFinished stops the turn, and counter stays at 30 so that HandleInput
        /// accepts the next turn.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!turnFinished)
            {
                if (turningDown)
                {
                    
                    // Adding to the angle moves the balls clockwise on screen because y grows
                    // downward, and SpriteBatch also turns a sprite clockwise for a positive
                    // rotation, so the wheel and the balls turn the same way.
                    rotation += MathHelper.ToRadians(2.4f);
                    for (int i = 0; i < theta.Length; i++)
                    {
                        theta[i] += MathHelper.ToRadians(2.4f);
                    }
                    // Positions are rebuilt from theta with the constructor's formula, so theta
                    // remains the only source of each ball's place.
                    fire.Position = new Vector2(640f + (float)Math.Cos(theta[0]) * radius, 360f + (float)Math.Sin(theta[0]) * radius);
                    earth.Position = new Vector2(640f + (float)Math.Cos(theta[1]) * radius, 360f + (float)Math.Sin(theta[1]) * radius);
                    metal.Position = new Vector2(640f + (float)Math.Cos(theta[2]) * radius, 360f + (float)Math.Sin(theta[2]) * radius);
                    water.Position = new Vector2(640f + (float)Math.Cos(theta[3]) * radius, 360f + (float)Math.Sin(theta[3]) * radius);
                    wood.Position = new Vector2(640f + (float)Math.Cos(theta[4]) * radius, 360f + (float)Math.Sin(theta[4]) * radius);

                    counter++;
                    // counter reaches 30 on the 30th frame: 30 × 2.4° = 72°, the spacing between
                    // slots.
                    if (counter == 30)
                    {
                        turnFinished = true;
                    }

                }
            }

            // This block is the opposite turn with the same 30 × 2.4° = 72° step. It checks
            // turnFinished again, so a turn that has just finished above is not carried on here.
            if (!turnFinished)
            {
                if (turningUp)
                {
                    
                    // Subtracting moves the balls and the wheel counter-clockwise by the same
                    // amounts.
                    rotation -= MathHelper.ToRadians(2.4f);
                    for (int i = 0; i < theta.Length; i++)
                    {
                        theta[i] -= MathHelper.ToRadians(2.4f);
                    }
                    fire.Position = new Vector2(640f + (float)Math.Cos(theta[0]) * radius, 360f + (float)Math.Sin(theta[0]) * radius);
                    earth.Position = new Vector2(640f + (float)Math.Cos(theta[1]) * radius, 360f + (float)Math.Sin(theta[1]) * radius);
                    metal.Position = new Vector2(640f + (float)Math.Cos(theta[2]) * radius, 360f + (float)Math.Sin(theta[2]) * radius);
                    water.Position = new Vector2(640f + (float)Math.Cos(theta[3]) * radius, 360f + (float)Math.Sin(theta[3]) * radius);
                    wood.Position = new Vector2(640f + (float)Math.Cos(theta[4]) * radius, 360f + (float)Math.Sin(theta[4]) * radius);

                    counter++;
                    if (counter == 30)
                    {
                        turnFinished = true;
                    }

                }
            }

            // Fade-out: transitionAlpha goes 0, 5, 10 and so on, and the equality test passes on
            // the 51st frame at 255. The element and difficulty are copied into StageData first so
            // later screens can read them there.
            if (transitionOff)
            {
                transitionAlpha += 5;
                if (transitionAlpha == 255)
                {
                    StageData.selectedElement = selectedElement;
                    StageData.difficultyModifier = difficultyModifier;
                    
                    // Standard mode starts a run at stage 0 and shows the intro screen. Practice
                    // mode keeps whatever StageData.stage already holds and goes straight to the
                    // matching gameplay screen. Any other mode only writes the StageData fields
                    // before the screen exits.
                    if (MainMenuScreen.gameMode == GameMode.Standard)
                    {
                        // Reset before CalculateStageModifier and CalculateFreezeModifier run, and
                        // before IntroStageScreen receives the stage.
                        StageData.stage = 0;
                        StageData.CalculateStageModifier();
                        StageData.CalculateFreezeModifier();
                        AudioManager.StopMusic();
                        ScreenManager.AddScreen(new IntroStageScreen(StageData.selectedElement, StageData.stage));
                    }
                    else if (MainMenuScreen.gameMode == GameMode.Practice)
                    {
                        StageData.CalculateStageModifier();
                        StageData.CalculateFreezeModifier();
                        AudioManager.StopMusic();
                        // SelectStage reads this screen's selectedElement and the StageData.stage
                        // left from before, after the same modifier and music steps as the
                        // standard branch.
                        SelectStage();
                    }
                    // Clearing the flag stops further fade steps, and ExitScreen removes this menu
                    // after the next screen has been added or loaded.
                    transitionOff = false;
                    ExitScreen();
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws back to front in one NonPremultiplied batch: background, rotated wheel, the five
        /// entries, the selected entry's name, the two side labels and the title. After base.Draw
        /// it fades the back buffer by transitionAlpha. NonPremultiplied lets the half-transparent
        /// gray copies (alpha 128) blend by their alpha, and Deferred mode keeps call order, so
        /// each later string lies on top of the earlier copies.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Start the sprite batch.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Draw the background.
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            // Drawn at wheelPosition with center as origin and the accumulated rotation, so it
            // pivots about its own middle in step with the ball ring.
            spriteBatch.Draw(wheelTexture, wheelPosition, null, Color.White, rotation, center, 1f, SpriteEffects.None, 0);

            // Draw each menu entry in turn.
            for (int i = 0; i < ElementEntries.Count; i++)
            {
                ElementEntry element = ElementEntries[i];

                // An entry is highlighted only while the screen is active; i is the Add order from
                // the constructor.
                bool isSelected = IsActive && (i == selectedElementEntry);
                element.Draw(this, isSelected, gameTime);
            }

            

            // SelectedMenuEntry comes from the base class; a null result or an empty Description
            // skips the name text.
            ElementEntry selectedEntry = SelectedMenuEntry;
            if ((selectedEntry != null) && (!string.IsNullOrEmpty(selectedEntry.Description)))
            {
                // Measured size at scale 1. Halving X here and then subtracting origin / 2 shifts
                // the text left by a quarter of its width and up by half its height, which at the
                // 0.5 draw scale centers it on textPosition and puts its bottom edge at y = 680.
                // Example: a 200×60 measurement becomes origin (100, 60) and offset (50, 30), so
                // on a 1280-wide viewport the 100×30 text spans x 590–690 and y 650–680.
                Vector2 origin = selectedEntry.Font.MeasureString(selectedEntry.Description);
                origin.X = origin.X / 2;
                Vector2 textPosition = new Vector2(viewport.Width / 2, 680);
                // Two black copies one pixel up-left and one pixel down-right of the final spot
                // form an outline.
                spriteBatch.DrawString(selectedEntry.Font, selectedEntry.Description,
                        textPosition - origin / 2f - new Vector2(1f, 1f), Color.Black, 0,
                        Vector2.Zero, 0.5f, 0, 0);
                spriteBatch.DrawString(selectedEntry.Font, selectedEntry.Description,
                        textPosition - origin / 2f + new Vector2(1f, 1f), Color.Black, 0,
                        Vector2.Zero, 0.5f, 0, 0);
                // Six half-transparent gray copies stepping 1 to 6 pixels down-right build a drop
                // shadow under the white text drawn last.
                for (int i = 1; i <= 6; i++)
                {
                    spriteBatch.DrawString(selectedEntry.Font, selectedEntry.Description,
                        textPosition - origin / 2f + new Vector2(i, i), new Color(64, 64, 64, 128), 0,
                        Vector2.Zero, 0.5f, 0, 0);
                }
                
                spriteBatch.DrawString(selectedEntry.Font, selectedEntry.Description,
                        textPosition - origin / 2f, Color.White, 0,
                        Vector2.Zero, 0.5f, 0, 0);
            }

            // The black copies sit at (−3, −1) and (−1, +1) from the white text at (130, 340), and
            // the loop below draws five gray copies, from (130, 342) to (134, 346).
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Destroys", new Vector2(127f, 339f),
                                Color.Black, 0, Vector2.Zero, 0.5f, 0, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Destroys", new Vector2(129f, 341f),
                                Color.Black, 0, Vector2.Zero, 0.5f, 0, 0);
            for (int i = 1; i < 6; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Destroys", new Vector2(129 + i, 341 + i),
                            new Color(64, 64, 64, 128), 0, Vector2.Zero, 0.5f, 0, 0);
            }
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Destroys", new Vector2(130f, 340f),
            Color.White, 0, Vector2.Zero, 0.5f, 0, 0);

            // Black copies one pixel either side of the white text at (960, 340), then five gray
            // copies from (962, 342) to (966, 346).
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Insults", new Vector2(959f, 339f),
                                Color.Black, 0, Vector2.Zero, 0.5f, 0, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Insults", new Vector2(961f, 341f),
                                Color.Black, 0, Vector2.Zero, 0.5f, 0, 0);
            for (int i = 1; i < 6; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Insults", new Vector2(961 + i, 341 + i),
                                new Color(64, 64, 64, 128), 0, Vector2.Zero, 0.5f, 0, 0);
            }
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Insults", new Vector2(960f, 340f),
            Color.White, 0, Vector2.Zero, 0.5f, 0, 0);

            // titlePosition is only the white copy's place; the outline copies at (429, 29) and
            // (431, 31) and the six gray copies from (432, 32) to (437, 37) are written as
            // literals, so moving the title means changing all of them.
            Vector2 titlePosition = new Vector2(430f, 30f);
            spriteBatch.DrawString(Fonts.MenuFont, "Choose An Element", new Vector2(429,29), Color.Black, 0,
                                    Vector2.Zero, 0.5f, 0, 0);
            spriteBatch.DrawString(Fonts.MenuFont, "Choose An Element", new Vector2(431,31), Color.Black, 0,
                                    Vector2.Zero, 0.5f, 0, 0);
            for (int i = 1; i <= 6; i++)
            {
                spriteBatch.DrawString(Fonts.MenuFont, "Choose An Element", new Vector2(431 + i, 31 + i), new Color(64, 64, 64, 128), 0,
                                                    Vector2.Zero, 0.5f, 0, 0);
            }
            spriteBatch.DrawString(Fonts.MenuFont, "Choose An Element", titlePosition, Color.White, 0,
                                    Vector2.Zero, 0.5f, 0, 0);
            spriteBatch.End();

            // base.Draw runs after End, outside this batch.
            base.Draw(gameTime);

            // Runs last so the fade covers everything drawn above; its amount is the same
            // transitionAlpha that Update compares with 255 before leaving the screen.
            ScreenManager.FadeBackBufferToBlack(transitionAlpha);
        }

    }
}
