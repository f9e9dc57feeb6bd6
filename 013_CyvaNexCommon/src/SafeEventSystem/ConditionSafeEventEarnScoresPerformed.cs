/*
 * Provides an editor-selectable availability condition that is true only while a SafeEventManager
 * exists and its IsEarnScoresHandled flag is still false. Subscribing starts a naive subscription
 * that re-evaluates the condition each time the manager's Changed event fires.
 */
extern alias YuzuToYuzuHelpers;
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using CyvaNex.Common.InAppPurchase;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using YuzuToYuzuHelpers::Yuzu;

namespace CyvaNex.Common.SafeEventSystem
{
    [TangerineMenuPath("Safe Event/")]
    [TangerineTooltip(
@"Условие происходит, если была попытка добавить очков в копилку (например, через вручение награды за сложность)
и не было потребления при в ходе в матч3 (например, в ActivityMatch3.OnStarted()).

True if there was an attempt to add points to SafeEvent (for example, from rewarding for level difficulty)
and there was no consumption during the Match3Game (for example, in ActivityMatch3.OnStarted()).")]
    public class ConditionSafeEventEarnScoresPerformed : AvailabilityConditionBase
    {
        public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(
                out subscription,
                holder => SafeEventManager.Instance?.Changed.Subscribe(ref holder.Subscription, onChanged: onChanged),
                (out TimeSpan? leftTime, out int? increment) =>
                {
                    // The condition has no timer or counter, so both out values are always null.
                    increment = null;
                    leftTime = null;
                    var instance = SafeEventManager.Instance;
                    // A missing manager counts as false, so the condition never holds before the
                    // manager exists.
                    return instance != null && instance.IsEarnScoresHandled == false;
                },
                holder => holder.Subscription.Unsubscribe()
                ).Start();
        }
    }
}
