/*
 * Availability condition that is true while AssetsManager reports active asset preloadings and
 * re-evaluates whenever the manager raises ManagerChanged.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.Assets
{
    [TangerineTooltip("Условие на наличие активных предзагрузок ассетов\n" +
        "Condition for active asset preloading")]
    [TangerineMenuPath("Assets/")]
    public class ConditionAssetsActivePreloadings : AvailabilityConditionBase
    {
        public override void Subscribe(out IConditionSubscription subscription, System.Action onChanged, IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(
                out subscription,
                holder =>
                {
                    AssetsManager.Instance.ManagerChanged.Subscribe(ref holder.Subscription, null, onChanged);
                },
	            (out System.TimeSpan? leftTime, out int? increment) =>
                {
                    increment = null;
                    leftTime = null;
                    return AssetsManager.Instance.HasActivePreloadings;
                },
                holder =>
                {
                    // Releases the ManagerChanged subscription made by the first delegate.
                    holder.Subscription?.Unsubscribe();
                }
            ).Start();
        }
    }
}
