/*
 * Runs the transition screen shown while a match-3 level loads. A metadata dirty consumer is added
 * as a tool fragment, along with a normal loading fragment whose callback chooses ActivityWorld or
 * ActivityMatch3 from Match3Manager's state. Entering reads an optional custom fragment path from
 * the current level's metadata and fades the loading fragment in. survivorFragment is passed by
 * ref to the factory so one instance can carry over into the next activity. On exit, a missing
 * survivor means a plain fade-out; otherwise the survivor joins the next activity until
 * startHiding runs.
 */
using System.Collections.Generic;
using Robot.Layer3.Common.Common;
using Robot.Layer3.Common.Match3Loading;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Match3Game;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Robot.Layer3.Common.Activities
{
	public class ActivityMatch3Loading : Activity
	{
		private string customFragmentPath;
		private FragmentMatch3Loading survivorFragment;

		protected override int GetEnteringPriority()
		{
			return 3000;
		}

		protected override int GetExitingPriority()
		{
			return 3000;
		}

		protected override void OnPreStarting(Activity previousActivity)
		{
			AddFragment(new Match3MetaManager.FragmentMatch3MetaDirtyConsumer(5), AddMode.Normal, Fragment.BehaviourType.Tool);
			TransitionFragment.Factory<FragmentMatch3Loading>.ShowNormal(this, () => {
				// None and Preview (no level running yet) lead back to the world, and every other
				// state enters the level.
				switch (Match3Manager.Instance.CurrentState) {
					case Match3Manager.State.None:
					case Match3Manager.State.Preview:
						ActivityManager.Instance.ShowActivity<ActivityWorld>();
						break;
					default:
						ActivityManager.Instance.ShowActivity<ActivityMatch3>();
						break;
				}
			}, ref survivorFragment, customFragmentPath);
		}

		protected override void OnStarted(Activity previousActivity)
		{
			Cyvinix.Core2.Common.Performance.PerformanceToolsManager.Instance?.TryCompactLargeObjectHeap();
		}

		protected override IEnumerator<object> OnPresentEntering(Activity previousActivity)
		{
			// The path is null when no level is current or the level has no Match3CustomMeta.
			customFragmentPath = Match3Manager
				.Instance
				.CurrentLevel?
				.MetadataProvider
				.FindMetaOrDefault<Match3CustomMeta>()?
				.FragmentMatch3LoadingPath;
			yield return TransitionFragment
				.Factory<FragmentMatch3Loading>
				.ShowFadeIn(previousActivity, ref survivorFragment, customFragmentPath);
		}

		protected override void OnPresentExited(Activity nextActivity, out System.Action startHiding)
		{
			// With no survivor there is nothing to carry over, so startHiding stays null and the
			// fade-out begins at once.
			if (survivorFragment == null) {
				TransitionFragment.Factory<FragmentMatch3Loading>.ShowFadeOut(nextActivity, customFragmentPath);
				startHiding = null;
				return;
			}
			// The survivor joins the next activity immediately so it stays shown until startHiding
			// removes it. The fade-out also takes survivorFragment by ref.
			nextActivity.AddFragmentImmediately(survivorFragment);
			startHiding = () => {
				survivorFragment.RemoveFromActivityImmediately();
				TransitionFragment.Factory<FragmentMatch3Loading>.ShowFadeOut(nextActivity, ref survivorFragment, customFragmentPath);
			};
		}

		protected override void OnStop(Activity nextActivity) { }
	}
}
