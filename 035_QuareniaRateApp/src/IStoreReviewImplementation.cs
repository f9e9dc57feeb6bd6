/*
 * Store actions that RateAppManager delegates to: opening store pages and requesting a review
 * prompt.
 */
namespace Quarenia.RateApp
{
    public interface IStoreReviewImplementation
    {
        bool IsReviewPopupSupported { get; }

        void OpenStorePage();

        void OpenStoreReviewPage();

        void RequestReviewPopup();
    }
}
