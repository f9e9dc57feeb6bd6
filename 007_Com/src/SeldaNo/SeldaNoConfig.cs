/*
 * Holds a set of options assembled through a nested fluent Builder, with no setters on the built
 * object. Each builder setter stores its argument and returns the same Builder so calls chain.
 * Build hands every stored value positionally to the private constructor, which copies them into
 * matching fields read back by the Get methods. Lists and dictionaries are passed by reference, so
 * the caller, the builder and the config all share the same collection instances.
 */
using System;
using System.Collections.Generic;

namespace SeldaNo
{
	public class SeldaNoConfig
	{
		/// <summary>
		/// Fields the builder never set keep their defaults: false for flags, null for the prefill
		/// text, filter and metadata, and the zero value of HsEnableContactUs.
		/// </summary>
		HsEnableContactUs enableContactUs;
		bool gotoConversationAfterContactUs;
		bool requireEmail;
		bool hideNameAndEmail;
		string conversationPrefillText;
		bool enableFullPrivacy;
		bool showSearchOnNewConversation;
		bool showConversationResolutionQuestion;
		IList<Flow> customContactUsFlows;
		TelmeriaFAQFilter withTagsMatching;
		TelmeriaSupportMetadata customMetadata;
		bool showConversationInfoScreen;
		bool enableTypingIndicator;
		Dictionary<string, string[]> customIssueFields;
		Dictionary<string, object> extras;
		int toolbarId;
        /// <summary>
        /// The Builder stays mutable after Build, so calling Build again yields a new config that
        /// shares any collections already set.
        /// </summary>
        public class Builder
        {
	        /// <summary>
	        /// Unlike the other reference fields, the flows list and the two dictionaries start as
	        /// empty instances, so a config built without their setters returns empty collections
	        /// rather than null; toolbarId starts at 0.
	        /// </summary>
	        IList<Flow> customContactUsFlows = new List<Flow>();
	        HsEnableContactUs enableContactUs;
	        bool gotoConversationAfterContactUs;
	        bool requireEmail;
	        bool hideNameAndEmail;
	        string conversationPrefillText;
            bool enableFullPrivacy;
            bool showSearchOnNewConversation;
            bool showConversationResolutionQuestion;
            Dictionary<string, string[]> customIssueFields = new Dictionary<string, string[]>();
	        TelmeriaFAQFilter withTagsMatching;
            TelmeriaSupportMetadata customMetadata;
	        bool showConversationInfoScreen;
	        bool enableTypingIndicator;
	        Dictionary<string, object> extras = new Dictionary<string, object>();
	        int toolbarId = 0;

			/// <summary>
			/// Accepts a value but stores nothing and just returns the builder, so the argument has
			/// no effect on the built config.
			/// </summary>
			public Builder SetPresentFullScreenOniPad (bool presentFullScreenOniPad)
	        {
		        return this;
	        }


            public Builder SetEnableFullPrivacy(bool enableFullPrivacy)
            {
                this.enableFullPrivacy = enableFullPrivacy;
                return this;
            }

            public Builder SetShowConversationInfoScreen(bool showConversationInfoScreen)
            {
                this.showConversationInfoScreen = showConversationInfoScreen;
                return this;
            }

            /// <summary>
            /// The Obsolete attribute gives callers of this and the other marked setters a compiler
            /// warning; the value is still stored and passed on to the config.
            /// </summary>
            [Obsolete("This config is applicable only for form based issue filing experience which is deprecated from SDK version 3.0.0.")]
            public Builder SetGotoConversationAfterContactUs(bool gotoConversationAfterContactUs)
            {
                this.gotoConversationAfterContactUs = gotoConversationAfterContactUs;
                return this;
            }

            [Obsolete("This config is applicable only for form based issue filing experience which is deprecated from SDK version 3.0.0.")]
            public Builder SetRequireEmail(bool requireEmail)
            {
                this.requireEmail = requireEmail;
                return this;
            }

            [Obsolete("This config is applicable only for form based issue filing experience which is deprecated from SDK version 3.0.0.")]
            public Builder SetHideNameAndEmail(bool hideNameAndEmail)
            {
                this.hideNameAndEmail = hideNameAndEmail;
                return this;
            }

