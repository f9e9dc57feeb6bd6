using System;
using System.Collections.Generic;
using System.Linq;
using SeldaNo;

namespace Quarenia.TelmeRia
{
    /// <summary>
    /// Singleton facade over the native support SDK. Call Initialize once before any other member,
    /// because Instance stays null until then.
    /// </summary>
    public class TelmeRiaManager
    {
        /// <summary>
        /// Tag used to register this module in the initializer.
        /// </summary>
        public static object QuareniaInitializerTag => typeof(TelmeRiaManager);

        /// <summary>
        /// Management class that makes easier the use of TelmeRia.
        /// It is a singleton, so it is accessible through <see cref="Instance"/>.
        /// </summary>
        public static TelmeRiaManager Instance { get; private set; }

        private readonly ITelmeRiaNativeService nativeService;
        private readonly TelmeRiaApplicationSettings applicationSettings;
        /// <summary>
        /// One entry per preset conversation topic. The array is read on every ShowHelp or
        /// ShowContactUs call and must not be null.
        /// </summary>
        private readonly TelmeRiaConversationSettings[] conversationsSettings;
        private readonly SupportDelegate supportDelegate;
        
        /// <summary>
        /// Notifies that a TelmeRia session has begun.
        /// </summary>
        public event Action SessionBegan;

        /// <summary>
        /// Notifies that a TelmeRia session has ended. Breadcrumbs are already cleared at this point.
        /// </summary>
        public event Action SessionEnded;

        /// <summary>
        /// Notifies that a new conversation has started.
        /// </summary>
        public event Action<string> NewConversationStarted;
        
        /// <summary>
        /// Notifies a specific conversation has been replied.
        /// </summary>
        public event Action<string> UserRepliedToConversation;

        /// <summary>
        /// Notifies the player has done a survey ("customer satisfaction", rating stars).
        /// </summary>
        public event Action<int, string> UserCompletedCustomerSatisfactionSurvey;

        /// <summary>
        /// Overriding this is quite useful to open a web browser with the URL provided.
        /// </summary>
        public event Func<string, bool> HandleTapOnAttachmentFile;

        /// <summary>
        /// Notifies a TelmeRia notification is received.
        /// </summary>
        public event Action<int> DidReceiveNotification;

        /// <summary>
        /// Notifies that the conversation has ended.
        /// </summary>
        public event Action ConversationEnded;

        /// <summary>
        /// Notifies whether the player has an active conversation.
        /// </summary>
        public event Action<bool> DidCheckIfConversationActive;

        /// <summary>
        /// Notifies about all the notifications the player has from TelmeRia.
        /// </summary>
        public event Action<int> DidReceiveUnreadMessagesCount;

        /// <summary>
        /// Handles URL actions, that is: the player has clicked on a link.
        /// As stated in the C# API:
        /// Delegate callback that will be invoked:
        /// - on tapping in-app support messages containing URL, before Telmeria tries to call the URL
        /// You could additionally use this as a hook to manually opening the URL
        /// Hooking up this delegate is optional. Telmeria handle URL actions if this is not hooked up
        /// For the v8 version, this is not called.
        /// </summary>
        public event Action<bool, string> UserDidClickOnActionWithTypeAndData;
        
        /// <summary>
        /// Notifies that the user identification has failed. This failure happened when logging in.
        /// </summary>
        public event Action AuthenticationFailed;

        /// <summary>
        /// Private constructor. Use <see cref="Initialize(ITelmeRiaNativeService, TelmeRiaApplicationSettings, TelmeRiaConversationSettings[])"/>.
        /// </summary>
        /// <param name="nativeService">See <see cref="TelmeRiaManager.nativeService"/>.</param>
        /// <param name="applicationSettings">See <see cref="TelmeRiaManager.applicationSettings"/>.</param>
        /// <param name="conversationsSettings">See <see cref="TelmeRiaManager.conversationsSettings"/>.</param>
        private TelmeRiaManager(ITelmeRiaNativeService nativeService, TelmeRiaApplicationSettings applicationSettings, TelmeRiaConversationSettings[] conversationsSettings)
        {
            this.nativeService = nativeService;
            this.applicationSettings = applicationSettings;
            this.conversationsSettings = conversationsSettings;
            
            // The delegate keeps a reference back to this instance, so the events below are raised
            // on the singleton.
            supportDelegate = new SupportDelegate(this);
        }

        /// <summary>
        /// Logs in the user.
        /// </summary>
        public void Login(string userId, string userName, string userEmail)
        {
            // The user is identified by id and email and authenticated with the app's secret
            // token. A token mismatch comes back through AuthenticationFailed.
            TelmeriaUser user = new TelmeriaUser.Builder(userId, userEmail)
                .SetName(userName)
                .SetAuthToken(applicationSettings.SecretAuthToken)
                .Build();

            TelmeriaCore.Login(user);
            // Asks for the unread count right after login so that DidReceiveUnreadMessagesCount
            // reflects the identified user.
            TelmeriaSupport.RequestUnreadMessagesCount(true);
        }

