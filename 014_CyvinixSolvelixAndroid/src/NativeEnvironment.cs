/*
 * Supplies the Android-side answers that shared Solvelix code requests through INativeEnvironment:
 * fixed platform ids, a Google Play receipt wrapper for purchase validation, and the analytics
 * consumers paired with routing tags. GetAnalyticConsumers reads every key from one settings file
 * and switches on Facebook analytics through QuareniaInitializer. When install-source gating is
 * enabled and the source check fails, it returns null instead of a list.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Yuzu;
using CyvaNex.Common.InAppPurchase;
using CyvaNex.Common.Quarenia;
using Cyvinix.Solvelix.Common.Analytics;
using Cyvinix.Solvelix.Common.Native;
using Quarenia.Analytics;
using Quarenia.Analytics.Android.Evdemex;
using Quarenia.Solvelix.Server.Requests.Iap;

#pragma warning disable 414, 3021

namespace Cyvinix.Solvelix.Android
{
    public class NativeEnvironment : INativeEnvironment
	{
		/// <summary>
		/// Keys passed to SettingsProvider.GetValue; each member is read exactly once in
		/// GetAnalyticConsumers, and only DisableAnalyticsByAppInstallSource is read as a bool.
		/// </summary>
		private enum AnalyticsSettings
		{
			AppsFlyerAndroidDevKey,
			AppsFlyerOneLinkId,
			AndroidEvdemexAppId,
			AndroidEvdemexApiKey,
			AndroidPublicKey,
			DisableAnalyticsByAppInstallSource,
		}

		/// <summary>
		/// Left empty because nothing Android-specific runs at this point.
		/// </summary>
		void INativeEnvironment.OnInitializing()
		{
		}

		/// <summary>
		/// Returns a fixed constant, so every Android build reports the same common platform id.
		/// </summary>
		string INativeEnvironment.GetSolvelixCommonPlatformId()
		{
			return "android_gp";
		}

		string INativeEnvironment.GetSolvelixGdprPlatformId()
		{
			return "g";
		}

		/// <summary>
		/// Only the product, in-app id, receipt and receipt signature come from the item; the
		/// remaining optional arguments are null and the last flag is false.
		/// </summary>
		BaseValidateIapInfo INativeEnvironment.BuildValidateIapInfo(InAppPurchaseManager.IValidatableItem item, string saveId)
		{
		    return new GooglePlayValidateIapInfo(saveId, item.ProductId, item.InAppId, item.InAppReceipt, item.InAppReceiptSignature, null, null, null, null, null, null, false);
		}

		public IEnumerable<(IAnalyticsConsumer consumer, string[] tags)> GetAnalyticConsumers()
		{
		    // All keys and IDs are read from Master/AnalyticsSettings.json; the Evdemex app ID is
		    // read as an int.
		    var analyticsSettings = new SettingsProvider<AnalyticsSettings>(@"Master/AnalyticsSettings.json", PersistenceLibrary.ForSettings, true);
            // Runs before the install-source check, so Facebook analytics stays enabled even when
            // the method returns null.
            QuareniaInitializer.Instance.UseFacebookAnalytics(true);

            // Gating applies only when this setting is true; when it is false, consumers are built
            // whatever the install source.
            if (analyticsSettings.GetValue<bool>(AnalyticsSettings.DisableAnalyticsByAppInstallSource))
		    {
		        if (!SolvelixAnalytics.IsApplicationInstalledFromValidSource())
		        {
		            // Callers get null rather than an empty sequence, so they must check for null
		            // before enumerating.
		            return null;
		        }
            }

		    // Tags route events: AppsFlyer gets both marketing tags, Evdemex only the common tag,
		    // Facebook and Firebase only the marketing tag.
		    return new (IAnalyticsConsumer consumer, string[] tags)[] {
		        (
			        new SolvelixAppsFlyerConsumer(Lime.ActivityDelegate.Instance.Activity, analyticsSettings.GetValue<string>(AnalyticsSettings.AppsFlyerAndroidDevKey), analyticsSettings.GetValue<string> (AnalyticsSettings.AppsFlyerOneLinkId), analyticsSettings.GetValue<string>(AnalyticsSettings.AndroidPublicKey))
                    , new string[] { SolvelixAnalytics.AnalyticsMarketingTag, SolvelixAnalytics.AnalyticsMarketingAppsFlyerTag }
                ),
		        (
			        new EvdemexConsumer(Lime.ActivityDelegate.Instance.Activity, analyticsSettings.GetValue<int>(AnalyticsSettings.AndroidEvdemexAppId), analyticsSettings.GetValue<string>(AnalyticsSettings.AndroidEvdemexApiKey))
                    , new string[] { SolvelixAnalytics.AnalyticsCommonTag }
                ),
                ( 
                    new SolvelixFacebookConsumer()
                    , new string[] { SolvelixAnalytics.AnalyticsMarketingTag }
                ),
		        (
                    new SolvelixFirebaseConsumer()
		            , new string[] { SolvelixAnalytics.AnalyticsMarketingTag }
                )
            };
		}
	}
}
