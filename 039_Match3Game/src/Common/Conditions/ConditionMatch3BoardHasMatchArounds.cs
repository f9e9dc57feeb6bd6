/*
 * Reports whether the context's PlayBoard has any MatchArounds, judged by NumMatchAroundsHits
 * being above zero, as a snapshot taken when Subscribe runs.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.Mechanics;

namespace Match3.Game.Common.Conditions
{
	[TangerineMenuPath("Match3/Board/")]
	[TangerineTooltip("Нужен для определения, если ли на доске MatchArounds.\n\nIt is needed to determine if the MatchArounds is on the board.")]
	public class ConditionMatch3BoardHasMatchArounds : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			PlayBoard playBoard = contextSeeker?.FindContext<PlayBoard>();
			// A count of 0 or a missing board gives false, and a count of 1 already gives true.
			// Every check returns this one value.
			bool result = playBoard != null ? (playBoard.NumMatchAroundsHits() > 0) : false;

			new DelegatableNaiveConditionSubscription(out subscription,
				onSubscribe: untilSubscribed => onChanged(),
				onCheck: (out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;
					return result;
				}).Start();
		}
	}
}
