/*
 * Availability condition that is true when the active tournament reports its main screen as
 * watched, and false when there is no tournament manager or no active tournament. It is re-checked
 * on each Changed notification from the tournament manager, reports no remaining time or
 * increment, and unsubscribes when stopped.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.Tournament {
	[TangerineMenuPath("Tournament Event/")]
	[TangerineTooltip("Заходил ли игрок в турнирный экран в течении текущего турнира.\n\nAre the player has entered the tournament screen during the current tournament.")]
	public class ConditionIsTournamentMainScreenWatched : AvailabilityConditionBase {
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker? contextSeeker = null) {
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder => {
					TournamentManager.Instance?.Changed.Subscribe(ref holder.Subscription, onChanged: onChanged);
				},
				(out TimeSpan? leftTime, out int? increment) => {
					increment = null;
					leftTime = null;
					return TournamentManager.Instance?.ActiveTournament?.MainScreenWatched ?? false;
				},
				holder => holder.Subscription?.Unsubscribe()
				).Start();
		}
	}
}
