/*
 * Availability condition reporting whether the asset bundle manager's HasDownloadings check is
 * true. Changes are pushed by forwarding BundleChanged events to onChanged.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip("Нужен для определения того, что состояния - скачивания обновления.\n\nIt is needed to determine that the state is a update download.")]
	public class ConditionAssetBundleHasDownloadings : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, Utils.IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, delegate(Utils.NestedSubscriptionHolder holder)
			{
				// The event subscription is written into holder.Subscription, so the teardown
				// delegate can later unsubscribe that same handle.
				AssetBundleManager.Instance?.BundleChanged.Subscribe(ref holder.Subscription, null, delegate
				{
					onChanged();
				});
			}, delegate(out TimeSpan? leftTime, out int? increment)
			{
				increment = null;
				leftTime = null;
				// Evaluates to false when AssetBundleManager.Instance is null.
				return AssetBundleManager.Instance?.HasDownloadings() ?? false;
			}, delegate(Utils.NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
