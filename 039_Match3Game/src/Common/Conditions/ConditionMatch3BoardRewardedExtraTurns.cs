/*
 * Passes when the extension of the Match3HostController found in context has
 * IsExtraTurnsBonusesWithReward set. The flag is read once at Subscribe and onChanged fires on
 * subscribe. Every check returns that stored result without reading the host again.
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
	[TangerineTooltip("Условие проходит, когда бонусы за дополнительные ходы могут содержать ревордные очки\n" +
		"The condition is passed when bonuses for extra moves can contain reward points")]
	public class ConditionMatch3BoardRewardedExtraTurns : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			Match3HostController host = contextSeeker?.FindContext<Match3HostController>();

			// A missing seeker or host yields null, and null compared with true gives false.
			bool result = host?.extension.IsExtraTurnsBonusesWithReward == true;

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