        /// <summary>
        /// Invokes the FAQs screen.
        /// </summary>
        /// <param name="metaData"> match your TelmeRia
        /// private player attributes e.g. PlayerID, Level, Persona, etc. keys except the values for
        /// those keys into
        /// an dictionary to add them as metadata to every new conversation. Leave null to ignore
        /// </param>
        public void ShowHelp(Dictionary<string, object> metaData, Dictionary<string, string[]> customIssueFields,
            List<string> tags, List<string> breadCrumbs)
        {
            // TryConstruct always returns true here, so this guard never stops the call. It also
            // leaves breadcrumbs as a side effect before the screen opens.
            if (!TryConstruct(metaData, customIssueFields, tags, breadCrumbs, out SeldaNoConfig helpConfig,
                out object uiParent)) return;

            TelmeriaSupport.ShowFAQs(uiParent, helpConfig);
        }

        /// <summary>
        /// Invokes a full-screen conversation screen.
        /// </summary>
        /// <param name="metaData">
        /// match your TelmeRia
        /// private player attributes e.g. PlayerID, Level, Persona, etc. keys except the values for
        /// those keys into
        /// an dictionary to add them as metadata to every new conversation. Leave null to ignore
        /// </param>
        public void ShowContactUs(Dictionary<string, object> metaData, Dictionary<string, string[]> customIssueFields,
            List<string> tags, List<string> breadCrumbs)
        {
            if (!TryConstruct(metaData, customIssueFields, tags, breadCrumbs, out SeldaNoConfig helpConfig,
                out object uiParent)) return;

            // Uses the same config as ShowHelp, so the contact screen also lists the preset flows.
            TelmeriaSupport.ShowConversation(uiParent, helpConfig);
        }
        
        /// <summary>
        /// Requests the count of unread messages.
        /// </summary>
        public void RequestUnreadMessagesCount()
        {
            TelmeriaSupport.RequestUnreadMessagesCount(true);
        }

        /// <summary>
        /// Creates the singleton instance and initializes the native SDK of TelmeRia.
        /// </summary>
        /// <param name="nativeService">See <see cref="TelmeRiaManager.nativeService"/>.</param>
        /// <param name="applicationSettings">See <see cref="TelmeRiaManager.applicationSettings"/>.</param>
        /// <param name="conversationsSettings">See <see cref="TelmeRiaManager.conversationsSettings"/>.</param>
        public static void Initialize(ITelmeRiaNativeService nativeService, TelmeRiaApplicationSettings applicationSettings, TelmeRiaConversationSettings[] conversationsSettings)
        {
            // A second call throws instead of reinstalling the SDK or replacing the delegate.
            if (Instance != null)
            {
                throw new InvalidOperationException("TelmeRiaManager already activated");
            }

            // Instance is set before the native install runs. If the install throws, Instance
            // stays set and a later Initialize call is rejected.
            Instance = new TelmeRiaManager(nativeService, applicationSettings, conversationsSettings);
            Instance.Initialize();
        }

        /// <summary>
        /// Initializes the native SDK of TelmeRia.
        /// </summary>
        private void Initialize()
        {
            TelmeriaInstallConfig installConfig = new TelmeriaInstallConfig.Builder()
                .SetEnableLogging(applicationSettings.IsLoggingEnabled)
                .SetEnableInboxPolling(applicationSettings.IsInboxPollingEnabled)
                .SetScreenOrientation(applicationSettings.ScreenOrientation)
                .SetEnableInAppNotifications(applicationSettings.IsInAppNotificationsEnabled)
                .Build();

            // The provider type must be set before Install. The delegate is attached last, so
            // callbacks that fire before that point are not forwarded.
            TelmeriaCore.Initialize(SeldaNoProviderType.Unity);
            TelmeriaCore.Install(applicationSettings.ApiKey, applicationSettings.Domain, applicationSettings.AppId, installConfig);
            TelmeriaSupport.SetDelegate(supportDelegate);
        }

