/*
 * Holds one process-wide manager that fans events out to registered consumers and switches them on
 * once license agreements are accepted and, when required, a user id is set. Both public setters
 * feed FillState, which recomputes the active flag and activates or deactivates every consumer on
 * a transition. On activation it also replays the events held in eventStash in queue order and
 * then clears the stash. Initialize must run before Instance is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quarenia.Analytics
{
    public partial class AnalyticsManager
    {
        public static object QuareniaInitializerTag => typeof(AnalyticsManager);

        public static AnalyticsManager Instance { get; private set; }

        public event Action LicenseAgreementsChanged;
        public event Action UserIdChanged;
        public bool LicenseAgreementsAccepted
        {
            get => licenseAgreementsAccepted;
            set
            {
                // The field is written before FillState runs so the recomputation sees the new
                // value; assigning the current value again triggers nothing.
                var changed = licenseAgreementsAccepted != value;
                licenseAgreementsAccepted = value;
                if (changed)
                {
                    FillState();
                    LicenseAgreementsChanged?.Invoke();
                }
            }
        }
        public string UserId
        {
            get => userId;
            set
            {
                if (userId != value)
                {
                    userId = value;
                    FillState();
                    UserIdChanged?.Invoke();
                }
            }
        }
        
        /// <summary>
        /// Each entry pairs an event with its tag array; FillState drains the queue when the
        /// manager becomes active.
        /// </summary>
        private readonly Queue<ValueTuple<AnalyticsEvent, string[]>> eventStash = new Queue<(AnalyticsEvent, string[])>();
        private readonly List<ValueTuple<IAnalyticsConsumer, string[]>> consumers = new List<(IAnalyticsConsumer, string[])>();
        private readonly Action<Action> invokeOnNextFrameAction;
        private readonly bool userIdRequired;
        private bool licenseAgreementsAccepted;
        private bool activated;
        private string userId;

        private AnalyticsManager(Action<Action> invokeOnNextFrameAction, bool userIdRequired)
        {
            this.invokeOnNextFrameAction = invokeOnNextFrameAction;
            this.userIdRequired = userIdRequired;
        }

        public void Register(IAnalyticsConsumer consumer, params string[] tags)
        {
            // Duplicates are found by reference equality against every registered consumer, so
            // registering the same instance twice throws.
            if (consumers.Any(item => item.Item1 == consumer))
            {
                throw new InvalidOperationException($"Consumer {consumer} already registered");
            }

            consumers.Add((consumer, tags));
            // Prepare always precedes Activate, and a consumer registered while the manager is
            // active is activated at once instead of waiting for the next transition.
            consumer.Prepare(invokeOnNextFrameAction);

            if (activated)
            {
                consumer.Activate();
            }
        }

        private void FillState()
        {
            // Example: with agreements accepted, userIdRequired true and UserId null, isActive is
            // false; setting UserId to any non-null string flips it to true.
            var isActive = licenseAgreementsAccepted && (!userIdRequired || UserId != null);
            if (activated == isActive)
            {
                return;
            }
            
            activated = isActive;
            
            if (activated)
            {
                foreach (var item in consumers)
                {
                    item.Item1.Activate();
                }
                
                foreach (var item in eventStash)
                {
                    TrackEvent(item.Item1, item.Item2);
                }
                eventStash.Clear();
            }
            else
            {
                foreach (var item in consumers)
                {
                    item.Item1.Deactivate();
                }
            }
        }

        public static void Initialize(Action<Action> invokeOnNextFrameAction, bool userIdRequired)
        {
            if (Instance != null)
            {
                throw new InvalidOperationException("AnalyticsManager already initialized");
            }

            Instance = new AnalyticsManager(invokeOnNextFrameAction, userIdRequired);
        }
    }
}
