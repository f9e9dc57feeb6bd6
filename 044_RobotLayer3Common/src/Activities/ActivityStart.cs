/*
 * Start screen that adds the start-game fragment and supplies a preload frame. The frame is
 * fetched synchronously from PreloadFramePath through AssetsManager.
 */
using Lime;
using Robot.Layer3.Common.Fragments;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Robot.Layer3.Common.Activities
{
	public class ActivityStart : Activity
	{
		private const string PreloadFramePath = "Group_Start/Master/PreloadStartMainMenuFrame";

		protected override void OnPreStarting(Activity previousActivity)
		{
			AddFragment(FragmentStartGame.Create());
		}

		protected override void OnStarted(Activity previousActivity) { }

		protected override void OnStop(Activity nextActivity) { }

		protected override Lime.Frame GetPreloadFrame()
		{
			// The Value of the synchronous load is returned directly.
			return AssetsManager.Instance.GetSimpleSync<Frame>(PreloadFramePath).Value;
		}
	}
}
