/*
 * Availability condition that is true when the named bundle's UpdatingState, fetched through
 * GetBundleItem(BundleName), equals the configured UpdatingState. It subscribes to BundleChanged
 * with the bundle name, re-checks on each notification and unsubscribes on teardown.
 */
using System;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;


namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip("Нужен для определения состояния бандла.\n\nIt is needed to determine the state of the bundle.")]
	public class ConditionAssetBundleUpdatingState : AvailabilityConditionBase
	{
		private string bundleName;

		private AssetBundleManager.BundleUpdatingState updatingState;

		[TangerineStaticProperty]
		[YuzuMember]
		public string BundleName
		{
			get
			{
				return bundleName;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				bundleName = value;
			}
		}

		[TangerineStaticProperty]
		[YuzuMember]
		public AssetBundleManager.BundleUpdatingState UpdatingState
		{
			get
			{
				return updatingState;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				updatingState = value;
			}
		}

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, delegate(NestedSubscriptionHolder holder)
			{
				// BundleName is passed to the event subscription along with the handler, unlike
				// the bundle-wide conditions.
				AssetBundleManager.Instance?.BundleChanged.Subscribe(ref holder.Subscription, null, BundleName, delegate
				{
					onChanged();
				});
			}, delegate(out TimeSpan? leftTime, out int? increment)
			{
				increment = null;
				leftTime = null;
				// Null-conditional access stops the chain when Instance is null, so the comparison
				// is against null and yields false.
				return AssetBundleManager.Instance?.GetBundleItem(BundleName).UpdatingState == UpdatingState;
			}, delegate(NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
