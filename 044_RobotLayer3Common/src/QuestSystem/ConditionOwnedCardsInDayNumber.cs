/*
 * Turns a day-range setting into a quest availability condition. Subscribe wraps QuestManager's
 * change notifications in a subscription whose check passes when at least one index from
 * QuestManager's owned in-game collectable card indexes lies inside the range. The range is edited
 * through DayRange.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.QuestSystem
{
	[TangerineMenuPath("Quests/")]
	[TangerineTooltip("Проверяет входит ли день в котором есть доступные карточки в промежуток.\n" +
	                  "\n" +
	                  "Checks if the day in which there are available cards is included in the interval.")]
	public class ConditionOwnedCardsInDayNumber : AvailabilityConditionBase
	{
		/// <summary>
		/// Readonly, so the one helper built in the constructor stays in place for the object's
		/// whole life, and the check closure reads it every time it runs.
		/// </summary>
		private readonly IntValueRangeHelper valueNumberRangeHelper;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
			IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription,
				delegate { QuestManager.Instance.Subscribe(onChanged); },
				delegate(out TimeSpan? time, out int? increment)
				{
					increment = null;
					time = null;
					// Any returns false when no cards are owned. Example: with the range 2..4
					// inclusive and owned indexes {1, 3}, index 3 matches and the condition
					// passes.
					return QuestManager.Instance.GetOwnedInGameCollectableCardIndexes().Any(index =>
						valueNumberRangeHelper.Check(index));
				}, delegate { QuestManager.Instance.Unsubscribe(onChanged); }).Start();
		}

		public ConditionOwnedCardsInDayNumber()
		{
			// The default is 0..0 with both ends included, so until a range is set only index 0
			// passes.
			valueNumberRangeHelper = new IntValueRangeHelper(0, IntValueRangeHelper.EntryType.Include, 0,
				IntValueRangeHelper.EntryType.Include);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip(
			"Интервал, в который должен попасть номер текущего дня, чтобы условие стало проходить\n" +
			"При этом нумерация дней начинается с 1.\n" +
			"\n" +
			"The interval in which the number of the current day must be in order for the condition to pass.\n" +
			"In this case, the numbering of days starts from 1.")]
		public IntValueRangeHelper DayRange
		{
			get { return valueNumberRangeHelper; }
			// SyncSetWith copies the deserialized range into the existing readonly helper instead
			// of replacing it.
			[Obsolete("Yuzu only")]
			set { valueNumberRangeHelper.SyncSetWith(value); }
		}
	}
}
