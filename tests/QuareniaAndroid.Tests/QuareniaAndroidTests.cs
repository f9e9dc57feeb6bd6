/*
 * Runs the Android-side services against one shared HostActivity, whose delegate Start hands to
 * the native initializer. The tests cover converting dictionaries to Bundles by value type, and
 * Facebook setup failing until an app id is in the manifest metadata, after which login ends
 * canceled. They also cover a Google account restored from secure storage and removed on logout,
 * and a Play Games sign-in that goes through SigningIn and back to Disconnected. The activity is
 * static, so each Start call registers the same activity and delegate.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Content.Res;
using Plugin.SecureStorage;
using Quarenia.Common.Initializer;
using Quarenia.FacebookServices.Android;
using Quarenia.GoogleServices;
using Quarenia.GoogleServices.Android;
using Quarenia.Native.Android;
using Quarenia.Native.Android.PlayGamesServices;
using Quarenia.Social.Android;
using Xunit;

namespace QuareniaAndroid.Tests
{
	public class QuareniaAndroidTests
	{
		// Forwards activity results to the delegate, as the program's main activity does.
		private class HostActivity : Activity
		{
			public readonly HostDelegate Delegate = new HostDelegate();

			protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) =>
				Delegate.ActivityResult?.Invoke(requestCode, resultCode, data);
		}

		/// <summary>
		/// One activity serves the whole class, so repeated Start calls pass the same instance to
		/// the initializer.
		/// </summary>
		private static readonly HostActivity activity = new HostActivity();

		/// <summary>
		/// Returns the initializer singleton so that callers can chain further service setup onto
		/// it.
		/// </summary>
		private static QuareniaInitializer Start()
		{
			QuareniaInitializer.Instance.Native(activity, activity.Delegate);
			return QuareniaInitializer.Instance;
		}

		[Fact]
		public void DictionaryBecomesBundleByValueType()
		{
			var bundle = ObjectsConverter.DictionaryToBundle(new Dictionary<string, object>
			{
				{ "level", 3 },
				{ "player", new Dictionary<string, object> { { "id", "a" } } },
				{ "tags", new List<int>() },
				{ "byte", (byte)7 },
			});

			Assert.Equal(3, bundle.Get("level"));
			Assert.Equal("a", ((Bundle)bundle.Get("player")).GetString("id"));
			// The test expects a list to be stored as its ToString text under a string key.
			Assert.Equal(new List<int>().ToString(), bundle.GetString("tags"));
			// A byte is expected as its decimal text: (byte)7 is read back as "7".
			Assert.Equal("7", bundle.GetString("byte"));
			// A long is expected to come back wrapped in a JavaHolder that keeps the same value,
			// 5L.
			Assert.Equal(5L, ((ObjectsConverter.JavaHolder)ObjectsConverter.ConvertToJavaObject(5L)).Instance);
		}

		[Fact]
		public void FacebookNeedsAnAppIdThenLoginComesBackCanceled()
		{
			var initializer = Start();
			// Without the metadata key written below, FacebookServices throws with this exact
			// message.
			Assert.Equal("Couldn't find facebook app id", Assert.Throws<Exception>(() => initializer.FacebookServices()).Message);

			// Puts the app id into the metadata bundle returned by the package manager. The next
			// FacebookServices call is then expected not to throw.
			activity.PackageManager.GetApplicationInfo(activity.PackageName, PackageInfoFlags.MetaData).MetaData
				.PutString("com.facebook.sdk.ApplicationId", "1");
			initializer.FacebookServices();
			var facebook = new AndroidFacebookSocialManager();
			var canceled = false;
			facebook.LoggingCanceled += () => canceled = true;
			// With no account on the device, Login is expected to raise LoggingCanceled and leave
			// no current user.
			facebook.Login();

			Assert.True(canceled);
			Assert.False(facebook.IsUserLogged);
			Assert.Null(facebook.CurrentUser);
		}

		[Fact]
		public void GoogleAccountComesBackFromStorageAndLeavesOnLogout()
		{
			// The id is stored before GoogleServices starts, so the service is expected to read it
			// back as CurrentAccount.
			CrossSecureStorage.Current.SetValue("quareniaGoogleUserId", "u1");
			// The second argument runs each action it receives at once, which is why the callback
			// count can be checked straight after Login.
			Start().GoogleServices("client", action => action());
			IGoogleService google = AndroidGoogleService.Instance;
			Assert.Equal("u1", google.CurrentAccount.UserId);

			google.Logout();
			// Logout must also delete the stored id, otherwise the next start would restore the
			// account.
			Assert.False(CrossSecureStorage.Current.HasKey("quareniaGoogleUserId"));
			var finished = 0;
			google.Login(() => finished++);

			// The callback runs exactly once, even though Login leaves no account.
			Assert.Equal(1, finished);
			Assert.Null(google.CurrentAccount);
		}

		[Fact]
		public void PlayGamesSignInWithoutAccountEndsDisconnected()
		{
			Start();
			// Start runs first, giving the native layer its activity before Play Games
			// initializes.
			PlayGamesServices.Initialize("client");
			var services = PlayGamesServices.Instance;
			Assert.Equal(PlayGamesServices.ServicesStatus.Disconnected, services.Status);

			var seen = new List<PlayGamesServices.ServicesStatus>();
			// Records the status at every change, so the whole sequence can be compared at the
			// end.
			services.Changed += () => seen.Add(services.Status);
			services.SignIn();

			Assert.Equal(new[] { PlayGamesServices.ServicesStatus.SigningIn, PlayGamesServices.ServicesStatus.Disconnected }, seen);
		}
	}
}
