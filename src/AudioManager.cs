using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Acupwnture
{
    /// <summary>
    /// Plays the sound cues and the music. Music is a stack: the last track pushed plays, and when
    /// it ends the one pushed before it plays; the first track pushed repeats.
    /// </summary>
    public static class AudioManager
    {
        static Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
        static Stack<string> musicStack = new Stack<string>();
        static SoundEffectInstance music;
        static bool musicPaused;

        static SoundEffect GetSound(string name)
        {
            SoundEffect sound;

            if (!sounds.TryGetValue(name, out sound))
            {
                using (Stream stream = TitleContainer.OpenStream(Path.Combine("Content", "Audio", name + ".wav")))
                {
                    sound = SoundEffect.FromStream(stream);
                }

                sounds[name] = sound;
            }

            return sound;
        }

        public static void PlayCue(string cueName)
        {
            GetSound(cueName).Play();
        }

        public static void PushMusic(string cueName)
        {
            musicStack.Push(cueName);
            PlayTopOfStack();
        }

        static void PlayTopOfStack()
        {
            if (music != null)
            {
                music.Stop();
                music.Dispose();
            }

            music = GetSound(musicStack.Peek()).CreateInstance();
            music.Play();
            musicPaused = false;
        }

        public static void StopMusic()
        {
            if (music != null)
            {
                music.Stop();
                music.Dispose();
                music = null;
            }

            musicStack.Clear();
            musicPaused = false;
        }

        public static void PauseMusic()
        {
            if (music != null && music.State == SoundState.Playing)
            {
                music.Pause();
                musicPaused = true;
            }
        }

        public static void ResumeMusic()
        {
            if (music != null && musicPaused)
            {
                music.Resume();
                musicPaused = false;
            }
        }

        /// <summary>
        /// Called once a frame: moves on to the next track when the playing one has ended.
        /// </summary>
        public static void Update()
        {
            if (music != null && !musicPaused && music.State == SoundState.Stopped)
            {
                if (musicStack.Count > 1)
                {
                    musicStack.Pop();
                }

                PlayTopOfStack();
            }
        }
    }
}
