namespace Acupwnture
{
    /// <summary>
    /// Burst for an exploding stone (earth) gem, with the metal burst's settings.
    /// </summary>
    public class EarthExplosionParticleSystem : MetalExplosionParticleSystem
    {
        public EarthExplosionParticleSystem(int howManyEffects)
            : base(howManyEffects)
        {
        }
    }
}
