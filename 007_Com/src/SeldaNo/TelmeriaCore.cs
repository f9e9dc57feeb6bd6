/*
 * Static entry points that pass calls through to the Java-bound Com.Telmeria.Xamarin.TelmeriaCore,
 * converting arguments where the types differ. Install and push handling pass Application.Context,
 * and the typed Install copies the config into the bound config object, with its extra entries
 * sent as a JSON string.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Com.Telmeria.Xamarin;
using Android.Content.PM;
using Newtonsoft.Json;
using Android.OS;

namespace SeldaNo
{
    /// <summary>
    /// Static facade that maps this library's types onto the Java-bound
    /// Com.Telmeria.Xamarin.TelmeriaCore calls; everything uses the application context.
    /// </summary>
    public class TelmeriaCore
    {
        public static void Initialize(SeldaNoProviderType providerType)
        {
            // Only the Campaigns and Support values are matched; any other value, including one
            // not declared in the enum, falls through to All.
            if (providerType == SeldaNoProviderType.SeldaNoProviderTypeCampaigns)
            {
                Com.Telmeria.Xamarin.TelmeriaCore.Init(Com.Telmeria.Xamarin.TelmeriaCore.HSApiProviderIdentifier.Campaigns);
            }
            else if (providerType == SeldaNoProviderType.SeldaNoProviderTypeSupport)
            {
                Com.Telmeria.Xamarin.TelmeriaCore.Init(Com.Telmeria.Xamarin.TelmeriaCore.HSApiProviderIdentifier.Support);
            }
            else
            {
                Com.Telmeria.Xamarin.TelmeriaCore.Init(Com.Telmeria.Xamarin.TelmeriaCore.HSApiProviderIdentifier.All);
            }
        }

        public static void Install(string apiKey, string domainName, string appId)
        {
            // An empty dictionary sends the call through the obsolete dictionary overload, which
            // skips the orientation check and installs with no options.
            Install(apiKey, domainName, appId, new Dictionary<string, object>());
        }

        [Obsolete("Use Install(string apiKey, string domainName, string appId, TelmeriaInstallConfig config) instead.")]
        public static void Install(string apiKey, string domainName, string appId, Dictionary<string, object> installConfig)
        {
            // The caller's dictionary is changed in place, and installConfig must not be null.
            if (installConfig.ContainsKey("screenOrientation"))
            {
                Object orientationObj = installConfig["screenOrientation"];

                // Only a boxed ScreenOrientation passes, because both checks must hold and an enum
                // type can be assigned from ScreenOrientation only if it is ScreenOrientation
                // itself; a plain int such as 1, or a string, fails.
                if (orientationObj.GetType().IsEnum && orientationObj.GetType().IsAssignableFrom(typeof(ScreenOrientation)))
                {
                    // The enum is replaced by its int value before the dictionary crosses into
                    // Java.
                    installConfig["screenOrientation"] = (int)orientationObj;
                }
                else
                {
                    // Any other value is dropped, so Install then runs without an orientation
                    // rather than failing.
                    installConfig.Remove("screenOrientation");
                }
            }
            Com.Telmeria.Xamarin.TelmeriaCore.Install((Application)Application.Context, apiKey, domainName, appId, installConfig);
        }

        public static void Install(string apiKey, string domainName, string appId, TelmeriaInstallConfig config)
        {
            // The arguments are positional and must stay in the bound constructor's parameter
            // order; extra config becomes a single JSON string.
            Com.Telmeria.Xamarin.TelmeriaInstallConfig hsInstallConfig = new Com.Telmeria.Xamarin.TelmeriaInstallConfig(
                config.GetEnableInAppNotifications(),
                config.GetNotificationIcon(),
                config.GetLargeNotificationIcon(),
                config.GetNotificationSound(),
                config.GetEnableDefaultFallbackLanguage(),
                config.GetEnableInboxPolling(),
                config.GetFontPath(),
                config.GetEnableLogging(),
                config.GetScreenOrientation(),
                config.GetSupportNotificationChannelId(),
                config.GetCampaignsNotificationChannelId(),
                config.GetDisableErrorReporting(),
                Newtonsoft.Json.JsonConvert.SerializeObject(config.GetExtraConfig()));

            Com.Telmeria.Xamarin.TelmeriaCore.Install((Application)Application.Context, apiKey, domainName, appId, hsInstallConfig);
        }

        [Obsolete("Use Login(TelmeriaUser user) instead.")]
        public static void SetNameAndEmail(string name, string email)
        {
            Com.Telmeria.Xamarin.TelmeriaCore.SetNameAndEmail(name, email);
        }

        public static void RegisterDeviceToken(Object deviceToken)
        {
            // The direct cast throws InvalidCastException for a non-string token, while null
            // passes through as a null string.
            Com.Telmeria.Xamarin.TelmeriaCore.RegisterDeviceToken(Application.Context, (string)deviceToken);
        }

        public static void HandlePushNotification(Object notification)
        {
            // Only a Bundle or an IDictionary<string, string> is forwarded; anything else,
            // including null, is ignored without an error.
            if (notification is Bundle) {
				Com.Telmeria.Xamarin.TelmeriaCore.HandlePush(Application.Context, (Bundle)notification);
            }
			else if (notification is IDictionary<string, string>) {
				Com.Telmeria.Xamarin.TelmeriaCore.HandlePush(Application.Context, (IDictionary<string, string>)notification);
			}
        }

        [Obsolete("Use Login(TelmeriaUser user) instead.")]
        public static void Login(string identifier, string name, string email)
        {
            Com.Telmeria.Xamarin.TelmeriaCore.Login(identifier, name, email);
        }

        public static void Logout()
        {
            Com.Telmeria.Xamarin.TelmeriaCore.Logout();
        }

        public static void ClearAnonymousUser()
        {
            Com.Telmeria.Xamarin.TelmeriaCore.ClearAnonymousUser();
        }

        public static void Login(TelmeriaUser user)
        {
            // The wrapped user takes the identifier, email, name and auth token in that order,
            // which differs from the legacy Login(identifier, name, email).
            WrappedTelmeriaUser hsUser = new WrappedTelmeriaUser(
                user.GetIdentifier(),
                user.GetEmail(),
                user.GetName(),
                user.GetAuthToken());

            Com.Telmeria.Xamarin.TelmeriaCore.Login(hsUser);
        }

        public static void SetLanguage(string languageCode)
        {
            Com.Telmeria.Xamarin.TelmeriaCore.SetSDKLanguage(languageCode);
        }

        public static void SetTheme(string themeFileName)
        {
            Com.Telmeria.Xamarin.TelmeriaCore.SetTheme(themeFileName);
        }
    }
}
