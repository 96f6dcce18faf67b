using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Acupwnture.Tests
{
    /// <summary>
    /// SaveState's files (the saved game, the Continuous high scores and the Challenge best
    /// times, each saved and loaded back as the screens that use them do) and AudioManager's music
    /// stack in a running game.
    /// </summary>
    public class SaveAndAudioRulesTests
    {
        static readonly string[] Challenges = { "One", "Two", "Three", "Four", "Five" };

        [Fact]
        public void AHighScoreIsInsertedInOrderTheTableKeepsFiveAndItLoadsBack()
        {
            // With no file the table starts from its defaults (200000, 170000, 150000, 55000,
            // 10200), as the Continuous win screen finds it.
            Assert.False(File.Exists(TestGame.DeleteSave("endless.sav")));
            SaveState.LoadEndless();
            Assert.Equal(new[] { 200000, 170000, 150000, 55000, 10200 }, StageData.Score);

            // As WinScreen does at the end of a Continuous run: insert, then save.
            StageData.score = 160000;
            StageData.stage = 3;
            StageData.HighScoreEndless();
            // A tie goes below the score it ties.
            StageData.score = 150000;
            StageData.stage = 1;
            StageData.HighScoreEndless();
            // A score under the whole table is not entered.
            StageData.score = 100;
            StageData.HighScoreEndless();
            SaveState.SaveEndless();

            int[] scores = { 200000, 170000, 160000, 150000, 150000 };
            string[] names = { "Ava", "Ben", "Player", "Cleo", "Player" };
            int[] levels = { 9, 8, 4, 7, 2 };
            for (int i = 0; i < 5; i++)
            {
                StageData.Score[i] = 0;
                StageData.PlayerName[i] = null;
                StageData.Level[i] = 0;
            }
            SaveState.LoadEndless();
            Assert.Equal(scores, StageData.Score);
            Assert.Equal(names, StageData.PlayerName);
            Assert.Equal(levels, StageData.Level);
        }

        [Fact]
        public void ABestTimeGoesOnlyAheadOfSlowerTimesInEachChallengeAndLoadsBack()
        {
            for (int n = 1; n <= 5; n++)
            {
                string challenge = Challenges[n - 1];
                float[] times = (float[])typeof(StageData).GetField("Time" + n).GetValue(null);
                string[] names = (string[])typeof(StageData).GetField("PlayerName" + n).GetValue(null);

                Assert.False(File.Exists(TestGame.DeleteSave("challenge" + n + ".sav")));
                Call(typeof(SaveState), "LoadChallenge" + challenge);
                float[] defaults = (float[])times.Clone();
                string[] defaultNames = (string[])names.Clone();

                // As WinScreen does at the end of a challenge: a time between the first two goes
                // second, a tie goes below the time it ties, one slower than all is not entered.
                StageData.time = (defaults[0] + defaults[1]) / 2;
                Call(typeof(StageData), "BestTimeChallenge" + n);
                StageData.time = defaults[2];
                Call(typeof(StageData), "BestTimeChallenge" + n);
                StageData.time = defaults[4] + 1;
                Call(typeof(StageData), "BestTimeChallenge" + n);
                Call(typeof(SaveState), "SaveChallenge" + challenge);

                for (int i = 0; i < 5; i++)
                {
                    times[i] = 0;
                    names[i] = null;
                }
                Call(typeof(SaveState), "LoadChallenge" + challenge);
                Assert.Equal(new[] { defaults[0], (defaults[0] + defaults[1]) / 2, defaults[1], defaults[2], defaults[2] }, times);
                Assert.Equal(new[] { defaultNames[0], "Player", defaultNames[1], defaultNames[2], "Player" }, names);
            }
        }

        [Fact]
        public void MusicPlaysTheLastPushFallsBackWhenItEndsPausesResumesAndStops()
        {
            TestGame game = new TestGame();
            AudioManager.StopMusic();

            AudioManager.PushMusic("FireThree");
            AudioManager.PushMusic("FireOne");
            Assert.Equal(new[] { "FireOne", "FireThree" }, MusicStack().ToArray());
            SoundEffectInstance first = Music();
            Assert.Equal(SoundState.Playing, first.State);

            // Paused, it does not move on, however long it waits.
            AudioManager.PauseMusic();
            Assert.Equal(SoundState.Paused, first.State);
            StepFor(game, 2500);
            Assert.Same(first, Music());
            Assert.Equal(2, MusicStack().Count);
            AudioManager.ResumeMusic();
            Assert.Equal(SoundState.Playing, first.State);

            // When the 2 s track ends, the one pushed before it plays.
            StepUntilMusicChanges(game, first);
            Assert.Equal(new[] { "FireThree" }, MusicStack().ToArray());
            SoundEffectInstance second = Music();
            Assert.Equal(SoundState.Playing, second.State);

            // The first track pushed plays again when it ends.
            StepUntilMusicChanges(game, second);
            Assert.Equal(new[] { "FireThree" }, MusicStack().ToArray());
            Assert.Equal(SoundState.Playing, Music().State);

            AudioManager.StopMusic();
            Assert.Empty(MusicStack());
            Assert.Null(Music());
            game.Step(10);
            Assert.Null(Music());
        }

        static void Call(System.Type type, string method)
        {
            type.GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
        }

        static Stack<string> MusicStack()
        {
            return (Stack<string>)AudioField("musicStack");
        }

        static SoundEffectInstance Music()
        {
            return (SoundEffectInstance)AudioField("music");
        }

        static object AudioField(string name)
        {
            return typeof(AudioManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Steps frames while real time passes (the sound device plays in real time).
        /// </summary>
        static void StepFor(TestGame game, int milliseconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                game.Step();
                Thread.Sleep(5);
            }
        }

        static void StepUntilMusicChanges(TestGame game, SoundEffectInstance playing)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (Music() == playing && clock.ElapsedMilliseconds < 4000)
            {
                game.Step();
                Thread.Sleep(5);
            }
            Assert.NotSame(playing, Music());
        }
    }
}
