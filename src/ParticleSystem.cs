using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Acupwnture
{
    /// <summary>
    /// Base of every smoke and explosion effect. A subclass sets the tuning fields in
    /// InitializeConstants; Initialize then makes a pool of howManyEffects times maxNumParticles
    /// particles, so that many effects can be alive at once. AddParticles starts an effect with
    /// particles taken from the pool, Update moves them and gives the dead ones back, and Draw
    /// draws the live ones into the screen's SpriteBatch, which the screen has already begun
    /// with the blend this system is meant for (spriteBlendMode).
    /// The screen sets texture and origin after Initialize: nothing is loaded here.
    /// </summary>
    public abstract class ParticleSystem
    {
        #region Fields

        /// <summary>
        /// One generator for every system.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// Set by the screen. Nothing is drawn while it is null.
        /// </summary>
        public Texture2D texture;

        /// <summary>
        /// Point of the texture each particle is scaled and turned about; screens set it to the
        /// texture's centre.
        /// </summary>
        public Vector2 origin;

        private int howManyEffects;

        private Particles[] particles;

        private Queue<Particles> freeParticles;

        /// <summary>
        /// Initial speed in a random direction, pixels per second.
        /// </summary>
        protected float minInitialSpeed;
        protected float maxInitialSpeed;

        /// <summary>
        /// Initial speed added straight down the screen (negative is up), pixels per second.
        /// </summary>
        protected float minInitialSpeed2;
        protected float maxInitialSpeed2;

        /// <summary>
        /// Acceleration along the particle's random direction, pixels per second squared.
        /// </summary>
        protected float minAcceleration;
        protected float maxAcceleration;

        /// <summary>
        /// Acceleration added straight down the screen (negative is up).
        /// </summary>
        protected float minAcceleration2;
        protected float maxAcceleration2;

        /// <summary>
        /// Seconds.
        /// </summary>
        protected float minLifetime;
        protected float maxLifetime;

        protected float minScale;
        protected float maxScale;

        /// <summary>
        /// Particles per effect, both ends included.
        /// </summary>
        protected int minNumParticles;
        protected int maxNumParticles;

        /// <summary>
        /// Radians per second.
        /// </summary>
        protected float minRotationSpeed;
        protected float maxRotationSpeed;

        /// <summary>
        /// The blend the screen draws this system with. Draw fades the particles in the way
        /// that suits it: additive blending scales the colour by the tint's alpha, alpha
        /// blending takes premultiplied colour.
        /// </summary>
        protected BlendState spriteBlendMode;

        #endregion

        #region Initialization

        /// <summary>
        /// howManyEffects is how many effects may be alive at once.
        /// </summary>
        protected ParticleSystem(int howManyEffects)
        {
            this.howManyEffects = howManyEffects;
        }

        /// <summary>
        /// Sets the tuning fields and spriteBlendMode.
        /// </summary>
        protected abstract void InitializeConstants();

        /// <summary>
        /// Sets the constants, then makes the pool of particles, all of them free.
        /// </summary>
        public void Initialize()
        {
            InitializeConstants();

            particles = new Particles[howManyEffects * maxNumParticles];
            freeParticles = new Queue<Particles>(particles.Length);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particles();
                freeParticles.Enqueue(particles[i]);
            }
        }

        /// <summary>
        /// Nothing to load: the screen sets texture and origin.
        /// </summary>
        public virtual void LoadContent()
        {
        }

        #endregion

        #region Effects

        /// <summary>
        /// Starts one effect at where, with between minNumParticles and maxNumParticles
        /// particles; fewer when the pool runs short, none when it is empty.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            int numParticles = random.Next(minNumParticles, maxNumParticles + 1);

            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                Particles p = freeParticles.Dequeue();
                InitializeParticle(p, where);
            }
        }

        /// <summary>
        /// Starts p at where. The velocity is a random direction times a speed from the first
        /// range, plus a speed from the second range straight down; the acceleration is the
        /// same direction times an acceleration from the first range, plus one from the second
        /// range straight down. Lifetime, scale and rotation speed come from their ranges, and
        /// the particle starts at a random angle. Subclasses call this first and then change
        /// what they need (most set acceleration to -velocity / lifetime).
        /// </summary>
        protected virtual void InitializeParticle(Particles p, Vector2 where)
        {
            Vector2 direction = PickRandomDirection();

            float speed = RandomBetween(minInitialSpeed, maxInitialSpeed);
            float speed2 = RandomBetween(minInitialSpeed2, maxInitialSpeed2);
            float acceleration = RandomBetween(minAcceleration, maxAcceleration);
            float acceleration2 = RandomBetween(minAcceleration2, maxAcceleration2);
            float lifetime = RandomBetween(minLifetime, maxLifetime);
            float scale = RandomBetween(minScale, maxScale);
            float rotationSpeed = RandomBetween(minRotationSpeed, maxRotationSpeed);
            float rotation = RandomBetween(0, MathHelper.TwoPi);

            p.Initialize(
                where,
                direction * speed + new Vector2(0, speed2),
                direction * acceleration + new Vector2(0, acceleration2),
                lifetime, scale, rotation, rotationSpeed);
        }

        /// <summary>
        /// A unit vector at a random angle.
        /// </summary>
        private static Vector2 PickRandomDirection()
        {
            float angle = RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// A random value from min to max. Works the same when min is the larger.
        /// </summary>
        private static float RandomBetween(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Moves every live particle on and gives the ones that have died back to the pool.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < particles.Length; i++)
            {
                Particles p = particles[i];
                if (p.Active)
                {
                    p.Update(dt);
                    if (!p.Active)
                    {
                        freeParticles.Enqueue(p);
                    }
                }
            }
        }

        /// <summary>
        /// Draws every live particle into the screen's SpriteBatch, which the screen has begun.
        /// A particle fades in and out over its life (alpha 4t(1 - t), t from 0 to 1 over its
        /// lifetime, full at half way) and grows from three quarters of its scale to its full
        /// scale.
        /// </summary>
        public void Draw(GameScreen screen, GameTime gameTime)
        {
            if (texture == null)
            {
                return;
            }

            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;

            for (int i = 0; i < particles.Length; i++)
            {
                Particles p = particles[i];
                if (!p.Active)
                {
                    continue;
                }

                float normalizedLifetime = p.timeSinceStart / p.lifetime;
                float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);
                float scale = p.scale * (.75f + .25f * normalizedLifetime);

                // The screen draws additive systems in an additive batch (the tint scales the
                // colour) and the others in a non-premultiplied alpha batch (the tint's alpha).
                Color color;
                if (spriteBlendMode == BlendState.Additive)
                {
                    color = Color.White * alpha;
                }
                else
                {
                    color = new Color(1f, 1f, 1f, alpha);
                }

                spriteBatch.Draw(texture, p.position, null, color, p.rotation, origin, scale,
                    SpriteEffects.None, 0.0f);
            }
        }

        #endregion
    }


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
            spriteBlendMode = BlendState.Additive;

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
            spriteBlendMode = BlendState.Additive;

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
