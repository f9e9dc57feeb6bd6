/*
 * Availability condition that passes while the quest manager's current quest day number lies
 * inside a configurable integer range. Subscribing registers the caller's callback with the quest
 * manager. Each check reads the day number fresh and tests it against the range helper.
 * Unsubscribing removes the same callback.
 */
namespace Robot.Layer3.Common.QuestSystem
{
    using System;

    using Cyvinix.Core1.Common.Conditions;
    using Cyvinix.Core1.Common.Utils;

    using Lime;

    using Yuzu;

    [TangerineMenuPath("Quests/")]
    [TangerineTooltip("Проверяет входит ли текущий квестовый день в заданный промежуток.\n" + "\n" +
                      "Checks if the current quest day falls within the specified interval. ")]
    public class ConditionCurrentQuestDayNumber : AvailabilityConditionBase
    {
	    [YuzuMember]
		[Obsolete("Yuzu Only")]
        [TangerineTooltip("Интервал, в который должен попасть номер текущего дня, чтобы условие стало проходить\n" +
                          "При этом нумерация дней начинается с 1.\n" + "\n" +
                          "The interval in which the number of the current day must be in order for the condition to pass.\n" + "In this case, the numbering of days starts from 1.")]
        public IntValueRangeHelper DayRange
        {
            get { return this.valueNumberRangeHelper; }
            // The setter does not assign the readonly field; it passes the incoming range to
            // SyncSetWith on the helper built in the constructor, and the check always uses that
            // helper.
            [Obsolete("Yuzu only")]
            set { this.valueNumberRangeHelper.SyncSetWith(value); }
        }

        private readonly IntValueRangeHelper valueNumberRangeHelper;

        public override void Subscribe(
            out IConditionSubscription subscription,
            Action onChanged,
            IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(
                out subscription,
                _ => { QuestManager.Instance.Subscribe(onChanged); },
                (out TimeSpan? time, out int? increment) =>
                {
                    // No countdown or increment is reported, so the condition is a plain
                    // true/false check.
                    increment = null;
                    time = null;

                    // The range test is left to the helper's Check on the raw day number, so
                    // whether each bound is inclusive or open follows the entry types DayRange
                    // holds.
                    return this.valueNumberRangeHelper.Check(QuestManager.Instance.CurrentQuestDayNumber);
                },
                _ => { QuestManager.Instance.Unsubscribe(onChanged); }).Start();
        }

		public ConditionCurrentQuestDayNumber()
		{
			// Default range includes 0 and has no upper bound, so until configured every day
			// number from 1 up satisfies it.
			this.valueNumberRangeHelper = new IntValueRangeHelper(0, IntValueRangeHelper.EntryType.Include, 0, IntValueRangeHelper.EntryType.Infinity);
		}
	}
}
