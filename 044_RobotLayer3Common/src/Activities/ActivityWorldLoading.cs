/*
 * Drives the loading step before the world. OnPreStarting shows a normal transition fragment from
 * the shared loading scene, and its callback asks ActivityManager to show ActivityWorld.
 * OnPresentEntering fades the scene in over the previous activity, and OnPresentExited fades it
 * out over the next one.
 */
using System.Collections.Generic;
using Lime;
using Robot.Layer3.Common.Common;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Performance;

namespace Robot.Layer3.Common.Activities
{
	public class ActivityWorldLoading : Activity
	{
		private const string LoadingFragmentPath = "Group_Start/Assets/Scenes/CommonLoading";

		/// <summary>
		/// Assigned through the ref argument of ShowNormal; OnPresentExited branches on whether it
		/// is still null.
		/// </summary>
		private SimpleTransitionFragment normalFragment;

		protected override int GetEnteringPriority()
		{
			return 1000;
		}

		protected override int GetExitingPriority()
		{
			return 1000;
		}

		protected override void OnPreStarting(Activity previousActivity)
		{
			TransitionFragment.Factory<SimpleTransitionFragment>.ShowNormal(this, () =>
			{
				ActivityManager.Instance.ShowActivity<ActivityWorld>();
			}, ref normalFragment, LoadingFragmentPath);
		}

		protected override void OnStarted(Activity previousActivity)
		{
			// The null-conditional call skips compaction when no PerformanceToolsManager instance
			// exists.
			PerformanceToolsManager.Instance?.TryCompactLargeObjectHeap();
		}

		protected override void OnStop(Activity nextActivity)
		{
			// Nothing to do.
		}

		protected override IEnumerator<object> OnPresentEntering(Activity previousActivity)
		{
			yield return TransitionFragment.Factory<SimpleTransitionFragment>.ShowFadeIn(previousActivity, LoadingFragmentPath);
		}

		protected override void OnPresentExited(Activity nextActivity, out System.Action startHiding)
		{
			if (normalFragment == null)
			{
				TransitionFragment.Factory<SimpleTransitionFragment>.ShowFadeOut(nextActivity, LoadingFragmentPath);
				startHiding = null;
			}
			else
			{
				nextActivity.AddFragmentImmediately(normalFragment);
				// The fragment stays on the next activity until the caller runs this callback,
				// which removes it and then starts the fade-out.
				startHiding = () =>
				{
					normalFragment.RemoveFromActivityImmediately();
					TransitionFragment.Factory<SimpleTransitionFragment>.ShowFadeOut(nextActivity, LoadingFragmentPath);
				};
			}
		}
	}
}
