using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using System;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
	/// <summary>
	/// Для того чтобы понять, было ли завершение акции в заданном интервале.
	/// Так же умеет возвращать сколько времени прошло после завершения акции до заданного интервала.
	/// При этом возвращает обратное значение.
	/// 
	/// In order to understand whether the completion of the offer was within a given interval.
	/// It also return how much time has passed after the end of the offer to the specified interval.
	/// In this case, it returns the opposite value.
	/// </summary>
	[TangerineMenuPath("Premium Shop/")]
	[TangerineTooltip
	(
		"Для того чтобы понять, было ли завершение акции в заданном интервале.\n" +
		"Так же умеет возвращать сколько времени прошло после завершения акции до заданного интервала.\n" +
		"При этом возвращает обратное значение.\n\n" +

		"In order to understand whether the completion of the offer was within a given interval.\n" +
		"It also return how much time has passed after the end of the offer to the specified interval.\n" +
		"In this case, it returns the opposite value."
	)]
	public class ConditionShopBundleOfferAnyNotDisappearedInPeriod : AvailabilityConditionBase
	{
		// YUZU
		/// <summary>
		/// Нужен для того, чтобы задать период, в котором проверять вхождения
		/// 
		/// It is needed to set the period in which to check entries
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip
		(
			"Нужен для того, чтобы задать период, в котором проверять вхождения\n\n" +
			
			"It is needed to set the period in which to check entries"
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
			// The evaluator below is called on start, when a day has passed, and whenever an offer
			// changes. Its boolean is the condition's value.
			new ScheduledConditionSubscription
			(
				out subscription,
				Game.Root,
				onChanged,
				(out TimeSpan? leftTime, out int? increment) =>
				{
					// Only a time-based recheck is used here, so no counter is reported.
					increment = default;

					// Проверяем активность бандлов
					//
					// Checking the activity of offers

					DateTimeOffset dateNow = TimeManager.Instance.Now;
					// The window is [now - PeriodSec, now]. With PeriodSec = 3600 and now 12:00,
					// pointDate is 11:00.
					DateTimeOffset pointDate = dateNow.AddSeconds(-this.PeriodSec);

					// This matches offers whose appearance falls inside the window and which have
					// no disappearance date, or which reappeared after their last disappearance.
					var lastDisappearanceBundle = ShopManager.Instance.GetLastBundleSpecialOfferItem
					(
						data => data.Available > pointDate && data.Available <= dateNow && (data.Dismissed is null || (data.Available > data.Dismissed))
					);
					leftTime = null;
					// With no such offer the condition holds, and with no leftTime it waits only
					// for the daily recheck or an offer change.
					if (lastDisappearanceBundle is null) return true;

					// This is the time until pointDate reaches the last disappearance date. A
					// disappearance at 11:20 with pointDate 11:00 gives 20 minutes.
					leftTime = lastDisappearanceBundle.LastDisappearanceDate - pointDate;

					return false;
				},
				null,
				() => TimeSpan.FromDays(1).TotalSeconds,
				onSubscribe: (holder, onChangedInner) =>
				{
					// The holder keeps the event subscription so that unsubscribe can release the
					// same one.
					ShopManager.Instance.BundleSpecialOfferChanged.Subscribe
					(
						ref holder.Subscription,
						null,
						onChanged: _ =>
						{
							// The inner callback runs first, so the schedule is re-evaluated
							// before the outer listener is told of the change.
							onChangedInner?.Invoke();
							onChanged?.Invoke();
						}
					);
				},
				onUnsubscribe: (holder, onChangedInner) =>
				{
					// This releases the subscription that subscribe stored in the holder, so
					// change events stop reaching this condition.
					holder.Subscription.Unsubscribe();
				}
			)
			.Start();
		}
	}
}