            [Obsolete("This config is applicable only for form based issue filing experience which is deprecated from SDK version 3.0.0.")]
            public Builder SetShowSearchOnNewConversation(bool showSearchOnNewConversation)
            {
                this.showSearchOnNewConversation = showSearchOnNewConversation;
                return this;
            }

            [Obsolete("This config is now deprecated. Please turn On/Off this config from app settings (In App SDK configuration page on Admin dashboard)")]
            public Builder SetShowConversationResolutionQuestion(bool showConversationResolutionQuestion)
            {
                this.showConversationResolutionQuestion = showConversationResolutionQuestion;
                return this;
            }

            /// <summary>
            /// Replaces the default empty list with the caller's reference; passing null makes
            /// GetCustomContactUsFlows return null, and later edits to the caller's list show
            /// through in the built config.
            /// </summary>
            public Builder SetCustomContactUsFlows(IList<Flow> customContactUsFlows)
            {
                this.customContactUsFlows = customContactUsFlows;
                return this;
            }

            [Obsolete("This config is now deprecated. Please turn On/Off this config from app settings (In App SDK configuration page on Admin dashboard)")]
            public Builder SetEnableTypingIndicator(bool enableTypingIndicator)
            {
                this.enableTypingIndicator = enableTypingIndicator;
                return this;
            }

            public Builder SetConversationPrefillText(string conversationPrefillText)
            {
                this.conversationPrefillText = conversationPrefillText;
                return this;
            }

            /// <summary>
            /// As with the flows list, the caller's dictionary is stored by reference, and passing
            /// null replaces the empty default with null.
            /// </summary>
            public Builder SetCustomIssueFields(Dictionary<string, string[]> customIssueFields)
            {
                this.customIssueFields = customIssueFields;
                return this;
            }

	        public Builder SetCustomMetadata(TelmeriaSupportMetadata customMetadata)
            {
                this.customMetadata = customMetadata;
                return this;
            }
            
	        public Builder SetWithTagsMatching(TelmeriaFAQFilter withTagsMatching)
            {
                this.withTagsMatching = withTagsMatching;
                return this;
            }

            public Builder SetEnableContactUs(HsEnableContactUs enableContactUs)
            {
                this.enableContactUs = enableContactUs;
                return this;
            }

            /// <summary>
            /// Replaces the whole extras dictionary rather than merging keys, so a second call
            /// discards the entries from the first.
            /// </summary>
            public Builder SetExtraConfig(Dictionary<string, object> extras)
            {
                this.extras = extras;
                return this;
            }

            /// <summary>
            /// The id is stored unchecked; 0 remains the value when this setter is never called.
            /// </summary>
            public Builder SetToolbarId(int toolbarId)
            {
                this.toolbarId = toolbarId;
                return this;
            }

            /// <summary>
            /// Arguments are matched to the private constructor by position, and many neighbouring
            /// parameters are bools. Adding or reordering a field therefore needs the same order
            /// here and in the constructor, or values land in the wrong fields without a compile
            /// error.
            /// </summary>
            public SeldaNoConfig Build()
            {
                return new SeldaNoConfig(
                    this.enableContactUs,
                    this.gotoConversationAfterContactUs,
                    this.requireEmail,
                    this.hideNameAndEmail,
                    this.conversationPrefillText,
                    this.enableFullPrivacy,
                    this.showSearchOnNewConversation,
                    this.showConversationResolutionQuestion,
                    this.customContactUsFlows,
                    this.withTagsMatching,
                    this.customMetadata,
                    this.showConversationInfoScreen,
                    this.enableTypingIndicator,
                    this.customIssueFields,
                    this.extras,
                    this.toolbarId
                );
            }
        }

