/*
 * Hit strategy that refuses every damage reason and keeps no state; LazyHitStrategy falls back to
 * its shared Instance.
 */
namespace Match3.Game
{
    public sealed class NeverHitStrategy : IHitStrategy
    {
        public static readonly IHitStrategy Instance = new NeverHitStrategy();

        public bool CanHit(DamageReason damageReason)
        {
            return false;
        }

        public bool TryHit(DamageReason damageReason)
        {
            return false;
        }

        public void Reset()
        {
        }
    }
}
