using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Acupwnture.Tests
{
    /// <summary>
    /// Gems, explosions, score, bars, freeze, the enemy timer, the failsafe, winning, rank and the
    /// Continuous level step, in running stages. Cells are set up in the screen's grid and the
    /// game's own code does the rest as pieces are dropped (Up) and frames pass.
    /// Elements: 0 Fire, 1 Metal, 2 Earth, 3 Water, 4 Wood.
    /// </summary>
    public class ScoringRulesTests
    {
        const int Metal = 1, Earth = 2, Water = 3, Wood = 4;

        [Fact]
        public void ASquareBecomesAGemThatCountsDownWithPiecesThenExplodesForScoreBarAndFreeze()
        {
            TestGame game = new TestGame();
            // Practice, Beginner, Fire: Earth needs 70 x 0.7 = 49; its freeze factor is 1.5 x 3.
            GamePlayScreen screen = game.StartPractice();
            Piece piece = TestGame.PieceOf(screen);
            int[,] grid = TestGame.GridOf(screen);
            Square(grid, 15, 0, Earth);

            game.Step(12);
            int[,] gemState = TestGame.Field<int[,]>(screen, "gemState");
            AssertSquare(gemState, 15, 0, 1);
            AssertSquare(GamePlayScreen.timerGrid, 15, 0, 5);

            // Each piece placed (upright in column 3, clear of the square) counts it down by one.
            for (int left = 4; left >= 1; left--)
            {
                Drop(game, piece);
                AssertSquare(GamePlayScreen.timerGrid, 15, 0, left);
                Assert.Equal(0f, screen.Score);
            }
            Drop(game, piece);

            // At 0 it explodes: the cells clear, the gem scores 800 and fills 8 of the Earth bar.
            AssertSquare(grid, 15, 0, -1);
            AssertSquare(gemState, 15, 0, 0);
            Assert.Equal(800f, screen.Score);
            Assert.Equal(8f, screen.pieceCounter[Earth]);
            Assert.Equal(8f / 49f, TestGame.Field<float[]>(screen, "barPercentageFull")[Earth], 5);

            // The 8 broken, times Earth's 4.5, is 36: 1 + (36 - 16) / 8 = 3 s of freeze, in which
            // the enemy timer stands still.
            Assert.Equal(3, TestGame.Field<int>(screen, "timerFreeze"));
            float enemy = screen.EnemyTimer;
            game.Step(150);
            Assert.Equal(enemy, screen.EnemyTimer);
            game.Step(90);
            Assert.True(screen.EnemyTimer > enemy + 0.4f, "the enemy timer runs again after the freeze");
        }

        [Fact]
        public void AnExplosionThatMakesAnotherSquareChainsAtTheRaisedMultiplier()
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice();
            Piece piece = TestGame.PieceOf(screen);
            int[,] grid = TestGame.GridOf(screen);

            // A Metal gem under Water that, once the Metal is gone, falls into a Water square
            // (rows 15-16, columns 1-2) with one Water cell beside it at (16, 0).
            //   row 13: . W .
            //   row 14: W W .
            //   row 15: M M W
            //   row 16: M M W
            Square(grid, 15, 0, Metal);
            grid[14, 0] = Water;
            grid[14, 1] = Water;
            grid[13, 1] = Water;
            grid[15, 2] = Water;
            grid[16, 2] = Water;
            game.Step(12);
            AssertSquare(GamePlayScreen.timerGrid, 15, 0, 5);
            // Brought to its last count, so that the next piece sets it off.
            for (int r = 15; r <= 16; r++)
                for (int c = 0; c <= 1; c++)
                    GamePlayScreen.timerGrid[r, c] = 1;

            // The piece goes to column 5, away from the cells.
            game.Hold(Keys.Right, 20);
            game.Step();
            Drop(game, piece);

            // Metal gem 800 x 1; then the Water square 800 x 1.5 and the Water cell joined to it
            // 100 x 1.5. The Water bar gets (8 + 1) x 1.5.
            Assert.Equal(2150f, screen.Score);
            Assert.Equal(8f, screen.pieceCounter[Metal]);
            Assert.Equal(13.5f, screen.pieceCounter[Water]);
            Assert.Equal(2, screen.MaxChain);
            Assert.Equal(2.25f, screen.ChainMult);
            Assert.Equal("2 Chain!", TestGame.Field<string>(screen, "chainAmount"));
            for (int r = 13; r <= 16; r++)
                for (int c = 0; c <= 2; c++)
                    Assert.Equal(-1, grid[r, c]);
        }

        [Fact]
        public void BarRequirementsScaleWithTheDifficultyAndTheStage()
        {
            TestGame game = new TestGame();
            // Insane (x 1.3, freeze x 1) on stage 4 (x 1.2), which the Fire wheel entry makes the
            // Earth enemy's stage.
            GamePlayScreen screen = game.StartPractice(difficulty: 3, element: 0, stage: 4);
            Assert.IsType<StoneGamePlayScreen>(screen);

            float[] requirements = { 30, 90, 30, 30, 50 };
            float[] freeze = { 0.5f, 1.5f, 1.0f, 0.75f, 1.25f };
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(requirements[i] * 1.3f * 1.2f, screen.bars.stageRequirements[i], 3);
                Assert.Equal(freeze[i], screen.bars.timerModifer[i], 5);
            }
        }

        [Fact]
        public void TheEnemyTimerRaisesItsTiersOnTimeFiresTheAttacksAndLosesAtTheThird()
        {
            TestGame game = new TestGame();
            // Beginner: the tiers fall at 80, 160 and 240.
            GamePlayScreen screen = game.StartPractice();
            Piece piece = TestGame.PieceOf(screen);
            int[,] grid = TestGame.GridOf(screen);
            grid[16, 0] = Metal;
            grid[16, 6] = Wood;

            screen.EnemyTimer = 79.9f;
            game.Step(3);
            Assert.False(screen.TierOne);
            game.StepUntil(() => screen.TierOne, 30, "tier one");
            Assert.True(screen.EnemyTimer >= 80f);
            Assert.False(screen.TierTwo);

            // Once the next piece is placed, the Fire enemy's first attack burns the (four or
            // fewer) loose cells into coal.
            game.Press(Keys.Up);
            game.StepUntil(() => screen.attackTriggered1, 60, "the first attack");
            game.WaitForNextPiece(piece);
            Assert.Equal(8, grid[16, 0]);
            Assert.Equal(8, grid[16, 6]);
            Assert.Equal(8, grid[15, 3]);
            Assert.Equal(8, grid[16, 3]);

            screen.EnemyTimer = 159.9f;
            game.StepUntil(() => screen.TierTwo, 30, "tier two");
            Assert.True(screen.EnemyTimer >= 160f);
            Assert.False(screen.TierThree);
            game.Press(Keys.Up);
            game.StepUntil(() => screen.attackTriggered2, 60, "the second attack");
            game.WaitForNextPiece(piece);

            screen.EnemyTimer = 239.9f;
            game.StepUntil(() => screen.TierThree, 30, "tier three");
            Assert.True(screen.EnemyTimer >= 240f);
            Assert.False(GamePlayScreen.gameOver);
            game.Press(Keys.Up);
            game.StepUntil(() => game.Screen<GamePlayCleanUpScreen>() != null, 60, "the lose banner");
            Assert.True(GamePlayScreen.gameOver);
        }

        [Fact]
        public void TheFailsafeCoinComesNextAndClearsTheElementItLandsOn()
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice();
            Piece piece = TestGame.PieceOf(screen);
            int[,] grid = TestGame.GridOf(screen);
            FailSafe failSafe = TestGame.Field<FailSafe>(screen, "failSafe");
            grid[16, 3] = Water;
            grid[16, 0] = Water;
            grid[16, 1] = Metal;
            grid[16, 6] = Water;
            float waterBar = screen.pieceCounter[Water];

            // C spends the one failsafe; a second press in the cooldown spends nothing.
            Assert.Equal(1, failSafe.FailsafeCount);
            game.Press(Keys.C);
            Assert.Equal(0, failSafe.FailsafeCount);
            Assert.True(failSafe.FailsafeEnabled);
            game.Press(Keys.C);
            Assert.Equal(0, failSafe.FailsafeCount);

            // The falling piece is put down in column 5; then the coin comes in, ahead of the piece
            // in the Next box.
            int next1 = piece.labelNext1;
            int next2 = piece.labelNext2;
            game.Hold(Keys.Right, 20);
            game.Step();
            game.Press(Keys.Up);
            game.StepUntil(() => piece.State == 5, 120, "the coin");
            Assert.Equal(6, piece.Label2);
            Assert.Equal(2f, piece.positionCol);
            Assert.False(failSafe.FailsafeEnabled);

            // Dropped on the Water cell in column 3, it clears every Water cell, and itself,
            // scoring nothing and filling no bar; the Metal cell stays.
            game.Press(Keys.Up);
            game.WaitForNextPiece(piece);
            for (int r = 0; r < GamePlayScreen.GridHeight; r++)
                for (int c = 0; c < GamePlayScreen.GridWidth; c++)
                {
                    Assert.NotEqual(Water, grid[r, c]);
                    Assert.NotEqual(6, grid[r, c]);
                }
            Assert.Equal(Metal, grid[16, 1]);
            Assert.Equal(0f, screen.Score);
            Assert.Equal(waterBar, screen.pieceCounter[Water]);

            // Then the piece that was next.
            Assert.Equal(next1, piece.Label1);
            Assert.Equal(next2, piece.Label2);

            // A new failsafe comes after 60 s of play.
            failSafe.FailsafeTimer = 59.9f;
            game.StepUntil(() => failSafe.FailsafeCount == 1, 30, "a new failsafe");
        }

        [Fact]
        public void FillingTheLastBarWinsAndTheRankFollowsItsThresholds()
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice();
            Piece piece = TestGame.PieceOf(screen);
            int[,] grid = TestGame.GridOf(screen);

            // Every bar full but Metal, one short; a Metal gem about to explode.
            for (int i = 0; i < 5; i++)
                screen.pieceCounter[i] = screen.bars.stageRequirements[i];
            screen.pieceCounter[Metal] -= 1;
            Square(grid, 15, 0, Metal);
            game.Step(12);
            for (int r = 15; r <= 16; r++)
                for (int c = 0; c <= 1; c++)
                    GamePlayScreen.timerGrid[r, c] = 1;
            Drop(game, piece, false);
            game.StepUntil(() => game.Screen<GamePlayCleanUpScreen>() != null, 120, "the win banner");

            // The gem's 8 is capped at the requirement, which is what a win needs.
            Assert.Equal(screen.bars.stageRequirements[Metal], screen.pieceCounter[Metal]);
            Assert.False(GamePlayScreen.gameOver);
            Assert.True(TestGame.Field<bool>(screen, "winCondition"));

            // Rank = score / requirements / 4 + MaxChain^3 + 2 x BiggestExplosion
            // + (180 - EnemyTimer) x requirements / 100; here only the middle two count.
            // (Exactly 100 is left as written.)
            Assert.Equal("Peasant", Rank(game, screen, 1, 49));   // 99
            Assert.Equal("Citizen", Rank(game, screen, 1, 50));   // 101
            Assert.Equal("Citizen", Rank(game, screen, 1, 87));   // 175
            Assert.Equal("Noble", Rank(game, screen, 0, 88));     // 176
            Assert.Equal("Noble", Rank(game, screen, 0, 125));    // 250
            Assert.Equal("Warlord", Rank(game, screen, 1, 125));  // 251
            Assert.Equal("Warlord", Rank(game, screen, 0, 150));  // 300
            Assert.Equal("Emperor", Rank(game, screen, 1, 150));  // 301
        }

        [Fact]
        public void ClearingAContinuousLevelRaisesTheRequirementsAndStepsTheFreezeModifier()
        {
            TestGame game = new TestGame(paid: true);
            game.ToMainMenu();
            game.Choose(2);
            GamePlayScreen screen = game.WaitForPlay();
            Assert.IsType<EndlessGamePlayScreen>(screen);
            Piece piece = TestGame.PieceOf(screen);
            Assert.Equal(0, StageData.stage);
            Assert.Equal(2.5f, StageData.freezeTimerModifierEndless);

            // Level 1 (every bar needs 16) cleared when the next piece is placed.
            WinEndlessLevel(game, screen, piece, 16);
            Assert.Equal(1, StageData.stage);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(20f, screen.bars.stageRequirements[i]);
                Assert.Equal(0f, screen.pieceCounter[i]);
                Assert.Equal(2.4f, screen.bars.timerModifer[i], 5);
            }
            Assert.Equal(2.4f, StageData.freezeTimerModifierEndless, 5);
            Assert.Equal(4f, screen.failsafeModifier);
            Assert.Equal(0f, screen.EnemyTimer);
            Assert.False(screen.TierOne || screen.TierTwo || screen.TierThree);

            // From level 21 the freeze modifier is 0.
            StageData.stage = 20;
            game.StepUntil(() => !screen.barRoll && TestGame.PieceOf(screen).State == 0, 600, "the next level");
            WinEndlessLevel(game, screen, piece, 20);
            Assert.Equal(21, StageData.stage);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(24f, screen.bars.stageRequirements[i]);
                Assert.Equal(0f, screen.bars.timerModifer[i]);
            }
            Assert.Equal(0f, StageData.freezeTimerModifierEndless);
        }

        static void WinEndlessLevel(TestGame game, GamePlayScreen screen, Piece piece, float requirement)
        {
            Assert.Equal(requirement, screen.bars.stageRequirements[0]);
            for (int i = 0; i < 5; i++)
                screen.pieceCounter[i] = requirement;
            game.Press(Keys.Up);
            game.StepUntil(() => game.Screen<GamePlayCleanUpScreen>() != null, 120, "the level banner");
            game.ConfirmCleanUp(game.Screen<GamePlayCleanUpScreen>());
        }

        /// <summary>
        /// The rank a win banner gives for these results (score 0 and the enemy timer at 180, so
        /// that the rank is MaxChain^3 + 2 x BiggestExplosion). The banner is added as
        /// WinCondition adds it.
        /// </summary>
        static string Rank(TestGame game, GamePlayScreen screen, int maxChain, int biggestExplosion)
        {
            screen.Score = 0;
            screen.EnemyTimer = 180;
            screen.MaxChain = maxChain;
            screen.BiggestExplosion = biggestExplosion;
            GamePlayCleanUpScreen banner = new GamePlayCleanUpScreen(screen);
            game.ScreenManager.AddScreen(banner);
            game.StepUntil(() => TestGame.Field<bool>(banner, "transitionOff"), 120, "banner");
            string rank = TestGame.Field<string>(banner, "rank");
            game.ScreenManager.RemoveScreen(banner);
            return rank;
        }

        static void Square(int[,] grid, int row, int col, int element)
        {
            grid[row, col] = element;
            grid[row, col + 1] = element;
            grid[row + 1, col] = element;
            grid[row + 1, col + 1] = element;
        }

        static void AssertSquare(int[,] grid, int row, int col, int value)
        {
            Assert.Equal(value, grid[row, col]);
            Assert.Equal(value, grid[row, col + 1]);
            Assert.Equal(value, grid[row + 1, col]);
            Assert.Equal(value, grid[row + 1, col + 1]);
        }

        /// <summary>
        /// Hard-drops the falling piece (it locks on the next frame) and, unless told not to,
        /// waits for the next one.
        /// </summary>
        static void Drop(TestGame game, Piece piece, bool waitForNext = true)
        {
            game.Press(Keys.Up);
            Assert.Equal(4, piece.State);
            if (waitForNext)
                game.WaitForNextPiece(piece);
        }
    }
}
