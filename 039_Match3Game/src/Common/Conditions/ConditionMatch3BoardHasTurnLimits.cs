/*
 * Passes when the Match3HostController found in context reports a turn limit above zero. The limit
 * is read once at Subscribe and onChanged fires on subscribe. Each check returns that stored
 * result.
 */
namespace Match3.Game.Common.Conditions
{
	using Cyvinix.Core1.Common.Conditions;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using Match3.Game.Common;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;

	[TangerineMenuPath("Match3/Board/")]
	[TangerineTooltip("Нужен для определения, если ли на доске есть лимит на ходы.\n\n" +
		"It is used to determine if there is a limit on moves on the board.")]
	public class ConditionMatch3BoardHasTurnLimits : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// A limit of 0 and a missing host both give false, because null compared with 0 is
			// false.
			bool result = contextSeeker?.FindContext<Match3HostController>()?.GetTurnLimit() > 0;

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
