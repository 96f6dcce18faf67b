using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Acupwnture;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Acupwnture.Tests
{
    /// <summary>
    /// Test helper: the real game as Program starts it, run frame by frame on a 1/60 s clock
    /// (Update then Draw, as Game.Tick does), with keys held on MonoGame's keyboard by the test.
    /// </summary>
    public sealed class TestGame : AcupwntureGame
    {
        static readonly TimeSpan Frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        // MonoGame's audio starts once a process and ends with a disposed game, so the games of
        // a test run are kept, not disposed; each test starts a new one.
        static readonly List<TestGame> games = new List<TestGame>();

        readonly List<Keys> keys;
        TimeSpan total;

        static TestGame()
        {
            // Saves go to a folder of this test run (the Storage replacement uses LocalApplicationData).
            string data = Path.Combine(Path.GetTempPath(), "acupwnture-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        }

        /// <summary>
        /// Starts the game (an unpaid copy unless paid is set) and shows the splash screen.
        /// </summary>
        public TestGame(bool paid = false)
        {
            Guide.IsTrialMode = !paid;
            keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            keys.Clear();
            RunOneFrame();
            games.Add(this);
        }

        public static string SaveFolder
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "SavedGames"); }
        }

        public ScreenManager ScreenManager
        {
            get { return Components.OfType<ScreenManager>().Single(); }
        }

        public GameScreen[] Screens
        {
            get { return ScreenManager.GetScreens(); }
        }

        public T Screen<T>() where T : GameScreen
        {
            return Screens.OfType<T>().LastOrDefault();
        }

        public bool ExitRequested
        {
            get { return (bool)typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                total += Frame;
                GameTime gameTime = new GameTime(total, Frame);
                FrameworkDispatcher.Update();
                Update(gameTime);
                Draw(gameTime);
            }
        }

        /// <summary>
        /// Steps until the condition holds; fails after maxFrames.
        /// </summary>
        public void StepUntil(Func<bool> condition, int maxFrames = 1200, string what = null)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return;
                Step();
            }
            Assert.True(condition(), "timed out waiting for " + (what ?? "condition") + "; screens: " +
                string.Join(", ", Screens.Select(s => s.GetType().Name)));
        }

        public T WaitFor<T>(int maxFrames = 1200) where T : GameScreen
        {
            StepUntil(() => Screens.Length > 0 && Screens[Screens.Length - 1] is T && Screens[Screens.Length - 1].IsActive,
                maxFrames, typeof(T).Name);
            return (T)Screens[Screens.Length - 1];
        }

        public void Hold(Keys key, int frames)
        {
            keys.Add(key);
            Step(frames);
            keys.Remove(key);
        }

        /// <summary>
        /// Presses and releases a key: down for one frame, up for the next.
        /// </summary>
        public void Press(Keys key, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Hold(key, 1);
                Step();
            }
        }

        /// <summary>
        /// From the splash screen to the main menu, as a player does it.
        /// </summary>
        public MainMenuScreen ToMainMenu()
        {
            StepUntil(() => Screen<SplashScreen>() != null && Field<int>(Screen<SplashScreen>(), "confirmAlpha") == 255, 600, "splash prompt");
            Press(Keys.Enter);
            return WaitFor<MainMenuScreen>();
        }

        /// <summary>
        /// Confirms the win or lose banner once it has landed.
        /// </summary>
        public void ConfirmCleanUp(GamePlayCleanUpScreen cleanUp)
        {
            StepUntil(() => Field<bool>(cleanUp, "transitionOff"), 120, "banner");
            Press(Keys.Enter);
        }

        /// <summary>
        /// Picks the entry that many places down a menu and confirms it.
        /// </summary>
        public void Choose(int down)
        {
            Press(Keys.Down, down);
            Press(Keys.Enter);
        }

        /// <summary>
        /// Main menu, Practice, a difficulty (0 Beginner to 3 Insane), a tier (0 to 2) and an
        /// element wheel entry (0 Fire, 1 Earth, 2 Metal, 3 Water, 4 Wood), then waits until the
        /// countdown is over. A stage, when given, stands in for the tier's stage as the element
        /// is chosen.
        /// </summary>
        public GamePlayScreen StartPractice(int difficulty = 0, int tier = 0, int element = 0, int stage = -1)
        {
            ToMainMenu();
            Choose(1);
            Step(60);
            Choose(difficulty);
            Step(60);
            Choose(tier);
            WaitFor<ElementMenuScreen>();
            for (int i = 0; i < element; i++)
            {
                Press(Keys.Up);
                Step(30);
            }
            if (stage >= 0)
                StageData.stage = stage;
            Press(Keys.Enter);
            return WaitForPlay();
        }

        /// <summary>
        /// Waits until a stage is in play: its set-up countdown has gone and it has focus.
        /// </summary>
        public GamePlayScreen WaitForPlay(int maxFrames = 1200)
        {
            StepUntil(() => Screen<GamePlaySetUpScreen>() == null && Screen<LoadingScreen>() == null
                && Screen<GamePlayScreen>() != null && Screen<GamePlayScreen>().IsActive, maxFrames, "play");
            return Screen<GamePlayScreen>();
        }

        public static Piece PieceOf(GamePlayScreen screen)
        {
            return Field<Piece>(screen, "piece");
        }

        public static int[,] GridOf(GamePlayScreen screen)
        {
            return Field<int[,]>(screen, "gridSize");
        }

        /// <summary>
        /// Waits until the next piece is in at the spawn position.
        /// </summary>
        public void WaitForNextPiece(Piece piece)
        {
            StepUntil(() => piece.State == 0 && piece.positionRow < 0.5f, 600, "the next piece");
        }

        /// <summary>
        /// The path of a save file of the game's container in this test run's folder.
        /// </summary>
        public static string SaveFile(string name)
        {
            return Path.Combine(SaveFolder, SaveState.SaveGameContainerName, name);
        }

        /// <summary>
        /// Deletes a save file, so that what other tests wrote is gone; gives its path.
        /// </summary>
        public static string DeleteSave(string name)
        {
            string path = SaveFile(name);
            if (File.Exists(path))
                File.Delete(path);
            return path;
        }

        /// <summary>
        /// The stage's grid, a row a line: '.' for empty, else the cell code in hex.
        /// </summary>
        public static string Grid(GamePlayScreen screen)
        {
            int[,] grid = GridOf(screen);
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int r = 0; r < grid.GetLength(0); r++)
            {
                for (int c = 0; c < grid.GetLength(1); c++)
                    text.Append(grid[r, c] < 0 ? "." : grid[r, c].ToString("X"));
                text.Append('\n');
            }
            return text.ToString();
        }

        public static T Field<T>(object target, string name)
        {
            return (T)FindField(target.GetType(), name).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            FindField(target.GetType(), name).SetValue(target, value);
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(type.Name, name);
        }
    }
}
