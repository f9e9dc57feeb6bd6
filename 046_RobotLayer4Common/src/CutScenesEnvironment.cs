/*
 * Decides which cutscene plays next and what happens when it finishes, drawing on the safe event,
 * the win-streak event, a cheat override and quest progress. Event state is cached in two flags by
 * FillState, which runs whenever either event manager or the shared Storage record changes; quest
 * state is read live from the quest manager. Pulling a source, looking up the path and the
 * immediate-launch check all walk the same priority order. Each returned source records its
 * outcome in OnFinished: event cutscenes mark themselves watched, appearance quest types are
 * consumed and purchased quests are finished.
 */
using System;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.SafeEventSystem;
using CyvaNex.Common.WinStreakEvent;
using static Robot.Layer3.Common.Activities.ActivityWorld;
using Robot.Layer3.Common.CutscenesSystem;
using Robot.Layer3.Common.QuestSystem;
using Yuzu;

namespace Robot.Layer4.Common
{
    public class CutScenesEnvironment : ICutSceneEnvironment
    {
        public enum Settings
        {
            SafeEventCutScenePath,
            WinStreakEventCutScenePath
        }

        /// <summary>
        /// Supplies the two event cutscene paths; if a path is missing, that event's cutscene is
        /// never offered.
        /// </summary>
        private readonly SettingsProvider<Settings> settings;
        /// <summary>
        /// Invoked after an appearance cutscene finishes, once its quest type has been consumed; it
        /// may be null.
        /// </summary>
        private readonly Action onAppearanceCutsceneFinished;

        private readonly ISubscription safeEventSubscription;
        private readonly ISubscription winStreakEventSubscription;
        private readonly ISubscription storageSubscription;

        /// <summary>
        /// Set only by FillState; both flags stay false until a subscribed source first reports a
        /// change, because the constructor never calls FillState.
        /// </summary>
        private bool safeEventCutSceneRequired;
        private bool winStreakEventCutSceneRequired;

        /// <summary>
        /// Change notifications come from the quest manager's subscribe and unsubscribe, not from
        /// the event subscriptions.
        /// </summary>
        SubscriptionHelper ICutSceneEnvironment.Changed => changed;
        private readonly SubscriptionHelper changed;

