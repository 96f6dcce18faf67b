/*
 * Keeps a count of failsafe charges, together with cooldown, timer and enabled state that other
 * code reads and writes through public properties. Draw shows one piece icon per charge in a row
 * that runs leftward from a fixed point, and dims the icons while the cooldown flag is set. It
 * draws into the screen's SpriteBatch without calling Begin or End, so the caller must already
 * have begun the batch.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Acupwnture
{
    public class FailSafe
    {
        #region Fields

        /// <summary>
        /// While TriggerCooldown is set, this value drives the icon opacity in Draw.
        /// </summary>
        private float failsafeCooldown = 0;

        private float failsafeTimer = 0;

        private bool triggerCooldown = false;

        private bool failsafeEnabled = false;

        /// <summary>
        /// This sets how many icons Draw paints; at zero or below, nothing is drawn.
        /// </summary>
        private int failsafeCount = 0;

        /// <summary>
        /// This is the position of the rightmost icon; icon i is drawn at x = 319 − 55·i, so three
        /// charges sit at x 319, 264 and 209.
        /// </summary>
        private Vector2 startingPosition = new Vector2(319, 589);

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new FailSafe.
        /// </summary>
        public FailSafe()
        {
        }

        #endregion

        #region Accessors

        public float FailsafeCooldown
        {
            get
            {
                return failsafeCooldown;
            }

            set
            {
                failsafeCooldown = value;
            }
        }

        public float FailsafeTimer
        {
            get
            {
                return failsafeTimer;
            }

            set
            {
                failsafeTimer = value;
            }
        }

        public bool TriggerCooldown
        {
            get
            {
                return triggerCooldown;
            }

            set
            {
                triggerCooldown = value;
            }
        }

        public bool FailsafeEnabled
        {
            get
            {
                return failsafeEnabled;
            }

            set
            {
                failsafeEnabled = value;
            }
        }

        public int FailsafeCount
        {
            get
            {
                return failsafeCount;
            }

            set
            {
                failsafeCount = value;
            }
        }

        #endregion

        #region Methods        

        /// <summary>
        /// Each icon uses texture slot 6 of GamePlayScreen.pieceTextures.
        /// </summary>
        public void Draw(GamePlayScreen screen, GameTime gametime)
        {
            // Get the spriteBatch.

            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;

            for (int i = 0; i < failsafeCount; i++)
            {
                // Without cooldown, the icons are drawn fully opaque.
                if (!triggerCooldown)
                {
                    spriteBatch.Draw(GamePlayScreen.pieceTextures[6], startingPosition + new Vector2(-55 * i, 0), Color.White);
                }
                else
                {
                    // Opacity rises linearly from 128 at cooldown 0; for example, a cooldown of
                    // 7.5 gives 128 + 64 = 192.
                    spriteBatch.Draw(GamePlayScreen.pieceTextures[6], startingPosition + new Vector2(-55 * i, 0), new Color(255, 255, 255, (int)(128 + 8.53333333f * failsafeCooldown)));
                }

            }
            
        }
        #endregion
    }
}
