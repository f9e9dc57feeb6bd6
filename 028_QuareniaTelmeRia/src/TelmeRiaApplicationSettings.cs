namespace Quarenia.TelmeRia
{
    /// <summary>
    /// Application settings for TelmeRia. All obtained from TelmeRia.
    /// </summary>
    public readonly struct TelmeRiaApplicationSettings
    {
        /// <summary>
        /// Your API key. Found in your TelmeRia admin panel.
        /// </summary>
        public readonly string ApiKey;

        /// <summary>
        /// Your domain. Found in your TelmeRia admin panel.
        /// </summary>
        public readonly string Domain;

        /// <summary>
        /// Your app id. Found in your TelmeRia admin panel.
        /// </summary>
        public readonly string AppId;

        /// <summary>
        /// The secret auth token for identified login. 
        /// Retrieved from your TelmeRia account, in Settings > Apps > select your app > Security tab
        /// </summary>
        public readonly string SecretAuthToken;

        /// <summary>
        /// Set to "true" when developing, automatically disable it when releasing.
        /// </summary>
        public readonly bool IsLoggingEnabled;

        /// <summary>
        /// "true" will mean the native SDK will continuously check for new messages when you start a session.
        /// "false" will mean the native SDK will only check for new messages when you call RequestUnreadMessagesCount function.
        /// </summary>
        public readonly bool IsInboxPollingEnabled;

        /// <summary>
        /// "true" will mean the native SDK will automatically show a notification when a new message arrives.
        /// For iOS, see https://developers.telmeria.com/ios/push-notifications/#push-notification-prerequisites
        /// for how to integrate notifications correctly.
        /// </summary>
        public readonly bool IsInAppNotificationsEnabled;

        /// <summary>
        /// Setting screen orientation seems to have no effect on iOS.
        /// </summary>
        public readonly int ScreenOrientation;

        /// <summary>
        /// Constructs the TelmeRia application settings.
        /// </summary>
        /// <param name="apiKey">From TelmeRia. See <see cref="ApiKey"/>.</param>
        /// <param name="domain">From TelmeRia. See <see cref="Domain"/>.</param>
        /// <param name="appId">From TelmeRia. See <see cref="AppId"/>.</param>
        /// <param name="secretAuthToken">From TelmeRia. See <see cref="SecretAuthToken"/>.</param>
        /// <param name="isLoggingEnabled">See <see cref="IsLoggingEnabled"/>.</param>
        /// <param name="isInboxPollingEnabled">See <see cref="IsInboxPollingEnabled"/>.</param>
        /// <param name="isInAppNotificationsEnabled">See <see cref="IsInAppNotificationsEnabled"/>.</param>
        /// <param name="screenOrientation">See <see cref="ScreenOrientation"/>.</param>
        public TelmeRiaApplicationSettings(string apiKey, string domain, string appId, string secretAuthToken, bool isLoggingEnabled, bool isInboxPollingEnabled, bool isInAppNotificationsEnabled, int screenOrientation)
        {
            // Every field is copied as given, with no check. A null or empty key, domain or app id
            // reaches TelmeriaCore.Install unchanged when the manager initializes.
            ApiKey = apiKey;
            Domain = domain;
            AppId = appId;
            // SecretAuthToken is sent as the auth token on every Login, so it must match the token
            // set for the app in the support console or identified login fails and
            // AuthenticationFailed is raised.
            SecretAuthToken = secretAuthToken;
            IsLoggingEnabled = isLoggingEnabled;
            // With polling off, unread counts arrive only when RequestUnreadMessagesCount is
            // called. The manager calls it on login, on session begin and on session end.
            IsInboxPollingEnabled = isInboxPollingEnabled;
            IsInAppNotificationsEnabled = isInAppNotificationsEnabled;
            // Passed untouched to SetScreenOrientation, so the number must be one the native SDK
            // accepts. No range is enforced here.
            ScreenOrientation = screenOrientation;
        }
    }
}
