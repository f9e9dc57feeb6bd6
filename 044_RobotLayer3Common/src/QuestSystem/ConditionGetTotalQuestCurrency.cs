/*
 * Availability condition that passes while the quest manager's total quest currency lies in a
 * configurable range. It also reports how much the total grew since the previous check. The
 * baseline for that growth is instance state: it is captured when the subscription starts and
 * moved forward by each check.
 */
namespace Robot.Layer3.Common.QuestSystem
{
    using System;

    using Cyvinix.Core1.Common.Conditions;
    using Cyvinix.Core1.Common.Utils;

    using Lime;

    using Yuzu;

    [TangerineMenuPath("Quests/")]
    public class ConditionGetTotalQuestCurrency : AvailabilityConditionBase
    {
	    [YuzuMember]
		[Obsolete("Yuzu Only")]
        public IntValueRangeHelper TotalQuestCurrencyRange
        {
            get { return this.valueNumberRangeHelper; }
            [Obsolete("Yuzu only")]
            set { this.valueNumberRangeHelper.SyncSetWith(value); }
        }
        
        private readonly IntValueRangeHelper valueNumberRangeHelper;

        /// <summary>
        /// Currency total seen at subscribe or at the last check, used as the baseline for the
        /// reported increment.
        /// </summary>
        private int previousTotalQuestCurrency;

        public override void Subscribe(
            out IConditionSubscription subscription,
            Action onChanged,
            IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(
                out subscription,
                _ =>
                {
                    // Capturing the baseline before registering the callback means the first check
                    // reports only growth after this point.
                    this.previousTotalQuestCurrency = QuestManager.Instance.TotalQuestCurrency;
                    QuestManager.Instance.Subscribe(onChanged);
                }, (out TimeSpan? time, out int? increment) =>
                {
                    increment = null;
                    time = null;

                    var value = QuestManager.Instance.TotalQuestCurrency;

                    // Clamping the baseline down to the current value turns a drop into a new
                    // baseline with no increment. For example, baseline 15 and value 8 give a
                    // baseline of 8 and nothing reported.
                    this.previousTotalQuestCurrency = Math.Min(this.previousTotalQuestCurrency, value);

                    if (this.previousTotalQuestCurrency != value)
                    {
                        // Growth from baseline 10 to value 15 reports an increment of 5 and moves
                        // the baseline to 15, so the same gain is not reported twice.
                        increment = Math.Max(value - this.previousTotalQuestCurrency, 0);
                        this.previousTotalQuestCurrency = value;
                    }

                    return this.valueNumberRangeHelper.Check(value);
                }, _ => { QuestManager.Instance.Unsubscribe(onChanged); }).Start();
        }

		public ConditionGetTotalQuestCurrency()
		{
			// The lower bound includes 0 and the upper bound is open, so the two ends of the range
			// are treated differently.
			this.valueNumberRangeHelper = new IntValueRangeHelper(0, IntValueRangeHelper.EntryType.Include, 0, IntValueRangeHelper.EntryType.Infinity);
		}
	}
}
