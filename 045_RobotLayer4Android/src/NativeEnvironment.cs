/*
 * Supplies the Android platform settings to the shared layer. Display simulation and the top safe
 * area are turned off, and the initialization, inspector and font hooks do nothing. Analytics
 * consumers come from the Solvelix helper, and a new Crashlytics reporter is created for crashes.
 */
namespace Robot.Layer4.Android
{
	using System;
	using System.Collections.Generic;
	using Cyvinix.Solvelix.Common.Analytics;
	using Quarenia.Analytics;
	using Quarenia.CrashReporting;
	using Quarenia.CrashReporting.Android;
	using Lime;
	using Robot.Layer4.Common.Native;

	public class NativeEnvironment : INativeEnvironment
	{
		bool INativeEnvironment.IsDisplaySimulationAllowed => false;
		bool INativeEnvironment.IsTopSafeAreaRequired => false;

		void INativeEnvironment.OnInitializing() { }

		void INativeEnvironment.ShowInspectorFor(Node node) { }

		void INativeEnvironment.OnLoadFonts() { }

		/// <summary>
		/// Each consumer is returned paired with its tags array.
		/// </summary>
		IEnumerable<(IAnalyticsConsumer consumer, string[] tags)> INativeEnvironment.GetAnalyticConsumers() =>
			SolvelixAnalytics.GetSolvelixAnalyticConsumers();

		/// <summary>
		/// No extra key-value pairs are supplied.
		/// </summary>
		ICrashReporter INativeEnvironment.GetCrashReporter() =>
			new CrashlyticsReporter(true, null);
	}
}
