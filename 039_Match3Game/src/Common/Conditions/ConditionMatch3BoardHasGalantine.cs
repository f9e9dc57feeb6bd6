/*
 * Reports whether any cell of the context's PlayBoard is a galantine cell. It scans EnumerateCells
 * once at Subscribe time and keeps that answer for every check.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Match3.Game.Common.Conditions
{
	[TangerineMenuPath("Match3/Board/")]
	[TangerineTooltip("Нужен для определения, если ли на доске Galantine.\n\nIt is needed to determine if the Galantine is on the board.")]
	public class ConditionMatch3BoardHasGalantine : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			PlayBoard playBoard = contextSeeker?.FindContext<PlayBoard>();
			// Any stops at the first galantine cell. A board with no cells, or no board at all,
			// yields false.
			bool result = playBoard != null ? playBoard.EnumerateCells().Any(c => c.IsGalantine) : false;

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
