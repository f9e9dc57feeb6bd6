/*
 * Shows the splash screen. The background, splash and preloader fragments are created together.
 * Background and splash are added at once, and the preloader is added a frame later by a task
 * queued on the splash fragment. When the splash raises ReadyToTransition, ActivityStartLoading is
 * shown with the same background instance, so the background carries over; this activity removes
 * it immediately on stopping.
 */
using System.Collections.Generic;
using Robot.Layer3.Common.Fragments;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Robot.Layer3.Common.Activities
{
	public class ActivitySplash : Activity
	{
		FragmentStartLoadingBackground fragmentBackground;
		FragmentSplash fragmentSplash;
		FragmentResourcesPreloader fragmentResourcesPreloader;

		protected override void OnPreStarting(Activity previousActivity)
		{
			fragmentBackground = FragmentStartLoadingBackground.Create();
			fragmentSplash = FragmentSplash.Create();
			fragmentResourcesPreloader = FragmentResourcesPreloader.Create();
			fragmentSplash.ReadyToTransition += () => ActivityManager.Instance.ShowActivity<ActivityStartLoading, FragmentStartLoadingBackground>(fragmentBackground);

			AddFragment(fragmentBackground);
			AddFragment(fragmentSplash);
			fragmentSplash.Tasks.Add(WaitForEndOfFrameTask());
		}

		protected override void OnStarted(Activity previousActivity) { }

		protected override void OnStopping(Activity nextActivity)
		{
			base.OnStopping(nextActivity);
			fragmentBackground.RemoveFromActivityImmediately();
		}

		protected override void OnStop(Activity nextActivity) { }

		protected override IEnumerator<object> OnWillBecomeStopped(Activity nextActivity)
		{
			yield return base.OnWillBecomeStopped(nextActivity);
			// Waits one extra frame after the base stop handling.
			yield return null;
		}

		IEnumerator<object> WaitForEndOfFrameTask()
		{
			// Yielding once delays adding the preloader to a later frame instead of doing it
			// inside OnPreStarting.
			yield return null;
			AddFragment(fragmentResourcesPreloader);
		}
	}
}
