using System.Collections.Generic;
using SeldaNo;

namespace Quarenia.TelmeRia
{
    /// <summary>
    /// TelmeRia native service, for extensibility.
    /// </summary>
    public interface ITelmeRiaNativeService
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
        object GetUIParent();
        
        /// <summary>
        /// Appends custom issue fields to the configuration.
        /// </summary>
        SeldaNoConfig.Builder AppendCustomIssueFields(SeldaNoConfig.Builder toBuilder, Dictionary<string, string[]> customIssueFields);
    }
}
