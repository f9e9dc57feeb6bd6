/*
 * Availability condition that passes while the quest manager reports any purchasable quests,
 * re-evaluated whenever the manager invokes the subscribed callback. It reports no countdown or
 * increment.
 */
namespace Robot.Layer3.Common.QuestSystem
{
    using System;

    using Cyvinix.Core1.Common.Conditions;

    using Lime;

    [TangerineMenuPath("Quests/")]
    [TangerineTooltip("Нужен для проверки, есть ли не потребленные квесты.\n" + "\n" +
                      "It is needed to check if there are any quests that have not been consumed.")]
    public class ConditionHasPurchasableQuests : AvailabilityConditionBase
    {
        public override void Subscribe(
            out IConditionSubscription subscription,
            Action onChanged,
            Cyvinix.Core1.Common.Utils.IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(
                out subscription,
                _ => { QuestManager.Instance.Subscribe(onChanged); },
                (out TimeSpan? leftTime, out int? increment) =>
                {
                    increment = default(int?);
                    leftTime = default(TimeSpan?);

                    return QuestManager.Instance.HasPurchasableQuests();
                },
                _ => { QuestManager.Instance.Unsubscribe(onChanged); }).Start();
        }
    }
}
