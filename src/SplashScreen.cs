/*
 * Runs the opening splash. The intro cue plays after half a second, and after four seconds a
 * "Press A to Continue" prompt fades in. The prompt then waits for any of four gamepads to press A
 * and records that pad in the static playerIndex. A signed-in profile on that pad supplies the
 * player name; otherwise the sign-in guide is shown. Either way, the screen fades to black and
 * replaces itself with the main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Acupwnture
{
    public class SplashScreen : GameScreen
    {
        string playerName;
        bool confirmStart;
        int confirmAlpha;
        bool transitionOff;

        bool confirmMode;

        //textures
        Texture2D buttonATexture;
        Texture2D backgroundTexture;
        Vector2 backgroundPosition;

        /// <summary>
        /// Alpha of the black fade drawn over the whole back buffer, from 0 (clear) to 255 (fully
        /// black).
        /// </summary>
        int transitionAlpha = 0;
        float elapsed = 0f;

        bool musicCued = false;

        float timer;

        public static int player;
        public static bool playerCheck;

        public static PlayerIndex playerIndex = PlayerIndex.One;

        bool profileCheck;

        public SplashScreen()
        {
            profileCheck = false;
            confirmStart = false;
            transitionOff = false;

            confirmMode = false;

            confirmAlpha = 0;

            playerIndex = PlayerIndex.One;
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/SplashScreen");
            backgroundPosition = new Vector2(viewport.Width - backgroundTexture.Width, viewport.Height - backgroundTexture.Height);

            buttonATexture = content.Load<Texture2D>("Graphics/WinScreen/ButtonA");



            base.LoadContent();
        }

        public override void HandleInput()
        {
        }

        public override void Draw(GameTime gameTime)
        {

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Press", new Vector2(450, 620), new Color(255, 255, 255, confirmAlpha),
                0f, Vector2.Zero, 0.35f / 0.9f, SpriteEffects.None, 0f);

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "to Continue", new Vector2(630, 620), new Color(255, 255, 255, confirmAlpha),
                0f, Vector2.Zero, 0.35f / 0.9f, SpriteEffects.None, 0f);

            spriteBatch.Draw(buttonATexture, new Vector2(555, 620), null, new Color(255, 255, 255, confirmAlpha),
                0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0f);


            base.Draw(gameTime);
            spriteBatch.End();

            // The fade is applied after End, so it covers everything drawn this frame.
            ScreenManager.FadeBackBufferToBlack(transitionAlpha);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            timer += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (timer >= 0.5f && !musicCued)
            {
                AudioManager.PlayCue("SplashScreenIntro");

                musicCued = true;
            }

            // elapsed stops growing at 4 seconds. From then on, confirmStart stays set until the
            // prompt reaches full alpha.
            if (elapsed < 4)
            {
                elapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;

            }
            else if (elapsed >= 4 && confirmAlpha != 255)
            {
                confirmStart = true;
            }




            if (confirmStart)
            {
                // The prompt gains 5 alpha per update, so it reaches exactly 255 after 51 updates.
                // That stops the fade-in and starts polling the gamepads.
                confirmAlpha += 5;

                if (confirmAlpha == 255)
                {
                    confirmStart = false;

                    profileCheck = true;
                }
            }

            if (profileCheck)
            {
                PlayerIndex checker = PlayerIndex.One;

                // The pads are checked in order from One to Four, and the first one found pressing
                // A wins.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {

                    if (GamePad.GetState(i).Buttons.A == ButtonState.Pressed)
                    {
                        checker = i;
                        playerIndex = i;
                        confirmMode = true;

                        break;
                    }
                }

                // The profile is checked only when the guide overlay is not on screen.
                if (confirmMode && !Guide.IsVisible)
                {
                    SignedInGamer gamer = Gamer.SignedInGamers[checker];

                    if (gamer != null)
                    {
                        playerName = gamer.Gamertag;
                        transitionOff = true;
                        profileCheck = false;
                    }
                    else
                    {
                        // A sign-in pane is opened for one player, with online-only profiles not
                        // required; the fade-out starts without waiting for it.
                        Guide.ShowSignIn(1, false);
                        transitionOff = true;
                        profileCheck = false;

                    }

                }

            }


            if (transitionOff)
            {
                // The fade steps by 5 up to 235, then by 1 through 255: 47 updates plus 20. At 255
                // the screen exits and the main menu is added.
                if (transitionAlpha <= 230)
                {
                    transitionAlpha += 5;
                }
                else if (transitionAlpha > 230 && transitionAlpha < 255)
                {
                    transitionAlpha++;
                }
                else if (transitionAlpha == 255)
                {
                    ExitScreen();
                    ScreenManager.AddScreen(new MainMenuScreen());
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