        public CutScenesEnvironment(SettingsProvider<Settings> settings, Action onAppearanceCutsceneFinished)
        {
            this.settings = settings;
            this.onAppearanceCutsceneFinished = onAppearanceCutsceneFinished;
            SafeEventManager.Instance.Changed.Subscribe(ref safeEventSubscription, null, FillState);
            WinStreakEventManager.Instance.Changed.Subscribe(ref winStreakEventSubscription, null, FillState);
            SharedStorage.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), _ => FillState());
            changed = new LegacySubscriptionHelper("CutScenesEnvironment", 8, QuestManager.Instance.Subscribe, QuestManager.Instance.Unsubscribe);
        }

        /// <summary>
        /// Both flags are cleared first so each recomputation starts fresh. A flag is set only when
        /// its path is configured, the event is in the right state and its cutscene has not been
        /// watched.
        /// </summary>
        private void FillState()
        {
            safeEventCutSceneRequired = false;
            winStreakEventCutSceneRequired = false;

            if (settings.GetValueOrDefault<string>(Settings.SafeEventCutScenePath) is not null)
            {
                SafeEventItem safeEvent = SafeEventManager.Instance.GetItem(true);

                // The safe event cutscene is wanted only while an item is in play: not when
                // the event is unavailable, or purchased and ready to be granted.
                if (
                    safeEvent.State != SafeEventManager.SafeEventState.Unavailable &&
                    safeEvent.State != SafeEventManager.SafeEventState.Purchased
                )
                {
                    safeEventCutSceneRequired = !SharedStorage.Instance.Get<Storage>().SafeEventCutSceneWatched;
                }
            }

            if (settings.GetValueOrDefault<string>(Settings.WinStreakEventCutScenePath) is not null)
            {
                WinStreakEventManager.Item winStreakEvent = WinStreakEventManager.Instance.GetItem(true);

                // Example: with MaxLevel 5, an Available item at level 5 whose cutscene is not
                // marked watched sets the flag; at level 4 it stays false.
                if (winStreakEvent.State == WinStreakEventManager.WinStreakState.Available && winStreakEvent.Level == winStreakEvent.Description.MaxLevel)
                {
                    winStreakEventCutSceneRequired = !SharedStorage.Instance.Get<Storage>().WinStreakEventCutSceneWatched;
                }
            }
        }

        /// <summary>
        /// Checks the same five sources as PullNextCutSceneSource, but trusts the event flags here
        /// without reading their paths again.
        /// </summary>
        bool ICutSceneEnvironment.HasNextCutSceneSource()
        {
            return 
                safeEventCutSceneRequired 
                || winStreakEventCutSceneRequired
                || Cheats.DesiredCutScene is not null
                || QuestManager.Instance.PeekForAppearanceWatchQuestType() is not null 
                || QuestManager.Instance.HasFirstPurchasedQuest();
        }

        /// <summary>
        /// Priority order is safe event, win streak, cheat, appearance quest, then first purchased
        /// quest; keep it in step with GetNextCutscenePath and
        /// IsNextCutsceneRequiresImmediateLaunch. Returns null when no source applies.
        /// </summary>
        ICutSceneSource ICutSceneEnvironment.PullNextCutSceneSource()
        {
            if (safeEventCutSceneRequired)
            {
                // The path is read again here; if it is null now, the next source is tried.
                var path = settings.GetValueOrDefault<string>(Settings.SafeEventCutScenePath);

                if (path is not null)
                {
                    return new SafeEventCutSceneSource(path);
                }
            }

            if (winStreakEventCutSceneRequired)
            {
                var path = settings.GetValueOrDefault<string>(Settings.WinStreakEventCutScenePath);

                if (path is not null)
                {
                    return new WinStreakEventCutSceneSource(path);
                }
            }

            if (Cheats.DesiredCutScene is not null)
            {
                // Finishing clears the cheat, so the same cutscene is not offered again.
                var cutSceneSource = new DummyCutSceneSource(Cheats.DesiredCutScene, () => Cheats.DesiredCutScene = null);
                return cutSceneSource;
            }

            // Peeking leaves the quest type in place; it is consumed only when
            // AppearanceCutSceneSource.OnFinished runs.
            var questType = QuestManager.Instance.PeekForAppearanceWatchQuestType();
            if (questType is not null)
            {
                return new AppearanceCutSceneSource(this, questType);
            }

            if (QuestManager.Instance.HasFirstPurchasedQuest())
            {
                return new PurchasedQuestCutSceneSource(QuestManager.Instance.GetFirstPurchasedQuest().Type);
            }
            
            return null;
        }

        /// <summary>
        /// Returns the Path of the source PullNextCutSceneSource would build, without creating that
        /// source.
        /// </summary>
        string ICutSceneEnvironment.GetNextCutscenePath()
        {
            if (safeEventCutSceneRequired)
            {
                var path = settings.GetValueOrDefault<string>(Settings.SafeEventCutScenePath);

                if (path is not null)
                {
                    return path;
                }
            }
            
            if (winStreakEventCutSceneRequired)
            {
                var path = settings.GetValueOrDefault<string>(Settings.WinStreakEventCutScenePath);

                if (path is not null)
                {
                    return path;
                }
            }

            if (Cheats.DesiredCutScene is not null)
            {
                return Cheats.DesiredCutScene;
            }
            
            var questType = QuestManager.Instance.PeekForAppearanceWatchQuestType();
            if (questType is not null)
            {
                return questType.AppearanceCutscenePath;
            }

            if (QuestManager.Instance.HasFirstPurchasedQuest())
            {
                return QuestManager.Instance.GetFirstPurchasedQuest().Type.CutscenePath;
            }
            
            return null;
        }

        /// <summary>
        /// Looks ahead to quests that are not ready yet: the first quest being purchased takes
        /// precedence over a potential appearance quest.
        /// </summary>
        string ICutSceneEnvironment.GetPotentialCutscenePath()
        {
            if (QuestManager.Instance.HasFirstPurchasingQuest())
            {
                return QuestManager.Instance.GetFirstPurchasingQuest().Type.CutscenePath;
            }

            var questType = QuestManager.Instance.PeekForPotentialAppearanceQuestType();
            if (questType is not null)
            {
                return questType.AppearanceCutscenePath;
            }

            return null;
        }

        /// <summary>
        /// Follows the pull order: event and cheat cutscenes give false, quest-based ones give
        /// true, and no source at all gives false.
        /// </summary>
        bool ICutSceneEnvironment.IsNextCutsceneRequiresImmediateLaunch()
        {
            if (safeEventCutSceneRequired)
            {
                var path = settings.GetValueOrDefault<string>(Settings.SafeEventCutScenePath);

                if (path is not null)
                {
                    return false;
                }
            }
            
            if (winStreakEventCutSceneRequired)
            {
                var path = settings.GetValueOrDefault<string>(Settings.WinStreakEventCutScenePath);

                if (path is not null)
                {
                    return false;
                }
            }

            if (Cheats.DesiredCutScene is not null)
            {
                return false;
            }
            
            var questType = QuestManager.Instance.PeekForAppearanceWatchQuestType();
            if (questType is not null)
            {
                return true;
            }

            if (QuestManager.Instance.HasFirstPurchasedQuest())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Plays a quest type's appearance cutscene; only OnFinished has an effect.
        /// </summary>
        private readonly struct AppearanceCutSceneSource : ICutSceneSource
        {
            private readonly CutScenesEnvironment environment;
            private readonly QuestType questType;

            public string Path => questType.AppearanceCutscenePath;

            public AppearanceCutSceneSource(CutScenesEnvironment environment, QuestType questType)
            {
                this.environment = environment;
                this.questType = questType;
            }

            public void OnAppeared()
            {
            }

            public void OnStarted()
            {
            }

            public void OnFinished()
            {
                // The quest type is consumed before the finished callback is invoked.
                QuestManager.Instance.ConsumeForAppearanceWatchQuestType(questType);
                environment.onAppearanceCutsceneFinished?.Invoke();
            }

            public void OnDisappeared(bool finished)
            {
            }
        }

        /// <summary>
        /// Plays a purchased quest's cutscene and finishes that quest when the cutscene ends.
        /// </summary>
        private readonly struct PurchasedQuestCutSceneSource : ICutSceneSource
        {
            private readonly QuestType questType;

            public string Path => questType.CutscenePath;

            public PurchasedQuestCutSceneSource(QuestType questType)
            {
                this.questType = questType;
            }

            public void OnAppeared()
            {
            }

            public void OnStarted()
            {
            }

            public void OnFinished()
            {
                QuestManager.Instance.FinishQuest(questType);
            }

            public void OnDisappeared(bool finished)
            {
            }
        }

        /// <summary>
        /// Marks the safe event cutscene watched in shared Storage when it finishes. The
        /// constructor's Storage subscription then reruns FillState, which leaves the flag false.
        /// </summary>
        private readonly struct SafeEventCutSceneSource : ICutSceneSource
        {
            public string Path { get; }

            public SafeEventCutSceneSource(string path)
            {
                Path = path;
            }

            public void OnAppeared()
            {
            }

            public void OnStarted()
            {
            }

            public void OnFinished()
            {
                AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.SafeEventCutSceneWatched = true, true);
            }

            public void OnDisappeared(bool finished)
            {
            }
        }

        /// <summary>
        /// Same as the safe event source, but for the win-streak watched flag.
        /// </summary>
        private readonly struct WinStreakEventCutSceneSource : ICutSceneSource
        {
            public string Path { get; }

            public WinStreakEventCutSceneSource(string path)
            {
                Path = path;
            }

            public void OnAppeared()
            {
            }

            public void OnStarted()
            {
            }

            public void OnFinished()
            {
                AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.WinStreakEventCutSceneWatched = true, true);
            }

            public void OnDisappeared(bool finished)
            {
            }
        }

        /// <summary>
        /// Plays any path and runs onDone when it finishes; it serves the cheat override.
        /// </summary>
        private readonly struct DummyCutSceneSource : ICutSceneSource
        {
            private readonly Action onDone;

            public string Path { get; }

            public DummyCutSceneSource(string path, Action onDone)
            {
                Path = path;
                this.onDone = onDone;
            }

            public void OnAppeared()
            {
            }

            public void OnStarted()
            {
            }

            public void OnFinished()
            {
                onDone?.Invoke();
            }

            public void OnDisappeared(bool finished)
            {
            }
        }

        /// <summary>
        /// Persisted shared record of which event cutscenes were watched; Clone copies both bools,
        /// giving an independent copy.
        /// </summary>
        private class Storage : IAsyncStorage2Member
        {
            [YuzuMember]
            public bool SafeEventCutSceneWatched;
            
            [YuzuMember]
            public bool WinStreakEventCutSceneWatched;

            public Storage()
            {
            }

            void IAsyncStorage2Member.OnChanged()
            {
            }

            IAsyncStorage2Member IAsyncStorage2Member.Clone()
            {
                var storage = (Storage) MemberwiseClone();
                return storage;
            }
        }
    }
}
