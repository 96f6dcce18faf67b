using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Ice burst settings. Particles fly out fast and, through InitializeParticle, come to rest by
    /// the end of their lifetime.
    /// </summary>
    public class IceExplosionParticleSystem : ParticleSystem
    {
        public IceExplosionParticleSystem(int howManyEffects)
            : base(howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            minInitialSpeed = 90;

            maxInitialSpeed = 180;

            // The secondary speed range is fixed at -150 and the secondary acceleration lies
            // between 200 and 300.
            minInitialSpeed2 = -150;
            maxInitialSpeed2 = -150;

            minAcceleration = 0;
            maxAcceleration = 0;

            minAcceleration2 = 200;
            maxAcceleration2 = 300;

            // explosions should be fairly short lived
            minLifetime = .4f;
            maxLifetime = .625f;

            // set the scaling values
            minScale = .25f;
            maxScale = .3f;

            // number of particles per explosions - make explosion look strong
            minNumParticles = 60;
            maxNumParticles = 90;

            // add some rotation
            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            // additive blending for bright colors
            spriteBlendMode = SpriteBlendMode.Additive;

        }

        /// <summary>
        /// Left empty, so this system loads no content of its own here.
        /// </summary>
        public override void LoadContent()
        {
        }

        protected override void InitializeParticle(Particles p, Vector2 where)
        {
            // first call the base implementation so we
            // don't have to write all the same code
            base.InitializeParticle(p, where);

            // slow the particle to a stop over its lifetime
            p.acceleration = -p.velocity / p.lifetime;
        }
    }


    /// <summary>
    /// Coal explosion settings, used when burned pieces next to a clearing cell detonate.
    /// </summary>
    public class CoalExplosionParticleSystem : ParticleSystem
    {
        public CoalExplosionParticleSystem(int howManyEffects)
            : base(howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            // The speed range is wider than the ice burst's, from 60 to 180, with no secondary
            // values set here.
            minInitialSpeed = 60;

            maxInitialSpeed = 180;

            minAcceleration = 0;
            maxAcceleration = 0;

            // explosions should be fairly short lived
            minLifetime = .4f;
            maxLifetime = .625f;

            // set the scaling values
            minScale = .25f;
            maxScale = .3f;

            // number of particles per explosions - make explosion look strong
            minNumParticles = 25;
            maxNumParticles = 30;

            // add some rotation
            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            // additive blending for bright colors
            spriteBlendMode = SpriteBlendMode.Additive;

        }

        public override void LoadContent()
        {
        }

        protected override void InitializeParticle(Particles p, Vector2 where)
        {
            // first call the base implementation so we
            // don't have to write all the same code
            base.InitializeParticle(p, where);

            // slow the particle to a stop over its lifetime
            p.acceleration = -p.velocity / p.lifetime;
        }
    }
}
