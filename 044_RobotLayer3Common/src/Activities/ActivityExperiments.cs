/*
 * Activity that, just before it starts, adds one fragment loaded from the
 * Group_Dev/Master/ExperimentsFragment path in normal mode with independent behaviour. Its started
 * and stop hooks are left empty.
 */
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Robot.Layer3.Common.Activities
{
    public class ActivityExperiments : Activity
    {
        protected override void OnPreStarting(Activity previousActivity)
        {
            AddFragment(
                fragment: WidgetExtensions.LoadOrDefault<Fragment>(
                    path: "Group_Dev/Master/ExperimentsFragment"
                ),
                mode: AddMode.Normal,
                behaviour: Fragment.BehaviourType.Independent
            );
        }

        protected override void OnStarted(Activity previousActivity)
        {
        }

        protected override void OnStop(Activity nextActivity)
        {
        }
    }
}
