/*
 * An availability condition that passes when a level-consumption owner reports any win-streak
 * involvement. The owner is looked up once, when Subscribe runs: first through the given context
 * seeker, then in the current activity. The subscribe delegate calls onChanged directly instead of
 * attaching to an event, and no unsubscribe delegate is passed. So the result changes only when
 * the check delegate is evaluated again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;

namespace CyvaNex.Common.WinStreakEvent
{
	[TangerineMenuPath("Win Streak Event/")]
	[TangerineTooltip("Условие проходит, если источник текущей матч3 игры отработал так,\n" +
		"что так или иначе в нем участвовует WinStreakEvent\n" +
		"The condition is passed if the source of the current match3 of\n" +
		"the game has worked in such a way that WinStreakEvent takes part\n" +
		"in it in one way or another.")]
	public class ConditionHasWinStreakAnyInvolvement : AvailabilityConditionBase
	{
		[SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			WinStreakEventManager.ILevelConsumptionOwner levelConsumptionOwner = contextSeeker?.FindContext<WinStreakEventManager.ILevelConsumptionOwner>();

			if (levelConsumptionOwner == null)
			{
				// Fallback when there is no seeker or it finds no owner. The out value may still
				// be null afterwards, which the check handles.
				ContextSeeker.AnalyzeObject(ActivityManager.Instance.GetActivity(), null, null, out levelConsumptionOwner);
			}

			new DelegatableNaiveConditionSubscription(out subscription, (holder) => onChanged?.Invoke(),
				(out TimeSpan? leftTime, out int? increment) =>
				{
					increment = null;
					leftTime = null;
					// With no owner the condition fails rather than throwing. No time or increment
					// is reported.
					return levelConsumptionOwner?.HasAnyWinStreakInvolvement ?? false;
				}, null).Start();
		}
	}
}
