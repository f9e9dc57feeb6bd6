/*
 * Supplies the active tournament's state as a string subscription. The subscription hooks
 * TournamentManager's Changed event to the given callback, and its teardown delegate unsubscribes
 * the held handle.
 */
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using System;

namespace CyvaNex.Common.Tournament
{
    [TangerineTooltip("Нужен для проксирования состояния TournamentManager.\n\nNeeded for proxying the TournamentManager state.")]
    public class TournamentEventStateProvider : IStateProvider
    {
        public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
        {
            // The value reads "Missing" when there is no manager or no active tournament.
            // Otherwise it is the state's enum name in "G" format.
            new DelegatableNaiveResultSubscription<string>(
                out subscription,
                (holder) =>
                {
                    // If no manager exists at this point, no change notifications are hooked up.
                    TournamentManager.Instance?.Changed.Subscribe(ref holder.Subscription, onChanged: onChanged);
                },
                () => TournamentManager.Instance?.ActiveTournament?.State.ToString("G") ?? "Missing",
                (holder) =>
                {
                    holder.Subscription?.Unsubscribe();
                }).Start();
        }

        [TangerineInspect]
        [TangerineReadOnly]
        [TangerineStaticProperty]
        public string AvailableStates => EnumExtensions.EnumToJoinString<TournamentManager.TournamentState>(", ");
    }
}
