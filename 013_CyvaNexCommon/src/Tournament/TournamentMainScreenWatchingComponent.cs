/*
 * While Enabled is true, each animation update tells TournamentManager that the main tournament
 * screen was opened, unless the active tournament already marks it as watched.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;
using Yuzu;

namespace CyvaNex.Common.Tournament
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Tournament Event/")]
	[TangerineTooltip("Компонент, по Enabled оповещающий TournamentManager, что основной экран турнира просмотрен.\n\nComponent need to notify TournamentManager that Main screen is watched on Enabled flag.")]
	public class TournamentMainScreenWatchingComponent : CitronComponent<TournamentMainScreenWatchingComponent>
	{
		protected override void OnAnimated()
		{
			base.OnAnimated();

			if (Enabled) {
				// With no manager or no active tournament, the lifted negation yields null and ??
				// turns it into false, so nothing is called.
				if (!TournamentManager.Instance?.ActiveTournament?.MainScreenWatched ?? false) {
					TournamentManager.Instance?.OnMainScreenOpened();
				}
			}
		}

		bool enabled;
		[YuzuMember]
		public bool Enabled
		{
			get => enabled;
			[System.Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref enabled, value);
		}
	}
}
