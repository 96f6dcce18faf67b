using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Acupwnture.Tests
{
    /// <summary>
    /// The falling piece in a running stage (Practice, Beginner, Fire: FireGamePlayScreen): moves,
    /// turns, drops, locks into the grid, splits, and the next piece comes in at the spawn cells.
    /// A piece is drawn on a 3x3 mask with its pivot in the middle, so a piece at positionCol c
    /// stands in grid column c + 1; a new piece is at positionCol 2 (column 3).
    /// </summary>
    public class PieceRulesTests
    {
        // A cell value that no rule clears or joins into a gem: a plain obstacle.
        const int Block = 5;

        [Fact]
        public void MovesOneColumnOnTheSecondHeldFrameRepeatsAfter18ThenEvery6AndStopsAtWallsAndBlocks()
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice();
            Piece piece = TestGame.PieceOf(screen);
            Assert.Equal(2f, piece.positionCol);

            // The frame a key goes down moves nothing, either way.
            game.Hold(Keys.Right, 1);
            game.Step();
            Assert.Equal(2f, piece.positionCol);
            game.Hold(Keys.Left, 1);
            game.Step();
            Assert.Equal(2f, piece.positionCol);

            // Held 19 frames: one step on frame 2; the first repeat waits until frame 20.
            game.Hold(Keys.Right, 19);
            game.Step();
            Assert.Equal(3f, piece.positionCol);

            // Held 26 frames: steps on frames 2, 20 and 26.
            game.Hold(Keys.Left, 26);
            game.Step();
            Assert.Equal(0f, piece.positionCol);

            // The walls: the piece stops in column 0 and in column 6.
            game.Hold(Keys.Left, 40);
            game.Step();
            Assert.Equal(-1f, piece.positionCol);
            game.Hold(Keys.Right, 60);
            game.Step();
            Assert.Equal(5f, piece.positionCol);

            // Blocks: a column of blocks in column 4 stops it moving left out of column 5, and one
            // in column 6 stops it moving right again.
            int[,] grid = TestGame.GridOf(screen);
            FillColumn(grid, 4);
            game.Hold(Keys.Left, 2);
            game.Step();
            Assert.Equal(4f, piece.positionCol);
            game.Hold(Keys.Left, 2);
            game.Step();
            Assert.Equal(4f, piece.positionCol);
            FillColumn(grid, 6);
            game.Hold(Keys.Right, 2);
            game.Step();
            Assert.Equal(4f, piece.positionCol);
        }

        [Fact]
        public void TurnsBothWaysIsStoppedByWallsAndBlocksAndTurnsAboutWhenBoxedIn()
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice();
            Piece piece = TestGame.PieceOf(screen);
            Assert.Equal(0, piece.State);

            // X turns clockwise (State + 1), Z counter-clockwise (State + 3), modulo 4.
            game.Press(Keys.X);
            Assert.Equal(1, piece.State);
            game.Press(Keys.Z);
            Assert.Equal(0, piece.State);
            game.Press(Keys.Z);
            Assert.Equal(3, piece.State);
            game.Press(Keys.X);
            Assert.Equal(0, piece.State);

            // At the left wall the turn that would put the upper cell left of the pivot is refused.
            game.Hold(Keys.Left, 26);
            game.Step();
            Assert.Equal(-1f, piece.positionCol);
            game.Press(Keys.Z);
            Assert.Equal(0, piece.State);
            game.Press(Keys.X);
            Assert.Equal(1, piece.State);
            game.Press(Keys.Z);
            Assert.Equal(0, piece.State);

            // At the right wall the clockwise turn is refused.
            game.Hold(Keys.Right, 50);
            game.Step();
            Assert.Equal(5f, piece.positionCol);
            game.Press(Keys.X);
            Assert.Equal(0, piece.State);

            // The next piece, in column 3, between blocks.
            game.Press(Keys.Up);
            game.WaitForNextPiece(piece);
            Assert.Equal(2f, piece.positionCol);
            int[,] grid = TestGame.GridOf(screen);
            FillColumn(grid, 4);
            game.Press(Keys.X);
            Assert.Equal(0, piece.State);
            game.Press(Keys.Z);
            Assert.Equal(3, piece.State);
            game.Press(Keys.Z);
            Assert.Equal(2, piece.State);

            // Boxed in on both sides with room below, a turn either way turns it about.
            FillColumn(grid, 2);
            game.Press(Keys.X);
            Assert.Equal(0, piece.State);
            game.Press(Keys.Z);
            Assert.Equal(2, piece.State);
        }

        [Fact]
        public void SoftDropFallsFasterAndRestsBeforeLockingWhileHardDropLocksAtOnce()
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice();
            Piece piece = TestGame.PieceOf(screen);
            int[,] grid = TestGame.GridOf(screen);

            // Down adds 16/60 of a row a frame to the 1/60 it falls anyway.
            float row = piece.positionRow;
            game.Hold(Keys.Down, 30);
            Assert.InRange(piece.positionRow - row, 8.4f, 8.6f);

            // Held on, it stops flush on the floor (mask row 15: cells in rows 15 and 16) and rests
            // there for 0.3 s before it locks.
            game.Hold(Keys.Down, 26);
            Assert.InRange(piece.positionRow, 15f, 15f + 1f / 60f);
            Assert.NotEqual(4, piece.State);
            Assert.Equal(-1, grid[16, 3]);
            int first1 = piece.Label1;
            int first2 = piece.Label2;
            game.Step(30);
            Assert.Equal(first1, grid[15, 3]);
            Assert.Equal(first2, grid[16, 3]);

            // A hard drop lands on the stack and locks on the next frame.
            game.WaitForNextPiece(piece);
            int second1 = piece.Label1;
            int second2 = piece.Label2;
            game.Press(Keys.Up);
            Assert.Equal(4, piece.State);
            Assert.Equal(second1, grid[13, 3]);
            Assert.Equal(second2, grid[14, 3]);
        }

        [Fact]
        public void ALandedPieceIsWrittenSplitsAndTheNextPieceComesInAtTheSpawnCells()
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice();
            Piece piece = TestGame.PieceOf(screen);
            int[,] grid = TestGame.GridOf(screen);

            // Turned flat (upper cell right of the pivot), over a single block under the pivot.
            game.Press(Keys.X);
            Assert.Equal(1, piece.State);
            grid[16, 3] = Block;
            int center = piece.Label1;
            int pivot = piece.Label2;
            int next1 = piece.labelNext1;
            int next2 = piece.labelNext2;

            game.Press(Keys.Up);
            Assert.Equal(4, piece.State);
            Assert.Equal(pivot, grid[15, 3]);
            Assert.Equal(center, grid[15, 4]);

            // The overhanging half falls to the floor on its own before the next piece comes in.
            game.WaitForNextPiece(piece);
            Assert.Equal(pivot, grid[15, 3]);
            Assert.Equal(-1, grid[15, 4]);
            Assert.Equal(center, grid[16, 4]);

            // The next piece has the Next box's elements, upright at the spawn cells (0,3)/(1,3).
            Assert.Equal(next1, piece.Label1);
            Assert.Equal(next2, piece.Label2);
            Assert.Equal(0, piece.State);
            Assert.Equal(2f, piece.positionCol);
            Assert.InRange(piece.positionRow, 0f, 0.5f);
        }

        [Fact]
        public void APieceLockedInTheSpawnCellsLosesTheStage()
        {
            TestGame game = new TestGame();
            GamePlayScreen screen = game.StartPractice();
            Piece piece = TestGame.PieceOf(screen);
            int[,] grid = TestGame.GridOf(screen);

            // Column 3 full up to row 2: the falling piece rests in the spawn cells.
            for (int r = 2; r < GamePlayScreen.GridHeight; r++)
                grid[r, 3] = Block;
            game.StepUntil(() => game.Screen<GamePlayCleanUpScreen>() != null, 120, "the lose banner");

            Assert.True(GamePlayScreen.gameOver);
            Assert.NotEqual(-1, grid[0, 3]);
            Assert.NotEqual(-1, grid[1, 3]);
            // No new piece comes in.
            Assert.Equal(4, piece.State);

            game.ConfirmCleanUp(game.Screen<GamePlayCleanUpScreen>());
            game.WaitFor<RetryScreen>();
        }

        /// <summary>
        /// Fills a column with blocks from row 1 down (row 0 is left free: a filled top row loses).
        /// </summary>
        static void FillColumn(int[,] grid, int column)
        {
            for (int r = 1; r < GamePlayScreen.GridHeight; r++)
                grid[r, column] = Block;
        }
    }
}
