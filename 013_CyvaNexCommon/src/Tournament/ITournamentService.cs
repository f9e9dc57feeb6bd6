/*
 * Declares the contract for tournament backends: registering a player, sending a score change,
 * fetching a team's opponents and exposing tournament infos, with each operation reporting through
 * a callback instead of a return value. The nested classes are the request and result shapes those
 * calls pass.
 */
using System;
using System.Collections.Generic;
using Core1 = Cyvinix.Core1.Common;

namespace CyvaNex.Common.Tournament
{
	public interface ITournamentService
	{
		Core1.Utils.SubscriptionHelper Changed { get; }
		bool IsTournamentsInfosLoaded { get; }
		string PlayerSaveId { get; }
		Dictionary<string, TournamentInfo> TournamentsInfos { get; }

		void UpdateConfig();
		void RegisterPlayer(RegisterPlayerInfo info, Action<RegistrationResult> callback);
		void SendScore(SendScoreInfo info, Action<SendScoreResult> callback);
		void FetchTeam(FetchTeamInfo info, Action<FetchTeamResult> callback);

		/// <summary>
		/// DummyTournamentService reads only TournamentId, PlayerName and Score from this request.
		/// </summary>
		public class RegisterPlayerInfo
		{
			public string TournamentId { get; set; }
			public int Score { get; set; }
			public string TeamId { get; set; }
			public string PlayerName { get; set; }
			public int PlayerLevel { get; set; }
			public string PlayerLang { get; set; }
			public string AvatarId { get; set; }
		}

		/// <summary>
		/// On failure the dummy sets only TournamentId and Success, leaving TeamId null and Score
		/// 0.
		/// </summary>
		public class RegistrationResult
		{
			public string TournamentId { get; set; }
			public bool Success { get; set; }//Expected to success registration
			public string TeamId { get; set; }
			public int Score { get; set; }//Player score
		}

		/// <summary>
		/// DummyTournamentService uses only ScoreDelta and adds it to the stored score instead of
		/// replacing that score.
		/// </summary>
		public class SendScoreInfo
		{
			public string TournamentId { get; set; }
			public int ScoreDelta { get; set; }
			public string TeamId { get; set; }
			public string PlayerName { get; set; }
			public int PlayerLevel { get; set; }
			public string AvatarId { get; set; }
			public List<TournamentManager.ScoreRecord> ScoreRecords { get; set; } = new List<TournamentManager.ScoreRecord>();
		}

		public class SendScoreResult
		{
			public bool Success { get; set; }//Expected to success score sending
			/// <summary>
			/// DummyTournamentService never sets this, so there it stays false even when no player
			/// is registered.
			/// </summary>
			public bool NeedRegistration { get; set; }
			public int Score { get; set; }//Player score after result processing
		}

		/// <summary>
		/// The dummy compares only TeamId with its stored team id.
		/// </summary>
		public class FetchTeamInfo
		{
			public string TournamentId { get; set; }
			public string TeamId { get; set; }
		}

		public class FetchTeamResult
		{
			/// <summary>
			/// Score of the registered player; the dummy returns 0 when none is stored.
			/// </summary>
			public int PlayerScore { get; set; }
			public List<TournamentMember> Opponents { get; set; } = new List<TournamentMember>(); 
		}
	}
}
