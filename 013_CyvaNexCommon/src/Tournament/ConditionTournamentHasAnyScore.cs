/*
 * Availability condition that holds while the active tournament's score is above zero; a missing
 * manager or tournament makes the lifted comparison false. It is re-checked on the tournament
 * manager's Changed notifications.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.Tournament {
	public class ConditionTournamentHasAnyScore : AvailabilityConditionBase {
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker? contextSeeker = null) {
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder => {
					TournamentManager.Instance?.Changed.Subscribe(ref holder.Subscription, onChanged: onChanged);
				},
				(out TimeSpan? leftTime, out int? increment) => {
					increment = null;
					leftTime = null;
					return TournamentManager.Instance?.ActiveTournament?.Score > 0;
				},
				holder => holder.Subscription?.Unsubscribe()
				).Start();
		}
	}
}
