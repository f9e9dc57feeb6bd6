/*
 * An availability condition that passes when the level-consumption owner says a loss would cost
 * the player a significant win-streak level. The owner is resolved once per Subscribe call, first
 * from the context seeker and then from the current activity, and is captured by the check
 * delegate. No change event is attached: the subscribe delegate calls onChanged directly, and the
 * unsubscribe delegate is null.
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
		"что в cлучае проигрыша игрок потеряет заработанный уровень в WinStreakEvent\n" +
		"The condition is passed if the source of the current match3 game\n" +
		"has worked in such a way that in the loss ray the player will lose\n" +
		"the earned level in WinStreakEvent")]
	public class ConditionHasWinStreakSignificantLevelConsumption : AvailabilityConditionBase
	{
		[SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			WinStreakEventManager.ILevelConsumptionOwner levelConsumptionOwner = contextSeeker?.FindContext<WinStreakEventManager.ILevelConsumptionOwner>();

			if (levelConsumptionOwner == null)
			{
				// Used when contextSeeker is null or finds nothing. The owner is searched for on
				// the activity the ActivityManager currently returns.
				ContextSeeker.AnalyzeObject(ActivityManager.Instance.GetActivity(), null, null, out levelConsumptionOwner);
			}

			new DelegatableNaiveConditionSubscription(out subscription, (holder) => onChanged?.Invoke(),
				(out TimeSpan? leftTime, out int? increment) =>
				{
					increment = null;
					leftTime = null;
					// The null-conditional and ?? false make a missing owner read as "not
					// significant".
					return levelConsumptionOwner?.HasSignificantWinStreakLevelConsumption ?? false;
				}, null).Start();
		}
	}
}
