/*
 * Single entry point that starts each platform service at most once. Every Use method checks and
 * sets its own flag before calling either the shared service initializer or the native
 * environment, so repeat calls are harmless. Methods with dependencies call them first: Facebook
 * social pulls in social and Facebook, network pulls in device info, and Facebook analytics pulls
 * in analytics and Facebook. Flags are set before the call, so a call that does nothing is not
 * repeated.
 */
using CyvaNex.Common.Native;
using Quarenia.Analytics;
using Quarenia.CrashReporting;
using Quarenia.TelmeRia;
using Quarenia.Social;
using Lime;

namespace CyvaNex.Common.Quarenia
{
	public class QuareniaInitializer
	{
		/// <summary>
		/// The private constructor and this field give one shared set of flags.
		/// </summary>
		public static readonly QuareniaInitializer Instance = new QuareniaInitializer();

		private bool useAnalyticsHandled;
		private bool useFacebookHandled;
		private bool useGoogleHandled;
		private bool usePlayGamesServicesHandled;
		private bool useSocialHandled;
		private bool useFacebookSocialHandled;
		private bool useRateAppHandled;
		private bool useNetworkHandled;
		private bool useBuildInfoHandled;
		private bool useDeviceInfoHandled;
		private bool useCrashReportingHandled;
		private bool useTelmeriaHandled;
		private bool usePurchasingHandled;
		private bool useNotificationsHandled;

		private QuareniaInitializer()
		{
			// private
		}

		public void UseSocial()
		{
			if (useSocialHandled)
			{
				return;
			}

			useSocialHandled = true;

			global::Quarenia.Common.Initializer.QuareniaInitializer.Instance.Social();
		}

		public void UseFacebookSocial()
		{
			// Dependencies run before this method's own flag check, which is harmless because each
			// of them returns early once handled.
			UseSocial();
			UseFacebook();

			if (useFacebookSocialHandled)
			{
				return;
			}

			useFacebookSocialHandled = true;

			var facebookSocialManager = NativeEnvironment.Instance.QuareniaInitializerBuildNativeFacebookSocialManager();

			// The native side may return no manager; the flag is already set, so later calls do
			// not register Facebook with the social manager either.
			if (facebookSocialManager == null)
			{
				return;
			}

			SocialManager.Instance.SetSocialNetworkManager(SocialNetwork.Facebook,
				facebookSocialManager);
		}

		public void UseFacebookAuth()
		{
			// Facebook auth needs nothing beyond the Facebook social setup.
			UseFacebookSocial();
		}

		public void UseGoogleAuth(string settingsPath)
		{
			if (useGoogleHandled)
			{
				return;
			}

			useGoogleHandled = true;

			NativeEnvironment.Instance.QuareniaInitializerUseGoogle(settingsPath);
		}

		public void UsePlayGamesServices(string settingsPath)
		{
			if (usePlayGamesServicesHandled)
			{
				return;
			}

			usePlayGamesServicesHandled = true;

			NativeEnvironment.Instance.QuareniaInitializerUsePlayGamesServices(settingsPath);
		}

		public void UseAnalytics(bool userIdRequired)
		{
			if (useAnalyticsHandled)
			{
				return;
			}

			useAnalyticsHandled = true;

			// Application.InvokeOnNextUpdate is handed over so the analytics service can defer
			// work to the next update.
			global::Quarenia.Common.Initializer.QuareniaInitializer.Instance.Analytics(Application.InvokeOnNextUpdate, userIdRequired);
		}

		/// <summary>
		/// Private: reached only through the Facebook social and Facebook analytics methods.
		/// </summary>
		private void UseFacebook()
		{
			if (useFacebookHandled)
			{
				return;
			}

			useFacebookHandled = true;

			NativeEnvironment.Instance.QuareniaInitializerUseFacebook();
		}

		public void UseFacebookAnalytics(bool userIdRequired)
		{
			UseAnalytics(userIdRequired);
			UseFacebook();
		}

		public void UseRateApp()
		{
			if (useRateAppHandled)
			{
				return;
			}

			useRateAppHandled = true;

			NativeEnvironment.Instance.InitializeQuareniaRateAppManager();
		}

		public void UseNetwork()
		{
			// Device info is set up before the network manager on every call.
			UseDeviceInfo();

			if (useNetworkHandled)
			{
				return;
			}

			useNetworkHandled = true;

			NativeEnvironment.Instance.InitializeQuareniaNetworkManager();
		}

		public void UseBuildInfo()
		{
			if (useBuildInfoHandled)
			{
				return;
			}

			useBuildInfoHandled = true;

			NativeEnvironment.Instance.InitializeQuareniaBuildInfo();
		}

		public void UseDeviceInfo()
		{
			if (useDeviceInfoHandled)
			{
				return;
			}

			useDeviceInfoHandled = true;

			NativeEnvironment.Instance.InitializeQuareniaDeviceInfo();
		}

		public void UseCrashReporting(ICrashReporter instance)
		{
			if (useCrashReportingHandled)
			{
				return;
			}

			useCrashReportingHandled = true;

			global::Quarenia.Common.Initializer.QuareniaInitializer.Instance.CrashReporting(instance);
		}

		public void UseTelmeria(ITelmeRiaNativeService nativeService, TelmeRiaApplicationSettings applicationSettings,
			TelmeRiaConversationSettings[] conversationsSettings)
		{
			if (useTelmeriaHandled)
			{
				return;
			}

			useTelmeriaHandled = true;

			global::Quarenia.Common.Initializer.QuareniaInitializer.Instance.TelmeRia(nativeService, applicationSettings,
				conversationsSettings);
		}

		public void UsePurchasing()
		{
			if (usePurchasingHandled)
			{
				return;
			}

			usePurchasingHandled = true;

			NativeEnvironment.Instance.InitializeQuareniaPurchaseManager();
		}

		public void UseNotifications()
		{
			if (useNotificationsHandled)
			{
				return;
			}

			useNotificationsHandled = true;

			NativeEnvironment.Instance.InitializeQuareniaNotifications();
		}
	}
}
