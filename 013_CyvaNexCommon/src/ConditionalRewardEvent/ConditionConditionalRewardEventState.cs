/*
 * An availability condition that passes when the tracked event's state, read from
 * ConditionalRewardEventManager, equals EventState. It is re-checked whenever the manager's
 * EventChanged fires for EventId, and the subscription is released on stop.
 */
using System;
using Yuzu;
using Lime;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;


namespace CyvaNex.Common.ConditionalRewardEvent
{
    /// <summary>
    /// Условие проходит, если статус ConditionalRewardEvent соответствует заданному
    /// The condition is passed if the ConditionalRewardEvent status matches the specified one
    /// </summary>
    [TangerineMenuPath("ConditionalRewardEvent/")]
    [TangerineTooltip("Условие проходит, если статус ConditionalRewardEvent соответствует заданному\nThe condition is passed if the ConditionalRewardEvent status matches the specified one")]
    public class ConditionConditionalRewardEventState : AvailabilityConditionBase
    {
        public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(out subscription,
                holder =>
                {
                    // With a null EventId no change subscription is made, so onChanged is not
                    // raised; the check below still runs with the null id.
                    if (EventId != null)
                    {
                        // The null-conditional call skips subscribing when the manager is not
                        // activated.
                        ConditionalRewardEventManager.Instance?.EventChanged.Subscribe(ref holder.Subscription, null, EventId, x => onChanged());
                    }
                },
                (out TimeSpan? time, out int? increment) =>
                {
                    increment = null;
                    // This condition gives no time or increment hints, only a pass or fail result.
                    time = null;
                    // A missing manager or unknown event makes the left side null, and a null
                    // compared with an enum value is false, so the condition fails.
                    return ConditionalRewardEventManager.Instance?.GetItem(EventId)?.State == EventState;
                },
                holder => { holder.Subscription?.Unsubscribe(); }
            ).Start();
        }

        private string eventId;
        /// <summary>
        /// Идентификатор отслеживаемого евента
        ///
        /// Tracked event ID
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Идентификатор отслеживаемого евента\n\nTracked event ID")]
        public string EventId
        {
            get => eventId;
            [Obsolete("Yuzu Only")] set => eventId = value;
        }

        /// <summary>
        /// Defaults to the enum's zero value when not set from data.
        /// </summary>
        private ConditionalRewardEventManager.ItemState eventState;
        /// <summary>
        /// Требуемое состояние евента
        /// 
        /// Required event state
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Требуемое состояние евента\n\nRequired event state")]
        public ConditionalRewardEventManager.ItemState EventState
        {
            get => eventState;
            [Obsolete("Yuzu Only")] set => eventState = value;
        }
    }
}
