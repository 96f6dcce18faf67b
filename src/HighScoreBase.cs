/*
 * Shows a high-score screen that animates in three phases driven by Update. First the background
 * slides down, then the scores box slides in from the left, then the column headers and a Back
 * prompt fade in. Update advances the shared counters backgroundIncrement, boxIncrement and alpha
 * by fixed steps each frame, and Draw reads them to place and tint everything, so Draw only shows
 * the progress Update has made. MainMenuScreen.highContin chooses between a box with Name and Time
 * columns and a wider box with Name, Level and Score columns. HandleInput ignores Back until the
 * fade has begun, then returns to a new MainMenuScreen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace Acupwnture
{
    public class HighScoreBase : GameScreen
    {
        /// <summary>
        /// Full-screen backdrop, drawn at backgroundPosition shifted down by backgroundIncrement.
        /// </summary>
        protected Texture2D backgroundTexture;
        protected Vector2 backgroundPosition;

        protected Texture2D buttonB;

        /// <summary>
        /// Two box variants, each with its own start position: boxTexture for the layout with a
        /// Time column, and boxTextureEndless when MainMenuScreen.highContin is true.
        /// </summary>
        protected Texture2D boxTexture;
        protected Texture2D boxTextureEndless;
        protected Vector2 boxPosition;
        protected Vector2 boxPositionEndless;

        /// <summary>
        /// Pixels slid so far. Update adds 20 per frame and Draw adds them to the start positions,
        /// so the background offset ends at 720 and the box offset at 1000 or 1040.
        /// </summary>
        protected int backgroundIncrement;
        protected int boxIncrement;

        /// <summary>
        /// Phase flags: backgroundTransitionOff starts the box slide, boxTransitionOff starts the
        /// fade, and displayHeader lets Back leave the screen.
        /// </summary>
        protected bool backgroundTransitionOff = false;
        protected bool boxTransitionOff = false;
        protected bool displayHeader = false;

        public HighScoreBase()
        {
            displayHeader = false;
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            //backgrounds
            backgroundTexture = content.Load<Texture2D>("Graphics/WinScreen/WinScreenBackground");
            // Starts one 720-pixel screen height above the view, so after the full 720-pixel slide
            // it rests at y = 0.
            backgroundPosition = new Vector2(0, -720);

            boxTexture = content.Load<Texture2D>("Graphics/GameScreenGraphics/HighScoresBox");
            boxTextureEndless = content.Load<Texture2D>("Graphics/GameScreenGraphics/HighScoresBoxEndless");
            // Both boxes start off the left edge and are centred vertically with integer division.
            // The regular box ends at x = -710 + 1000 = 290 and the endless box at -800 + 1040 =
            // 240.
            boxPosition = new Vector2(-710, (viewport.Height - boxTexture.Height) / 2);
            boxPositionEndless = new Vector2(-800, (viewport.Height - boxTextureEndless.Height) / 2);

            //load buttons
            buttonB = content.Load<Texture2D>("Graphics/WinScreen/ButtonB");
        }

        public override void HandleInput()
        {
            //exiting to the main menu
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                // Back does nothing until Update sets displayHeader during the fade, so the screen
                // cannot be left while it is still sliding in.
                if (displayHeader)
                {
                    // Removes this screen and adds a fresh main menu in its place.
                    ExitScreen();
                    ScreenManager.AddScreen(new MainMenuScreen());
                }
            }
        }

        /// <summary>
        /// Opacity for the headers, the Back label and the B button. It rises from 0 to 255 in
        /// steps of 5 and stays 0 until the box has finished sliding.
        /// </summary>
        protected int alpha = 0;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Starting from 0, steps of 20 reach 720 exactly after 36 frames, so the equality test
            // below fires on the final step and sets the flag.
            if (backgroundIncrement < 720)
            {
                backgroundIncrement += 20;
                if (backgroundIncrement == 720)
                {
                    backgroundTransitionOff = true;
                }
            }
            //slide out regular
            if (MainMenuScreen.highContin == false)
            {
                // The box moves only after the background has landed. 1000 is a multiple of 20, so
                // boxIncrement == 1000 is hit exactly after 50 frames.
                if (backgroundTransitionOff == true && boxIncrement < 1000)
                {
                    boxIncrement += 20;
                    if (boxIncrement == 1000)
                    {
                        boxTransitionOff = true;
                    }
                }
            }
            else if (MainMenuScreen.highContin == true) //extended
            {
                // The endless box travels 40 pixels further (52 frames) because it starts 90
                // pixels further left and ends 50 pixels further left than the regular box.
                if (backgroundTransitionOff == true && boxIncrement < 1040)
                {
                    boxIncrement += 20;
                    if (boxIncrement == 1040)
                    {
                        boxTransitionOff = true;
                    }
                }
            }

            // 255 is 51 steps of 5, so alpha lands exactly on 255 and stops. displayHeader turns
            // true on the first fade frame, which is when Back starts working.
            if (boxTransitionOff == true && alpha < 255)
            {
                alpha += 5;
                displayHeader = true;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// These header strings are reassigned on every Draw call before they are used.
        /// </summary>
        string name;
        string level;
        string score;
        string time;

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // NonPremultiplied blending makes the alpha of each Color act as straight
            // transparency, which the header fade relies on.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Vertical slide: y = -720 + backgroundIncrement, for example -360 after 18 frames and
            // 0 when done.
            spriteBatch.Draw(backgroundTexture, new Vector2(backgroundPosition.X, backgroundPosition.Y + backgroundIncrement), Color.White);

            if (MainMenuScreen.highContin == false)
            {
                // Horizontal slide of the box chosen by highContin. Both variants use the same
                // boxIncrement.
                spriteBatch.Draw(boxTexture, new Vector2(boxPosition.X + boxIncrement, boxPosition.Y), Color.White);
            }
            else
            {
                spriteBatch.Draw(boxTextureEndless, new Vector2(boxPositionEndless.X + boxIncrement, boxPositionEndless.Y), Color.White);
            }

            name = "Name";

            if (MainMenuScreen.highContin == false)
            {
                // Each header is drawn in layers. Two black copies one pixel up-left and
                // down-right form an outline, and eight grey half-alpha copies stepping diagonally
                // form a drop shadow. The white text sits at the base position, with WinScreenFont
                // on top at alpha / 2.5. At full alpha the shadow uses 255 / 2 = 127 (integer
                // division) and the overlay uses 102. 7 / 18f is a float division, about 0.389.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, name, new Vector2(299, 79), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, name, new Vector2(301, 81), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                for (int i = 1; i <= 8; i++)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, name, new Vector2(301 + i, 81 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                }
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, name, new Vector2(300, 80), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFont, name, new Vector2(300, 80), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
            }
            else if (MainMenuScreen.highContin == true)
            {
                // Same layering as above, with the Name column 50 pixels further left to match the
                // endless box, which ends 50 pixels further left.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, name, new Vector2(249, 79), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, name, new Vector2(251, 81), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                for (int i = 1; i <= 8; i++)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, name, new Vector2(251 + i, 81 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                }
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, name, new Vector2(250, 80), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFont, name, new Vector2(250, 80), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
            }

            // Endless layout: Level at x 650 and Score at x 800 beside Name, plus a Back prompt at
            // x 900.
            if (MainMenuScreen.highContin == true)
            {
                score = "Score";
                level = "Level";

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, score, new Vector2(799, 79), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, score, new Vector2(801, 81), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                for (int i = 1; i <= 8; i++)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, score, new Vector2(801 + i, 81 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                }
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, score, new Vector2(800, 80), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFont, score, new Vector2(800, 80), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, level, new Vector2(649, 79), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, level, new Vector2(651, 81), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                for (int i = 1; i <= 8; i++)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, level, new Vector2(651 + i, 81 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                }
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, level, new Vector2(650, 80), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFont, level, new Vector2(650, 80), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);

                // The Back prompt gets a shorter drop shadow of five steps (i < 6).
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Back", new Vector2(899, 579), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Back", new Vector2(901, 579), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                for (int i = 1; i < 6; i++)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Back", new Vector2(901 + i, 581 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                }
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Back", new Vector2(900, 580), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFont, "Back", new Vector2(900, 580), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);

                // The B button icon is drawn at half size, 50 pixels left of the Back label, and
                // fades with the same alpha.
                spriteBatch.Draw(buttonB, new Vector2(850, 585), null, new Color(255, 255, 255, alpha), 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }

            else 
            {
                // Regular layout: a single Time column at x 700, with Back and its button 30
                // pixels further left than in the endless layout.
                time = "Time";

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, time, new Vector2(699, 79), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, time, new Vector2(701, 81), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                for (int i = 1; i <= 8; i++)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, time, new Vector2(701 + i, 81 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                }
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, time, new Vector2(700, 80), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFont, time, new Vector2(700, 80), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Back", new Vector2(869, 579), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Back", new Vector2(871, 579), new Color(0, 0, 0, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                for (int i = 1; i < 6; i++)
                {
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Back", new Vector2(871 + i, 581 + i), new Color(64, 64, 64, alpha / 2), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                }
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Back", new Vector2(870, 580), new Color(255, 255, 255, alpha), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFont, "Back", new Vector2(870, 580), new Color(255, 255, 255, (int)(alpha / 2.5f)), 0, Vector2.Zero, 7 / 18f, SpriteEffects.None, 0);

                spriteBatch.Draw(buttonB, new Vector2(820, 585), null, new Color(255, 255, 255, alpha), 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }
    }
}
