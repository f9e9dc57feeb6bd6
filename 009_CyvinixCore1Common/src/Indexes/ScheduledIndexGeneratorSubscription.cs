/*
 * Polls an index through a task added to root's task list while subscribed, and raises onChanged
 * whenever the value differs from the cached one. After each check it waits in session real time
 * for a duration taken from the index delegate's leftTime, else onGetWaitTime, else zero. A change
 * signal from the callback handed to onSubscribe forces a check on the next tick regardless of
 * that wait. OnSubscribe seeds the cache from the current index, and OnUnsubscribe removes the
 * task, stopping the polling.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.Indexes
{
    public class ScheduledIndexGeneratorSubscription : NaiveIndexGeneratorSubscription
    {
        private readonly Action<NestedSubscriptionHolder, Action> onSubscribe;
        private readonly Action<NestedSubscriptionHolder, Action> onUnsubscribe;
        private readonly OnGetIndexDelegate onGetIndex;
        private readonly Action onChanged;
        private readonly Node root;
        private readonly Func<double?> onGetWaitTime;

        private long? cachedValue;
        private bool hasChanges;
        private Task scheduledRoutine;

        public ScheduledIndexGeneratorSubscription(out IIndexGeneratorSubscription indexGeneratorSubscription,
            Node root, Action onChanged, OnGetIndexDelegate onGetIndex, Func<double?> onGetWaitTime = null,
            Action<NestedSubscriptionHolder, Action> onSubscribe = null,
            Action<NestedSubscriptionHolder, Action> onUnsubscribe = null) : base(out indexGeneratorSubscription)
        {
            // Overwrites whatever the base constructor stored, so the caller receives this
            // instance.
            indexGeneratorSubscription = this;
            this.root = root;
            this.onGetIndex = onGetIndex;
            this.onGetWaitTime = onGetWaitTime;
            this.onChanged = onChanged;
            this.onSubscribe = onSubscribe;
            this.onUnsubscribe = onUnsubscribe;
        }

        protected override long? OnGetIndex(out TimeSpan? leftTime)
        {
            leftTime = null;
            return onGetIndex.Invoke(out leftTime);
        }

        protected override void OnSubscribe(NestedSubscriptionHolder nestedSubscriptionHolder)
        {
            scheduledRoutine = new Task(CheckingRoutine());
            root.Tasks.Add(scheduledRoutine);

            cachedValue = OnGetIndex(out _);

            // The same method is later passed to onUnsubscribe. Each method-group conversion
            // creates a new delegate, but delegates with the same target and method compare equal,
            // so the caller can remove what it added.
            onSubscribe?.Invoke(nestedSubscriptionHolder, OnChangesAppeared);
        }

        protected override void OnUnsubscribe(NestedSubscriptionHolder nestedSubscriptionHolder)
        {
            // Removing the task stops polling. cachedValue is kept and will be reseeded on the
            // next subscribe.
            root.Tasks.Remove(scheduledRoutine);

            onUnsubscribe?.Invoke(nestedSubscriptionHolder, OnChangesAppeared);
        }

        private void OnChangesAppeared()
        {
            hasChanges = true;
        }

        private IEnumerator<object> CheckingRoutine()
        {
            const double noTime = 0;
            var suppressingTilTime = noTime;

            while (true)
            {
                // The deadline starts at zero, so the first pass always checks. For example, a
                // leftTime of 2 s read at time 10 skips passes until 12 unless hasChanges was set.
                if (suppressingTilTime > noTime && TimeManager.Instance.SessionRealTime < suppressingTilTime && !hasChanges)
                {
                    yield return null;
                    continue;
                }

                // The flag is cleared before reading, so a change signalled during this check is
                // still honored next pass.
                hasChanges = false;

                var newValue = GetIndex(out var leftTime);

                if (cachedValue != newValue)
                {
                    cachedValue = newValue;
                    onChanged?.Invoke();
                }

                // The first non-null source wins. A wait of zero means checking again on the next
                // tick; for example, a null leftTime and an onGetWaitTime of 0.5 give a 0.5 s
                // wait.
                double waitTime = leftTime?.TotalSeconds ?? onGetWaitTime?.Invoke() ?? 0d;
                suppressingTilTime = TimeManager.Instance.SessionRealTime + waitTime;

                yield return null;
            }
        }
    }
}
