/*
 * Runs one match-3 level described by a Match3MetaLevelInfo and ties it to lives, prelevel
 * boosters, rewards and the win-streak, cascade, level-difficulty and play-streak events. OnStart
 * applies the current win-streak reward and caches the level's reward lists. OnSpendOnFirstMove
 * pays for the attempt and registers an early set of level-finished intents tagged "AppClosed".
 * OnWon swaps those for win-reward intents and a fresh finished set. OnRewardOnWin and OnFailed
 * both end in OnAnySignificantFinish, which unregisters whatever intents are still pending and
 * handles the final finished intents.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.CascadeEvent;
using CyvaNex.Common.LevelDifficultyEvent;
using CyvaNex.Common.PlayStreakEvent;
using CyvaNex.Common.WinStreakEvent;
using Cyvinix.Solvelix.Common.Analytics;
using Match3.Game;
using Match3.Game.Common.Support;
using Robot.Layer3.Common.LogicPresets;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;
using static Robot.Layer3.Common.Player.PlayerHealth;
using static Robot.Layer3.Common.Match3Meta.Match3CustomMeta;
using static Robot.Layer3.Common.Match3Meta.Match3MetaManager;
using static Robot.Layer3.Common.Match3Game.Match3GameProvider;
using static Robot.Layer3.Common.Match3Game.Match3Manager;
using static Robot.Layer3.Common.Player.PlayerInventory;
using MetaManager = Robot.Layer3.Common.Match3Meta.Match3MetaManager;
using WinStreakEventManager=CyvaNex.Common.WinStreakEvent.WinStreakEventManager;
using AdditionalContent_CascadeEvent=CyvaNex.Common.CascadeEvent.CascadeEventManager;
using AdditionalContent_LevelDifficultyEvent=CyvaNex.Common.LevelDifficultyEvent.LevelDifficultyEventManager;
using Cyvinix.Core2.Common.IntentSystem;
using Cyvinix.Core2.Common.TransitionalView;
using static Cyvinix.Core2.Common.TransitionalView.TransitionalNumberManager;
using Cyvinix.Core1.Common.SettingsProvider;
using Yuzu;
using System;

namespace Robot.Layer4.Common
{
	/// <summary>
	/// Besides the base provider, it serves as the difficulty-meta source, the owner of the
	/// win-streak level consumption, the cascade event's play-summary source and a context seeker;
	/// the MetaChanged helper it exposes is never notified by this class.
	/// </summary>
	public class GameProvider : Match3GameProvider,
								ILevelDifficultyMetaProvider,
								WinStreakEventManager.ILevelConsumptionOwner,
								ICascadeEventRuntimeSessionPlaySummaryProvider,
								IContextSeeker
	{
		/// <summary>
		/// Supplies the level number, level id, attempt count, custom meta and difficulty meta used
		/// throughout the class.
		/// </summary>
		public readonly Match3MetaLevelInfo MetaLevelInfo;

		protected readonly SettingsProvider<Settings> SettingsProvider;
		private readonly IEventsConsumer eventsConsumer;

		/// <summary>
		/// Null until InitializeRewards runs in OnStart, then always holds exactly the Common,
		/// Additional and Earned keys; GetRewardType treats null or empty as not yet initialized.
		/// </summary>
		protected Dictionary<RewardSelectType, List<RewardType>> RewardTypeListByRewardSelectTypeMap;

		/// <summary>
		/// Applies every reward type it carries, records the moves-left reward as Earned, adjusts
		/// the soft-currency shortage balance and then finishes the level in the meta manager.
		/// </summary>
		public class WonIntent : IIntent
		{
			[YuzuMember] public List<RewardType> RewardTypes = new List<RewardType>();
			/// <summary>
			/// Null when the level has no custom meta or its soft-currency target is Ignore;
			/// otherwise target minus earned soft currency, which can be negative.
			/// </summary>
			[YuzuMember] public int? SoftCurrencyShortageBalance;
			[YuzuMember] public Match3LevelId LevelId;

			/// <summary>
			/// Not serialized, so an intent restored through the parameterless constructor has
			/// neither of these two fields.
			/// </summary>
			private readonly GameProvider gameProvider;
			private readonly RewardType earnedRewardType;

			[Obsolete("Yuzu Only")]
			public WonIntent()
			{
			}

			public WonIntent(GameProvider gameProvider, RewardType earnedRewardType, int? softCurrencyShortageBalance, Match3LevelId levelId, List<RewardType> rewardTypes)
			{
				this.gameProvider = gameProvider;
				this.earnedRewardType = earnedRewardType;
				SoftCurrencyShortageBalance = softCurrencyShortageBalance;
				LevelId = levelId;
				RewardTypes = rewardTypes;
			}

			void IIntent.Handle()
			{
				foreach (var rewardType in RewardTypes)
				{
					// The moves-left reward is also in RewardTypes, so it is applied here as well
					// as recorded below.
					rewardType.BuildForApplying().TryApply();
				}

				// Records the moves-left reward as Earned so GetRewardType(Sum) includes it
				// afterwards. It is skipped when the intent was restored from Yuzu, because
				// gameProvider is then null.
				gameProvider?.RewardTypeListByRewardSelectTypeMap[RewardSelectType.Earned].Add(earnedRewardType);

				if (SoftCurrencyShortageBalance != null)
				{
					PlayerInventory.Instance.ChangeSoftCurrencyShortageBalance((int)SoftCurrencyShortageBalance);
				}

				// Runs last, after every reward and the shortage balance have been applied.
				Match3MetaManager.Instance.TempFinishLevel(LevelId, false);
			}
		}

		/// <summary>
		/// Keys into SettingsProvider; of these, only DefaultTargetSoftCurrencyCount is read in
		/// this class.
		/// </summary>
		public enum Settings
		{
			Match3SoftCurrencyReward = 0,
			Match3QuestCurrencyReward = 1,
			DefaultTargetQuestCurrencyCount = 2,
			DefaultTargetSoftCurrencyCount = 3
		}

		public interface IEventsConsumer
		{
			void OnLevelStarting(string levelName);

			/// <summary>
			/// Called three times per play: at the first move with tag "AppClosed", on a win with
			/// no tag, and at the final finish with the stored fail reason. A null result is
			/// tolerated at the first two calls.
			/// </summary>
			List<IIntent> BuildOnLevelFinishedIntents(GameProvider gameProvider, string levelName, int attemptsCount, int softCurrencyReward, Match3FailReason failReason, string overrideFailReasonTag, ILevelPlaySummary levelPlaySummary);
		}

		public override bool IsExtraTurnsBonusesWithReward => true;
		public override ILevelPlaySummary LevelPlaySummary { get; }
		public override IMatch3BoardMonitor BoardMonitor { get; }
		/// <summary>
		/// Only true when ConsumeLevels returned a consumption and it reports itself significant.
		/// </summary>
		bool WinStreakEventManager.ILevelConsumptionOwner.HasSignificantWinStreakLevelConsumption => levelConsumption?.IsSignificant() ?? false;
		bool WinStreakEventManager.ILevelConsumptionOwner.HasAnyWinStreakInvolvement => levelConsumption != null;
		LevelDifficultyMeta ILevelDifficultyMetaProvider.CurrentMeta => MetaLevelInfo.FindMetaOrDefault<LevelDifficultyMeta>();
		SubscriptionHelper ILevelDifficultyMetaProvider.MetaChanged => dummyMetaChangedSubscriptionHelper;

		private readonly SubscriptionHelper dummyMetaChangedSubscriptionHelper;

		int ICascadeEventRuntimeSessionPlaySummaryProvider.GetSumCount(CascadeEventTargetDescription description)
		{
			return Match3CascadeEventHelper.GetSumCount(description, LevelPlaySummary);
		}

		/// <summary>
		/// The level label is the level number as text. Exit-forbidden and auto-start default to
		/// false when the level has no custom meta. The play summary and board monitor are dummy
		/// instances.
		/// </summary>
		protected GameProvider(SettingsProvider<Settings> settingsProvider, Match3MetaLevelInfo metaLevelInfo, IEventsConsumer eventsConsumer) : base(
			metaLevelInfo.LevelNumber.ToString(),
			attemptsCount: MetaManager.Instance.GetAttempts(metaLevelInfo),
			metaLevelInfo.LevelInfo,
			metaLevelInfo,
			metaLevelInfo.FindMetaOrDefault<Match3CustomMeta>()?.IsExitForbidden ?? false,
			metaLevelInfo.FindMetaOrDefault<Match3CustomMeta>()?.IsAutoStartLevel ?? false)
		{
			SettingsProvider = settingsProvider;
			this.eventsConsumer = eventsConsumer;
			MetaLevelInfo = metaLevelInfo;
			LevelPlaySummary = new Match3DummyLevelPlaySummary();
			BoardMonitor = new Match3DummyBoardMonitor();
			dummyMetaChangedSubscriptionHelper = new BasicSubscriptionHelper("GameProvider");
		}

		/// <summary>
		/// True only when a life was actually consumed on the first move and that consumption is
		/// significant.
		/// </summary>
		public override bool IsSpendsAcquired()
		{
			return lifeConsumption != null && lifeConsumption.IsSignificant();
		}

		public override bool IsSkipCompliments()
		{
			return MetadataProvider.FindMetaOrDefault<Match3CustomMeta>()?.IsSkipCompliments ?? false;
		}

		public override bool IsBoardDrawingDisabled()
		{
			return MetadataProvider.FindMetaOrDefault<Match3CustomMeta>()?.IsBoardDrawingDisabled ?? false;
		}

		public override string GetCustomBoardPath()
		{
			return MetadataProvider.FindMetaOrDefault<Match3CustomMeta>()?.CustomBoardPath;
		}

		/// <summary>
		/// Merges every listed RewardType into one new RewardType through EntitiesMerging. Before
		/// initialization each call queries the meta manager again, so the level-difficulty reward
		/// added in InitializeRewards is absent then. After initialization Sum merges Common,
		/// Additional and Earned in that order.
		/// </summary>
		public override RewardType GetRewardType(RewardSelectType selectType)
		{
			var result = new RewardType();

			// Rewards are not initialized yet (before OnStart), so they are read straight from the
			// meta manager. Earned holds only win-time rewards and is empty at this point.
			if (RewardTypeListByRewardSelectTypeMap == null || RewardTypeListByRewardSelectTypeMap.Count == 0)
			{
				if (selectType == RewardSelectType.Earned)
				{
					return result;
				}

				switch (selectType)
				{
					case RewardSelectType.Common:
						MergeRewardTypes(result, MetaManager.Instance.GetAvailableRewardTypeListByRewardSelectType(Match3MetaManager.RewardSelectType.Common, this).ToList());
						break;

					case RewardSelectType.Additional:
						MergeRewardTypes(result, MetaManager.Instance.GetAvailableRewardTypeListByRewardSelectType(Match3MetaManager.RewardSelectType.Additional, this).ToList());
						break;

					case RewardSelectType.Sum:
						MergeRewardTypes(result, MetaManager.Instance.GetAvailableRewardTypeListByRewardSelectType(Match3MetaManager.RewardSelectType.Common, this).ToList());
						MergeRewardTypes(result, MetaManager.Instance.GetAvailableRewardTypeListByRewardSelectType(Match3MetaManager.RewardSelectType.Additional, this).ToList());
						break;
				}
			}
			else
			{
				if (selectType == RewardSelectType.Sum)
				{
					MergeRewardTypes(result, RewardTypeListByRewardSelectTypeMap[RewardSelectType.Common]);
					MergeRewardTypes(result, RewardTypeListByRewardSelectTypeMap[RewardSelectType.Additional]);
					MergeRewardTypes(result, RewardTypeListByRewardSelectTypeMap[RewardSelectType.Earned]);
				}
				else
				{
					MergeRewardTypes(result, RewardTypeListByRewardSelectTypeMap[selectType]);
				}
			}

			return result;

			void MergeRewardTypes(RewardType result, List<RewardType> entities)
			{
				foreach (var entity in entities)
				{
					EntitiesMerging.MergeEntities(result, entity);
				}
			}
		}

		/// <summary>
		/// The cascade session is created at most once, on the first collected item; the flag stops
		/// further attempts even when creation returned null.
		/// </summary>
		public override void OnMatch3ItemKindCollected(ItemKindCollectedEventArg itemKindCollectedEventArg)
		{
			if(!runtimeSessionItemCreated)
			{
				runtimeSessionItemCreated = true;
				cascadeEventRuntimeSessionItem = AdditionalContent_CascadeEvent.Instance?.TryCreateNewRuntimeSession(this);
			}

			cascadeEventRuntimeSessionItem?.ProcessPossibleTargetCollected(itemKindCollectedEventArg);
		}

		RewardType WinStreakEventManager.ILevelConsumptionOwner.GetConsumptionRewardType()
		{
			return levelConsumption? .RewardType;
		}

		/// <summary>
		/// Returns false to refuse the first move. A life is taken only when the custom meta asks
		/// for it or there is no custom meta, and a null consumption means no life was available.
		/// </summary>
		protected override bool OnSpendOnFirstMove(Match3StartParameters startParameters)
		{
			// Every booster is checked before anything is charged, so a first move refused for a
			// booster out of stock keeps the life and the other boosters.
			if (startParameters.EnumerateActivatedBoosters().Any(booster => PlayerInventory.Instance.GetPrelevelBoosterItem(booster) is var item && (item.Count < 1 || !item.Available))) {
				return false;
			}
			if (MetaLevelInfo.FindMetaOrDefault<Match3CustomMeta>()?.IsSpendsHealth ?? true) {
				lifeConsumption = PlayerHealth.Instance.ConsumeLife();
				if (lifeConsumption == null) {
					return false;
				}
				lifeTransition = lifeConsumption.TryCreateHealthTransition();
			}

			// Boosters are charged one at a time; all of them were checked in stock above.
			foreach(var booster in startParameters.EnumerateActivatedBoosters())
			{
				if(!PlayerInventory.Instance.ConsumeBooster(booster, 1))
				{
					return false;
				}
			}

			// Null when the win-streak event takes no levels, which HasAnyWinStreakInvolvement
			// reports as no involvement.
			levelConsumption = WinStreakEventManager.Instance.ConsumeLevels();
			levelTransition = levelConsumption?.TryCreateLevelTransition();

			eventsConsumer.OnLevelStarting(LevelLabel);

			// rewardedSoftCurrency still holds its earlier value here: 0 on a first play, or the
			// amount from the previous attempt.
			onFinishedIntents = eventsConsumer.BuildOnLevelFinishedIntents(this, LevelLabel, AttemptsCount, rewardedSoftCurrency, Match3FailReason.None, "AppClosed", LevelPlaySummary);
			if(onFinishedIntents != null)
			{
				IntentManager.Instance.RegisterAll(onFinishedIntents);
			}

			MetaManager.Instance.IncreaseAttempts(MetaLevelInfo);
			
			// Takes the first applied soft-currency item among the Common rewards, or 0 when there
			// is none; e.g. a Common reward of 30 soft currency adds 30 to RewardPoints.
			rewardedSoftCurrency = GetRewardItem<SoftCurrencyRewardItemApplied>(RewardSelectType.Common)?.RewardCount ?? 0;
			LevelPlaySummary.RewardPoints += rewardedSoftCurrency;

			return true;
		}

		LifeConsumption lifeConsumption;
		ITransition lifeTransition;

		WinStreakEventManager.LevelConsumption levelConsumption;
		ITransition levelTransition;

		Match3FailReason match3FailReason;
		/// <summary>
		/// Ends both transitions and gives back the consumed life and the consumed win-streak
		/// levels.
		/// </summary>
		protected override void OnReturnOnWin(Match3StartParameters startParameters, Match3WinParameters winParameters)
		{
			lifeTransition?.Dispose();
			lifeConsumption?.Return();

			levelTransition?.Dispose();
			levelConsumption?.Return();
		}

		/// <summary>
		/// Replaces the "AppClosed" finished intents with the won intents and a new untagged
		/// finished set. Play-streak progress gets true for a win, plus whether no significant life
		/// was spent.
		/// </summary>
		protected override void OnWon()
		{
			if (onFinishedIntents != null)
			{
				IntentManager.Instance.UnregisterAll(onFinishedIntents);
				onFinishedIntents = null;
			}

			Environment.UpdatePlaySummary();

			onWonIntents = new List<IIntent>();

			var cascadeEventRuntimeSessionWonIntent = cascadeEventRuntimeSessionItem?.BuildIntent();
			IntentManager.Instance.TryRegister(cascadeEventRuntimeSessionWonIntent);
			onWonIntents.Add(cascadeEventRuntimeSessionWonIntent);

			var intents = OnBuildWinRewardsIntents();
			IntentManager.Instance.RegisterAll(intents);
			onWonIntents.AddRange(intents);

			onFinishedIntents = eventsConsumer.BuildOnLevelFinishedIntents(this, LevelLabel, AttemptsCount, rewardedSoftCurrency, Match3FailReason.None, null, LevelPlaySummary);
			if(onFinishedIntents != null)
			{
				IntentManager.Instance.RegisterAll(onFinishedIntents);
			}

			PlayStreakEventManager.Instance.TryEarnEventProgression(true, lifeConsumption == null || !lifeConsumption.IsSignificant());
			SolvelixAnalytics.Instance.AddLevelsWon();
		}

		/// <summary>
		/// Builds the win-reward intents again and handles them at once, then clears all pending
		/// intents through OnAnySignificantFinish before reward listeners are notified.
		/// </summary>
		protected override void OnRewardOnWin(Match3StartParameters startParameters, Match3WinParameters winParameters)
		{
			IntentManager.HandleAll(OnBuildWinRewardsIntents());
			cascadeEventRuntimeSessionItem?.Apply();
			OnAnySignificantFinish();
			RewardValuesChanged.Notify();
		}

		/// <summary>
		/// Starts the same level id again; CompareAll duplication is checked against IsDuplicateOf
		/// below.
		/// </summary>
		protected override void OnReplay()
		{
			MetaManager.Instance.TryStartLevel(MetaLevelInfo.LevelId, duplicationType: DuplicationType.CompareAll);
		}

		/// <summary>
		/// Only the transitions are disposed here, unlike a win-return, which also gives the
		/// consumptions back. The reason is stored so OnAnySignificantFinish can pass it on.
		/// </summary>
		protected override void OnFailed(Match3FailReason reason)
		{
			lifeTransition?.Dispose();
			levelTransition?.Dispose();

			match3FailReason = reason;

			// Only a fail by the game (moves or time ran out) counts toward play-streak
			// progression. Every other reason finishes the level without it.
			if(reason == Match3FailReason.None)
			{
				//This is assumed to be a normal situation and no special actions should be taken
			}
			else if(reason == Match3FailReason.Game)
			{
				PlayStreakEventManager.Instance.TryEarnEventProgression(false, lifeConsumption == null || !lifeConsumption.IsSignificant());
			}

			OnAnySignificantFinish();
		}

		protected override void OnMovesReplenished()
		{
		}

		/// <summary>
		/// Applies the current win-streak reward before the reward lists are read and cached.
		/// </summary>
		protected override void OnStart()
		{
			WinStreakEventManager.Instance.GetItem(false).CurrentReward?.BuildForApplying().TryApply();
			InitializeRewards();
		}

		/// <summary>
		/// Returns the first item of type T in the built reward, or null when none matches.
		/// </summary>
		protected T GetRewardItem<T>(RewardSelectType selectType) where T : class, IRewardItem
		{
			var rewardType = GetRewardType(selectType).BuildForApplying();
			foreach (var item in rewardType.Items)
			{
				if (item is T castedItem)
				{
					return castedItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Example: 12 turns left and SoftCurrencyFactor 1.5 give 18 soft currency; the cast
		/// truncates, so 7 turns give 10. With a default target of 100 and rewardedSoftCurrency 30,
		/// the shortage is 100 - (30 + 18) = 52.
		/// </summary>
		protected virtual List<IIntent> OnBuildWinRewardsIntents()
		{
			var rewardTypes = new List<RewardType>
			{
				GetRewardType(RewardSelectType.Common),
				GetRewardType(RewardSelectType.Additional)
			};

			var basicSoftCurrencyReward = LevelPlaySummary.TurnsLeft;

			var customMeta = MetaLevelInfo.FindMetaOrDefault<Match3CustomMeta>();

			if (customMeta != null)
			{
				basicSoftCurrencyReward = (int)(basicSoftCurrencyReward * customMeta.SoftCurrencyFactor);
			}

			var basicReward = new RewardType();
			basicReward.Items.Add(new SoftCurrencyRewardItem(basicSoftCurrencyReward, 50));
			rewardTypes.Add(basicReward);

			// Only a null custom meta counts as having no target. DoesntSpendSoftCurrency
			// dereferences customMeta, so it is reached only through the short-circuit && after
			// this check.
			bool HasSoftCurrencyTarget()
			{
				return customMeta != null;
			}

			bool DoesntSpendSoftCurrency()
			{
				return customMeta.TargetSoftCurrencyType == TargetType.Ignore;
			}

			int CalculateSoftCurrencyShortageBalance()
			{
				var targetSoftCurrencyCount = customMeta.TargetSoftCurrencyType == TargetType.Default
					? SettingsProvider.GetValueOrDefault<int>(Settings.DefaultTargetSoftCurrencyCount)
					: customMeta.TargetSoftCurrencyCount;
				var offsetSoftCurrency = rewardedSoftCurrency + basicSoftCurrencyReward;

				return targetSoftCurrencyCount - offsetSoftCurrency;
			}

			return new List<IIntent>
			{
				new WonIntent(this, basicReward, HasSoftCurrencyTarget() && !DoesntSpendSoftCurrency() ? (int?) CalculateSoftCurrencyShortageBalance() : null, MetaLevelInfo.LevelId, rewardTypes)
			};
		}

		/// <summary>
		/// Only another GameProvider can match, and only by equal level id.
		/// </summary>
		public override bool IsDuplicateOf(Match3GameProvider another)
		{
			if (!(another is GameProvider theAnother))
			{
				return false;
			}

			return Match3LevelId.Comparer.Equals(MetaLevelInfo.LevelId, theAnother.MetaLevelInfo.LevelId);
		}

		private void InitializeRewards()
		{
			// Keeps rewards cached across a replay so the Earned entries added on a win are not
			// lost.
			if (RewardTypeListByRewardSelectTypeMap != null && RewardTypeListByRewardSelectTypeMap.Count > 0)
			{
				return;
			}

			// Built with exactly three keys, so later indexing by Common, Additional or Earned
			// cannot miss.
			RewardTypeListByRewardSelectTypeMap = new Dictionary<RewardSelectType, List<RewardType>>();
			RewardTypeListByRewardSelectTypeMap.Add(RewardSelectType.Common, MetaManager.Instance.GetAvailableRewardTypeListByRewardSelectType(Match3MetaManager.RewardSelectType.Common, this).ToList());
			RewardTypeListByRewardSelectTypeMap.Add(RewardSelectType.Additional, MetaManager.Instance.GetAvailableRewardTypeListByRewardSelectType(Match3MetaManager.RewardSelectType.Additional, this).ToList());
			RewardTypeListByRewardSelectTypeMap.Add(RewardSelectType.Earned, new List<RewardType>());

			var difficulty = MetaLevelInfo.FindMetaOrDefault<LevelDifficultyMeta>();
			// Uses the level's difficulty meta, or its default when the level has none.
			var difficultyItem = AdditionalContent_LevelDifficultyEvent.Instance.GetLevelDifficultyItem(difficulty);
			// The difficulty event reward is paid together with the Additional rewards.
			RewardTypeListByRewardSelectTypeMap[RewardSelectType.Additional].Add(difficultyItem.ApplicableRewardType);
		}

		/// <summary>
		/// Shared end of a rewarded win and of a fail. It unregisters every still-pending intent
		/// first so none is handled twice, then handles the final finished intents with the stored
		/// fail reason and releases the cascade session.
		/// </summary>
		private void OnAnySignificantFinish()
		{
			if(onWonIntents != null)
			{
				IntentManager.Instance.UnregisterAll(onWonIntents);
				onWonIntents = null;
			}

			if(onFinishedIntents != null)
			{
				IntentManager.Instance.UnregisterAll(onFinishedIntents);
				onFinishedIntents = null;
			}

			IntentManager.HandleAll(eventsConsumer.BuildOnLevelFinishedIntents(this, LevelLabel, AttemptsCount, rewardedSoftCurrency, match3FailReason, null, LevelPlaySummary));
			cascadeEventRuntimeSessionItem?.Release();
		}

		/// <summary>
		/// Set on the first collected item even if no cascade session could be created.
		/// </summary>
		private bool runtimeSessionItemCreated = false;
		private CascadeEventManager.RuntimeSessionItem cascadeEventRuntimeSessionItem;

		/// <summary>
		/// Common soft-currency reward recorded at the first move; also feeds the shortage balance.
		/// </summary>
		private int rewardedSoftCurrency;

		/// <summary>
		/// Intents registered and pending until the level ends; replaced on a win and cleared in
		/// OnAnySignificantFinish.
		/// </summary>
		private List<IIntent> onFinishedIntents;
		private List<IIntent> onWonIntents;

		/// <summary>
		/// Searches the cascade session first, then the base provider, and returns the default
		/// value when neither yields a match.
		/// </summary>
		C IContextSeeker.FindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects)
		{
			if (ContextSeeker.AnalyzeObject<C>(cascadeEventRuntimeSessionItem, predicate, analyzedObjects, out var result))
				return result;

			if ((result = base.BaseFindContext(predicate, analyzedObjects)) != null)
			{
				return result;
			}

			return default;
		}
	}
}
