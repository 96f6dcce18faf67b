/*
 * Shows a popup confirmation over the current screen and acts on the answer. Input and drawing
 * both branch on MainMenuScreen's static gameMode and exitUp. With exitUp set it is a quit prompt.
 * In Load mode without exitUp it is a single-button notice. Otherwise it is a yes/no prompt that
 * returns to a new main menu. The in-game constructor keeps the gameplay screen so that confirming
 * can remove it too, while the other constructor sets the fade alpha. LoadContent must run before
 * Draw, which uses its textures and centered box position.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    public class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        /// <summary>
        /// Gameplay screen removed on a yes answer; only the in-game constructor sets it, so it is
        /// null otherwise.
        /// </summary>
        GamePlayScreen screen;
        PauseGameScreen pauseScreen;
        /// <summary>
        /// True only from the in-game constructor; tells HandleInput whether screen must also be
        /// removed.
        /// </summary>
        bool activeGame;
        Texture2D backgroundTexture;
        Vector2 backgroundPosition;
        Texture2D buttonA;
        Texture2D buttonB;
        /// <summary>
        /// Passed to FadeBackBufferToBlack on each Draw; the in-game constructor never assigns it,
        /// so there it stays 0.
        /// </summary>
        int alpha;

        #endregion

        #region Events

        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor for a confirmation raised from within a running game.
        /// </summary>
        public MessageBoxScreen(string message, GamePlayScreen screen, PauseGameScreen pauseScreen)
        {
            this.message = message;
            this.screen = screen;
            this.pauseScreen = pauseScreen;
            IsPopup = true;
            activeGame = true;
        }

        /// <summary>
        /// Constructor for a confirmation outside of a game, with the given
        /// background fade alpha.
        /// </summary>
        public MessageBoxScreen(string message, int alpha)
        {
            this.message = message;
            this.alpha = alpha;
            activeGame = false;
            IsPopup = true;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            backgroundTexture = content.Load<Texture2D>("Graphics/ConfirmBox");
            // Centers the box with integer division; a 600 by 300 box on a 1280 by 720 viewport
            // lands at (340, 210).
            backgroundPosition = new Vector2((viewport.Width - backgroundTexture.Width) / 2, (viewport.Height - backgroundTexture.Height) / 2);

            buttonA = content.Load<Texture2D>("Graphics/WinScreen/ButtonA");
            buttonB = content.Load<Texture2D>("Graphics/WinScreen/ButtonB");
        }
        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.Confirm))
            {
                // Load-mode notice: confirming only closes the box and opens a fresh main menu,
                // without quitting.
                if (MainMenuScreen.gameMode == GameMode.Load && !MainMenuScreen.exitUp)
                {
                    ExitScreen();
                    ScreenManager.AddScreen(new MainMenuScreen());
                }
                else if (MainMenuScreen.exitUp)
                {
                    // exitUp marks this box as a quit prompt, so a yes ends the game in any mode.
                    ScreenManager.Game.Exit(); 
                }
                else
                {
                    ExitScreen();
                    ScreenManager.RemoveScreen(this);                    
                    // Guarded because the out-of-game constructor leaves screen null.
                    if(activeGame)
                    {
                        ScreenManager.RemoveScreen(screen);
                    }

                    ScreenManager.AddScreen(new MainMenuScreen());
                }
                
            }
            // Outside Load mode, Back always closes the box and clears exitUp, so the next box is
            // not taken for a quit prompt. In Load mode it closes only a quit prompt, so the
            // notice can be dismissed only with Confirm.
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                if (MainMenuScreen.gameMode != GameMode.Load)
                {
                    if (MainMenuScreen.exitUp) { MainMenuScreen.exitUp = false; }
                    ExitScreen();
                }
                if(MainMenuScreen.gameMode == GameMode.Load && MainMenuScreen.exitUp)
                {
                    MainMenuScreen.exitUp = false;
                    ExitScreen();
                }
                
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            // The fade is applied before the sprite batch begins, so the box and text draw over
            // it.
            ScreenManager.FadeBackBufferToBlack(alpha);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = Fonts.MenuFont.MeasureString(message);
            // The message is drawn at a third of its size, so a third of the measured size is used
            // to center it; a 900 by 60 measurement on a 1280 by 720 viewport gives (490, 350).
            Vector2 textPosition = (viewportSize - textSize/3) / 2;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            // Draw the message box text.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, message, textPosition, Color.White, 0, Vector2.Zero, 1f / 3f, SpriteEffects.None, 0);
            // Mirrors the HandleInput branches: a quit prompt or a yes/no prompt shows both
            // buttons, while the Load-mode notice shows only the A button with Confirm.
            if (MainMenuScreen.gameMode != GameMode.Load || MainMenuScreen.exitUp)
            {
                spriteBatch.Draw(buttonA, new Vector2(400, 450), null, Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                // Both labels share one string, so the run of spaces pushes No over toward the B
                // button drawn at x 740.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Yes                          No", new Vector2(480, 460), Color.White, 0, Vector2.Zero, 1f / 3f, SpriteEffects.None, 0);
                spriteBatch.Draw(buttonB, new Vector2(740, 450), null, Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
            }
            else if (MainMenuScreen.gameMode == GameMode.Load && !MainMenuScreen.exitUp)
            {
                spriteBatch.Draw(buttonA, new Vector2(535, 450), null, Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Confirm", new Vector2(615, 460), Color.White, 0, Vector2.Zero, 1f / 3f, SpriteEffects.None, 0);
            }
            
            spriteBatch.End();
        }
        #endregion
    }
}
