/*
 * Singleton that decides whether the rate-us feature is available and which rating popup to show,
 * and records user answers and popup appearances. Answers and appearances are appended to a
 * storage member of the shared async storage, and a change there runs OnStorageChanged, which asks
 * the fill-state helper to refresh and raises DatesChanged. FillState, passed to that helper as
 * its callback, evaluates the three condition subscriptions into State and two private flags, then
 * raises Changed. As a rewards provider, it turns those flags into a native store review request
 * or a custom popup reward.
 */
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.PlatformInfo;
using Cyvinix.Core2.Common.RewardSystem;
using Quarenia.RateApp;
using System;
using System.Collections.Generic;
using System.Linq;
using Yuzu;
using Cyvinix.Core1.Common.Assets;

namespace CyvaNex.Common.RateUs
{
    public partial class RateUsManager : 
        IRewardsProvider
    {
        public enum AnswerType
        {
            Negative,
            Positive,
            Neutral,
        }

        public struct Answer
        {
            [YuzuMember]
            public string BuildVersion;
            [YuzuMember]
            public DateTimeOffset Date;
            [YuzuMember]
            public AnswerType Type;

            public Answer(string buildVersion, DateTimeOffset date, AnswerType type)
            {
                BuildVersion = buildVersion;
                Date = date;
                Type = type;
            }
        }

        public enum PopupType
        {
            Native,
            Custom,
        }

        public struct Appearance
        {
            [YuzuMember]
            public string BuildVersion;
            [YuzuMember]
            public DateTimeOffset Date;
            [YuzuMember]
            public PopupType Type;

            public Appearance(string buildVersion, DateTimeOffset date, PopupType type)
            {
                BuildVersion = buildVersion;
                Date = date;
                Type = type;
            }
        }

        /// <summary>
        /// Persisted record kept in the shared storage; Clone gives the clone its own copies of
        /// both lists, so edits to one instance's lists do not reach the other's.
        /// </summary>
        private class Storage :
            IAsyncStorage2Member
        {
            [YuzuMember]
            public List<Answer> Answers = new List<Answer>();
            [YuzuMember]
            public List<Appearance> Appearances = new List<Appearance>();

            void IAsyncStorage2Member.OnChanged() { }

            IAsyncStorage2Member IAsyncStorage2Member.Clone()
            {
                // MemberwiseClone would share the list references, so the next two lines replace
                // them; the elements are structs and are copied by value.
                var clone = (Storage)MemberwiseClone();
                clone.Answers = new List<Answer>(Answers);
                clone.Appearances = new List<Appearance>(Appearances);
                return clone;
            }
        }

        public enum RateUsState
        {
            Unavailable,
            Available,
        }

        /// <summary>
        /// Set only by Activate, which refuses a second activation.
        /// </summary>
        public static RateUsManager Instance { get; private set; }

        public readonly SubscriptionHelper Changed;
        public readonly SubscriptionHelper DatesChanged;

        private readonly string descriptionPath;
        private readonly int rewardSystemPriority;
        private readonly FillStateHelper fillStateHelper;

        private RateUsDescription description;

        private ISubscription storageSubscription;
        private IConditionsSubscription availabilitySubscription;
        private IConditionsSubscription customPopupSubscription;
        private IConditionsSubscription nativePopupSubscription;
        private bool customPopupRequired;
        private bool nativePopupRequired;

        public RateUsState State { get; private set; }

        private RateUsManager(string descriptionPath, int rewardSystemPriority)
        {
            this.descriptionPath = descriptionPath;
            this.rewardSystemPriority = rewardSystemPriority;
            Changed = new BasicSubscriptionHelper(nameof(RateUsManager));
            DatesChanged = new BasicSubscriptionHelper(nameof(DatesChanged) + '@' + nameof(RateUsManager));

            // FillState is handed over as the callback the helper runs when it refreshes the
            // state.
            fillStateHelper = new FillStateHelper(
                false,
                true,
                false,
                FillState
            );
        }

        public void OpenStorePage()
        {
            RateAppManager.Instance.OpenStorePage();
        }

        public void LogEvaluationAnswer(AnswerType answerType)
        {
            // Each answer is stamped with the current time and build version; the version is null
            // when no platform info manager exists.
            AsyncStorage2<SharedStorage>.Change<Storage>(
                (ref Storage storage) => storage.Answers.Add(new Answer(
                    PlatformInfoManager.Instance?.BuildVersion,
                    TimeManager.Instance.Now,
                    answerType)),
                true
            );
        }

        public IEnumerable<Answer> EnumerateLoggedAnswers()
        {
            // Returns the stored list itself, not a copy, so callers should not cast it back and
            // modify it.
            return AsyncStorage2<SharedStorage>.Instance.Get<Storage>().Answers;
        }

        /// <summary>
        /// Filters by popup type and, if requested, by build version. Example: stored native
        /// appearances from builds "1.2" and "1.3", current build "1.3": false yields both dates,
        /// true yields only the "1.3" date.
        /// </summary>
        public IEnumerable<DateTimeOffset> EnumeratePopupAppearanceDates(PopupType popupType, bool currentVersionOnly)
        {
            var buildVersion = PlatformInfoManager.Instance?.BuildVersion;
            // The build version is captured when the method is called, but the filter runs lazily
            // when the result is enumerated.
            return AsyncStorage2<SharedStorage>.Instance
                .Get<Storage>()
                .Appearances
                .Where(appearance => appearance.Type == popupType
                    && (!currentVersionOnly || appearance.BuildVersion == buildVersion))
                .Select(appearance => appearance.Date);
        }

        private void FillState(bool animated)
        {
            // State and both flags are updated before Changed fires, so listeners always read a
            // consistent snapshot.
            State = availabilitySubscription.Check() ? RateUsState.Available : RateUsState.Unavailable;
            customPopupRequired = customPopupSubscription.Check();
            nativePopupRequired = nativePopupSubscription.Check();

            Changed.Notify();
        }

        private void LogPopupAppeared(PopupType popupType)
        {
            AsyncStorage2<SharedStorage>.Change<Storage>(
                (ref Storage storage) => storage.Appearances.Add(new Appearance(
                    PlatformInfoManager.Instance?.BuildVersion,
                    TimeManager.Instance.Now,
                    popupType)),
                true
            );
        }

        private void OnStorageChanged(Type type)
        {
            fillStateHelper.ModelChanged(null, false);
            DatesChanged?.Notify();
        }

        /// <summary>
        /// Native takes priority. When both flags are set and the consumer id is null, the native
        /// review is requested and logged, and null is returned. The custom popup is offered only
        /// if the native one is not required or the caller asks for the custom consumer id.
        /// </summary>
        Reward IRewardsProvider.ConsumeReward(Type rewardConsumerId, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
        {
            if (State == RateUsState.Unavailable) return null;
            if (nativePopupRequired
                && (rewardConsumerId == typeof(RateUsNativeConsumerId) || rewardConsumerId == null)
            ) {
                // The native request yields no Reward object, so its appearance is logged here at
                // once, unlike the custom popup.
                RateAppManager.Instance.RequestReviewPopup();
                LogPopupAppeared(PopupType.Native);
                return null;
            }
            if (customPopupRequired
                && (rewardConsumerId == typeof(RateUsCustomConsumerId) || rewardConsumerId == null)
            ) {
                return new CustomPopupRewardImpl(this);
            }
            return null;
        }

        Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerId, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward)
        {
            // native popup not support concurrency
            return null;
        }

        /// <summary>
        /// Reward wrapping the custom popup; its appearance is logged only once the reward is
        /// applied, not when ConsumeReward creates it.
        /// </summary>
        public class CustomPopupRewardImpl : Reward
        {
            private readonly RateUsManager manager;

            public CustomPopupRewardImpl(RateUsManager manager) : base(null)
            {
                this.manager = manager;
            }

            protected override void OnApplied()
            {
                manager.LogPopupAppeared(PopupType.Custom);
            }

            public override Fragment CreatePresenter()
            {
                // Loads the fragment synchronously from the description's path, so the manager's
                // description must be set by this point.
                return AssetsManager.Instance.GetSimpleSync<Fragment>(manager.description.CustomPopupFragmentPath, AssetsManager.PreloadAssetsType.None).Value;
            }
        }

        public static void Activate(string descriptionPath, int rewardSystemPriority)
        {
            if (Instance != null) {
                throw new InvalidOperationException(nameof(RateUsManager) + " already activated");
            }
            // Instance is assigned before Initialize runs, so code reached from Initialize can
            // already use the singleton.
            Instance = new RateUsManager(descriptionPath, rewardSystemPriority);
            Instance.Initialize();
        }

        /// <summary>
        /// Marker types compared against rewardConsumerId in ConsumeReward to ask for one specific
        /// popup kind.
        /// </summary>
        public class RateUsNativeConsumerId : IRewardConsumerId { }
        public class RateUsCustomConsumerId : IRewardConsumerId { }
    }
}
