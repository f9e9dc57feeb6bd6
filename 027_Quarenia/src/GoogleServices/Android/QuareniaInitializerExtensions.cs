/*
 * Adds a GoogleServices step to QuareniaInitializer that registers a module under the Google
 * services tag, passing NativeEnvironment's tag alongside it. The module's action calls
 * AndroidGoogleService.Initialize with the given client id and main-thread action.
 */
using System;
using Quarenia.Common.Initializer;
using Quarenia.Native.Android;

namespace Quarenia.GoogleServices.Android
{
    public static class QuareniaInitializerExtensions
    {
        /// <summary>
        /// This should be always called, For Android calls AndroidGoogleService.Initialize();
        /// </summary>
        public static void GoogleServices(this QuareniaInitializer quareniaInitializer, string serverClientId, Action<Action> invokeOnMainThreadAction)
        {
            // Initialize throws when run twice, so this module's action must run only once.
            quareniaInitializer.RegisterModule(QuareniaGoogleServices.QuareniaInitializerTag, () =>
            {
                AndroidGoogleService.Initialize(serverClientId, invokeOnMainThreadAction);
            }, NativeEnvironment.QuareniaInitializerTag);
        }
    }
}
