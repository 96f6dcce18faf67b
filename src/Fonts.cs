/*
 * Loads the game's seven sprite fonts into static properties and holds two fixed text colours. The
 * properties have private setters, so only LoadContent fills them, and they stay null until it
 * runs; the game calls it in its own LoadContent before adding the splash screen, because several
 * menus measure text in their constructors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// The game's fonts and text colours, loaded once before any screen is built.
    /// </summary>
    public static class Fonts
    {
        public static SpriteFont MainMenuFont { get; private set; }
        public static SpriteFont MenuFont { get; private set; }
        public static SpriteFont PauseScreenFont { get; private set; }
        public static SpriteFont ScoreFont { get; private set; }
        public static SpriteFont WinScreenFont { get; private set; }
        public static SpriteFont WinScreenFontWhite { get; private set; }
        public static SpriteFont EnemyTimerFont { get; private set; }

        /// <summary>
        /// MenuScreen draws every unselected entry in this colour; the selected entry is drawn in
        /// dark red instead.
        /// </summary>
        public static readonly Color mainMenuColor = new Color(255, 236, 179);
        public static readonly Color enemyTimerColor = new Color(255, 64, 0);

        /// <summary>
        /// Calling this again reassigns every property; ContentManager returns its cached asset for
        /// a name it has already loaded.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            MainMenuFont = content.Load<SpriteFont>("Fonts/MainMenuFont");
            MenuFont = content.Load<SpriteFont>("Fonts/MenuFont");
            PauseScreenFont = content.Load<SpriteFont>("Fonts/PauseScreenFont");
            ScoreFont = content.Load<SpriteFont>("Fonts/ScoreFont");
            WinScreenFont = content.Load<SpriteFont>("Fonts/WinScreenFont");
            WinScreenFontWhite = content.Load<SpriteFont>("Fonts/WinScreenFontWhite");
            EnemyTimerFont = content.Load<SpriteFont>("Fonts/EnemyTimerFont");
        }
    }
}
