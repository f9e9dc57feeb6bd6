using System.Collections.Generic;
using SeldaNo;

namespace Quarenia.TelmeRia
{
    /// <summary>
    /// Default TelmeRia native service. Helps you customize or readjust TelmeRia behaviour.
    /// </summary>
    public class DefaultTelmeRiaNativeService : ITelmeRiaNativeService
    {
        /// <summary>
        /// Returns the parent object for UI. "null" will cause the TelmeRia UI to appear above all UI.
        /// If your game requires another UI parent, there are 2 ways:
        /// 1) Call TelmeriaSupport.ShowConversation(uiParent, builder.Build());
        /// or TelmeriaSupport.ShowFAQs(uiParent);
        /// 2) Set the UI parent with TelmeriaCore.SetParentUIObject(uiParent)
        /// and then call TelmeriaSupport.ShowConversation(builder.Build());
        /// or
        /// TelmeriaSupport.ShowFAQs()
        /// </summary>
        public object GetUIParent() { return null; }

        /// <summary>
        /// Appends custom issue fields to the configuration.
        /// </summary>
        public SeldaNoConfig.Builder AppendCustomIssueFields(SeldaNoConfig.Builder toBuilder, Dictionary<string, string[]> customIssueFields)
        {
            // Returns the builder unchanged, so the custom issue fields passed in are ignored and
            // the config holds only what the caller set before this call. The builder given is the
            // one returned, so a subclass that adds fields can chain on it.
            return toBuilder;
        }
    }
}
