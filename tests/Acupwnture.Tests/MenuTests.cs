/*
 * xUnit tests that drive a TestGame with key presses and frame steps and read screen fields by
 * name through TestGame.Field. They check cursor wrapping in trial and paid copies, that Escape
 * from a submenu or screen yields a new MainMenuScreen rather than the old one, the exit
 * confirmation, each high score table, a high score file holding no data, and loading with and
 * without a save. Each test builds its own TestGame, and several first delete or write save files
 * through TestGame.DeleteSave and SaveFile.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Acupwnture.Tests
{
    public class MenuTests
    {
        [Fact]
        public void CursorWrapsAndSkipsTheGreyedEntriesOnlyInTheTrial()
        {
            // Built without paid, so the copy is a trial, matching Guide.IsTrialMode's default of
            // true.
            TestGame trial = new TestGame();
            MainMenuScreen menu = trial.ToMainMenu();
            // Standard, Practice, Controls, Exit: Load, Continuous, Challenge and High Scores are skipped.
            Assert.Equal(new[] { 4, 6, 7, 0 }, Walk(trial, menu, Keys.Down, 4));
            // Up from Standard (0) wraps to Exit (7) first, then passes over the greyed entries.
            Assert.Equal(new[] { 7, 6, 4, 0 }, Walk(trial, menu, Keys.Up, 4));

            TestGame paid = new TestGame(paid: true);
            menu = paid.ToMainMenu();
            // With nothing greyed, each press moves by one, and eight presses from 0 come back to
            // 0.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 0 }, Walk(paid, menu, Keys.Down, 8));
            Assert.Equal(new[] { 7, 6, 5, 4, 3, 2, 1, 0 }, Walk(paid, menu, Keys.Up, 8));
        }

        [Fact]
        public void DisplayControlsShowsTheControlsAndEscapeReturnsToAFreshMainMenu()
        {
            TestGame game = new TestGame();
            MainMenuScreen menu = game.ToMainMenu();
            // Up wraps to Exit, then Display Controls.
            game.Press(Keys.Up, 2);
            game.Press(Keys.Enter);

            // The controls screen replaces the menu rather than drawing over it, so it is the only
            // screen.
            game.WaitFor<ControlsScreen>();
            Assert.IsType<ControlsScreen>(Assert.Single(game.Screens));

            game.Press(Keys.Escape);
            MainMenuScreen fresh = game.WaitFor<MainMenuScreen>();
            // Escape builds a new menu; the old instance is not brought back.
            Assert.NotSame(menu, fresh);
            Assert.Same(fresh, Assert.Single(game.Screens));
            // The new menu starts on the top-level list.
            Assert.Equal("Standard Mode", Entries(fresh)[0].Text);
        }

        [Fact]
        public void EscapeFromASubmenuGivesAFreshMainMenu()
        {
            TestGame game = new TestGame();
            MainMenuScreen menu = game.ToMainMenu();
            // Practice, then Beginner: two lists deep, at the tiers.
            game.Choose(1);
            // The same menu object rewrites its entry list as each submenu opens, so the test
            // polls its first entry, within a bound of 120 frames.
            game.StepUntil(() => Entries(menu)[0].Text == "Beginner", 120, "difficulty list");
            game.Press(Keys.Enter);
            game.StepUntil(() => Entries(menu)[0].Text == "Tier One", 120, "tier list");

            game.Press(Keys.Escape);
            MainMenuScreen fresh = game.WaitFor<MainMenuScreen>();
            Assert.NotSame(menu, fresh);
            Assert.Same(fresh, Assert.Single(game.Screens));
            // A full eight-entry top-level list with the cursor back at the first entry.
            Assert.Equal(8, Entries(fresh).Count);
            Assert.Equal(0, TestGame.Field<int>(fresh, "selectedEntry"));
        }

        [Fact]
        public void ExitAsksFirstEscapeCancelsAndEnterQuits()
        {
            TestGame game = new TestGame();
            MainMenuScreen menu = game.ToMainMenu();
            // Wraps from Standard to Exit.
            game.Press(Keys.Up);
            game.Press(Keys.Enter);
            game.WaitFor<MessageBoxScreen>();
            Assert.Equal("Are you sure you want to exit?", TestGame.Field<string>(game.Screen<MessageBoxScreen>(), "message"));

            game.Press(Keys.Escape);
            // Cancelling removes the box and leaves the original menu in place, not a new one.
            Assert.Null(game.Screen<MessageBoxScreen>());
            Assert.Same(menu, game.WaitFor<MainMenuScreen>());
            Assert.False(game.ExitRequested);

            // The cursor is still on Exit, so the first Enter reopens the box and only the second
            // confirms the exit.
            game.Press(Keys.Enter);
            game.WaitFor<MessageBoxScreen>();
            Assert.False(game.ExitRequested);
            game.Press(Keys.Enter);
            Assert.True(game.ExitRequested);
        }

        [Fact]
        public void EachHighScoreEntryOpensItsTableAndBackReturns()
        {
            TestGame game = new TestGame(paid: true);
            game.ToMainMenu();
            // Listed in the order of the high score submenu, so entry i should open tables[i].
            System.Type[] tables =
            {
                typeof(EndlessHighScore), typeof(ChallengeOneHighScore), typeof(ChallengeTwoHighScore),
                typeof(ChallengeThreeHighScore), typeof(ChallengeFourHighScore), typeof(ChallengeFiveHighScore),
            };
            for (int i = 0; i < tables.Length; i++)
            {
                MainMenuScreen menu = game.WaitFor<MainMenuScreen>();
                // Entry 5 of the eight is High Scores; its submenu starts with Continuous.
                game.Choose(5);
                game.StepUntil(() => Entries(menu)[0].Text == "Continuous", 120, "high score list");
                game.Choose(i);
                game.StepUntil(() => game.Screens.Length == 1 && game.Screens[0].GetType() == tables[i], 300, tables[i].Name);

                HighScoreBase table = (HighScoreBase)game.Screens[0];
                // Back is taken once the headers fade in.
                game.StepUntil(() => TestGame.Field<bool>(table, "displayHeader"), 300, "headers");
                game.Press(Keys.Escape);
                // Back yields a new menu each time, and the next pass waits for it before choosing
                // again.
                Assert.NotSame(menu, game.WaitFor<MainMenuScreen>());
                Assert.Single(game.Screens);
            }
        }

        [Fact]
        public void AHighScoreFileThatCannotBeReadGivesBackAFreshMainMenu()
        {
            TestGame game = new TestGame(paid: true);
            // DeleteSave gives back the file's path, which is then used to write the empty file.
            string path = TestGame.DeleteSave("endless.sav");
            MainMenuScreen menu = game.ToMainMenu();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // An empty file holds no XML to read, so opening the Continuous table has nothing to
            // show.
            File.WriteAllText(path, "");
            try
            {
                game.Choose(5);
                game.StepUntil(() => Entries(menu)[0].Text == "Continuous", 120, "high score list");
                game.Choose(0);
                game.StepUntil(() => game.Screen<MainMenuScreen>() != menu, 300, "a fresh main menu");
                Assert.Single(game.Screens);
                Assert.Equal(8, Entries(game.Screen<MainMenuScreen>()).Count);
            }
            finally
            {
                // Removes the bad file even if an assert fails, so later tests do not read it.
                File.Delete(path);
            }
        }

        [Fact]
        public void LoadGameWithoutASaveFileSaysSo()
        {
            TestGame game = new TestGame(paid: true);
            // No save exists, so Load Game (entry 1) has nothing to load.
            TestGame.DeleteSave("savegame.sav");
            MainMenuScreen menu = game.ToMainMenu();
            game.Choose(1);
            MessageBoxScreen box = game.WaitFor<MessageBoxScreen>(120);
            Assert.Equal("No Save File Present", TestGame.Field<string>(box, "message"));
            // The stage intro never starts.
            Assert.Null(game.Screen<IntroStageScreen>());

            // Its only button, Confirm, leads back to a main menu.
            game.Press(Keys.Enter);
            Assert.NotSame(menu, game.WaitFor<MainMenuScreen>());
            Assert.Single(game.Screens);
        }

        [Fact]
        public void LoadGameStartsTheSavedStageWithTheSavedDifficulty()
        {
            TestGame game = new TestGame(paid: true);
            game.ToMainMenu();
            // Written by the game's own save code, as the save prompt after stage 5 of Earth on Hard does.
            TestGame.DeleteSave("savegame.sav");
            StageData.selectedElement = 2;
            StageData.stage = 4;
            MainMenuScreen.difficulty = Difficulty.Hard;
            SaveState.SaveGame();
            Assert.True(File.Exists(TestGame.SaveFile("savegame.sav")));
            // Reset afterwards, so any values seen below must have come from the file.
            StageData.selectedElement = 0;
            StageData.stage = 0;
            MainMenuScreen.difficulty = Difficulty.None;

            game.Choose(1);
            IntroStageScreen intro = game.WaitFor<IntroStageScreen>(120);
            Assert.Equal(2, TestGame.Field<int>(intro, "selectedElement"));
            // One past the StageData.stage the save was written from (4), as in ModeTests, where a
            // win at stage 0 saves Level 1.
            Assert.Equal(5, TestGame.Field<int>(intro, "stage"));
            Assert.Equal(Difficulty.Hard, MainMenuScreen.difficulty);
            // Hard's modifier, restored along with the difficulty.
            Assert.Equal(1.2f, StageData.difficultyModifier);
            Assert.Equal(GameMode.Standard, MainMenuScreen.gameMode);
            Assert.Null(game.Screen<MainMenuScreen>());
            // Leaves no save behind for the other tests.
            TestGame.DeleteSave("savegame.sav");
        }

        static IList<MenuEntry> Entries(MainMenuScreen menu)
        {
            // Reads the menu's entry list by field name, so it sees the current list, including
            // submenu lists.
            return TestGame.Field<List<MenuEntry>>(menu, "menuEntries");
        }

        /// <summary>
        /// Presses the key that many times and gives the selected entry after each press.
        /// </summary>
        static int[] Walk(TestGame game, MainMenuScreen menu, Keys key, int times)
        {
            // One selectedEntry reading after each press, so the array has as many values as there
            // are presses.
            return Enumerable.Range(0, times).Select(_ =>
            {
                game.Press(key);
                return TestGame.Field<int>(menu, "selectedEntry");
            }).ToArray();
        }
    }
}
