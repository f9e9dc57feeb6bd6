/*
 * Availability condition that is true while the asset bundle manager's HasCriticalInvalid check
 * returns true, refreshed through the manager's BundleChanged event.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip("Есть ли среди критических бандлов невалидный.\n\nIs there an invalid one among the critical bundles.")]
	public class ConditionAssetBundleHasCriticalInvalid : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, Utils.IContextSeeker contextSeeker = null)
		{
			// Delegates are passed in order: attach to BundleChanged, evaluate, detach. Start is
			// then called on the built subscription.
			new DelegatableNaiveConditionSubscription(out subscription, delegate(Utils.NestedSubscriptionHolder holder)
			{
				AssetBundleManager.Instance?.BundleChanged.Subscribe(ref holder.Subscription, null, delegate
				{
					onChanged();
				});
			}, delegate(out TimeSpan? leftTime, out int? increment)
			{
				increment = null;
				leftTime = null;
				// A null manager instance falls back to false through the null-coalescing
				// operator.
				return AssetBundleManager.Instance?.HasCriticalInvalid() ?? false;
			}, delegate(Utils.NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
