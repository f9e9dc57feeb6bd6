/*
 * Availability condition tracking the manager's HasChecking result. It subscribes to BundleChanged
 * to notify onChanged, evaluates HasChecking on each check, and unsubscribes the holder when the
 * subscription ends.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip("Нужен для определения того, что состояния - проверка наличия обновления на сервере.\n\nIt is needed to determine what states - check for an update on the server.")]
	public class ConditionAssetBundleHasChecking : AvailabilityConditionBase
	{
		/// <summary>
		/// The contextSeeker argument is not used; the condition reads only the global manager
		/// instance.
		/// </summary>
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
				increment = null;
				leftTime = null;
				// A missing manager instance makes the condition false instead of throwing.
				return AssetBundleManager.Instance?.HasChecking() ?? false;
			}, delegate(Utils.NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
