/*
 * Configures a particle system for wood explosion bursts: 50 to 80 additively blended particles
 * per effect, with primary speeds of 90 to 180, secondary speeds of 25 to 60 and secondary
 * acceleration of 50 to 80. The primary velocity is decelerated to zero over a 0.4 to 0.625 second
 * life.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Acupwnture
{
    public class WoodExplosionParticleSystem : ParticleSystem
    {
        #region Properties
        #endregion

        #region Constructor
        public WoodExplosionParticleSystem(int howManyEffects)
            : base(howManyEffects)
        { }
        #endregion

        #region Destructor

        #endregion

        #region Effects
        protected override void InitializeConstants()
        {
            // initial speed is in the range [90, 180] with no linear acceleration
            minInitialSpeed = 90;
            maxInitialSpeed = 180;
            minInitialSpeed2 = 25;
            maxInitialSpeed2 = 60;

            minAcceleration = 0;
            maxAcceleration = 00.0f;

            minAcceleration2 = 50;
            maxAcceleration2 = 80;

            // really short lifetime
            minLifetime = 0.4f;
            maxLifetime = 0.625f;

            minScale = 0.3f;
            maxScale = 0.4f;

            minNumParticles = 50;
            maxNumParticles = 80;

            minRotationSpeed = -MathHelper.PiOver2;
            maxRotationSpeed = MathHelper.PiOver2;

            // Additive blending brightens the image wherever particles overlap, unlike the alpha
            // blend used by MetalSmoke.
            spriteBlendMode = BlendState.Additive;
        }
        /// <summary>
        /// Because this override is empty, the base class LoadContent does not run for this system.
        /// </summary>
        public override void LoadContent()
        {
        }

        // Slows particles as they age.
        protected override void InitializeParticle(Particles p, Vector2 where)
        {
            // base class just does all the work.
            base.InitializeParticle(p, where);

            // A velocity of 120 with a lifetime of 0.6 sets acceleration to -200, so under
            // constant acceleration the speed reaches zero just as the particle expires.
            p.acceleration = -p.velocity / p.lifetime;
        }
        #endregion
    }
}
