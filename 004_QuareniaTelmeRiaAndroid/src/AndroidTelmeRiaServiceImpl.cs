/*
 * Android side of the native service: the UI parent comes from the supplied Activity delegate, and
 * custom issue fields go onto the caller's config builder.
 */
using System.Collections.Generic;
using Android.App;
using SeldaNo;

namespace Quarenia.TelmeRia.Android {
	public class AndroidTelmeRiaServiceImpl : ITelmeRiaNativeService {
		readonly System.Func<Activity> activityProvider;

		public AndroidTelmeRiaServiceImpl(System.Func<Activity> activityProvider) {
			this.activityProvider = activityProvider;
		}

		object ITelmeRiaNativeService.GetUIParent() {
			// Called each time, so the current Activity is returned, not one captured at
			// construction.
			return activityProvider();
		}

		SeldaNoConfig.Builder ITelmeRiaNativeService.AppendCustomIssueFields(SeldaNoConfig.Builder toBuilder, Dictionary<string, string[]> customIssueFields) {
			toBuilder.SetCustomIssueFields(customIssueFields);
			return toBuilder;
		}
	}
}
