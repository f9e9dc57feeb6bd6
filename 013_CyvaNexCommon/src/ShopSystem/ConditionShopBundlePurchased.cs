/*
 * Treats each configured bundle as satisfied once it has at least one recorded purchase date,
 * combining the per-bundle results through CheckAllBundles. The check returns no timing, so it
 * runs again only when a bundle's purchasing data changes. That happens through handlers added to
 * the shared subscriptions list on start and removed on stop.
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
	[TangerineTooltip(@"Для того чтобы понять, был ли куплен конкретный бандл

To understand if a specific bundle was purchased")]
	public class ConditionShopBundlePurchased : ConditionShopBundleBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			var subscriptions = new List<ISubscription>();

			new DelegatableNaiveConditionSubscription(out subscription,
					(holder) =>
					{
						SubscribeAllBundles(
							subscriptions,
							ShopManager.Instance.BundlePurchasingChanged,
							id => onChanged?.Invoke());
					},
					(out TimeSpan? time, out int? increment) =>
					{
						increment = null;

						return CheckAllBundles((string bundleId, out TimeSpan? leftTimeInner) =>
						{
							var purchasingItem = ShopManager.Instance.GetBundlePurchasingItem(bundleId);

							leftTimeInner = null;

							// Purchases count over all time, so any single recorded date makes the
							// bundle pass.
							return purchasingItem.PurchaseDates.Count > 0;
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
