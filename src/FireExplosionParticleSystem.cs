namespace Acupwnture
{
    /// <summary>
    /// Burst for an exploding fire gem, with the metal burst's settings.
    /// </summary>
    public class FireExplosionParticleSystem : MetalExplosionParticleSystem
    {
        public FireExplosionParticleSystem(int howManyEffects)
            : base(howManyEffects)
        {
        }
    }
}
