using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Burst for an exploding stone (earth) gem, with additive blending for bright colours. Its
    /// values are the metal burst's: speeds from 90 to 180 with no second-axis speed or
    /// acceleration, 40 to 50 particles, and a deceleration set per particle.
    /// </summary>
    public class EarthExplosionParticleSystem : ParticleSystem
    {
        public EarthExplosionParticleSystem(int howManyEffects)
            : base(howManyEffects)
        {
        }

        /// <summary>
        /// Sets the particle constants.
        /// </summary>
        protected override void InitializeConstants()
        {
            minInitialSpeed = 90.0f;
            maxInitialSpeed = 180.0f;
            minInitialSpeed2 = 0f;
            maxInitialSpeed2 = 0f;

            minAcceleration = 0f;
            maxAcceleration = 0f;

            minAcceleration2 = 0f;
            maxAcceleration2 = 0f;

            // explosions should be fairly short lived
            minLifetime = 0.4f;
            maxLifetime = 0.625f;

            minScale = 0.25f;
            maxScale = 0.3f;

            minNumParticles = 40;
            maxNumParticles = 50;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            // additive blending for bright colors
            spriteBlendMode = BlendState.Additive;
        }

        /// <summary>
        /// Left empty: the screen sets the texture.
        /// </summary>
        public override void LoadContent()
        {
        }

        /// <summary>
        /// Sets the start position and velocity properties of a particle
        /// </summary>
        /// <param name="p">The particle to initialize</param>
        /// <param name="where">The particle will spawn at this location in world coordinates</param>
        protected override void InitializeParticle(Particles p, Vector2 where)
        {
            // The base sets velocity and lifetime first, and both are read below.
            base.InitializeParticle(p, where);

            // slows the particle to a stop over its lifetime
            p.acceleration = -p.velocity / p.lifetime;
        }
    }
}
