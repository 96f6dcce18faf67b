using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Acupwnture
{
    /// <summary>
    /// Particle system for an explosion plume that produces lots of smoke.
    /// This similar to the ExplosionSmokePlumeParticleSystem but has tweaked values and different spritebatch acessibility.
    /// </summary>
    public class WoodSmoke : ParticleSystem
    {
        /// <summary>
        /// howManyEffects is passed straight to the base ParticleSystem.
        /// </summary>
        public WoodSmoke(int howManyEffects)
            : base(howManyEffects)
        {

        }
        protected override void InitializeConstants()
        {
            minInitialSpeed = 10;
            maxInitialSpeed = 80;
            // Min and max are equal, so the second speed is always -50.
            minInitialSpeed2 = -50;
            maxInitialSpeed2 = -50;

            minAcceleration = -10.0f;
            // The minimum is larger than the maximum; the range from -10 to -40 is kept as
            // written.
            maxAcceleration = -40.0f;

            minAcceleration2 = 0;
            maxAcceleration2 = 0;


            minLifetime = 0.4f;
            maxLifetime = 0.625f;

            minScale = 0.3f;
            maxScale = 0.5f;

            // Each effect spawns 50 to 80 particles that live 0.4 to 0.625 seconds.
            minNumParticles = 50;
            maxNumParticles = 80;

            // Particles spin at most a quarter turn per second in either direction.
            minRotationSpeed = -MathHelper.PiOver2;
            maxRotationSpeed = MathHelper.PiOver2;

            // additive blending isn't so great for smoke
            spriteBlendMode = BlendState.AlphaBlend;
        }

        protected override void InitializeParticle(Particles p, Vector2 where)
        {
            base.InitializeParticle(p, where);
        }
      
    }
}
