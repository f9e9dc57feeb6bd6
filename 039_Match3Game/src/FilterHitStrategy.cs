/*
 * Base for decorators that let a hit reach the wrapped strategy only when the subclass accepts its
 * damage reason; a rejected reason is refused without touching the wrapped state.
 */
namespace Match3.Game
{
    internal abstract class FilterHitStrategy : IHitStrategy
    {
        protected IHitStrategy Underlying { get; }

        protected FilterHitStrategy(IHitStrategy underlying)
        {
            Underlying = underlying;
        }

        public virtual bool CanHit(DamageReason damageReason)
        {
            return IsApplicableDamage(damageReason) && Underlying.CanHit(damageReason);
        }

        public virtual bool TryHit(DamageReason damageReason)
        {
            // The short-circuit keeps a rejected reason from being recorded below.
            return IsApplicableDamage(damageReason) && Underlying.TryHit(damageReason);
        }

        public virtual void Reset()
        {
            Underlying.Reset();
        }

        protected abstract bool IsApplicableDamage(DamageReason damageReason);
    }
}
