/*
 * Condition that is met while the current Match3 level forbids exiting; its subscription registers
 * onChanged with Match3Manager when started and removes it in the closing callback.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using JetBrains.Annotations;
using Lime;

namespace Robot.Layer3.Common.Match3Game;

[TangerineMenuPath("Match3/")]
[TangerineTooltip("Нужен для определения, можно ли выйти из уровня.\n\nIt is needed to determine if it is possible to exit the level.")]
public class ConditionMatch3CurrentLevelExitForbidden : AvailabilityConditionBase
{

	public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
		IContextSeeker contextSeeker = null)
	{
		new DelegatableNaiveConditionSubscription(out subscription, _ => { Match3Manager.Instance.Subscribe(onChanged); },
			(out TimeSpan? leftTime, out int? increment) =>
			{
				increment = default;
				leftTime = default;

				var currentLevel = Match3Manager.Instance.CurrentLevel;
				// With no level loaded the result is false, so exit is not reported as forbidden.
				return currentLevel != null && currentLevel.IsExitForbidden;
			},
			_ => { Match3Manager.Instance.Unsubscribe(onChanged); }
		).Start();
	}
}
