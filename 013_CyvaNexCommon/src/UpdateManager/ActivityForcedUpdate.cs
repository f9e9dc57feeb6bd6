/*
 * Activity that shows UpdateManager's forced-update window, when one can be created, and then
 * never finishes stopping: after the base stop routine, its stop coroutine keeps yielding forever.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace CyvaNex.Common.UpdateManager {
	public class ActivityForcedUpdate : Activity {
		protected override void OnPreStarting(Activity previousActivity) {
			var window = UpdateManager.Instance.CreatePresenterForActivityForcedUpdate();
			if (window != null) {
				AddFragment(window);
			}
		}

		protected override void OnStarted(Activity previousActivity) { }

		protected override void OnStop(Activity nextActivity) { }

		protected override IEnumerator<object> OnWillBecomeStopped(Activity nextActivity) {
			yield return base.OnWillBecomeStopped(nextActivity);
			while (true) {
				yield return 10;
			}
		}
	}
}
