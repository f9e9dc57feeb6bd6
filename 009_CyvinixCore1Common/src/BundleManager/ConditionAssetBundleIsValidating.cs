/*
 * Availability condition that is true when the asset bundle manager's HasValidating check returns
 * true. It re-evaluates on every BundleChanged event and detaches its handler on teardown.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip("Проводится ли в данный момент валидация бандлов (скачивание, применение и т.п.).\n\nAre the bundles currently being validated (downloading, applying, etc.).")]
	public class ConditionAssetBundleIsValidating : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, Utils.IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, delegate(Utils.NestedSubscriptionHolder holder)
			{
				// If Instance is null here, the call is skipped and nothing is stored in
				// holder.Subscription, so this condition gets no change notifications from bundle
				// events.
				AssetBundleManager.Instance?.BundleChanged.Subscribe(ref holder.Subscription, null, delegate
				{
					onChanged();
				});
			}, delegate(out TimeSpan? leftTime, out int? increment)
			{
				increment = null;
				leftTime = null;
				return AssetBundleManager.Instance?.HasValidating() ?? false;
			}, delegate(Utils.NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
