/*
 * Drives a practice stage through its pause menu with key presses and frame steps, checking each
 * entry. Resume and Escape hand play back to the same stage, How to Play and Game Tips page
 * through their screens back to the same pause menu, Retry replaces the stage with a fresh one of
 * the same type, and Quit asks for confirmation before the main menu. AssertRuns tells whether the
 * stage is updating by stepping a second and watching its enemy timer and falling piece.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Acupwnture.Tests
{
    public class PauseTests
    {
        [Fact]
        public void PStopsTheStageAndResumeOrEscapeGoesOn()
        {
            TestGame game = new TestGame();
            GamePlayScreen stage = game.StartPractice();
            // Lets the stage run half a second before the first check.
            game.Step(30);
            AssertRuns(game, stage, true, "before the pause");

            game.Press(Keys.P);
            PauseGameScreen pause = game.WaitFor<PauseGameScreen>();
            // While the pause screen is open, the stage underneath reports itself inactive.
            Assert.False(stage.IsActive);
            AssertRuns(game, stage, false, "while paused");

            // Resume Game is the first entry.
            game.Press(Keys.Enter);
            Assert.Null(game.Screen<PauseGameScreen>());
            // The stage object that comes back is the same one, so play continues rather than
            // restarting.
            Assert.Same(stage, game.WaitFor<GamePlayScreen>(1));
            AssertRuns(game, stage, true, "after Resume");

            game.Press(Keys.P);
            // Each P press opens a new pause screen instead of reusing the earlier one.
            Assert.NotSame(pause, game.WaitFor<PauseGameScreen>());
            game.Press(Keys.Escape);
            Assert.Null(game.Screen<PauseGameScreen>());
            AssertRuns(game, stage, true, "after Escape");
        }

        [Fact]
        public void HowToPlayWalksItsPagesAndClosesToThePauseMenu()
        {
            TestGame game = new TestGame();
            GamePlayScreen stage = game.StartPractice();
            game.Press(Keys.P);
            PauseGameScreen pause = game.WaitFor<PauseGameScreen>();

            // Entry 1 opens How to Play, whose pages go One, Four, Three.
            game.Choose(1);
            game.WaitFor<TutorialOne>();
            game.Press(Keys.Enter);
            game.WaitFor<TutorialFour>();
            game.Press(Keys.Enter);
            game.WaitFor<TutorialThree>();
            // Each Enter replaces the current page, so no earlier page stays in the screen list.
            Assert.Null(game.Screen<TutorialOne>());
            Assert.Null(game.Screen<TutorialFour>());
            AssertRuns(game, stage, false, "under the tutorial");

            game.Press(Keys.Enter);
            // Closing the last page returns to the pause screen that opened the tutorial.
            Assert.Same(pause, game.WaitFor<PauseGameScreen>());
            Assert.Null(game.Screen<TutorialBase>());
        }

        [Fact]
        public void GameTipsWalksItsPagesAndClosesToThePauseMenu()
        {
            TestGame game = new TestGame();
            game.StartPractice();
            game.Press(Keys.P);
            PauseGameScreen pause = game.WaitFor<PauseGameScreen>();

            // Entry 2 opens Game Tips, which has two pages.
            game.Choose(2);
            game.WaitFor<TipsOne>();
            game.Press(Keys.Enter);
            game.WaitFor<TipsTwo>();
            Assert.Null(game.Screen<TipsOne>());

            game.Press(Keys.Enter);
            Assert.Same(pause, game.WaitFor<PauseGameScreen>());
            Assert.Null(game.Screen<TutorialBase>());
        }

        [Fact]
        public void RetryStageStartsTheSameStageAfresh()
        {
            TestGame game = new TestGame();
            GamePlayScreen old = game.StartPractice();
            game.Step(60);
            game.Press(Keys.P);
            game.WaitFor<PauseGameScreen>();

            game.Choose(3);
            // Entry 3 is Retry.
            GamePlaySetUpScreen setUp = game.WaitFor<GamePlaySetUpScreen>(1);
            GamePlayScreen stage = game.Screen<GamePlayScreen>();
            Assert.DoesNotContain(old, game.Screens);
            Assert.NotSame(old, stage);
            Assert.IsType(old.GetType(), stage);
            Assert.Null(game.Screen<PauseGameScreen>());
            // After Retry, the screen list holds only the new stage and its set-up screen, in that
            // order.
            Assert.Equal(new GameScreen[] { stage, setUp }, game.Screens);

            Assert.Same(stage, game.WaitForPlay());
            // A lower enemy timer than the old stage's, which had run over a second, shows the new
            // stage started from the beginning.
            Assert.True(stage.EnemyTimer < old.EnemyTimer);
        }

        [Fact]
        public void QuitGameAsksAndEnterGoesBackToTheMainMenu()
        {
            TestGame game = new TestGame();
            game.StartPractice();
            game.Press(Keys.P);
            game.WaitFor<PauseGameScreen>();

            // Quit Game is the last entry: Up wraps to it.
            game.Press(Keys.Up);
            game.Press(Keys.Enter);
            MessageBoxScreen box = game.WaitFor<MessageBoxScreen>();
            // The prompt text is read by reflection from the box's private message field.
            Assert.Equal("Are you sure you want to quit?", TestGame.Field<string>(box, "message"));

            // Enter confirms the quit, and the stage is removed along with the box.
            game.Press(Keys.Enter);
            game.WaitFor<MainMenuScreen>();
            Assert.Null(game.Screen<GamePlayScreen>());
            Assert.Null(game.Screen<MessageBoxScreen>());
        }

        /// <summary>
        /// Steps a second and checks whether the stage's enemy timer and falling piece moved on.
        /// </summary>
        static void AssertRuns(TestGame game, GamePlayScreen stage, bool runs, string when)
        {
            // The falling piece is read by reflection from the stage's private field.
            Piece piece = TestGame.Field<Piece>(stage, "piece");
            float timer = stage.EnemyTimer;
            float row = piece.positionRow;
            game.Step(60);
            // With runs false, both values must stay unchanged over the 60 frames; with runs true,
            // both must change.
            Assert.True(runs == (stage.EnemyTimer != timer), "enemy timer " + timer + " -> " + stage.EnemyTimer + " " + when);
            Assert.True(runs == (piece.positionRow != row), "piece row " + row + " -> " + piece.positionRow + " " + when);
        }
    }
}
