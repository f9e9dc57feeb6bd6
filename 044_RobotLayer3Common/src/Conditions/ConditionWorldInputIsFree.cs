/*
 * An availability condition that passes while ActivityWorld.WorldInputLock is not locked.
 * Subscribing starts a subscription built from three local callbacks: one hooks onChanged to
 * WorldInputLockChanged, one reports the lock state with no time or increment, and one
 * unsubscribes on dispose.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.Activities;
using Yuzu;

namespace Robot.Layer3.Common.Conditions
{
    [TangerineMenuPath("Robot/")]
    [TangerineTooltip("Условие проходит, когда управление над миром находится у игрока,\nа не перехвачено какой-либо системой, например, катсценой\nThe condition passes when the player controls the world,\nand is not intercepted by any system, for example, a cutscene")]
    public class ConditionWorldInputIsFree : AvailabilityConditionBase
    {
        public override void Subscribe(out IConditionSubscription subscription, Action onChanged, Cyvinix.Core1.Common.Utils.IContextSeeker contextSeeker = null)
        {
            new DelegatableNaiveConditionSubscription(out subscription, OnSubscribe, OnCheck, OnDispose).Start();

            void OnSubscribe(NestedSubscriptionHolder holder) =>
                ActivityWorld.WorldInputLockChanged?.Subscribe(ref holder.Subscription, onChanged: onChanged);

            bool OnCheck(out TimeSpan? time, out int? increment)
            {
                increment = null;
                time = null;
                return !ActivityWorld.WorldInputLock.IsLocked();
            }

            void OnDispose(NestedSubscriptionHolder holder) => holder.Subscription?.Unsubscribe();
        }
    }
}
