/*
 * Talks to the contest server on behalf of the tournament layer. It loads the contest
 * configuration for the current save, registers the player, sends scores and fetches a team's
 * opponents. The constructor subscribes to authorization changes, and each new non-null save id
 * starts a config request that repeats on a five-minute interval; successful results replace
 * TournamentsInfos and raise Changed. Each operation keeps one request of its kind in a field and
 * disposes the previous one before starting another. A completion handler ignores any request no
 * longer held in that field, so a replaced request never reaches its callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.Tournament;
using Cyvinix.Solvelix.Common.Authorization;
using Quarenia.Network;
using Quarenia.Solvelix.Server.Requests;
using Quarenia.Solvelix.Server.Requests.Contest;

namespace Cyvinix.Solvelix.Common.Tournament
{
	public class SolvelixTournamentService : ITournamentService
	{
		#region ITournamentService Implementation

		public SubscriptionHelper Changed { get; } = new BasicSubscriptionHelper("SolvelixTournamentService");

		/// <summary>
		/// Replaced as a whole by each successful config response, so a caller holding the old
		/// dictionary keeps the old contents.
		/// </summary>
		public Dictionary<string, TournamentInfo> TournamentsInfos { get; private set; } = new Dictionary<string, TournamentInfo>();

		/// <summary>
		/// Set by the first successful config response and never reset, even when the save id
		/// changes.
		/// </summary>
		public bool IsTournamentsInfosLoaded { get; private set; }

		string ITournamentService.PlayerSaveId => saveId;
		#endregion

		public SolvelixTournamentService(string contestType)
		{
			this.contestType = contestType;
			// This subscription is what starts the first config load; until a save id arrives,
			// getConfigRequest stays null.
			SolvelixAuthorization.Instance.Changed.Subscribe(ref subscription, null, AuthorizationChanged);
		}

		/// <summary>
		/// Does nothing before the first non-null save id, because no config request exists yet.
		/// </summary>
		public void UpdateConfig()
			=> getConfigRequest?.Repeat();

		public void RegisterPlayer(ITournamentService.RegisterPlayerInfo info, Action<ITournamentService.RegistrationResult> callback)
		{
			// A pending score submission is disposed as well as any earlier registration before
			// the new registration starts.
			sendScoreRequest?.Dispose();
			registerPlayerRequest?.Dispose();
			registerPlayerRequest = NetworkManager.Instance.ExecuteRequest(
				requestAction: new RegisterContestPlayerAction(new RegisterContestPlayerInfo
				{
					SaveId = SolvelixAuthorization.Instance.SaveId,
					ContestId = info.TournamentId,
					Score = info.Score,
					TeamId = info.TeamId,
					AvatarId = info.AvatarId,
					PlayerLanguage = info.PlayerLang,
					PlayerLevel = info.PlayerLevel,
					PlayerName = info.PlayerName,
					LocalTime = TimeManager.Instance.Now.UtcDateTime
				}),
				responseHandler: RegisterContestPlayerAction.DefaultHandler,
				requestParams: new RequestParams(
					BatchingType.Batch,
					CachingType.NoCache,
					() => SolvelixAuthorization.Instance.SaveId,
					repeatStrategy: RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(5), 2)));

			registerPlayerRequest.Changed += r =>
			{
				// Skips events from a registration that has since been replaced, and events while
				// the request is still running.
				if (r != registerPlayerRequest || r.IsActive)
					return;

				// With no error, a callback is made only when the request completed successfully;
				// other final states produce none.
				if (r.Error != null)
				{
					// A server error carrying a payload reports the team id from the server; any
					// other error echoes the requested team id. Both report failure with no score.
					var serverError = r.Error as StandartServerError<RegisterContestPlayerError>;
					if (serverError != null && serverError.Error.Payload != null)
					{
						callback?.Invoke(new ITournamentService.RegistrationResult
						{
							TeamId = serverError.Error.Payload.TeamId,
							TournamentId = info.TournamentId,
							Success = false
						});
					}
					else
						callback?.Invoke(new ITournamentService.RegistrationResult
						{
							TeamId = info.TeamId,
							TournamentId = info.TournamentId,
							Success = false
						});
				}
				else if (r.IsCompeteSuccessful)
					callback?.Invoke(new ITournamentService.RegistrationResult
					{
						TeamId = r.Response.TeamId,
						Score = r.Response.Score,
						TournamentId = info.TournamentId,
						Success = true
					});
			};
		}

		public void SendScore(ITournamentService.SendScoreInfo info, Action<ITournamentService.SendScoreResult> callback)
		{
			sendScoreRequest?.Dispose();
			// Score records are sorted by begin time before sending, and each record has Moves set
			// to 99.
			sendScoreRequest = NetworkManager.Instance.ExecuteRequest(
				requestAction: new SendContestScoreAction(new SendContestScoreInfo
				{
					SaveId = SolvelixAuthorization.Instance.SaveId,
					ContestId = info.TournamentId,
					Delta = info.ScoreDelta,
					Scores = info.ScoreRecords.Select(r => new ContestScoreRecord
					{
						BeginTime = r.StartDate.UtcDateTime,
						EndTime = r.EndDate.UtcDateTime,
						Count = r.GameCount,
						Score = r.Score,
						Moves = 99
					}).OrderBy(r => r.UnixBeginTime).ToList(),
					TeamId = info.TeamId,
					AvatarId = info.AvatarId,
					PlayerLevel = info.PlayerLevel,
					PlayerName = info.PlayerName,
					LocalTime = TimeManager.Instance.Now.UtcDateTime
				}),
				responseHandler: SendContestScoreAction.DefaultHandler,
				requestParams: new RequestParams(
					BatchingType.Batch,
					CachingType.NoCache,
					() => SolvelixAuthorization.Instance.SaveId,
					repeatStrategy: RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(5), 2)));

			sendScoreRequest.Changed += r =>
			{
				if (r != sendScoreRequest || r.IsActive)
					return;

				if (r.Error != null)
				{
					var serverError = r.Error as StandartServerError<SendContestScoreError>;
					if (serverError != null)
					{
						// Score is the server's value only for an UpdatedTooManyTimes payload and
						// -1 otherwise. NeedRegistration is true for the error code "No player" or
						// a NoPlayer payload status. Errors of other types give -1 and leave
						// NeedRegistration false.
						callback?.Invoke(new ITournamentService.SendScoreResult
						{
							Score = serverError.Error.Payload != null && serverError.Error.Payload.Status == SendContestScoreError.Status.UpdatedTooManyTimes ? serverError.Error.Payload.Score : -1,
							Success = false,
							NeedRegistration = serverError.Error.Code == "No player" || (serverError.Error.Payload != null && serverError.Error.Payload.Status == SendContestScoreError.Status.NoPlayer)
						});
					}
					else
						callback?.Invoke(new ITournamentService.SendScoreResult
						{
							Score = -1,
							Success = false
						});
				}
				else if (r.IsCompeteSuccessful)
					callback?.Invoke(new ITournamentService.SendScoreResult
					{
						Success = true
					});
			};
		}

		public void FetchTeam(ITournamentService.FetchTeamInfo info, Action<ITournamentService.FetchTeamResult> callback)
		{
			fetchTeamRequest?.Dispose();
			// Unlike registration and score sending, team fetches use ForceUpdate caching.
			fetchTeamRequest = NetworkManager.Instance.ExecuteRequest(
				requestAction: new FetchContestTeamAction(new FetchContestTeamInfo
				{
					SaveId = SolvelixAuthorization.Instance.SaveId,
					ContestId = info.TournamentId,
					TeamId = info.TeamId,
					LocalTime = TimeManager.Instance.Now.UtcDateTime
				}),
				responseHandler: FetchContestTeamAction.DefaultHandler,
				requestParams: new RequestParams(
					BatchingType.Batch,
					CachingType.ForceUpdate,
					() => SolvelixAuthorization.Instance.SaveId,
					repeatStrategy: RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(5), 2)));

			fetchTeamRequest.Changed += r =>
			{
				if (r != fetchTeamRequest || r.IsActive)
					return;

				HandleFetchTeamRequestResult();
			};

			// Called once right after subscribing, so a request that has already succeeded by then
			// is reported without waiting for a Changed event.
			HandleFetchTeamRequestResult();

			void HandleFetchTeamRequestResult()
			{
				// Reads the field rather than the event's request; failures and pending states
				// produce no callback at all.
				if (fetchTeamRequest == null || !fetchTeamRequest.IsCompeteSuccessful)
					return;

				callback?.Invoke(new ITournamentService.FetchTeamResult
				{
					PlayerScore = fetchTeamRequest.Response.Score,
					Opponents = fetchTeamRequest.Response.Opponents.Select(op => new TournamentMember
					{
						SaveId = op.SaveId,
						Score = op.Score,
						Name = op.PlayerName,
						Level = op.PlayerLevel,
						AvatarId = op.AvatarId
					}).ToList()
				});
			}
		}

		#region Implementation

		/// <summary>
		/// Passed to every config request alongside the save id.
		/// </summary>
		readonly string contestType;
		ISubscription subscription;

		/// <summary>
		/// Last save id seen from authorization; comparing against it means a notification that
		/// repeats the same id starts no new request.
		/// </summary>
		string saveId;

		NetworkRequest<GetContestsConfigResult> getConfigRequest;
		NetworkRequest<RegisterContestPlayerResult> registerPlayerRequest;
		NetworkRequest<FetchContestTeamResult> fetchTeamRequest;
		NetworkRequest<object> sendScoreRequest;

		//Subscribe player save id changed
		private void AuthorizationChanged()
		{
			if (saveId != SolvelixAuthorization.Instance.SaveId)
			{
				saveId = SolvelixAuthorization.Instance.SaveId;
				// A null save id starts no request, and TournamentsInfos keeps whatever it last
				// held.
				if (saveId != null)
				{
					//Request player certain tournaments infos from the server
					getConfigRequest = NetworkManager.Instance.ExecuteRequest(
						requestAction: new GetContestsConfigAction(SolvelixAuthorization.Instance.SaveId, this.contestType),
						responseHandler: GetContestsConfigAction.DefaultHandler,
						requestParams: new RequestParams(
							BatchingType.Batch,
							CachingType.ForceUpdate,
							() => SolvelixAuthorization.Instance.SaveId,
							repeatStrategy: new CompoundRepeatStrategy(
								RepeatRequestStrategies.FixedInterval(false, TimeSpan.FromMinutes(5)),
								RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(5), 2))));

					// Every successful completion, including each repeat, rebuilds
					// TournamentsInfos; failed completions leave it unchanged.
					getConfigRequest.Changed += r =>
					{
						if (r != getConfigRequest || r.IsActive)
							return;

						if (r.IsCompeteSuccessful)
							HandleGetConfigRequestResult(r.Response);
					};
				}
			}
		}

		/// <summary>
		/// Entries are keyed by the contest ids from the response keys. The loaded flag and
		/// dictionary are updated before Changed fires, so listeners read the new data.
		/// </summary>
		void HandleGetConfigRequestResult(GetContestsConfigResult getContestsConfigResult)
		{
			IsTournamentsInfosLoaded = true;
			TournamentsInfos = getContestsConfigResult.Contests
				.Select(kv => new TournamentInfo
				{
					Id = kv.Key,
					StartDate = kv.Value.StartTime,
					EndDate = kv.Value.EndTime,
					BlindTimeDuration = kv.Value.BlindTimespan,
					CloseTimeDuration = kv.Value.CloseTimespan
				})
				.ToDictionary(t => t.Id);

			Changed.Notify();
		}

		#endregion
	}
}
