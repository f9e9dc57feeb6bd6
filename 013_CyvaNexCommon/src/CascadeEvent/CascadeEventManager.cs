/*
 * Runs a staged score event as a process-wide singleton whose progress (selected sequence, stage
 * index, current and unconsumed score, greetings flag, event index) persists in AsyncStorage2 and
 * is read back as an Item snapshot by GetItem. Play sessions count collected targets and feed
 * their score into UnconsumedScore through AddScore, either directly or via a serializable Intent.
 * FillState recomputes which greeting, stage, sequence or earned-score reward is pending and can
 * restart the event on a new sequence; ConsumeReward then hands those rewards to the reward
 * system. Applying a reward writes back to storage: ConsumeScore moves unconsumed score into the
 * current score, and ConsumeStage advances the stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Indexes;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Extensions;
using Cyvinix.Core2.Common.IntentSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;
using Yuzu;

namespace CyvaNex.Common.CascadeEvent
{
	public partial class CascadeEventManager : IRewardsProvider
	{
		/// <summary>
		/// Notified at the end of every FillState run, after the pending-reward flags have been
		/// recomputed.
		/// </summary>
		public readonly SubscriptionHelper Changed;

		/// <summary>
		/// Assigned once by Activate; SingletonManagerProvider resolves the manager through this
		/// property at access time.
		/// </summary>
		public static CascadeEventManager Instance { get; private set; }

		private readonly string descriptionPath;
		private readonly int rewardSystemPriority;
		/// <summary>
		/// Sessions opened by TryCreateNewRuntimeSession; each one removes itself through
		/// ReleaseRuntimeSession when applied or released.
		/// </summary>
		private readonly List<RuntimeSessionItem> runtimeSessions = new List<RuntimeSessionItem>();
		private readonly FillStateHelper fillStateHelper;
		private CascadeEventDescription description;
		private Cyvinix.Core1.Common.Conditions.IConditionsSubscription availabilitySubscription;
		private Cyvinix.Core1.Common.Indexes.IIndexGeneratorSubscription indexGeneratorSubscription;
		private Cyvinix.Core2.Common.TransitionalView.TransitionalNumberManager.ISubscription scoreCommonTransitionSubscription;
		private Cyvinix.Core2.Common.TransitionalView.TransitionalNumberManager.ISubscription stageCommonTransitionSubscription;
		private Cyvinix.Core1.Common.Utils.ISubscription storageSubscription;
		/// <summary>
		/// The next four fields are written only by FillState and read by ConsumeReward to decide
		/// which reward to offer.
		/// </summary>
		private bool greetingsRequired;
		private bool claimScoresRequired;
		private RewardType readyStageReward;
		private RewardType readySequenceReward;

		/// <summary>
		/// FillState is handed to the helper here, and OnStorageChanged reaches it through
		/// fillStateHelper.ModelChanged.
		/// </summary>
		private CascadeEventManager(string descriptionPath, int rewardSystemPriority)
		{
			this.descriptionPath = descriptionPath;
			this.rewardSystemPriority = rewardSystemPriority;
			Changed = new BasicSubscriptionHelper("CascadeEventManager");
			fillStateHelper = new FillStateHelper(false, true, false, FillState);
		}

		/// <summary>
		/// Tracks how many targets were collected during one play session and turns that count into
		/// event score when applied.
		/// </summary>
		public class RuntimeSessionItem
		{
			public interface IManagerProvider
			{
				CascadeEventManager Manager { get; }
			}

			/// <summary>
			/// Serializable form of a session's result: it stores only the score and a provider, so
			/// handling it later still adds the score to whichever manager the provider returns.
			/// </summary>
			internal class Intent : IIntent
			{
				[YuzuMember] public int Score;

				[YuzuMember] public IManagerProvider ManagerProvider;

				[Obsolete("Yuzu Only")]
				public Intent()
				{
				}

				public Intent(int score, IManagerProvider managerProvider)
				{
					Score = score;
					ManagerProvider = managerProvider;
				}

				void IIntent.Handle()
				{
					ManagerProvider.Manager.AddScore(Score);
				}
			}

			public readonly SubscriptionHelper Changed;

			private readonly IManagerProvider managerProvider;

			private readonly
				CascadeEventTargetDescription description;

			private readonly
				ICascadeEventRuntimeSessionPlaySummaryProvider runtimeSessionPlaySummaryProviderProvider;

			private int runtimeScore;

			/// <summary>
			/// When the event description asks for the play summary, the larger of the live count
			/// and the summary count wins; for example, runtimeScore 4 and a summary of 6 give 6,
			/// and a null provider counts as 0.
			/// </summary>
			public int Score
			{
				get
				{
					if (!managerProvider.Manager.description.IsNeedToUseLevelPlaySummary)
					{
						return runtimeScore;
					}

					return Math.Max(runtimeScore,
						runtimeSessionPlaySummaryProviderProvider?.
							GetSumCount(description) ?? 0);
				}
			}

			internal RuntimeSessionItem(IManagerProvider managerProvider,
				CascadeEventTargetDescription description,
				ICascadeEventRuntimeSessionPlaySummaryProvider
					runtimeSessionPlaySummaryProviderProvider)
			{
				this.managerProvider = managerProvider;
				this.description = description;
				this
					.runtimeSessionPlaySummaryProviderProvider =
						runtimeSessionPlaySummaryProviderProvider;
				Changed = new BasicSubscriptionHelper("RuntimeSessionItem");
			}

			/// <summary>
			/// Only objects accepted by the stage's target description count. The change is
			/// announced before the presenter fragment loads, and the stage's override path takes
			/// priority over the manager's default path.
			/// </summary>
			public void ProcessPossibleTargetCollected(object analyzedObject)
			{
				if (!description.CheckPossibleTarget(analyzedObject))
				{
					return;
				}

				runtimeScore++;
				Changed.Notify();
				var path =
					string.IsNullOrEmpty(description
						.TargetCollectedPresenterFragmentPathOverride)
						? managerProvider.Manager.description
							.TargetCollectedPresenterFragmentPath
						: description
							.TargetCollectedPresenterFragmentPathOverride;
				WidgetExtensions.LoadInGameAssetAsync<Fragment>(path,
					(result) => {
						ActivityManager.Instance.GetActivity().AddFragment(
							result,
							Activity.AddMode.Normal,
							Fragment.BehaviourType.Independent,
							analyzedObject);
					}, false);
			}

			/// <summary>
			/// The score is fixed into the Intent when this is called, so targets collected
			/// afterwards are not included.
			/// </summary>
			public IIntent BuildIntent()
			{
				return new Intent(Score, managerProvider);
			}

			/// <summary>
			/// Adds the score to UnconsumedScore first and then drops the session from the
			/// manager's list.
			/// </summary>
			public void Apply()
			{
				managerProvider.Manager.AddScore(Score);
				Release();
			}

			public void Release()
			{
				managerProvider.Manager.ReleaseRuntimeSession(this);
				Changed.Notify();
			}
		}

		public enum TargetType
		{
			Marble01,
			Marble03,
			Marble04,
			Line,
			Kite,
			Bomb,
			Lightning,
			AnyBonus,
			Resource01
		}

		/// <summary>
		/// Derived in GetItem: Unavailable when the availability check fails, Finished once the
		/// stage index has run past the last stage, otherwise Available.
		/// </summary>
		public enum CascadeEventState
		{
			Unavailable,
			Available,
			Finished
		}

		/// <summary>
		/// Builds a snapshot from storage and the description. With isForView set, the transitional
		/// score and stage values are added so views can show numbers mid-animation. Passing
		/// reusableInstance refills that object instead of allocating a new one.
		/// </summary>
		public Item GetItem(bool isForView,
			Item reusableInstance = null)
		{
			var storage =
				AsyncStorage2<SharedStorage>.Instance.Get<Storage>();
			// A null stored index compares as false, so both "no sequence chosen" and an index
			// past the list give a null sequence.
			int? curSequenceIndex =
				storage.CurrentSequenceIndex < description.Sequences.Count
					? storage.CurrentSequenceIndex
					: null;
			CascadeEventSequenceType curSequenceDescription = curSequenceIndex
				.HasValue
				? description.Sequences[curSequenceIndex.Value]
				: null;
			// Clamped to the last stage; with 3 stages and a stored index of 3, the current stage
			// is stage 2 and NextStage is null.
			int? curStageIndex = curSequenceDescription != null
				? Math.Min(storage.CurrentStageIndex +
					(isForView
						? (int)stageCommonTransitionSubscription.Value
						: 0),
					curSequenceDescription.Stages.Count - 1)
				: (int?)null;
			var curStage = curStageIndex != null
				? curSequenceDescription.Stages[curStageIndex.Value]
				: null;
			var nextStage = curSequenceDescription != null &&
				curStageIndex.Value !=
				curSequenceDescription.Stages.Count - 1
					? curSequenceDescription.Stages[curStageIndex.Value + 1]
					: null;
			// The last stage's reward is reported as the sequence's total reward.
			var lastStage = curSequenceDescription?.Stages[
				curSequenceDescription.Stages.Count - 1];
			bool isAvailable = availabilitySubscription.Check();
			var curGeneratedIndex =
				indexGeneratorSubscription.GetIndex(out var availabilityTime);
			// Remaining time is shown only while the stored event index matches the generated one,
			// that is, after FillState has adopted the current event.
			if (storage.LastEventIndex != curGeneratedIndex)
			{
				availabilityTime = null;
			}

			// Uses the unclamped index, so with 3 stages a stored index of 3 means Finished; with
			// no sequence this is false.
			bool isSequencesFinished = curSequenceDescription != null &&
				storage.CurrentStageIndex +
					(isForView
						? (int)stageCommonTransitionSubscription.Value
						: 0) >= curSequenceDescription.Stages.Count;
			var eventState = isAvailable
				? isSequencesFinished
					? CascadeEventState.Finished
					: CascadeEventState.Available
				: CascadeEventState.Unavailable;
			if (reusableInstance != null)
			{
				reusableInstance.Resetup(storage.GreetingsWatched,
					curSequenceDescription,
					curStage,
					nextStage,
					eventState,
					isForView
						? storage.CurrentScore +
							(int)scoreCommonTransitionSubscription.Value
						: storage.CurrentScore,
					storage.UnconsumedScore,
					lastStage?.RewardType,
					availabilityTime,
					storage.LastEventIndex,
					curSequenceIndex,
					curStageIndex);
				return reusableInstance;
			}

			return new Item(storage.GreetingsWatched,
				curSequenceDescription,
				curStage,
				nextStage,
				eventState,
				isForView
					? storage.CurrentScore +
						(int)scoreCommonTransitionSubscription.Value
					: storage.CurrentScore,
				storage.UnconsumedScore,
				lastStage?.RewardType,
				availabilityTime,
				storage.LastEventIndex,
				curSequenceIndex,
				curStageIndex);
		}

		public RuntimeSessionItem
			TryCreateNewRuntimeSession(ICascadeEventRuntimeSessionPlaySummaryProvider
				playSummaryProvider)
		{
			// A session is created only while the event is Available with a current stage;
			// otherwise null is returned.
			var item = GetItem(false);
			if (item.EventState != CascadeEventState.Available ||
				item.CurrentStage == null)
			{
				return null;
			}

			// The session gets the current stage's target description, so only targets of that
			// stage raise its score.
			var runtimeSession
				= new RuntimeSessionItem(new SingletonManagerProvider(),
					item.CurrentStage.TargetDescription,
					playSummaryProvider);
			runtimeSessions.Add(runtimeSession);
			return runtimeSession;
		}

		private void ReleaseRuntimeSession(
			RuntimeSessionItem session)
		{
			runtimeSessions.Remove(session);
		}

		/// <summary>
		/// Incoming score always goes to UnconsumedScore; it reaches CurrentScore only when an
		/// earned-score reward item is applied.
		/// </summary>
		private void AddScore(int count)
		{
			if (count < 0)
			{
				throw new ArgumentException("Count can not be negative");
			}

			AsyncStorage2<SharedStorage>.Change((ref Storage storage) => {
				storage.UnconsumedScore += count;
			});
		}

		/// <summary>
		/// Moves the snapshot's unconsumed amount into the current score; for example, current 40
		/// and unconsumed 25 become current 65 and unconsumed 0.
		/// </summary>
		private void ConsumeScore()
		{
			var item = GetItem(false);
			AsyncStorage2<SharedStorage>.Change((ref Storage storage) => {
				storage.CurrentScore += item.UnconsumedScore;
				storage.UnconsumedScore = 0;
			});
		}

		/// <summary>
		/// Advances one stage and clears CurrentScore. When a next stage exists and the targets
		/// allow transfer, the surplus replaces UnconsumedScore: current 130 with target 100 leaves
		/// 30. After the last stage the index reaches Stages.Count, which GetItem reports as
		/// Finished.
		/// </summary>
		private void ConsumeStage()
		{
			var item = GetItem(false);
			AsyncStorage2<SharedStorage>.Change((ref Storage storage) => {
				if (item.NextStage != null)
				{
					if (item.CurrentStage.TargetDescription
							.IsScoreTransferAllowed(
								item.NextStage.TargetDescription))
					{
						storage.UnconsumedScore = storage.CurrentScore -
							item.CurrentStage.TargetScore;
					}
					else
					{
						storage.UnconsumedScore = 0;
					}
				}

				storage.CurrentStageIndex++;
				storage.CurrentScore = 0;
			});
		}

		/// <summary>
		/// First selects a sequence when a new event index has appeared or no sequence is set, then
		/// recomputes the pending-reward flags from a fresh snapshot.
		/// </summary>
		private void FillState(bool animated)
		{
			var item = GetItem(false);
			bool isSomeSeqenceAvailableByConditions = false;
			foreach (var sequence in description.Sequences)
			{
				if (sequence.AvailabilityConditions.CheckImmediately())
				{
					isSomeSeqenceAvailableByConditions = true;
					break;
				}
			}

			long? curGeneratedIndex =
				indexGeneratorSubscription.GetIndex();
			// Selection runs only when the event is not Unavailable and at least one sequence
			// currently passes its conditions.
			if (item.EventState != CascadeEventState.Unavailable &&
				(item.LastEventIndex != curGeneratedIndex ||
				item.CurrentSequenceIndex == null) &&
				isSomeSeqenceAvailableByConditions)
			{
				// Searches forward from the sequence after the current one and wraps to 0 once.
				// With 3 sequences and current 1, it checks 2, then 0, and stops at 1, which keeps
				// the current sequence. With no current sequence, a full second pass yields null.
				int? index =
					(item.CurrentSequenceIndex ?? -1) + 1;
				bool hasReturned = false;
				while (index != item.CurrentSequenceIndex)
				{
					if (index == description.Sequences.Count)
					{
						if (hasReturned)
						{
							index = null;
							break;
						}

						hasReturned = true;
						index = 0;
					}
					else
					{
						if (description.Sequences[index.Value]
							.AvailabilityConditions.CheckImmediately())
						{
							break;
						}

						index = index + 1;
					}
				}

				// Resets all progress for the chosen sequence and stores the new event index, so
				// greetings are required again and availability time becomes visible.
				if (index != null ||
					curGeneratedIndex != item.LastEventIndex)
				{
					AsyncStorage2<SharedStorage>.Change((ref Storage storage) => {
						storage.GreetingsWatched = false;
						storage.CurrentStageIndex = 0;
						storage.CurrentScore = 0;
						storage.UnconsumedScore = 0;
						storage.CurrentSequenceIndex = index;
						storage.LastEventIndex = curGeneratedIndex;
					});
					item = GetItem(false);
				}
			}

			// Greetings are pending only while the event is Available or Finished and they have
			// not been watched.
			greetingsRequired = item.EventState != CascadeEventState.Unavailable
				? !item.IsGreetingsWatched
				: false;
			readyStageReward = null;
			readySequenceReward = null;
			claimScoresRequired = false;
			// When the event is Finished, NextStage is also null, so nothing is pending.
			if (item.NextStage != null ||
				item.EventState != CascadeEventState.Finished)
			{
				// A null CurrentStage makes this comparison false. Reaching the target on a stage
				// with a successor readies a stage reward; on the last stage it readies the
				// sequence reward.
				if (item.CurrentScore >= item.CurrentStage?.TargetScore)
				{
					var reward = item.CurrentStage.RewardType;
					if (item.NextStage != null)
					{
						readyStageReward = reward;
					}
					else
					{
						readySequenceReward = reward;
					}
				}

				if (item.UnconsumedScore > 0)
				{
					claimScoresRequired = true;
				}
			}

			Changed.Notify();
		}

		private void OnStorageChanged(Type type)
		{
			fillStateHelper.ModelChanged(null, false);
		}

		/// <summary>
		/// A null consumer id is the general query, and its rewards are built silent. The order of
		/// priority is greetings, then releasing open sessions, then stage, then sequence, then
		/// earned score.
		/// </summary>
		Reward IRewardsProvider.ConsumeReward(
			Type rewardConsumerId,
			IEnumerable<IRewardConsumerId> rewardConsumerIds,
			Type activityType)
		{
			// Consumer ids of any other type get nothing from this provider.
			if (rewardConsumerId != null &&
				rewardConsumerId !=
				typeof(CascadeEventStageEarnedConsumerId) &&
				rewardConsumerId !=
				typeof(CascadeEventScoreEarnedConsumerId))
			{
				return null;
			}

			if (rewardConsumerId == null && greetingsRequired)
			{
				return new GreetingsRewardImpl(this);
			}

			// While sessions are open the general query returns no reward; it releases them and
			// leaves the rewards for a later query.
			if (rewardConsumerId == null && runtimeSessions.Count > 0)
			{
				// Iterates over a copy because Release removes each session from runtimeSessions.
				foreach (var runtimeSession in runtimeSessions.ToArray())
				{
					runtimeSession.Release();
				}

				return null;
			}

			// The score-only consumer id never receives stage or sequence rewards.
			if (rewardConsumerId ==
					typeof(CascadeEventStageEarnedConsumerId) ||
				rewardConsumerId == null)
			{
				if (readyStageReward != null)
				{
					return new StageRewardImpl(this,
						readyStageReward,
						rewardConsumerId == null);
				}

				if (readySequenceReward != null)
				{
					return new SequenceRewardImpl(this,
						readySequenceReward,
						rewardConsumerId == null);
				}
			}

			if (rewardConsumerId ==
					typeof(CascadeEventScoreEarnedConsumerId) ||
				rewardConsumerId ==
					typeof(CascadeEventStageEarnedConsumerId) ||
				rewardConsumerId == null)
			{
				if (claimScoresRequired)
				{
					// The reward type carries one item, which reads the amount from the manager
					// when it is shown or applied.
					var earnedScoresRewardType =
						new RewardType {
							PlaceholderId = "CascadeEventEarnedScoreItem"
						};
					earnedScoresRewardType.Items.Add(
						new EarnedScoresRewardItem(this));
					return new EarnedScoreRewardImpl(this,
						earnedScoresRewardType,
						rewardConsumerId == null);
				}
			}

			return null;
		}

		/// <summary>
		/// This provider never offers concurrent rewards.
		/// </summary>
		Reward IRewardsProvider.ConsumeConcurrentReward(
			Type rewardConsumerId,
			IEnumerable<IRewardConsumerId> rewardConsumerIds,
			Type activityType,
			Reward activeReward)
		{
			return null;
		}

		/// <summary>
		/// Read-only snapshot returned by GetItem; all values are set together by Resetup.
		/// </summary>
		public class Item
		{
			public bool IsGreetingsWatched { get; private set; }
			public CascadeEventSequenceType CurrentSequence { get; private set; }
			public CascadeEventStageType CurrentStage { get; private set; }
			public CascadeEventStageType NextStage { get; private set; }
			public CascadeEventState EventState { get; private set; }
			public int CurrentScore { get; private set; }
			public int UnconsumedScore { get; private set; }

			public RewardType TotalRewardType { get; private set; }

			public TimeSpan? AvailabilityLeftTime
			{
				get;
				private set;
			}

			public long? LastEventIndex { get; private set; }

			public int? CurrentSequenceIndex { get; private set; }

			public int? CurrentStageIndex { get; private set; }

			internal Item(bool isGreetingsWatched,
				CascadeEventSequenceType currentSequence,
				CascadeEventStageType currentStage,
				CascadeEventStageType nextStage,
				CascadeEventState eventState,
				int currentScore,
				int unconsumedScore,
				RewardType totalRewardType,
				TimeSpan? availabilityTime,
				long? lastEventIndex,
				int? currentSequenceIndex,
				int? currentStageIndex)
			{
				Resetup(isGreetingsWatched,
					currentSequence,
					currentStage,
					nextStage,
					eventState,
					currentScore,
					unconsumedScore,
					totalRewardType,
					availabilityTime,
					lastEventIndex,
					currentSequenceIndex,
					currentStageIndex);
			}

			internal void Resetup(bool isGreetingsWatched,
				CascadeEventSequenceType currentSequence,
				CascadeEventStageType currentStage,
				CascadeEventStageType nextStage,
				CascadeEventState eventState,
				int currentScore,
				int unconsumedScore,
				RewardType totalRewardType,
				TimeSpan? availabilityTime,
				long? lastEventIndex,
				int? currentSequenceIndex,
				int? currentStageIndex)
			{
				IsGreetingsWatched = isGreetingsWatched;
				CurrentSequence = currentSequence;
				CurrentStage = currentStage;
				NextStage = nextStage;
				EventState = eventState;
				CurrentScore = currentScore;
				TotalRewardType = totalRewardType;
				AvailabilityLeftTime = availabilityTime;
				LastEventIndex = lastEventIndex;
				UnconsumedScore = unconsumedScore;
				CurrentSequenceIndex = currentSequenceIndex;
				CurrentStageIndex = currentStageIndex;
			}
		}
		
		/// <summary>
		/// Persisted progress. Every field is a value type, so the memberwise clone is a full copy.
		/// </summary>
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember] public bool GreetingsWatched;

			[YuzuMember] public long? LastEventIndex;

			[YuzuMember] public int? CurrentSequenceIndex;

			[YuzuMember] public int CurrentStageIndex;

			[YuzuMember] public int CurrentScore;

			[YuzuMember] public int UnconsumedScore;

			void IAsyncStorage2Member.OnChanged()
			{
			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				return (Storage)MemberwiseClone();
			}
		}

		/// <summary>
		/// Applying this reward changes no state itself; the score moves through
		/// EarnedScoresRewardItem.Apply.
		/// </summary>
		public class EarnedScoreRewardImpl : Reward
		{
			private readonly CascadeEventManager manager;
			private readonly bool silent;

			public EarnedScoreRewardImpl(CascadeEventManager manager,
				RewardType rewardType, bool silent) : base(rewardType)
			{
				this.manager = manager;
				this.silent = silent;
			}

			protected override void OnApplied()
			{
			}

			/// <summary>
			/// Silent rewards come from the general query and show no presenter.
			/// </summary>
			public override Fragment CreatePresenter()
			{
				if (silent)
				{
					return null;
				}
				
				return AssetsManager.Instance
					.GetSimpleSync<Fragment>(manager.description
						.ScoreRewardFragmentPath, AssetsManager.PreloadAssetsType.None).Value;
			}
		}

		/// <summary>
		/// Reward item that shows and applies the unconsumed score.
		/// </summary>
		private class EarnedScoresRewardItem : IRewardItem, IListEntity
		{
			private readonly CascadeEventManager manager;
			private int? applicableScores;
			string IListEntity.EntityId => null;

			public EarnedScoresRewardItem(CascadeEventManager manager)
			{
				this.manager = manager;
			}

			IListEntity.AfterType IListEntity.IsAfterOf(
				IListEntity anotherEntity, bool updatePreferred)
			{
				return IListEntity.AfterType.None;
			}

			string IRewardItem.GetModeMarkerId()
			{
				return "CascadeEventEarnedScoreReward";
			}

			void IRewardItem.Fill(Widget placeholder,
				IEnumerable<INumberAcceptor> suggestedNumberAcceptors,
				IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				// Before BuildForApplying runs, the live unconsumed score is shown; after it, the
				// captured amount is shown.
				int count = applicableScores ??
					manager.GetItem(false).UnconsumedScore;
				if (suggestedNumberAcceptors != null)
				{
					foreach (var numberAcceptor in suggestedNumberAcceptors)
					{
						numberAcceptor.Number = count;
					}
				}
			}

			/// <summary>
			/// ConsumeScore reads the unconsumed score at apply time, not the captured amount.
			/// </summary>
			void IRewardItem.Apply()
			{
				manager.ConsumeScore();
			}

			/// <summary>
			/// Captures the amount at this moment so the displayed number stays fixed while the
			/// reward is applied.
			/// </summary>
			IRewardItem IRewardItem.BuildForApplying()
			{
				applicableScores = manager.GetItem(false).UnconsumedScore;
				return this;
			}

			/// <summary>
			/// Earned-score items never merge with other items.
			/// </summary>
			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				return false;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}

		/// <summary>
		/// Offered for the last stage of a sequence; applying it advances past that stage, which
		/// finishes the sequence.
		/// </summary>
		public class SequenceRewardImpl : Reward
		{
			private readonly CascadeEventManager manager;
			private readonly bool silent;

			public SequenceRewardImpl(CascadeEventManager manager,
				RewardType rewardType, bool silent) : base(rewardType)
			{
				this.manager = manager;
				this.silent = silent;
			}

			protected override void OnApplied()
			{
				manager.ConsumeStage();
			}

			public override Fragment CreatePresenter()
			{
				if (silent)
				{
					return null;
				}
				
				return AssetsManager.Instance
					.GetSimpleSync<Fragment>(manager.description
						.SequenceRewardFragmentPath, AssetsManager.PreloadAssetsType.None).Value;
			}
		}

		/// <summary>
		/// Offered when a stage with a successor reaches its target; applying it advances to the
		/// next stage.
		/// </summary>
		public class StageRewardImpl : Reward
		{
			private readonly CascadeEventManager manager;
			private readonly bool silent;

			public StageRewardImpl(CascadeEventManager manager,
				RewardType rewardType, bool silent) : base(rewardType)
			{
				this.manager = manager;
				this.silent = silent;
			}

			protected override void OnApplied()
			{
				manager.ConsumeStage();
			}

			public override Fragment CreatePresenter()
			{
				if (silent)
				{
					return null;
				}
				
				return AssetsManager.Instance
					.GetSimpleSync<Fragment>(manager.description
						.StageRewardFragmentPath, AssetsManager.PreloadAssetsType.None).Value;
			}
		}

		/// <summary>
		/// Always shows its presenter. Applying it marks greetings as watched, which clears
		/// greetingsRequired the next time FillState runs.
		/// </summary>
		private class GreetingsRewardImpl : Reward
		{
			private readonly CascadeEventManager manager;

			public GreetingsRewardImpl(CascadeEventManager manager) : base(
				null)
			{
				this.manager = manager;
			}

			protected override void OnApplied()
			{
				AsyncStorage2<SharedStorage>.Change((ref Storage storage) => {
					storage.GreetingsWatched = true;
				});
			}

			public override Fragment CreatePresenter()
			{
				return AssetsManager.Instance
					.GetSimpleSync<Fragment>(manager.description
						.GreetingsFragmentPath, AssetsManager.PreloadAssetsType.None).Value;
			}
		}

		/// <summary>
		/// Holds no state and returns Instance on each access, so a serialized Intent can be
		/// handled after deserialization.
		/// </summary>
		public class SingletonManagerProvider :
			RuntimeSessionItem.IManagerProvider
		{
			CascadeEventManager RuntimeSessionItem.IManagerProvider.Manager
			{
				get { return Instance; }
			}
		}

		/// <summary>
		/// Marker types used as consumer ids to request stage or score rewards.
		/// </summary>
		public class CascadeEventStageEarnedConsumerId : IRewardConsumerId
		{
		}

		public class CascadeEventScoreEarnedConsumerId : IRewardConsumerId
		{
		}

		/// <summary>
		/// Instance is assigned before Initialize runs, so code reached from Initialize already
		/// sees the manager; a second call throws.
		/// </summary>
		public static void Activate(string descriptionPath,
			int rewardSystemPriority)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException(
					"CascadeEventManager already activated");
			}

			Instance = new CascadeEventManager(descriptionPath,
				rewardSystemPriority);
			Instance.Initialize();
		}
	}
}
