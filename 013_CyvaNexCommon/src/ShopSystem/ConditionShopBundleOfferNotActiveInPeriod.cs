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
	/// Для того чтобы понять, активен ли конкретная акция в промежутки времени.
	/// Так же умеет возвращать время при котором будет еще активена.
	/// При этом возвращает обратное значение.
	/// 
	/// In order to understand whether a specific offer is active at intervals.,
	/// It also knows how to return the time at which it will still be active.
	/// In this case, it returns the opposite value.
	/// </summary>
	[TangerineMenuPath("Premium Shop/")]
	[TangerineTooltip
	(
		"Для того чтобы понять, активен ли конкретная акция в промежутки времени.\n" +
		"Так же умеет возвращать время при котором будет еще активена.\n" +
		"При этом возвращает обратное значение.\n\n" +

		"In order to understand whether a specific offer is active at intervals.,\n" +
		"It also knows how to return the time at which it will still be active.\n" +
		"In this case, it returns the opposite value."
	)]
	public class ConditionShopBundleOfferNotActiveInPeriod : ConditionShopBundleBase
	{
		// YUZU
		/// <summary>
		/// Для того чтобы задать период в котором проверяется активность акции.
		/// 
		/// In order to set the period in which the offer activity is checked.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip
		(
			"Для того чтобы задать период в котором проверяется активность акции.\n\n" +

			"In order to set the period in which the offer activity is checked."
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

			// The evaluator runs at start, on the daily recheck, and on each offer change. This
			// condition is true when the bundle was not active anywhere within the window.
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
							// Проверяем время, что он не так давно убрался
							//
							// Check the time that he was not so long ago removed

							DateTimeOffset dateNow = TimeManager.Instance.Now;
							// pointDate is the start of the window. The bundle counts as active if
							// its active span overlaps [pointDate, now].
							DateTimeOffset pointDate = dateNow.AddSeconds(-this.PeriodSec);

							var bundleSpecialOfferItem = ShopManager.Instance.GetBundleSpecialOfferItem(bundleId);
							leftTimeInner = null;
							// A bundle the shop does not know about counts as not active.
							if (bundleSpecialOfferItem is null) return true;

							if (bundleSpecialOfferItem.LastDisappearanceDate is not null)
							{
								// This is the overlap test: the bundle started by now and ended no
								// earlier than the start of the window.
								if (dateNow >= bundleSpecialOfferItem.LastAppearanceDate && pointDate <= bundleSpecialOfferItem.LastDisappearanceDate)
								{
									// The bundle stays counted as active until pointDate passes
									// its end. An end at 11:40 with pointDate 11:00 leaves 40
									// minutes.
									leftTimeInner = bundleSpecialOfferItem.LastDisappearanceDate - pointDate;

									return false;
								}
							}
							else if (bundleSpecialOfferItem.AsActiveMarked && dateNow >= bundleSpecialOfferItem.LastAppearanceDate)
							{
								// With no end date, the bundle stays active with no expiry time,
								// so only an offer change or the daily recheck can flip the
								// result.
								return false;
							}

							// This covers a bundle that has not started yet, and one that ended
							// before the window.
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
