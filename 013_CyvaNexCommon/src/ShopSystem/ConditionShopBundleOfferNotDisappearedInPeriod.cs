/*
 * Decides, for each configured bundle, whether its special offer has not disappeared recently. The
 * per-bundle check fails while the offer's last disappearance lies within the last PeriodSec
 * seconds, and the results are combined through CheckAllBundles. A ScheduledConditionSubscription
 * on Game.Root evaluates the result, and the check also reports how long remains until that
 * disappearance leaves the window. Special-offer change events for the bundles are subscribed on
 * start and released on stop. Each event triggers both the inner and the outer change callbacks.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
	[TangerineMenuPath("Premium Shop/")]
	[TangerineTooltip(@"Для того чтобы понять, было ли завершение конкретной акции в заданном интервале.
Так же умеет возвращать сколько времени прошло после завершения акции до заданного интервала.
При этом возвращает обратное значение.

In order to understand whether the completion of the specific offer was within a given interval.
It also return how much time has passed after the end of the offer to the specified interval.
In this case, it returns the opposite value.")]
	public class ConditionShopBundleOfferNotDisappearedInPeriod : ConditionShopBundleBase
	{
		/// <summary>
		/// Length of the look-back window in seconds, counted back from TimeManager.Instance.Now at
		/// every check. With zero, the window shrinks to the current instant.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(@"Для того чтобы задать период в котором проверяется завершение акции

In order to set the period in which the finish of the offer.")]
		public double PeriodSec{get; [Obsolete("Yuzu Only")] set;}

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
			IContextSeeker contextSeeker = null)
		{
			var subscriptions = new List<ISubscription>();

			var bundleProcessor = new BundleProcessor((string bundleId, out TimeSpan? leftTimeInner) =>
			{
				// A bundle with no special-offer item has nothing that could have disappeared, so
				// it passes.
				var item = ShopManager.Instance.GetBundleSpecialOfferItem(bundleId);

				leftTimeInner = null;

				if (item == null)
				{
					return true;
				}

				var now = TimeManager.Instance.Now;
				// The window is [past, now]. A disappearance dated later than now counts as
				// outside it, as does one before past.
				var past = now.AddSeconds(-PeriodSec);

				//item.LastDisappearanceDate - null - акция не завершалась
				if (item.LastDisappearanceDate == null ||
				    item.LastDisappearanceDate > now ||
				    item.LastDisappearanceDate < past)
				{
					return true;
				}

				// Time until the disappearance slides out of the window. Example: PeriodSec 3600
				// and a disappearance 600 s ago give (now-600)-(now-3600) = 3000 s, after which
				// this bundle passes.
				leftTimeInner = item.LastDisappearanceDate - past;

				return false;
			});

			// The argument after the check is null, and the next one supplies 86400 seconds, one
			// day, to the scheduled subscription.
			new ScheduledConditionSubscription(out subscription, Game.Root,
				onChanged, 
				(out TimeSpan? leftTime, out int? increment) =>
				{
					increment = null;

					// leftTime is whatever CheckAllBundles derives from the per-bundle results.
					// This condition does not use increment.
					return CheckAllBundles(bundleProcessor, out leftTime);
				},
				null,
				() => new TimeSpan(1, 0, 0, 0).TotalSeconds,
				(holder, onChangedInner) =>
				{
					// Both callbacks fire, so the scheduler's inner handler and the condition's
					// caller both learn of the change. The event argument is ignored.
					SubscribeAllBundles(subscriptions,
						ShopManager.Instance.BundleSpecialOfferChanged, _ => { onChangedInner?.Invoke(); onChanged?.Invoke(); });
				},
				(holder, onChangedInner) =>
				{
					// Releases what SubscribeAllBundles stored in the subscriptions list, which
					// both lambdas capture.
					UnsubscribeAllBundles(subscriptions);
				}
			).Start();
		}		
	}
}
