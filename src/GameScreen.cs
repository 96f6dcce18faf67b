using System;
using Microsoft.Xna.Framework;

namespace Acupwnture
{
    /// <summary>
    /// A layer of the game: a menu, a popup or a stage. The ScreenManager updates and draws it,
    /// and gives input only to the top screen that has focus.
    /// </summary>
    public abstract class GameScreen
    {
        ScreenManager screenManager;
        bool isPopup = false;
        bool isExiting = false;
        bool otherScreenHasFocus;
        TimeSpan transitionOnTime = TimeSpan.Zero;
        TimeSpan transitionOffTime = TimeSpan.Zero;

        /// <summary>
        /// 1 when fully off, 0 when fully on.
        /// </summary>
        float transitionPosition = 1;
        ScreenState screenState = ScreenState.TransitionOn;

        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }

        /// <summary>
        /// A popup leaves the screens under it drawn.
        /// </summary>
        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }

        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        public ScreenState ScreenState
        {
            get { return screenState; }
        }

        public bool IsExiting
        {
            get { return isExiting; }
            internal set { isExiting = value; }
        }

        /// <summary>
        /// True while the screen is on (or coming on) and no screen above it has focus.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (screenState == ScreenState.TransitionOn || screenState == ScreenState.Active);
            }
        }

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        /// <summary>
        /// Called only on the top screen that has focus.
        /// </summary>
        public virtual void HandleInput() { }

        /// <summary>
        /// Moves the transition on or off. Called every frame, whether or not the screen is active.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                screenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                screenState = UpdateTransition(gameTime, transitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                screenState = UpdateTransition(gameTime, transitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Returns true while the transition is still running.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta = time == TimeSpan.Zero ? 1 :
                (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            transitionPosition += transitionDelta * direction;

            if ((direction < 0 && transitionPosition <= 0) || (direction > 0 && transitionPosition >= 1))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Leaves after TransitionOffTime, or at once when it is zero.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                isExiting = true;
            }
        }
    }
}
