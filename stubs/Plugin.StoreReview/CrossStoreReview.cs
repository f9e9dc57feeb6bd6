// Stand-in for the device's app store review service: no store on this machine, so it is unsupported.
using System;
using Plugin.StoreReview.Abstractions;

namespace Plugin.StoreReview
{
	public static partial class CrossStoreReview
	{
		public static bool IsSupported => false;

		public static IStoreReview Current => throw new NotSupportedException("No app store on this machine");
	}
}

namespace Plugin.StoreReview.Abstractions
{
	public partial interface IStoreReview
	{
		void OpenStoreListing(string appId);

		void OpenStoreReviewPage(string appId);

		void RequestReview(bool testMode);
	}
}
