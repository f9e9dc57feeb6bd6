/*
 * Decides whether the in-app purchases logged in a date window have a combined valueness inside a
 * configured integer range. The combination is the min, max, sum or average of each purchase's
 * valueness. Subscribe builds a subscription that calls onChanged whenever InAppPurchaseManager
 * reports a purchasing change. Its evaluation delegate walks the logged purchases, keeps those
 * that pass dateRangeHelper against the current time, aggregates their valueness per Operation,
 * and checks the result with valuenessRangeHelper. Both range helpers are readonly; the serialized
 * setters copy incoming data into them with SyncSetWith instead of replacing the objects.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using System;

namespace CyvaNex.Common.InAppPurchase
{
	[TangerineMenuPath ("In App Purchase/")]
	[TangerineTooltip ("Состояние, зависящее от даты и ценности покупок.\n\nCondition based on date and valueness of purchases.")]
	public class ConditionValuenessPerPeriod : AvailabilityConditionBase
	{
		private readonly IntValueRangeHelper valuenessRangeHelper;
		private readonly DateTimeOffsetValueRangeHelper dateRangeHelper;

		[YuzuMember]
		[Obsolete ("Yuzu Only")]
		[TangerineTooltip ("Для указания диапазона целых чисел.\n\nFor specifying a range of the integer numbers.")]
		public IntValueRangeHelper ValuenessRange
		{
			get { return valuenessRangeHelper; }
			[Obsolete ("Yuzu only")]
			set { valuenessRangeHelper.SyncSetWith (value); }
		}

		[YuzuMember]
		[Obsolete ("Yuzu Only")]
		[TangerineTooltip ("Для указания временного диапазона относительно текущего времени.\n\nTo indicate a time range relative to the current time.")]
		public DateTimeOffsetValueRangeHelper DateRange
		{
			get { return dateRangeHelper; }
			[Obsolete ("Yuzu only")]
			set { dateRangeHelper.SyncSetWith (value); }
		}

		public enum OperationType
		{
			Min,
			Max,
			Sum,
			Average,
		}

		private OperationType operation = OperationType.Sum;

		[YuzuMember]
		[TangerineTooltip ("Для указания операции, которую нужно провести после выборки покупок.\n\nTo indicate the operation to be carried out after the selection of purchases.")]
		public OperationType Operation
		{
			get { return operation; }
			[Obsolete ("Yuzu Only")]
			set { operation = value; }
		}

		public ConditionValuenessPerPeriod ()
		{
			valuenessRangeHelper = new IntValueRangeHelper (0, default (IntValueRangeHelper.EntryType), 0, default (IntValueRangeHelper.EntryType));
			dateRangeHelper = new DateTimeOffsetValueRangeHelper (0, default (DateTimeOffsetValueRangeHelper.EntryType), 0, default (DateTimeOffsetValueRangeHelper.EntryType));
		}

		public override void Subscribe (out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription (
				out subscription,
				holder => InAppPurchaseManager.Instance.InAppPurchasingChanged.Subscribe (
					ref holder.Subscription, null, _ => onChanged ()),
				delegate(out TimeSpan? time, out int? increment) {
					// Both out values are left null; only the boolean range check is computed
					// here.
					time = default(TimeSpan?);
					increment = default(int?);
					// The seed is the identity of each operation, so the first matching purchase
					// replaces it. With no matching purchases, Min stays int.MaxValue, Max stays
					// int.MinValue, and Sum or Average stays 0, and that value is what goes to the
					// range check.
					var result = (Operation == OperationType.Min) ? int.MaxValue : (Operation == OperationType.Max) ? int.MinValue : 0;
					var number = 0;
					// Now is read once, so every purchase is tested against the same instant.
					var now = TimeManager.Instance.Now;
					foreach (var purchase in InAppPurchaseManager.Instance.EnumerateLoggedPurchases ()) {
						if (dateRangeHelper.Check (now, purchase.Date)) {
							switch (operation) {
							case OperationType.Min:
								result = Math.Min (result, purchase.Valueness);
								break;
							case OperationType.Max:
								result = Math.Max (result, purchase.Valueness);
								break;
							case OperationType.Sum:
							case OperationType.Average:
								// number counts only purchases that passed the date check, and
								// only Average uses it.
								++number;
								result += purchase.Valueness;
								break;
							default:
								throw new ArgumentOutOfRangeException();
							}
						}
					}
					// Integer division truncates. For example, valuenesses 10, 20 and 25 sum to
					// 55, and 55 / 3 gives 18. The number > 0 guard leaves 0 unchanged when
					// nothing matched instead of dividing by zero.
					if ((operation == OperationType.Average) && (number > 0)) {
						result /= number;
					}
					return valuenessRangeHelper.Check (result);
				},
				holder => holder.Subscription.Unsubscribe()).Start ();
		}
	}
}
