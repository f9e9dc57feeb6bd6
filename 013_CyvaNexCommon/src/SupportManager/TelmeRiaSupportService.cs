/*
 * Initialize must run before ShowHelp or ShowContactUs, because both read the environment and
 * description it stores. It builds the application and conversation settings from the settings
 * file and passes them with a native service to the platform initializer. It then hooks the unread
 * count, logs in now and on each user change, and only after that reports Available. Each show
 * call gathers fresh metadata, custom fields, tags and breadcrumbs from the environment, plus the
 * description entries whose conditions hold at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using CyvaNex.Common.Native;
using CyvaNex.Common.Quarenia;
using Quarenia.TelmeRia;

namespace CyvaNex.Common.SupportManager
{
    /// <summary>
    /// SupportManager service over TelmeRia: reads the TelmeRia settings file, initializes the SDK,
    /// logs the environment's user in and counts unread messages as notifications.
    /// </summary>
    public class TelmeRiaSupportService : SupportManager.IService
    {
        /// <summary>
        /// Keys of the settings file; Conversations is a list of objects with Label, Tags and PrefillText.
        /// </summary>
        private enum Settings
        {
            ApiKey,
            Domain,
            AppId,
            SecretAuthToken,
            IsLoggingEnabled,
            IsInboxPollingEnabled,
            IsInAppNotificationsEnabled,
            ScreenOrientation,
            Conversations
        }

        private readonly string settingsPath;
        private readonly SubscriptionHelper changed = new BasicSubscriptionHelper(nameof(TelmeRiaSupportService));
        private SupportManager.IEnvironment environment;
        private SupportDescription description;
        /// <summary>
        /// Keeps the UserChanged subscription made in Initialize, so Login runs again whenever the
        /// user changes.
        /// </summary>
        private ISubscription userSubscription;

        public SubscriptionHelper Changed => changed;
        /// <summary>
        /// Stays Unavailable until Initialize has logged in. NotificationsCount stays 0 until the
        /// SDK reports a count.
        /// </summary>
        public SupportManager.SupportState State { get; private set; } = SupportManager.SupportState.Unavailable;
        public int NotificationsCount { get; private set; }

        public TelmeRiaSupportService(string settingsPath)
        {
            this.settingsPath = settingsPath;
        }

        public void Initialize(SupportManager.IEnvironment environment, SupportDescription description)
        {
            this.environment = environment;
            this.description = description;

            var settings = new SettingsProvider<Settings>(settingsPath, PersistenceLibrary.ForSettings, true);
            var applicationSettings = new TelmeRiaApplicationSettings(
                settings.GetValue<string>(Settings.ApiKey),
                settings.GetValue<string>(Settings.Domain),
                settings.GetValue<string>(Settings.AppId),
                settings.GetValue<string>(Settings.SecretAuthToken),
                settings.GetValue<bool>(Settings.IsLoggingEnabled),
                settings.GetValue<bool>(Settings.IsInboxPollingEnabled),
                settings.GetValue<bool>(Settings.IsInAppNotificationsEnabled),
                settings.GetValue<int>(Settings.ScreenOrientation));
            // Each entry is read by indexer and cast directly. A missing Label, Tags or
            // PrefillText key, or a value of the wrong type, throws inside Initialize.
            var conversations = settings.GetValue<Dictionary<string, object>[]>(Settings.Conversations)
                .Select(c => new TelmeRiaConversationSettings(
                    (string)c["Label"],
                    ((IEnumerable<object>)c["Tags"]).Select(t => (string)t).ToArray(),
                    (string)c["PrefillText"]))
                .ToArray();

            QuareniaInitializer.Instance.UseTelmeria(NativeEnvironment.Instance.BuildTelmeRiaNativeService(), applicationSettings, conversations);

            // Each reported count replaces the previous one and fires Changed, so listeners read
            // NotificationsCount again.
            TelmeRiaManager.Instance.DidReceiveUnreadMessagesCount += count => {
                NotificationsCount = count;
                changed.Notify();
            };

            // Login is also called directly, so the current user is logged in now and not only
            // after the next UserChanged.
            environment.UserChanged.Subscribe(ref userSubscription, null, Login);
            Login();

            State = SupportManager.SupportState.Available;
            changed.Notify();
        }

        public void ShowHelp()
        {
            TelmeRiaManager.Instance.ShowHelp(BuildMetaData(), BuildCustomFields(), BuildTags(), BuildBreadcrumbs());
        }

        public void ShowContactUs()
        {
            TelmeRiaManager.Instance.ShowContactUs(BuildMetaData(), BuildCustomFields(), BuildTags(), BuildBreadcrumbs());
        }

        private void Login()
        {
            TelmeRiaManager.Instance.Login(environment.UserId, environment.UserName, environment.UserEmail);
        }

        /// <summary>
        /// The description's entries apply only while their availability conditions hold.
        /// </summary>
        private static IEnumerable<SupportCustomTagDescription> Available(List<SupportCustomTagDescription> entries)
        {
            // Where is deferred, so CheckImmediately runs when a Build method enumerates the
            // result and sees the conditions at that moment.
            return entries.Where(entry => entry.AvailabilityConditions.CheckImmediately());
        }

        private Dictionary<string, object> BuildMetaData()
        {
            var metaData = new Dictionary<string, object>();
            // The indexer is used rather than Add, so a repeated id overwrites the earlier value
            // instead of throwing.
            foreach (var (id, value) in environment.EnumerateMetaData())
                metaData[id] = value;
            return metaData;
        }

        private Dictionary<string, string[]> BuildCustomFields()
        {
            var fields = new Dictionary<string, string[]>();
            foreach (var (id, values) in environment.EnumerateCustomFields())
                fields[id] = values;
            // Description fields are written after the environment's, so a TagId equal to an
            // environment field id replaces that field. Each value becomes a two-element array of
            // "sl" and the field's Value.
            foreach (var field in Available(description.CustomFields))
                fields[field.TagId] = new[] { "sl", field.Value };
            return fields;
        }

        private List<string> BuildTags()
        {
            // Environment tags come first, then the ids of the available description tags.
            // Duplicates are kept.
            return environment.EnumerateTags().Concat(Available(description.CustomTags).Select(tag => tag.TagId)).ToList();
        }

        private List<string> BuildBreadcrumbs()
        {
            // Each available breadcrumb is formatted as "TagId: Value"; for example, tag level
            // with value 12 gives "level: 12". These follow the environment's own breadcrumbs.
            return environment.EnumerateBreadcrumbs().Concat(Available(description.CustomBreadcrumbs).Select(crumb => $"{crumb.TagId}: {crumb.Value}")).ToList();
        }
    }
}
