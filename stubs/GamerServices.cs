// STAND-IN for XNA 3.1's Microsoft.Xna.Framework.GamerServices (the Xbox sign-in, Guide and
// marketplace service), which no package serves. It is not rebuilt: nobody is ever signed in,
// the Guide never shows, and the copy is a trial (unpaid) copy unless a test's own code says
// otherwise. Only the members the game calls are here.
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Stand-in for the Xbox Guide: trial state, sign-in prompt and storage device selector.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True (an unpaid trial copy) unless set otherwise. Nothing in the game sets it, and no
        /// setting, environment variable or argument changes it; the setter exists only so that a
        /// test's own code can make the copy a paid one.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>
        /// The Guide is never shown here, so this is always false.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Shows nothing: there is no sign-in service, so nobody becomes signed in.
        /// </summary>
        /// <param name="paneCount">Number of sign-in panes (ignored).</param>
        /// <param name="onlineOnly">Whether only online profiles may sign in (ignored).</param>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>
        /// Completes at once: makes a completed result holding <paramref name="state"/>, calls
        /// <paramref name="callback"/> with it synchronously on the calling thread, and returns it.
        /// </summary>
        /// <param name="callback">Called once, before this method returns.</param>
        /// <param name="state">Handed back as the result's AsyncState.</param>
        /// <returns>The completed result.</returns>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedResult(state);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        /// <summary>
        /// Gives the storage device chosen by the selector (there is only the one).
        /// </summary>
        /// <param name="result">The result from BeginShowStorageDeviceSelector.</param>
        /// <returns>A connected storage device.</returns>
        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        /// <summary>
        /// An asynchronous result that is complete from the moment it is made.
        /// </summary>
        sealed class CompletedResult : IAsyncResult
        {
            readonly object asyncState;
            readonly ManualResetEvent waitHandle = new ManualResetEvent(true);

            public CompletedResult(object asyncState)
            {
                this.asyncState = asyncState;
            }

            public object AsyncState
            {
                get { return asyncState; }
            }

            public WaitHandle AsyncWaitHandle
            {
                get { return waitHandle; }
            }

            public bool CompletedSynchronously
            {
                get { return true; }
            }

            public bool IsCompleted
            {
                get { return true; }
            }
        }
    }

    /// <summary>
    /// A player profile. None exists here, since nobody can sign in.
    /// </summary>
    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        /// <summary>
        /// The profile's name.
        /// </summary>
        public string Gamertag { get; protected set; }

        /// <summary>
        /// The profiles signed in on this machine: always empty.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    /// <summary>
    /// A profile signed in on this machine. Never made here: nobody is signed in.
    /// </summary>
    public sealed class SignedInGamer : Gamer
    {
        private SignedInGamer()
        {
        }
    }

    /// <summary>
    /// The signed-in profiles, by pad: empty, so every pad reads null.
    /// </summary>
    public sealed class SignedInGamerCollection
    {
        internal SignedInGamerCollection()
        {
        }

        /// <summary>
        /// How many profiles are signed in: 0.
        /// </summary>
        public int Count
        {
            get { return 0; }
        }

        /// <summary>
        /// The profile signed in on the given pad: always null.
        /// </summary>
        /// <param name="index">The pad.</param>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }
}
