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
