/*
 * Base for list menus. A subclass adds entries to MenuEntries. HandleInput moves selectedEntry
 * with wrap-around. Confirm hands the chosen index to OnSelectEntry, which by default calls that
 * entry's own OnSelectEntry. Back calls OnCancel, which by default exits the screen. Update and
 * Draw pass each entry whether it is selected, and an entry counts as selected only while this
 * screen is active.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Base for the menus: a list of entries, moved with Up and Down, chosen with Confirm and left
    /// with Back.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Protected so a subclass can choose the starting entry.
        /// </summary>
        protected int selectedEntry = 0;

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        protected MenuEntry SelectedMenuEntry
        {
            get
            {
                // Returns null outside the list, for example when there are no entries.
                if (selectedEntry < 0 || selectedEntry >= menuEntries.Count)
                    return null;
                return menuEntries[selectedEntry];
            }
        }

        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                // With three entries, Up from 0 gives -1 and wraps to 2.
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (InputManager.IsActionTriggered(InputManager.Action.CursorDown))
            {
                // Down from 2 gives 3 and wraps to 0.
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            // Because of the else, Confirm wins when Confirm and Back trigger on the same frame.
            if (InputManager.IsActionTriggered(InputManager.Action.Confirm))
            {
                OnSelectEntry(selectedEntry);
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                OnCancel();
            }
        }

        protected virtual void OnSelectEntry(int entryIndex)
        {
            menuEntries[entryIndex].OnSelectEntry();
        }

        protected virtual void OnCancel()
        {
            ExitScreen();
        }

        /// <summary>
        /// This overload fits an EventHandler, so an entry's event can be wired straight to
        /// cancelling.
        /// </summary>
        protected void OnCancel(object sender, EventArgs e)
        {
            OnCancel();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // IsActive is false while a screen above has focus, so then no entry is
                // highlighted.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                // All entries share one SpriteBatch Begin and End.
                menuEntries[i].Draw(this, isSelected, gameTime, isSelected ? new Color(192, 0, 0) : Fonts.mainMenuColor);
            }

            spriteBatch.End();
        }
    }
}
