/*
 * Runs a play-streak event that turns finished games into rewards and keeps its progress in shared
 * async storage. Activate creates the single instance, loads the event description, registers it
 * as a rewards provider and subscribes FillState to availability conditions, storage changes and
 * two transitional numbers. TryEarnEventProgression queues a progression id per game;
 * ConsumeReward later turns queued ids, a pending info screen or enough scores into Reward
 * objects. Applying those rewards calls back into the private claim and earn methods, which change
 * storage. The nested scores and level reward items feed EarnScores and EarnLevel through
 * Instance.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;
using Lime;
using System;
using System.Collections.Generic;
using System.Linq;
using Yuzu;
using AsyncStorage2 = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>;

namespace CyvaNex.Common.PlayStreakEvent
{
	/// <summary>
	/// Acts as a reward provider; every read and write of progress goes through the private Storage
	/// member of AsyncStorage2, so this class itself holds only the description, the id map and
	/// subscriptions.
	/// </summary>
	public class PlayStreakEventManager : IRewardsProvider
	{
		public enum PlayStreakState
		{
			Unavailable,
			Available,
		}

		/// <summary>
		/// Set once by Activate; a second Activate throws, and the reward items' Apply methods
		/// dereference it.
		/// </summary>
		public static PlayStreakEventManager Instance { get; private set; }

		public readonly SubscriptionHelper Changed;

		/// <summary>
		/// Keeps its default, Unavailable, until FillState first runs.
		/// </summary>
		public PlayStreakState State { get; private set; }

		private readonly IPlayStreakEventEnvironment environment;
		private readonly IEventsConsumer eventsConsumer;
		private readonly int rewardSystemPriority;

		private PlayStreakEventDescription description;
		private IConditionsSubscription eventAvailabilitySubscription;
		private ISubscription storageSubscription;
		private TransitionalNumberManager.ISubscription commonLevelTransitionSubscription;
		private TransitionalNumberManager.ISubscription commonScoreTransitionSubscription;
		/// <summary>
		/// Filled by Initialize with the four progression rewards of the description, keyed by
		/// their ids; ConsumeReward uses it to turn stored ids back into rewards.
		/// </summary>
		private readonly Dictionary<string, PlayStreakProgressionReward> progressionRewardByIdMap = new Dictionary<string, PlayStreakProgressionReward>();

		private PlayStreakEventManager(
			IPlayStreakEventEnvironment environment, IEventsConsumer eventsConsumer, int rewardSystemPriority
		) {
			this.environment = environment;
			this.eventsConsumer = eventsConsumer;
			this.rewardSystemPriority = rewardSystemPriority;
			Changed = new BasicSubscriptionHelper(nameof(PlayStreakEventManager));
		}

		/// <summary>
		/// Returns false and stores nothing while the event is unavailable; otherwise appends
		/// exactly one progression id chosen by the win and free-game flags. For example, isWin
		/// true and isFreeGame false queues NormalWinProgressionReward.Id; both false queues
		/// NormalLooseProgressionReward.Id.
		/// </summary>
		public bool TryEarnEventProgression(bool isWin, bool isFreeGame)
		{
			if (State != PlayStreakState.Available)
				return false;

			if (isWin && isFreeGame) {
				AsyncStorage2.Change<Storage>((ref Storage storage) => {
					storage.UnconsumedProgressionIds.Add(description.FreeWinProgressionReward.Id);
				});
			}
			else if (isWin) {
				AsyncStorage2.Change<Storage>((ref Storage storage) => {
					storage.UnconsumedProgressionIds.Add(description.NormalWinProgressionReward.Id);
				});
			}
			else if (isFreeGame) {
				AsyncStorage2.Change<Storage>((ref Storage storage) => {
					storage.UnconsumedProgressionIds.Add(description.FreeLooseProgressionReward.Id);
				});
			}
			else {
				AsyncStorage2.Change<Storage>((ref Storage storage) => {
					storage.UnconsumedProgressionIds.Add(description.NormalLooseProgressionReward.Id);
				});
			}
			return true;
		}

		/// <summary>
		/// Only acts when InfoWatched is set: clearing it makes ConsumeReward offer the info reward
		/// again, and IsInfoWatchedByPlayer marks this showing as requested, which InfoRewardImpl
		/// passes on to the consumer.
		/// </summary>
		public void ShowEventInfo()
		{
			if (!AsyncStorage2.Instance.Get<Storage>().InfoWatched)
				return;
			AsyncStorage2.Change<Storage>((ref Storage storage) => {
				storage.InfoWatched = false;
				storage.IsInfoWatchedByPlayer = true;
			});
		}

		/// <summary>
		/// With isForView the current values of the score and level transitions are added to the
		/// stored values before clamping; without it the subscriptions are not read. For example,
		/// cost 10, Scores 7 and a score transition value of 5 give min(10, 12) = 10 scores and
		/// Progress min(1, 10/10) = 1.
		/// </summary>
		public Item GetItem(bool isForView = false)
		{
			var storage = AsyncStorage2.Instance.Get<Storage>();
			var scoresCount = Math.Min(
				description.EventRewardCost,
				storage.Scores + (isForView ? (int)commonScoreTransitionSubscription.Value : 0)
			);
			return new Item(
				description,
				Math.Min(
					description.MaxLevel,
					storage.Level + (isForView ? (int)commonLevelTransitionSubscription.Value : 0)
				),
				scoresCount,
				storage.EarnedEventRewardCount,
				Math.Min(1f, scoresCount / (float)description.EventRewardCost)
			);
		}

		/// <summary>
		/// Must run after the constructor and before any other member is used, because everything
		/// else reads description. Dictionary.Add throws if two of the four progression rewards
		/// share an id.
		/// </summary>
		private void Initialize()
		{
			description = Node.Load<PlayStreakEventDescription>(environment.GetPlayStreakEventDescriptionPath());
			progressionRewardByIdMap.Add(description.FreeWinProgressionReward.Id, description.FreeWinProgressionReward);
			progressionRewardByIdMap.Add(description.NormalWinProgressionReward.Id, description.NormalWinProgressionReward);
			progressionRewardByIdMap.Add(description.FreeLooseProgressionReward.Id, description.FreeLooseProgressionReward);
			progressionRewardByIdMap.Add(description.NormalLooseProgressionReward.Id, description.NormalLooseProgressionReward);
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
			// If AvailabilityConditions is null, no subscription is made, and FillState then treats
			// the event as having no availability restriction.
			description.AvailabilityConditions?.Subscribe(out eventAvailabilitySubscription, FillState);
			AsyncStorage2.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), type => {
				FillState();
			});
			commonScoreTransitionSubscription = TransitionalNumberManager.Instance.Subscribe(
				description.ScoresCommonTransitionId, FillState
			);
			commonLevelTransitionSubscription = TransitionalNumberManager.Instance.Subscribe(
				description.LevelCommonTransitionId, FillState
			);
		}

		/// <summary>
		/// Recomputes availability and notifies Changed listeners. When the event becomes
		/// unavailable it resets the info flags through ShowEventInfo, so the info reward is
		/// offered again once the event is available.
		/// </summary>
		private void FillState()
		{
			State = (eventAvailabilitySubscription?.Check() ?? true) ? PlayStreakState.Available : PlayStreakState.Unavailable;
			if (State != PlayStreakState.Available) {
				ShowEventInfo();
			}

			Changed?.Notify();
		}

		/// <summary>
		/// Finds the first stored id equal to the reward's id and removes that one entry, so
		/// duplicate ids are consumed one at a time. The index comes from the list read before
		/// Change, so it assumes the list was not modified in between.
		/// </summary>
		private bool TryClaimUnconsumedProgressionReward(PlayStreakProgressionReward progressionReward)
		{
			var unconsumedIds = AsyncStorage2.Instance.Get<Storage>().UnconsumedProgressionIds;
			if (unconsumedIds.Count <= 0)
				return false;
			var found = false;
			var index = 0;
			for (var i = 0; i < unconsumedIds.Count; i++) {
				var id = unconsumedIds[i];
				if (id == progressionReward.Id) {
					found = true;
					index = i;
					break;
				}
			}
			if (!found)
				return false;

			AsyncStorage2.Change<Storage>((ref Storage storage) => {
				storage.UnconsumedProgressionIds.RemoveAt(index);
			});
			return true;
		}

		/// <summary>
		/// Checks only that enough scores exist and tells the consumer what will be claimed;
		/// storage is changed later by TryClaimEventReward.
		/// </summary>
		private bool TryClaimingEventReward(RewardType reward)
		{
			var storage = AsyncStorage2.Instance.Get<Storage>();
			if (storage.Scores < description.EventRewardCost)
				return false;

			eventsConsumer.OnEventRewardClaiming(reward);
			return true;
		}

		/// <summary>
		/// Spends one reward's cost, counts the reward and resets Level to zero. For example,
		/// Scores 13 and cost 10 leave 3 scores for the next reward.
		/// </summary>
		private bool TryClaimEventReward()
		{
			if (AsyncStorage2.Instance.Get<Storage>().Scores < description.EventRewardCost)
				return false;

			AsyncStorage2.Change<Storage>((ref Storage storage) => {
				storage.Scores -= description.EventRewardCost;
				storage.EarnedEventRewardCount++;
				storage.Level = 0;
			});
			return true;
		}

		/// <summary>
		/// Rejects negative counts and clamps the result to MaxLevel; for example, level 4 plus 3
		/// with MaxLevel 5 stores 5.
		/// </summary>
		private void EarnLevel(int count)
		{
			if (count < 0)
				throw new ArgumentException();

			AsyncStorage2.Change<Storage>((ref Storage storage) => {
				storage.Level += count;
				if (storage.Level > description.MaxLevel)
					storage.Level = description.MaxLevel;
			});
		}

		/// <summary>
		/// Rejects negative counts and notifies the consumer before the scores are stored; scores
		/// are not clamped here.
		/// </summary>
		private void EarnScores(int count, bool byWin)
		{
			if (count < 0)
				throw new ArgumentException();

			eventsConsumer.OnScoresEarning(count, byWin);
			AsyncStorage2.Change<Storage>((ref Storage storage) => {
				storage.Scores += count;
			});
		}

		/// <summary>
		/// Checks in a fixed order: consumer type, running activity transition, availability, then,
		/// for the plain consumer id only, the unwatched info screen and a claimable event reward,
		/// and finally queued progression ids. The match-3 win consumer id skips the info and event
		/// reward steps.
		/// </summary>
		Reward IRewardsProvider.ConsumeReward(
			Type rewardConsumerIdType,
			IEnumerable<IRewardConsumerId> rewardConsumerIds,
			Type activityType
		) {
			// Builds one reward by picking, from each list in OneRewardListsList, a random entry
			// whose conditions currently hold; lists with no such entry add nothing.
			RewardType BuildEventRewardType()
			{
				RewardType rewardType = new RewardType();
				foreach (var list in description.OneRewardListsList) {
					var available = list.Where(rew => rew.AvailabilityConditions.CheckImmediately()).ToList();
					if (available.Count <= 0)
						continue;
					var picked = available[Mathf.RandomInt(0, available.Count - 1)];
					EntitiesMerging.MergeEntities(rewardType, picked.Reward);
				}
				return rewardType.BuildForApplying();
			}

			if (
				rewardConsumerIdType != typeof(PlayStreakEventConsumerId)
				&& rewardConsumerIdType != typeof(PlayStreakEventMatch3WinConsumerId)
			)
				return null;

			if (ActivityManager.Instance.HasTransition())
				return null;

			if (State != PlayStreakState.Available)
				return null;

			if (rewardConsumerIdType != typeof(PlayStreakEventMatch3WinConsumerId)) {
				if (!AsyncStorage2.Instance.Get<Storage>().InfoWatched)
					return new InfoRewardImpl(this, null);
				if (AsyncStorage2.Instance.Get<Storage>().Scores >= description.EventRewardCost) {
					return new StreakRewardImpl(this, BuildEventRewardType());
				}
			}

			// Scans queued ids from the front until one maps to a known progression reward.
			// TryGetValue sets progressionReward to null on each miss, so it stays null when no id
			// matches.
			var unconsumedIds = AsyncStorage2.Instance.Get<Storage>().UnconsumedProgressionIds;
			if (unconsumedIds.Count > 0) {
				PlayStreakProgressionReward progressionReward = null;
				var droppedIndexes = new List<int>();
				for (var i = 0; i < unconsumedIds.Count; i++) {
					if (progressionRewardByIdMap.TryGetValue(unconsumedIds[i], out progressionReward))
						break;
					droppedIndexes.Add(i);
				}
				// Ids before the first known one are dropped from storage; removal runs from the
				// last index down so earlier indexes stay valid.
				if (droppedIndexes.Count > 0) {
					AsyncStorage2.Change<Storage>((ref Storage storage) => {
						for (var i = droppedIndexes.Count - 1; i >= 0; i--) {
							storage.UnconsumedProgressionIds.RemoveAt(droppedIndexes[i]);
						}
					});
				}
				if (progressionReward != null)
					return new ProgressionRewardImpl(this, progressionReward);
			}
			return null;
		}

		/// <summary>
		/// Never offers a reward alongside another active reward.
		/// </summary>
		Reward IRewardsProvider.ConsumeConcurrentReward(
			Type rewardConsumerIdType,
			IEnumerable<IRewardConsumerId> rewardConsumerIds,
			Type activityType,
			Reward activeReward
		) {
			return null;
		}

		public static void Activate(IPlayStreakEventEnvironment environment, IEventsConsumer eventsConsumer, int rewardSystemPriority)
		{
			if (Instance != null)
				throw new System.InvalidOperationException("PlayStreakEventManager already activated");
			Instance = new PlayStreakEventManager(environment, eventsConsumer, rewardSystemPriority);
			Instance.Initialize();
		}

		/// <summary>
		/// Snapshot for display built by GetItem; Progress is ScoresCount divided by the reward
		/// cost, capped at 1.
		/// </summary>
		public class Item
		{
			public readonly PlayStreakEventDescription Description;
			public readonly int Level;
			public readonly int ScoresCount;
			public readonly int EarnedRewardsCount;
			public readonly float Progress;

			public Item(
				PlayStreakEventDescription description, int level, int scoresCount,
				int earnedRewardsCount, float progress
			) {
				Description = description;
				Level = level;
				ScoresCount = scoresCount;
				EarnedRewardsCount = earnedRewardsCount;
				Progress = progress;
			}
		}

		/// <summary>
		/// Shows the info fragment; it is returned by ConsumeReward while InfoWatched is false and
		/// carries no reward items.
		/// </summary>
		private class InfoRewardImpl : Reward
		{
			private readonly PlayStreakEventManager manager;

			public InfoRewardImpl(PlayStreakEventManager manager, RewardType rewardType) : base(rewardType)
			{
				this.manager = manager;
			}

			/// <summary>
			/// Reports whether this showing was requested, then marks the info as watched so it is
			/// not offered again until ShowEventInfo clears the flag.
			/// </summary>
			protected override void OnApplied()
			{
				manager.eventsConsumer.OnInfoPresenting(AsyncStorage2.Instance.Get<Storage>().IsInfoWatchedByPlayer);
				AsyncStorage2.Change<Storage>((ref Storage storage) => {
					storage.InfoWatched = true;
					storage.IsInfoWatchedByPlayer = false;
				});
			}

			public override Fragment CreatePresenter()
			{
				return manager.description.InfoFragmentPath.LoadOrDefault<Fragment>();
			}
		}

		/// <summary>
		/// Grants the items of one progression reward and removes its id from the queue once
		/// applied; a missing id is only logged.
		/// </summary>
		private class ProgressionRewardImpl : Reward
		{
			private readonly PlayStreakEventManager manager;
			private readonly PlayStreakProgressionReward progressionReward;

			public ProgressionRewardImpl(PlayStreakEventManager manager, PlayStreakProgressionReward progressionReward) : base(progressionReward.Reward)
			{
				this.manager = manager;
				this.progressionReward = progressionReward;
			}

			protected override void OnApplied()
			{
				if (!manager.TryClaimUnconsumedProgressionReward(progressionReward))
					Log.Instance.Error("PlayStreakEventManager ProgressionRewardImpl\ncan not TryClaimUnconsumedProgressionReward");
			}

			public override Fragment CreatePresenter()
			{
				return manager.description.ProgressionRewardPath.LoadOrDefault<Fragment>();
			}
		}

		/// <summary>
		/// Claiming is split: OnApplying tells the consumer about the reward, OnApplied spends the
		/// scores and resets the level. Both recheck the score cost and log when it is not met.
		/// </summary>
		private class StreakRewardImpl : Reward
		{
			private readonly PlayStreakEventManager manager;
			private readonly RewardType rewardType;

			public StreakRewardImpl(PlayStreakEventManager manager, RewardType rewardType) : base(rewardType)
			{
				this.manager = manager;
				this.rewardType = rewardType;
			}

			protected override void OnApplying()
			{
				if (!manager.TryClaimingEventReward(rewardType)) {
					Log.Instance.Error("PlayStreakEventManager StreakRewardImpl can not TryClaimEventReward");
				}
			}

			protected override void OnApplied()
			{
				if (!manager.TryClaimEventReward()) {
					Log.Instance.Error("PlayStreakEventManager StreakRewardImpl can not TryClaimEventReward");
				}
			}

			public override Fragment CreatePresenter()
			{
				return manager.description.RewardFragmentPath.LoadOrDefault<Fragment>();
			}
		}

		/// <summary>
		/// Persisted event progress; the fields marked YuzuMember are serialized.
		/// </summary>
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public int Scores;
			[YuzuMember]
			public int EarnedEventRewardCount;
			[YuzuMember]
			public bool InfoWatched;
			[YuzuMember]
			public int Level;
			[YuzuMember]
			public bool IsInfoWatchedByPlayer;
			[YuzuMember]
			public List<string> UnconsumedProgressionIds = new List<string>();

			void IAsyncStorage2Member.OnChanged() { }

			/// <summary>
			/// MemberwiseClone would share the id list, so the clone gets its own copy and changes
			/// to one do not appear in the other.
			/// </summary>
			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				var result = (Storage)MemberwiseClone();
				result.UnconsumedProgressionIds = new List<string>(UnconsumedProgressionIds);
				return result;
			}
		}

		public class PlayStreakEventConsumerId : IRewardConsumerId { }

		public class PlayStreakEventMatch3WinConsumerId : IRewardConsumerId { }

		public interface IEventsConsumer
		{
			void OnScoresEarning(int score, bool isWin);
			void OnEventRewardClaiming(RewardType reward);
			void OnInfoPresenting(bool byPlayer);
		}

		/// <summary>
		/// Reward item that adds scores to the event through Instance.EarnScores when applied;
		/// Activate must have run before Apply.
		/// </summary>
		[TangerineTooltip("Очки которые начисляются для PlayStreakEventManager.\n\nScores accrued for PlayStreakEventManager.")]
		public class PlayStreakEventScoresRewardItem : IRewardItem
		{
			private int count;
			private bool byWin;

			[YuzuMember]
			[TangerineTooltip("Количество присуждаемых баллов.\n\nThe count of scores to be awarded.")]
			public int Count {
				get => count;
				[Obsolete("Yuzu Only")] set { count = value; }
			}

			[YuzuMember]
			[TangerineTooltip("Награда за победу или поражение на уровне.\nReward for lose or win level.")]
			public bool ByWin {
				get => byWin;
				[Obsolete("Yuzu Only")] set { byWin = value; }
			}

			string IListEntity.EntityId => null;

			public string GetModeMarkerId()
			{
				return "PlayStreakEventScores";
			}

			/// <summary>
			/// Writes Count into every suggested number acceptor; other arguments are ignored.
			/// </summary>
			public void Fill(
				Widget placeholder,
				IEnumerable<INumberAcceptor> suggestedNumberAcceptors,
				IEnumerable<ITextAcceptor> suggestedTextAcceptors
			) {
				if (suggestedNumberAcceptors != null) {
					foreach (var acceptor in suggestedNumberAcceptors) {
						acceptor.Number = Count;
					}
				}
			}

			public void Apply()
			{
				Instance.EarnScores(Count, ByWin);
			}

			public IRewardItem BuildForApplying()
			{
				return this;
			}

			/// <summary>
			/// Merges only with another scores item by summing counts; the other item's ByWin value
			/// is not taken over.
			/// </summary>
			public bool TryMergeWith(IRewardItem another)
			{
				if (!(another is PlayStreakEventScoresRewardItem scoresRewardItem))
					return false;

				Count += scoresRewardItem.Count;
				return true;
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
			{
				return IListEntity.AfterType.None;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}

		/// <summary>
		/// Reward item that adds levels through Instance.EarnLevel, which clamps the result to
		/// MaxLevel.
		/// </summary>
		[TangerineTooltip("Левела которые начисляются для PlayStreakEventManager.\n\nLevels accrued for PlayStreakEventManager")]
		public class PlayStreakLevelRewardItem : IRewardItem
		{
			private int count;

			[YuzuMember]
			[TangerineTooltip("Количество присуждаемых левелов.\n\nThe count of level to be awarded")]
			public int Count {
				get => count;
				[Obsolete("Yuzu Only")] set { count = value; }
			}

			string IListEntity.EntityId => null;

			public string GetModeMarkerId()
			{
				return "PlayStreakLevel";
			}

			public void Fill(
				Widget placeholder,
				IEnumerable<INumberAcceptor> suggestedNumberAcceptors,
				IEnumerable<ITextAcceptor> suggestedTextAcceptors
			) {
				if (suggestedNumberAcceptors != null) {
					foreach (var acceptor in suggestedNumberAcceptors) {
						acceptor.Number = Count;
					}
				}
			}

			public void Apply()
			{
				Instance.EarnLevel(Count);
			}

			public IRewardItem BuildForApplying()
			{
				return this;
			}

			/// <summary>
			/// Merges only with another level item by summing counts, so two items of 2 and 3 apply
			/// as one item of 5.
			/// </summary>
			public bool TryMergeWith(IRewardItem another)
			{
				if (!(another is PlayStreakLevelRewardItem levelRewardItem))
					return false;

				Count += levelRewardItem.Count;
				return true;
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
			{
				return IListEntity.AfterType.None;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}
	}
}
