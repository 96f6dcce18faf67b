/*
 * Builds a popup pause menu over a running gameplay screen and routes each choice. The choices are
 * resume, tutorial, tips, an optional stage retry, and quit behind a confirmation box. Which
 * entries exist, and their indexes, depend on MainMenuScreen.gameMode: Retry Stage appears only
 * outside Endless mode, and Quit then moves up into its slot. This class handles input itself,
 * wrapping the selection index and playing sound cues. Retrying removes the paused gameplay screen
 * and rebuilds a stage from StageData and the static challenge flags on MainMenuScreen.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

#endregion
namespace Acupwnture
{
    public class PauseGameScreen : MenuScreen
    {

        /// <summary>
        /// The paused gameplay screen passed to the constructor. Retry removes it from the screen
        /// manager, and the quit confirmation box receives it.
        /// </summary>
        GamePlayScreen screen;

        /// <summary>
        /// Set in LoadContent. Draw uses it without a check, so content must be loaded before the
        /// first draw.
        /// </summary>
        Texture2D boxTexture;

        /// <summary>
        /// Computed once in LoadContent from the viewport at that moment. It is not updated if the
        /// viewport later changes size.
        /// </summary>
        Vector2 boxPosition;

      

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseGameScreen(GamePlayScreen screen)
        {
            this.screen = screen;
            // Flags this screen as a popup for the screen manager. Draw fades whatever lies
            // beneath it instead of covering it fully.
            IsPopup = true;


            // Entries share x = 535 and step down 60 pixels from y = 220. Each uses the pause font
            // at scale 1 and starts active.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            resumeGameMenuEntry.Font = Fonts.PauseScreenFont;
            resumeGameMenuEntry.Position = new Vector2(535, 220);
            resumeGameMenuEntry.Scale = 1;
            // Resume gets no handler here. It is wired to OnCancel after all entries are built, so
            // selecting it follows the same path as Back.
            resumeGameMenuEntry.Active = true;

            MenuEntry tutorialMenuEntry = new MenuEntry("How To Play");
            tutorialMenuEntry.Font = Fonts.PauseScreenFont;
            tutorialMenuEntry.Position = new Vector2(535, 280);
            tutorialMenuEntry.Scale = 1;
            tutorialMenuEntry.Active = true;
            // Subscribing only adds a tutorial screen on top. The pause menu stays open beneath
            // it.
            tutorialMenuEntry.Selected += TutorialEntrySelected;

            MenuEntry tipsMenuEntry = new MenuEntry("Game Tips");
            tipsMenuEntry.Font = Fonts.PauseScreenFont;
            tipsMenuEntry.Position = new Vector2(535, 340);
            tipsMenuEntry.Scale = 1;
            tipsMenuEntry.Active = true;
            tipsMenuEntry.Selected += TipsEntrySelected;

            // The order of adding sets the indexes that selectedEntry uses: Resume is 0, How To
            // Play is 1, and Game Tips is 2.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(tutorialMenuEntry);
            MenuEntries.Add(tipsMenuEntry);

            MenuEntry retryStageMenuEntry;
            // Only non-Endless modes get Retry Stage, at index 3 and y = 400.
            if (MainMenuScreen.gameMode != GameMode.Endless)
            {
                retryStageMenuEntry = new MenuEntry("Retry Stage");
                retryStageMenuEntry.Font = Fonts.PauseScreenFont;
                retryStageMenuEntry.Position = new Vector2(535, 400);
                retryStageMenuEntry.Active = true;
                retryStageMenuEntry.Scale = 1;
                retryStageMenuEntry.Selected += RetryStageMenuEntrySelected;
                MenuEntries.Add(retryStageMenuEntry);
            }
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            quitGameMenuEntry.Font = Fonts.PauseScreenFont;
            // With Retry present, Quit sits at index 4 and y = 460. In Endless it takes index 3
            // and y = 400, the slot Retry would have used, so the list has no gap. The else-if
            // repeats the opposite test, so exactly one position is always assigned.
            if (MainMenuScreen.gameMode != GameMode.Endless)
                quitGameMenuEntry.Position = new Vector2(535, 460);
            else if (MainMenuScreen.gameMode == GameMode.Endless)
                quitGameMenuEntry.Position = new Vector2(535, 400);
            quitGameMenuEntry.Active = true;
            quitGameMenuEntry.Scale = 1;

            // Resume goes through OnCancel, the same method the Back action calls in HandleInput.
            resumeGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(quitGameMenuEntry);
        }

        #endregion

        /// <summary>
        /// Loads graphics content.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
          
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            
            // The pause popup uses the same box image as the lose screen.
            boxTexture = content.Load<Texture2D>("Graphics/WinScreen/LoseScreenBox");
             
            // Centers the box with integer division. For example, a 1280x720 viewport and a
            // 600x400 box give (340, 160), and odd differences are truncated.
            boxPosition = new Vector2(
               (viewport.Width - boxTexture.Width) / 2,
               (viewport.Height - boxTexture.Height) / 2);
            
        }

        public override void HandleInput()
        {
            // Moving up from index 0 wraps to the last entry. That is index 3 in Endless mode,
            // where there are four entries, and index 4 otherwise.
            if (InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = MenuEntries.Count - 1;

                AudioManager.PlayCue("MenuUpDown");
            }

                // Checked independently of Up, so both can act in one frame and cancel out. Moving
                // down past the last entry wraps to 0.
                if (InputManager.IsActionTriggered(InputManager.Action.CursorDown))
                {
                    selectedEntry++;

                    if (selectedEntry >= MenuEntries.Count)
                        selectedEntry = 0;

                    AudioManager.PlayCue("MenuUpDown");
                }

                // Confirm and Back are exclusive: Confirm takes priority when both fire in the
                // same frame.
                if (InputManager.IsActionTriggered(InputManager.Action.Confirm))
                {
                    // Index 0 is always Resume in every mode, so music resumes before the entry's
                    // handler runs.
                    if (selectedEntry == 0)
                    {
                        AudioManager.ResumeMusic();
                    }
                    OnSelectEntry(selectedEntry);
                    // Reset after selecting, so the highlight is back on Resume when the player
                    // returns from a tutorial, tips or message box screen.
                    selectedEntry = 0;
                    AudioManager.PlayCue("ConfirmMode");
                }
                else if (InputManager.IsActionTriggered(InputManager.Action.Back))
                {
                    // Back cancels the popup and resumes music, just like choosing Resume.
                    OnCancel();
                    AudioManager.ResumeMusic();
                }
        }


        protected void TutorialEntrySelected(object sender, EventArgs e)
        {
            // The tutorial screen is added on top of the pause screen without exiting it.
            ScreenManager.AddScreen(new TutorialOne());
        }

        protected void TipsEntrySelected(object sender, EventArgs e)
        {
            // Same pattern as the tutorial: the tips screen stacks over the pause menu.
            ScreenManager.AddScreen(new TipsOne());
        }

        /// <summary>
        /// Event handler for when the Retry Stage menu entry is selected.
        /// </summary>
        protected void RetryStageMenuEntrySelected(object sender, EventArgs e)
        {
            // Music is stopped, this popup exits, and the paused gameplay screen is removed before
            // any new stage screen is added. That way the retry starts from new screen instances
            // rather than the paused one.
            AudioManager.StopMusic();
            ExitScreen();
            ScreenManager.RemoveScreen(screen);
            // Standard mode goes through an intro screen built from the stored element and stage.
            // Practice and Challenge add the stage directly. Endless never reaches here, because
            // the Retry entry does not exist in that mode.
            if (MainMenuScreen.gameMode == GameMode.Standard)
            {
                ScreenManager.AddScreen(new IntroStageScreen(StageData.selectedElement, StageData.stage));
            }
            else if (MainMenuScreen.gameMode == GameMode.Practice)
            {
                // Practice rebuilds the stage from StageData.selectedElement and StageData.stage.
                SelectStage();
            }
            else if (MainMenuScreen.gameMode == GameMode.Challenge)
            {
                // The first challenge flag that is true wins, checked from one to five. If none is
                // set, no challenge screen is added, but the setup screen still is.
                if (MainMenuScreen.challengeOne)
                {
                    ScreenManager.AddScreen(new ChallengeOne());
                }
                else if (MainMenuScreen.challengeTwo)
                {
                    ScreenManager.AddScreen(new ChallengeTwo());
                }
                else if (MainMenuScreen.challengeThree)
                {
                    ScreenManager.AddScreen(new ChallengeThree());
                }
                else if (MainMenuScreen.challengeFour)
                {
                    ScreenManager.AddScreen(new ChallengeFour());
                }
                else if (MainMenuScreen.challengeFive)
                {
                    ScreenManager.AddScreen(new ChallengeFive());
                }
                // The setup screen is added after whichever challenge screen was added, in every
                // Challenge case.
                ScreenManager.AddScreen(new GamePlaySetUpScreen());
            }
        }

        /// <summary>
        /// Maps StageData.selectedElement and a stage index from 0 to 15 to a new gameplay screen,
        /// then adds GamePlaySetUpScreen after it. Each element has its own stage order. An element
        /// or stage outside these cases adds no gameplay screen, yet the setup screen is still
        /// added.
        /// </summary>
        private void SelectStage()
        {
            // Each case compares the stored int against an Element value cast to int. In every
            // case, stages 0–4 are the five single screens (Wood, Metal, Fire, Water, Stone) in a
            // rotated cycle. Stages 5–9 are FireWood, WaterWood, WaterMetal, EarthMetal and
            // FireEarth in a rotated cycle, and stages 10–14 are the other five pair screens.
            // Stage 15 is Space.
            switch (StageData.selectedElement)
            {
                case (int)Element.Fire:
                    // Fire runs Wood, Metal, Fire, Water, Stone for stages 0–4. Its own screen,
                    // Fire, is stage 2.
                    if (StageData.stage == 0)
                    {
                        ScreenManager.AddScreen(new WoodGamePlayScreen());
                    }
                    else if (StageData.stage == 1)
                    {
                        ScreenManager.AddScreen(new MetalGamePlayScreen());
                    }
                    else if (StageData.stage == 2)
                    {
                        ScreenManager.AddScreen(new FireGamePlayScreen());
                    }
                    else if (StageData.stage == 3)
                    {
                        ScreenManager.AddScreen(new WaterGamePlayScreen());
                    }
                    else if (StageData.stage == 4)
                    {
                        ScreenManager.AddScreen(new StoneGamePlayScreen());
                    }
                    else if (StageData.stage == 5)
                    {
                        ScreenManager.AddScreen(new FireWoodGamePlayScreen());
                    }
                    else if (StageData.stage == 6)
                    {
                        ScreenManager.AddScreen(new WaterWoodGamePlayScreen());
                    }
                    else if (StageData.stage == 7)
                    {
                        ScreenManager.AddScreen(new WaterMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 8)
                    {
                        ScreenManager.AddScreen(new EarthMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 9)
                    {
                        ScreenManager.AddScreen(new FireEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 10)
                    {
                        ScreenManager.AddScreen(new WoodMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 11)
                    {
                        ScreenManager.AddScreen(new FireMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 12)
                    {
                        ScreenManager.AddScreen(new WoodEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 13)
                    {
                        ScreenManager.AddScreen(new FireWaterGamePlayScreen());
                    }
                    else if (StageData.stage == 14)
                    {
                        ScreenManager.AddScreen(new WaterEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 15)
                    {
                        ScreenManager.AddScreen(new SpaceGamePlayScreen());
                    }
                    break;
                // Metal starts the same cycle one step earlier: Stone, Wood, Metal, Fire, Water.
                // Metal is at stage 2.
                case (int)Element.Metal:
                    if (StageData.stage == 0)
                    {
                        ScreenManager.AddScreen(new StoneGamePlayScreen());
                    }
                    else if (StageData.stage == 1)
                    {
                        ScreenManager.AddScreen(new WoodGamePlayScreen());
                    }
                    else if (StageData.stage == 2)
                    {
                        ScreenManager.AddScreen(new MetalGamePlayScreen());
                    }
                    else if (StageData.stage == 3)
                    {
                        ScreenManager.AddScreen(new FireGamePlayScreen());
                    }
                    else if (StageData.stage == 4)
                    {
                        ScreenManager.AddScreen(new WaterGamePlayScreen());
                    }
                    else if (StageData.stage == 5)
                    {
                        // Stage 5 here is EarthMetal, a rotation of Fire's pair order by two
                        // places.
                        ScreenManager.AddScreen(new EarthMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 6)
                    {
                        ScreenManager.AddScreen(new FireEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 7)
                    {
                        ScreenManager.AddScreen(new FireWoodGamePlayScreen());
                    }
                    else if (StageData.stage == 8)
                    {
                        ScreenManager.AddScreen(new WaterWoodGamePlayScreen());
                    }
                    else if (StageData.stage == 9)
                    {
                        ScreenManager.AddScreen(new WaterMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 10)
                    {
                        ScreenManager.AddScreen(new WoodEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 11)
                    {
                        ScreenManager.AddScreen(new WoodMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 12)
                    {
                        ScreenManager.AddScreen(new WaterEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 13)
                    {
                        ScreenManager.AddScreen(new FireMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 14)
                    {
                        ScreenManager.AddScreen(new FireWaterGamePlayScreen());
                    }
                    else if (StageData.stage == 15)
                    {
                        ScreenManager.AddScreen(new SpaceGamePlayScreen());
                    }
                    break;
                // Earth runs Fire, Water, Stone, Wood, Metal. Stone is at stage 2.
                case (int)Element.Earth:
                    if (StageData.stage == 0)
                    {
                        ScreenManager.AddScreen(new FireGamePlayScreen());
                    }
                    else if (StageData.stage == 1)
                    {
                        ScreenManager.AddScreen(new WaterGamePlayScreen());
                    }
                    else if (StageData.stage == 2)
                    {
                        ScreenManager.AddScreen(new StoneGamePlayScreen());
                    }
                    else if (StageData.stage == 3)
                    {
                        ScreenManager.AddScreen(new WoodGamePlayScreen());
                    }
                    else if (StageData.stage == 4)
                    {
                        ScreenManager.AddScreen(new MetalGamePlayScreen());
                    }
                    else if (StageData.stage == 5)
                    {
                        ScreenManager.AddScreen(new FireEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 6)
                    {
                        ScreenManager.AddScreen(new FireWoodGamePlayScreen());
                    }
                    else if (StageData.stage == 7)
                    {
                        ScreenManager.AddScreen(new WaterWoodGamePlayScreen());
                    }
                    else if (StageData.stage == 8)
                    {
                        ScreenManager.AddScreen(new WaterMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 9)
                    {
                        ScreenManager.AddScreen(new EarthMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 10)
                    {
                        ScreenManager.AddScreen(new FireWaterGamePlayScreen());
                    }
                    else if (StageData.stage == 11)
                    {
                        ScreenManager.AddScreen(new WaterEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 12)
                    {
                        ScreenManager.AddScreen(new FireMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 13)
                    {
                        ScreenManager.AddScreen(new WoodEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 14)
                    {
                        ScreenManager.AddScreen(new WoodMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 15)
                    {
                        ScreenManager.AddScreen(new SpaceGamePlayScreen());
                    }
                    break;
                // Water runs Metal, Fire, Water, Stone, Wood. Water is at stage 2.
                case (int)Element.Water:
                    if (StageData.stage == 0)
                    {
                        ScreenManager.AddScreen(new MetalGamePlayScreen());
                    }
                    else if (StageData.stage == 1)
                    {
                        ScreenManager.AddScreen(new FireGamePlayScreen());
                    }
                    else if (StageData.stage == 2)
                    {
                        ScreenManager.AddScreen(new WaterGamePlayScreen());
                    }
                    else if (StageData.stage == 3)
                    {
                        ScreenManager.AddScreen(new StoneGamePlayScreen());
                    }
                    else if (StageData.stage == 4)
                    {
                        ScreenManager.AddScreen(new WoodGamePlayScreen());
                    }
                    else if (StageData.stage == 5)
                    {
                        ScreenManager.AddScreen(new WaterMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 6)
                    {
                        ScreenManager.AddScreen(new EarthMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 7)
                    {
                        ScreenManager.AddScreen(new FireEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 8)
                    {
                        ScreenManager.AddScreen(new FireWoodGamePlayScreen());
                    }
                    else if (StageData.stage == 9)
                    {
                        ScreenManager.AddScreen(new WaterWoodGamePlayScreen());
                    }
                    else if (StageData.stage == 10)
                    {
                        ScreenManager.AddScreen(new FireMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 11)
                    {
                        ScreenManager.AddScreen(new FireWaterGamePlayScreen());
                    }
                    else if (StageData.stage == 12)
                    {
                        ScreenManager.AddScreen(new WoodMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 13)
                    {
                        ScreenManager.AddScreen(new WaterEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 14)
                    {
                        ScreenManager.AddScreen(new WoodEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 15)
                    {
                        ScreenManager.AddScreen(new SpaceGamePlayScreen());
                    }
                    break;
                // Wood runs Water, Stone, Wood, Metal, Fire. Wood is at stage 2.
                case (int)Element.Wood:
                    if (StageData.stage == 0)
                    {
                        ScreenManager.AddScreen(new WaterGamePlayScreen());
                    }
                    else if (StageData.stage == 1)
                    {
                        ScreenManager.AddScreen(new StoneGamePlayScreen());
                    }
                    else if (StageData.stage == 2)
                    {
                        ScreenManager.AddScreen(new WoodGamePlayScreen());
                    }
                    else if (StageData.stage == 3)
                    {
                        ScreenManager.AddScreen(new MetalGamePlayScreen());
                    }
                    else if (StageData.stage == 4)
                    {
                        ScreenManager.AddScreen(new FireGamePlayScreen());
                    }
                    else if (StageData.stage == 5)
                    {
                        ScreenManager.AddScreen(new WaterWoodGamePlayScreen());
                    }
                    else if (StageData.stage == 6)
                    {
                        ScreenManager.AddScreen(new WaterMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 7)
                    {
                        ScreenManager.AddScreen(new EarthMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 8)
                    {
                        ScreenManager.AddScreen(new FireEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 9)
                    {
                        ScreenManager.AddScreen(new FireWoodGamePlayScreen());
                    }
                    else if (StageData.stage == 10)
                    {
                        ScreenManager.AddScreen(new WaterEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 11)
                    {
                        ScreenManager.AddScreen(new WoodEarthGamePlayScreen());
                    }
                    else if (StageData.stage == 12)
                    {
                        ScreenManager.AddScreen(new FireWaterGamePlayScreen());
                    }
                    else if (StageData.stage == 13)
                    {
                        ScreenManager.AddScreen(new WoodMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 14)
                    {
                        ScreenManager.AddScreen(new FireMetalGamePlayScreen());
                    }
                    else if (StageData.stage == 15)
                    {
                        ScreenManager.AddScreen(new SpaceGamePlayScreen());
                    }
                    break;
            }

            // Added after the gameplay screen in every path through the switch, including when
            // nothing matched.
            ScreenManager.AddScreen(new GamePlaySetUpScreen());
        }

        /// <summary>
        /// Draws the pause menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
           
            // Darkens the screens beneath the popup before the box and entries are drawn over it.
            // The value 230 is passed as the fade amount.
            ScreenManager.FadeBackBufferToBlack(230);

            // The box and all entries are drawn inside one Begin/End pair.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(boxTexture, boxPosition, Color.White);

            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntry menuEntry = MenuEntries[i];

                // An entry shows as selected only while IsActive is true and its index matches
                // selectedEntry.
                bool isSelected = IsActive && (i == selectedEntry);

                Color color;
                // The selected active entry is dark red, other active entries use
                // Fonts.mainMenuColor, and inactive entries are grey. The constructor creates
                // every entry as active.
                if (isSelected && menuEntry.Active)
                {
                    color = new Color(192, 0, 0);
                }
                else if (menuEntry.Active)
                {
                    color = Fonts.mainMenuColor;
                }
                else
                {
                    color = new Color(128, 128, 128);
                }
             
                menuEntry.Draw(this, isSelected, gameTime, color);
            }
            spriteBatch.End();
            
        }
        public void QuitGameMenuEntrySelected(object sender, EventArgs e)
        {
            string message;
            // Only Standard mode warns that unsaved data will be lost. Practice, Challenge and
            // Endless get the short question.
            if (MainMenuScreen.gameMode == GameMode.Standard)
            {
                message = "Are you sure you want to quit?\n  All unsaved data will be lost.";
            }
            else
            {
                message = "Are you sure you want to quit?";
            }
            // The box receives both the paused gameplay screen and this pause menu.
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(message, screen, this);

            // Only acceptance is subscribed here. The box's other outcomes are left to
            // MessageBoxScreen.
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;


            ScreenManager.AddScreen(confirmQuitMessageBox);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        public void ConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {

            // The screen array holds a single new MainMenuScreen, and false is passed as the
            // second argument.
            LoadingScreen.Load(ScreenManager, false, new GameScreen[]{new MainMenuScreen()});
        }
       
    }
}
