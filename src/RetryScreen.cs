/*
 * Shows a retry prompt that animates in and then offers Yes and No entries. LoadContent puts the
 * background one screen height above the view and the box past the left edge. Each Update first
 * slides the background down, then slides the box right, then raises a shared alpha that fades in
 * the title and the entries. HandleInput ignores input until that alpha reaches 255. Yes replaces
 * this screen with a new run, chosen from the static game mode, the challenge flags, the element
 * and the stage. No asks for confirmation before loading the main menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Acupwnture
{
    public class RetryScreen : MenuScreen
    {
        Texture2D backgroundTexture;
        /// <summary>
        /// Start point of the background; Draw adds backgroundIncrement to its Y, so this stored
        /// value does not change after LoadContent.
        /// </summary>
        Vector2 backgroundPosition;

        Texture2D boxTexture;
        /// <summary>
        /// Start point of the box; Draw adds boxIncrement to its X instead of moving this value.
        /// </summary>
        Vector2 boxPosition;

        /// <summary>
        /// Pixels the background has moved down so far, from 0 to 720 in steps of 20, so the drop
        /// takes 36 updates and ends with the background at Y = 0 after starting at -720.
        /// </summary>
        int backgroundIncrement;
        /// <summary>
        /// Pixels the box has moved right, from 0 to 900 in steps of 20 (45 updates); starting at X
        /// = -512, it comes to rest at X = 388.
        /// </summary>
        int boxIncrement;

        /// <summary>
        /// These flags mark that the previous slide has finished; each one starts the next phase.
        /// </summary>
        bool backgroundSlideDone;
        /// <summary>
        /// Set once the box reaches 900; from then on every update raises alpha until it reaches
        /// 255.
        /// </summary>
        bool boxSlideDone;

        /// <summary>
        /// Opacity shared by every text draw and by the input gate in HandleInput. It rises by 5
        /// per update once the box stops, so it lands exactly on 255 after 51 updates. A step that
        /// did not divide 255 would pass 255 without equalling it, and input would stay blocked.
        /// </summary>
        int alpha;

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>

        MenuEntry yes;
        MenuEntry no;

        /// <summary>
        /// Builds the two entries with X centred in a 1280-wide area. Y is left at 0 because
        /// LoadContent sets it once the entry count is known.
        /// </summary>
        public RetryScreen()
        {
            backgroundIncrement = 0;
            boxIncrement = 0;

            backgroundSlideDone = false;
            boxSlideDone = false;

            // Create our menu entries.
            yes = new MenuEntry("Yes");
            yes.Font = Fonts.WinScreenFontWhite;
            Vector2 size = Fonts.WinScreenFontWhite.MeasureString("Yes");
            // Draw renders entries at scale 0.6666667, so the measured width is scaled the same
            // way before centring; for example, a 90-pixel width becomes 60, and X = (1280 - 60) /
            // 2 = 610.
            size.X *= 0.666666666f;
            yes.Position = new Vector2((1280 - size.X) / 2, 0);
            // Draw only switches to the highlighted font for an entry that is both selected and
            // Active.
            yes.Active = true;

            no = new MenuEntry("No");
            no.Font = Fonts.WinScreenFontWhite;
            Vector2 size2 = Fonts.WinScreenFontWhite.MeasureString("No");
            size2.X *= 0.666666666f;
            no.Position = new Vector2((1280 - size2.X) / 2, 0);
            no.Active = true;

            // Hook up menu event handlers.
            yes.Selected += YesMenuEntrySelected;
            no.Selected += NoMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(yes);
            MenuEntries.Add(no);
        }

        /// <summary>
        /// Removes this screen, then queues the next run. In any mode but Challenge it defers to
        /// SelectStage. In Challenge mode the first set flag from challengeOne through
        /// challengeFive picks the challenge screen, and GamePlaySetUpScreen is added after it in
        /// every Challenge case, or alone if no flag is set.
        /// </summary>
        void YesMenuEntrySelected(object sender, EventArgs e)
        {
            ExitScreen();
            if (MainMenuScreen.gameMode != GameMode.Challenge)
            {
                SelectStage();
            }
            else if (MainMenuScreen.gameMode == GameMode.Challenge)
            {
                if (MainMenuScreen.challengeOne == true)
                {
                    this.ScreenManager.AddScreen(new ChallengeOne());
                }
                else if (MainMenuScreen.challengeTwo == true)
                {
                    this.ScreenManager.AddScreen(new ChallengeTwo());
                }
                else if (MainMenuScreen.challengeThree == true)
                {
                    this.ScreenManager.AddScreen(new ChallengeThree());
                }
                else if (MainMenuScreen.challengeFour == true)
                {
                    this.ScreenManager.AddScreen(new ChallengeFour());
                }
                else if (MainMenuScreen.challengeFive == true)
                {
                    this.ScreenManager.AddScreen(new ChallengeFive());
                }
                this.ScreenManager.AddScreen(new GamePlaySetUpScreen());
            }
        }

        /// <summary>
        /// Opens a confirmation box instead of leaving at once; Standard mode adds a second line
        /// warning that unsaved data will be lost. Only the Accepted event is hooked, so nothing
        /// here reacts if the box is closed any other way.
        /// </summary>
        void NoMenuEntrySelected(object sender, EventArgs e)
        {
            string message;
            if (MainMenuScreen.gameMode == GameMode.Standard)
            {
                message = "Are you sure you want to quit?\n  All unsaved data will be lost.";
            }
            else
            {
                message = "Are you sure you want to quit?";
            }

            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(message, 230);

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox);

        }

        /// <summary>
        /// Reached only through the confirmation box; it hands a new main menu to LoadingScreen,
        /// passing false where SelectStage passes true.
        /// </summary>
        public void ConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, new MainMenuScreen());
        }

        /// <summary>
        /// The empty override replaces the base cancel behaviour, so a cancel press does nothing
        /// here and the player has to pick Yes or No.
        /// </summary>
        protected override void OnCancel()
        {
        }

        /// <summary>
        /// Input reaches the menu only after the fade has reached 255, so no entry can be chosen
        /// while the screen is still sliding or fading in.
        /// </summary>
        public override void HandleInput()
        {
            if (alpha == 255) { base.HandleInput(); }
        }

        /// <summary>
        /// Loads both textures and sets the start points for the slide-in; Update and Draw measure
        /// every offset from these positions.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/WinScreen/WinScreenBackground");
            // One full 720-pixel height above the top, so the 720 pixels of slide counted in
            // Update bring it to Y = 0.
            backgroundPosition = new Vector2(0, 720 * -1);

            boxTexture = content.Load<Texture2D>("Graphics/WinScreen/LoseScreenBox");
            // Starts 512 pixels left of the edge, vertically centred in the viewport by the box
            // texture's own height.
            boxPosition = new Vector2(512 * -1, (viewport.Height - boxTexture.Height) / 2);

            for (int i = 0; i < MenuEntries.Count; i++)
            {
                // The last entry sits at Y = 370, and each earlier one 80 pixels higher; with two
                // entries, Yes (i = 0) gets 370 - 80 = 290 and No (i = 1) gets 370.
                float position = 370 - ((MenuEntries.Count - 1 - i) * 80);
                MenuEntries[i].Position = new Vector2(MenuEntries[i].Position.X, position);
            }
        }

        /// <summary>
        /// Loads the gameplay screen for the stored element and stage, together with a
        /// GamePlaySetUpScreen. Each of the five elements maps stages 0 to 4 to single-name
        /// screens, stages 5 to 14 to paired-name screens in its own order, and stage 15 to
        /// SpaceGamePlayScreen. An element value outside these five cases, or a stage outside 0 to
        /// 15, loads no screen.
        /// </summary>
        public void SelectStage()
        {
            // For example, element Metal with stage 2 loads MetalGamePlayScreen, while Earth with
            // stage 2 loads StoneGamePlayScreen, because each element orders the same screens
            // differently.
            switch (StageData.selectedElement)
            {
                case (int)Element.Fire:
                    if (StageData.stage == 0)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 1)
                    {
                        LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 2)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 3)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 4)
                    {
                        LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 5)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 6)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 7)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 8)
                    {
                        LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 9)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 10)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 11)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 12)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 13)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 14)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 15)
                    {
                        LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    break;
                // Same pool of screens as Fire in a different order: here stage 0 is Stone and
                // stage 5 is EarthMetal.
                case (int)Element.Metal:
                    if (StageData.stage == 0)
                    {
                        LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 1)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 2)
                    {
                        LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 3)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 4)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 5)
                    {
                        LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 6)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 7)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 8)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 9)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 10)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 11)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 12)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 13)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 14)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 15)
                    {
                        LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    break;
                // Earth starts with Fire at stage 0 and Water at stage 1, and its first paired
                // screen is FireEarth.
                case (int)Element.Earth:
                    if (StageData.stage == 0)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 1)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 2)
                    {
                        LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 3)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 4)
                    {
                        LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 5)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 6)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 7)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 8)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 9)
                    {
                        LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 10)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 11)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 12)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 13)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 14)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 15)
                    {
                        LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    break;
                // Water starts with Metal at stage 0 and uses WaterMetal for stage 5.
                case (int)Element.Water:
                    if (StageData.stage == 0)
                    {
                        LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 1)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 2)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 3)
                    {
                        LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 4)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 5)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 6)
                    {
                        LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 7)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 8)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 9)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 10)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 11)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 12)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 13)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 14)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 15)
                    {
                        LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    break;
                // Wood starts with Water at stage 0 and uses WaterWood for stage 5.
                case (int)Element.Wood:
                    if (StageData.stage == 0)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 1)
                    {
                        LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 2)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 3)
                    {
                        LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 4)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 5)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 6)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 7)
                    {
                        LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 8)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 9)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 10)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 11)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 12)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 13)
                    {
                        LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 14)
                    {
                        LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    else if (StageData.stage == 15)
                    {
                        LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                    }
                    break;
                // Any other element value leaves the method without loading a screen.
                default:
                    break;
            }
        }

        #endregion

        #region Update
        /// <summary>
        /// Advances the three intro phases strictly in order, with fixed pixel and alpha steps per
        /// call. The intro's length is therefore counted in updates, not in elapsed time: 36 for
        /// the background, 45 for the box and 51 for the fade.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (backgroundIncrement < 720)
            {
                backgroundIncrement += 20;
                // The flag is set only on an exact hit; 720 is a multiple of 20, so the 36th step
                // lands on it.
                if (backgroundIncrement == 720)
                {
                    backgroundSlideDone = true;
                }
            }

            // The box phase can begin in the same update that finishes the background, because
            // this check follows that step directly.
            if (backgroundSlideDone)
            {
                if (boxIncrement < 900)
                {
                    boxIncrement += 20;
                    // Same rule as the background phase: 900 must be a multiple of the 20 px step.
                    // Otherwise boxSlideDone stays false, alpha stays 0 and the menu never
                    // accepts input.
                    if (boxIncrement == 900)
                    {
                        boxSlideDone = true;
                    }
                }
            }

            if (boxSlideDone == true)
            {
                if (alpha < 255)
                {
                    alpha += 5;
                }
            }

            // The base menu update runs every frame, whatever the intro phase.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion

        #region Draw

        /// <summary>
        /// Draws the retry screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // NonPremultiplied blending reads the alpha byte of each Color as straight opacity,
            // which lets the alpha field fade the text without scaling its RGB values.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            //draws the components in order...from bottom to top...(background to foreground)
            spriteBatch.Draw(backgroundTexture, new Vector2(backgroundPosition.X, backgroundPosition.Y + backgroundIncrement), Color.White);
            // Both sprites are drawn fully opaque from the first frame; only the text fades.
            spriteBatch.Draw(boxTexture, new Vector2(boxPosition.X + boxIncrement, boxPosition.Y), Color.White);

            //"Try Again?" text
            Vector2 titlesize = Fonts.WinScreenFontWhite.MeasureString("Try Again?");
            // The width is scaled to the 0.6666667 draw scale so the title centres the same way as
            // the entries.
            titlesize.X = titlesize.X * 0.6666667f;
            // The title's base Y is 360 - 110 - 60 = 190. This copy and the next are black and
            // offset one pixel diagonally, at (x - 1, y + 1) and (x + 1, y - 1), to outline the
            // glyphs.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Try Again?", new Vector2((1280 - titlesize.X) / 2 - 1, (720) / 2 - 110 - 59), new Color(0, 0, 0, alpha), 0,
            Vector2.Zero, 0.6666667f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Try Again?", new Vector2((1280 - titlesize.X) / 2 + 1, (720) / 2 - 110 - 61), new Color(0, 0, 0, alpha), 0,
            Vector2.Zero, 0.6666667f, SpriteEffects.None, 0);

            // Seven gray copies at offsets +2 to +8 on both axes, each at half of alpha, stack
            // into a stepped drop shadow toward the lower right.
            for (int i = 2; i <= 8; ++i)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Try Again?", new Vector2((1280 - titlesize.X) / 2 + i, (720) / 2 - 110 - 60 + i), new Color(64, 64, 64, alpha / 2), 0,
                        Vector2.Zero, 0.6666667f, SpriteEffects.None, 0);
            }

            // The white face is drawn last among the WinScreenFontWhite layers, so it sits over
            // both the outline and the shadow.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Try Again?", new Vector2((1280 - titlesize.X) / 2, (720) / 2 - 110 - 60), new Color(255, 255, 255, alpha), 0,
                        Vector2.Zero, 0.6666667f, SpriteEffects.None, 0);

            // Second pass in WinScreenFont at up to 100/255 opacity: alpha 255 gives 100 and alpha
            // 128 gives (int)(100 × 0.502) = 50, so this layer follows the fade at reduced
            // strength.
            spriteBatch.DrawString(Fonts.WinScreenFont, "Try Again?", new Vector2((1280 - titlesize.X) / 2, (720) / 2 - 110 - 60), new Color(255, 255, 255, (int)(100f * ((float)alpha / 255f))), 0,
            Vector2.Zero, 0.6666667f, SpriteEffects.None, 0);

            // Draw each menu entry in turn.
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntry menuEntry = MenuEntries[i];

                // An entry counts as selected only while this screen is active; selectedEntry is
                // the index kept by the base menu.
                bool isSelected = IsActive && (i == selectedEntry);

                // The font is reassigned every frame, so a change made elsewhere lasts only until
                // the next Draw; the selected, active entry gets WinScreenFont and every other
                // entry gets WinScreenFontWhite.
                if (isSelected && menuEntry.Active)
                {
                    menuEntry.Font = Fonts.WinScreenFont;
                }
                else
                {
                    menuEntry.Font = Fonts.WinScreenFontWhite;
                }

                // Entry outline copies are offset (-1, -1) and (+1, +1), unlike the title's two
                // opposite diagonals.
                spriteBatch.DrawString(menuEntry.Font, menuEntry.Text, new Vector2(menuEntry.Position.X - 1, menuEntry.Position.Y - 1), new Color(0, 0, 0, alpha), 0,
                Vector2.Zero, 0.6666667f, SpriteEffects.None, 0);
                spriteBatch.DrawString(menuEntry.Font, menuEntry.Text, new Vector2(menuEntry.Position.X + 1, menuEntry.Position.Y + 1), new Color(0, 0, 0, alpha), 0,
                Vector2.Zero, 0.6666667f, SpriteEffects.None, 0);

                
                // The shadow trail always uses WinScreenFontWhite, whatever font the entry has
                // this frame.
                for (int j = 2; j <= 8; ++j)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, menuEntry.Text, new Vector2(menuEntry.Position.X + j, menuEntry.Position.Y + j), new Color(64, 64, 64, alpha / 2), 0,
                        Vector2.Zero, 0.6666667f, SpriteEffects.None, 0);

                }

                // The face is drawn twice with identical arguments; while alpha is below 255, the
                // two layers blend to a more opaque face than a single draw would give.
                spriteBatch.DrawString(menuEntry.Font, menuEntry.Text, menuEntry.Position, new Color(255, 255, 255, alpha), 0,
                Vector2.Zero, 0.6666667f, SpriteEffects.None, 0);

                spriteBatch.DrawString(menuEntry.Font, menuEntry.Text, menuEntry.Position, new Color(255, 255, 255, alpha), 0,
                Vector2.Zero, 0.6666667f, SpriteEffects.None, 0);
            }

            // End flushes the deferred batch, so everything is drawn in the order submitted above.
            spriteBatch.End();

            // The base Draw runs after End, outside this batch.
            base.Draw(gameTime);

        }

        #endregion
    }
}
