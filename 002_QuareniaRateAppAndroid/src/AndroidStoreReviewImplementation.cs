/*
 * Adapts the cross-platform store review base to Android by passing it the app's package name and
 * an OS-version check for popup support.
 */
namespace Quarenia.RateApp.Android {
    public class AndroidStoreReviewImplementation : CrossStoreReviewImplementation {
        public override bool IsReviewPopupSupported {
            // True only on Lollipop (API level 21) or newer.
            get => global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop;
        }

        /// <summary>
        /// The running application's package name is the only argument passed to the base
        /// constructor.
        /// </summary>
        public AndroidStoreReviewImplementation() : base(global::Android.App.Application.Context.PackageName) {
            
        }

      
    }
}
