/*
 * Configures a particle system for a smoke burst of 40 to 50 particles per effect. Particles
 * launch at speeds of 90 to 180, live 0.4 to 0.625 seconds, and spin up to a quarter turn per unit
 * either way. Each particle's acceleration is then replaced so that it slows down over its
 * lifetime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Acupwnture
{
    public class EarthSmoke : ParticleSystem
    {
         public EarthSmoke(int howManyEffects) : base(howManyEffects)
         {
         
         }
        	  
        protected override void InitializeConstants()
        {
            minInitialSpeed = 90f;
            maxInitialSpeed = 180f;
            minInitialSpeed2 = 0;
            maxInitialSpeed2 = 0;

            minAcceleration = 0;
            maxAcceleration = 0;

            minAcceleration2 = -150;
            maxAcceleration2 = -100;

            minLifetime = 0.4f;
            maxLifetime = 0.625f;

            minScale = 0.25f;
            maxScale = 0.30f;

            minNumParticles = 40;
            maxNumParticles = 50;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            

            spriteBlendMode = BlendState.AlphaBlend;
        }
        protected override void InitializeParticle(Particles p, Vector2 where)
        {
            
                base.InitializeParticle(p, where);
                // Setting acceleration to -velocity / lifetime makes a constant deceleration bring
                // the particle to rest when its lifetime ends. For example, speed 120 with
                // lifetime 0.5 gives an acceleration of 240 against the motion.
                p.acceleration = -p.velocity / p.lifetime;
 
        }
    }
}
