using System;
using CyvaNex.Common.Tournament;
using Cyvinix.Core2.Common.RewardSystem;
using Xunit;

/// <summary>
/// The tournament's scores on the game's server, through the game started in this process
/// (GameRun.Started), as MetaJobsTests takes it.
/// </summary>
public class TournamentScoreTests
{
	[Fact]
	public void ScoresSentInTwoSendsAddUpOnTheServerAsInTheGame()
	{
		var host = GameRun.Started;
		var tournament = TournamentManager.Instance;
		Assert.True(GameRun.Until(() => tournament.ActiveTournament?.State == TournamentManager.TournamentState.Active));
		var score = tournament.GetPlayerScore();
		// The game's reward consumers ask the manager for rewards, which sends the unsent scores.
		bool Sent()
		{
			((IRewardsProvider)tournament).ConsumeReward(null, Array.Empty<IRewardConsumerId>(), null);
			return tournament.ActiveTournament.SavedScoreRecordsCount == tournament.ActiveTournament.ScoreRecords.Count;
		}
		foreach (var count in new[] { 10, 5 }) {
			Assert.True(tournament.TryEarnScore(count));
			Assert.True(GameRun.Until(Sent));
		}

		// The team's fetch brings the server's score back, and the game takes a higher one as earned.
		tournament.TryEarnScore(0);
		Assert.False(GameRun.Until(() => tournament.GetPlayerScore() != score + 15));
	}
}
