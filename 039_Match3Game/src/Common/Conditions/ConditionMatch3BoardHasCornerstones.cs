/*
 * Reports whether the PlayBoard found through the context seeker has cornerstones, using
 * HaveCornerstonesOnBoard, computed once in Subscribe.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Match3.Game.Common.Conditions
{
	[TangerineMenuPath("Match3/Board/")]
	[TangerineTooltip("Нужен для определения, если ли на доске Cornerston.\n\nIt is needed to determine if the Cornerston is on the board.")]
	public class ConditionMatch3BoardHasCornerstones : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			PlayBoard playBoard = contextSeeker?.FindContext<PlayBoard>();
			bool result = playBoard?.HaveCornerstonesOnBoard() ?? false;

			// onSubscribe fires onChanged so the owner checks at once. onCheck only returns the
			// captured result and sets the out parameters to null, since C# requires them to be
			// assigned.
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
