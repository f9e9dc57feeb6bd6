/*
 * Platform hooks: display flags, a node inspector, font-load and init callbacks, analytics
 * consumers with their tags, and a crash reporter.
 */
using System.Collections.Generic;
using Quarenia.Analytics;
using Quarenia.CrashReporting;
using Lime;

namespace Robot.Layer4.Common.Native
{
	public interface INativeEnvironment
	{
		bool IsDisplaySimulationAllowed { get; }
		bool IsTopSafeAreaRequired { get; }

		void ShowInspectorFor(Node node);
		void OnLoadFonts();
		void OnInitializing();
		IEnumerable<(IAnalyticsConsumer consumer, string[] tags)> GetAnalyticConsumers();
		ICrashReporter GetCrashReporter();
	}
}
