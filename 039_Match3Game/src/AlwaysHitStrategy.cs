/*
 * Hit strategy that accepts every damage reason without keeping state, so one shared Instance
 * serves all callers.
 */
namespace Match3.Game
{
    public sealed class AlwaysHitStrategy : IHitStrategy
    {
        public static readonly IHitStrategy Instance = new AlwaysHitStrategy();

        public bool CanHit(DamageReason damageReason)
        {
            return true;
        }

        public bool TryHit(DamageReason damageReason)
        {
            return true;
        }

        public void Reset()
        {
        }
    }
}
