/*
 * Sets the value ranges a water smoke particle effect draws from, and after the base sets up each
 * particle, gives it a steady deceleration so its velocity fades out over its life.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    public class WaterSmoke : ParticleSystem
    {
        public WaterSmoke(int howManyEffects) : base(howManyEffects) { }

        protected override void InitializeConstants()
        {
            minInitialSpeed = 90;
            maxInitialSpeed = 180;

            // With equal bounds, the second speed is always -50.
            minInitialSpeed2 = -50;
            maxInitialSpeed2 = -50;

            minAcceleration = 0.0f;
            maxAcceleration = 0.0f;

            minAcceleration2 = 100.0f;
            maxAcceleration2 = 150.0f;

            minLifetime = 0.4f;
            maxLifetime = 0.6250f;

            minScale = 0.25f;
            maxScale = 0.3f;

            minNumParticles = 40;
            maxNumParticles = 50;

            // Each particle spins at a rate between -π/4 and π/4.
            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = BlendState.AlphaBlend;
        }

        protected override void InitializeParticle(Particles p, Vector2 where)
        {
            base.InitializeParticle(p, where);

            // The acceleration is set after the base call, so it replaces any base value, and it
            // brings the velocity to zero exactly at end of life: velocity (120, 0) with lifetime
            // 0.5 gives (-240, 0), and 120 - 240 × 0.5 = 0.
            p.acceleration = -p.velocity / p.lifetime;
        }
    }
}
