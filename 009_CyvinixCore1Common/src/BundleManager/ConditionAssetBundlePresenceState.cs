/*
 * Availability condition that compares the presence state of one bundle, looked up by BundleName,
 * against the configured PresenceState. Unlike the bundle-wide conditions, its BundleChanged
 * subscription also passes BundleName. The check delegate reads the bundle item each time it runs,
 * and the teardown unsubscribes the stored handle.
 */
using System;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;


namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip("Нужен для проверки того, что состояние прикрепленности бандла соответствует заданному.\n\nIt is needed to check that the attachment state of the bundle matches the specified one.")]
	public class ConditionAssetBundlePresenceState : AvailabilityConditionBase
	{
		private string bundleName;

		private AssetBundleManager.BundlePresenceState presenceState;

		[TangerineStaticProperty]
		[YuzuMember]
		public string BundleName
		{
			get
			{
				return bundleName;
			}
			// The setter is meant for deserialization; using it elsewhere triggers an Obsolete
			// warning.
			[Obsolete("Yuzu Only")]
			set
			{
				bundleName = value;
			}
		}

		[TangerineStaticProperty]
		[YuzuMember]
		public AssetBundleManager.BundlePresenceState PresenceState
		{
			get
			{
				return presenceState;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				presenceState = value;
			}
		}

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, delegate(NestedSubscriptionHolder holder)
			{
				AssetBundleManager.Instance?.BundleChanged.Subscribe(ref holder.Subscription, null, BundleName, delegate
				{
					onChanged();
				});
			}, delegate(out TimeSpan? leftTime, out int? increment)
			{
				increment = null;
				leftTime = null;
				// With no manager instance the whole chain is null, which never equals a
				// PresenceState value, so the result is false.
				return AssetBundleManager.Instance?.GetBundleItem(BundleName).PresenceState == PresenceState;
			}, delegate(NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
