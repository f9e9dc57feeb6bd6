/*
 * Runs the transition screen shown when leaving a match-3 level for the world. On entering, it
 * reads an optional custom fragment path from the level's metadata and fades the exiting fragment
 * in over the previous activity. A normal copy of that fragment leads on to ActivityWorld when its
 * callback fires. On exit, a normal fragment is handed to the next activity, and the startHiding
 * action removes it, stores fragments and fades the transition out. customFragmentPath is shared
 * by all these show calls.
 */
using System.Collections.Generic;
using Robot.Layer3.Common.Common;
using Robot.Layer3.Common.Match3Loading;
using Robot.Layer3.Common.Match3Meta;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Robot.Layer3.Common.Activities
{
	public class ActivityMatch3Exiting : Activity
	{
		private string customFragmentPath;

		protected override int GetEnteringPriority()
		{
			return 2000;
		}

		protected override int GetExitingPriority()
		{
			return 2000;
		}

		protected override void OnPreStarting(Activity previousActivity)
		{
			TransitionFragment.Factory<FragmentMatch3Exiting>.ShowNormal(this, () => {
				ActivityManager.Instance.ShowActivity<ActivityWorld>();
			}, customFragmentPath);
			ActivityManager.Instance.RestoreAndAddAllFragments<ActivityMatch3>(ActivityManager.RestoreType.ShowOnly);
		}

		protected override void OnStarted(Activity previousActivity)
		{
			Cyvinix.Core2.Common.Performance.PerformanceToolsManager.Instance?.TryCompactLargeObjectHeap();
		}

		protected override IEnumerator<object> OnPresentEntering(Activity previousActivity)
		{
			if (previousActivity is ActivityMatch3 activityMatch3) {
				// The path is left unchanged when the previous activity is not ActivityMatch3. The
				// ?. chain yields null when there is no game provider or no Match3CustomMeta, and
				// that null is passed on to the factory calls.
				customFragmentPath = activityMatch3
					.StartedForGameProvider?
					.MetadataProvider
					.FindMetaOrDefault<Match3CustomMeta>()?
					.FragmentMatch3ExitingPath;
			}
			yield return TransitionFragment
				.Factory<FragmentMatch3Exiting>
				.ShowFadeIn(previousActivity, customFragmentPath);
		}

		protected override void OnPresentExited(Activity nextActivity, out System.Action startHiding)
		{
			var normalFragment = default(FragmentMatch3Exiting);
			// normalFragment is filled by ref so the startHiding closure can later remove that
			// exact instance.
			TransitionFragment.Factory<FragmentMatch3Exiting>.ShowNormal(nextActivity, null, ref normalFragment, customFragmentPath);
			ActivityManager.Instance.RestoreAndAddAllFragments<ActivityMatch3>(ActivityManager.RestoreType.ShowOnly);
			// The caller runs this later. The normal fragment is removed and the fragments are
			// stored before the fade-out starts over nextActivity.
			startHiding = () => {
				normalFragment.RemoveFromActivityImmediately();
				ActivityManager.Instance.StoreAllFragments();
				TransitionFragment.Factory<FragmentMatch3Exiting>.ShowFadeOut(nextActivity, customFragmentPath);
				ActivityManager.Instance.RestoreAndAddAllFragments<ActivityMatch3Exiting>(ActivityManager.RestoreType.StoreOnly);
			};
		}

		protected override void OnStop(Activity nextActivity) { }

		protected override void OnStopping(Activity nextActivity)
		{
			// Stores every fragment before the stop completes.
			ActivityManager.Instance.StoreAllFragments();
		}
	}
}
