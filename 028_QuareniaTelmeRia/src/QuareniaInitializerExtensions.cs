using Quarenia.Common.Initializer;

namespace Quarenia.TelmeRia
{
    /// <summary>
    /// Quarenia initializer module extensions for TelmeRia.
    /// </summary>
    public static class QuareniaInitializerExtensions
    {
        /// <summary>
        /// Registers a TelmeRia initializer module.
        /// </summary>
        /// <param name="quareniaInitializer">The Quarenia initializer.</param>
        /// <param name="nativeService"> See <see cref="TelmeRiaManager.nativeService"/>.</param>
        /// <param name="applicationSettings"> See <see cref="TelmeRiaManager.applicationSettings"/>.</param> 
        /// <param name="conversationsSettings">See <see cref="TelmeRiaManager.conversationsSettings"/>.</param>
        public static void TelmeRia(this QuareniaInitializer quareniaInitializer, ITelmeRiaNativeService nativeService, 
            TelmeRiaApplicationSettings applicationSettings, TelmeRiaConversationSettings[] conversationsSettings)
        {
            // The lambda captures the arguments, so the manager is created only when the
            // initializer runs the module, not at registration.
            quareniaInitializer.RegisterModule(
                TelmeRiaManager.QuareniaInitializerTag,
                () =>
                {
                    // Throws if the manager was already initialized elsewhere, so register only
                    // one TelmeRia module and avoid calling Initialize directly as well.
                    TelmeRiaManager.Initialize(nativeService, applicationSettings, conversationsSettings);
                }
            );
        }
    }
}
