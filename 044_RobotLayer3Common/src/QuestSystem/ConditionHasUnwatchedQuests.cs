/*
 * Availability condition that passes when the quest list holds something the player has not seen
 * since the last recorded watch time. Each check reads the last watched date and the active quests
 * from the quest manager. The subscription re-runs the check on the manager's change callback.
 */
using Cyvinix.Core1.Common.Conditions;
using Lime;
using System;

namespace Robot.Layer3.Common.QuestSystem
{
    [TangerineMenuPath("Quests/")]
    [TangerineTooltip("Нужен для проверки, есть ли просмотренные квесты.\n" + "\n" +
                      "It is needed to check if there are viewed quests.")]
    public class ConditionHasUnwatchedQuests : AvailabilityConditionBase
    {
        public override void Subscribe(out IConditionSubscription subscription, Action onChanged, Cyvinix.Core1.Common.Utils.IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(
                out subscription,
                _ => { QuestManager.Instance.Subscribe(onChanged); },
                (out TimeSpan? leftTime, out int? increment) =>
                {
                    increment = default(int?);
                    leftTime = default(TimeSpan?);

                    DateTimeOffset? lastWatchedQuestDate = QuestManager.Instance.GetLastWatchedQuestDate();

                    // With no recorded watch date, everything counts as unseen, so the condition
                    // passes even when there are no active quests.
                    if (!lastWatchedQuestDate.HasValue)
                    {
                        return true;
                    }

                    foreach (var activeQuest in QuestManager.Instance.GetActiveQuests())
                    {
                        switch (activeQuest.State)
                        {
                            case QuestItem.QuestState.Purchasable:
                                // The comparison is strict: a quest that became available exactly
                                // at the last watched time does not count.
                                if (activeQuest.AvailableDate > lastWatchedQuestDate)
                                {
                                    return true;
                                }
                                break;
                            case QuestItem.QuestState.Available:
                                if (activeQuest.AvailableDate > lastWatchedQuestDate)
                                {
                                    return true;
                                }
                                break;
                            case QuestItem.QuestState.Finished:
                                // A finished quest passes whatever its date, and the scan ends at
                                // the first one found.
                                return true;
                        }
                    }

                    // Reached only when no purchasable or available quest is newer than the watch
                    // date and none is finished; quests in other states are ignored.
                    return false;
                },
                _ => { QuestManager.Instance.Unsubscribe(onChanged); }).Start();
        }
    }
}
