/*
 * Supplies the Android implementations that the shared INativeEnvironment contract asks for. The
 * Build methods return wrappers around Quarenia plugin objects, or null for Apple authorization.
 * The Initialize and QuareniaInitializerUse methods each register one module on the
 * QuareniaInitializer singleton. The two Google-related methods read the Android web client id
 * from the settings file at the given path, keyed by the private GoogleSettings enum, and pass it
 * to different receivers. OnInitializing does nothing on this platform.
 */
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Yuzu;
using CyvaNex.Android.Quarenia;
using CyvaNex.Common.Apple.Authorization;
using CyvaNex.Common.Facebook.Authorization;
using CyvaNex.Common.Google.Authorization;
using CyvaNex.Common.Google.PlayGames;
using CyvaNex.Common.Native;
using Quarenia.Common.Initializer;
using Quarenia.FacebookServices.Android;
using Quarenia.GoogleServices.Android;
using Quarenia.TelmeRia;
using Quarenia.TelmeRia.Android;
using Quarenia.Native.Android.PlayGamesServices;
using Quarenia.Purchasing;
using Quarenia.RateApp.Android;
using Quarenia.Social;
using Quarenia.Social.Android;
using Quarenia.DeviceInfo.Android;
using Quarenia.BuildInfo.Android;
using Quarenia.Network.Android;
using Lime;
using Quarenia.LocalNotifications.Android;

namespace CyvaNex.Android
{
	public class NativeEnvironment : INativeEnvironment
	{
		void INativeEnvironment.OnInitializing() { }

		/// <summary>
		/// Callers get null here rather than a service object, so code using the result on Android
		/// receives no Apple authorization service.
		/// </summary>
		IAppleAuthorizationService INativeEnvironment.BuildAppleAuthorizationService(IAuthorizationServiceEnvironment environment) => null;

		IFacebookAuthorizationService INativeEnvironment.BuildFacebookAuthorizationService(IFacebookAuthorizationServiceEnvironment environment) => new QuareniaFacebookAuthorizationService();

		IGoogleAuthorizationService INativeEnvironment.BuildGoogleAuthorizationService(IGoogleAuthorizationServiceEnvironment environment) => new QuareniaGoogleAuthorizationService(AndroidGoogleService.Instance);

		IPlayGamesServices INativeEnvironment.BuildPlayGamesServices() => new QuareniaPlayGamesServices();

		/// <summary>
		/// Purchases on this platform go through the real store plugin that
		/// InitializeQuareniaPurchaseManager installs.
		/// </summary>
		bool INativeEnvironment.IsInAppPurchaseDummy() => false;

		void INativeEnvironment.InitializeQuareniaPurchaseManager() => QuareniaInitializer.Instance.Purchasing(new InAppPurchasingPluginImplementation());

		/// <summary>
		/// The activity is supplied through a lambda, so ActivityDelegate.Instance.Activity is read
		/// each time the service asks for it rather than once at construction.
		/// </summary>
		ITelmeRiaNativeService INativeEnvironment.BuildTelmeRiaNativeService() => new AndroidTelmeRiaServiceImpl(() => ActivityDelegate.Instance.Activity);

		string INativeEnvironment.GetTelmeRiaPlatformId() => "Android";

		void INativeEnvironment.QuareniaInitializerUseFacebook() => QuareniaInitializer.Instance.FacebookServices();

		/// <summary>
		/// Reads the same web client id as QuareniaInitializerUseGoogle, but hands it to the Play
		/// Games singleton instead of QuareniaInitializer.
		/// </summary>
		void INativeEnvironment.QuareniaInitializerUsePlayGamesServices(string settingsPath)
		{
			var googleSettings = new SettingsProvider<GoogleSettings>(settingsPath, PersistenceLibrary.ForSettings, true);
			// The enum member is the settings key, and the value read here goes unchanged to
			// PlayGamesServices.Initialize.
			var webClientId = googleSettings.GetValue<string>(GoogleSettings.WebClientIdAndroid);
			PlayGamesServices.Initialize(webClientId);
		}

		void INativeEnvironment.QuareniaInitializerUseGoogle(string settingsPath)
		{
			var googleSettings = new SettingsProvider<GoogleSettings>(settingsPath, PersistenceLibrary.ForSettings, true);
			var webClientId = googleSettings.GetValue<string>(GoogleSettings.WebClientIdAndroid);
			// Along with the client id, the Google module receives Application.InvokeOnMainThread
			// as a delegate.
			QuareniaInitializer.Instance.GoogleServices(webClientId, Application.InvokeOnMainThread);
		}

		ISocialNetworkManager INativeEnvironment.QuareniaInitializerBuildNativeFacebookSocialManager()
		{
			return new AndroidFacebookSocialManager();
		}

		void INativeEnvironment.InitializeQuareniaBuildInfo() => QuareniaInitializer.Instance.BuildInfo();

		void INativeEnvironment.InitializeQuareniaNetworkManager() => QuareniaInitializer.Instance.Network();

		void INativeEnvironment.InitializeQuareniaRateAppManager() => QuareniaInitializer.Instance.StoreReview();

		void INativeEnvironment.InitializeQuareniaDeviceInfo() => QuareniaInitializer.Instance.DeviceInfo();

		void INativeEnvironment.InitializeQuareniaNotifications() => QuareniaInitializer.Instance.LocalNotification();

		/// <summary>
		/// Its members serve only as keys into the settings file read by the two Google methods
		/// above.
		/// </summary>
		private enum GoogleSettings
		{
			WebClientIdAndroid,
		}
	}
}
