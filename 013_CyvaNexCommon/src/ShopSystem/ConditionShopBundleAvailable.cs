/*
 * Reports whether shop bundles are available by passing the base class's bundle check a per-bundle
 * test: a bundle counts as available when its ShopManager state is anything but Unavailable. Every
 * ShopManager bundle change re-raises the caller's change callback.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;
using System.Collections.Generic;

namespace CyvaNex.Common.ShopSystem
{
    [TangerineMenuPath("Premium Shop/"), TangerineTooltip("Для того чтобы понять, доступен ли конкретный бандле.\n\nIn order to understand whether a specific bundle is available.")]
	public class ConditionShopBundleAvailable : ConditionShopBundleBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// This list is shared by the subscribe and unsubscribe lambdas, so the bundle
			// subscriptions made on subscribe are the ones released on unsubscribe.
			var subscriptions = new List<ISubscription>();
			new DelegatableNaiveConditionSubscription(
				out subscription,
				onSubscribe: holder => SubscribeAllBundles(subscriptions, ShopManager.Instance.BundleChanged, id => onChanged?.Invoke()),
				onCheck: (out TimeSpan? time, out int? increment) => {
					increment = null;
					return CheckAllBundles(
						(string bundleId, out TimeSpan? leftTimeInner) => {
							// Availability has no time component, so no remaining time is reported
							// for any bundle.
							leftTimeInner = null;
							return ShopManager.Instance.GetBundleItem(bundleId).State != ShopManager.ShopBundleState.Unavailable;
						},
						out time);
				},
				onUnsubscribe: _ => UnsubscribeAllBundles(subscriptions)
			).Start();
		}
	}
}
