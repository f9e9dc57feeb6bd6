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
	/// Для того чтобы понять, было ли начало конкретной акции в заданном интервале.
	/// Так же умеет возвращать сколько времени прошло после начала акции до заданного интервала.
	/// При этом возвращает обратное значение.
	/// 
	/// In order to understand whether the start of the specific offer was in a given interval.
	/// It also knows how to return how much time has passed
	/// since the start of the specific offer to the specified interval.
	/// In this case, it returns the opposite value.
	/// </summary>
	[TangerineMenuPath("Premium Shop/")]
	[TangerineTooltip
	(
		"Для того чтобы понять, было ли начало конкретной акции в заданном интервале.\n" +
		"Так же умеет возвращать сколько времени прошло после начала акции до заданного интервала.\n" +
		"При этом возвращает обратное значение.\n\n" +

		"In order to understand whether the start of the specific offer was in a given interval.\n" +
		"It also knows how to return how much time has passed\n" +
		"since the start of the specific offer to the specified interval.\n" +
		"In this case, it returns the opposite value."
	)]
	public class ConditionShopBundleOfferNotAppearedInPeriod : ConditionShopBundleBase
	{
		// YUZU
		/// <summary>
		/// Для того чтобы задать период в котором проверяется начало акции
		/// 
		/// In order to set the period in which the start of the offer.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip
		(
			"Для того чтобы задать период в котором проверяется начало акции\n\n" +

			"In order to set the period in which the start of the offer."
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

			// The evaluator runs at start, on the daily recheck, and on each offer change. This is
			// the inverse of the "appeared in period" check.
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
							// A bundle the shop does not know about counts as not appeared.
							if (bundleSpecialOfferItem is null) return true;

							// Проверяем время, что он не так давно вошёл
							//
							// Check the time that he was not so long ago got in

							DateTimeOffset dateNow = TimeManager.Instance.Now;
							// pointDate is the start of the window. With PeriodSec = 3600 and now
							// 12:00, it is 11:00.
							DateTimeOffset pointDate = dateNow.AddSeconds(-this.PeriodSec);
							// An appearance before the window start satisfies the condition. An
							// appearance in the future does not.
							if (bundleSpecialOfferItem.LastAppearanceDate < pointDate) return true;

							// This is the time until the appearance drops out of the window and
							// the result turns true. An appearance at 11:15 with pointDate 11:00
							// gives 15 minutes.
							leftTimeInner = bundleSpecialOfferItem.LastAppearanceDate - pointDate;

							return false;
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
