/*
 * Availability condition that is true when the asset bundle manager's compound updating state
 * equals the configured UpdatingState. Subscribe builds a naive condition subscription from three
 * delegates: attach to BundleChanged and forward each change to onChanged, evaluate the
 * comparison, and detach the stored handle. Start is then called on it.
 */
using System;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;


namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip("Нужен для сравнения состояние бандла.\n\nThe state of the bundle is needed for comparison.")]
	public class ConditionAssetBundleCompoundUpdatingState : AvailabilityConditionBase
	{
		private AssetBundleManager.BundleCompoundUpdatingState updatingState;

		[TangerineStaticProperty]
		[YuzuMember]
		public AssetBundleManager.BundleCompoundUpdatingState UpdatingState
		{
			get
			{
				return updatingState;
			}
			// Obsolete marks the setter as serializer-only, so other callers get a compiler
			// warning.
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
				AssetBundleManager.Instance?.BundleChanged.Subscribe(ref holder.Subscription, null, delegate
				{
					onChanged();
				});
			}, delegate(out TimeSpan? leftTime, out int? increment)
			{
				increment = null;
				leftTime = null;
				// With no manager instance the left side is null, which never equals an enum
				// value, so the result is false.
				return AssetBundleManager.Instance?.GetCompoundUpdatingState() == UpdatingState;
			}, delegate(NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
