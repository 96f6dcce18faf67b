/*
 * Runs the game's stack of screens, where the last entry in the list is the top screen. Update
 * walks a copy of the stack from the top down, telling each screen whether one above it already
 * has the focus or covers it. Draw paints the live list from the bottom up. Content loading
 * depends on call order: screens added before Initialize are loaded by LoadContent, and later ones
 * are loaded by AddScreen. RemoveScreen edits both the stack and the frame's working copy, so a
 * removed screen stops being updated at once.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Keeps the stack of screens: updates every one, hands input to the top screen that has focus
    /// and draws them from the bottom up, skipping those hidden under a full screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// Bottom to top: index 0 is drawn first, and the last entry is the topmost screen.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Working copy reused every frame; RemoveScreen also takes screens out of it in the middle
        /// of an Update.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        SpriteBatch spriteBatch;
        Texture2D blankTexture;

        /// <summary>
        /// Set only after base.Initialize, which in XNA runs LoadContent; screens added until then
        /// are loaded there, so AddScreen must not load them a second time.
        /// </summary>
        bool isInitialized;

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public ScreenManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // A 1x1 white pixel that FadeBackBufferToBlack stretches over the viewport and tints.
            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture.SetData(new Color[] { Color.White });

            // Loads the screens that were added before the manager was initialized.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Screens added or removed while updating take effect on the next frame.
            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            // Pops from the end, so the top screen is updated first and the flags below describe
            // only the screens above it.
            while (screensToUpdate.Count > 0)
            {
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Screens that are transitioning off or hidden neither take the focus nor cover
                // what lies beneath them.
                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    // Only the first such screen from the top gets HandleInput. For example, with
                    // a message box over the main menu, the box reads input and the menu is
                    // updated with otherScreenHasFocus true.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput();

                        otherScreenHasFocus = true;
                    }

                    // A popup does not set coveredByOtherScreen, so in the message box example the
                    // menu underneath is not marked covered.
                    if (!screen.IsPopup)
                    {
                        coveredByOtherScreen = true;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Iterates over a copy, so a screen that adds or removes screens while drawing does
            // not break the loop; list order puts the top screen on top.
            foreach (GameScreen screen in screens.ToArray())
            {
                if (screen.ScreenState == ScreenState.Hidden)
                {
                    continue;
                }

                screen.Draw(gameTime);
            }
        }

        public void AddScreen(GameScreen screen)
        {
            screen.ScreenManager = this;
            // Clears the exit flag so that a screen object can be pushed again after it has
            // exited.
            screen.IsExiting = false;

            // Before initialization, LoadContent loads the screen together with the rest of the
            // stack.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen at once; a screen already gone is left alone.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (!screens.Remove(screen))
            {
                return;
            }

            // Keeps a screen removed during Update from still being updated later in the same
            // frame.
            screensToUpdate.Remove(screen);

            if (isInitialized)
            {
                screen.UnloadContent();
            }
        }

        public GameScreen[] GetScreens()
        {
            // A copy, so callers cannot change the stack through it.
            return screens.ToArray();
        }

        /// <summary>
        /// Draws black over the whole screen; alpha 0 leaves it as it is, 255 makes it opaque.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            // NonPremultiplied blends by straight alpha, so alpha 128 draws black at about half
            // strength over the frame.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(0, 0, 0, alpha));
            spriteBatch.End();
        }
    }
}
