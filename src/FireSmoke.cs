using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Smoke puff for an exploding fire gem, drawn with alpha blending and the same texture as the
    /// coal smoke. Its values are the coal smoke's: a second-axis acceleration between -100 and
    /// -50, and particles that slow linearly to rest over their lifetime.
    /// </summary>
    public class FireSmoke : ParticleSystem
    {
        public FireSmoke(int howManyEffects)
            : base(howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            minInitialSpeed = 90;
            maxInitialSpeed = 180;
            minInitialSpeed2 = 0;
            maxInitialSpeed2 = 0;

            minAcceleration = 0;
            maxAcceleration = 0;

            minAcceleration2 = -100;
            maxAcceleration2 = -50;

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

        protected override void InitializeParticle(Particles p, Vector2 where)
        {
            base.InitializeParticle(p, where);

            // -velocity / lifetime brings each particle to a stop just as it ends.
            p.acceleration = -p.velocity / p.lifetime;
        }
    }
}
