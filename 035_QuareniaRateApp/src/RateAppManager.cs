/*
 * Holds one process-wide manager, created by Initialize, that forwards store page and review
 * prompt requests to the implementation it was given; a second Initialize call throws rather than
 * replacing it.
 */
using System;

namespace Quarenia.RateApp
{
    public class RateAppManager
    {
        /// <summary>
        /// The type object serves as the module key when registering with QuareniaInitializer.
        /// </summary>
        public static object QuareniaInitializerTag => typeof(RateAppManager);

        public static RateAppManager Instance { get; private set; }

        public bool IsReviewPopupSupported => implementation.IsReviewPopupSupported;

        private readonly IStoreReviewImplementation implementation;

        private RateAppManager(IStoreReviewImplementation implementation)
        {
            this.implementation = implementation;
        }

        public void OpenStorePage()
        {
            implementation?.OpenStorePage();
        }

        public void OpenStoreReviewPage()
        {
            implementation?.OpenStoreReviewPage();
        }

        public void RequestReviewPopup()
        {
            implementation?.RequestReviewPopup();
        }

        public static void Initialize(IStoreReviewImplementation implementation)
        {
            // Guards the single instance, so registration must run Initialize at most once.
            if (Instance != null)
            {
                throw new InvalidOperationException("RateAppManager already initialized");
            }
            Instance = new RateAppManager(implementation);
        }
    }
}
