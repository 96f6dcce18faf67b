/*
 * Turns keyboard and game pad state into game actions. Update copies last frame's states into the
 * previous fields and then reads new ones. IsActionPressed asks whether an action is held now.
 * IsActionTriggered asks whether it went down this frame. An action counts as down when any of its
 * keys or any of its pad buttons is down.
 */
using Microsoft.Xna.Framework.Input;

namespace Acupwnture
{
    /// <summary>
    /// Maps the game's actions to the keyboard and to the pad of the player chosen on the splash
    /// screen. Update is called once a frame, before the screens.
    /// </summary>
    public static class InputManager
    {
        /// <summary>
        /// Each value's integer is the row index into actionKeys and actionButtons, so a new action
        /// needs a row in both tables at the same position.
        /// </summary>
        public enum Action
        {
            CursorUp,
            CursorDown,
            Confirm,
            Back,
            PauseGame,
            PieceLeft,
            PieceRight,
            PieceDown,
            PieceHardDown,
            RotateLeft,
            RotateRight,
            Failsafe,
        }

        /// <summary>
        /// Up and Down each serve two actions: cursor movement and piece movement. Which one
        /// applies depends on the action the current screen asks about.
        /// </summary>
        static readonly Keys[][] actionKeys =
        {
            new Keys[] { Keys.Up },       // CursorUp
            new Keys[] { Keys.Down },     // CursorDown
            new Keys[] { Keys.Enter },    // Confirm
            new Keys[] { Keys.Escape },   // Back
            new Keys[] { Keys.P },        // PauseGame
            new Keys[] { Keys.Left },     // PieceLeft
            new Keys[] { Keys.Right },    // PieceRight
            new Keys[] { Keys.Down },     // PieceDown
            new Keys[] { Keys.Up },       // PieceHardDown
            new Keys[] { Keys.Z },        // RotateLeft
            new Keys[] { Keys.X },        // RotateRight
            new Keys[] { Keys.C },        // Failsafe
        };

        /// <summary>
        /// Same row order as actionKeys. B is both Back and RotateRight on the pad, while the
        /// keyboard uses separate keys for these.
        /// </summary>
        static readonly Buttons[][] actionButtons =
        {
            new Buttons[] { Buttons.DPadUp, Buttons.LeftThumbstickUp },
            new Buttons[] { Buttons.DPadDown, Buttons.LeftThumbstickDown },
            new Buttons[] { Buttons.A },
            new Buttons[] { Buttons.B },
            new Buttons[] { Buttons.Start },
            new Buttons[] { Buttons.DPadLeft, Buttons.LeftThumbstickLeft },
            new Buttons[] { Buttons.DPadRight, Buttons.LeftThumbstickRight },
            new Buttons[] { Buttons.DPadDown, Buttons.LeftThumbstickDown },
            new Buttons[] { Buttons.DPadUp, Buttons.LeftThumbstickUp },
            new Buttons[] { Buttons.X },
            new Buttons[] { Buttons.B },
            new Buttons[] { Buttons.Y },
        };

        /// <summary>
        /// These start as default states with nothing down, so a key held when the game starts
        /// counts as triggered on the first frame.
        /// </summary>
        static KeyboardState currentKeyboardState;
        static KeyboardState previousKeyboardState;
        static GamePadState currentGamePadState;
        static GamePadState previousGamePadState;

        public static void Update()
        {
            // The copy must come before the reads, or previous and current would hold the same
            // frame and no action would ever trigger.
            previousKeyboardState = currentKeyboardState;
            previousGamePadState = currentGamePadState;

            currentKeyboardState = Keyboard.GetState();
            // playerIndex is read every frame, so a change on the splash screen takes effect at
            // the next Update.
            currentGamePadState = GamePad.GetState(SplashScreen.playerIndex);
        }

        /// <summary>
        /// Keys are checked before buttons, and the check stops at the first match.
        /// </summary>
        static bool IsDown(Action action, KeyboardState keyboardState, GamePadState gamePadState)
        {
            foreach (Keys key in actionKeys[(int)action])
            {
                if (keyboardState.IsKeyDown(key))
                    return true;
            }

            foreach (Buttons button in actionButtons[(int)action])
            {
                if (gamePadState.IsButtonDown(button))
                    return true;
            }

            return false;
        }

        public static bool IsActionPressed(Action action)
        {
            // True on every frame the action is held, which suits continuous movement.
            return IsDown(action, currentKeyboardState, currentGamePadState);
        }

        /// <summary>
        /// Pressed this frame and not the frame before.
        /// </summary>
        public static bool IsActionTriggered(Action action)
        {
            // If Enter is held over frames 1 to 3, this is true only on frame 1. If pad A was
            // already down when Enter is pressed, it stays false, because keyboard and pad
            // together count as one input.
            return IsDown(action, currentKeyboardState, currentGamePadState) &&
                   !IsDown(action, previousKeyboardState, previousGamePadState);
        }
    }
}
