// Stand-in for the AppsFlyer attribution service (Com.Appsflyer): calls are accepted and nothing is sent or attributed.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Com.Appsflyer
{
	public partial class AppsFlyerLib
	{
		public static AppsFlyerLib Instance { get; } = new AppsFlyerLib();

		public void SetLogLevel(AFLogger.LogLevel level)
		{
		}

		public void SetAppInviteOneLink(string oneLinkId)
		{
		}

		public void SetDebugLog(bool enabled)
		{
		}

		public AppsFlyerLib Init(string devKey, IAppsFlyerConversionListener conversionListener, Context context)
		{
			return this;
		}

		/// <summary>
		/// Start sends nothing in this stub, while the AppsFlyer SDK begins tracking with the dev
		/// key and reports the app launch.
		/// </summary>
		public void Start(Context context, string devKey)
		{
		}

		public void LogSession(Context context)
		{
		}

		public void Stop(bool shouldStop, Context context)
		{
		}

		public void SetCustomerUserId(string id)
		{
		}

		public void LogEvent(Context context, string eventName, IDictionary<string, Java.Lang.Object> eventValues)
		{
		}

		public void ValidateAndLogInAppPurchase(Context context, string publicKey, string signature, string purchaseData,
			string price, string currency, IDictionary<string, string> additionalParameters)
		{
		}
	}

	public partial class AFLogger
	{
		public enum LogLevel
		{
			Verbose
		}
	}

	/// <summary>
	/// Receives attribution results; the stand-in never calls it.
	/// </summary>
	public partial interface IAppsFlyerConversionListener : IJavaObject
	{
		void OnAppOpenAttribution(IDictionary<string, string> p0);
		void OnAttributionFailure(string p0);
		void OnConversionDataFail(string p0);
		void OnConversionDataSuccess(IDictionary<string, Java.Lang.Object> p0);
	}
}
