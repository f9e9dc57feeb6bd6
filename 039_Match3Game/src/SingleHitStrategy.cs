/*
 * Lets each distinct damage reason hit once: TryHit records the reason and succeeds only the first
 * time, CanHit checks without recording, and Reset allows every reason again.
 */
using System.Collections.Generic;
using System.Linq;

namespace Match3.Game
{
    public sealed class SingleHitStrategy : IHitStrategy
    {
        private readonly ISet<DamageReason> damage;

        public SingleHitStrategy()
        {
            damage = new HashSet<DamageReason>();
        }

        public bool CanHit(DamageReason damageReason)
        {
            return !damage.Contains(damageReason);
        }

        public bool TryHit(DamageReason damageReason)
        {
            return damage.Add(damageReason);
        }

        public void Reset()
        {
            damage.Clear();
        }
    }
}