        /// <summary>
        /// Tries to construct the TelmeRia configuration.
        /// </summary>
        /// <param name="metaData">Data for TelmeRia.</param>
        /// <param name="customIssueFields">Tags for TelmeRia.</param>
        /// <param name="tags">Tags for TelmeRia.</param>
        /// <param name="breadCrumbs">List of breadcrumbs for context about the player.</param>
        /// <param name="helpConfig">The configuration done.</param>
        /// <param name="uiParent">The parent object for the UI.</param>
        /// <returns>True when has succeeded.</returns>
        private bool TryConstruct(Dictionary<string, object> metaData,
            Dictionary<string, string[]> customIssueFields, List<string> tags, List<string> breadCrumbs,
            out SeldaNoConfig helpConfig, out object uiParent)
        {
            // Each flow carries its own full config, because the tags and prefill text differ per
            // topic while the caller's metadata and custom issue fields are shared.
            IList<Flow> flows = new List<Flow>();
            
            foreach (TelmeRiaConversationSettings conversationSetting in conversationsSettings)
            {
                // The preset tags come first, then the caller's tags, and duplicates are kept. For
                // example, {"bug"} plus ["vip","bug"] gives {"bug","vip","bug"}. A null tags list
                // throws here.
                string[] newTags = conversationSetting.Tags.Concat(tags).ToArray();
                
                TelmeriaSupportMetadata supportMetadata = new TelmeriaSupportMetadata(metaData, newTags);

                SeldaNoConfig.Builder builder = new SeldaNoConfig.Builder()
                    .SetShowConversationInfoScreen(true)
                    .SetCustomMetadata(supportMetadata);
                
                // The custom issue fields are appended before the prefill text; the native SDK
                // requires this order.
                builder = nativeService.AppendCustomIssueFields(builder, customIssueFields);
                    
                builder = builder.SetConversationPrefillText(conversationSetting.PrefillText);

                SeldaNoConfig config = builder.Build();

                flows.Add(new ConversationFlow(conversationSetting.Label, config));
            }

            // This top-level config drives the FAQ and contact screens. It has no metadata or
            // prefill text of its own, only the flows. Contact is always enabled so the flows are
            // reachable.
            SeldaNoConfig.Builder configBuilder = new SeldaNoConfig.Builder()
                .SetShowConversationInfoScreen(true)
                .SetEnableContactUs(HsEnableContactUs.Always);
                
            configBuilder = nativeService.AppendCustomIssueFields(configBuilder, customIssueFields);
                
            helpConfig = configBuilder.SetCustomContactUsFlows(flows).Build();

            // Breadcrumbs build up in the SDK until SessionEnded clears them, so opening a screen
            // twice in one session leaves them twice. A null list throws.
            foreach (string breadCrumb in breadCrumbs)
            {
                TelmeriaSupport.LeaveBreadCrumb(breadCrumb);
            }

            uiParent = nativeService.GetUIParent();

            return true;
        }
        
        /// <summary>
        /// The support delegate for TelmeRia callbacks.
        /// </summary>
        private class SupportDelegate : ISupportDelegate
        {
            private readonly TelmeRiaManager manager;
            
            /// <summary>
            /// Constructs a support delegate.
            /// </summary>
            /// <param name="manager">The manager.</param>
            public SupportDelegate(TelmeRiaManager manager)
            {
                this.manager = manager;
            }

            void ISupportDelegate.SessionBegan()
            {
                // Refreshes the unread count on both session begin and session end. The count is
                // delivered later through DidReceiveUnreadMessagesCount.
                TelmeriaSupport.RequestUnreadMessagesCount(true);
                manager.SessionBegan?.Invoke();
            }

            void ISupportDelegate.SessionEnded()
            {
                // Breadcrumbs are cleared before subscribers are notified, which is why the
                // SessionEnded event states they are already gone.
                TelmeriaSupport.ClearBreadCrumbs();
                TelmeriaSupport.RequestUnreadMessagesCount(true);
                manager.SessionEnded?.Invoke();
            }

            void ISupportDelegate.NewConversationStarted(string newConversationMessage)
            {
                manager.NewConversationStarted?.Invoke(newConversationMessage);
            }

            void ISupportDelegate.UserRepliedToConversation(string reply)
            {
                manager.UserRepliedToConversation?.Invoke(reply);
            }

            void ISupportDelegate.UserCompletedCustomerSatisfactionSurvey(int rating, string feedback)
            {
                manager.UserCompletedCustomerSatisfactionSurvey?.Invoke(rating, feedback);
            }

            bool ISupportDelegate.HandleTapOnAttachmentFile(string path)
            {
                // With no subscriber, this returns false so that the SDK handles the tap itself.
                // With several subscribers, only the last handler's result counts.
                return manager.HandleTapOnAttachmentFile?.Invoke(path) ?? false;
            }

            void ISupportDelegate.DidReceiveNotification(int newMessagesCount)
            {
                manager.DidReceiveNotification?.Invoke(newMessagesCount);
            }

            void ISupportDelegate.ConversationEnded()
            {
                manager.ConversationEnded?.Invoke();
            }

            void ISupportDelegate.DidCheckIfConversationActive(bool isActive)
            {
                manager.DidCheckIfConversationActive?.Invoke(isActive);
            }

            void ISupportDelegate.DidReceiveUnreadMessagesCount(int count)
            {
                manager.DidReceiveUnreadMessagesCount?.Invoke(count);
            }

            void ISupportDelegate.AuthenticationFailed(TelmeriaUser telmeRiaUser, AuthenticationFailureReason failureReason)
            {
                // The user and the failure reason are dropped, so subscribers only learn that
                // authentication failed.
                manager.AuthenticationFailed?.Invoke();
            }

            public void UserDidClickOnActionWithTypeAndData(TelmeriaActionType actionType, string data)
            {
                // The action type is reduced to a flag that is true only for RequestAppSupport;
                // every other type reports false.
                manager.UserDidClickOnActionWithTypeAndData?.Invoke(actionType == TelmeriaActionType.RequestAppSupport, data);
            }
        }
    }
}
