/*
 * Passes a bundle when ShopManager reports its state as Unavailable, combining the per-bundle
 * results through CheckAllBundles. No timing is returned, so the condition is re-checked only on
 * bundle change events. Those are subscribed into the shared list on start and released on stop,
 * and each event calls onChanged directly.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
	[TangerineMenuPath("Premium Shop/")]
	[TangerineTooltip(@"Для того чтобы понять, недоступен ли конкретный бандле.

In order to understand whether a specific bundle is unavailable.")]
	public class ConditionShopBundleUnavailable : ConditionShopBundleBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			var subscriptions = new List<ISubscription>();

			new DelegatableNaiveConditionSubscription(out subscription,
					(holder) =>
					{
						SubscribeAllBundles(
							subscriptions,
							ShopManager.Instance.BundleChanged,
							id => onChanged?.Invoke());
					},
					(out TimeSpan? time, out int? increment) =>
					{
						increment = null;

						return CheckAllBundles((string bundleId, out TimeSpan? leftTimeInner) =>
						{
							leftTimeInner = null;

							var bundleItem = ShopManager.Instance.GetBundleItem(bundleId);

							// Only the exact Unavailable state counts; every other ShopBundleState
							// fails.
							return bundleItem.State == ShopManager.ShopBundleState.Unavailable;
						}, out time);
					},
					(holder) =>
					{
						UnsubscribeAllBundles(subscriptions);
					}
				)
				.Start();
		}
	}
}
