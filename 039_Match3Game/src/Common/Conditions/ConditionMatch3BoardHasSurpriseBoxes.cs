/*
 * Passes when the PlayBoard found in context reports a surprise box through
 * HaveSurpriseBoxOnBoard. The answer is taken once at Subscribe and onChanged fires on subscribe.
 * Each check then returns that stored value without asking the board again.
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
	[TangerineTooltip("Нужен для определения, если ли на доске SurpriseBoxes.\n\n" +
		"It is needed to determine if the SurpriseBoxes is on the board.")]
	public class ConditionMatch3BoardHasSurpriseBoxes : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// Comparing with true turns a null from a missing seeker or board into false.
			bool result = contextSeeker?.FindContext<PlayBoard>()?.HaveSurpriseBoxOnBoard() == true;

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
