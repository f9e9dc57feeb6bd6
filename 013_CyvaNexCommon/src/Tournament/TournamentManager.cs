/*
 * Keeps one persisted tournament and moves it through registration, score earning, score sending,
 * summarizing and reward claiming. The tournament is stored as a TournamentEventItem in
 * AsyncStorage, and its state is derived each time from its flags and the current time. When no
 * tournament is stored, FillState picks an available one from servicesMap; when one is stored,
 * FillState registers the player and fetches the team. FillState runs through fillStateHelper
 * whenever the model changes. Earned scores become ScoreRecords, and SendScoreIfNeeded sends the
 * unsent ones. As a rewards provider, ConsumeReward turns the current state into info, tutorial,
 * screen, score and final rewards. Activate must be called once before Instance is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Fragments;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;
using Lime;
using Yuzu;
using RewardSystem = Cyvinix.Core2.Common.RewardSystem;
using AsyncStorage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>;

namespace CyvaNex.Common.Tournament
{
	public partial class TournamentManager : RewardSystem.IRewardsProvider
	{
		/// <summary>
		/// Never stored. TournamentEventItem.State computes it from Registered, RewardClaimed and
		/// the current time against Info.EndDate.
		/// </summary>
		public enum TournamentState
		{
			Registration,
			Active,
			Summarizing,
			ClaimReward,
			Finished,
		}

		/// <summary>
		/// OnInfoPresenting receives IsInfoWatchedByPlayer, so a consumer can tell an info screen
		/// opened by ShowEventInfo from one shown automatically.
		/// </summary>
		public interface IEventsConsumer
		{
			void OnScoresEarning(int score);
			void OnEventRewardClaiming(RewardSystem.RewardType reward);
			void OnInfoPresenting(bool byPlayer);
		}

		private const string CommonScoresTransition = "CommonTournamentEventScoresTransition";

		/// <summary>
		/// Set only by Activate; a second activation throws.
		/// </summary>
		public static TournamentManager Instance { get; private set; }

		/// <summary>
		/// Notified after FillState, after team results, and when ConsumeReward sees the derived
		/// state change.
		/// </summary>
		public readonly SubscriptionHelper Changed;

		private readonly ITournamentEnvironment environment;
		private readonly IEventsConsumer eventsConsumer;
		private readonly Func<string, ITournamentService> serviceFactory;
		private readonly int rewardSystemPriority;
		/// <summary>
		/// Built with FillState as its callback; ModelChanged calls on it request a refill.
		/// </summary>
		private readonly FillStateHelper fillStateHelper;

		private TournamentEventDescription description;

		private ISubscription storageSubscription;
		private TransitionalNumberManager.ISubscription commonTransitionSubscription;

		/// <summary>
		/// True while one RegisterPlayer request is in flight. It stops FillState from sending a
		/// second request.
		/// </summary>
		private bool isRegistrationActive;
		/// <summary>
		/// True while one SendScore request is in flight. It also makes TryEarnScore append new
		/// records instead of merging into a record that may be in the batch being sent.
		/// </summary>
		private bool isScoreSendActive;
		/// <summary>
		/// Recomputed at each game start and cleared with the tournament. While set, TryEarnScore
		/// refuses all gains, including corrections from the server.
		/// </summary>
		private bool scoreGainLocked;
		private bool needOpenEventScreen;
		/// <summary>
		/// Set by TryStartNextLevel and moved into needOpenEventScreen at the next TrackGameStart,
		/// so the event screen opens after that game.
		/// </summary>
		private bool needOpenScreenAfterMatch3;
		private bool wantClaimReward;
		/// <summary>
		/// Used as StartDate of score records earned after the game starts.
		/// </summary>
		private DateTimeOffset lastGameStartDate;

		/// <summary>
		/// Last state seen by ConsumeReward, kept so Changed fires only when the state differs.
		/// </summary>
		private TournamentState? savedState;
		/// <summary>
		/// Pending score gain for the scores consumer. Each positive TryEarnScore replaces it, so
		/// an unconsumed earlier gain is dropped and only the latest count is shown.
		/// </summary>
		private RewardSystem.RewardType scoresEarnedRewardType;
		string lastAttemptedToRegisterTournamentId;
		/// <summary>
		/// Captured from the service when registration starts and used as the player's SaveId in
		/// GetPlayer.
		/// </summary>
		private string savedPlayerSaveId;

		private readonly Dictionary<TournamentType, ITournamentService> servicesMap = new Dictionary<TournamentType, ITournamentService>();
		private readonly Dictionary<TournamentType, ValueHolderClass<ISubscription>> servicesSubscriptionMap = new Dictionary<TournamentType, ValueHolderClass<ISubscription>>();

		/// <summary>
		/// Read from storage on every access and null when no tournament is active; callers re-read
		/// it after async callbacks.
		/// </summary>
		public TournamentEventItem ActiveTournament => AsyncStorage.Instance.Get<Storage>().ActiveTournament;

		public int NextLevelNumber => environment.GetPlayerLevel();

		private TournamentManager(
			ITournamentEnvironment environment,
			IEventsConsumer eventsConsumer,
			Func<string, ITournamentService> serviceFactory,
			int rewardSystemPriority
		)
		{
			this.environment = environment;
			this.eventsConsumer = eventsConsumer;
			this.serviceFactory = serviceFactory;
			this.rewardSystemPriority = rewardSystemPriority;
			Changed = new BasicSubscriptionHelper(nameof(TournamentManager));
			fillStateHelper = new FillStateHelper(false, true, false, FillState);
		}

		private void FillState(bool animated)
		{
			// No tournament yet: the first service whose type is available and that has a
			// registrable tournament becomes active, and break stops the search there.
			if (ActiveTournament == null)
			{
				foreach (var (type, service) in servicesMap) {
					var conditionCheck = true;
					if (conditionCheck && type.AvailabilityConditions.CheckImmediately(null))
					{
						var availableTournament = service.TournamentsInfos.Values.FirstOrDefault(info => info.RegisterationAvailable);
						if (availableTournament != null) {
							AsyncStorage.Change<Storage>((ref Storage s) => {
								s.ActiveTournament = new TournamentEventItem {
									Info = availableTournament,
									Type = type.Id,
								};
							}, true);
							break;
						}
					}
				}
			} else {
				// FirstOrDefault on the map yields a default pair with null key and service when
				// the stored type has no service; the progress is then dropped.
				var (type, service) = servicesMap.FirstOrDefault(t => t.Key.Id == ActiveTournament.Type);
				if (service == null) {
					ResetTournamentProgress();
					return;
				}
				FetchTeam();
				var info = ActiveTournament.Info;
				switch (ActiveTournament.State)
				{
					case TournamentState.Registration:
						// Registration only happens while the tournament still accepts it;
						// otherwise the stored tournament is discarded so another can be chosen.
						if (info.RegisterationAvailable) {
							// There is one registration attempt per tournament id. Another attempt
							// is made only after ResetTournamentProgress, or a score send that finds
							// the registration lost, clears the remembered id.
							if (isRegistrationActive || lastAttemptedToRegisterTournamentId == info.Id) {
								break;
							}
							isRegistrationActive = true;
							lastAttemptedToRegisterTournamentId = info.Id;
							// Recorded before the request so GetPlayer has an id even while
							// registration is pending.
							savedPlayerSaveId = service.PlayerSaveId;
							service.RegisterPlayer(new ITournamentService.RegisterPlayerInfo {
								TeamId = ActiveTournament.TeamId,
								Score = GetPlayerScore(),
								TournamentId = ActiveTournament.Id,
								PlayerName = environment.GetPlayerName(),
								PlayerLevel = environment.GetPlayerLevel(),
								AvatarId = environment.GetAvatarId(),
								PlayerLang = environment.GetPlayerLang(),
							}, HandleRegistrationResult);
						} else {
							ResetTournamentProgress();
						}
						break;
					case TournamentState.ClaimReward:
						if (ActiveTournament.RewardClaimed) {
							ResetTournamentProgress();
						}
						break;
					default:
						break;
				}
			}
			Changed?.Notify();
		}

		/// <summary>
		/// The last record holds the running total, so that is the score. For view, the pending
		/// transitional amount is added: last total 120 and transition value 30 give 150.
		/// </summary>
		public int GetPlayerScore(bool isForView = false)
		{
			if (ActiveTournament != null)
			{
				int score = ActiveTournament.ScoreRecords.LastOrDefault()?.Score ?? 0;
				if (isForView) {
					score += (int)commonTransitionSubscription.Value;
				}
				return score;
			}
			return 0;
		}

		/// <summary>
		/// Stops at the player in the lazy enumeration; if the player is not found, place 1 is
		/// returned.
		/// </summary>
		public int PlayerLeaderboardPlace => EnumerateTeam(false).FirstOrDefault(m => m.IsPlayer)?.LeaderbordPlace ?? 1;

		/// <summary>
		/// Sorting ascending and then reversing gives descending scores, with the player ahead of
		/// equal scores. Places are written onto the opponent objects as the sequence is
		/// enumerated. Example: player 50, opponents 70 and 50 give places 70→1, player→2, other→3.
		/// </summary>
		public IEnumerable<TournamentMember> EnumerateTeam(bool isForView)
		{
			var player = Instance.GetPlayer(isForView);
			var members = new List<TournamentMember> { player };
			members.AddRange(Instance.ActiveTournament.Opponents);
			members.Sort(CompareMembers);
			members.Reverse();
			int place = 1;
			foreach (var member in members)
			{
				member.LeaderbordPlace = place++;
				yield return member;
			}
		}

		/// <summary>
		/// Orders by score, then puts the player above an equal opponent, then by Name and SaveId,
		/// so the order is stable for a given data set.
		/// </summary>
		private static int CompareMembers(TournamentMember a, TournamentMember b)
		{
			if (a == null) return b == null ? 0 : -1;
			if (b == null) return 1;
			var scoreComp = a.Score.CompareTo(b.Score);
			if (scoreComp != 0) return scoreComp;
			if (a.IsPlayer) return 1;
			if (b.IsPlayer) return -1;
			var nameComp = a.Name.CompareTo(b.Name);
			if (nameComp != 0) return nameComp;
			var idComp = a.SaveId.CompareTo(b.SaveId);
			if (idComp != 0) return idComp;
			return scoreComp;
		}

		/// <summary>
		/// Null when nothing is active or when the stored type has no registered service.
		/// </summary>
		private ITournamentService GetActiveService()
		{
			if (ActiveTournament != null) {
				var (type, service) = servicesMap.FirstOrDefault(t => t.Key.Id == ActiveTournament.Type);
				return service;
			}
			return null;
		}

		/// <summary>
		/// Besides clearing storage, resets both registration guards so the next FillState may pick
		/// and register a new tournament.
		/// </summary>
		private void ResetTournamentProgress()
		{
			AsyncStorage.Change<Storage>(ClearActiveTournament, true);
			isRegistrationActive = false;
			lastAttemptedToRegisterTournamentId = null;
		}

		private void HandleModelChanged(Type type)
		{
			fillStateHelper.ModelChanged(null, false);
		}

		/// <summary>
		/// Runs inside the storage change and also lifts the score lock, since a locked gain
		/// belongs to the dropped tournament.
		/// </summary>
		private void ClearActiveTournament(ref Storage s)
		{
			s.ActiveTournament = null;
			scoreGainLocked = false;
		}

		/// <summary>
		/// Stores the team and success flag. If the server knows a higher score, the difference is
		/// earned and all records count as saved, so that score is not sent back. Example: local
		/// 40, server 100 earns 60, giving a total of 100.
		/// </summary>
		private void HandleRegistrationResult(ITournamentService.RegistrationResult result)
		{
			isRegistrationActive = false;
			AsyncStorage.Change<Storage>((ref Storage s) => {
				s.ActiveTournament.TeamId = result.TeamId;
				s.ActiveTournament.Registered = result.Success;
				if (s.ActiveTournament.Score < result.Score) {
					if (TryEarnScore(result.Score - s.ActiveTournament.Score)) {
						s.ActiveTournament.SavedScoreRecordsCount = s.ActiveTournament.ScoreRecords.Count;
					}
				}
			}, true);
		}

		/// <summary>
		/// Does nothing until registration has produced a TeamId; the result arrives in
		/// HandleFetchTeamResult.
		/// </summary>
		private void FetchTeam()
		{
			if (ActiveTournament?.TeamId != null) {
				var service = GetActiveService();
				if (service != null) {
					service.FetchTeam(
						new ITournamentService.FetchTeamInfo {
							TournamentId = ActiveTournament.Id,
							TeamId = ActiveTournament.TeamId,
						},
						HandleFetchTeamResult
					);
				}
			}
		}

		/// <summary>
		/// Builds a fresh member on each call from the environment and the current score.
		/// </summary>
		private TournamentMember GetPlayer(bool isForView) => new TournamentMember {
			SaveId = savedPlayerSaveId,
			IsPlayer = true,
			Name = environment.GetPlayerName(),
			Level = environment.GetPlayerLevel(),
			Score = GetPlayerScore(isForView),
			AvatarId = environment.GetAvatarId(),
		};

		private void SendScoreIfNeeded()
		{
			if (ActiveTournament == null)
			{
				return;
			}

			var service = GetActiveService();
			if (service ==  null) {
				return;
			}

			// Records past SavedScoreRecordsCount are unsent. The count is captured now, so
			// records added during the request stay unsent for the next call.
			var currentScoreRecordsCount = ActiveTournament.ScoreRecords.Count;
			if (!isScoreSendActive && ActiveTournament.SavedScoreRecordsCount < currentScoreRecordsCount) {
				isScoreSendActive = true;
				var newRecords = ActiveTournament.ScoreRecords.Skip(ActiveTournament.SavedScoreRecordsCount).ToList();
				service.SendScore(
					new ITournamentService.SendScoreInfo {
						TournamentId = ActiveTournament.Id,
						TeamId = ActiveTournament.TeamId,
						PlayerName = environment.GetPlayerName(),
						PlayerLevel = environment.GetPlayerLevel(),
						AvatarId = environment.GetAvatarId(),
						ScoreRecords = newRecords,
						ScoreDelta = newRecords[^1].Score - (ActiveTournament.SavedScoreRecordsCount > 0 ? ActiveTournament.ScoreRecords[ActiveTournament.SavedScoreRecordsCount - 1].Score : 0),
					},
					result =>
					{
						isScoreSendActive = false;
						if (ActiveTournament == null)
						{
							return;
						}
						if (result.Success)
						{
							AsyncStorage.Change<Storage>(
								(ref Storage s) => {
									s.ActiveTournament.SavedScoreRecordsCount = currentScoreRecordsCount;
								},
								true
							);
						} else {
							// A lost registration makes State return Registration again. Clearing
							// the remembered id and requesting a refill lets FillState register
							// again.
							if (result.NeedRegistration) {
								ActiveTournament.Registered = false;
								lastAttemptedToRegisterTournamentId = null;
								fillStateHelper.ModelChanged(null, false);
							} else if (result.Score > ActiveTournament.Score) {
								TryEarnScore(result.Score - ActiveTournament.Score);
							}
						}
					}
				);
			}
		}

		/// <summary>
		/// Works only after info was seen: clearing InfoWatched makes ConsumeReward offer the info
		/// reward again while Active, marked as requested by the player.
		/// </summary>
		public void ShowEventInfo() {
			if (ActiveTournament?.InfoWatched == true) {
				AsyncStorage.Change<Storage>((ref Storage storage) => {
					storage.ActiveTournament.InfoWatched = false;
					storage.ActiveTournament.IsInfoWatchedByPlayer = true;
				}, true);
			}
		}

		public void OpenEventScreen()
		{
			// Consumed in ConsumeReward, which returns the main screen reward in any state but
			// Registration; applying that reward clears the flag.
			needOpenEventScreen = true;
		}

		/// <summary>
		/// Requests a refill even when the gain is refused. A negative count throws. Zero returns
		/// true without a record. Gains are accepted only in Active or Summarizing.
		/// </summary>
		public bool TryEarnScore(int count)
		{
			fillStateHelper.ModelChanged(null, false);
			if (count < 0) {
				throw new ArgumentException();
			}
			if (ActiveTournament == null || scoreGainLocked)
			{
				return false;
			}
			if (ActiveTournament.State != TournamentState.Active && ActiveTournament.State != TournamentState.Summarizing) {
				return false;
			}
			if (count > 0) {
				AsyncStorage.Change<Storage>((ref Storage s) => {
					var lastRecord = s.ActiveTournament.ScoreRecords.LastOrDefault();
					var score = (lastRecord?.Score ?? 0) + count;
					var newRecord = new ScoreRecord {
						Score = score,
						StartDate = lastGameStartDate,
						EndDate = TimeManager.Instance.Now,
					};
					// A new record is appended when a send is in flight, when there are no
					// records, or when every record is already saved. Otherwise the gain merges
					// into the last unsent record: unsent total 60 plus 15 becomes one record of
					// 75 with GameCount 2.
					if (isScoreSendActive || s.ActiveTournament.ScoreRecords.Count == 0 || s.ActiveTournament.SavedScoreRecordsCount == s.ActiveTournament.ScoreRecords.Count || !s.ActiveTournament.ScoreRecords[^1].TryMergeWith(newRecord)) {
						s.ActiveTournament.ScoreRecords.Add(newRecord);
					}
				}, true);
				scoresEarnedRewardType = new RewardSystem.RewardType();
				scoresEarnedRewardType.Items.Add(new ScoresEarnedRewardItem(count));
			}
			return true;
		}

		public void TrackGameStart()
		{
			needOpenEventScreen = needOpenScreenAfterMatch3;
			needOpenScreenAfterMatch3 = false;
			lastGameStartDate = TimeManager.Instance.Now;
			// A game started outside Active, for example while Summarizing, cannot earn score
			// until the next game start or reset.
			scoreGainLocked = ActiveTournament != null && ActiveTournament.State != TournamentState.Active;
			FetchTeam();
		}

		public void ClaimReward()
		{
			if (ActiveTournament != null && ActiveTournament.State == TournamentState.ClaimReward)
			{
				// Only records intent; the final reward is built by the next ConsumeReward call
				// for the scores consumer.
				wantClaimReward = true;
			}
		}

		public void TryStartNextLevel() {
			needOpenScreenAfterMatch3 = true;
			environment.TryStartNextLevel();
		}

		public string GetRewardIconMarker(int place) {
			if (ActiveTournament == null)
			{
				return null;
			}
			// The first reward entry whose leaderboard range accepts the place wins, so the order
			// of RewardList decides overlaps.
			var eventType = description.TournamentTypes.FirstOrDefault(t => t.Id == ActiveTournament.Type);
			if (eventType == null)
			{
				return null;
			}
			var rewardType = eventType.RewardList.FirstOrDefault(r => r.LeaderbordPlace.Check(place));
			return rewardType?.RewardIconId;
		}

		public RewardSystem.RewardType GetRewardTypeByMember(TournamentMember member)
		{
			if (ActiveTournament == null)
			{
				return null;
			}
			var eventType = description.TournamentTypes.FirstOrDefault(t => t.Id == ActiveTournament.Type);
			if (eventType == null)
			{
				return null;
			}
			// Depends on LeaderbordPlace having been set by EnumerateTeam for this member.
			var rewardType = eventType.RewardList.FirstOrDefault(r => r.LeaderbordPlace.Check(member.LeaderbordPlace));
			return rewardType?.Reward;
		}

		internal void OnMainScreenOpened() {
			AsyncStorage.Change<Storage>((ref Storage storage) => {
				storage.ActiveTournament.MainScreenWatched = true;
			}, true);
		}

		private void HandleFetchTeamResult(ITournamentService.FetchTeamResult result)
		{
			// Results arriving during registration or after reset are ignored.
			if (ActiveTournament == null || ActiveTournament.State == TournamentState.Registration)
			{
				return;
			}
			// A higher server-side score is adopted as a local gain, subject to TryEarnScore's
			// state and lock checks.
			if (result.PlayerScore > ActiveTournament.Score) {
				TryEarnScore(result.PlayerScore - ActiveTournament.Score);
			}
			// Opponents are replaced, not merged, and are not serialized, so they exist only until
			// the next fetch.
			ActiveTournament.Opponents.Clear();
			ActiveTournament.Opponents.AddRange(result.Opponents.OrderByDescending(op => op.Score));
			Changed?.Notify();
		}

		/// <summary>
		/// Lazily inserts the player at index 0 of the given list and groups by name. In each
		/// group, the first member keeps its name and later ones get persisted alternatives. Anyone
		/// left with the player's name, including the player, is not yielded. Example: Ann, Ann,
		/// Ann gives Ann, alt1, alt2, and the mapping Ann→[alt1, alt2] is reused next time.
		/// </summary>
		private IEnumerable<TournamentMember> FixDuplicateNames(List<TournamentMember> members) {
			var player = GetPlayer(false);
			members.Insert(0, player);
			var groups = members.GroupBy(m => m.Name);
			var nameMapping = ActiveTournament.DublicateNamesMapping;
			var allNames = nameMapping.Values.SelectMany(map => map).ToHashSet();
			allNames.UnionWith(members.Select(m => m.Name));
			foreach (var group in groups) {
				int index = 0;
				foreach (var m in group) {
					string name = m.Name;
					if (index > 0) {
						if (!nameMapping.TryGetValue(name, out var altNames)) {
							altNames = new List<string>();
							nameMapping[name] = altNames;
						}
						if (altNames.Count <= index - 1) {
							string alt;
							// Random names are drawn until one is unused by any member or any
							// stored alternative.
							do {
								alt = environment.GetRandomName();
							} while (allNames.Contains(alt));
							altNames.Add(alt);
						}
						name = altNames[index - 1];
					}
					if (name != player.Name) {
						yield return new TournamentMember {
							AvatarId = m.AvatarId,
							IsPlayer = m.IsPlayer,
							Level = m.Level,
							Score = m.Score,
							Name = name,
						};
					}
					++index;
				}
			}
		}

		/// <summary>
		/// Checks rewards in priority order: info, then tutorial while Active, then the requested
		/// event screen, then the ClaimReward screen or final reward, then pending score gains.
		/// Consumer ids other than the scores id get null. Pending scores are sent on every call
		/// that passes that check. A Finished tournament is reset once its cooldown has passed.
		/// </summary>
		RewardSystem.Reward RewardSystem.IRewardsProvider.ConsumeReward(
			Type rewardConsumerId,
			IEnumerable<RewardSystem.IRewardConsumerId> rewardConsumerIds,
			Type activityType
		)
		{
			if (rewardConsumerId != null && rewardConsumerId != typeof(TournamentEventScoresEarnedConsumerId))
			{
				return null;
			}
			if (!savedState.Equals(ActiveTournament?.State)) {
				savedState = ActiveTournament?.State;
				Changed?.Notify();
			}
			if (ActiveTournament == null)
			{
				return null;
			}
			var (type, service) = servicesMap.FirstOrDefault(t => t.Key.Id == ActiveTournament.Type);
			SendScoreIfNeeded();
			if (ActiveTournament.State == TournamentState.Active) {
				if (!ActiveTournament.InfoWatched) {
					return new InfoRewardImpl(this, null);
				}
				if (
					rewardConsumerId == typeof(TournamentEventScoresEarnedConsumerId) &&
					!AsyncStorage.Instance.Get<Storage>().IsTutorialScreenShown
				) {
					return new TutorialRewardImpl(this, null);
				}
			}
			// Every consumer may receive the event screen here, including null ids, but not during
			// Registration.
			if (ActiveTournament.State != TournamentState.Registration && needOpenEventScreen)
			{
				return new MainScreenRewardImpl(this, false, null);
			}
			if (ActiveTournament.State == TournamentState.ClaimReward) {
				// In ClaimReward, other consumers get the event screen on every call, not only
				// when it was requested.
				if (rewardConsumerId != typeof(TournamentEventScoresEarnedConsumerId)) {
					return new MainScreenRewardImpl(this, false, null);
				}
				if (wantClaimReward) {
					wantClaimReward = false;
					if (type != null) {
						// The first reward whose range contains the player's current place is
						// granted; with no match, a final reward without a reward type still marks
						// the claim.
						foreach (var rewardType in type.RewardList) {
							if (rewardType.LeaderbordPlace.Check(PlayerLeaderboardPlace)) {
								return new FinalRewardImpl(this, rewardType.Reward);
							}
						}
					}
					return new FinalRewardImpl(this, null);
				}
			}
			if (scoresEarnedRewardType != null && rewardConsumerId == typeof(TournamentEventScoresEarnedConsumerId))
			{
				var id = scoresEarnedRewardType;
				scoresEarnedRewardType = null;
				return new ScoresEarnedRewardImpl(id);
			}
			// Example: CooldownTime 3600 resets the tournament once more than one hour has passed
			// since FinishedDate.
			if (ActiveTournament.State == TournamentState.Finished && type != null && TimeManager.Instance.Now - ActiveTournament.FinishedDate > TimeSpan.FromSeconds(type.CooldownTime)) {
				ResetTournamentProgress();
			}
			return null;
		}

		RewardSystem.Reward RewardSystem.IRewardsProvider.ConsumeConcurrentReward(
			Type rewardConsumerId,
			IEnumerable<RewardSystem.IRewardConsumerId> rewardConsumerIds,
			Type activityType,
			RewardSystem.Reward activeReward
		)
		{
			// No concurrent rewards are provided.
			return null;
		}

		public static void Activate(
			ITournamentEnvironment environment,
			IEventsConsumer eventsConsumer,
			Func<string, ITournamentService> serviceFactory,
			int rewardSystemPriority
		)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("TournamentManager already activated");
			}
			Instance = new TournamentManager(environment, eventsConsumer, serviceFactory, rewardSystemPriority);
			Instance.Initialize();
		}

		/// <summary>
		/// Presents the configured reward fragment, or a phased fragment on the environment's
		/// layer. Applying it sets RewardClaimed, so State becomes Finished and the cooldown starts
		/// from FinishedDate.
		/// </summary>
		private class FinalRewardImpl : RewardSystem.Reward
		{
			private readonly TournamentManager manager;

			public FinalRewardImpl(TournamentManager manager, RewardSystem.RewardType rewardType) : base(rewardType)
			{
				this.manager = manager;
			}

			public override Fragment CreatePresenter()
			{
				return manager.description.RewardFragmentPath.LoadOrDefault<Fragment>(() => new InteractivePhasedFragment(manager.environment.GetRewardFragmentLayer()));
			}

			protected override void OnApplied()
			{
				AsyncStorage.Change<Storage>(
					(ref Storage s) => {
						s.ActiveTournament.FinishedDate = TimeManager.Instance.Now;
						s.ActiveTournament.RewardClaimed = true;
					},
					true
				);
			}
		}

		/// <summary>
		/// Applying notifies the consumer first with the player-request flag, then marks info
		/// watched and clears that flag.
		/// </summary>
		private class InfoRewardImpl : RewardSystem.Reward
		{
			private readonly TournamentManager manager;

			public InfoRewardImpl(TournamentManager manager, RewardSystem.RewardType rewardType) : base(rewardType)
			{
				this.manager = manager;
			}

			protected override void OnApplied()
			{
				if (manager.ActiveTournament != null) {
					manager.eventsConsumer.OnInfoPresenting(manager.ActiveTournament.IsInfoWatchedByPlayer);
					AsyncStorage.Change<Storage>(
						(ref Storage storage) => {
							storage.ActiveTournament.InfoWatched = true;
							storage.ActiveTournament.IsInfoWatchedByPlayer = false;
						},
						true
					);
				}
			}

			public override Fragment CreatePresenter()
			{
				return manager.description.InfoFragmentPath.LoadOrDefault<Fragment>();
			}
		}

		/// <summary>
		/// Each construction in ConsumeReward passes immediate false. The presenter depends on
		/// state: leaderboard for Active, ClaimReward and Finished, summarizing fragment for
		/// Summarizing, none otherwise.
		/// </summary>
		private class MainScreenRewardImpl : RewardSystem.Reward
		{
			private readonly TournamentManager manager;
			private readonly bool immediate;

			public MainScreenRewardImpl(TournamentManager manager, bool immediate, RewardSystem.RewardType rewardType) : base(rewardType)
			{
				this.manager = manager;
				this.immediate = immediate;
			}

			protected override void OnApplied()
			{
				manager.needOpenEventScreen = false;
			}

			public override bool IsPresenterImmediate => immediate;

			public override Fragment CreatePresenter()
			{
				if (manager.ActiveTournament != null) {
					switch (manager.ActiveTournament.State)
					{
						case TournamentState.Active:
						case TournamentState.ClaimReward:
						case TournamentState.Finished:
							return manager.description.LeaderboardFragmentPath.LoadOrDefault<Fragment>();
						case TournamentState.Summarizing:
							return manager.description.SummarizingFragmentPath.LoadOrDefault<Fragment>();
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Carries only the earned-score item; there is no presenter, and applying does nothing
		/// because the score is already stored.
		/// </summary>
		private class ScoresEarnedRewardImpl : RewardSystem.Reward
		{
			public ScoresEarnedRewardImpl(RewardSystem.RewardType rewardType) : base(rewardType)
			{
			}

			protected override void OnApplied()
			{
			}

			public override Fragment CreatePresenter()
			{
				return null;
			}
		}

		/// <summary>
		/// Score is the running total after this record, not a per-game delta; GameCount counts
		/// games folded in by merges.
		/// </summary>
		public class ScoreRecord {
			[YuzuMember]
			public int Score { get; set; }
			[YuzuMember]
			public int GameCount { get; set; } = 1;
			[YuzuMember]
			public DateTimeOffset StartDate { get; set; }
			[YuzuMember]
			public DateTimeOffset EndDate { get; set; }

			/// <summary>
			/// Merging takes the other record's running total, adds game counts, and widens the
			/// date range to cover both records.
			/// </summary>
			public bool TryMergeWith(ScoreRecord other) {
				Score = other.Score;
				EndDate = EndDate > other.EndDate ? EndDate : other.EndDate;
				StartDate = StartDate < other.StartDate ? StartDate : other.StartDate;
				GameCount += other.GameCount;
				return true;
			}
		}

		/// <summary>
		/// Shows the earned count on the given number acceptors. Merging with another such item
		/// adds counts (10 and 5 give 15). Apply does nothing, since TryEarnScore already stored
		/// the score.
		/// </summary>
		private class ScoresEarnedRewardItem : RewardSystem.IRewardItem, IListEntity
		{
			private int count;

			string IListEntity.EntityId => null;

			public ScoresEarnedRewardItem(int count)
			{
				this.count = count;
			}

			string RewardSystem.IRewardItem.GetModeMarkerId() => "TournamentEventScoresEarned";

			void RewardSystem.IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors != null)
				{
					foreach (INumberAcceptor acceptor in suggestedNumberAcceptors)
					{
						acceptor.Number = count;
					}
				}
			}

			void RewardSystem.IRewardItem.Apply()
			{
			}

			RewardSystem.IRewardItem RewardSystem.IRewardItem.BuildForApplying()
			{
				return this;
			}

			bool RewardSystem.IRewardItem.TryMergeWith(RewardSystem.IRewardItem another)
			{
				if (another is ScoresEarnedRewardItem item)
				{
					count += item.count;
					return true;
				}
				return false;
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred) => default;

			RewardSystem.IRewardItem RewardSystem.IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}

		/// <summary>
		/// Persisted shared state. MemberwiseClone is shallow, so clones share the same
		/// ActiveTournament object.
		/// </summary>
		private class Storage: IAsyncStorage2Member
		{
			[YuzuMember]
			public TournamentEventItem ActiveTournament { get; set; }
			[YuzuMember]
			public bool IsTutorialScreenShown { get; set; }

			public IAsyncStorage2Member Clone()
			{
				return (Storage)MemberwiseClone();
			}

			public void OnChanged() {
			}
		}

		public class LocalStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public bool DebugInfoEnabled { get; set; }

			public IAsyncStorage2Member Clone()
			{
				return (LocalStorage)MemberwiseClone();
			}

			public void OnChanged()
			{
			}
		}

		/// <summary>
		/// IsTutorialScreenShown lives outside ActiveTournament, so reset does not clear it and the
		/// tutorial is shown once across tournaments.
		/// </summary>
		private class TutorialRewardImpl : RewardSystem.Reward
		{
			private readonly TournamentManager manager;

			public TutorialRewardImpl(TournamentManager manager, RewardSystem.RewardType rewardType) : base(rewardType)
			{
				this.manager = manager;
			}

			protected override void OnApplied()
			{
				if (manager.ActiveTournament != null) {
					AsyncStorage.Change<Storage>(
						(ref Storage storage) => {
							storage.IsTutorialScreenShown = true;
						},
						true
					);
				}
			}

			public override Fragment CreatePresenter()
			{
				return manager.description.TutorialFragmentPath.LoadOrDefault<Fragment>();
			}
		}

		/// <summary>
		/// Marker type compared by typeof in ConsumeReward to pick the score consumer.
		/// </summary>
		public class TournamentEventScoresEarnedConsumerId : RewardSystem.IRewardConsumerId
		{
		}

		/// <summary>
		/// Persisted tournament progress. All fields except Opponents are Yuzu members, so the
		/// opponent list is rebuilt by fetching.
		/// </summary>
		public class TournamentEventItem
		{
			[YuzuMember]
			public string Type { get; set; }

			[YuzuMember]
			public bool InfoWatched { get; set; }

			[YuzuMember]
			public bool MainScreenWatched { get; set; }

			[YuzuMember]
			public bool IsInfoWatchedByPlayer { get; set; }

			/// <summary>
			/// Number of leading ScoreRecords the server has acknowledged; SendScoreIfNeeded sends
			/// the rest.
			/// </summary>
			[YuzuMember]
			public int SavedScoreRecordsCount { get; set; }

			[YuzuMember]
			public int PassedLevel { get; set; }

			[YuzuMember]
			public bool Registered { get; set; }

			[YuzuMember]
			public string TeamId { get; set; }

			[YuzuMember]
			public bool RewardClaimed { get; set; }

			[YuzuMember]
			public DateTimeOffset FinishedDate { get; set; }

			[YuzuMember]
			public List<ScoreRecord> ScoreRecords { get; } = new List<ScoreRecord>();

			[YuzuMember]
			public TournamentInfo Info { get; set; }
			public string Id => Info?.Id;

			[YuzuMember]
			public Dictionary<string, List<string>> DublicateNamesMapping { get; } = new Dictionary<string, List<string>>();

			List<TournamentMember> opponents = new List<TournamentMember>();
			public List<TournamentMember> Opponents => opponents;

			public int Score => ScoreRecords.LastOrDefault()?.Score ?? 0;

			/// <summary>
			/// The checks run in order: unregistered is Registration and a claimed reward is
			/// Finished, whatever the time. Example: with an end at hour 20 and one hour of blind
			/// time, State is Summarizing after hour 19 and ClaimReward after hour 20.
			/// </summary>
			public TournamentState State {
				get {
					if (!Registered) {
						return TournamentState.Registration;
					}
					if (RewardClaimed) {
						return TournamentState.Finished;
					}
					if (TimeManager.Instance.Now.UtcDateTime > Info.EndDate) {
						return TournamentState.ClaimReward;
					}
					if (TimeManager.Instance.Now.UtcDateTime > Info.EndDate - Info.BlindTimeDuration) {
						return TournamentState.Summarizing;
					}
					return TournamentState.Active;
				}
			}
		}
	}
}
