// STAND-IN for the Xbox 360 controller on a machine that has none. Inside namespace Acupwnture
// this class is found before Microsoft.Xna.Framework.Input.GamePad, so the game's
// GamePad.GetState calls reach it unchanged. With a real pad connected it hands on MonoGame's
// state; with none, pad One reads as connected and its A button as pressed while Enter is held.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Acupwnture
{
    /// <summary>
    /// The game's view of the controllers: MonoGame's, with a keyboard-backed pad One while no
    /// real pad is connected.
    /// </summary>
    public static class GamePad
    {
        /// <summary>
        /// Gets the state of the given pad. While no real pad is connected, pad One is connected,
        /// its A button is pressed while Enter is held, and all else is released or zero.
        /// </summary>
        /// <param name="playerIndex">The pad to read.</param>
        /// <returns>The pad's state.</returns>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            GamePadState state = Microsoft.Xna.Framework.Input.GamePad.GetState(playerIndex);
            if (playerIndex != PlayerIndex.One || state.IsConnected || AnyRealPadConnected())
            {
                return state;
            }

            Buttons pressed = Keyboard.GetState().IsKeyDown(Keys.Enter) ? Buttons.A : 0;

            // MonoGame's public constructor makes a connected state.
            return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(),
                new GamePadButtons(pressed), new GamePadDPad());
        }

        /// <summary>
        /// Whether any of the four real pads is connected.
        /// </summary>
        static bool AnyRealPadConnected()
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (Microsoft.Xna.Framework.Input.GamePad.GetState(i).IsConnected)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
