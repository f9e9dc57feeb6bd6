/*
 * Defines the conversion-callback contract that AppsFlyer's Init takes, plus a default
 * implementation that only writes each callback's data to the console. The abstract base derives
 * from Java.Lang.Object so that it can stand in for the Java listener interface.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Com.Appsflyer;
using Java.Lang;
using Object = Java.Lang.Object;

namespace Quarenia.Analytics.Android.AppsFlyer
{
	public abstract class AppsFlyerTrackerDelegate : Object, IAppsFlyerConversionListener
	{
		public abstract void OnAppOpenAttribution(IDictionary<string, string> p0);
		public abstract void OnAttributionFailure(string p0);
		public abstract void OnConversionDataFail(string p0);
		public abstract void OnConversionDataSuccess(IDictionary<string, Object> p0);
	}

	public sealed class AppsFlyerConversionListener : AppsFlyerTrackerDelegate
	{
		public override void OnAppOpenAttribution(IDictionary<string, string> p0)
		{
			System.Console.WriteLine($"OnAppOpenAttribution = {p0}");
		}

		public override void OnAttributionFailure(string p0)
		{
			System.Console.WriteLine("OnAttributionFailure = " + p0);
		}

		public override void OnConversionDataFail(string p0)
		{
			System.Console.WriteLine("OnConversionDataFail = " + p0);
		}

		public override void OnConversionDataSuccess(IDictionary<string, Object> p0)
		{
			var message = "OnConversionDataSuccess:\n";
			// Entries with null values are skipped, so they never show up in the console message.
			foreach (var (key, value) in p0)
			{
				if (value != null)
				{
					message += key + " = " + value + "\n";
				}
			}

			// The UTC time of receipt is added to the end of the message.
			System.Console.WriteLine(message + "Timestamp: " + DateTimeOffset.UtcNow);
		}
	}
}
