/*
 * An availability condition that is true while TutorialsManager reports an active tutorial:
 * starting the subscription registers onChanged with TutorialsManager, stopping it unregisters the
 * same delegate, and each check reads HasActiveTutorial.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Robot.Layer3.Common.Tutorials
{
	[TangerineMenuPath("Tutorials/")]
	[TangerineTooltip("Проверяет есть ли активный туториал.\n\nChecks if there is an active tutorial.")]
	public class ConditionTutorialActive : AvailabilityConditionBase
	{
		public override void Subscribe(
			out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(
				out subscription,
				_ => { TutorialsManager.Instance.Subscribe(onChanged); },
				OnCheck,
				_ => { TutorialsManager.Instance.Unsubscribe(onChanged); } ).Start();
		}

		/// <summary>
		/// No countdown or increment is reported, so the result is a plain yes or no taken at check
		/// time.
		/// </summary>
		private bool OnCheck(out TimeSpan? leftTime, out int? increment)
		{
			increment = null;
			leftTime = null;

			return TutorialsManager.Instance.HasActiveTutorial;
		}
	}
}
