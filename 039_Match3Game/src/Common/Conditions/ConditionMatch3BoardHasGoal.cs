/*
 * Reports whether the level's goals include a generic marble goal or a resource goal. The goals
 * are read from the Match3HostController in the context rather than from the board, and the answer
 * is fixed at Subscribe time.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Match3.Game.Mechanics;
using Lime;

namespace Match3.Game.Common.Conditions
{
	[TangerineMenuPath("Match3/Board/")]
	[TangerineTooltip("Нужен для определения, если ли на доске цели такие марблы и ресурсы.\n\nIt is needed to determine if there are such marbles and resources on the board.")]
	public class ConditionMatch3BoardHasGoal : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			Match3HostController match3HostController = contextSeeker?.FindContext<Match3HostController>();
			// Exists is true if at least one goal has either flag set. An empty goal list or a
			// missing controller gives false.
			bool result = match3HostController != null ? match3HostController.Goals.Exists(g => g.IsGenericMarbleGoal || g.IsResourceGoal) : false;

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
