/*
 * Checks whether each configured bundle was bought at least Limit times within the last PeriodSec
 * seconds. For each bundle, purchase dates are scanned from the end of the list, counting those
 * inside the window. The result passes through CheckAllBundles into a
 * ScheduledConditionSubscription on Game.Root, together with the time until the deciding purchase
 * leaves the window. Purchasing change events are subscribed on start and released on stop, and
 * each event fires both change callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
	[TangerineMenuPath("Premium Shop/")]
	[TangerineTooltip(@"Для того чтобы понять, был ли куплен конкретный бандл в промежутке времени нужное количество раз.

In order to understand whether a specific bundle was purchased
in a certain period of time the required number of times")]
	public class ConditionShopBundlePurchasedInPeriod : ConditionShopBundleBase
	{
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(@"Для того чтобы задать период, в котором проверяется количество покупок данного бандла.

In order to set the period in which the number of purchases of this bundle is checked.")]
		public double PeriodSec {get; [Obsolete("Yuzu Only")] set;}
		/// <summary>
		/// Required number of purchases inside the window. Values below 1 are raised to 1 at check
		/// time.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(@"Для того чтобы задать лимит покупок.

In order to set the limit of purchases.")]
		public int Limit {get; [Obsolete("Yuzu Only")] set;}

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			var subscriptions = new List<ISubscription>();

			var bundleProcessor = new BundleProcessor((string bundleId, out TimeSpan? leftTimeInner) =>
			{
				var purchasingItem = ShopManager.Instance.GetBundlePurchasingItem(bundleId);

				leftTimeInner = null;

				var now = TimeManager.Instance.Now;
				var past = now.AddSeconds(-PeriodSec);
				// Counts down from the limit; reaching zero means enough purchases were found.
				var limit = Math.Max(1, Limit);

				// Enumerable.Reverse yields a reversed sequence without changing the stored list,
				// unlike List<T>.Reverse, which reorders in place. The scan stops at the first
				// date before the window, so the count is right only when dates are stored oldest
				// first.
				foreach (var purchaseDate in Enumerable.Reverse(purchasingItem.PurchaseDates))
				{
					if (purchaseDate < past)
					{
						break;
					}

					--limit;
					if (limit == 0)
					{
						// The limit-th newest purchase in the window sets how long the condition
						// holds. Example: Limit 2, PeriodSec 86400, purchases 5 h and 2 h ago. The
						// 2 h purchase takes limit to 1 and the 5 h one to 0, giving
						// (now-5h)-(now-24h) = 19 h.
						leftTimeInner = purchaseDate - past;

						return true;
					}
				}

				// Reached on an empty list, at a date before the window, or when the window holds
				// too few purchases. leftTimeInner stays null.
				return false;
			});

			new ScheduledConditionSubscription(out subscription, Game.Root,
				onChanged, 
				(out TimeSpan? leftTime, out int? increment) =>
				{
					increment = null;

					return CheckAllBundles(bundleProcessor, out leftTime);
				},
				null,
				() => new TimeSpan(1, 0, 0, 0).TotalSeconds,
				(holder, onChangedInner) =>
				{
					SubscribeAllBundles(
						subscriptions,
						ShopManager.Instance.BundlePurchasingChanged,
						_ => { onChangedInner?.Invoke(); onChanged?.Invoke(); });
				},
				(holder, onChangedInner) =>
				{
					UnsubscribeAllBundles(subscriptions);
				}
			).Start();
		}
	}
}
