/*
 * Passes while the total collected count of the configured ItemKind, read from the global
 * Match3GlobalEnvironment, lies in the configured range. Subscribing stores the current total and
 * registers onChanged with the environment. Each check reads the total again, reports any growth
 * since the last check as an increment, and tests the range. Unsubscribing removes onChanged.
 */
namespace Match3.Game.Common.Conditions
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;
	using Cyvinix.Core1.Common.Conditions;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using Match3.Game.Common;
	using Yuzu;

	[TangerineMenuPath("Match3/")]
	[TangerineTooltip("Условие проверяет был ли собран предмет.\n\n" +
		"The condition is passed when item is collected")]
	public class ConditionMatch3ItemCollected : AvailabilityConditionBase
	{
		/// <summary>
		/// Total seen at subscribe, or at the last check that saw a change; it is the base for the
		/// increment.
		/// </summary>
		private int storedCount;
		private readonly IntValueRangeHelper valueNumberRangeHelper;

		public ConditionMatch3ItemCollected() : base()
		{
			// Starts with both bounds 0 and default entry types until Yuzu data is copied in
			// through SyncSetWith.
			valueNumberRangeHelper = new IntValueRangeHelper(
				0, 
				default(IntValueRangeHelper.EntryType), 
				0, 
				default(IntValueRangeHelper.EntryType)
			);
		}

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(
				out subscription,
				onSubscribe: delegate (NestedSubscriptionHolder handler)
				{
					// Taking the baseline here means items collected before subscribing never
					// count toward the increment.
					this.storedCount = Match3GlobalEnvironment.Instance.GetCollectedItemTotalCount(ItemKind);

					Match3GlobalEnvironment.Instance.FinishSubscribed(onChanged);
				},

				onCheck: delegate (out TimeSpan? time, out int? increment)
				{
					int currentCount = Match3GlobalEnvironment.Instance.GetCollectedItemTotalCount(ItemKind);

					increment = null;
					time = null;

					if (storedCount != currentCount)
					{
						// The increment is never negative. Stored 3 and current 7 give 4; stored 7
						// and current 5 give 0. In both cases the stored total moves to the
						// current value.
						increment = Math.Max(currentCount - storedCount, 0);
						storedCount = currentCount;
					}
					
					// Passing depends only on the current total, not on the increment.
					return valueNumberRangeHelper.Check(currentCount);
				},
				
				onUnsubscribe: delegate (NestedSubscriptionHolder handler)
				{
					// Must pair with FinishSubscribed using the same onChanged delegate.
					Match3GlobalEnvironment.Instance.FinishUnsubscribe(onChanged);
				})
				.Start();
		}


		private ItemKind itemKind;

		[YuzuMember]
		[TangerineTooltip("Тип айтема.\n\nKind of the item.")]
		public ItemKind ItemKind
		{
			get => itemKind;
			[Obsolete("Yuzu Only")]
			set => itemKind = value;
		}


		/// <summary>
		/// The helper is readonly, so the setter copies incoming data into it with SyncSetWith
		/// rather than replacing it.
		/// </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Интервал, в который должен попасть номер текущего дня, чтобы условие стало проходить\n" +
			"При этом нумерация дней начинается с 1.\n\n" +
			"The interval in which the number of the current day must be in order for the condition to pass.\n" +
			"In this case, the numbering of days starts from 1.")]
		public IntValueRangeHelper CollectedCountRange
		{
			get => valueNumberRangeHelper;

			[Obsolete("Yuzu only")]
			set => valueNumberRangeHelper.SyncSetWith(value);
		}
	}
}
