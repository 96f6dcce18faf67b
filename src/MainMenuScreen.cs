/*
 * Shows the game's main menu and, inside the same screen, swaps its entries for difficulty,
 * challenge, high-score and practice-tier submenus instead of pushing new screens. Entry handlers
 * only set flags. Update reads those flags each frame to slide entries right, rebuild the entry
 * list, or exit this screen and add the one the chosen mode needs. The constructor resets the
 * public static flags, which are shared with SaveState and other screens. LoadContent then stacks
 * the entries, HandleInput moves the cursor and raises selections, and Draw fades the back buffer
 * while a slide-out runs.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Acupwnture
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        #region Fields
        /// <summary>
        /// Set to true when the exit confirmation box is added, and reset to false by the
        /// constructor; this class never reads it.
        /// </summary>
        public static bool exitUp;
        /// <summary>
        /// While true, Update calls only SaveState.LoadDevice each frame and skips all menu logic.
        /// This class only ever sets it to true, so the menu stays inert until it is cleared from
        /// outside.
        /// </summary>
        public static bool tryLoad;
        /// <summary>
        /// Starts true and is read right after SaveState.LoadGame to choose between the "No Save
        /// File Present" box and starting the saved stage.
        /// </summary>
        public static bool nofileFound;
        /// <summary>
        /// The Found flags are read right after the matching SaveState load call in the high-score
        /// branch of Update. Each is cleared once its high-score screen is opened, so the next
        /// visit must find the data again.
        /// </summary>
        public static bool endlessFound;
        public static bool challengeOneFound;
        public static bool challengeTwoFound;
        public static bool challengeThreeFound;
        public static bool challengeFourFound;
        public static bool challengeFiveFound;
        /// <summary>
        /// Written by the difficulty entries and by a loaded save. The Load branch maps it back to
        /// a numeric modifier, so the two mappings must stay in step.
        /// </summary>
        public static Difficulty difficulty;
        /// <summary>
        /// Drawn centred on the viewport at the position computed in LoadContent.
        /// </summary>
        Texture2D backgroundTexture;
        Vector2 backgroundPosition;
        /// <summary>
        /// Given a value in LoadContent, but Draw recomputes it every frame before using it.
        /// </summary>
        Vector2 descriptionAreaTextPosition; 
        
       
        /// <summary>
        /// Set by Standard and Practice. While true, Update slides the entries out and then raises
        /// transitionOn. Cursor and Confirm input are ignored and the description text is hidden.
        /// </summary>
        bool loadDifficulty = false;
        /// <summary>
        /// One-frame request to replace the entries with the difficulty list; Update clears it
        /// right after the rebuild.
        /// </summary>
        bool transitionOn = false;

        /// <summary>
        /// Same one-frame rebuild requests, for the challenge list and the high-score list.
        /// </summary>
        bool transitionOnChallenge = false;
        bool transitionOnHighScores = false;
        /// <summary>
        /// Slide-out that ends in load being set. It also blocks cursor and Confirm input and turns
        /// on the fade in Draw.
        /// </summary>
        bool transitionOff = false;
        /// <summary>
        /// Fade amount passed to FadeBackBufferToBlack. It grows by 2 for each entry still moving,
        /// every frame, and stops growing once it reaches 250. It is never reset, but a fresh
        /// MainMenuScreen starts at 0.
        /// </summary>
        float transitionAlpha = 0.0f;
        /// <summary>
        /// While true, Update dispatches on gameMode every frame until a branch exits the screen or
        /// clears it. The Load entry sets it directly, so that mode has no slide.
        /// </summary>
        bool load = false;
        /// <summary>
        /// Set by a practice tier. Update slides the entries out, then opens ElementMenuScreen with
        /// the chosen difficulty.
        /// </summary>
        bool loadPractice = false;
        /// <summary>
        /// Slide-out requests that end by raising transitionOnChallenge or transitionOnHighScores.
        /// </summary>
        bool loadChallenge = false;
        bool loadHighScores = false;
        /// <summary>
        /// Pick which challenge the Challenge branch launches. That branch tests them in order from
        /// one to five, and the first true one wins.
        /// </summary>
        public static bool challengeOne;
        public static bool challengeTwo;
        public static bool challengeThree;
        public static bool challengeFour;
        public static bool challengeFive;
        /// <summary>
        /// Set both by the Continuous high-score entry and by Continuous Mode itself. Only the
        /// HighScore branch reads it, and the constructor clears it.
        /// </summary>
        public static bool highContin;
        public static bool highChallengeOne;
        public static bool highChallengeTwo;
        public static bool highChallengeThree;
        public static bool highChallengeFour;
        public static bool highChallengeFive;

        /// <summary>
        /// Static, so it survives while screens are replaced. Each top-level handler sets it,
        /// Update's load dispatch reads it, and the slide-out checks it to skip the fade for
        /// Practice.
        /// </summary>
        public static GameMode gameMode = GameMode.None;

       

        /// <summary>
        /// Zero until a difficulty is picked or a save is loaded. It is then passed to
        /// ElementMenuScreen or copied into StageData.
        /// </summary>
        float difficultyModifier = new float();

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
        {
            // Reset the shared menu state.
            difficulty = Difficulty.None;
            // Makes Update wait on SaveState.LoadDevice before any menu logic runs.
            tryLoad = true;
            exitUp = false;
            // Assume no save file until SaveState.LoadGame reports otherwise.
            nofileFound = true;
            endlessFound = false;
            challengeOneFound = false;
            challengeTwoFound = false;
            challengeThreeFound = false;
            challengeFourFound = false;
            challengeFiveFound = false;
            challengeOne = false;
            challengeTwo = false;
            challengeThree = false;
            challengeFour = false;
            challengeFive = false;
            highContin = false;
            highChallengeOne = false;
            highChallengeTwo = false;
            highChallengeThree = false;
            highChallengeFour = false;
            highChallengeFive = false;

            // Create our menu entries.
            standardMenuEntry = new MenuEntry("Standard Mode");
            // Each entry's Y position is set later in LoadContent, so only the X set here matters.
            standardMenuEntry.Description = "Begin a One Player Game";
            standardMenuEntry.Font = Fonts.MainMenuFont;
            standardMenuEntry.Position = new Vector2(521f, 0f);
            standardMenuEntry.Active = true;
            standardMenuEntry.Scale = 1f;

            loadMenuEntry = new MenuEntry("Load Game");
            loadMenuEntry.Description = "Load a Saved Standard Mode Game";
            loadMenuEntry.Font = Fonts.MainMenuFont;
            loadMenuEntry.Position = new Vector2(520f, 0f);
            // In trial mode, Load Game, Continuous, Challenge and High Scores are inactive. The
            // cursor skips inactive entries and Draw shows them gray.
            if (Guide.IsTrialMode == false)
            {
                loadMenuEntry.Active = true;
            }
            else if (Guide.IsTrialMode == true)
            {
                loadMenuEntry.Active = false;
            }
            loadMenuEntry.Scale = 1f;

            endlessMenuEntry = new MenuEntry("Continuous Mode");           
            endlessMenuEntry.Description = "Continuous Play Until You Lose";
            endlessMenuEntry.Font = Fonts.MainMenuFont;
            endlessMenuEntry.Position = new Vector2(520f, 0f);
            if (Guide.IsTrialMode == false)
            {
                endlessMenuEntry.Active = true;
            }
            else if (Guide.IsTrialMode == true)
            {
                endlessMenuEntry.Active = false;
            }
            endlessMenuEntry.Scale = 1f;

            challengeMenuEntry = new MenuEntry("Challenge Mode");
            challengeMenuEntry.Description = "Play a Series of Challenges";
            challengeMenuEntry.Font = Fonts.MainMenuFont;
            challengeMenuEntry.Position = new Vector2(520f, 0f);
            if (Guide.IsTrialMode == false)
            {
                challengeMenuEntry.Active = true;
            }
            else if (Guide.IsTrialMode == true)
            {
                challengeMenuEntry.Active = false;
            }
            challengeMenuEntry.Scale = 1f;

            practiceMenuEntry = new MenuEntry("Practice Mode");
            practiceMenuEntry.Description = "Play Any One Level";
            practiceMenuEntry.Font = Fonts.MainMenuFont;
            practiceMenuEntry.Position = new Vector2(520f, 0f);
            practiceMenuEntry.Active = true;
            practiceMenuEntry.Scale = 1f;

            highScoreMenuEntry = new MenuEntry("View High Scores");
            highScoreMenuEntry.Description = "View High Scores and Best Times";
            highScoreMenuEntry.Font = Fonts.MainMenuFont;
            highScoreMenuEntry.Position = new Vector2(520f, 0f);
            if (Guide.IsTrialMode == false)
            {
                highScoreMenuEntry.Active = true;
            }
            else if (Guide.IsTrialMode == true)
            {
                highScoreMenuEntry.Active = false;
            }
            highScoreMenuEntry.Scale = 1f;

            controlsMenuEntry = new MenuEntry("Display Controls");
            controlsMenuEntry.Description = "Controller Layout";
            controlsMenuEntry.Font = Fonts.MainMenuFont;
            controlsMenuEntry.Position = new Vector2(520f, 0f);
            controlsMenuEntry.Active = true;
            controlsMenuEntry.Scale = 1f;

            exitMenuEntry = new MenuEntry("Exit Acupwnture");
            exitMenuEntry.Description = "Exit the Game";
            exitMenuEntry.Font = Fonts.MainMenuFont;
            exitMenuEntry.Position = new Vector2(520f, 0f);
            exitMenuEntry.Active = true;
            exitMenuEntry.Scale = 1f;

            // Hook up menu event handlers.
            standardMenuEntry.Selected += StandardMenuEntrySelected;
            loadMenuEntry.Selected += LoadMenuEntrySelected;
            endlessMenuEntry.Selected += EndlessMenuEntrySelected;
            challengeMenuEntry.Selected += ChallengeMenuEntrySelected;
            practiceMenuEntry.Selected += PracticeMenuEntrySelected;
            highScoreMenuEntry.Selected += HighScoreMenuEntrySelected;
            controlsMenuEntry.Selected += ControlsMenuEntrySelected;
            exitMenuEntry.Selected += ExitMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(standardMenuEntry);
            MenuEntries.Add(loadMenuEntry);
            MenuEntries.Add(endlessMenuEntry);
            MenuEntries.Add(challengeMenuEntry);
            MenuEntries.Add(practiceMenuEntry);
            MenuEntries.Add(highScoreMenuEntry);
            MenuEntries.Add(controlsMenuEntry);
            MenuEntries.Add(exitMenuEntry);


            // Pushed on every construction, including each time Back re-creates the menu.
            AudioManager.PushMusic("MainTheme4");
        }
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backgroundTexture = content.Load<Texture2D>("Graphics/MainMenuScreen");
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Centres the background using integer division. For example, a 1280x720 viewport and
            // a 1280x720 texture give (0,0), and a texture 10 pixels narrower gives X = 5.
            backgroundPosition = new Vector2((viewport.Width - backgroundTexture.Width) / 2, (viewport.Height - backgroundTexture.Height) / 2);
            descriptionAreaTextPosition = backgroundPosition + new Vector2(540f, 640f);
           
           
            // Stacks the entries upward from y=560, 40 pixels apart, keeping each X. With 8
            // entries, index 7 sits at 560 and index 0 at 560-40*7 = 280.
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntries[i].Position = new Vector2(MenuEntries[i].Position.X, 560 - (40*((MenuEntries.Count - 1) - i)));
            }

            // Runs after the entries are placed, with the base LoadContent.
            base.LoadContent();
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        public override void HandleInput()
        {
            // Moves up with wraparound, then steps back past inactive entries. In trial mode, from
            // Practice (4) it lands on 3, and the loop moves it to 2, 1 and then 0 (Standard,
            // active), where it stays. From Standard it wraps to Exit (7).
            if (InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                if (loadDifficulty == false)
                {
                    if (transitionOff == false)
                    {
                        selectedEntry -= 1;
                        if (selectedEntry < 0)
                        {
                            selectedEntry = MenuEntries.Count - 1;
                        }
                        // The loop runs once per entry, and each pass steps back only if the
                        // current entry is inactive, so it can skip any run of inactive entries.
                        for (int a = (MenuEntries.Count - 1); a >= 0; a--)
                        {
                            if (MenuEntries[selectedEntry].Active == false)
                            {
                                selectedEntry -= 1;
                            }
                        }
                        AudioManager.PlayCue("MenuUpDown");                        
                    }
                }
            }
            // Moves down with wraparound and skips inactive entries. In trial mode, from Standard
            // (0) it goes to 1, and the loop steps through 2 and 3 to Practice (4).
            if (InputManager.IsActionTriggered(InputManager.Action.CursorDown))
            {
                if (loadDifficulty == false)
                {
                    if (transitionOff == false)
                    {
                        selectedEntry += 1;
                        if (selectedEntry >= MenuEntries.Count)
                        {
                            selectedEntry = 0;
                        }
                        for (int a = selectedEntry; a < MenuEntries.Count; a++)
                        {
                            if (MenuEntries[selectedEntry].Active == false)
                            {
                                selectedEntry += 1;
                            }
                        }
                        // Stepping past inactive entries at the end of the list can overrun the
                        // count, so the index wraps to the top again.
                        if (selectedEntry >= MenuEntries.Count)
                        {
                            selectedEntry = 0;
                        }
                        AudioManager.PlayCue("MenuUpDown");
                    }
                }
            }
            // Confirm passes the current index to the inherited OnSelectEntry. Which handler runs
            // depends on which entry list is currently built.
            if (InputManager.IsActionTriggered(InputManager.Action.Confirm))
            {
                
                if (loadDifficulty == false)
                {
                    if (transitionOff == false)
                    {
                        OnSelectEntry(selectedEntry);
                        AudioManager.PlayCue("ConfirmMode");
                    }                    
                }               
            }
            // Back replaces this screen with a fresh MainMenuScreen. That resets every static flag
            // and restores the top-level entries, and it is how any submenu returns to the top. It
            // is not blocked during slides.
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
                ScreenManager.AddScreen(new MainMenuScreen());
            }
           
        }

        /// <summary>
        /// Opens the difficulty list after a slide-out; the chosen difficulty then starts Standard
        /// mode.
        /// </summary>
        void StandardMenuEntrySelected(object sender, EventArgs e)
        {            
            loadDifficulty = true;              
            gameMode = GameMode.Standard;            
        }       
        /// <summary>
        /// No slide: the next Update sees load and runs the Load branch at once.
        /// </summary>
        void LoadMenuEntrySelected(object sender, EventArgs e)
        {
            gameMode = GameMode.Load;
            load = true;
        }
        /// <summary>
        /// Slides out, and then load starts Continuous play. highContin is also set here, but only
        /// the HighScore branch reads it.
        /// </summary>
        void EndlessMenuEntrySelected(object sender, EventArgs e)
        {
            transitionOff = true;
            gameMode = GameMode.Endless;
            highContin = true;
        }
        /// <summary>
        /// Like Standard, this goes through the difficulty list first. After that, the Practice
        /// branch rebuilds the entries as tiers.
        /// </summary>
        void PracticeMenuEntrySelected(object sender, EventArgs e)
        {
            loadDifficulty = true;
            gameMode = GameMode.Practice;
        }
        /// <summary>
        /// Slides out into the challenge list; a challenge entry then starts the slide that leads
        /// to load.
        /// </summary>
        void ChallengeMenuEntrySelected(object sender, EventArgs e)
        {
            loadChallenge = true;
            gameMode = GameMode.Challenge;
        }
        /// <summary>
        /// Slides out into the high-score list.
        /// </summary>
        void HighScoreMenuEntrySelected(object sender, EventArgs e)
        {
            gameMode = GameMode.HighScore;
            loadHighScores = true;
        }
        /// <summary>
        /// Slides out, and then the Controls branch swaps in ControlsScreen.
        /// </summary>
        void ControlsMenuEntrySelected(object sender, EventArgs e)
        {            
            transitionOff = true;
            gameMode = GameMode.Controls;
        }
        /// <summary>
        /// Adds the confirmation box on top of this screen and marks exitUp; this handler does not
        /// exit the game itself.
        /// </summary>
        void ExitMenuEntrySelected(object sender, EventArgs e)
        {            
            const string message = "Are you sure you want to exit?";
            exitUp = true;
            ScreenManager.AddScreen(new MessageBoxScreen(message, 230));           
        }
        /// <summary>
        /// The difficulty handlers set the modifier, 0.7, 1.0, 1.2 or 1.3, that the Load branch
        /// also derives from a saved difficulty. They then slide out toward the Standard or
        /// Practice branch, whichever gameMode holds.
        /// </summary>
        void BeginnerMenuEntrySelected(object sender, EventArgs e)
        {
            difficultyModifier = 0.7f;
            transitionOff = true;
            difficulty = Difficulty.Easy;
        }
        void NormalMenuEntrySelected(object sender, EventArgs e)
        {
            difficultyModifier = 1.0f;
            transitionOff = true;
            difficulty = Difficulty.Normal;
        }
        void HardMenuEntrySelected(object sender, EventArgs e)
        {
            difficultyModifier = 1.2f;
            transitionOff = true;
            difficulty = Difficulty.Hard;
        }
        void InsaneMenuEntrySelected(object sender, EventArgs e)
        {
            difficultyModifier = 1.3f;
            transitionOff = true;
            difficulty = Difficulty.Insane;
        }
        /// <summary>
        /// The tier handlers set StageData.stage to 2, 7 or 12 and start the practice slide-out.
        /// </summary>
        void TierOneMenuEntrySelected(object sender, EventArgs e)
        {
            loadPractice = true;
            StageData.stage = 2;
        }
        void TierTwoMenuEntrySelected(object sender, EventArgs e)
        {
            loadPractice = true;
            StageData.stage = 7;
        }
        void TierThreeMenuEntrySelected(object sender, EventArgs e)
        {
            loadPractice = true;
            StageData.stage = 12;
        }
        /// <summary>
        /// gameMode is still Challenge from the top-level entry, so the load dispatch launches
        /// whichever challenge flag is set here.
        /// </summary>
        void Challenge1Selected(object sender, EventArgs e)
        {
            transitionOff = true;
                     
            challengeOne = true;
        }
        void Challenge2Selected(object sender, EventArgs e)
        {
            transitionOff = true;
            challengeTwo = true;

        }
        void Challenge3Selected(object sender, EventArgs e)
        {
            transitionOff = true;
            challengeThree = true;

        }
        void Challenge4Selected(object sender, EventArgs e)
        {
            transitionOff = true;
            challengeFour = true;

        }
        void Challenge5Selected(object sender, EventArgs e)
        {
            transitionOff = true;
            challengeFive = true;

        }
        /// <summary>
        /// gameMode is still HighScore, so the high-score branch of the load dispatch uses
        /// whichever flag is set here.
        /// </summary>
        void HighEndlessSelected(object sender, EventArgs e)
        {
            transitionOff = true;
            highContin = true;
        }
        
        void HighChallenge1Selected(object sender, EventArgs e)
        {
            transitionOff = true;
            highChallengeOne = true;
        }
        void HighChallenge2Selected(object sender, EventArgs e)
        {
            transitionOff = true;
            highChallengeTwo = true;
        }
        void HighChallenge3Selected(object sender, EventArgs e)
        {
            transitionOff = true;
            highChallengeThree = true;
        }
        void HighChallenge4Selected(object sender, EventArgs e)
        {
            transitionOff = true;
            highChallengeFour = true;
        }
        void HighChallenge5Selected(object sender, EventArgs e)
        {
            transitionOff = true;
            highChallengeFive = true;
        }
        /// <summary>
        /// Cancelling the main menu does nothing.
        /// </summary>
        protected override void OnCancel()
        {
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, EventArgs e)
        {
            // Closes the whole game.
            ScreenManager.Game.Exit();
        }
        #endregion
        /// <summary>
        /// Runs the frame-by-frame state machine. While tryLoad is set, it only polls the storage
        /// device. Otherwise it advances slides, rebuilds the entry list when asked, and acts on
        /// load or loadPractice. Several steps can happen in one frame, because each flag is tested
        /// in turn.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (tryLoad == true)
            {
                SaveState.LoadDevice();
            }
            else
            {
                // Moves every entry right by 20 pixels per frame. An entry at x=520 reaches 1280
                // after 38 frames, and on the next frame it takes the else branch.
                if (loadDifficulty == true || loadChallenge == true ||
                loadHighScores == true)
                {
                    
                    for (int i = 0; i < MenuEntries.Count; i++)
                    {
                        if (MenuEntries[i].Position.X < 1280f)
                        {
                            MenuEntries[i].Position = MenuEntries[i].Position + new Vector2(20f, 0f);
                        }
                        else
                        {
                            // The first entry to reach the edge clears the slide flag and asks for
                            // a rebuild. Later entries in the same pass match none of the
                            // branches, since only one slide flag is ever set.
                            if (loadDifficulty == true)
                            {
                                loadDifficulty = false;
                                selectedEntry = 0;
                                transitionOn = true;
                            }
                            else if (loadChallenge == true)
                            {
                                loadChallenge = false;
                                selectedEntry = 0;
                                transitionOnChallenge = true;
                            }
                            else if (loadHighScores == true)
                            {
                                loadHighScores = false;
                                selectedEntry = 0;
                                transitionOnHighScores = true;
                            }
                        }
                    }
                }
                // Tested in the same frame the slide ended, so the new list appears without a
                // blank frame.
                if (transitionOn == true)
                {
                    //Remove the current entries from the Main Menu
                    for (int i = (MenuEntries.Count - 1); i >= 0; i--)
                    {
                        MenuEntries.RemoveAt(i);
                    }
                    //Create Difficulty Levels
                    MenuEntry beginnerMenuEntry = new MenuEntry("Beginner");
                    beginnerMenuEntry.Description = "We've slowed down the 4th Dimension for you cupcake";
                    beginnerMenuEntry.Font = Fonts.MainMenuFont;
                    // Difficulty entries start at x=565; LoadContent is not run again, so their Y
                    // is set below.
                    beginnerMenuEntry.Position = new Vector2(565f, 0f);
                    beginnerMenuEntry.Active = true;
                    beginnerMenuEntry.Scale = 1f;
                    MenuEntry normalMenuEntry = new MenuEntry("Normal");
                    normalMenuEntry.Description = "Just a little pinch";
                    normalMenuEntry.Font = Fonts.MainMenuFont;
                    normalMenuEntry.Position = new Vector2(565f, 0f);
                    normalMenuEntry.Active = true;
                    normalMenuEntry.Scale = 1f;
                    MenuEntry hardMenuEntry = new MenuEntry("Hard");
                    hardMenuEntry.Description = "For the Strong of Will and the Quick of Finger";
                    hardMenuEntry.Font = Fonts.MainMenuFont;
                    hardMenuEntry.Position = new Vector2(565f, 0f);
                    hardMenuEntry.Active = true;
                    hardMenuEntry.Scale = 1f;
                    MenuEntry insaneMenuEntry = new MenuEntry("Insane");
                    insaneMenuEntry.Description = "Pins and needles! Make it stop!";
                    insaneMenuEntry.Font = Fonts.MainMenuFont;
                    insaneMenuEntry.Position = new Vector2(565f, 0f);
                    insaneMenuEntry.Active = true;
                    insaneMenuEntry.Scale = 1f;
                        // Hook up menu event handlers.
                    beginnerMenuEntry.Selected += BeginnerMenuEntrySelected;
                    normalMenuEntry.Selected += NormalMenuEntrySelected;
                    hardMenuEntry.Selected += HardMenuEntrySelected;
                    insaneMenuEntry.Selected += InsaneMenuEntrySelected;
                    // Add entries to the menu.
                    MenuEntries.Add(beginnerMenuEntry);
                    MenuEntries.Add(normalMenuEntry);
                    MenuEntries.Add(hardMenuEntry);
                    MenuEntries.Add(insaneMenuEntry);

                    for (int i = 0; i < MenuEntries.Count; i++)
                    {
                        // Stacks the four entries with the last at y=530: 410, 450, 490 and 530.
                        MenuEntries[i].Position = new Vector2(MenuEntries[i].Position.X, 530 - (40 * ((MenuEntries.Count - 1) - i)));
                    }
                    // Cleared so the list is built only once.
                    transitionOn = false;
                }
                // Five challenge entries, stacked from 370 to 530 with the same 40-pixel step.
                if (transitionOnChallenge == true)
                {
                    //Remove the current entries from the Main Menu
                    for (int i = (MenuEntries.Count - 1); i >= 0; i--)
                    {
                        MenuEntries.RemoveAt(i);
                    }
                    //Create Challenges
                    MenuEntry challengeOneMenuEntry = new MenuEntry("Challenge 1");
                    challengeOneMenuEntry.Description = "Quicksand...very quick";
                    challengeOneMenuEntry.Font = Fonts.MainMenuFont;
                    challengeOneMenuEntry.Position = new Vector2(555f, 0f);
                    challengeOneMenuEntry.Active = true;
                    challengeOneMenuEntry.Scale = 1f;

                    MenuEntry challengeTwoMenuEntry = new MenuEntry("Challenge 2");
                    challengeTwoMenuEntry.Description = "Fire and Ice";
                    challengeTwoMenuEntry.Font = Fonts.MainMenuFont;
                    challengeTwoMenuEntry.Position = new Vector2(555f, 0f);
                    challengeTwoMenuEntry.Active = true;
                    challengeTwoMenuEntry.Scale = 1f;

                    MenuEntry challengeThreeMenuEntry = new MenuEntry("Challenge 3");
                    challengeThreeMenuEntry.Description = "Hurricane";
                    challengeThreeMenuEntry.Font = Fonts.MainMenuFont;
                    challengeThreeMenuEntry.Position = new Vector2(555f, 0f);
                    challengeThreeMenuEntry.Active = true;
                    challengeThreeMenuEntry.Scale = 1f;

                    MenuEntry challengeFourMenuEntry = new MenuEntry("Challenge 4");
                    challengeFourMenuEntry.Description = "Claustrophobia";
                    challengeFourMenuEntry.Font = Fonts.MainMenuFont;
                    challengeFourMenuEntry.Position = new Vector2(555f, 0f);
                    challengeFourMenuEntry.Active = true;
                    challengeFourMenuEntry.Scale = 1f;

                    MenuEntry challengeFiveMenuEntry = new MenuEntry("Challenge 5");
                    challengeFiveMenuEntry.Description = "Where'd ya go?";
                    challengeFiveMenuEntry.Font = Fonts.MainMenuFont;
                    challengeFiveMenuEntry.Position = new Vector2(555f, 0f);
                    challengeFiveMenuEntry.Active = true;
                    challengeFiveMenuEntry.Scale = 1f;
                    
                    // Hook up menu event handlers.
                    challengeOneMenuEntry.Selected += Challenge1Selected;                 
                    challengeTwoMenuEntry.Selected += Challenge2Selected;
                    challengeThreeMenuEntry.Selected += Challenge3Selected;
                    challengeFourMenuEntry.Selected += Challenge4Selected;
                    challengeFiveMenuEntry.Selected += Challenge5Selected;
                    // Add entries to the menu.
                    
                    MenuEntries.Add(challengeOneMenuEntry);                    
                    MenuEntries.Add(challengeTwoMenuEntry);
                    MenuEntries.Add(challengeThreeMenuEntry);
                    MenuEntries.Add(challengeFourMenuEntry);
                    MenuEntries.Add(challengeFiveMenuEntry);
                    
                    for (int i = 0; i < MenuEntries.Count; i++)
                    {
                        MenuEntries[i].Position = new Vector2(MenuEntries[i].Position.X, 530 - (40 * ((MenuEntries.Count - 1) - i)));
                    }
                    transitionOnChallenge = false;
                }
                // Six high-score entries, stacked from 360 to 560.
                if (transitionOnHighScores == true)
                {
                    //Remove the current entries from the Main Menu
                    for (int i = (MenuEntries.Count - 1); i >= 0; i--)
                    {
                        MenuEntries.RemoveAt(i);
                    }
                    MenuEntry continuousHighScore = new MenuEntry("Continuous");
                    continuousHighScore.Description = "Continuous Mode High Scores";
                    continuousHighScore.Font = Fonts.MainMenuFont;
                    continuousHighScore.Position = new Vector2(555f, 0f);
                    continuousHighScore.Active = true;
                    continuousHighScore.Scale = 1f;
                    MenuEntry challenge_One_HighScore = new MenuEntry("Challenge 1");
                    challenge_One_HighScore.Description = "Challenge 1 Best Times";
                    challenge_One_HighScore.Font = Fonts.MainMenuFont;
                    challenge_One_HighScore.Position = new Vector2(555f, 0f);
                    challenge_One_HighScore.Active = true;
                    challenge_One_HighScore.Scale = 1f;
                    MenuEntry challenge_Two_HighScore = new MenuEntry("Challenge 2");
                    challenge_Two_HighScore.Description = "Challenge 2 Best Times";
                    challenge_Two_HighScore.Font = Fonts.MainMenuFont;
                    challenge_Two_HighScore.Position = new Vector2(555f, 0f);
                    challenge_Two_HighScore.Active = true;
                    challenge_Two_HighScore.Scale = 1f;
                    MenuEntry challenge_Three_HighScore = new MenuEntry("Challenge 3");
                    challenge_Three_HighScore.Description = "Challenge 3 Best Times";
                    challenge_Three_HighScore.Font = Fonts.MainMenuFont;
                    challenge_Three_HighScore.Position = new Vector2(555f, 0f);
                    challenge_Three_HighScore.Active = true;
                    challenge_Three_HighScore.Scale = 1f; 
                    MenuEntry challenge_Four_HighScore = new MenuEntry("Challenge 4");
                    challenge_Four_HighScore.Description = "Challenge 4 Best Times";
                    challenge_Four_HighScore.Font = Fonts.MainMenuFont;
                    challenge_Four_HighScore.Position = new Vector2(555f, 0f);
                    challenge_Four_HighScore.Active = true;
                    challenge_Four_HighScore.Scale = 1f;
                    MenuEntry challenge_Five_HighScore = new MenuEntry("Challenge 5");
                    challenge_Five_HighScore.Description = "Challenge 5 Best Times";
                    challenge_Five_HighScore.Font = Fonts.MainMenuFont;
                    challenge_Five_HighScore.Position = new Vector2(555f, 0f);
                    challenge_Five_HighScore.Active = true;
                    challenge_Five_HighScore.Scale = 1f;
                    // Hook up menu event handlers.
                    
                    continuousHighScore.Selected += HighEndlessSelected;
                    challenge_One_HighScore.Selected += HighChallenge1Selected;
                    challenge_Two_HighScore.Selected += HighChallenge2Selected;
                    challenge_Three_HighScore.Selected += HighChallenge3Selected;
                    challenge_Four_HighScore.Selected += HighChallenge4Selected;
                    challenge_Five_HighScore.Selected += HighChallenge5Selected;
                    // Add entries to the menu.                    
                    MenuEntries.Add(continuousHighScore);
                    MenuEntries.Add(challenge_One_HighScore);
                    MenuEntries.Add(challenge_Two_HighScore);
                    MenuEntries.Add(challenge_Three_HighScore);
                    MenuEntries.Add(challenge_Four_HighScore);
                    MenuEntries.Add(challenge_Five_HighScore);
                    for (int i = 0; i < MenuEntries.Count; i++)
                    {
                        MenuEntries[i].Position = new Vector2(MenuEntries[i].Position.X, 560 - (40 * ((MenuEntries.Count - 1) - i)));
                    }
                    transitionOnHighScores = false;
                }
                // Slides the entries off, and for every mode except Practice also raises the fade.
                // With 8 entries moving, alpha gains 16 per frame until it reaches 250.
                if (transitionOff == true)
                {
                    for (int i = 0; i < MenuEntries.Count; i++)
                    {
                        if (MenuEntries[i].Position.X < 1280f)
                        {
                            MenuEntries[i].Position = MenuEntries[i].Position + new Vector2(20f, 0f);
                            if (gameMode != GameMode.Practice)
                            {

                                if (transitionAlpha < 250)
                                {
                                    transitionAlpha += 2;
                                }
                            }
                        }
                        else
                        {
                            // Each entry at the edge sets these again. Only the first time
                            // matters, and load is then handled later in this same frame.
                            load = true;
                            selectedEntry = 0;
                            transitionOff = false;
                        }
                    }
                }
                // Acts on the mode chosen from the top-level menu.
                if (load == true)
                {
                    // Standard goes straight to ElementMenuScreen with the modifier picked from
                    // the difficulty list.
                    if (gameMode == GameMode.Standard)
                    {
                        AudioManager.StopMusic();
                        ExitScreen();
                        ScreenManager.AddScreen(new ElementMenuScreen(difficultyModifier));
                    }
                    else if (gameMode == GameMode.Load)
                    {
                        // LoadGame is expected to fill nofileFound, difficulty and the StageData
                        // fields read below. The two checks after it are separate ifs, not
                        // else-if, so they depend on nofileFound not changing between them.
                        SaveState.LoadGame();
                        if (nofileFound == true)
                        {
                            AudioManager.StopMusic();
                            ExitScreen();
                            const string message = "No Save File Present";
                            ScreenManager.AddScreen(new MessageBoxScreen(message, 255));
                        }
                        if (nofileFound == false)
                        {
                            AudioManager.StopMusic();
                            ExitScreen();
                            // Maps the saved difficulty back to the same modifiers the difficulty
                            // entries use. For example, Hard gives 1.2. If difficulty is None, the
                            // modifier keeps its current value.
                            if (difficulty == Difficulty.Easy)
                            {
                                difficultyModifier = 0.7f;
                            }
                            else if (difficulty == Difficulty.Normal)
                            {
                                difficultyModifier = 1.0f;
                            }
                            else if (difficulty == Difficulty.Hard)
                            {
                                difficultyModifier = 1.2f;
                            }
                            else if (difficulty == Difficulty.Insane)
                            {
                                difficultyModifier = 1.3f;
                            }
                            // The modifier is stored and both derived modifiers are recomputed
                            // before the intro screen is created for the saved element and stage.
                            StageData.difficultyModifier = difficultyModifier;
                            StageData.CalculateStageModifier();
                            StageData.CalculateFreezeModifier();
                            // From here on, the loaded game runs as Standard mode.
                            gameMode = GameMode.Standard;
                            ScreenManager.AddScreen(new IntroStageScreen(StageData.selectedElement, StageData.stage));
                        }
                    }
                    else if (gameMode == GameMode.Endless)
                    {
                        // Continuous play always starts from stage 0, with its own freeze-timer
                        // modifier of 2.5.
                        SaveState.LoadEndless();
                        AudioManager.StopMusic();
                        ExitScreen();
                        StageData.stage = 0;
                        StageData.freezeTimerModifierEndless = 2.5f;
                        LoadingScreen.Load(ScreenManager, true, new GameScreen[] { new EndlessGamePlayScreen(), new GamePlaySetUpScreen() });
                    }
                    else if (gameMode == GameMode.Challenge)
                    {
                        // All five challenges set the same freeze-timer and stage modifiers (2.0
                        // and 1.0) before their screen is loaded. Only the screen type and the
                        // SaveState call differ.
                        if (challengeOne == true)
                        {
                            SaveState.LoadChallengeOne();
                            AudioManager.StopMusic();
                            ExitScreen();
                            StageData.freezeTimerModifier = 2.0f;
                            StageData.stageModifier = 1.0f;
                            LoadingScreen.Load(ScreenManager, true, new GameScreen[] { new ChallengeOne(), new GamePlaySetUpScreen() });
                        }
                        else if (challengeTwo == true)
                        {
                            SaveState.LoadChallengeTwo();
                            AudioManager.StopMusic();
                            ExitScreen();
                            StageData.freezeTimerModifier = 2.0f;
                            StageData.stageModifier = 1.0f;
                            LoadingScreen.Load(ScreenManager, true, new GameScreen[] { new ChallengeTwo(), new GamePlaySetUpScreen() });
                        }
                        else if (challengeThree == true)
                        {
                            SaveState.LoadChallengeThree();
                            AudioManager.StopMusic();
                            ExitScreen();
                            StageData.freezeTimerModifier = 2.0f;
                            StageData.stageModifier = 1.0f;
                            LoadingScreen.Load(ScreenManager, true, new GameScreen[] { new ChallengeThree(), new GamePlaySetUpScreen() });
                        }
                        else if (challengeFour == true)
                        {
                            SaveState.LoadChallengeFour();
                            AudioManager.StopMusic();
                            ExitScreen();
                            StageData.freezeTimerModifier = 2.0f;
                            StageData.stageModifier = 1.0f;
                            LoadingScreen.Load(ScreenManager, true, new GameScreen[] { new ChallengeFour(), new GamePlaySetUpScreen() });
                        }
                        else if (challengeFive == true)
                        {
                            SaveState.LoadChallengeFive();
                            AudioManager.StopMusic();
                            ExitScreen();
                            StageData.freezeTimerModifier = 2.0f;
                            StageData.stageModifier = 1.0f;
                            LoadingScreen.Load(ScreenManager, true, new GameScreen[] { new ChallengeFive(), new GamePlaySetUpScreen() });
                        }
                    }
                    else if (gameMode == GameMode.Practice)
                    {
                        //Remove the current entries from the Main Menu
                        for (int i = (MenuEntries.Count - 1); i >= 0; i--)
                        {
                            MenuEntries.RemoveAt(i);
                        }
                        //Create Practice Tiers
                        MenuEntry tierOneMenuEntry = new MenuEntry("Tier One");
                        tierOneMenuEntry.Description = "Single Natured Enemy";
                        tierOneMenuEntry.Font = Fonts.MainMenuFont;
                        tierOneMenuEntry.Position = new Vector2(550f, 0f);
                        tierOneMenuEntry.Active = true;
                        tierOneMenuEntry.Scale = 1f;
                        MenuEntry tierTwoMenuEntry = new MenuEntry("Tier Two");
                        tierTwoMenuEntry.Description = "Dual Natured Enemy - Insulting Cycle";
                        tierTwoMenuEntry.Font = Fonts.MainMenuFont;
                        tierTwoMenuEntry.Position = new Vector2(550f, 0f);
                        tierTwoMenuEntry.Active = true;
                        tierTwoMenuEntry.Scale = 1f;
                        MenuEntry tierThreeMenuEntry = new MenuEntry("Tier Three");
                        tierThreeMenuEntry.Description = "Dual Natured Enemy - Destruction Cycle";
                        tierThreeMenuEntry.Font = Fonts.MainMenuFont;
                        tierThreeMenuEntry.Position = new Vector2(550f, 0f);
                        tierThreeMenuEntry.Active = true;
                        tierThreeMenuEntry.Scale = 1f;
                        // Hook up menu event handlers.
                        tierOneMenuEntry.Selected += TierOneMenuEntrySelected;
                        tierTwoMenuEntry.Selected += TierTwoMenuEntrySelected;
                        tierThreeMenuEntry.Selected += TierThreeMenuEntrySelected;

                        // Add entries to the menu.
                        MenuEntries.Add(tierOneMenuEntry);
                        MenuEntries.Add(tierTwoMenuEntry);
                        MenuEntries.Add(tierThreeMenuEntry);
                        for (int i = 0; i < MenuEntries.Count; i++)
                        {
                            // Stacks the three tiers with the last at y=520: 440, 480 and 520.
                            MenuEntries[i].Position = new Vector2(MenuEntries[i].Position.X, 520 - (40 * ((MenuEntries.Count - 1) - i)));
                        }
                        load = false;

                    }
                    else if (gameMode == GameMode.HighScore)
                    {
                        if (highContin == true)
                        {
                            SaveState.LoadEndless();
                            // The found flag is read after the load call and cleared before
                            // leaving, so a later visit must find the data again. While a
                            // storage device is still being chosen (tryLoad), the load is tried
                            // again once it is chosen; if the device read nothing, the menu is
                            // replaced by a fresh main menu and load is cleared.
                            if (endlessFound == false && tryLoad == false)
                            {
                                load = false;
                                ExitScreen();
                                ScreenManager.AddScreen(new MainMenuScreen());
                            }
                            if (endlessFound == true)
                            {
                                endlessFound = false;
                                ExitScreen();
                                LoadingScreen.Load(ScreenManager, false, new GameScreen[] { new EndlessHighScore() });
                            }                            
                            
                        }
                        else if (highChallengeOne == true)
                        {
                            SaveState.LoadChallengeOne();
                            // Follows the same found-or-return pattern as the Continuous branch
                            // above.
                            if (challengeOneFound == false && tryLoad == false)
                            {
                                load = false;
                                ExitScreen();
                                ScreenManager.AddScreen(new MainMenuScreen());
                            }
                            if (challengeOneFound == true)
                            {
                                challengeOneFound = false;
                                ExitScreen();
                                LoadingScreen.Load(ScreenManager, false, new GameScreen[] { new ChallengeOneHighScore() });
                            }                            
                        }
                        else if (highChallengeTwo == true)
                        {
                            SaveState.LoadChallengeTwo();
                            if (challengeTwoFound == false && tryLoad == false)
                            {
                                load = false;
                                ExitScreen();
                                ScreenManager.AddScreen(new MainMenuScreen());
                            }
                            if (challengeTwoFound == true)
                            {
                                challengeTwoFound = false;
                                ExitScreen();
                                LoadingScreen.Load(ScreenManager, false, new GameScreen[] { new ChallengeTwoHighScore() });
                            }                            
                        }
                        else if (highChallengeThree == true)
                        {
                            SaveState.LoadChallengeThree();
                            if (challengeThreeFound == false && tryLoad == false)
                            {
                                load = false;
                                ExitScreen();
                                ScreenManager.AddScreen(new MainMenuScreen());
                            }
                            if (challengeThreeFound == true)
                            {
                                challengeThreeFound = false;
                                ExitScreen();
                                LoadingScreen.Load(ScreenManager, false, new GameScreen[] { new ChallengeThreeHighScore() });
                            }                            
                        }
                        else if (highChallengeFour == true)
                        {
                            SaveState.LoadChallengeFour();
                            if (challengeFourFound == false && tryLoad == false)
                            {
                                load = false;
                                ExitScreen();
                                ScreenManager.AddScreen(new MainMenuScreen());
                            }
                            if (challengeFourFound == true)
                            {
                                challengeFourFound = false;
                                ExitScreen();
                                LoadingScreen.Load(ScreenManager, false, new GameScreen[] { new ChallengeFourHighScore() });
                            }                            
                        }
                        else if (highChallengeFive == true)
                        {
                            SaveState.LoadChallengeFive();
                            if (challengeFiveFound == false && tryLoad == false)
                            {
                                load = false;
                                ExitScreen();
                                ScreenManager.AddScreen(new MainMenuScreen());
                            }
                            if (challengeFiveFound == true)
                            {
                                challengeFiveFound = false;
                                ExitScreen();
                                LoadingScreen.Load(ScreenManager, false, new GameScreen[] { new ChallengeFiveHighScore() });
                            }                            
                        }
                    }
                    else if (gameMode == GameMode.Controls)
                    {
                        // Controls needs no save data; it swaps in ControlsScreen directly.
                        ExitScreen();
                        ScreenManager.AddScreen(new ControlsScreen());
                    }

                }
                // Practice tier slide-out. The fade runs here whatever gameMode is. On the first
                // entry found at the edge, it opens ElementMenuScreen and breaks out, so
                // ExitScreen and AddScreen run only once.
                if (loadPractice == true)
                {
                    for (int i = 0; i < MenuEntries.Count; i++)
                    {
                        if (MenuEntries[i].Position.X < 1280f)
                        {
                            MenuEntries[i].Position = MenuEntries[i].Position + new Vector2(20f, 0f);
                            if (transitionAlpha < 250)
                            {
                                transitionAlpha += 2;
                            }
                        }
                        else
                        {
                            selectedEntry = 0;
                            loadPractice = false;
                            AudioManager.StopMusic();
                            ExitScreen();
                            ScreenManager.AddScreen(new ElementMenuScreen(difficultyModifier));
                            break;
                        }
                    }
                }
            }
            // The base update runs every frame, including while the storage device is being
            // polled.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the background, every entry colored by its state, and the selected entry's
        /// description. Then, during a slide-out toward gameplay, it fades the whole back buffer by
        /// transitionAlpha.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // NonPremultiplied blending treats texture and text alpha as straight alpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntry menuEntry = MenuEntries[i];

                // Highlighting requires the screen to be active, so nothing shows as selected
                // while the exit box or another screen covers it.
                bool isSelected = IsActive && (i == selectedEntry);
                Color color;
                // Selected and active entries are red, other active entries use the menu color,
                // and inactive entries are gray, even when the cursor rests on them.
                if (isSelected == true && menuEntry.Active == true)
                {
                    color = new Color(192, 0, 0);
                }
                else if(menuEntry.Active == true)
                {
                    color = Fonts.mainMenuColor;
                }
                else
                {
                    color = new Color(128,128,128);
                }

                

                menuEntry.Draw(this, isSelected, gameTime, color);
            }

            // draw the menu description area

            MenuEntry selectedMenuEntry = SelectedMenuEntry;
            
            if (selectedMenuEntry != null)
            {
                // Hidden during the difficulty slide-out, so stale top-level text does not show
                // while the entries leave.
                if (!string.IsNullOrEmpty(selectedMenuEntry.Description) && loadDifficulty == false)
                {
                    Vector2 descriptionMeasurement = new Vector2();
                    String description = new String(selectedMenuEntry.Description.ToCharArray());
                    descriptionMeasurement = Fonts.MenuFont.MeasureString(description);
                    // The text is drawn at 1/3 scale, so only the width is scaled to match. For
                    // example, a full-size width of 900 becomes 300, and the text is shifted left
                    // by 150 from the centre. The height is not scaled, so the vertical offset
                    // uses half the full-size height.
                    descriptionMeasurement.X = descriptionMeasurement.X / 3f;
                    // Centred horizontally on the viewport, using integer division, at a fixed y
                    // of 680.
                    descriptionAreaTextPosition = new Vector2(viewport.Width / 2, 680);
                    spriteBatch.DrawString(Fonts.MenuFont, description, descriptionAreaTextPosition - descriptionMeasurement / 2, Fonts.mainMenuColor, 0f, Vector2.Zero, 1f / 3f, SpriteEffects.None, 0);
                }
            }




            spriteBatch.End();
            // Drawn after End so the fade covers the whole frame. The same flags that drive the
            // slide-outs turn it on.
            if (transitionOff == true || loadPractice == true)
            {
                ScreenManager.FadeBackBufferToBlack((int)transitionAlpha);
            }
        }

        //MenuEntry Creation
        MenuEntry standardMenuEntry;
        /// <summary>
        /// These keep references to the top-level entries even after Update replaces MenuEntries
        /// with a submenu.
        /// </summary>
        MenuEntry loadMenuEntry;
        MenuEntry endlessMenuEntry;
        MenuEntry challengeMenuEntry;
        MenuEntry practiceMenuEntry;
        MenuEntry highScoreMenuEntry;
        MenuEntry controlsMenuEntry;
        MenuEntry exitMenuEntry;
    }
}