        /// <summary>
        /// Private, so Build is the only way to create an instance; each argument is copied into
        /// its field without checks.
        /// </summary>
        private SeldaNoConfig(HsEnableContactUs enableContactUs,
                                   bool gotoConversationAfterContactUs,
                                   bool requireEmail,
                                   bool hideNameAndEmail,
                                   string conversationPrefillText,
                                   bool enableFullPrivacy,
                                   bool showSearchOnNewConversation,
                                   bool showConversationResolutionQuestion,
                                   IList<Flow> customContactUsFlows,
                                   TelmeriaFAQFilter withTagsMatching,
                                   TelmeriaSupportMetadata customMetadata,
                                   bool showConversationInfoScreen,
                                   bool enableTypingIndicator,
                                   Dictionary<string, string[]> customIssueFields,
                                   Dictionary<string, object> extras,
                                   int toolbarId)
        {
            this.enableContactUs = enableContactUs;
            this.gotoConversationAfterContactUs = gotoConversationAfterContactUs;
            this.requireEmail = requireEmail;
            this.hideNameAndEmail = hideNameAndEmail;
            this.conversationPrefillText = conversationPrefillText;
            this.enableFullPrivacy = enableFullPrivacy;
            this.showSearchOnNewConversation = showSearchOnNewConversation;
            this.showConversationResolutionQuestion = showConversationResolutionQuestion;
            this.customContactUsFlows = customContactUsFlows;
            this.withTagsMatching = withTagsMatching;
            this.customMetadata = customMetadata;
            this.showConversationInfoScreen = showConversationInfoScreen;
            this.enableTypingIndicator = enableTypingIndicator;
            this.customIssueFields = customIssueFields;
            this.extras = extras;
            this.toolbarId = toolbarId;
        }

        /// <summary>
        /// Throws InvalidOperationException on every call: the builder never stores a full-screen
        /// value, so there is nothing to return.
        /// </summary>
        public bool GetPresentFullScreenOniPad()
        {
            throw new InvalidOperationException();
        }

        public bool GetEnableFullPrivacy()
        {
            return this.enableFullPrivacy;
        }

        public bool GetShowConversationInfoScreen()
        {
            return this.showConversationInfoScreen;
        }

        /// <summary>
        /// Obsolete getters still return whatever the builder stored, which is false by default.
        /// </summary>
        [Obsolete("This config is applicable only for form based issue filing experience which is deprecated from SDK version 3.0.0.")]
		public bool GetGotoConversationAfterContactUs()
        {
            return this.gotoConversationAfterContactUs;
        }

        [Obsolete("This config is applicable only for form based issue filing experience which is deprecated from SDK version 3.0.0.")]
        public bool GetRequireEmail()
        {
            return this.requireEmail;
        }

        [Obsolete("This config is applicable only for form based issue filing experience which is deprecated from SDK version 3.0.0.")]
        public bool GetHideNameAndEmail()
        {
            return this.hideNameAndEmail;
        }

        [Obsolete("This config is applicable only for form based issue filing experience which is deprecated from SDK version 3.0.0.")]
        public bool GetShowSearchOnNewConversation()
        {
            return showSearchOnNewConversation;
        }

        [Obsolete("This config is now deprecated. Please turn On/Off this config from app settings (In App SDK configuration page on Admin dashboard)")]
        public bool GetShowConversationResolutionQuestion()
        {
            return showConversationResolutionQuestion;
        }

        /// <summary>
        /// Returns the stored reference itself, so a caller who modifies the result also changes
        /// this config's list.
        /// </summary>
        public IList<Flow> GetCustomContactUsFlows()
        {
            return this.customContactUsFlows;
        }

        [Obsolete("This config is now deprecated. Please turn On/Off this config from app settings (In App SDK configuration page on Admin dashboard)")]
        public bool GetEnableTypingIndicator()
        {
            return enableTypingIndicator;
        }

        public string GetConversationPrefillText()
        {
            return this.conversationPrefillText;
        }

        /// <summary>
        /// Returns the live dictionary; each key maps to a string array kept exactly as given.
        /// </summary>
        public Dictionary<string, string[]> GetCustomIssueFields()
    {
            return this.customIssueFields;
        }

        /// <summary>
        /// This and GetWithTagsMatching return null unless their setters were called with an
        /// instance.
        /// </summary>
        public TelmeriaSupportMetadata GetCustomMetaData()
        {
            return this.customMetadata;
        }

        public TelmeriaFAQFilter GetWithTagsMatching()
        {
            return this.withTagsMatching;
        }

        /// <summary>
        /// Returns the zero value of HsEnableContactUs when SetEnableContactUs was never called.
        /// </summary>
        public HsEnableContactUs GetEnableContactUs()
        {
            return this.enableContactUs;
        }

        /// <summary>
        /// Returns an empty dictionary by default, whereas TelmeriaInstallConfig starts its extras
        /// at null.
        /// </summary>
        public Dictionary<string, object> GetExtraConfig()
    {
            return extras;
        }

        public int GetToolbarId()
        {
            return toolbarId;
        }
    }
}
