/*
 * An availability condition that holds while the level of the play streak event item falls inside
 * a configured integer range. Subscribe ties the check to the play streak event manager's Changed
 * event, so the caller's callback fires and the level is checked again whenever the manager
 * reports a change. The range helper is created once in the constructor and kept for the object's
 * whole life, and deserialization fills it through LevelRange. IsForView chooses which item the
 * manager returns for each check.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using System;

namespace CyvaNex.Common.PlayStreakEvent
{
    [TangerineMenuPath("Play Streak Event/")]
    [TangerineTooltip("Состояние, зависящее от уровня.\n\n" +
                      "The condition that depends on the level.")]
    public class ConditionPlayStreakEventLevel : AvailabilityConditionBase
    {
        private readonly IntValueRangeHelper valueRangeHelper;

        /// <summary>
        /// The subscription gets three delegates (attach, evaluate, detach), is started at once and
        /// is handed back through the out parameter.
        /// </summary>
        public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(
                out subscription,
                subscriptionHolder =>
                {
                    // Storing the handle by ref in the holder lets the detach delegate reach the
                    // same subscription later.
                    PlayStreakEventManager.Instance.Changed.Subscribe(ref subscriptionHolder.Subscription, onChanged: onChanged);
                },
                (out TimeSpan? time, out int? increment) =>
                {
                    // The check reports no time or increment, so its result depends only on the
                    // current level.
                    increment = null;
                    time = null;
                    // The item is fetched again on every check, so a change to IsForView takes
                    // effect at the next evaluation.
                    return valueRangeHelper.Check(PlayStreakEventManager.Instance.GetItem(IsForView).Level);
                },
                holder =>
                {
                    holder.Subscription.Unsubscribe();
                }).Start();
        }

        [YuzuMember]
        [TangerineTooltip("Для указания диапазона целых чисел.\n\n" +
                          "For specifying a range of the integer numbers.")]
        [Obsolete("Yuzu Only")]
        public IntValueRangeHelper LevelRange
        {
            get { return valueRangeHelper; }
            [Obsolete("Yuzu only")]
            set { valueRangeHelper.SyncSetWith(value); }
        }

        [YuzuMember]
        [TangerineTooltip("Для того чтоб задать, где будет использоваться условие. Также его можно будет поменять через код.\n\n" +
                          "In order to set where the condition will be used. It can also be changed through the code.")]
        public bool IsForView { get; [Obsolete("Yuzu only")] set; } = true;

        public ConditionPlayStreakEventLevel()
        {
            valueRangeHelper = new IntValueRangeHelper();
        }
    }
}
