/*
 * Shows a vertical menu of element entries in which the selected index picks two element names,
 * drawn with a drop shadow on the left and right of the screen. HandleInput moves the selection
 * with wrap-around and rate-limits it through a counter that Update advances. Confirm activates
 * the selected entry, and Back exits and opens the main menu. Update and Draw both tell each entry
 * whether it is the active, selected one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    public class ElementScreen : GameScreen
    {
        protected IList<ElementEntry> ElementEntries
        {
            get { return elementEntries; }
        }

        /// <summary>
        /// The list starts empty and is filled outside this class; all index arithmetic below uses
        /// its current Count.
        /// </summary>
        List<ElementEntry> elementEntries = new List<ElementEntry>();

        protected int selectedElementEntry = 0;


        string destroys, insults;


        /// <summary>
        /// Returns null instead of throwing when the index is out of range, which includes an empty
        /// list.
        /// </summary>
        protected ElementEntry SelectedMenuEntry
        {
            get
            {
                if (selectedElementEntry < 0 || selectedElementEntry >= elementEntries.Count)
                    return null;
                return elementEntries[selectedElementEntry];
            }
        }

        public ElementScreen()
        {
            destroys = "";
            insults = "";
        }

        bool moveAllowed = true;
        int counter = 0;

        /// <summary>
        /// A move is accepted only when counter is 0 (nothing moved yet) or 30 (a full 30-update
        /// pause has passed). Each accepted move sets counter back to 0 and clears moveAllowed, so
        /// Update starts counting again.
        /// </summary>
        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.CursorDown))
            {

                if (counter == 0 || counter == 30)
                {
                    moveAllowed = false;
                    counter = 0;
                    // CursorDown lowers the index and wraps from 0 to the last entry. With five
                    // entries, 0 goes to 4.
                    selectedElementEntry--;

                    if (selectedElementEntry < 0)
                    {
                        selectedElementEntry = elementEntries.Count - 1;
                    }
                }
            }

            if (InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                if (counter == 0 || counter == 30)
                {
                    moveAllowed = false;
                    counter = 0;
                    // CursorUp raises the index and wraps past the last entry back to 0.
                    selectedElementEntry++;

                    if (selectedElementEntry >= elementEntries.Count)
                        selectedElementEntry = 0;
                }
            }

            if (InputManager.IsActionTriggered(InputManager.Action.Confirm))
            {
                // Confirm and Back are exclusive within one call; Confirm is checked first.
                OnSelectEntry(selectedElementEntry);

            }
            else if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                // OnCancel exits this screen, and a new main menu screen is then added.
                OnCancel();

                ScreenManager.AddScreen(new MainMenuScreen());
            }

        }


        protected virtual void OnSelectEntry(int entryIndex)
        {
            // The entry activated is the one at selectedElementEntry.
            elementEntries[selectedElementEntry].OnSelectEntry();
        }

        protected virtual void OnCancel()
        {
            ExitScreen();
        }

        /// <summary>
        /// Lets OnCancel be attached directly to handlers that take the sender and EventArgs
        /// pattern.
        /// </summary>
        protected void OnCancel(object sender, EventArgs e)
        {
            OnCancel();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // counter rises by one per update only while a move is blocked. It stops at 30, where
            // moveAllowed turns true and HandleInput accepts the next press.
            if (!moveAllowed)
            {
                counter++;

                if (counter == 30)
                {
                    moveAllowed = true;
                }
            }

            for (int i = 0; i < elementEntries.Count; i++)
            {
                // An entry counts as selected only while this screen is active.
                bool isSelected = IsActive && (i == selectedElementEntry);

                elementEntries[i].Update(this, isSelected, gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Each of indices 0 to 4 sets its own pair of names. Any other index keeps the names
            // from the last frame, which are empty if no valid index has been drawn yet.
            if (selectedElementEntry == 0)
            {
                destroys = "Wood";
                insults = "Metal";
            }
            else if (selectedElementEntry == 1)
            {
                destroys = "Fire";
                insults = "Water";
            }
            else if (selectedElementEntry == 2)
            {
                destroys = "Stone";
                insults = "Wood";
            }
            else if (selectedElementEntry == 3)
            {
                destroys = "Metal";
                insults = "Fire";
            }
            else if (selectedElementEntry == 4)
            {
                destroys = "Water";
                insults = "Stone";
            }



            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, destroys, new Vector2(159, 399), Color.Black,
                                     0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, destroys, new Vector2(161, 401), Color.Black,
                         0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);

            // Five half-transparent grey copies, offset 1 to 5 pixels down-right, build the drop
            // shadow. The white text drawn last sits on top of the black outline and the shadow.
            for (int i = 1; i < 6; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, destroys, new Vector2(161 + i, 401 + i), new Color(64, 64, 64, 128), 
                    0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            }

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, destroys, new Vector2(160, 400), Color.White,
                             0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, insults, new Vector2(979, 399), Color.Black,
                     0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Fonts.WinScreenFontWhite, insults, new Vector2(981, 401), Color.Black,
                         0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);

            for (int i = 1; i < 6; i++)
            {
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, insults, new Vector2(981 + i, 401 + i), new Color(64, 64, 64, 128), 
                    0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            }

            spriteBatch.DrawString(Fonts.WinScreenFontWhite, insults, new Vector2(980, 400), Color.White,
                                 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);




            for (int i = 0; i < elementEntries.Count; i++)
            {
                ElementEntry elementEntry = elementEntries[i];

                bool isSelected = IsActive && (i == selectedElementEntry);


                elementEntry.Draw(this, isSelected, gameTime);


            }

            spriteBatch.End();


        }
    }
}
