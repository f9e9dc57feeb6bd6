/*
 * Adds a StoreReview step to QuareniaInitializer that registers, under RateAppManager's tag, a
 * callback creating the manager with the given implementation.
 */
using Quarenia.Common.Initializer;

namespace Quarenia.RateApp
{
    public static class QuareniaInitializerExtensions
    {
        public static void StoreReview(this QuareniaInitializer quareniaInitializer, IStoreReviewImplementation implementation)
        {
            quareniaInitializer.RegisterModule(RateAppManager.QuareniaInitializerTag, () => RateAppManager.Initialize(implementation));
        }
    }
}
