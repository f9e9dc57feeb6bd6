/*
 * Loading activity shown after the splash, carrying a FragmentStartLoadingBackground as its
 * Extras. It reuses the background passed from ActivitySplash or creates one when none was given.
 * It adds that background before the start-loading fragment and moves to ActivityStart on a
 * notification that arrives while the current sequence is done. On stopping, it waits for the base
 * handling and then for the background's hide task.
 */
using System;
using System.Collections.Generic;
using Robot.Layer3.Common.Fragments;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Robot.Layer3.Common.Activities
{
	public class ActivityStartLoading : Activity<FragmentStartLoadingBackground>
	{
		protected override void OnPreStarting(Activity previousActivity)
		{
			if (Extras == null) {
				Extras = FragmentStartLoadingBackground.Create();
			}

			var fragmentStartLoading = FragmentStartLoading.Create();
			AddFragment(Extras);
			AddFragment(fragmentStartLoading);
			fragmentStartLoading.Subscribe(() => {
				// Notifications that arrive before the sequence is done are ignored.
				if (fragmentStartLoading.IsCurrentSequenceDone) {
					ActivityManager.Instance.ShowActivity<ActivityStart>();
				}
			});
		}

		protected override void OnStarted(Activity previousActivity)
		{
			Cyvinix.Core2.Common.Performance.PerformanceToolsManager.Instance?.TryCompactLargeObjectHeap();
		}

		protected override void OnStop(Activity nextActivity) { }

		protected override IEnumerator<object> OnWillBecomeStopped(Activity nextActivity)
		{
			yield return base.OnWillBecomeStopped(nextActivity);
			yield return Extras.HideBackgroundTask();
		}
	}
}
