/*
 * Holds the level, difficulty and element that are saved as XML in savegame.sav.
 */
using System;

namespace Acupwnture
{
    [Serializable]
    public class SaveGameDescription
    {
        // The level ID.
        public int Level;

        public Difficulty Difficulty;
        /// <summary>
        /// Saving stores the stage plus one, and loading copies it back unchanged.
        /// </summary>
        public int Element;
    }
}
