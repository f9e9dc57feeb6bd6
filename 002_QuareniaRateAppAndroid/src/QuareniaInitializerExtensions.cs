using Quarenia.Common.Initializer;
using Quarenia.Native.Android;

namespace Quarenia.RateApp.Android
{
    /// <summary>
    /// Contains the Quarenia.RateApp initializer extension methods.
    /// </summary>
    public static class QuareniaInitializerExtensions
    {
        /// <summary>
        /// Initializes the store review service.
        /// </summary>
        public static void StoreReview(this QuareniaInitializer quareniaInitializer)
        {
            // Registers under RateAppManager's tag, with NativeEnvironment's tag as a dependency.
            quareniaInitializer.RegisterModule(RateAppManager.QuareniaInitializerTag,
                () =>
                {
                    // The implementation reads Application.Context when constructed, so it is
                    // created inside the deferred initializer.
                    RateAppManager.Initialize(new AndroidStoreReviewImplementation());
                },NativeEnvironment.QuareniaInitializerTag
            );
        }
    }
}
