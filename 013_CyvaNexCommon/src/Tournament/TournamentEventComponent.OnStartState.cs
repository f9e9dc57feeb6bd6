/*
 * Subscribes the component to the tournament manager when its fill state starts, keeping the
 * handle in tournamentEventSubscription.
 */
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.Tournament
{
	public partial class TournamentEventComponent
	{
		/// <summary>
		/// Filling follows TournamentManager.Changed until OnCleanState.
		/// </summary>
		private void OnStartState()
		{
			TournamentManager.Instance.Changed.Subscribe(ref tournamentEventSubscription, null, fillStateHelper.ModelChangedForSubscription);
		}
	}
}
