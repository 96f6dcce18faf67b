using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Acupwnture.Tests
{
    public class StageTests
    {
        // The first tier of GamePlayScreen.TrackEnemyTimer on every difficulty but Beginner (the
        // challenges and Continuous mode have no difficulty, which counts as not Beginner).
        const float FirstTier = 60f;
        const float SecondTier = 120f;
        const float ThirdTier = 180f;

        const int Void = 5;
        const int Sand = 7;
        const int Ice1 = (int)ElementState.Ice1;
        const int Ice2 = (int)ElementState.Ice2;

        // Where each piece is sent, as columns left or right of the spawn column, so the stack
        // stays low across the grid.
        static readonly int[] Moves = { -3, 3, -2, 2, -1, 1, 0 };

        // What each screen's first attack leaves on the board, as read in its Update.
        static readonly Dictionary<string, Func<GamePlayScreen, bool>> AttackMarks = new Dictionary<string, Func<GamePlayScreen, bool>>
        {
            { "WoodGamePlayScreen", Wood },
            { "MetalGamePlayScreen", Lightning },
            { "FireGamePlayScreen", Coal },
            { "WaterGamePlayScreen", s => GridHas(s, Ice1) },
            { "StoneGamePlayScreen", SandRow },
            // The dual screens pick their first attack at random (AttackSequence: firstAttack).
            { "FireWoodGamePlayScreen", s => FirstAttack(s) == 0 ? Wood(s) : Coal(s) },
            { "WaterMetalGamePlayScreen", s => FirstAttack(s) == 0 ? Lightning(s) : GridHas(s, Ice2) },
            { "EarthMetalGamePlayScreen", s => FirstAttack(s) == 0 ? SandRow(s) : Lightning(s) },
            { "FireEarthGamePlayScreen", s => FirstAttack(s) == 0 ? SandRow(s) : Coal(s) },
            { "WoodMetalGamePlayScreen", s => Wood(s) && Lightning(s) },
            { "FireMetalGamePlayScreen", s => Lightning(s) && Coal(s) },
            { "WoodEarthGamePlayScreen", s => SandRow(s) && Wood(s) },
            { "FireWaterGamePlayScreen", s => GridHas(s, Ice1) && Coal(s) },
            { "WaterEarthGamePlayScreen", s => GridHas(s, Ice1) && SandRow(s) },
            // The void attack turns the next piece into void cells (5); it may have come in already.
            { "SpaceGamePlayScreen", s => GamePlayScreen.spacePiece && (TestGame.PieceOf(s).labelNext1 == Void && TestGame.PieceOf(s).labelNext2 == Void
                || TestGame.PieceOf(s).Label1 == Void && TestGame.PieceOf(s).Label2 == Void || GridHas(s, Void)) },
            // Continuous mode's attack is the one StageData.randomAttack names.
            { "EndlessGamePlayScreen", s => new Func<GamePlayScreen, bool>[] { Coal, Lightning, SandRow, t => GridHas(t, Ice1), Wood }[StageData.randomAttack](s) },
            // Challenge 1 raises a sand row every 10 s of play; Challenge 2 burns blocks to coal
            // at the first tier; Challenge 3 puts up its wood and lightning at the first settle.
            { "ChallengeOne", s => SandRow(s) && TestGame.Field<bool>(s, "sandOn") },
            { "ChallengeTwo", Coal },
            { "ChallengeThree", s => Wood(s) && Lightning(s) && TestGame.Field<bool>(s, "lightningOn") },
            // Challenges 4 and 5 have no attack of their own: the first tier only fills its gauge.
            { "ChallengeFour", s => s.TierOneScale == 120 },
            { "ChallengeFive", s => s.TierOneScale == 120 },
        };

        [Theory]
        [InlineData(0, "WoodGamePlayScreen")]
        [InlineData(1, "MetalGamePlayScreen")]
        [InlineData(2, "FireGamePlayScreen")]
        [InlineData(3, "WaterGamePlayScreen")]
        [InlineData(4, "StoneGamePlayScreen")]
        [InlineData(5, "FireWoodGamePlayScreen")]
        [InlineData(7, "WaterMetalGamePlayScreen")]
        [InlineData(8, "EarthMetalGamePlayScreen")]
        [InlineData(9, "FireEarthGamePlayScreen")]
        [InlineData(10, "WoodMetalGamePlayScreen")]
        [InlineData(11, "FireMetalGamePlayScreen")]
        [InlineData(12, "WoodEarthGamePlayScreen")]
        [InlineData(13, "FireWaterGamePlayScreen")]
        [InlineData(14, "WaterEarthGamePlayScreen")]
        [InlineData(15, "SpaceGamePlayScreen")]
        public void PracticeStageFiresItsFirstAttackAndPlayGoesOn(int stage, string screenName)
        {
            TestGame game = new TestGame();
            // Normal, Tier One, the Fire wheel entry: ElementMenuScreen.SelectStage's Fire table
            // maps StageData.stage to the screen.
            GamePlayScreen screen = game.StartPractice(1, 0, 0, stage);
            Assert.Equal(screenName, screen.GetType().Name);
            PlayThroughFirstAttack(game, screen);
        }

        [Theory]
        [InlineData(-1, "EndlessGamePlayScreen")]
        [InlineData(0, "ChallengeOne")]
        [InlineData(1, "ChallengeTwo")]
        [InlineData(2, "ChallengeThree")]
        [InlineData(3, "ChallengeFour")]
        [InlineData(4, "ChallengeFive")]
        public void ContinuousAndChallengeScreensFireTheirFirstAttackAndPlayGoesOn(int challenge, string screenName)
        {
            TestGame game = new TestGame(paid: true);
            game.ToMainMenu();
            if (challenge < 0)
            {
                game.Choose(2);
            }
            else
            {
                game.Choose(3);
                game.Step(60);
                game.Choose(challenge);
            }
            GamePlayScreen screen = game.WaitForPlay();
            Assert.Equal(screenName, screen.GetType().Name);
            PlayThroughFirstAttack(game, screen);
        }

        [Fact]
        public void WaterWoodIceBreaksAndPlayReturnsWithTheIceGone()
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice(1, 0, 0, 6);
            Assert.Equal("WaterWoodGamePlayScreen", screen.GetType().Name);
            Piece piece = TestGame.PieceOf(screen);

            screen.EnemyTimer = FirstTier - 0.5f;
            int played = PlayUntil(game, screen, 0, () => TestGame.Field<bool>(screen, "attackTriggered1"));
            if (FirstAttack(screen) == 0)
            {
                // Wood came first: the ice is the second tier's attack. Pieces fall on their own
                // until the wood has receded (30 s of play), then the second tier comes on.
                Assert.True(Wood(screen));
                while (TestGame.Field<bool>(screen, "woodOn") || GamePlayScreen.AnimationState != Animation.None)
                    PlayPiece(game, screen, played++, false);
                Assert.False(Wood(screen));
                screen.EnemyTimer = SecondTier - 0.5f;
                played = PlayUntil(game, screen, played, () => TestGame.Field<bool>(screen, "attackTriggered2"));
            }
            Assert.True(GridHas(screen, Ice2), "no ice came down:\n" + TestGame.Grid(screen));

            // A flat piece on top of the 4x4 ice, its column-3 cell then struck by the failsafe
            // coin: every block of that element explodes, the one on the ice too.
            int[,] grid = TestGame.Field<int[,]>(screen, "gridSize");
            bool iceOnLeft = false;
            for (int r = 0; r < GamePlayScreen.GridHeight; r++)
                iceOnLeft |= grid[r, 0] == Ice2;
            WaitForFallingPiece(game, screen);
            game.Press(iceOnLeft ? Keys.Z : Keys.X);
            game.Press(Keys.C);
            game.Press(Keys.Up);
            game.StepUntil(() => piece.State == 5 && GamePlayScreen.AnimationState == Animation.None, 600, "the failsafe coin");
            // Two cracks stand in for the two explosions the ice takes before the last one.
            TestGame.SetField(screen, "breakCounter1", TestGame.Field<int>(screen, "breakCounterMax") - 1);
            game.Press(Keys.Up);

            game.StepUntil(() => GamePlayScreen.AnimationState != Animation.None, 120, "the ice to break");
            game.StepUntil(() => GamePlayScreen.AnimationState == Animation.None, 300, "play to return after the ice broke");
            Assert.False(GridHas(screen, Ice2), "the broken ice is still on the grid:\n" + TestGame.Grid(screen));

            for (int i = 0; i < 2; i++)
                PlayPiece(game, screen, played++, true);
            Assert.False(GridHas(screen, Ice2), "the broken ice is still on the grid:\n" + TestGame.Grid(screen));
            Assert.Equal(Animation.None, GamePlayScreen.AnimationState);
            Assert.Null(game.Screen<GamePlayCleanUpScreen>());
        }

        [Theory]
        [InlineData(4, "StoneGamePlayScreen")]
        [InlineData(12, "WoodEarthGamePlayScreen")]
        public void SandThatRisesAfterTheThirdTierStillEndsAndTheStageIsLost(int stage, string screenName)
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice(1, 0, 0, stage);
            Assert.Equal(screenName, screen.GetType().Name);

            // The enemy's third tier comes before its first attack has fired: the attack still
            // runs as the piece lands, then the third tier loses the stage.
            WaitForFallingPiece(game, screen);
            screen.EnemyTimer = ThirdTier;
            game.Press(Keys.Up);
            GamePlayCleanUpScreen cleanUp = game.WaitFor<GamePlayCleanUpScreen>(1800);
            Assert.True(GamePlayScreen.gameOver);
            Assert.True(SandRow(screen), "no sand rose:\n" + TestGame.Grid(screen));

            // Retried, the stage plays again from the start.
            game.ConfirmCleanUp(cleanUp);
            RetryScreen retry = game.WaitFor<RetryScreen>(60);
            game.StepUntil(() => TestGame.Field<int>(retry, "alpha") == 255, 300, "retry menu");
            game.Press(Keys.Enter);
            WaitForFallingPiece(game, game.WaitForPlay());
        }

        [Fact]
        public void WaterEarthIceThatLandsHighAndIsLiftedToTheTopRowEndsTheStage()
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice(1, 0, 0, 14);
            Assert.Equal("WaterEarthGamePlayScreen", screen.GetType().Name);

            // Stone columns up to row 1 at both edges, so the ice lands on row 1 on either side
            // and the sand then lifts it into the top row.
            WaitForFallingPiece(game, screen);
            int[,] grid = TestGame.GridOf(screen);
            for (int r = 1; r < GamePlayScreen.GridHeight; r++)
                grid[r, 0] = grid[r, GamePlayScreen.GridWidth - 1] = (int)Element.Earth;
            screen.EnemyTimer = FirstTier - 0.5f;
            game.Press(Keys.Up);
            game.WaitFor<GamePlayCleanUpScreen>(1800);
            Assert.True(GamePlayScreen.gameOver);
            Assert.True(SandRow(screen) && GridHas(screen, Ice1), "no ice or sand came:\n" + TestGame.Grid(screen));
        }

        [Theory]
        [InlineData(3, "WaterGamePlayScreen")]
        [InlineData(13, "FireWaterGamePlayScreen")]
        [InlineData(14, "WaterEarthGamePlayScreen")]
        public void IceOfBothTiersRestsOnTheBlocksBelowIt(int stage, string screenName)
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice(1, 0, 0, stage);
            Assert.Equal(screenName, screen.GetType().Name);

            // Four rows of blocks across the grid, the columns taking turns of Earth and Metal so
            // that no gem forms; the ice of each tier must come to rest on them, not over them.
            WaitForFallingPiece(game, screen);
            int[,] grid = TestGame.GridOf(screen);
            for (int r = GamePlayScreen.GridHeight - 4; r < GamePlayScreen.GridHeight; r++)
                for (int c = 0; c < GamePlayScreen.GridWidth; c++)
                    grid[r, c] = (int)(c % 2 == 0 ? Element.Earth : Element.Metal);
            for (int tier = 1; tier <= 2; tier++)
            {
                screen.EnemyTimer = (tier == 1 ? FirstTier : SecondTier) - 0.5f;
                int blocks = -1;
                game.StepUntil(() =>
                {
                    if (GamePlayScreen.AnimationState == Animation.Ice && blocks < 0)
                        blocks = Blocks(screen);
                    return blocks >= 0 && GamePlayScreen.AnimationState != Animation.Ice;
                }, 1800, "the ice of tier " + tier);
                Assert.True(blocks == Blocks(screen), "the ice landed over blocks:\n" + TestGame.Grid(screen));
                game.StepUntil(() => TestGame.Field<bool>(screen, "attackTriggered" + tier) && GamePlayScreen.AnimationState == Animation.None,
                    600, "the attack of tier " + tier + " to end");
            }
        }

        /// <summary>
        /// Brings the enemy timer near its first tier, plays pieces until the screen's first
        /// attack has fired and its animation is over, checks what the attack left, then plays two
        /// more pieces.
        /// </summary>
        static void PlayThroughFirstAttack(TestGame game, GamePlayScreen screen)
        {
            string name = screen.GetType().Name;
            Func<bool> fired;
            if (name == "ChallengeOne")
                fired = () => TestGame.Field<int>(screen, "rowCounter") > 0;
            else if (name == "ChallengeThree")
                fired = () => TestGame.Field<bool>(screen, "animationTriggered");
            else if (name == "ChallengeFour" || name == "ChallengeFive")
                fired = () => screen.TierOne;
            else
                fired = () => TestGame.Field<bool>(screen, "attackTriggered1");

            // A few pieces first, so the attack finds blocks on the board.
            int played = 0;
            for (; played < 3; played++)
                PlayPiece(game, screen, played, true);
            if (name != "ChallengeOne")
                screen.EnemyTimer = FirstTier - 0.5f;
            played = PlayUntil(game, screen, played, fired);
            if (name != "ChallengeOne" && name != "ChallengeThree")
                Assert.True(screen.TierOne);
            Assert.True(AttackMarks[name](screen), name + "'s attack left no mark:\n" + TestGame.Grid(screen));

            for (int i = 0; i < 2; i++)
                PlayPiece(game, screen, played++, true);
            if (name == "SpaceGamePlayScreen")
                Assert.True(GridHas(screen, Void), "no void cells landed:\n" + TestGame.Grid(screen));
            Assert.Equal(Animation.None, GamePlayScreen.AnimationState);
            Assert.Null(game.Screen<GamePlayCleanUpScreen>());
        }

        /// <summary>
        /// Plays pieces until the condition holds and no animation is running; returns how many
        /// pieces have been played.
        /// </summary>
        static int PlayUntil(TestGame game, GamePlayScreen screen, int played, Func<bool> condition)
        {
            int start = played;
            while (!(condition() && GamePlayScreen.AnimationState == Animation.None))
            {
                Assert.True(played - start < 16, "the attack did not fire; enemy timer " + screen.EnemyTimer + "\n" + TestGame.Grid(screen));
                PlayPiece(game, screen, played++, true);
            }
            return played;
        }

        /// <summary>
        /// Plays one piece as a player does: lets it fall for a moment, turns every other piece,
        /// moves it toward its column, drops it (or lets it fall on its own), and waits until the
        /// next piece is falling.
        /// </summary>
        static void PlayPiece(TestGame game, GamePlayScreen screen, int n, bool hardDrop)
        {
            Piece piece = TestGame.PieceOf(screen);
            WaitForFallingPiece(game, screen);
            float row = piece.positionRow;
            game.Step(30);
            Assert.True(piece.positionRow > row || GamePlayScreen.AnimationState != Animation.None,
                screen.GetType().Name + ": the piece did not fall in 30 frames (row " + piece.positionRow + ", animation "
                + GamePlayScreen.AnimationState + ")\n" + TestGame.Grid(screen));

            if (n % 2 == 1)
                game.Press(Keys.X);
            int move = Moves[n % Moves.Length];
            for (int i = 0; i < Math.Abs(move); i++)
            {
                game.Hold(move < 0 ? Keys.Left : Keys.Right, 2);
                game.Step();
            }
            // The row only ever goes back when a new piece starts at the top, which may come in
            // the very frames of the drop.
            float last = piece.positionRow;
            if (hardDrop)
                game.Press(Keys.Up);
            game.StepUntil(() =>
            {
                bool spawned = piece.positionRow < last;
                last = piece.positionRow;
                return spawned;
            }, 1800, "the next piece");
        }

        static void WaitForFallingPiece(TestGame game, GamePlayScreen screen)
        {
            Piece piece = TestGame.PieceOf(screen);
            game.StepUntil(() => GamePlayScreen.AnimationState == Animation.None && screen.IsActive && piece.State != 4,
                600, "a falling piece");
        }

        static int FirstAttack(GamePlayScreen screen)
        {
            return TestGame.Field<int>(screen, "firstAttack");
        }

        static bool Wood(GamePlayScreen screen)
        {
            return Any(TestGame.Field<int[,]>(screen, "woodGrid"), 1);
        }

        static bool Lightning(GamePlayScreen screen)
        {
            return Any(TestGame.Field<int[,]>(screen, "lightningGrid"), 1);
        }

        static bool Coal(GamePlayScreen screen)
        {
            return Any(TestGame.Field<int[,]>(screen, "gridSize"), (int)ElementState.FireSpecial);
        }

        static bool GridHas(GamePlayScreen screen, int value)
        {
            return Any(TestGame.Field<int[,]>(screen, "gridSize"), value);
        }

        // A sand attack fills the bottom row.
        static bool SandRow(GamePlayScreen screen)
        {
            int[,] grid = TestGame.Field<int[,]>(screen, "gridSize");
            for (int c = 0; c < GamePlayScreen.GridWidth; c++)
                if (grid[GamePlayScreen.GridHeight - 1, c] != Sand)
                    return false;
            return true;
        }

        // The blocks on the grid: every cell but the empty ones, sand and ice.
        static int Blocks(GamePlayScreen screen)
        {
            int blocks = 0;
            foreach (int cell in TestGame.Field<int[,]>(screen, "gridSize"))
                if (cell >= 0 && cell != Sand && cell < Ice1)
                    blocks++;
            return blocks;
        }

        static bool Any(int[,] grid, int value)
        {
            foreach (int cell in grid)
                if (cell == value)
                    return true;
            return false;
        }
    }
}
