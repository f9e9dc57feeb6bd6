/*
 * Defers choosing the hit strategy until first use. The first CanHit, TryHit or Reset raises
 * Request once and forwards every call to its result.
 */
using System;

namespace Match3.Game
{
    public class LazyHitStrategy : IHitStrategy
    {
        private readonly Lazy<IHitStrategy> underlying;

        public event Func<IHitStrategy> Request;

        public LazyHitStrategy() => underlying = new Lazy<IHitStrategy>(RequestStrategy);

        public bool CanHit(DamageReason damageReason)
        {
            return underlying.Value.CanHit(damageReason);
        }

        public bool TryHit(DamageReason damageReason)
        {
            return underlying.Value.TryHit(damageReason);
        }

        public void Reset()
        {
            underlying.Value.Reset();
        }

        private IHitStrategy RequestStrategy()
        {
            // With no subscriber or a null result, every hit is refused.
            return Request?.Invoke() ?? NeverHitStrategy.Instance;
        }
    }
}
