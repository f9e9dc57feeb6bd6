/*
 * Holds install-time options built through a nested fluent Builder. Each setter stores one value
 * and returns the builder. Build passes all values positionally to the private constructor, whose
 * fields the Get methods return. The Builder supplies the starting values, so its initializers are
 * the effective defaults of any built config.
 */
using System.Collections.Generic;

namespace SeldaNo
{
	public class TelmeriaInstallConfig
	{
		bool enableDefaultFallbackLanguage;
		bool enableInAppNotifications;
		bool disableEntryExitAnimations;
		bool enableInboxPolling;
		bool enableLogging;
		/// <summary>
		/// The constructor always overwrites this initializer, so the builder's own default is the
		/// one that counts.
		/// </summary>
		HsAddFAQsToDeviceSearch addFAQsToDeviceSearch = HsAddFAQsToDeviceSearch.Never;
		Dictionary<string, object> extras;
		int notificationIcon;
		int largeNotificationIcon;
		int notificationSound;
		string fontPath;
		int screenOrientation;
		string supportNotificationChannelId;
		string campaignsNotificationChannelId;
		bool disableErrorReporting;

        /// <summary>
        /// Builder state is separate from each built config: calling Build again after more setters
        /// yields a new config, while earlier configs keep their values, except that they share any
        /// extras dictionary.
        /// </summary>
        public class Builder
        {
	        /// <summary>
	        /// Fallback language, in-app notifications and inbox polling start enabled, while the
	        /// animation-disable, logging and error-reporting-disable flags start false.
	        /// </summary>
	        bool enableDefaultFallbackLanguage = true;
            bool enableInAppNotifications = true;
	        bool disableEntryExitAnimations;
	        bool enableInboxPolling = true;
            bool enableLogging;
	        HsAddFAQsToDeviceSearch addFAQsToDeviceSearch = HsAddFAQsToDeviceSearch.Never;
            /// <summary>
            /// Left null when SetExtraConfig is never called, so GetExtraConfig can return null.
            /// </summary>
            Dictionary<string, object> extras;
            /// <summary>
            /// The icon and sound values stay 0 unless set.
            /// </summary>
            int notificationIcon;
            int largeNotificationIcon;
            int notificationSound;
            string fontPath;
	        /// <summary>
	        /// -1 is the starting orientation; any int the caller sets is passed on unchanged.
	        /// </summary>
	        int screenOrientation = -1;
	        string supportNotificationChannelId;
	        string campaignsNotificationChannelId;
	        bool disableErrorReporting;

	        /// <summary>
	        /// Each setter overwrites the previous value, so the last call before Build wins.
	        /// </summary>
	        public Builder SetEnableDefaultFallbackLanguage(bool enableDefaultFallbackLanguage)
            {
                this.enableDefaultFallbackLanguage = enableDefaultFallbackLanguage;
                return this;
            }

            public Builder SetEnableInAppNotifications(bool enableInAppNotifications)
            {
                this.enableInAppNotifications = enableInAppNotifications;
                return this;
            }

            public Builder SetDisableEntryExitAnimations(bool disableEntryExitAnimations)
            {
                this.disableEntryExitAnimations = disableEntryExitAnimations;
                return this;
            }

            public Builder SetEnableInboxPolling(bool enableInboxPolling)
            {
                this.enableInboxPolling = enableInboxPolling;
                return this;
            }

            public Builder SetEnableLogging(bool enableLogging)
            {
                this.enableLogging = enableLogging;
                return this;
            }

            public Builder SetAddFaqsToDeviceSearch(HsAddFAQsToDeviceSearch addFAQsToDeviceSearch)
            {
                this.addFAQsToDeviceSearch = addFAQsToDeviceSearch;
                return this;
            }
            
            /// <summary>
            /// Stores the caller's dictionary by reference and replaces any earlier one.
            /// </summary>
            public Builder SetExtraConfig(Dictionary<string, object> extras)
            {
                this.extras = extras;
                return this;
            }

            /// <summary>
            /// Stored as a plain int without any check.
            /// </summary>
            public Builder SetNotificationIcon(int notificationIcon)
            {
                this.notificationIcon = notificationIcon;
                return this;
            }

            public Builder SetLargeNotificationIcon(int largeNotificationIcon)
            {
                this.largeNotificationIcon = largeNotificationIcon;
                return this;
            }

            public Builder SetNotificationSound(int notificationSound)
            {
                this.notificationSound = notificationSound;
                return this;
            }

            /// <summary>
            /// The path string is stored unchecked; passing null leaves fontPath null.
            /// </summary>
            public Builder SetFontPath(string fontPath)
            {
                this.fontPath = fontPath;
                return this;
            }

            public Builder SetScreenOrientation(int screenOrientation)
            {
                this.screenOrientation = screenOrientation;
                return this;
            }

