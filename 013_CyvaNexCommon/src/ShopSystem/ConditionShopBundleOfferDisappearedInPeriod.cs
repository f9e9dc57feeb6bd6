using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using System;
using System.Collections.Generic;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
	/// <summary>
	/// Для того чтобы понять, было ли завершение конкретной акции в заданном интервале.
	/// Так же умеет возвращать сколько времени прошло после завершения акции до заданного интервала.
	/// 
	/// In order to understand whether the completion of the specific offer was within a given interval.
	/// It also return how much time has passed after the end of the offer to the specified interval.
	/// </summary>
	[TangerineMenuPath("Premium Shop/")]
	[TangerineTooltip
	(
		"Для того чтобы понять, было ли завершение конкретной акции в заданном интервале.\n" +
		"Так же умеет возвращать сколько времени прошло после завершения акции до заданного интервала.\n\n" +

		"In order to understand whether the completion of the specific offer was within a given interval.\n" +
		"It also return how much time has passed after the end of the offer to the specified interval."
	)]
	public class ConditionShopBundleOfferDisappearedInPeriod : ConditionShopBundleBase
	{
		// YUZU
		/// <summary>
		/// Для того чтобы задать период в котором проверяется завершение акции
		/// 
		/// In order to set the period in which the finish of the offer.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip
		(
			"Для того чтобы задать период в котором проверяется завершение акции\n\n" +

			"In order to set the period in which the finish of the offer."
		)]
		public double PeriodSec { get; [Obsolete("Yuzu Only")] set; }


		// AvailabilityConditionBase
		public override void Subscribe
		(
			out IConditionSubscription subscription,
			Action onChanged,
			IContextSeeker contextSeeker = null
		)
		{
			// Коллекция для всех бандлов
			//
			// Collection for all offers.
			var subscriptions = new List<ISubscription>();

			// The evaluator runs at start, on the daily recheck, and on each offer change.
			// CheckAllBundles combines the per-bundle results into one value and one leftTime.
			new ScheduledConditionSubscription
			(
				out subscription,
				Game.Root,
				onChanged,
				(out TimeSpan? leftTime, out int? increment) =>
				{
					// This condition uses time only, so no counter is reported.
					increment = default;

					return CheckAllBundles
					(
						(string bundleId, out TimeSpan? leftTimeInner) =>
						{
							var bundleSpecialOfferItem = ShopManager.Instance.GetBundleSpecialOfferItem(bundleId);
							leftTimeInner = null;
							// A bundle the shop does not know about counts as not disappeared.
							if (bundleSpecialOfferItem is null) return false;

							// Проверяем время, что он не так давно убрался
							//
							// Check the time that he was not so long ago removed

							DateTimeOffset dateNow = TimeManager.Instance.Now;
							// The window is [now - PeriodSec, now], and both ends are inclusive in
							// the check below.
							DateTimeOffset pointDate = dateNow.AddSeconds(-this.PeriodSec);
							// A null disappearance date or a disappearance in the future never
							// matches.
							if (!(bundleSpecialOfferItem.LastDisappearanceDate is not null && bundleSpecialOfferItem.LastDisappearanceDate <= dateNow && bundleSpecialOfferItem.LastDisappearanceDate >= pointDate)) return false;
							// This is the time until the disappearance leaves the window. A
							// disappearance at 11:30 with PeriodSec = 3600 and now 12:00 leaves 30
							// minutes.
							leftTimeInner = bundleSpecialOfferItem.LastDisappearanceDate - pointDate;

							return true;
						},
						out leftTime
					);
				},
				null,
				() => TimeSpan.FromDays(1).TotalSeconds,
				onSubscribe: (_, onChangedInner) =>
				{
					// Each bundle's subscription goes into the shared list so that unsubscribe can
					// release all of them.
					SubscribeAllBundles
					(
						subscriptions,
						ShopManager.Instance.BundleSpecialOfferChanged,
						_ =>
						{
							// The inner callback runs first so that the schedule is refreshed
							// before the outer listener is notified.
							onChangedInner?.Invoke();
							onChanged?.Invoke();
						}
					);
				},
				onUnsubscribe: (_, __) =>
				{
					UnsubscribeAllBundles(subscriptions);
				}
			)
			.Start();
		}
	}
}
