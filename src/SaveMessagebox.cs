/*
 * Shows a popup asking whether to save before the next stage. HandleInput records the answer in
 * two flags and Update acts on them. Either answer advances StageData.stage, recalculates the
 * stage modifier and loads the intro screen for the new stage; only Confirm calls
 * SaveState.SaveGame first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    public class SaveMessagebox : GameScreen
    {
        /// <summary>
        /// Set by HandleInput and read by Update; nothing in this class clears them.
        /// </summary>
        bool saveTriggered;
        bool saveNotTriggered;
        private string message;
        Texture2D backgroundTexture;
        Vector2 backgroundPosition;
        Texture2D buttonA;
        Texture2D buttonB;

        public SaveMessagebox(string message)
        {
            this.message = message;
            IsPopup = true;
            saveTriggered = false;
            saveNotTriggered = false;
        }

        public override void LoadContent()
        {
            Microsoft.Xna.Framework.Content.ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/ConfirmBox");
            // Centres the dialog texture in the viewport using integer division.
            backgroundPosition = new Vector2(
                (viewport.Width - backgroundTexture.Width) / 2,
                (viewport.Height - backgroundTexture.Height) / 2);

            buttonA = content.Load<Texture2D>("Graphics/WinScreen/ButtonA");
            buttonB = content.Load<Texture2D>("Graphics/WinScreen/ButtonB");
        }

        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.Confirm))
            {
                saveTriggered = true;
                // Returning here means a Confirm press skips the Back check in the same call, so
                // at most one flag is set per call.
                return;
            }

            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                saveNotTriggered = true;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (saveTriggered)
            {
                SaveState.SaveGame();
                ExitScreen();

                // The stage is incremented before CalculateStageModifier runs and before the intro
                // screen is built, so both see the next stage number. The No branch repeats these
                // steps, so the two paths differ only in the save call.
                StageData.stage += 1;
                StageData.CalculateStageModifier();

                LoadingScreen.Load(ScreenManager, true, new GameScreen[] { new IntroStageScreen(StageData.selectedElement, StageData.stage) });
            }
            if (saveNotTriggered)
            {
                ExitScreen();

                StageData.stage += 1;
                StageData.CalculateStageModifier();

                LoadingScreen.Load(ScreenManager, true, new GameScreen[] { new IntroStageScreen(StageData.selectedElement, StageData.stage) });
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 vp = new Vector2(viewport.Width, viewport.Height);

            Vector2 size = Fonts.MenuFont.MeasureString(message);
            // The message is measured in MenuFont and scaled by a third to match the 1/3 draw
            // scale, then centred. For a 1280 x 720 viewport and a 600 x 60 measurement, size / 3
            // is 200 x 20 and the text starts at (540, 350).
            Vector2 location = (vp - size / 3) / 2;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, message, location, Color.White, 0, Vector2.Zero, 1 / 3f, SpriteEffects.None, 0);

            spriteBatch.Draw(buttonA, new Vector2(400, 450), null, Color.White, 0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
            // The spaces in the label put Yes beside the A button at x 400 and No near the B
            // button at x 740.
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, "Yes                          No", new Vector2(480, 460), Color.White, 0, Vector2.Zero, 1 / 3f, SpriteEffects.None, 0);
            spriteBatch.Draw(buttonB, new Vector2(740, 450), null, Color.White, 0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
            
            spriteBatch.End();
        }
    }
}
