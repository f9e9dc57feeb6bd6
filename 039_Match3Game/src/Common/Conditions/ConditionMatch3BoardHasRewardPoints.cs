/*
 * Passes when the level play summary of the Match3HostController found in context has RewardPoints
 * above zero. The value is read once when Subscribe runs. onChanged fires on subscribe, and every
 * check returns that stored value.
 */
namespace Match3.Game.Common.Conditions
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;
	using Cyvinix.Core1.Common.Conditions;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using Match3.Game.Common;

	[TangerineMenuPath("Match3/Board/")]
	[TangerineTooltip("Условие проходит, когда у доски в PlaySummery есть RewardPoints\n" +
		"The condition is passed when the board in PlaySummery has RewardPoints")]
	public class ConditionMatch3BoardHasRewardPoints : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// If the seeker or the host is missing, the lifted comparison with null is false, so
			// the condition fails.
			bool result = contextSeeker?.FindContext<Match3HostController>()?.LevelPlaySummary.RewardPoints > 0;

			new DelegatableNaiveConditionSubscription(
					out subscription,
					onSubscribe: _ => onChanged(),
					onCheck: delegate (out TimeSpan? time, out int? increment)
					{
						increment = null;
						time = null;

						return result;
					})
				.Start();
		}
	}
}
