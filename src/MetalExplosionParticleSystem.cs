using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    public class MetalExplosionParticleSystem : ParticleSystem
    {
        public MetalExplosionParticleSystem(int howManyEffects)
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
            // The second speed, acceleration and the first acceleration range are zero, so motion
            // comes only from the initial speed and the deceleration set per particle.
            minInitialSpeed2 = 0f;
            maxInitialSpeed2 = 0f;

            minAcceleration = 0f;
            maxAcceleration = 0f;

            minAcceleration2 = 0f;
            maxAcceleration2 = 0f;

            minLifetime = 0.4f;
            maxLifetime = 0.625f;

            minScale = 0.25f;
            maxScale = 0.3f;

            minNumParticles = 40;
            maxNumParticles = 50;

            // Each particle spins at up to a quarter turn of pi per second, either way.
            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            // customize the blending mode
            spriteBlendMode = BlendState.Additive;
        }

        /// <summary>
        /// Left empty, so the base content loading does not run for this system.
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
