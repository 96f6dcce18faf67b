namespace Acupwnture
{
    /// <summary>
    /// Smoke puff for an exploding fire gem, with the coal smoke's settings (they share a texture).
    /// </summary>
    public class FireSmoke : CoalSmoke
    {
        public FireSmoke(int howManyEffects)
            : base(howManyEffects)
        {
        }
    }
}
