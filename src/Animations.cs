using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Acupwnture
{
    /// <summary>
    /// States for an animation.
    /// </summary>
    public enum Animation
    {
        None,
        Transition,
        Piece,
        Sand,
        Fire,
        Lightning,
        Ice,
        Tree,
        Done,
        /// <summary>
        /// Used by the void stage to hand the update loop over to its shrink and drain attack.
        /// </summary>
        Space,
    }

    public enum Difficulty
    {
        None,
        Easy,
        Normal,
        Hard,
        Insane
    }

    public enum GameMode
    {
        None,
        Standard,
        /// <summary>
        /// In Load mode the confirmation popup shows only Confirm unless an exit is pending.
        /// </summary>
        Load,
        Endless,
        Practice,
        Challenge,
        HighScore,
        Controls,
    }

    /// <summary>
    /// The five elements a piece can be. The order matches the textures, bars and sheens.
    /// </summary>
    public enum Element
    {
        Fire = 0,
        Metal = 1,
        Earth = 2,
        Water = 3,
        Wood = 4,
    }

    /// <summary>
    /// Cell codes of the grid: the five elements, burned coal and the six ice blocks.
    /// </summary>
    public enum ElementState
    {
        Fire = 0,
        Metal = 1,
        Stone = 2,
        Water = 3,
        Wood = 4,
        FireSpecial = 8,
        Ice1 = 9,
        Ice2 = 10,
        Ice3 = 11,
        Ice4 = 12,
        Ice5 = 13,
        Ice6 = 14,
    }

    /// <summary>
    /// List of possible transition states.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    };
}