	        public Builder SetSupportNotificationChannelId(string supportNotificationChannelId)
            {
	            this.supportNotificationChannelId = supportNotificationChannelId;
                return this;
            }

	        public Builder SetCampaignsNotificationChannelId(string campaignsNotificationChannelId)
            {
                this.campaignsNotificationChannelId = campaignsNotificationChannelId;
	            return this;
            }

	        /// <summary>
	        /// The parameter is stored directly in the disable flag, so passing true disables error
	        /// reporting despite the parameter name.
	        /// </summary>
	        public Builder SetDisableErrorReporting(bool errorReporting)
	        {
		        disableErrorReporting = errorReporting;
		        return this;
	        }

            /// <summary>
            /// Arguments follow the constructor's parameter order. The first five are bools and the
            /// three icon and sound values are ints, so a misordered field still compiles and
            /// silently swaps settings.
            /// </summary>
            public TelmeriaInstallConfig Build()
            {
                return new TelmeriaInstallConfig(
                    this.enableDefaultFallbackLanguage,
                    this.enableInAppNotifications,
                    this.disableEntryExitAnimations,                 
                    this.enableInboxPolling,
                    this.enableLogging,
                    this.addFAQsToDeviceSearch,
                    this.extras,
                    this.notificationIcon,
                    this.largeNotificationIcon,
                    this.notificationSound,
                    this.fontPath,
                    this.screenOrientation,
                    this.supportNotificationChannelId,
                    this.campaignsNotificationChannelId,
                    this.disableErrorReporting
                );
            }
        }

        /// <summary>
        /// Private but reachable from the nested Builder; values are copied without validation.
        /// </summary>
        private TelmeriaInstallConfig(bool enableDefaultFallbackLanguage, 
                                       bool enableInAppNotifications, 
                                       bool disableEntryExitAnimations, 
                                       bool enableInboxPolling, 
                                       bool enableLogging,
                                       HsAddFAQsToDeviceSearch addFAQsToDeviceSearch, 
                                       Dictionary<string, object> extras,
                                       int notificationIcon, 
                                       int largeNotificationIcon, 
                                       int notificationSound, 
                                       string fontPath,
                                       int screenOrientation,
                                       string supportNotificationChannelId,
                                       string campaignsNotificationChannelId,
                                       bool disableErrorReporting)
        {
            this.enableDefaultFallbackLanguage = enableDefaultFallbackLanguage;
            this.enableInAppNotifications = enableInAppNotifications;
            this.disableEntryExitAnimations = disableEntryExitAnimations;
            this.enableInboxPolling = enableInboxPolling;
            this.enableLogging = enableLogging;
            this.addFAQsToDeviceSearch = addFAQsToDeviceSearch;
            this.extras = extras;
            this.notificationIcon = notificationIcon;
            this.largeNotificationIcon = largeNotificationIcon;
            this.notificationSound = notificationSound;
            this.fontPath = fontPath;
            this.screenOrientation = screenOrientation;
            this.supportNotificationChannelId = supportNotificationChannelId;
            this.campaignsNotificationChannelId = campaignsNotificationChannelId;
            this.disableErrorReporting = disableErrorReporting;
        }

        /// <summary>
        /// Returns true unless the builder set it to false.
        /// </summary>
        public bool GetEnableDefaultFallbackLanguage()
        {
            return this.enableDefaultFallbackLanguage;
        }

        public bool GetEnableInAppNotifications()
        {
            return this.enableInAppNotifications;
        }

        public bool GetDisableEntryExitAnimations()
        {
            return this.disableEntryExitAnimations;
        }

        public bool GetEnableInboxPolling()
        {
            return this.enableInboxPolling;
        }

        public bool GetEnableLogging()
        {
            return this.enableLogging;
        }

        public HsAddFAQsToDeviceSearch GetAddFaqsToDeviceSearch()
        {
            return this.addFAQsToDeviceSearch;
        }

        /// <summary>
        /// Returns null when no extras were set.
        /// </summary>
        public Dictionary<string, object> GetExtraConfig()
    {
            return this.extras;
        }

        public int GetNotificationIcon()
    {
            return this.notificationIcon;
        }

        public int GetLargeNotificationIcon()
    {
            return this.largeNotificationIcon;
        }

        public int GetNotificationSound()
    {
            return this.notificationSound;
        }

        public string GetFontPath()
    {
            return this.fontPath;
        }

        /// <summary>
        /// Returns -1 when SetScreenOrientation was never called.
        /// </summary>
        public int GetScreenOrientation()
        {
            return this.screenOrientation;
        }

		/// <summary>
		/// Both channel ids are null unless their setters were called.
		/// </summary>
		public string GetSupportNotificationChannelId()
		{
			return this.supportNotificationChannelId;
		}

	    public string GetCampaignsNotificationChannelId()
	    {
		    return this.campaignsNotificationChannelId;
	    }

	    public bool GetDisableErrorReporting()
	    {
		    return disableErrorReporting;
	    }
	}
}
