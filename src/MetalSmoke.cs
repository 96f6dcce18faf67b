/*
 * Configures a particle system for short smoke bursts: 40 to 50 alpha-blended particles per
 * effect, leaving at speeds of 130 to 200 with a lifetime of 0.4 to 0.625 seconds. Each particle
 * is given a deceleration that brings it to rest as it ages.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Acupwnture
{
    public class MetalSmoke : ParticleSystem
    {
        #region Properties
        #endregion

        #region Constructor
        public MetalSmoke(int howManyEffects)
            : base(howManyEffects)
        {
        }
        #endregion

        #region Destructor
        #endregion

        #region Effects
        protected override void InitializeConstants()
        {
            // start of initial speed range, with no acceleration
            minInitialSpeed = 130;
            maxInitialSpeed = 200;

            // Both secondary speed bounds evaluate to zero.
            minInitialSpeed2 = (0 * 1.3f);
            maxInitialSpeed2 = (0 * 1.3f);

            minAcceleration = 0;
            maxAcceleration = 0;

            minAcceleration2 = 0;
            maxAcceleration2 = 0;

            // really short lifetime
            minLifetime = 0.4f;
            maxLifetime = 0.625f;

            minScale = 0.25f;
            maxScale = 0.3f;

            minNumParticles = 40;
            maxNumParticles = 50;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = BlendState.AlphaBlend;
        }

        // slow the particles as they age.
        protected override void InitializeParticle(Particles p, Vector2 where)
        {
            // base class just does all the work.
            base.InitializeParticle(p, where);

            // Dividing velocity by lifetime gives a constant deceleration that reaches zero speed
            // exactly at end of life; a velocity of 150 over 0.5 s gives -300 per second squared.
            p.acceleration = -p.velocity / p.lifetime;
        }
        #endregion
    }
}
