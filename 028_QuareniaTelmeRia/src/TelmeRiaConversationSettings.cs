namespace Quarenia.TelmeRia
{
    /// <summary>
    /// Conversation settings for TelmeRia.
    /// </summary>
    public readonly struct TelmeRiaConversationSettings
    {
        /// <summary>
        /// The label that shows up in the contact screen, the one after clicking on FAQ or "Something else" below the game's text.
        /// </summary>
        public readonly string Label;

        /// <summary>
        /// The tags that are used when your conversation is created.
        /// </summary>
        public readonly string[] Tags;

        /// <summary>
        /// This is the initial prefill message that shows up when contacting support in the app.
        /// IMPORTANT: if you need to specify CustomIssueFieldKeys, then this field needs to be specified BEFORE the CustomIssueFieldKeys are specified.
        /// This is a quirk of the TelmeRia native SDK.
        /// </summary>
        public readonly string PrefillText;

        /// <summary>
        /// Constructs the TelmeRia conversations settings.
        /// </summary>
        /// <param name="label">See <see cref="Label"/>.</param>
        /// <param name="tags">See <see cref="Tags"/>.</param>
        /// <param name="prefillText">See <see cref="PrefillText"/>.</param>
        public TelmeRiaConversationSettings(string label, string[] tags, string prefillText)
        {
            // The label names a preset topic in the contact screen. Each settings entry becomes
            // one conversation flow, in array order.
            Label = label;
            // Tags must not be null: every flow concatenates them with the caller's tags, and a
            // null array throws when a help screen is built.
            Tags = tags;
            // The prefill text is set after the custom issue fields are appended, which is the
            // order the native SDK requires.
            PrefillText = prefillText;
        }
    }
}
