using CyvaNex.Common.Apple.Authorization;
using CyvaNex.Common.Facebook.Authorization;
using CyvaNex.Common.Google.Authorization;
using CyvaNex.Common.Google.PlayGames;
using Quarenia.TelmeRia;
using Quarenia.Social;

namespace CyvaNex.Common.Native
{
	/// <summary>
	/// Platform hooks: the Build methods create sign-in, Play Games and TelmeRia services, and the
	/// Initialize and Use methods set up native libraries.
	/// </summary>
	public interface INativeEnvironment
	{
		void OnInitializing ();

		IAppleAuthorizationService BuildAppleAuthorizationService (IAuthorizationServiceEnvironment environment);
		IFacebookAuthorizationService BuildFacebookAuthorizationService (IFacebookAuthorizationServiceEnvironment environment);
		IGoogleAuthorizationService BuildGoogleAuthorizationService (IGoogleAuthorizationServiceEnvironment environment);
		IPlayGamesServices BuildPlayGamesServices ();

		/// <summary>
		/// Нужны только на андройде чтобы инициализировать НЕ дамми платежку
		/// </summary>
		bool IsInAppPurchaseDummy ();

		void InitializeQuareniaPurchaseManager ();
		void InitializeQuareniaBuildInfo ();
		void InitializeQuareniaDeviceInfo ();
		void InitializeQuareniaNetworkManager ();
		ITelmeRiaNativeService BuildTelmeRiaNativeService ();
		string GetTelmeRiaPlatformId ();

		void QuareniaInitializerUseFacebook ();
		void QuareniaInitializerUsePlayGamesServices (string settingsPath);
		void QuareniaInitializerUseGoogle (string settingsPath);

		void InitializeQuareniaRateAppManager ();
		ISocialNetworkManager QuareniaInitializerBuildNativeFacebookSocialManager ();

		void InitializeQuareniaNotifications ();
	}
}
