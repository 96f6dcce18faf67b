/*
 * End-to-end xUnit tests of each game mode: Standard with its tutorial, win, save and next stage,
 * plus credits after the last stage; retry and quit after a loss; Practice stage selection;
 * Continuous high scores; and Challenge best times and entries. Shared helpers end a stage in a
 * known way. WinWithLastGem rigs the bars and grid so that one hard drop wins, LoseByStacking
 * fills the spawn area, and PassWinScreen clicks through the win panel. The tests read and write
 * save files in the folder TestGame.SaveFile points to, and several set game statics directly,
 * such as StageData.stage and the score, to reach late levels quickly.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Acupwnture.Tests
{
    public class ModeTests
    {
        /// <summary>
        /// Deserializes a save file as T; File.OpenRead throws if the game never wrote the file.
        /// </summary>
        static T ReadSave<T>(string name)
        {
            using (FileStream stream = File.OpenRead(TestGame.SaveFile(name)))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        /// <summary>
        /// Brings every bar to its requirement but the given element's, which is left 1 short,
        /// sets a gem of that element in the bottom-left corner one landing from exploding, and
        /// hard-drops the falling piece: the gem explodes, fills the last bar, and the stage's
        /// own check finds every bar full as the next piece is due.
        /// </summary>
        static GamePlayCleanUpScreen WinWithLastGem(TestGame game, GamePlayScreen play, int element)
        {
            // Covers all five bars. For example, a requirement of 10 leaves the chosen element's
            // counter at 9, so one more piece finishes the stage.
            for (int i = 0; i < 5; i++)
                play.pieceCounter[i] = play.bars.stageRequirements[i];
            play.pieceCounter[element] = play.bars.stageRequirements[element] - 1;

            int[,] grid = TestGame.Field<int[,]>(play, "gridSize");
            int[,] gems = TestGame.Field<int[,]>(play, "gemState");
            // A 2x2 block in the bottom two rows (GridHeight-2 and GridHeight-1) and the first two
            // columns. timerGrid is static, so it is set on the class.
            for (int r = GamePlayScreen.GridHeight - 2; r < GamePlayScreen.GridHeight; r++)
            {
                for (int c = 0; c < 2; c++)
                {
                    grid[r, c] = element;
                    gems[r, c] = 1;
                    GamePlayScreen.timerGrid[r, c] = 1;
                }
            }

            game.Press(Keys.Up);
            // Up to 600 frames for the drop, the explosion and the stage check.
            GamePlayCleanUpScreen cleanUp = game.WaitFor<GamePlayCleanUpScreen>(600);
            Assert.False(GamePlayScreen.gameOver);
            // The counter now exactly meets the requirement, so the explosion added the missing
            // one.
            Assert.Equal(play.bars.stageRequirements[element], play.pieceCounter[element]);
            return cleanUp;
        }

        /// <summary>
        /// Hard-drops pieces onto the spawn column until the spawn cells are filled.
        /// </summary>
        static GamePlayCleanUpScreen LoseByStacking(TestGame game)
        {
            // At most 12 drops, stopping early once the clean-up screen appears; the 20 frames
            // between drops let each piece settle before the next press.
            for (int i = 0; i < 12 && game.Screen<GamePlayCleanUpScreen>() == null; i++)
            {
                game.Press(Keys.Up);
                game.Step(20);
            }
            GamePlayCleanUpScreen cleanUp = game.WaitFor<GamePlayCleanUpScreen>(120);
            // Losing sets the static gameOver flag, unlike WinWithLastGem's check.
            Assert.True(GamePlayScreen.gameOver);
            return cleanUp;
        }

        /// <summary>
        /// Enter once the panel is in (skips the count-up), Enter again when it is done.
        /// </summary>
        static void PassWinScreen(TestGame game)
        {
            WinScreen win = game.WaitFor<WinScreen>(60);
            // Enter is pressed only after boxSlideDone; the first press skips the count-up and the
            // second, after animateDone, leaves the panel.
            game.StepUntil(() => TestGame.Field<bool>(win, "boxSlideDone"), 300, "win panel");
            game.Press(Keys.Enter);
            game.StepUntil(() => TestGame.Field<bool>(win, "animateDone"), 300, "count-up");
            game.Press(Keys.Enter);
        }

        [Fact]
        public void StandardRunsFromDifficultyThroughTutorialPlayAndWinToSaveAndTheNextStage()
        {
            // Deleted first, so the file read at the end can only be the one this run writes.
            TestGame.DeleteSave("savegame.sav");
            TestGame game = new TestGame();
            game.ToMainMenu();
            // Standard, Normal, Fire.
            game.Press(Keys.Enter);
            game.Step(60);
            game.Choose(1);
            game.WaitFor<ElementMenuScreen>();
            game.Press(Keys.Enter);
            game.WaitFor<IntroStageScreen>(120);

            // Normal shows the tutorial over the first stage; the countdown waits under it.
            game.WaitFor<TutorialOne>(600);
            GamePlaySetUpScreen setUp = game.Screen<GamePlaySetUpScreen>();
            Assert.NotNull(setUp);
            Assert.IsType<WoodGamePlayScreen>(game.Screen<GamePlayScreen>());
            // One step first, so the height read below is taken after setup has started.
            game.Step();
            int height = TestGame.Field<int>(setUp, "levelHeight");
            game.Step(120);
            // The countdown does not move during 120 frames under the tutorial.
            Assert.Equal(height, TestGame.Field<int>(setUp, "levelHeight"));
            game.Press(Keys.Enter);
            // The pages run TutorialOne, TutorialFour, TutorialThree, each within 10 frames, after
            // which the countdown is back on top.
            game.WaitFor<TutorialFour>(10);
            game.Press(Keys.Enter);
            game.WaitFor<TutorialThree>(10);
            game.Press(Keys.Enter);
            game.WaitFor<GamePlaySetUpScreen>(10);
            GamePlayScreen play = game.WaitForPlay(600);
            Assert.Equal(0, StageData.stage);

            game.ConfirmCleanUp(WinWithLastGem(game, play, (int)Element.Fire));
            PassWinScreen(game);
            game.WaitFor<SaveMessagebox>(120);
            // Enter accepts the save prompt, which writes savegame.sav before the next intro.
            game.Press(Keys.Enter);
            IntroStageScreen next = game.WaitFor<IntroStageScreen>(60);

            Assert.Equal(1, TestGame.Field<int>(next, "stage"));
            SaveGameDescription saved = ReadSave<SaveGameDescription>("savegame.sav");
            // Level is one past the stage just won (0), which is also the stage the next intro
            // shows.
            Assert.Equal(1, saved.Level);
            Assert.Equal(Difficulty.Normal, saved.Difficulty);
            Assert.Equal((int)Element.Fire, saved.Element);
        }

        [Fact]
        public void WinningTheLastStandardStageShowsTheCreditsAndEnterReturnsToTheMainMenu()
        {
            // The last stage is reached through a saved game (paid copy), as a player would.
            Directory.CreateDirectory(Path.GetDirectoryName(TestGame.SaveFile("savegame.sav")));
            // Written straight with XmlSerializer; Level 15 loads as StageData.stage 15, the last
            // stage.
            using (FileStream stream = File.Create(TestGame.SaveFile("savegame.sav")))
            {
                new XmlSerializer(typeof(SaveGameDescription)).Serialize(stream,
                    new SaveGameDescription { Level = 15, Difficulty = Difficulty.Normal, Element = (int)Element.Fire });
            }
            TestGame game = new TestGame(paid: true);
            game.ToMainMenu();
            game.Choose(1);
            game.WaitFor<IntroStageScreen>(120);
            GamePlayScreen play = game.WaitForPlay(900);
            Assert.IsType<SpaceGamePlayScreen>(play);
            Assert.Equal(15, StageData.stage);

            game.ConfirmCleanUp(WinWithLastGem(game, play, (int)Element.Fire));
            PassWinScreen(game);
            game.WaitFor<CreditsScreen>(120);
            // No save prompt after the last stage; the credits come straight after the win.
            Assert.Null(game.Screen<SaveMessagebox>());
            game.Press(Keys.Enter);
            game.WaitFor<MainMenuScreen>(60);
        }

        [Fact]
        public void AfterLosingRetryYesRestartsTheStageAndNoAsksThenReturnsToTheMainMenu()
        {
            TestGame game = new TestGame();
            GamePlayScreen lost = game.StartPractice();
            game.ConfirmCleanUp(LoseByStacking(game));
            RetryScreen retry = game.WaitFor<RetryScreen>(60);
            // Enter is pressed only once the retry menu has fully faded in (alpha 255); it picks
            // the first entry, Yes.
            game.StepUntil(() => TestGame.Field<int>(retry, "alpha") == 255, 300, "retry menu");
            game.Press(Keys.Enter);

            game.StepUntil(() => game.Screen<GamePlaySetUpScreen>() != null, 60, "countdown");
            GamePlayScreen again = game.Screen<GamePlayScreen>();
            Assert.IsType<FireGamePlayScreen>(again);
            Assert.NotSame(lost, again);
            Assert.Null(game.Screen<RetryScreen>());
            Assert.False(GamePlayScreen.gameOver);
            // TestGame.Grid's text of the new board contains no character 0-9 or A-F.
            Assert.DoesNotMatch("[0-9A-F]", TestGame.Grid(again));
            // The restarted screen is the one that comes into play after the countdown.
            Assert.Same(again, game.WaitForPlay());

            game.ConfirmCleanUp(LoseByStacking(game));
            retry = game.WaitFor<RetryScreen>(60);
            game.StepUntil(() => TestGame.Field<int>(retry, "alpha") == 255, 300, "retry menu");
            // Entry 1 (No) first asks for confirmation, and Enter then leads to the main menu.
            game.Choose(1);
            game.WaitFor<MessageBoxScreen>(10);
            game.Press(Keys.Enter);
            game.WaitFor<MainMenuScreen>(60);
            Assert.Null(game.Screen<GamePlayScreen>());
        }

        [Fact]
        public void PracticeStartsTheStageOfTheChosenTierAndElementAtTheChosenDifficulty()
        {
            TestGame game = new TestGame();
            // Hard, tier two, Water: ElementMenuScreen.SelectStage gives stage 7 for Water the
            // Fire and Earth stage.
            GamePlayScreen play = game.StartPractice(difficulty: 2, tier: 1, element: 3);
            // Checked by name rather than with IsType.
            Assert.Equal("FireEarthGamePlayScreen", play.GetType().Name);
            Assert.Equal(7, StageData.stage);
            Assert.Equal((int)Element.Water, StageData.selectedElement);
            // Hard gives 1.2, as in the load test.
            Assert.Equal(1.2f, StageData.difficultyModifier);
            Assert.Equal(GameMode.Practice, MainMenuScreen.gameMode);
        }

        [Fact]
        public void ContinuousRunsToItsLastLevelThenTheWinScreenSavesTheNewHighScore()
        {
            TestGame.DeleteSave("endless.sav");
            TestGame game = new TestGame(paid: true);
            game.ToMainMenu();
            game.Choose(2);
            GamePlayScreen play = game.WaitForPlay(900);
            Assert.IsType<EndlessGamePlayScreen>(play);

            // The 30th level, and a score just under the lowest of the five default high scores
            // (10200): the gem's 800 points take it over.
            StageData.stage = 29;
            TestGame.SetField(play, "score", 10000f);
            game.ConfirmCleanUp(WinWithLastGem(game, play, (int)Element.Water));
            PassWinScreen(game);
            game.WaitFor<MainMenuScreen>(120);

            SaveState.HighScoreData scores = ReadSave<SaveState.HighScoreData>("endless.sav");
            Assert.Equal("Player", scores.PlayerName[4]);
            Assert.Equal(10800, scores.Score[4]);
            Assert.Equal(30, scores.Level[4]);
            // The fourth slot keeps its default, so the new score goes into the last slot.
            Assert.Equal(55000, scores.Score[3]);
        }

        [Fact]
        public void AWonChallengeSavesItsBestTime()
        {
            TestGame.DeleteSave("challenge1.sav");
            TestGame game = new TestGame(paid: true);
            game.ToMainMenu();
            // Entry 3 is Challenge; after 60 frames for the list to change, entry 0 picks
            // Challenge 1.
            game.Choose(3);
            game.Step(60);
            game.Choose(0);
            GamePlayScreen play = game.WaitForPlay(900);
            Assert.IsType<ChallengeOne>(play);

            // Challenge 1 asks only for the Stone bar.
            game.ConfirmCleanUp(WinWithLastGem(game, play, (int)Element.Earth));
            // Read right after the win, before the win screen, as the time expected in the table.
            float time = play.GameTimer;
            PassWinScreen(game);
            game.WaitFor<MainMenuScreen>(120);

            // The defaults are 90 to 160 seconds: a win in a few seconds is the best time.
            SaveState.ChallengeOne times = ReadSave<SaveState.ChallengeOne>("challenge1.sav");
            Assert.Equal("Player", times.PlayerName[0]);
            // The new time takes the first slot and pushes the former best, 90, down to the
            // second.
            Assert.Equal(time, times.Time[0]);
            Assert.Equal(90f, times.Time[1]);
        }

        [Fact]
        public void EachOtherChallengeEntryStartsItsChallenge()
        {
            // Challenge 1's entry is followed through in AWonChallengeSavesItsBestTime.
            Type[] challenges = { typeof(ChallengeOne), typeof(ChallengeTwo), typeof(ChallengeThree), typeof(ChallengeFour), typeof(ChallengeFive) };
            // Starts at 1; each challenge gets its own TestGame, so no state carries over between
            // them.
            for (int i = 1; i < challenges.Length; i++)
            {
                TestGame game = new TestGame(paid: true);
                game.ToMainMenu();
                game.Choose(3);
                game.Step(60);
                game.Choose(i);
                game.StepUntil(() => game.Screen<GamePlayScreen>() != null, 120, "challenge " + (i + 1));
                Assert.IsType(challenges[i], game.Screen<GamePlayScreen>());
                // Each challenge starts behind the countdown screen.
                Assert.NotNull(game.Screen<GamePlaySetUpScreen>());
            }
        }
    }
}
