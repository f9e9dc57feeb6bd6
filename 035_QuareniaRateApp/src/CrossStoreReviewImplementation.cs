/*
 * Passes store listing, review page and review prompt requests to the cross-platform store review
 * plugin with the app id given at construction; on platforms the plugin does not support, each
 * request does nothing.
 */
using Plugin.StoreReview;
using Plugin.StoreReview.Abstractions;

namespace Quarenia.RateApp
{
    public abstract class CrossStoreReviewImplementation : IStoreReviewImplementation
    {
        private readonly string appId;
        private readonly IStoreReview storeReview;

        /// <summary>
        /// Subclasses override this to report support; the base assumes none.
        /// </summary>
        public virtual bool IsReviewPopupSupported => false;

        public CrossStoreReviewImplementation(string appId)
        {
            this.appId = appId;
            // Left null when unsupported, so the ?. calls below become no-ops.
            if (CrossStoreReview.IsSupported)
            {
                storeReview = CrossStoreReview.Current;
            }
        }

        public void OpenStorePage()
        {
            storeReview?.OpenStoreListing(appId);
        }

        public void OpenStoreReviewPage()
        {
            storeReview?.OpenStoreReviewPage(appId);
        }

        public void RequestReviewPopup()
        {
            storeReview?.RequestReview(false);
        }
    }
}
