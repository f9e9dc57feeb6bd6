/*
 * Availability condition that is true when the asset bundle manager reports HasApplyings. It is
 * re-evaluated whenever the manager raises BundleChanged, and it is torn down by unsubscribing the
 * holder's stored subscription.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip("Нужен для определения того, что применился ли бандл.\n\nUsed to determine if a bundle has been applied.")]
	public class ConditionAssetBundleHasApplyings : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, Utils.IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, delegate(Utils.NestedSubscriptionHolder holder)
			{
				AssetBundleManager.Instance?.BundleChanged.Subscribe(ref holder.Subscription, null, delegate
				{
					onChanged();
				});
			}, delegate(out TimeSpan? leftTime, out int? increment)
			{
				// Both out values are set to null because the result comes only from the manager's
				// current state.
				increment = null;
				leftTime = null;
				return AssetBundleManager.Instance?.HasApplyings() ?? false;
			}, delegate(Utils.NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
