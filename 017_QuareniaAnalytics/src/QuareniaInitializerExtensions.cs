using System;

namespace Quarenia.Analytics
{
    public static class QuareniaInitializerExtensions
    {
        /// <summary>
        /// Only registers the module. The manager is created when the initializer runs the module
        /// under QuareniaInitializerTag.
        /// </summary>
        public static void Analytics(this Common.Initializer.QuareniaInitializer quareniaInitializer, Action<Action> invokeOnNextFrameAction, bool userIdRequired)
        {
            quareniaInitializer.RegisterModule(AnalyticsManager.QuareniaInitializerTag, () => AnalyticsManager.Initialize(invokeOnNextFrameAction, userIdRequired));
        }
    }
}
