/*
 * Connects the game to its shared libraries and turns gameplay events into analytics. The partial
 * RobotGame class sets up environments, storages, asset bundles and logging. It then runs two
 * iterator methods that activate managers in a fixed order, passing itself as events consumer to
 * the inventory, health, quest, tutorial and match-3 game providers. Those callbacks, together
 * with the nested purchase and click consumers, build analytics events; each purchase consumer
 * snapshots coin balances in OnPurchasing and computes what was spent in OnPurchased. Running
 * counters are kept in AnalyticsStorage inside SharedStorage, and per-frame work is forwarded to
 * game time, input and the activity manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.BundleManager;
using Cyvinix.Core1.Common.IsometricSorting;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Cyvinix.Core2.Common;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.BundleManager;
using Cyvinix.Core2.Common.Conditions;
using Cyvinix.Core2.Common.ExtendedDisplay;
using Cyvinix.Core2.Common.FontStyles;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.IntentSystem;
using Cyvinix.Core2.Common.Logging;
using Cyvinix.Core2.Common.Performance;
using Cyvinix.Core2.Common.PlatformInfo;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.SessionsManagement;
using Cyvinix.Core2.Common.Simulators;
using Cyvinix.Core2.Common.SoundSystem;
using Cyvinix.Core2.Common.Time;
using Cyvinix.Core2.Common.TransitionalView;
using CyvaNex.Common;
using CyvaNex.Common.Analytics;
using CyvaNex.Common.Authorization;
using CyvaNex.Common.Apple.Authorization;
using CyvaNex.Common.BundleManager;
using CyvaNex.Common.CascadeEvent;
using CyvaNex.Common.CloudSave;
using CyvaNex.Common.CohortGroups;
using CyvaNex.Common.CommonRewards;
using CyvaNex.Common.ConditionalRewardEvent;
using CyvaNex.Common.CrashReporting;
using CyvaNex.Common.Facebook.Authorization;
using CyvaNex.Common.GDPR;
using CyvaNex.Common.Google.Authorization;
using CyvaNex.Common.Google.PlayGames;
using CyvaNex.Common.Identification;
using CyvaNex.Common.InAppPurchase;
using CyvaNex.Common.InGameCollectableCards;
using CyvaNex.Common.InGamePurchaseSystem;
using CyvaNex.Common.InPlaceReward;
using CyvaNex.Common.Quarenia;
using CyvaNex.Common.LevelDifficultyEvent;
using CyvaNex.Common.MaintainInfo;
using CyvaNex.Common.Network;
using CyvaNex.Common.Notifications;
using CyvaNex.Common.PlayStreakEvent;
using CyvaNex.Common.ProfanityFilter;
using CyvaNex.Common.RateUs;
using CyvaNex.Common.SafeEventSystem;
using CyvaNex.Common.ShopSystem;
using CyvaNex.Common.StorageManagement;
using CyvaNex.Common.SupportManager;
using CyvaNex.Common.Tournament;
using CyvaNex.Common.UpdateManager;
using CyvaNex.Common.WinStreakEvent;
using Cyvinix.Solvelix.Common;
using Cyvinix.Solvelix.Common.Analytics;
using Cyvinix.Solvelix.Common.Authorization;
using Cyvinix.Solvelix.Common.CloudSave;
using Cyvinix.Solvelix.Common.Network;
using Cyvinix.Solvelix.Common.Support;
using Cyvinix.Solvelix.Common.InAppPurchase;
using Cyvinix.Solvelix.Common.Tournament;
using Quarenia.Analytics;
using Quarenia.Solvelix.Server;
using Lime;
using Match3.Game;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Tutorial;
using Robot.Layer2.Common;
using Robot.Layer3.Common;
using Robot.Layer3.Common.Activities;
using Robot.Layer3.Common.Fragments;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Loading;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Match3Tutorials;
using Robot.Layer3.Common.Player;
using Robot.Layer3.Common.QuestSystem;
using Robot.Layer3.Common.World;
using Robot.Layer3.Common.World.Audio;
using Robot.Layer3.Common.World.AiScripts;
using Robot.Layer3.Common.World.Characters;
using Robot.Layer3.Common.World.Items;
using Robot.Layer3.Common.World.Rooms;
using Robot.Layer3.Common.Tutorials;
using Robot.Layer3.Common.CutscenesSystem;
using Robot.Layer4.Common.Authorization;
using UpdateManagerEx = CyvaNex.Common.UpdateManager.UpdateManager;

namespace Robot.Layer4.Common {
	public partial class RobotGame : PlayerInventory.IEventsConsumer, QuestManager.IEventsConsumer, TutorialsManager.IEventsConsumer, GameProvider.IEventsConsumer, PlayerHealth.IEventsConsumer, SolvelixAnalytics.ICommonEnvironment, IGameExtension, Cyvinix.Core1.Common.IsometricSorting.IsometricHost.IDebugModeProvider, Cyvinix.Core1.Common.Log.IMarkProvider, GameTimeManager.IEnvironment {
		/// <summary>
		/// Reports an in-game power-up purchase. OnPurchasing must run before OnPurchased on the
		/// same instance, because OnPurchased measures spending as the snapshot balance minus the
		/// current balance. Without a snapshot both fields stay zero and every delta is simply the
		/// negated current balance.
		/// </summary>
		public class PowerUpPurchasedAnalyticsConsumer : IInGamePurchaseEvents {
			/// <summary>
			/// Real and free coin balances captured when a purchase begins; each new purchase on
			/// this instance overwrites them.
			/// </summary>
			private int wasRealCount;
			private int wasFreeCount;
			
			public void OnPurchasing(IInGamePurchaseType purchaseType) {
				this.wasRealCount = RobotGame.GetRealCoinsBalance();
				this.wasFreeCount = RobotGame.GetFreeCoinsBalance();
			}

			void IInGamePurchaseEvents.OnPurchased(IInGamePurchaseType purchaseType) {
				SolvelixAnalytics.Instance.TryTrackFirstPurchaseAfterConversion(purchaseType.Id);
				// Spending is old minus new, so coins paid come out positive. A real balance of
				// 500 before and 450 after gives 50 and real_purchase 1. A purchase paid only with
				// free coins leaves the real delta at 0, so real_purchase is 0.
				var realCountDelta = this.wasRealCount - RobotGame.GetRealCoinsBalance();
				var freeCountDelta = this.wasFreeCount - RobotGame.GetFreeCoinsBalance();
				// Two events go out: a shared Purchase.Boosts event that carries the type id, and
				// a Purchase.<id> event specific to the bought item.
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Purchase.Boosts",
					PrivacyRegulationsSeverity.NonViolating,
					("level", RobotGame.GetPlayerLevel()),
					("type", purchaseType.Id),
					("real_purchase", realCountDelta > 0 ? 1 : 0)),
					SolvelixAnalytics.AnalyticsCommonTag);
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Purchase." + purchaseType.Id,
					PrivacyRegulationsSeverity.NonViolating,
					("level", RobotGame.GetPlayerLevel()),
					("real_purchase", realCountDelta > 0 ? 1 : 0)),
					SolvelixAnalytics.AnalyticsCommonTag);
				// Coins.Boost.<id> is sent only when the combined delta is positive. The per-level
				// spend counters in AnalyticsStorage then grow by both deltas, whatever their
				// sign.
				RobotGame.TryTrackCoinsOutEvent(freeCountDelta, realCountDelta, "Boost." + purchaseType.Id);
				IncreaseSpendingMetricsForCurrentLevel(realCountDelta, freeCountDelta);
			}
		}
		
		/// <summary>
		/// Uses the same snapshot-then-delta scheme as the power-up consumer. It reports a single
		/// Purchase.LivesRefill event without the type id and books the coins under LivesRefill.
		/// </summary>
		public class RestoreHealthPurchasedAnalyticsConsumer : IInGamePurchaseEvents {
			private int wasRealCount;
			private int wasFreeCount;
			
			public void OnPurchasing(IInGamePurchaseType purchaseType) {
				this.wasRealCount = RobotGame.GetRealCoinsBalance();
				this.wasFreeCount = RobotGame.GetFreeCoinsBalance();
			}

			void IInGamePurchaseEvents.OnPurchased(IInGamePurchaseType purchaseType) {
				SolvelixAnalytics.Instance.TryTrackFirstPurchaseAfterConversion(purchaseType.Id);
				var realCountDelta = this.wasRealCount - RobotGame.GetRealCoinsBalance();
				var freeCountDelta = this.wasFreeCount - RobotGame.GetFreeCoinsBalance();
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Purchase.LivesRefill",
					PrivacyRegulationsSeverity.NonViolating,
					("level", RobotGame.GetPlayerLevel()),
					("real_purchase", realCountDelta > 0 ? 1 : 0)),
					SolvelixAnalytics.AnalyticsCommonTag);
				RobotGame.TryTrackCoinsOutEvent(freeCountDelta, realCountDelta, "LivesRefill");
				IncreaseSpendingMetricsForCurrentLevel(realCountDelta, freeCountDelta);
			}
		}

		/// <summary>
		/// Reports booster purchases with the same events and coin reason as the power-up consumer.
		/// Both kinds therefore land under Purchase.Boosts and Coins.Boost.&lt;id&gt;, told apart
		/// only by the type id.
		/// </summary>
		public class BoosterPurchasedAnalyticsConsumer : IInGamePurchaseEvents {
			private int wasRealCount;
			private int wasFreeCount;
			
			public void OnPurchasing(IInGamePurchaseType purchaseType) {
				this.wasRealCount = RobotGame.GetRealCoinsBalance();
				this.wasFreeCount = RobotGame.GetFreeCoinsBalance();
			}

			void IInGamePurchaseEvents.OnPurchased(IInGamePurchaseType purchaseType) {
				SolvelixAnalytics.Instance.TryTrackFirstPurchaseAfterConversion(purchaseType.Id);
				var realCountDelta = this.wasRealCount - RobotGame.GetRealCoinsBalance();
				var freeCountDelta = this.wasFreeCount - RobotGame.GetFreeCoinsBalance();
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Purchase.Boosts",
					PrivacyRegulationsSeverity.NonViolating,
					("level", RobotGame.GetPlayerLevel()),
					("type", purchaseType.Id),
					("real_purchase", realCountDelta > 0 ? 1 : 0)),
					SolvelixAnalytics.AnalyticsCommonTag);
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Purchase." + purchaseType.Id,
					PrivacyRegulationsSeverity.NonViolating,
					("level", RobotGame.GetPlayerLevel()),
					("real_purchase", realCountDelta > 0 ? 1 : 0)),
					SolvelixAnalytics.AnalyticsCommonTag);
				RobotGame.TryTrackCoinsOutEvent(freeCountDelta, realCountDelta, "Boost." + purchaseType.Id);
				IncreaseSpendingMetricsForCurrentLevel(realCountDelta, freeCountDelta);
			}
		}
		
		/// <summary>
		/// Reports extra moves bought during a level; its event carries how many times extra turns
		/// have been applied in the current level.
		/// </summary>
		public class AdditionalMovesPurchasedAnalyticsConsumer : IInGamePurchaseEvents {
			private int wasRealCount;
			private int wasFreeCount;
			
			public void OnPurchasing(IInGamePurchaseType purchaseType) {
				this.wasRealCount = RobotGame.GetRealCoinsBalance();
				this.wasFreeCount = RobotGame.GetFreeCoinsBalance();
			}

			void IInGamePurchaseEvents.OnPurchased(IInGamePurchaseType purchaseType) {
				SolvelixAnalytics.Instance.TryTrackFirstPurchaseAfterConversion(purchaseType.Id);
				var realCountDelta = this.wasRealCount - RobotGame.GetRealCoinsBalance();
				var freeCountDelta = this.wasFreeCount - RobotGame.GetFreeCoinsBalance();
				// With no level loaded the method returns right after the first-purchase tracking.
				// The Purchase.Moves event, the coins-out event and the per-level spending
				// counters are then all left untouched.
				var currentMatch3GameProvider = Match3Manager.Instance.CurrentLevel;
				if (currentMatch3GameProvider == null) {
					return;
				}
				var extraTurnsApplicationCount = currentMatch3GameProvider.LevelPlaySummary.ExtraTurnsApplicationCount;
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Purchase.Moves",
					PrivacyRegulationsSeverity.NonViolating,
					("level", RobotGame.GetPlayerLevel()),
					("number", extraTurnsApplicationCount),
					("real_purchase", realCountDelta > 0 ? 1 : 0)),
					SolvelixAnalytics.AnalyticsCommonTag);
				// The coin reason embeds the application count, so the third extra-moves purchase
				// in a level is booked as Coins.Moves.3.
				RobotGame.TryTrackCoinsOutEvent(freeCountDelta, realCountDelta, $"Moves.{extraTurnsApplicationCount}");
				IncreaseSpendingMetricsForCurrentLevel(realCountDelta, freeCountDelta);
			}
		}
		
		/// <summary>
		/// Sends Inventory.ItemChoose for a clicked thing button, adding the player level and
		/// whether any purchasable quest is available.
		/// </summary>
		public class ThingClickedAnalyticsConsumer : ThingTypeComponent.IEventsConsumer {
			public void OnButtonClicked(string id) {
				var hasPurchasableQuests = Robot.Layer3.Common.QuestSystem.QuestManager.Instance.HasPurchasableQuests();
				var isNew = Robot.Layer3.Common.QuestSystem.QuestManager.Instance.GetThingItem(id).State == QuestManager.ThingItem.ThingState.Owned;
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Inventory.ItemChoose",
					PrivacyRegulationsSeverity.NonViolating,
					("item_id", id),
					("is_new", isNew ? 1 : 0),
					("level", RobotGame.GetPlayerLevel()),
					("quest_available", hasPurchasableQuests ? 1 : 0)),
					SolvelixAnalytics.AnalyticsCommonTag);
			}
		}
		
		/// <summary>
		/// Sends Memories.MemoryChoose for a clicked collectable card, with the same level and
		/// quest-availability fields as the thing consumer.
		/// </summary>
		public class MemoryClickedAnalyticsConsumer : InGameCollectableCardTypeComponent.IEventsConsumer {
			public void OnButtonClicked(string id) {
				var hasPurchasableQuests = Robot.Layer3.Common.QuestSystem.QuestManager.Instance.HasPurchasableQuests();
				var isNew = InGameCollectableCardsManager.Instance.GetItem(id).State == InGameCollectableCardsManager.ItemState.Owned;
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Memories.MemoryChoose",
					PrivacyRegulationsSeverity.NonViolating,
					("memory_id", id),
					("is_new", isNew ? 1 : 0),
					("level", RobotGame.GetPlayerLevel()),
					("memory_state", (int)InGameCollectableCardsManager.ItemState.Owned),
					("quest_available", hasPurchasableQuests ? 1 : 0)),
					SolvelixAnalytics.AnalyticsCommonTag);
			}
		}

		private AnalyticsAgreementsProvider analyticsAgreementsProvider;

		/// <summary>
		/// Wallet keys passed to PlayerInventory.GetSoftCurrency. The soft currency is split into
		/// four wallets: RealSale and Real are summed as real coins, Level and Free as free coins.
		/// </summary>
		private const int SoftCurrencyReasonRealSale = 110;
		private const int SoftCurrencyReasonReal = 100;
		private const int SoftCurrencyReasonLevel = 50;
		private const int SoftCurrencyReasonFree = 0;

		/// <summary>
		/// Reason tags that arrive with booster and power-up earnings. IsBoostReasonTagReal treats
		/// any tag of BoostReasonReal or above as real.
		/// </summary>
		private const int BoostReasonRealSale = 110;
		private const int BoostReasonReal = 100;
		private const int BoostReasonLevel = 50;
		private const int BoostReasonFree = 0;

		/// <summary>
		/// These fields are filled with the wallet balances right after the player inventory is
		/// activated, so OnPlayerInventoryChanged compares against those balances.
		/// </summary>
		private int lastKnownRealSaleSoftCurrency;
		/// <summary>
		/// The real wallets are compared as old minus new and the free wallets as new minus old in
		/// OnPlayerInventoryChanged.
		/// </summary>
		private int lastKnownRealSoftCurrency;
		private int lastKnownFreeSoftCurrency;
		private int lastKnownLevelSoftCurrency;
		/// <summary>
		/// Snapshots of booster and power-up items, filled on the first OnPlayerInventoryChanged
		/// and refreshed entry by entry on every later call.
		/// </summary>
		private List<Match3PrelevelBoosterItem> lastKnownPrelevelBoosters;
		private List<Match3PowerUpItem> lastKnownPowerUps;

		/// <summary>
		/// Notified at the end of every FillStateCommonEnvironment call and exposed to
		/// SolvelixAnalytics through ICommonEnvironment.Changed.
		/// </summary>
		private SubscriptionHelper solvelixCommonEnvironmentSubscriptionHelper;
		private ISubscription analyticsStorageSubscription;
		/// <summary>
		/// Fill-state helper that OnChangeIsTrackedSegments signals with a null model.
		/// </summary>
		private FillStateHelper commonEnvironmentFillStateHelper;

		/// <summary>
		/// Priorities handed to the managers activated in OnAdditionalInitializing. Several event
		/// managers share 1000, StorageManagerPriority is the largest value, and
		/// AssetBundleManagerExtraPriority is 0.
		/// </summary>
		private const int StorageManagerPriority = 110000;
		private const int CloudSaveManagerPriority = 100000;
		private const int ServerBoxesManagerPriority = 99999;
		private const int GdprManagerPriority = 60000;
		private const int InGamePurchaseManagerPriority = 20000;
		private const int QuestManagerPriority = 10000;
		private const int TutorialsManagerPriority = 9000;
		private const int PlayStreakEventManagerPriority = 1000;
		private const int WinStreakEventManagerPriority = 1000;
		private const int CascadeEventManagerPriority = 1000;
		private const int TournamentManagerPriority = 1000;
		private const int RateUsManagerPriority = 1000;
		private const int LevelDifficultyEventManagerPriority = 1000;
		private const int ConditionalRewardEventManagerPriority = 1000;
		private const int SafeEventManagerPriority = 900;
		private const int UpdateManagerPriority = 100;
		private const int MaintainInfoManagerPriority = 100;
		private const int NotificationManagerPriority = 100;
		private const int ShopManagerPriority = 50;
		private const int AssetBundleManagerExtraPriority = 0;

		/// <summary>
		/// Log file used only while starting up. OnInalienableInitializing deactivates it and
		/// replaces it with a log writer configured from game settings.
		/// </summary>
		private FileLogWriter startupOnlyLog;
		/// <summary>
		/// Game settings shared by every game provider that the Match3MetaManager factory creates.
		/// </summary>
		private SettingsProvider<GameProvider.Settings> match3SettingsProvider;
		/// <summary>
		/// Created at the start of OnAdditionalInitializing and handed to RoomsManager, but
		/// activated only near the end of that method.
		/// </summary>
		private RoomDataProvider roomDataProvider;

		/// <summary>
		/// Input extension that is ticked every frame in OnFrameUpdating and returned by
		/// OnGetInputExtension.
		/// </summary>
		private readonly RobotInput robotInput = new RobotInput();

		/// <summary>
		/// Its subscribers come from the GameTimeManager created in OnFirstFastInitializing with
		/// this object as its environment. The explicit interface event below forwards add and
		/// remove to this private event, and OnFrameUpdating raises it first in each frame.
		/// </summary>
		private event GameTimeManager.IEnvironment.OnFrameUpdating FrameUpdating;

		event GameTimeManager.IEnvironment.OnFrameUpdating GameTimeManager.IEnvironment.FrameUpdating {
			add => this.FrameUpdating += value;
			remove => this.FrameUpdating -= value;
		}

		/// <summary>
		/// Hands SolvelixAnalytics the helper that FillStateCommonEnvironment notifies.
		/// </summary>
		SubscriptionHelper SolvelixAnalytics.ICommonEnvironment.Changed => this.solvelixCommonEnvironmentSubscriptionHelper;
		
		#region SolvelixAnalytics.ICommonEnvironment
		/// <summary>
		/// Whenever the level stored for analytics differs from the current player level, the new
		/// level is sent as user info and the per-level spend counters restart at zero. For
		/// example, with 12 stored and 13 current, level 13 is tracked and both counters reset. The
		/// Changed helper is notified on every call, whether or not the level changed.
		/// </summary>
		private void FillStateCommonEnvironment(bool animated) {
			if (SharedStorage.Instance.Get<AnalyticsStorage>().CurrentMatch3LevelNumber != RobotGame.GetPlayerLevel()) {
				SolvelixAnalytics.TrackUserInfo("level", RobotGame.GetPlayerLevel());
				SharedStorage.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => {
					storage.CurrentMatch3LevelNumber = RobotGame.GetPlayerLevel();
					storage.CurrentMatch3LevelSpentRealSoftCurrency = 0;
					storage.CurrentMatch3LevelSpentFreeSoftCurrency = 0;
				}, true);
			}
			this.solvelixCommonEnvironmentSubscriptionHelper.Notify();
		}

		/// <summary>
		/// Hands a change notice with a null model to the fill-state helper each time the tracked
		/// segments change.
		/// </summary>
		void OnChangeIsTrackedSegments(System.Type segment) {
			this.commonEnvironmentFillStateHelper.ModelChanged(null, false);
		}

		int SolvelixAnalytics.ICommonEnvironment.PlayerLevel => GetPlayerLevel();

		/// <summary>
		/// The first tutorial counts as finished once any appearance cutscene has finished, as
		/// recorded by OnAnalyticsAppearanceCutsceneFinished.
		/// </summary>
		bool SolvelixAnalytics.ICommonEnvironment.IsFirstTutorialFinished => SharedStorage.Instance.Get<AnalyticsStorage>().AnyAppearanceCutsceneFinished;

		private void ActivateAnalyticsSaveEvent() {
			SolvelixAnalytics.Instance.ActivateSafeEvent();
		}
		#endregion

		#region Analytics

		/// <summary>
		/// Sets the stored flag once; every later call returns early and writes nothing.
		/// </summary>
		private void OnAnalyticsAppearanceCutsceneFinished() {
			if (SharedStorage.Instance.Get<AnalyticsStorage>().AnyAppearanceCutsceneFinished) {
				return;
			}
			SharedStorage.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => {
				storage.AnyAppearanceCutsceneFinished = true;
			}, true);
		}

		/// <summary>
		/// Counts the sessions of the current quest day. OnQuestDayCompleted reports this count and
		/// then resets it to zero.
		/// </summary>
		private void OnAnalyticsGameSessionBegan() {
			// Core sessions
			SharedStorage.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => {
				++storage.QuestDaySessionsCount;
			}, false);

			// Analytics
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
				"Lives.StartGame",
				PrivacyRegulationsSeverity.NonViolating,
				("number", PlayerHealth.Instance.CalculateHealth(true)),
				("max_lives", PlayerHealth.Instance.MaxHealth)),
				SolvelixAnalytics.AnalyticsCommonTag);
		}

		/// <summary>
		/// Sends the current and maximum lives at session end, followed by App.Deactivated.
		/// </summary>
		private void OnAnalyticsGameSessionEnded() {
			// Analytics
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
				"Lives.EndGame",
				PrivacyRegulationsSeverity.NonViolating,
				("number", PlayerHealth.Instance.CalculateHealth(true)),
				("max_lives", PlayerHealth.Instance.MaxHealth)),
				SolvelixAnalytics.AnalyticsCommonTag);
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
				"App.Deactivated",
				PrivacyRegulationsSeverity.NonViolating),
				SolvelixAnalytics.AnalyticsCommonTag);
		}
		#endregion
		
		#region PlayerInventory.IEventsConsumer, QuestManager.IEventsConsumer

		/// <summary>
		/// Coin balances captured in OnAnySkinChanging so that OnAnySkinChanged can work out what a
		/// redesign cost.
		/// </summary>
		private int beforeSkinApplyingRealSoftCurrency;
		private int beforeSkinApplyingFreeSoftCurrency;

		void PlayerInventory.IEventsConsumer.OnAnySkinChanging() {
			this.beforeSkinApplyingRealSoftCurrency = GetRealCoinsBalance();
			this.beforeSkinApplyingFreeSoftCurrency = GetFreeCoinsBalance();
		}
		
		/// <summary>
		/// Balances are read once at the top, so the event fields and the spending deltas use the
		/// same values.
		/// </summary>
		void PlayerInventory.IEventsConsumer.OnAnySkinChanged(string itemId, ItemSkinPurchaseInfo skinPurchaseInfo) {
			var realCoinsBalance = GetRealCoinsBalance();
			var freeCoinsBalance = GetFreeCoinsBalance();
			SolvelixAnalytics.Instance.TryTrackFirstPurchaseAfterConversion("DesignSkinChange");
			
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Design.RedesignDone",
					PrivacyRegulationsSeverity.NonViolating,
					("choice", skinPurchaseInfo.Id),
					("item_id", itemId),
					("coins_balance", Robot.Layer3.Common.Player.PlayerInventory.Instance.SoftCurrency),
					("real_coins_balance", realCoinsBalance),
					("free_coins_balance", freeCoinsBalance),
					("day_id", Robot.Layer3.Common.QuestSystem.QuestManager.Instance.GetDayNumber()),
					("level", RobotGame.GetPlayerLevel())),
					SolvelixAnalytics.AnalyticsCommonTag);
			// Before minus after: a real balance of 300 that drops to 200 gives a real delta of
			// 100.
			var realCountDelta = this.beforeSkinApplyingRealSoftCurrency - realCoinsBalance;
			var freeCountDelta = this.beforeSkinApplyingFreeSoftCurrency - freeCoinsBalance;
			if (realCountDelta != 0 && freeCountDelta != 0) {
				this.beforeSkinApplyingRealSoftCurrency = 0;
				this.beforeSkinApplyingFreeSoftCurrency = 0;
				RobotGame.TryTrackCoinsOutEvent(freeCountDelta, realCountDelta, $"Design.{itemId}");
			}
		}

		/// <summary>
		/// Boosters and power-ups share one spending path and one earning path, both keyed only by
		/// id.
		/// </summary>
		void PlayerInventory.IEventsConsumer.OnBoosterSpending(string id) {
			OnBoostSpending(id);
		}

		void PlayerInventory.IEventsConsumer.OnBoosterEarning(string id, int count, int reasonTag) {
			OnBoostEarning(id, count, reasonTag);
		}

		void PlayerInventory.IEventsConsumer.OnPowerUpSpending(string id) {
			OnBoostSpending(id);
		}

		void PlayerInventory.IEventsConsumer.OnPowerUpEarning(string id, int count, int reasonTag) {
			OnBoostEarning(id, count, reasonTag);
		}
		
		/// <summary>
		/// Reason tags of BoostReasonReal or above count as real. The earned amount is added to
		/// that id's real count in AnalyticsStorage and RealBoost events are sent; any other tag
		/// sends Boost events instead. The reason text comes from ConvertBoostReasonTagToString, so
		/// tag 110 with id X gives RealBoost.Sale.X.
		/// </summary>
		private static void OnBoostEarning(string id, int count, int reasonTag) {
			var reasonParam = ConvertBoostReasonTagToString(reasonTag);
			if (IsBoostReasonTagReal(reasonTag)) {
				SharedStorage.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => {
					// TryGetValue leaves boostsCount at 0 for an id not yet stored, so a first
					// real earning of 3 stores 3, and a second of 2 makes it 5.
					storage.RealBoostsCountDictionary.TryGetValue(id, out var boostsCount);
					storage.RealBoostsCountDictionary[id] = boostsCount + count;
				}, true);
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.ProgressEvent,
					PrivacyRegulationsSeverity.NonViolating,
					(AnalyticsEventParameterName.Progress01, "RealBoost." + reasonParam + "." + id),
					(AnalyticsEventParameterName.Progress02, "RealBoostIn"),
					(AnalyticsEventParameterName.Progress03, count),
					(AnalyticsEventParameterName.Progress04, 1)),
					SolvelixAnalytics.AnalyticsCommonTag);
				// Alongside each progress event, an indicator event is sent under the matching Out
				// name, carrying the earned count.
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.IndicatorEvent,
					PrivacyRegulationsSeverity.NonViolating,
					(AnalyticsEventParameterName.Progress02, "RealBoostOut"),
					(AnalyticsEventParameterName.Progress04, count)),
					SolvelixAnalytics.AnalyticsCommonTag);
			} else {
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.ProgressEvent,
					PrivacyRegulationsSeverity.NonViolating,
					(AnalyticsEventParameterName.Progress01, "Boost." + reasonParam + "." + id),
					(AnalyticsEventParameterName.Progress02, "BoostIn"),
					(AnalyticsEventParameterName.Progress03, count),
					(AnalyticsEventParameterName.Progress04, 1)),
					SolvelixAnalytics.AnalyticsCommonTag);
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.IndicatorEvent,
					PrivacyRegulationsSeverity.NonViolating,
					(AnalyticsEventParameterName.Progress02, "BoostOut"),
					(AnalyticsEventParameterName.Progress04, count)),
					SolvelixAnalytics.AnalyticsCommonTag);
			}
		}

		/// <summary>
		/// A spent unit is classed by whether its id still has real units on record. If it does,
		/// one unit is taken from the stored count and a RealBoost.main event is sent; otherwise a
		/// Boost.main event is sent. The count is read before SharedStorage.Change, and the lambda
		/// decrements that captured copy.
		/// </summary>
		private static void OnBoostSpending(string id) {
			if (SharedStorage.Instance.Get<AnalyticsStorage>().RealBoostsCountDictionary.TryGetValue(id, out var boostsCount)) {
				SharedStorage.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => {
					boostsCount--;
					// An entry that reaches zero is removed, so the id stops counting as real.
					// With a stored count of 1, one spending removes the entry and the next
					// spending of that id is reported as a plain Boost.
					if (boostsCount <= 0) {
                        storage.RealBoostsCountDictionary.Remove(id);
					}
					else {
						storage.RealBoostsCountDictionary[id] = boostsCount;
					}
				}, true);
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.ProgressEvent,
					PrivacyRegulationsSeverity.NonViolating,
					(AnalyticsEventParameterName.Progress01, "RealBoost.main." + id),
					(AnalyticsEventParameterName.Progress02, "RealBoostOut"),
					(AnalyticsEventParameterName.Progress03, 1),
					(AnalyticsEventParameterName.Progress04, 1)),
					SolvelixAnalytics.AnalyticsCommonTag);
			}
			else {
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.ProgressEvent,
					PrivacyRegulationsSeverity.NonViolating,
					(AnalyticsEventParameterName.Progress01, "Boost.main." + id),
					(AnalyticsEventParameterName.Progress02, "BoostOut"),
					(AnalyticsEventParameterName.Progress03, 1),
					(AnalyticsEventParameterName.Progress04, 1)),
					SolvelixAnalytics.AnalyticsCommonTag);
			}
		}
		
		/// <summary>
		/// Each battery earning sends a ResourceIn progress event tagged with the reason and an
		/// indicator event, then refreshes the batteries_balance user info.
		/// </summary>
		void QuestManager.IEventsConsumer.OnQuestCurrencyEarned(int count, string reasonTag) {
			AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
				AnalyticsEventType.ProgressEvent,
				PrivacyRegulationsSeverity.NonViolating,
				(AnalyticsEventParameterName.Progress01, "ResourceIn.Battery." + reasonTag),
				(AnalyticsEventParameterName.Progress02, "ResourceIn"),
				(AnalyticsEventParameterName.Progress03, count),
				(AnalyticsEventParameterName.Progress04, 1)),
				SolvelixAnalytics.AnalyticsCommonTag);
			AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
				AnalyticsEventType.IndicatorEvent,
				PrivacyRegulationsSeverity.NonViolating,
				(AnalyticsEventParameterName.Progress02, "ResourceOut"),
				(AnalyticsEventParameterName.Progress04, count)),
				SolvelixAnalytics.AnalyticsCommonTag);
			UpdateQuestCurrencyUserInfo();
		}

		/// <summary>
		/// Spending sends only the progress event before refreshing the balance user info.
		/// </summary>
		void QuestManager.IEventsConsumer.OnQuestCurrencySpent(int count, string reasonTag) {
			AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
				AnalyticsEventType.ProgressEvent,
				PrivacyRegulationsSeverity.NonViolating,
				(AnalyticsEventParameterName.Progress01, "ResourceOut.Battery." + reasonTag),
				(AnalyticsEventParameterName.Progress02, "ResourceOut"),
				(AnalyticsEventParameterName.Progress03, count),
				(AnalyticsEventParameterName.Progress04, 1)),
				SolvelixAnalytics.AnalyticsCommonTag);
			UpdateQuestCurrencyUserInfo();
		}
		
		/// <summary>
		/// The quest currency is read after the change, so the user info holds the balance left
		/// after it.
		/// </summary>
		private static void UpdateQuestCurrencyUserInfo() {
			var batteriesBalance = Robot.Layer3.Common.QuestSystem.QuestManager.Instance.QuestCurrency;
			SolvelixAnalytics.TrackUserInfo("batteries_balance", batteriesBalance);
		}

		/// <summary>
		/// Quest completion and quest appearance send the same fields: coin and battery balances,
		/// level, day number and quest id.
		/// </summary>
		void QuestManager.IEventsConsumer.OnQuestCompleted(QuestType questType, QuestDay currentQuestDay) {
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
				"Quests.Day.QuestId.Complete",
				PrivacyRegulationsSeverity.NonViolating,
				("coins_balance", Robot.Layer3.Common.Player.PlayerInventory.Instance.SoftCurrency),
				("level", RobotGame.GetPlayerLevel()),
				("batteries", Robot.Layer3.Common.QuestSystem.QuestManager.Instance.QuestCurrency),
				("day_id", currentQuestDay.Number),
				("quest_id", questType.Id)),
				SolvelixAnalytics.AnalyticsCommonTag);
		}

		void QuestManager.IEventsConsumer.OnQuestAppeared(QuestType questType, QuestDay currentQuestDay) {
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
				"Quests.Day.QuestId.Get",
				PrivacyRegulationsSeverity.NonViolating,
				("coins_balance", Robot.Layer3.Common.Player.PlayerInventory.Instance.SoftCurrency),
				("level", RobotGame.GetPlayerLevel()),
				("batteries", Robot.Layer3.Common.QuestSystem.QuestManager.Instance.QuestCurrency),
				("day_id", currentQuestDay.Number),
				("quest_id", questType.Id)),
				SolvelixAnalytics.AnalyticsCommonTag);
		}

		/// <summary>
		/// Reports the quest day that just ended from the counters in AnalyticsStorage, then
		/// restarts them for the next day.
		/// </summary>
		void QuestManager.IEventsConsumer.OnQuestDayCompleted(QuestDay passedQuestDay) {
			var analyticsStorage = SharedStorage.Instance.Get<AnalyticsStorage>();
			var sessions = analyticsStorage.QuestDaySessionsCount;
			// In-game seconds since the day began; the int cast drops the fraction, so 125.9
			// becomes 125.
			var seconds = (int) (TimeManager.Instance.TotalInGameTime - analyticsStorage.QuestDayStartInGameTime);
			// Subtraction binds tighter than ??, so this is (Now - QuestDayStartDate) ?? a
			// TimeSpan of total real time. A missing start date makes the difference null and the
			// fallback is used. Days are rounded up, so 1.2 days reports 2.
			var days = Math.Ceiling((TimeManager.Instance.Now - analyticsStorage.QuestDayStartDate?? TimeSpan.FromSeconds(TimeManager.Instance.TotalRealTime)).TotalDays);
			var spentRealCoins = analyticsStorage.CurrentDaySpentRealSoftCurrency;
			var freeEarnedCoins = analyticsStorage.CurrentDayEarnFreeSoftCurrency;
			var levelEarnedCoins = analyticsStorage.CurrentDayEarnLevelSoftCurrency;
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
				"Quests.Day.Complete",
				PrivacyRegulationsSeverity.NonViolating,
				("session_count", sessions),
				("time", seconds),
				("days_played", days),
				("level", RobotGame.GetPlayerLevel()),
				("coins_balance", Robot.Layer3.Common.Player.PlayerInventory.Instance.SoftCurrency),
				("real_coins_spent", spentRealCoins),
				("free_coins_collected", freeEarnedCoins),
				("lvl_coins_collected", levelEarnedCoins),
				("day_id", passedQuestDay.Number)),
				SolvelixAnalytics.AnalyticsCommonTag);
			// The day user info takes CurrentQuestDayNumber as the quest manager reports it at
			// this point.
			SolvelixAnalytics.TrackUserInfo("day", Robot.Layer3.Common.QuestSystem.QuestManager.Instance.CurrentQuestDayNumber);
			// Resetting the start time and date here is what makes the next day's time and
			// days_played count from this moment.
			SharedStorage.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => {
				storage.CurrentDaySpentRealSoftCurrency = 0;
				storage.CurrentDayEarnFreeSoftCurrency = 0;
				storage.CurrentDayEarnLevelSoftCurrency = 0;
				storage.QuestDaySessionsCount = 0;
				storage.QuestDayStartInGameTime = TimeManager.Instance.TotalInGameTime;
				storage.QuestDayStartDate = TimeManager.Instance.Now;
			}, true);
		}
		#endregion

		#region GameProvider.IEventsConsumer

		/// <summary>
		/// Builds the intents for a finished level without sending them, and returns them to the
		/// caller. They are: Activity.ExitLevel, a user-skill intent that is true only for a win,
		/// the Level.Complete or Level.Failed event with all its parameters, and on a win a
		/// progress event carrying the try number.
		/// </summary>
		List<IIntent> GameProvider.IEventsConsumer.BuildOnLevelFinishedIntents(
			GameProvider gameProvider,
			string levelName,
			int attemptsCount,
			int softCurrencyReward,
			Match3Manager.Match3FailReason failReasonTag,
			string overrideFailReasonTag,
			ILevelPlaySummary levelPlaySummary
		) {
			var result = new List<IIntent> {
				new CustomAnalyticsIntent(
					"Activity.ExitLevel",
					PrivacyRegulationsSeverity.NonViolating,
					new[] {
						SolvelixAnalytics.AnalyticsCommonTag
					},
					("level", levelName),
					("build_version", PlatformInfoManager.Instance.BuildVersion)),
				new SolvelixAnalytics.TrackUserSkillIntent(levelPlaySummary.FinishReasonsDescription == Match3FinishReasonFlags.Win)
			};

			// The comparison is exact equality with Win, so any other value, including Win
			// combined with further flags, is reported as Level.Failed.
			var eventName = levelPlaySummary.FinishReasonsDescription == Match3FinishReasonFlags.Win ?
				"Level.Complete" :
				"Level.Failed";

			// Counts bonus combos as unordered pairs: an entry matches when either order of its
			// two kinds fits the predicates. With (HorizontalBomb, AreaBomb) used 3 times and
			// (AreaBomb, VerticalBomb) twice, line with bomb gives 5. Where tests each entry once,
			// so a symmetric pair such as line with line is not counted twice.
			int GetCombosCount(Func<ItemKind, bool> predicate1, Func<ItemKind, bool> predicate2) {
				return levelPlaySummary.UsedBonusesComboCollection.Where(agf =>
						(predicate1(agf.Key.Item1) && predicate2(agf.Key.Item2))
						|| (predicate2(agf.Key.Item1) && predicate1(agf.Key.Item2)))
					.Sum(x => x.Value);
			}

			// Horizontal and vertical bombs both count as line bonuses.
			bool IsLine(ItemKind kind) {
				return kind == ItemKind.HorizontalBomb || kind == ItemKind.VerticalBomb;
			}

			bool IsBomb(ItemKind kind) {
				return kind == ItemKind.AreaBomb;
			}

			bool IsKite(ItemKind kind) {
				return kind == ItemKind.Kite;
			}

			bool IsDiscoBall(ItemKind kind) {
				return kind == ItemKind.ItemFlashBombKind;
			}

			// Sums of the three resource scores and the five marble scores; each score is also
			// reported on its own below.
			var resourceScoreSum = levelPlaySummary.Resource1Score + levelPlaySummary.Resource2Score + levelPlaySummary.Resource3Score;
			var itemScoreSum = levelPlaySummary.Marble1Score + levelPlaySummary.Marble2Score + levelPlaySummary.Marble3Score + levelPlaySummary.Marble4Score + levelPlaySummary.Marble5Score;
			// Per-level coin spending, gathered by the purchase consumers through
			// IncreaseSpendingMetricsForCurrentLevel.
			var currentMatch3LevelSpentRealSoftCurrency = SharedStorage.Instance.Get<AnalyticsStorage>().CurrentMatch3LevelSpentRealSoftCurrency;
			var currentMatch3LevelSpentFreeSoftCurrency = SharedStorage.Instance.Get<AnalyticsStorage>().CurrentMatch3LevelSpentFreeSoftCurrency;
			// Balances are reported in hundreds: 250 coins becomes 2.5, which Floor turns into 2.
			var realCurrencyBalance = (GetRealCoinsBalance() / 100f).Floor();
			var freeCurrencyBalance = (GetFreeCoinsBalance() / 100f).Floor();
			// Moves left without those bought as extras: 7 left with 5 extra gives 2.
			var turnsLeft = levelPlaySummary.TurnsLeft - levelPlaySummary.ExtraTurns;
			// Levels without meta info report their sequence as undefined.
			var sequence = gameProvider.MetaLevelInfo?.LevelId.CityId ?? "undefined";
			var id = gameProvider.LevelInfo.GetStatisticsKey().ToString();
			// attempt is attemptsCount plus one, so a first try after 0 earlier attempts reports
			// 1. payer is 1 once any in-app purchase has been logged.
			var commonParameters = new List<(string, object)> {
				("level", levelName),
				("id", id),
				("sequence", sequence),
				("build_version", PlatformInfoManager.Instance.BuildVersion),
				("attempt", attemptsCount + 1),
				("difficulty", levelPlaySummary.Difficulty),
				("unlimited_lives", Robot.Layer3.Common.Player.PlayerHealth.Instance.InfinityHealthTime > 0 ? 1 : 0),
				("influence", levelPlaySummary.Influence > 0 ? 1 : 0),
				("moves_left", turnsLeft),
				("moves_win", levelPlaySummary.TurnsUsed),
				("payer", CyvaNex.Common.InAppPurchase.InAppPurchaseManager.Instance.EnumerateLoggedPurchases().Any() ? 1 : 0),
				("reward_coins", softCurrencyReward),
				("free_coins_spent", currentMatch3LevelSpentFreeSoftCurrency),
				("real_coins_spent", currentMatch3LevelSpentRealSoftCurrency),
				("real_coins_balance", realCurrencyBalance),
				("free_coins_balance", freeCurrencyBalance),
				("additional_moves", levelPlaySummary.ExtraTurns),
				("discoball_used", levelPlaySummary.UsedLightningBonuses),
				("line_used", levelPlaySummary.UsedLineBonuses),
				("kite_used", levelPlaySummary.UsedKiteBonuses),
				("areabomb_used", levelPlaySummary.UsedBombBonuses),
				("boostcombo_used_line_bomb", GetCombosCount(IsLine, IsBomb)),
				("boostcombo_used_line_line", GetCombosCount(IsLine, IsLine)),
				("boostcombo_used_kite_line", GetCombosCount(IsKite, IsLine)),
				("boostcombo_used_kite_bomb", GetCombosCount(IsKite, IsBomb)),
				("boostcombo_used_kite_kite", GetCombosCount(IsKite, IsKite)),
				("boostcombo_used_bomb_bomb", GetCombosCount(IsBomb, IsBomb)),
				("boostcombo_used_discoball_line", GetCombosCount(IsDiscoBall, IsLine)),
				("boostcombo_used_discoball_bomb", GetCombosCount(IsDiscoBall, IsBomb)),
				("boostcombo_used_discoball_kite", GetCombosCount(IsDiscoBall, IsKite)),
				("boostcombo_used_discoball_discoball", GetCombosCount(IsDiscoBall, IsDiscoBall)),
				("reshuffle_count", levelPlaySummary.ShufflesCount),
				("start_match_count", levelPlaySummary.AvailableMatchesAtStart),
				("hint_count", levelPlaySummary.EmergedHintsCount),
				("hint_count_used", levelPlaySummary.UsedHintsCount),
				("item_count_sum", itemScoreSum),
				("item_count_ItemCount_1", levelPlaySummary.Marble1Score),
				("item_count_ItemCount_2", levelPlaySummary.Marble2Score),
				("item_count_ItemCount_3", levelPlaySummary.Marble3Score),
				("item_count_ItemCount_4", levelPlaySummary.Marble4Score),
				("item_count_ItemCount_5", levelPlaySummary.Marble5Score),
				("resource_count", resourceScoreSum),
				("resource_count_ResourceCount_1", levelPlaySummary.Resource1Score),
				("resource_count_ResourceCount_2", levelPlaySummary.Resource2Score),
				("resource_count_ResourceCount_3", levelPlaySummary.Resource3Score)
			};
			// boosts_sum adds up every power-up and prelevel booster used; each one then gets its
			// own boosts_<id> entry.
			var boostsSumDataList = new List<(string, object)> { ("boosts_sum", levelPlaySummary.UsedPowerUpCollection.Sum(x => x.Value) + levelPlaySummary.UsedPrelevelBoostersCollection.Sum(x => x.Value))};
			foreach (var (tag, amount) in levelPlaySummary.UsedPrelevelBoostersCollection)
			{
				boostsSumDataList.Add(("boosts_"+tag, amount));
			}
			foreach (var (powerUp, amount) in levelPlaySummary.UsedPowerUpCollection)
			{
				boostsSumDataList.Add(($"boosts_{powerUp}", amount));
			}
			commonParameters.AddRange(boostsSumDataList);
			if (levelPlaySummary.FinishReasonsDescription != Match3FinishReasonFlags.Win) {
				// The switch runs only when no override tag is given, because ?? evaluates its
				// right side only on null. Any fail reason other than Player or Game then
				// throws, and the finished-level intents are not built.
				commonParameters.Add(("reason", overrideFailReasonTag ?? failReasonTag switch {
					Match3Manager.Match3FailReason.Player => "ExitButton",
					Match3Manager.Match3FailReason.Game => "Fail",
					var _ => throw new ArgumentOutOfRangeException(nameof(failReasonTag), failReasonTag, null)
				}));
				// Failed levels also list the remaining goals, with their sum first: goals with 4
				// and 2 left give unfinished_goals_sum 6.
				var unfinishedGoalsSumDataList = new List<(string, object)> {
					("unfinished_goals_sum", levelPlaySummary.RemainingGoalsCollection.Values.Sum())
				};
				foreach (var (goal, amount) in levelPlaySummary.RemainingGoalsCollection) {
					unfinishedGoalsSumDataList.Add(($"unfinished_goals_{goal}", amount));
				}
				commonParameters.AddRange(unfinishedGoalsSumDataList);
			}
			result.Add(new CustomAnalyticsIntent(
				eventName,
				PrivacyRegulationsSeverity.NonViolating,
				new[] {
					SolvelixAnalytics.AnalyticsCommonTag
				},
				commonParameters.ToArray()
			));
			
			// Progress03 is the try number, 1 + attemptsCount, matching the attempt parameter
			// above.
			if (levelPlaySummary.FinishReasonsDescription == Match3FinishReasonFlags.Win) {
				result.Add(new SpecialAnalyticsIntent(
					AnalyticsEventType.ProgressEvent,
					PrivacyRegulationsSeverity.NonViolating,
					new[] {
						SolvelixAnalytics.AnalyticsCommonTag
					},
					(AnalyticsEventParameterName.Progress01, "level.complete.main"),
					(AnalyticsEventParameterName.Progress02, "Try"),
					(AnalyticsEventParameterName.Progress03, 1 + attemptsCount),
					(AnalyticsEventParameterName.Progress04, 1)));
			}

			return result;
		}

		/// <summary>
		/// Sends Activity.StartLevel with the level name and build version.
		/// </summary>
		void GameProvider.IEventsConsumer.OnLevelStarting(string levelName) {
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
				"Activity.StartLevel",
				PrivacyRegulationsSeverity.NonViolating,
				("level", levelName),
				("build_version", PlatformInfoManager.Instance.BuildVersion)),
				SolvelixAnalytics.AnalyticsCommonTag);
		}

		/// <summary>
		/// Forwards each completed tutorial to SolvelixAnalytics as a tutorial step, passing false.
		/// </summary>
		void TutorialsManager.IEventsConsumer.OnTutorialCompleted(string tutorialId) {
			SolvelixAnalytics.Instance.OnTutorialStepCompleted(tutorialId, false);
		}
		#endregion

		/// <summary>
		/// Reports added unlimited-lives time in whole seconds; the int cast drops the fraction, so
		/// 90.7 seconds reports 90.
		/// </summary>
		void PlayerHealth.IEventsConsumer.OnInfinityHealthTimeAdded(double seconds, string reasonTag) {
			AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
				AnalyticsEventType.ProgressEvent,
				PrivacyRegulationsSeverity.NonViolating,
				(AnalyticsEventParameterName.Progress01, "UnlimitedLivesIn." + reasonTag),
				(AnalyticsEventParameterName.Progress02, "UnlimitedLivesIn"),
				(AnalyticsEventParameterName.Progress03, (int)seconds),
				(AnalyticsEventParameterName.Progress04, 1)),
				SolvelixAnalytics.AnalyticsCommonTag);
		}
		
		/// <summary>
		/// Compares the inventory with the values saved on the previous call and reports what
		/// changed. Booster and power-up counts go out as user info, per-wallet coin moves update
		/// the AnalyticsStorage day counters and send income events, and the new balances go out as
		/// user info.
		/// </summary>
		private void OnPlayerInventoryChanged() {
			// Sends a free-coin income as a progress event plus an indicator event.
			void TryCallAnalyticsEventCoinsIn(int amountCount, string reason) {
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.ProgressEvent,
					PrivacyRegulationsSeverity.NonViolating,
					(AnalyticsEventParameterName.Progress01, "Coins." + reason),
					(AnalyticsEventParameterName.Progress02, "CoinsIn"),
					(AnalyticsEventParameterName.Progress03, amountCount),
					(AnalyticsEventParameterName.Progress04, 1)),
					SolvelixAnalytics.AnalyticsCommonTag);
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.IndicatorEvent,
					PrivacyRegulationsSeverity.NonViolating,
					(AnalyticsEventParameterName.Progress02, "CoinsOut"),
					(AnalyticsEventParameterName.Progress04, amountCount)),
					SolvelixAnalytics.AnalyticsCommonTag);
			}
			// Same pair of events for real-coin income, under the RealCoins names.
			void TryCallAnalyticsEventRealCoinsIn(int amountCount, string reason) {
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.ProgressEvent,
					PrivacyRegulationsSeverity.NonViolating,
					(AnalyticsEventParameterName.Progress01, "RealCoins." + reason),
					(AnalyticsEventParameterName.Progress02, "RealCoinsIn"),
					(AnalyticsEventParameterName.Progress03, amountCount),
					(AnalyticsEventParameterName.Progress04, 1)),
					SolvelixAnalytics.AnalyticsCommonTag);
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.IndicatorEvent,
					PrivacyRegulationsSeverity.NonViolating,
					(AnalyticsEventParameterName.Progress02, "RealCoinsOut"),
					(AnalyticsEventParameterName.Progress04, amountCount)),
					SolvelixAnalytics.AnalyticsCommonTag);
			}

			// On the first call the snapshots are taken from the current inventory, so that call
			// finds no booster or power-up count changes.
			if (this.lastKnownPrelevelBoosters == null) {
				this.lastKnownPrelevelBoosters = PlayerInventory.Instance.EnumeratePrelevelBoosterItems(Match3PrelevelBoosterTypesManager.Instance.GetPrelevelBoosterTypes()).ToList();
			}
			if (this.lastKnownPowerUps == null) {
				this.lastKnownPowerUps = PlayerInventory.Instance.EnumeratePowerUpItems(Match3PowerUpTypesManager.Instance.GetPowerUpTypes()).ToList();
			}

			// Each snapshot entry is replaced with the fresh item before comparing, so the next
			// call compares against this one. Only types present in the first snapshot are ever
			// checked.
			for (int i = 0; i < this.lastKnownPrelevelBoosters.Count; i++) {
				var lastKnownBooster = this.lastKnownPrelevelBoosters[i];
				var newBooster = PlayerInventory.Instance.GetPrelevelBoosterItem(lastKnownBooster.Type);
				this.lastKnownPrelevelBoosters[i] = newBooster;
				if (newBooster.Count != lastKnownBooster.Count) {
					SolvelixAnalytics.TrackUserInfo("boosts_" + newBooster.Type.Id, newBooster.Count);
				}
			}

			for (int i = 0; i < this.lastKnownPowerUps.Count; i++) {
				var lastKnownPowerUp = this.lastKnownPowerUps[i];
				var newPowerUp = PlayerInventory.Instance.GetPowerUpItem(lastKnownPowerUp.Type);
				this.lastKnownPowerUps[i] = newPowerUp;
				if (newPowerUp.Count != lastKnownPowerUp.Count) {
					SolvelixAnalytics.TrackUserInfo("boosts_" + newPowerUp.Type.Id, newPowerUp.Count);
				}
			}
			var realSaleSoftCurrency = PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonRealSale);
			var realSoftCurrency = PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonReal);
			var levelSoftCurrency = PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonLevel);
			var freeSoftCurrency = PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonFree);

			// Real wallets use old minus new, so spending is positive; level and free wallets use
			// new minus old, so earning is positive. For example, real going from 300 to 250 gives
			// realSoftCurrencyDelta 50, and free going from 20 to 35 gives freeSoftCurrencyDelta
			// 15.
			var realSaleSoftCurrencyDelta = this.lastKnownRealSaleSoftCurrency - realSaleSoftCurrency;
			var realSoftCurrencyDelta = this.lastKnownRealSoftCurrency - realSoftCurrency;
			var levelSoftCurrencyDelta = levelSoftCurrency - this.lastKnownLevelSoftCurrency;
			var freeSoftCurrencyDelta = freeSoftCurrency - this.lastKnownFreeSoftCurrency;
			
			// The saved balances are updated before any reporting, so the next call measures from
			// here.
			this.lastKnownRealSaleSoftCurrency = realSaleSoftCurrency;
			this.lastKnownRealSoftCurrency = realSoftCurrency;
			this.lastKnownLevelSoftCurrency = levelSoftCurrency;
			this.lastKnownFreeSoftCurrency = freeSoftCurrency;

			// The day counters change only when at least one delta is positive; all four deltas
			// are then added, whatever their sign.
			if (realSaleSoftCurrencyDelta > 0 || realSoftCurrencyDelta > 0 || freeSoftCurrencyDelta > 0 || levelSoftCurrencyDelta > 0) {
				SharedStorage.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => {
					storage.CurrentDaySpentRealSaleSoftCurrency += realSaleSoftCurrencyDelta;
					storage.CurrentDaySpentRealSoftCurrency += realSoftCurrencyDelta;
					storage.CurrentDayEarnFreeSoftCurrency += freeSoftCurrencyDelta;
					storage.CurrentDayEarnLevelSoftCurrency += levelSoftCurrencyDelta;
				}, true);
			}
			// At most one coin-income event is sent per call, checked in this order: real sale
			// wallet grew, real wallet grew, level wallet grew, free wallet grew. A negative real
			// delta means that wallet grew, so its absolute value is reported.
			if (realSaleSoftCurrencyDelta < 0) {
				TryCallAnalyticsEventRealCoinsIn(Math.Abs(realSaleSoftCurrencyDelta), "Sale");
			}
			else if (realSoftCurrencyDelta < 0) {
				TryCallAnalyticsEventRealCoinsIn(Math.Abs(realSoftCurrencyDelta), "Bank");
			}
			else if (levelSoftCurrencyDelta > 0) {
				TryCallAnalyticsEventCoinsIn(levelSoftCurrencyDelta, "Level");
			}
			else if (freeSoftCurrencyDelta > 0) {
				TryCallAnalyticsEventCoinsIn(freeSoftCurrencyDelta, "Free");
			}
			// Balances go out as two sums, free plus level and real plus real sale, each only when
			// one of its wallets changed.
			if (freeSoftCurrencyDelta != 0 || levelSoftCurrencyDelta != 0) {
				SolvelixAnalytics.TrackUserInfo("free_coins_balance", freeSoftCurrency + levelSoftCurrency);
			}
			if (realSoftCurrencyDelta != 0 || realSaleSoftCurrencyDelta != 0) {
				SolvelixAnalytics.TrackUserInfo("real_coins_balance", realSoftCurrency + realSaleSoftCurrency);
			}
		}

		/// <summary>
		/// The check runs on the next update rather than immediately. Lives.Changed is sent only
		/// when the count differs from the last one analysed. The difference is formatted with a
		/// sign: 3 to 5 gives +2 and 5 to 4 gives -1.
		/// </summary>
		private void OnPlayerHealthChanged() {
			Application.InvokeOnNextUpdate(() => {
				var livesCount = PlayerHealth.Instance.CalculateHealth(true);
				var oldLivesCount = SharedStorage.Instance.Get<AnalyticsStorage>().LastAnalyzedLivesCount;
				if (livesCount == oldLivesCount) {
					return;
				}
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Lives.Changed",
					PrivacyRegulationsSeverity.NonViolating,
					("number", livesCount),
					("max_lives", PlayerHealth.Instance.MaxHealth),
					("lives_difference", (livesCount - oldLivesCount).ToString("+#;-#;0"))),
					SolvelixAnalytics.AnalyticsCommonTag);
				SharedStorage.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => {
					storage.LastAnalyzedLivesCount = livesCount;
				}, true);
				// The first time lives reach zero an extra event goes out, and the stored flag
				// stops it from being sent again.
				if (livesCount == 0 && !SharedStorage.Instance.Get<AnalyticsStorage>().IsFirstAllLivesLostNotified) {
					AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
						"Lives.FirstAllLivesLost",
						PrivacyRegulationsSeverity.NonViolating,
						("level", GetPlayerLevel())),
						SolvelixAnalytics.AnalyticsCommonTag);
					SharedStorage.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => {
						storage.IsFirstAllLivesLostNotified = true;
					}, true);
				}
			});
		}

		/// <summary>
		/// Adds one purchase's real and free coin spending to the current level's counters.
		/// FillStateCommonEnvironment resets these counters when the level changes, and the
		/// level-finish event reports them.
		/// </summary>
		private static void IncreaseSpendingMetricsForCurrentLevel(int realCurrency, int freeCurrency) {
			SharedStorage.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => {
				storage.CurrentMatch3LevelSpentRealSoftCurrency += realCurrency;
				storage.CurrentMatch3LevelSpentFreeSoftCurrency += freeCurrency;
			}, true);
		}

		/// <summary>
		/// Uses the next level preview's number, else the latest passed level's number, else 1.
		/// customStorage is passed to both lookups.
		/// </summary>
		public static int GetPlayerLevel(SharedStorage customStorage = null) {
			return Match3MetaManager.Instance.GetNextLevelPreview(customStorage)?.LevelNumber ??
					Match3MetaManager.Instance.GetLatestPassedLevelPreview(customStorage)?.LevelNumber ?? 1;
		}

		/// <summary>
		/// Attempts come from the running level when there is one, otherwise from the meta manager
		/// for the next level preview.
		/// </summary>
		private static int GetCurrentMatch3LevelAttemptsCount() {
			return Match3Manager.Instance.CurrentLevel?.AttemptsCount ?? Match3MetaManager.Instance.GetAttempts(Match3MetaManager.Instance.GetNextLevelPreview() as Match3MetaLevelInfo);
		}

		private static int GetCurrentQuestDayNumber() {
			return Robot.Layer3.Common.QuestSystem.QuestManager.Instance.CurrentQuestDayNumber;
		}

		/// <summary>
		/// Unknown tags fall back to Free, so a tag of 150 reads Free even though
		/// IsBoostReasonTagReal classes it as real.
		/// </summary>
		private static string ConvertBoostReasonTagToString(int reasonTag) {
			return reasonTag switch
			{
				BoostReasonFree => "Free",
				BoostReasonLevel => "Level",
				BoostReasonReal => "Bank",
				BoostReasonRealSale => "Sale",
				var _ => "Free"
			};
		}

		/// <summary>
		/// Real means 100 or above: 100 and 110 are real, while 50 and 0 are not.
		/// </summary>
		private static bool IsBoostReasonTagReal(int reasonTag) {
			return reasonTag >= BoostReasonReal;
		}

		/// <summary>
		/// Only SoftCurrencyRewardItem entries count. Each is built for applying and cast directly
		/// to SoftCurrencyRewardItemApplied, so any other result type throws InvalidCastException.
		/// An empty list sums to 0.
		/// </summary>
		private static int GetSoftCurrencyRewardAmount(IEnumerable<IRewardItem> itemList) {
			return itemList.Select(item => item as PlayerInventory.SoftCurrencyRewardItem).Where(item => item != null).Sum(item => ((PlayerInventory.SoftCurrencyRewardItemApplied)item.BuildForApplying()).RewardCount);
		}

		/// <summary>
		/// Builds payload fields for play-streak rewards. Soft currency and quest currency add
		/// their amount and the current shortage balance, power-ups and prelevel boosters add
		/// boosts_get_&lt;type&gt;, and any other reward type is skipped. Totals come last: 100
		/// coins, 5 batteries and 2 boosters give resource_get_sum 105 and boosts_get_sum 2.
		/// </summary>
		private static List<(string, object)> GetPlayStreakRewardsPayloads(IEnumerable<IRewardItem> rewards) {
			var result = new List<(string, object)>();

			var resourceCount = 0;
			var boostsCount = 0;
			
			foreach (var reward in rewards) {
				switch (reward) {
					case PlayerInventory.SoftCurrencyRewardItemApplied softReward:
					{
						resourceCount += softReward.RewardCount;
						result.Add(("resource_get_2", softReward.RewardCount));
						result.Add(("resource_deficit_2", PlayerInventory.Instance.GetSoftCurrencyShortageBalance()));
						break;
					}
					case QuestManager.QuestCurrencyRewardItemApplied questReward:
					{
						resourceCount += questReward.RewardCount;
						result.Add(("resource_get_1", questReward.RewardCount));
						result.Add(("resource_deficit_1", QuestManager.Instance.GetQuestCurrencyShortageBalance()));
						break;
					}
					case PlayerInventory.PowerUpRewardItem powerUpReward:
					{
						boostsCount += powerUpReward.Count;
						result.Add(("boosts_get_" + powerUpReward.TypeId, powerUpReward.Count));
						break;
					}
					case PlayerInventory.PrelevelBoosterRewardItem prelevelBoosterReward:
					{
						boostsCount += prelevelBoosterReward.Count;
						result.Add(("boosts_get_" + prelevelBoosterReward.TypeId, prelevelBoosterReward.Count));
						break;
					}
				}
			}
			
			result.Add(("resource_get_sum", resourceCount));
			result.Add(("boosts_get_sum", boostsCount));
			return result;
		}

		/// <summary>
		/// Reports coins spent on something. Nothing is sent when the two deltas sum to zero or
		/// less. Otherwise a Coins.&lt;name&gt; event carries the total, and when real coins moved,
		/// a RealCoins.&lt;name&gt; event carries total minus free, which equals the real delta.
		/// Free 30 and real 20 give 50 and 20.
		/// </summary>
		private static void TryTrackCoinsOutEvent(int freeCountDelta, int realCountDelta, string eventName) {
			var countDelta = freeCountDelta + realCountDelta;
			if (countDelta <= 0) {
				return;
			}
			
			AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
				AnalyticsEventType.ProgressEvent,
				PrivacyRegulationsSeverity.NonViolating,
				(AnalyticsEventParameterName.Progress01, "Coins." + eventName),
				(AnalyticsEventParameterName.Progress02, "CoinsOut"),
				(AnalyticsEventParameterName.Progress03, countDelta),
				(AnalyticsEventParameterName.Progress04, 1)),
				SolvelixAnalytics.AnalyticsCommonTag);
			if (realCountDelta != 0) {
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.ProgressEvent,
					PrivacyRegulationsSeverity.NonViolating,
					(AnalyticsEventParameterName.Progress01, "RealCoins." + eventName),
					(AnalyticsEventParameterName.Progress02, "RealCoinsOut"),
					(AnalyticsEventParameterName.Progress03, countDelta - freeCountDelta),
					(AnalyticsEventParameterName.Progress04, 1)),
					SolvelixAnalytics.AnalyticsCommonTag);
			}
		}
		
		/// <summary>
		/// Free coins include Free and Level wallets
		/// </summary>
		private static int GetFreeCoinsBalance() {
			// Both free wallets are summed; GetRealCoinsBalance below does the same for the two
			// real wallets.
			return Robot.Layer3.Common.Player.PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonFree) +
					Robot.Layer3.Common.Player.PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonLevel);
		}
		
		/// <summary>
		/// Real coins include Real and RealSale wallets.
		/// </summary>
		private static int GetRealCoinsBalance() {
			return Robot.Layer3.Common.Player.PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonReal) +
					Robot.Layer3.Common.Player.PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonRealSale);
		}
	
		#region IGameExtension
		/// <summary>
		/// Returns the environment settings: title, last version 1, strings context, dictionary
		/// path and a 1024 by 768 virtual size.
		/// </summary>
		GameEnvironmentConfig IGameExtension.OnGetGameEnvironment() {
			return new GameEnvironmentConfig(
				title: "Sample Studio",
				lastVersion: 1,
				stringsContext: "Robot",
				localizationTextPath: "Assets_Localization/Texts/Dictionary.txt",
				virtualSize: new Size(1024, 768)
			);
		}

		/// <summary>
		/// Pending intents are fired before the first activity is shown.
		/// </summary>
		void IGameExtension.OnGameStart() {
			IntentManager.Instance.FireAll();

			// The stored start mode, taken modulo 4, picks the first screen: 0 splash, 1 world, 2
			// straight into the next match-3 level, 3 experiments. A value of 6 behaves as 2. A
			// negative value leaves a negative remainder that matches no case, so no activity is
			// shown.
			switch (LocalUnsafeStorage.Instance.Get<LocalStorage>().GameStartMode % 4) {
				case 0: ActivityManager.Instance.ShowActivity<ActivitySplash>(); break;
				case 1: ActivityManager.Instance.ShowActivity<ActivityWorld>(); break;
				case 2:
					// Mode 2 starts the next level, activates it with an empty set of prelevel
					// boosters, and only then shows the match-3 activity.
					Match3MetaManager.Instance.TryStartNextLevel(Match3Manager.DuplicationType.CompareAll);
					Match3Manager.Instance.ActivateLevel(new Match3StartParameters(new HashSet<Match3PrelevelBoosterType>()));
					ActivityManager.Instance.ShowActivity<ActivityMatch3>(); 
					break;
				case 3: ActivityManager.Instance.ShowActivity<ActivityExperiments>(); break;
			}
		}

		/// <summary>
		/// Environment setup runs from the lowest library layer up to this game's own layers.
		/// </summary>
		void IGameExtension.OnEnvironmentSetup() {
			// Initialize Core libs
			Cyvinix.Core1.Common.CitrusEnvironment.Setup();
			Cyvinix.Core2.Common.CitrusEnvironment.Setup();

			// Initialize Net libs
			CyvaNex.Common.CitrusEnvironment.Setup();

			// Initialize Solvelix libs
			Cyvinix.Solvelix.Common.CitrusEnvironment.Setup();

			// Initialize Robot libs
			Robot.Layer2.Common.CitrusEnvironment.Setup();
			Robot.Layer3.Common.CitrusEnvironment.Setup();
			Robot.Layer4.Common.CitrusEnvironment.Setup();
		}

		(string, string, string) IGameExtension.OnGetFirstSplashFrame() {
			return ("Group_Start/Assets_Splash/Scenes/PreinitialSplashFrame", "Default", "Start");
		}

		/// <summary>
		/// Restricts the game to landscape orientations. It registers this object as the log mark
		/// provider, so log lines carry the frame index, and opens a startup-only log file.
		/// </summary>
		void IGameExtension.OnInitializeLogging() {
			Application.SupportedDeviceOrientations = DeviceOrientation.LandscapeLeft | DeviceOrientation.LandscapeRight;
			Cyvinix.Core1.Common.Log.Instance.RegProvider(this);
        	Cyvinix.Core1.Common.Log.Instance.ConnectBasicToLime();
			this.startupOnlyLog = new FileLogWriter("StartupLog.txt");
			this.startupOnlyLog.Activate();
		}

		void IGameExtension.OnFirstFastInitializing() {
			// Game time is replaced by a GameTimeManager that listens to this object's
			// FrameUpdating event.
			TimeManager.Resetup(new GameTimeManager(this, new DummyVerifiedDateProvider()));
			Game.Window.FixedSize = false;
			// The window is made resizable and letterboxed.
			Game.Window.SetIsLetterboxing(true);
			// Screen presets for display simulation are registered only when the native
			// environment allows it.
			if (Robot.Layer4.Common.Native.NativeEnvironment.Instance.IsDisplaySimulationAllowed) {
				DisplaySimulatePresets.Activate(Game.Window, Game.Root, new[] {
					new DisplayPreset("iPad", new Size(1024, 768)),
					new DisplayPreset("Wide Screen", new Size(1366, 768)),
					new DisplayPreset("IPhone XS Max /2", new Size(1333, 621), "Group_Dev/Assets_DisplayOverlays/IPhoneXsMaxLandscape", "Group_Dev/Assets_DisplayOverlays/IPhoneXsMaxPortrait", new Rectangle { Left = 49.493812f / 1000, Right = 49.493812f / 1000, Bottom = 50.724637f / 1000}, new Rectangle { Top = 49.493812f / 1000, Bottom = 38.24522f / 1000}),
					new DisplayPreset("Widest Screen", new Size(2220, 768)),
					new DisplayPreset("Very Wide Screen", new Size(1664, 768)),
					new DisplayPreset("Z Fold2", new Size(2208, 1768)),
					new DisplayPreset("iPhone 4", new Size(960, 640)),
					new DisplayPreset("iPhone 5", new Size(1136, 640)),
					new DisplayPreset("iPhone 6, 7, 8", new Size(1334, 750)),
					new DisplayPreset("iPhone 6, 7, 8 Plus", new Size(1920, 1080)),
					new DisplayPreset("Google Nexus 9 portrait", new Size(976, 768)),
					new DisplayPreset("Google Nexus 9 landscape", new Size(1024, 720)),
					new DisplayPreset("Galaxy S8", new Size(2960, 1440)),
					new DisplayPreset("Galaxy S8 /2", new Size(1480, 720)),
					new DisplayPreset("Huawei Mate X", new Size(2480, 2200)),
					new DisplayPreset("Xperia Z4 Tablet", new Size(2560, 1600)),
					new DisplayPreset("LG G6", new Size(2880, 1440))
				});
			}
			QuareniaInitializer.Instance.UsePurchasing();
		}

		/// <summary>
		/// Common initialization written as an iterator. Each yield return null hands control back
		/// to the caller, which resumes at the next step, so the work is spread over several
		/// resumptions.
		/// </summary>
		IEnumerator<object> IGameExtension.OnInalienableInitializing() {
			#region Common initializing
			QuareniaInitializer.Instance.UseCrashReporting(Robot.Layer4.Common.Native.NativeEnvironment.Instance.GetCrashReporter());
			yield return null;
			// Native environments initialize in layer order, lowest first.
			Cyvinix.Core1.Common.Native.NativeEnvironment.Instance.OnInitializing();
			Cyvinix.Core2.Common.Native.NativeEnvironment.Instance.OnInitializing();
			CyvaNex.Common.Native.NativeEnvironment.Instance.OnInitializing();
			Cyvinix.Solvelix.Common.Native.NativeEnvironment.Instance.OnInitializing();
			Robot.Layer2.Common.Native.NativeEnvironment.Instance.OnInitializing();
			Robot.Layer3.Common.Native.NativeEnvironment.Instance.OnInitializing();
			Robot.Layer4.Common.Native.NativeEnvironment.Instance.OnInitializing();
			yield return null;
			yield return null;
			QuareniaInitializer.Instance.UseDeviceInfo();
			QuareniaInitializer.Instance.UseBuildInfo();
			QuareniaInitializer.Instance.UseNotifications();
			QuareniaInitializer.Instance.UseRateApp();
			yield return null;
			{
				// The server configuration is read from the cloud settings and the server is
				// initialized before the network manager is activated.
				var cloudSaveSettings = new SettingsProvider<CloudSavesManagerEnvironment.Settings>("Master/CloudSettings.json", PersistenceLibrary.ForSettings, true);
				SolvelixServer.Initialize(cloudSaveSettings.GetValue<ServerConfig>(CloudSavesManagerEnvironment.Settings.ServerConfig));
			}
			yield return null;
			NetworkManager.Activate(new NetworkManagerEnvironment(), new SolvelixNetworkExternalEnvironment());
			yield return null;

			// The startup log is closed here and replaced by a file log configured from game
			// settings.
			this.startupOnlyLog?.Deactivate();
			this.startupOnlyLog = null;
			var fileLogWriter = new FileLogWriter(new SettingsProvider<FileLogWriter.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true));
			fileLogWriter.Activate();
			yield return null;
			CrashReporting.SetupBasic(new SettingsProvider<CrashReporting.BasicCrashSetting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true));
			TransitionalNumberManager.Activate(Game.Root);
			yield return null;
			PerformanceToolsManager.Activate(true);
			yield return null;
			BackButtonSimulator.Activate();
			SoundManager.Activate(Game.Root, new SoundManagerEnvironment(), 0.5f);
			// The activity manager is activated last, after sound and the back button simulator.
			ActivityManager.Activate(Game.Instance, Game.Root, Game.Window);
			#endregion
		}

		/// <summary>
		/// Activates the game's managers in dependency order, where later steps read Instance
		/// properties set up by earlier ones. For example, Match3Environment is activated before
		/// Match3Game.Setup receives Match3Environment.Instance.
		/// </summary>
		IEnumerator<object> IGameExtension.OnAdditionalInitializing() {
			#region Additional initializing
			this.roomDataProvider = new RoomDataProvider();
			WorldAudioManager.Activate(new SettingsProvider<WorldAudioManager.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true));
			RewardsManager.Activate();
			yield return null;
			AssetBundleManagerExtra.Activate("Group_Start/Assets_Fragments/Scenes/FragmentDownloadBundlesInfo", "Assets_Fragments/Scenes/FragmentAssetBundleCriticalDownloading", 0);
			SessionsManager.Activate();
			CommonConditionsManager.Activate("Master/CommonConditions", 200);
			this.match3SettingsProvider = new SettingsProvider<GameProvider.Settings>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true);
			yield return null;
			// The cohort manager hands back an attaching delegate, which is invoked only near the
			// end of this method.
			CohortGroupsManager.Activate("Group_Cohort/Master/CohortGroupTypes", out var cohortGroupManagerActivateAttachingDelegate);
			// This object becomes the inventory's events consumer, which sends skin, booster and
			// power-up events to the analytics handlers above.
			PlayerInventory.Activate(new SettingsProvider<PlayerInventory.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true), new PlayerInventoryEnvironment(), this);
			this.lastKnownRealSaleSoftCurrency = PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonRealSale);
			this.lastKnownRealSoftCurrency = PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonReal);
			this.lastKnownLevelSoftCurrency = PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonLevel);
			this.lastKnownFreeSoftCurrency = PlayerInventory.Instance.GetSoftCurrency(SoftCurrencyReasonFree);
			PlayerHealth.Activate(new SettingsProvider<PlayerHealth.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true), this);
			yield return null;
			QuestManager.Activate("Group_Quests/Master/Day{0:D5}", new SettingsProvider<QuestManager.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true), new QuestManagerEnvironment(new SettingsProvider<QuestManagerEnvironment.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true)), this, QuestManagerPriority, "Group_Quests/Assets_Fragments/Scenes/FragmentQuestReward", out QuestManager.ICheatActions questCheatActions);
			yield return null;
			InGameCollectableCardsManager.Activate(new InGameCollectableCardsManagerEnvironment());
			// The same extension is both the world manager's extension and a registered provider.
			// The isometric sorting host then takes its transform provider from the world manager
			// and its debug flag from this object.
			WorldManagerExtension worldManagerExtension = new WorldManagerExtension();
			WorldManager.Activate(worldManagerExtension);
			WorldManager.Instance.RegisterProvider(worldManagerExtension);
			Cyvinix.Core1.Common.IsometricSorting.IsometricHost.Global.Instance.FixationLocalToWorldTransformProvider = WorldManager.Instance.GetWorldTransformProvider();
			Cyvinix.Core1.Common.IsometricSorting.IsometricHost.Global.Instance.DebugModeProvider = this;
			// The root render chain builder is wrapped in an IsometricHostRenderChainBuilder that
			// receives the previous builder.
			Game.Root.RenderChainBuilder = new IsometricHostRenderChainBuilder(Game.Root.RenderChainBuilder);
			InGamePurchaseManager.Activate(new InGamePurchaseManagerEnvironment(), InGamePurchaseManagerPriority);
			PlatformInfoManager.Activate();
			yield return null;
			ItemsManager.Activate(new StaticItemEnvironment());
			CharacterManager.Activate(new SettingsProvider<CharacterManager.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true), new CharacterEnvironment());
			InteractiveItemsManager.Activate(new ProgressProvider());
			yield return null;
			AiScriptsManager.Activate(new SettingsProvider<AiScriptsManager.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true), new AiScriptsDataProvider(), new AiScriptsEnvironment());
			RoomsManager.Activate(this.roomDataProvider);
			yield return null;
			Match3PrelevelBoosterTypesManager.Activate("Group_Match3/Master/PrelevelBoosterTypes.json");
			Match3PowerUpTypesManager.Activate("Group_Match3/Master/PowerUpTypes.json");
			Match3GoalTypeManager.Activate("Group_Match3/Master/GoalsTypes.json");
			Match3LoadingHintsManager.Activate("Group_Match3Loading/Master/Match3Tutorials.json");
			yield return null;
			PlayerProfile.Activate(new SettingsProvider<PlayerProfile.SettingsKey>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true));
			FontStylesManager.Activate(new SettingsProvider<FontStylesManager.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true));
			yield return null;
			ProfanityFilterManager.Activate("Group_ProfanityFilter/Master/ProfanityFilterDescription");
			yield return null;
			AuthorizationManager.Activate();
			AppleAuthorizationServiceProvider.Initialize(new AppleAuthorizationEnvironment(new SettingsProvider<AppleAuthorizationEnvironment.Setting>("Master/AppleTesters.json", PersistenceLibrary.ForSettings, true)));
			FacebookAuthorizationServiceProvider.Initialize(new FacebookAuthorizationEnvironment(new SettingsProvider<FacebookAuthorizationEnvironment.Setting>("Master/FacebookTesters.json", PersistenceLibrary.ForSettings, true)));
			GoogleAuthorizationServiceProvider.Initialize(new GoogleAuthorizationEnvironment(new SettingsProvider<GoogleAuthorizationEnvironment.Setting>("Master/GoogleAuthorizationSettings.json", PersistenceLibrary.ForSettings, true)), "Master/GoogleAuthorizationSettings.json");
			PlayGamesServicesManager.Initialize("Master/GoogleAuthorizationSettings.json");
			yield return null;
			LocalUserIdManager.Activate(new LocalUserIdEnvironment());
			SolvelixAuthorizationEnvironment solvelixAuthorizationEnvironment = new SolvelixAuthorizationEnvironment();
			SolvelixAuthorization.Activate(solvelixAuthorizationEnvironment);
			InAppPurchaseManager.Instance.Activate(new InAppPurchaseEnvironment(new SettingsProvider<InAppPurchaseEnvironment.Settings>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true)), new SolvelixInAppPurchaseValidation());
			yield return null;
			GdprManager.Activate(new GdprManagerEnvironment("Assets_Fragments/Scenes/FragmentTermsOfUseHandler", 50), GdprManagerPriority);
			UpdateManagerEx.Activate(new UpdateManagerEnvironment(), new SettingsProvider<UpdateManagerEx.Settings>("Master/UpdateSettings.json", PersistenceLibrary.ForSettings, true), UpdateManagerPriority);
			MaintainInfoManager.Activate(new DummyMaintainFlagProvider(new SettingsProvider<DummyMaintainFlagProvider.Settings>("Master/UpdateSettings.json", PersistenceLibrary.ForSettings, true)), new MaintainInfoEnvironment(), new SettingsProvider<MaintainInfoManager.Settings>("Master/UpdateSettings.json", PersistenceLibrary.ForSettings, true) , MaintainInfoManagerPriority);
			yield return null;
			Match3TutorialsManager.Activate("Group_Match3Tutorials/Master/TutorialTypes.json", "Group_Match3Tutorials/Master/TutorialTimings.json");
			Match3Environment.Activate(
				new SettingsProvider<Match3Environment.Settings>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true),
				new StringSettingsProvider("Group_Match3Game/Master/Settings.json", PersistenceLibrary.ForSettings, true),
				new StringSettingsProvider("Group_Match3Tutorials/Master/Settings.json", PersistenceLibrary.ForSettings, true),
				new StringSettingsProvider("Group_Match3Game/Master/Paths.json", PersistenceLibrary.ForSettings, true),
				new StringSettingsProvider("Group_Match3Game/Master/ResourceMultiplierSettings.json", PersistenceLibrary.ForSettings, true)
			);
			yield return null;
			Match3Game.Setup<Match3BoardContext, Match3BoardContext>(
				Match3Environment.Instance, Match3Environment.Instance,
				Match3Environment.Instance, Match3Environment.Instance,
				Match3Environment.Instance,
				new SettingsProvider<MechanicTypesManager.Setting>("Group_Match3Game/Master/Paths.json", PersistenceLibrary.ForSettings, false)
			);
			yield return null;
			Match3Manager.Activate(new SettingsProvider<Match3Manager.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true));
			// Factory for game providers: levels in the tournament city get a
			// TournamentGameProvider, all others a MainSequenceGameProvider. Both share
			// match3SettingsProvider and take this object as events consumer.
			// TournamentEventLevelManager.Instance is read inside, and that manager is activated
			// further down this method.
			Match3MetaManager.Activate((metaLevelInfo, duplicationType) => {
					Match3GameProvider gameProvider;
					if (metaLevelInfo.LevelId.CityId == TournamentEventLevelManager.Instance.City.Id) {
						gameProvider = new TournamentGameProvider(this.match3SettingsProvider, metaLevelInfo, this);
					} else {
						gameProvider = new MainSequenceGameProvider(this.match3SettingsProvider, metaLevelInfo, this);
					}
					Match3Manager.Instance.PushLevel(gameProvider, duplicationType);
				},
				"Master/Match3MetaManagerSettings",
				out Match3MetaManager.ICheatActions match3MetaCheatActions);
			// Each decline reason pairs a blocking source with a popup: the meta manager itself
			// with ShowPopupNoMoreLevels, and player health with ShowPopupNotEnoughLives.
			Match3MetaManager.Instance.RegisterDeclineReason(Match3MetaManager.Instance, this.ShowPopupNoMoreLevels);
			Match3MetaManager.Instance.RegisterDeclineReason(PlayerHealth.Instance, this.ShowPopupNotEnoughLives);
			yield return null;
			// Analytics is activated before the cloud save, tournament and shop managers, which
			// receive SolvelixAnalytics.Instance.
			ActivateAnalytics();
			yield return null;
			CloudSaveManager.Activate(new CloudSavesManagerEnvironment("Assets_Fragments/Scenes/FragmentResolveSaveConflict", 50), new SolvelixCloudSaveService(), CloudSaveManagerPriority, SolvelixAnalytics.Instance);
			SolvelixServerBoxesManager.Activate(TimeSpan.FromMinutes(5), ServerBoxesManagerPriority);
			// Cheat actions obtained from the quest and meta manager activations are handed to the
			// server boxes registration.
			SolvelixEnvironment.RegisterSolvelixServerBoxes(questCheatActions, match3MetaCheatActions);
			yield return null;
			SafeEventManager.Activate("Group_SafeEvent/Master/SafeEventDescription", new SafeEventEnvironment(), SafeEventManagerPriority);
			// The analytics safe event is activated right after the safe event manager.
			ActivateAnalyticsSaveEvent();
			LevelDifficultyEventManager.Activate("Master/LevelDifficultySettings", LevelDifficultyEventManagerPriority);
			yield return null;
			TutorialsManager.Activate("Group_Tutorials/Master/Tutorials.json", new SettingsProvider<TutorialsManager.SettingsKey>("Master/GameSettings.json", PersistenceLibrary.ForCommon, true), TutorialsManagerPriority, this);
			PlayStreakEventManager.Activate(new PlayStreakEventEnvironment(), SolvelixAnalytics.Instance, PlayStreakEventManagerPriority);
			WinStreakEventManager.Activate("Group_EventWinStreak/Master/WinStreakEventDescription", WinStreakEventManagerPriority);
			CascadeEventManager.Activate("Group_EventCascade/Master/CascadeEventDescription", CascadeEventManagerPriority);
			// Cutscenes receive OnAnalyticsAppearanceCutsceneFinished as their callback, which
			// sets the first-tutorial flag.
			CutScenesManager.Activate(new CutScenesEnvironment(new SettingsProvider<CutScenesEnvironment.Settings>("Master/GameSettings.json", PersistenceLibrary.ForSettings, true), this.OnAnalyticsAppearanceCutsceneFinished));
			TournamentManager.Activate(new TournamentEventEnvironment(new SettingsProvider<TournamentEventEnvironment.Settings>("Master/TournamentSettings.json", PersistenceLibrary.ForSettings, true)), SolvelixAnalytics.Instance, (string tournamentType) => new SolvelixTournamentService(tournamentType), TournamentManagerPriority);
			TournamentEventLevelManager.Activate(new SettingsProvider<TournamentEventLevelManager.Settings>("Master/TournamentSettings.json", PersistenceLibrary.ForSettings, true));
			RateUsManager.Activate("Group_RateUs/Master/RateUsDescription", RateUsManagerPriority);
			InGamePurchaseTypesManager.Activate("Master/CommonInGamePurchases");
			ConditionalRewardEventManager.Activate("Group_ConditionalRewardEvents/Master/ConditionalRewardEventDescription", ConditionalRewardEventManagerPriority);
			yield return null;
			ShopManager.Activate("Group_Shop/Master/ShopBundles", new ShopManagerEnvironment(), SolvelixAnalytics.Instance, ShopManagerPriority);
			yield return null;
			NotificationManager.Activate("Master/NotificationsSettings", NotificationManagerPriority, new QuareniaNativeNotificationManager());
			yield return null;
			// The room data provider created at the start is activated only now, after
			// RoomsManager has received it.
			this.roomDataProvider.Activate();
			SupportManager.Activate(new SupportManagerEnvironment(), new TelmeRiaSupportService("Master/TelmeRiaSettings"), "Master/SupportSettings");
			yield return null;
			CommonRewardsManager.Activate("Master/CommonRewards");
			InPlaceRewardManager.Activate();
			yield return null;
			// Cohort attaching runs after the other managers are active. It is followed by the
			// support server boxes, storage management, and finally the authorization start.
			cohortGroupManagerActivateAttachingDelegate();
			SolvelixSupportUtils.ActivateServerBoxes();
			ExtendedStorageManager.Activate("Group_StorageManagement/Master/ExtendedStorageManagerDescription", StorageManagerPriority);
			solvelixAuthorizationEnvironment.Start();
			#endregion
		}

		/// <summary>
		/// Sets up three storages: shared and encrypted ones in binary format, and an unsafe local
		/// one in JSON. The Get calls in this class read AnalyticsStorage from SharedStorage and
		/// LocalStorage from LocalUnsafeStorage.
		/// </summary>
		void IGameExtension.OnInitializeStorages() {
			SharedStorage.Activate(
				GameEnvironment.GetDataCustomFilePath("SharedStorage.dat"),
				PersistenceLibrary.CreateForGameProgress,
				Persistence.Format.Binary,
				true,
				3 * 1024 * 1024
			);
			LocalEncryptedStorage.Activate(
				GameEnvironment.GetDataCustomFilePath("LocalEncryptedStorage.dat"),
				PersistenceLibrary.CreateForGameProgress,
				Persistence.Format.Binary,
				true,
				1 * 1024 * 1024
			);
			LocalUnsafeStorage.Activate(
				GameEnvironment.GetDataCustomFilePath("LocalUnsafeStorage.json"),
				PersistenceLibrary.CreateForSettings,
				Persistence.Format.Json,
				true
			);
		}

		/// <summary>
		/// The bundle manager is reactivated with the extensions DLC bundle manager, and then three
		/// bundles are attached.
		/// </summary>
		void IGameExtension.OnInitializeAssetBundle() {
			AssetBundleManager.Reactivate(new ExtensionsDlcBundleManager(Game.Root), Game.Root);
			AssetBundleManager.Instance.AttachBundle(new AssetBundleManager.BundleDescription("Data", false, true));
			AssetBundleManager.Instance.AttachBundle(new AssetBundleManager.BundleDescription("Data.Light", true, false));
			AssetBundleManager.Instance.AttachBundle(new AssetBundleManager.BundleDescription("Data.MainExtra", false, true));
		}

		void IGameExtension.OnLoadFonts() {
			Robot.Layer4.Common.Native.NativeEnvironment.Instance.OnLoadFonts();
		}

		/// <summary>
		/// Each frame runs FrameUpdating subscribers first, such as game time, then input, then the
		/// activity manager.
		/// </summary>
		void IGameExtension.OnFrameUpdating(float frameDelta, float gameDelta, float speedUpDelta) {
			this.FrameUpdating?.Invoke(frameDelta, gameDelta, speedUpDelta);
			this.robotInput.OnUpdateFrame();
			ActivityManager.Instance.OnFrameUpdating(frameDelta);
		}

		void IGameExtension.OnFrameUpdated(float frameDelta, float gameDelta, float speedUpDelta) {
		}

		void IGameExtension.OnRootRendered() {
			// Lets the display simulator act after rendering, when it was activated.
			DisplaySimulatePresets.Instance?.OnFrameRendered();
		}

		void IGameExtension.OnRootAfterEndFrame() {
		}

		void IGameExtension.OnBackButtonPressed(BackButtonEventArgs eventArgs) {
			// Back button presses go to the activity manager.
			ActivityManager.Instance.OnBackButtonPressed(eventArgs);
		}

		bool Cyvinix.Core1.Common.IsometricSorting.IsometricHost.IDebugModeProvider.IsIsometricHostDebugMode() {
			// Isometric sorting debug mode follows a flag in the local unsafe storage.
			return LocalUnsafeStorage.Instance.Get<LocalStorage>().IsIsometricSortingDebug;
		}

		string Cyvinix.Core1.Common.Log.IMarkProvider.GetMark() {
			// Log marks are the current frame index.
			return Game.Instance.FrameIndex.ToString();
		}

		Cyvinix.Core2.Common.GameSystem.GameInput.IExtension IGameExtension.OnGetInputExtension() {
			return this.robotInput;
		}
		#endregion

		/// <summary>
		/// Analytics counters kept in SharedStorage; the fields marked YuzuMember are the
		/// serialized state.
		/// </summary>
		private class AnalyticsStorage : IAsyncStorage2Member {
			[Yuzu.YuzuMember]
			public bool IsFirstAllLivesLostNotified;
			[Yuzu.YuzuMember]
			public int LastAnalyzedLivesCount;
			[Yuzu.YuzuMember]
			public int CurrentDaySpentRealSaleSoftCurrency;
			[Yuzu.YuzuMember]
			public int CurrentDaySpentRealSoftCurrency;
			[Yuzu.YuzuMember]
			public int CurrentDayEarnFreeSoftCurrency;
			[Yuzu.YuzuMember]
			public int CurrentDayEarnLevelSoftCurrency;
			[Yuzu.YuzuMember]
			public int CurrentMatch3LevelNumber;
			[Yuzu.YuzuMember]
			public int CurrentMatch3LevelSpentRealSoftCurrency;
			[Yuzu.YuzuMember]
			public int CurrentMatch3LevelSpentFreeSoftCurrency;
			[Yuzu.YuzuMember]
			public int QuestDaySessionsCount;
			/// <summary>
			/// Null until the first quest day completes; until then OnQuestDayCompleted falls back
			/// to total real time.
			/// </summary>
			[Yuzu.YuzuMember]
			public DateTimeOffset? QuestDayStartDate;
			[Yuzu.YuzuMember]
			public double QuestDayStartInGameTime;
			[Yuzu.YuzuMember]
			public bool AnyAppearanceCutsceneFinished;
			/// <summary>
			/// Real boost units per id: real earnings add to them, and spending removes an entry
			/// once its count reaches zero.
			/// </summary>
			[Yuzu.YuzuMember]
			public Dictionary<string, int> RealBoostsCountDictionary = new ();
			
			void IAsyncStorage2Member.OnChanged() {
			}

			/// <summary>
			/// MemberwiseClone would leave both copies sharing one dictionary, so a new dictionary
			/// is built for the clone.
			/// </summary>
			IAsyncStorage2Member IAsyncStorage2Member.Clone() {
				var result = (AnalyticsStorage) this.MemberwiseClone();
				result.RealBoostsCountDictionary = new (this.RealBoostsCountDictionary);
				return result;
			}
		}
		
		/// <summary>
		/// Local settings for the start mode and isometric debug. It holds only value fields, so a
		/// memberwise clone is a full copy.
		/// </summary>
		internal class LocalStorage : IAsyncStorage2Member {
			[Yuzu.YuzuMember]
			public int GameStartMode;
			[Yuzu.YuzuMember]
			public bool IsIsometricSortingDebug;
			
			void IAsyncStorage2Member.OnChanged() {
			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone() {
				return (LocalStorage) this.MemberwiseClone();
			}
		}

		private void ShowPopupNotEnoughLives() {
			// Adds the player-health fragment to the current activity.
			ActivityManager.Instance.GetActivity().AddFragment(FragmentPlayerHealth.Create());
		}

		private void ShowPopupNoMoreLevels() {
		}
	}
}
