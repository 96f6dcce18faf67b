using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// The falling piece: two cells on a 3x3 mask that the screen places on its grid with the
    /// mask's top-left cell at (positionRow, positionCol). The Attached cell (2, element Label2)
    /// is the pivot at the middle of the mask; the Center cell (1, element Label1) turns about it.
    /// The screen moves the piece, tests it against the grid (the collision flags) and writes it
    /// into the grid; this class holds the piece, the one that comes after it and draws both.
    /// </summary>
    public class Piece
    {
        #region Piece Data

        /// <summary>
        /// Cell values of PieceData.
        /// </summary>
        public enum PieceValues
        {
            /// <summary>
            /// The cell that turns about the pivot (element Label1).
            /// </summary>
            Center = 1,

            /// <summary>
            /// The pivot (element Label2).
            /// </summary>
            Attached = 2,
        }

        /// <summary>
        /// [State, row, column]. States 0 to 3 are the four turns, with the Center cell above,
        /// right of, below and left of the pivot: clockwise on screen goes State + 1 and
        /// counter-clockwise State + 3 (modulo 4). State 4 is a piece that has been written into
        /// the grid (no cells). State 5 is the failsafe coin, a single cell in the middle.
        /// </summary>
        public static int[,,] PieceData = new int[6, 3, 3]
        {
            // 0: Center above the pivot (a new piece)
            {
                { 0, 1, 0 },
                { 0, 2, 0 },
                { 0, 0, 0 },
            },
            // 1: Center right of the pivot
            {
                { 0, 0, 0 },
                { 0, 2, 1 },
                { 0, 0, 0 },
            },
            // 2: Center below the pivot
            {
                { 0, 0, 0 },
                { 0, 2, 0 },
                { 0, 1, 0 },
            },
            // 3: Center left of the pivot
            {
                { 0, 0, 0 },
                { 1, 2, 0 },
                { 0, 0, 0 },
            },
            // 4: landed
            {
                { 0, 0, 0 },
                { 0, 0, 0 },
                { 0, 0, 0 },
            },
            // 5: failsafe coin
            {
                { 0, 0, 0 },
                { 0, 2, 0 },
                { 0, 0, 0 },
            },
        };

        /// <summary>
        /// Screen position of grid cell (0, 0). Row 0 lies under the strip the screens draw over
        /// the top of the grid, so a new piece shows only its lower cell.
        /// </summary>
        public static Vector2 startingPiecePosition = new Vector2(500, 0);

        /// <summary>
        /// Width and height of a grid cell in pixels.
        /// </summary>
        private const int CellSize = 40;

        /// <summary>
        /// Mask position of a new piece: its cells fill grid cells (0, 3) and (1, 3).
        /// </summary>
        private const int SpawnRow = 0;
        private const int SpawnCol = 2;

        /// <summary>
        /// Number of elements a piece cell is drawn from (0 Fire to 4 Wood).
        /// </summary>
        private const int ElementCount = 5;

        /// <summary>
        /// pieceTextures index of the failsafe coin.
        /// </summary>
        private const int FailsafeLabel = 6;

        /// <summary>
        /// Screen position of the top-left of the next piece's 3x3 mask, at the Next box.
        /// </summary>
        private static Vector2 nextPiecePosition = new Vector2(825, 100);

        private static Random random = new Random();

        #endregion

        #region Fields

        /// <summary>
        /// Grid row of the mask's top row. It grows by a fraction of a row each frame as the
        /// piece falls; the screen truncates it to find the cells.
        /// </summary>
        public float positionRow;

        /// <summary>
        /// Grid column of the mask's left column.
        /// </summary>
        public float positionCol;

        /// <summary>
        /// First index of PieceData.
        /// </summary>
        public int State;

        // Set and read by the screen's collision tests.
        public bool BottomCollision;
        public bool HardBottomCollision;
        public bool SubBottomCollision;
        public bool LeftCollision;
        public bool RightCollision;
        public bool CwRotation;
        public bool CcwRotation;

        /// <summary>
        /// Element of the Center cell of the falling piece (pieceTextures index).
        /// </summary>
        public int Label1;

        /// <summary>
        /// Element of the Attached cell (the pivot) of the falling piece.
        /// </summary>
        public int Label2;

        /// <summary>
        /// Elements of the piece after it, shown in the Next box.
        /// </summary>
        public int labelNext1;
        public int labelNext2;

        /// <summary>
        /// True from GenerateFailSafe until MoveFailsafeToCurrent brings the coin in; while it
        /// is, the Next box shows the coin, which is what comes next.
        /// </summary>
        private bool failsafeArmed;

        #endregion

        #region Initialization

        /// <summary>
        /// Makes a falling piece at the spawn position and a next piece.
        /// </summary>
        public Piece()
        {
            GenerateNext();
            MoveToCurrent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Screen offset of grid cell (row, col) from startingPiecePosition.
        /// </summary>
        public static Vector2 GridCoordinates(int row, int col)
        {
            return new Vector2(CellSize * col, CellSize * row);
        }

        /// <summary>
        /// The next piece becomes the falling piece at the spawn position, and a new next piece
        /// is made.
        /// </summary>
        public void MoveToCurrent()
        {
            Label1 = labelNext1;
            Label2 = labelNext2;
            GenerateNext();

            State = 0;
            Spawn();
        }

        /// <summary>
        /// Arms the failsafe coin: the Next box shows it from now on. The falling piece and the
        /// next piece's elements are left alone: the screen turns FailSafe.FailsafeEnabled on
        /// and, once the falling piece has landed and the board has settled, calls
        /// MoveFailsafeToCurrent instead of MoveToCurrent, so the coin comes in ahead of the next
        /// piece.
        /// </summary>
        public void GenerateFailSafe()
        {
            failsafeArmed = true;
        }

        /// <summary>
        /// The falling piece becomes the failsafe coin at the spawn position. The next piece is
        /// kept for the MoveToCurrent after the coin.
        /// </summary>
        public void MoveFailsafeToCurrent()
        {
            Label1 = FailsafeLabel;
            Label2 = FailsafeLabel;
            failsafeArmed = false;

            State = 5;
            Spawn();
        }

        /// <summary>
        /// Draws the falling piece on the grid and the next piece (or the armed coin) in the Next
        /// box, inside the screen's SpriteBatch (the screen begins and ends it). While the void
        /// attack is on (GamePlayScreen.spacePiece) the Next box is drawn at
        /// SpaceGamePlayScreen.pieceScale percent, each cell shrinking about its centre.
        /// </summary>
        public void Draw(GameScreen screen, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;

            // The falling piece, at its fractional row so that it falls smoothly.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    int cell = PieceData[State, i, j];
                    if (cell == (int)PieceValues.Center || cell == (int)PieceValues.Attached)
                    {
                        int label = (cell == (int)PieceValues.Center) ? Label1 : Label2;
                        Vector2 position = startingPiecePosition
                            + new Vector2(CellSize * (positionCol + j), CellSize * (positionRow + i));
                        spriteBatch.Draw(GamePlayScreen.pieceTextures[label], position, Color.White);
                    }
                }
            }

            // The next piece, as it will come in: the coin while it is armed, else the next
            // piece in state 0.
            int nextState = 0;
            int next1 = labelNext1;
            int next2 = labelNext2;
            if (failsafeArmed)
            {
                nextState = 5;
                next1 = FailsafeLabel;
                next2 = FailsafeLabel;
            }

            float scale = 1.0f;
            if (GamePlayScreen.spacePiece)
            {
                scale = SpaceGamePlayScreen.pieceScale / 100f;
            }

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    int cell = PieceData[nextState, i, j];
                    if (cell == (int)PieceValues.Center || cell == (int)PieceValues.Attached)
                    {
                        int label = (cell == (int)PieceValues.Center) ? next1 : next2;
                        Texture2D texture = GamePlayScreen.pieceTextures[label];
                        Vector2 centre = nextPiecePosition + GridCoordinates(i, j)
                            + new Vector2(CellSize / 2, CellSize / 2);
                        Vector2 textureCentre = new Vector2(texture.Width / 2f, texture.Height / 2f);
                        spriteBatch.Draw(texture, centre, null, Color.White, 0, textureCentre, scale,
                            SpriteEffects.None, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the elements of a new next piece.
        /// </summary>
        private void GenerateNext()
        {
            labelNext1 = random.Next(ElementCount);
            labelNext2 = random.Next(ElementCount);
        }

        /// <summary>
        /// Puts the mask at the spawn position.
        /// </summary>
        private void Spawn()
        {
            positionRow = SpawnRow;
            positionCol = SpawnCol;
        }

        #endregion
    }
}
