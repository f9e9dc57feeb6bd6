// Stand-in for the device's app store review service: no store app on this machine, so each request is written to the console (the device's log) and goes no further.
using System;
using Plugin.StoreReview.Abstractions;

namespace Plugin.StoreReview
{
	public static partial class CrossStoreReview
	{
		public static bool IsSupported => true;

		public static IStoreReview Current { get; } = new ConsoleStoreReview();

		private class ConsoleStoreReview : IStoreReview
		{
			public void OpenStoreListing(string appId) => Console.WriteLine("Store review: store listing of " + appId + " opened");

			public void OpenStoreReviewPage(string appId) => Console.WriteLine("Store review: review page of " + appId + " opened");

			public void RequestReview(bool testMode) => Console.WriteLine("Store review: in-app review requested");
		}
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
