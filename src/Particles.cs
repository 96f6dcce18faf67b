using Microsoft.Xna.Framework;

namespace Acupwnture
{
    /// <summary>
    /// One particle of a ParticleSystem. It is alive while the time since it started is less
    /// than its lifetime; a particle that has never been started has both at zero, so it starts
    /// out free.
    /// </summary>
    public class Particles
    {
        #region Fields

        public Vector2 position;

        /// <summary>
        /// Pixels per second.
        /// </summary>
        public Vector2 velocity;

        /// <summary>
        /// Pixels per second, per second. Several systems set it to -velocity / lifetime after
        /// the base has set both, so the particle comes to rest as it dies.
        /// </summary>
        public Vector2 acceleration;

        /// <summary>
        /// Seconds the particle lives.
        /// </summary>
        public float lifetime;

        /// <summary>
        /// Seconds since the particle was started.
        /// </summary>
        public float timeSinceStart;

        public float scale;

        /// <summary>
        /// Radians.
        /// </summary>
        public float rotation;

        /// <summary>
        /// Radians per second.
        /// </summary>
        public float rotationSpeed;

        #endregion

        #region Properties

        /// <summary>
        /// True until the particle has lived its lifetime.
        /// </summary>
        public bool Active
        {
            get
            {
                return timeSinceStart < lifetime;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts the particle afresh at position.
        /// </summary>
        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration,
            float lifetime, float scale, float rotation, float rotationSpeed)
        {
            this.position = position;
            this.velocity = velocity;
            this.acceleration = acceleration;
            this.lifetime = lifetime;
            this.scale = scale;
            this.rotation = rotation;
            this.rotationSpeed = rotationSpeed;
            this.timeSinceStart = 0.0f;
        }

        /// <summary>
        /// Moves the particle on by dt seconds.
        /// </summary>
        public void Update(float dt)
        {
            velocity += acceleration * dt;
            position += velocity * dt;

            rotation += rotationSpeed * dt;

            timeSinceStart += dt;
        }

        #endregion
    }
}
