/*
 * Implements the store review interface by writing a line to the console for each request instead
 * of contacting a store, and reports the review popup as unsupported.
 */
using System;

namespace Quarenia.RateApp
{
    public class DummyStoreReviewImplementation : IStoreReviewImplementation
    {
        public bool IsReviewPopupSupported => false;

        public void OpenStorePage()
        {
            Console.WriteLine("DummyStoreReviewImplementation: Open store listing requested");
        }

        public void OpenStoreReviewPage()
        {
            Console.WriteLine("DummyStoreReviewImplementation: Open store review page requested");
        }

        public void RequestReviewPopup()
        {
            Console.WriteLine("DummyStoreReviewImplementation: Open review requested");
        }
    }
}
