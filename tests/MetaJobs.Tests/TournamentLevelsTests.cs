using CyvaNex.Common.Tournament;
using Cyvinix.Core2.Common.IntentSystem;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer4.Common;
using Xunit;

/// <summary>The tournament's levels, drawn from the main sequence, through the started game.</summary>
public class TournamentLevelsTests
{
	[Fact]
	public void TournamentLevelsGoOnAfterEveryMainLevelWasDrawn()
	{
		_ = GameRun.Started;
		var tournament = TournamentManager.Instance;
		Assert.True(GameRun.Until(() => tournament.ActiveTournament?.State == TournamentManager.TournamentState.Active));
		var levels = TournamentEventLevelManager.Instance;
		var next = levels.NextPlayerLevel;
		// The main sequence holds three levels and the pattern draws one a win, so the wins run
		// through the whole pool, which then starts over.
		for (var i = 0; i < 4; i++) {
			var won = new TournamentGameProvider.TournamentWonIntent(Match3MetaManager.Instance.BuildLevelId(levels.City.Id, levels.GetNextLevelNumber()));
			((IIntent)won).Handle();
		}
		Assert.Equal(next + 4, levels.NextPlayerLevel);
	}
}
