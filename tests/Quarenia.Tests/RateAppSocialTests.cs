/*
 * Checks two one-time setups. The rate-app manager, once the initializer gives it a store-review
 * backend, passes review-page requests to that backend and refuses a second Initialize. The social
 * manager keeps the first network manager registered for Facebook and rejects a second one for the
 * same network.
 */
using System;
using System.Collections.Generic;
using Quarenia.Common.Initializer;
using Quarenia.RateApp;
using Quarenia.Social;
using Xunit;

namespace Quarenia.Tests
{
	public class RateAppSocialTests
	{
		/// <summary>
		/// Counts how often the review page is requested, so the test can see the call arrive. Its
		/// other members do nothing and report no popup support.
		/// </summary>
		private class StoreReview : IStoreReviewImplementation
		{
			public int ReviewPagesOpened;
			public bool IsReviewPopupSupported => false;
			public void OpenStorePage() { }
			public void OpenStoreReviewPage() => ReviewPagesOpened++;
			public void RequestReviewPopup() { }
		}

		/// <summary>
		/// Fulfils the network manager contract with no behaviour, because the test only compares
		/// instances. Nothing in this class raises its events.
		/// </summary>
		private class Network : ISocialNetworkManager
		{
			public event Action Logging, LoggedIn, LoggedOut, LoggingCanceled, FriendsListRequestReceived, FriendsListRequestError;
			public event Action<Exception> LoggingError;
			public SocialNetworkProfile CurrentUser => null;
			public List<SocialNetworkProfile> Friends => null;
			public bool IsUserLogged => false;
			public void Login() { }
			public void Logout() { }
			public void RequestFriendsList() { }
			public void RequestFriendPicture(string friendId, int height, int width, Action<string> callback) { }
		}

		[Fact]
		public void RateAppForwardsToItsBackendAndStartsOnce()
		{
			var backend = new StoreReview();
			QuareniaInitializer.Instance.StoreReview(backend);

			RateAppManager.Instance.OpenStoreReviewPage();

			Assert.Equal(1, backend.ReviewPagesOpened);
			// The initializer above has already set the manager up, so a second Initialize with a
			// fresh backend must throw instead of replacing the backend.
			Assert.Throws<InvalidOperationException>(() => RateAppManager.Initialize(new StoreReview()));
		}

		[Fact]
		public void SocialNetworkManagerIsSetOnce()
		{
			QuareniaInitializer.Instance.Social();
			var first = new Network();
			SocialManager.Instance.SetSocialNetworkManager(SocialNetwork.Facebook, first);

			// Registering again for the same network throws ArgumentException. The next assertion
			// shows that the first manager stays registered.
			Assert.Throws<ArgumentException>(() => SocialManager.Instance.SetSocialNetworkManager(SocialNetwork.Facebook, new Network()));
			Assert.Same(first, SocialManager.Instance.GetSocialNetworkManager(SocialNetwork.Facebook));
		}
	}
}
