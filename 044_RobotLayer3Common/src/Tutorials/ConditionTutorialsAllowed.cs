/*
 * Reports whether tutorials are enabled by combining a flag in local storage with the tutorials
 * manager's own permission check, and re-evaluates it when that local storage entry changes.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Robot.Layer3.Common.Tutorials
{
	[TangerineMenuPath("Tutorials/")]
	[TangerineTooltip("Нужен для проверки, включены ли туториалы.\n\nUsed to check if tutorials are included.")]
	public class ConditionTutorialsAllowed : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription,
			holder =>
			{
				// Re-evaluation is only prompted by changes to TutorialsManager.LocalStorage, not
				// by changes behind IsTutorialsSystemAllowed.
				AsyncStorage2<LocalUnsafeStorage>.Instance.DataChanged.Subscribe(ref holder.Subscription, null, typeof(TutorialsManager.LocalStorage), b => onChanged());
			},
			(out TimeSpan? leftTime, out int? increment) =>
			{
				increment = null;
				leftTime = null;
				// Because of short-circuiting, the manager check runs only when the local flag is
				// true.
				return AsyncStorage2<LocalUnsafeStorage>.Instance.Get<TutorialsManager.LocalStorage>().IsTutorialsEnabled &&
				TutorialsManager.Instance.IsTutorialsSystemAllowed();
			},
			holder => holder.Subscription.Unsubscribe()).Start();
		}
	}
}
