/*
 * Lets damage hit once per RootReason: TryHit records the root and succeeds only the first time,
 * so reasons sharing a root count as one hit until Reset clears the record.
 */
using System.Collections.Generic;
using System.Linq;

namespace Match3.Game
{
    public sealed class SingleUniqueHitStrategy : IHitStrategy
    {
        private readonly ISet<DamageReason> damage;

        public SingleUniqueHitStrategy()
        {
            damage = new HashSet<DamageReason>();
        }

        public bool CanHit(DamageReason damageReason)
        {
            return !damage.Contains(damageReason.RootReason);
        }

        public bool TryHit(DamageReason damageReason)
        {
            return damage.Add(damageReason.RootReason);
        }

        public void Reset()
        {
            damage.Clear();
        }
    }
}
