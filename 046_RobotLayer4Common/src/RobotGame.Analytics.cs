using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Cyvinix.Core2.Common.GameSystem;
using CyvaNex.Common.Quarenia;
using Cyvinix.Solvelix.Common.Analytics;
using Quarenia.Analytics;
using Robot.Layer3.Common.Player;
using Robot.Layer3.Common.QuestSystem;

namespace Robot.Layer4.Common {
	public partial class RobotGame {
		/// <summary>
		/// Keys of Master/AnalyticsSettings.json that the in-app purchase analytics reads.
		/// </summary>
		public enum AnalyticsSettings {
			InAppPurchaseSaleRegexpPattern,
			ShopBundlesValuenessFactor,
			CohortPayersGroupId,
		}

		/// <summary>
		/// Starts the Solvelix analytics with this game as its common environment, the consent
		/// conditions, and the handlers that turn sessions, wallet and lives changes into events.
		/// The safe event part follows later, in ActivateAnalyticsSaveEvent.
		/// </summary>
		private void ActivateAnalytics() {
			// Asking the native side for its consumers also starts the analytics manager, so this
			// comes first; null means no consumer is wanted on this install.
			var consumers = Robot.Layer4.Common.Native.NativeEnvironment.Instance.GetAnalyticConsumers();
			if (consumers != null) {
				foreach (var (consumer, tags) in consumers) {
					AnalyticsManager.Instance.Register(consumer, tags);
				}
			}
			SolvelixAnalytics.Activate();
			this.analyticsAgreementsProvider = new AnalyticsAgreementsProvider("Master/AnalyticsAgreements");
			this.analyticsAgreementsProvider.Activate();

			// Every stored segment is tracked: a change that moves the player level resets the
			// per-level counters in FillStateCommonEnvironment, any other change only notifies.
			this.solvelixCommonEnvironmentSubscriptionHelper = new BasicSubscriptionHelper(nameof(SolvelixAnalytics.ICommonEnvironment));
			this.commonEnvironmentFillStateHelper = new FillStateHelper(true, true, FillStateCommonEnvironment);
			// The first call, on subscribing, names no segments (null).
			SharedStorage.Instance.DataChanged.Subscribe(ref this.analyticsStorageSubscription, null, (IEnumerable<System.Type> segments) => {
				foreach (var segment in segments ?? Enumerable.Empty<System.Type>()) {
					OnChangeIsTrackedSegments(segment);
				}
			});

			var settings = new SettingsProvider<AnalyticsSettings>("Master/AnalyticsSettings.json", PersistenceLibrary.ForSettings, true);
			SolvelixAnalytics.Instance.ActivateCommon(this);
			SolvelixAnalytics.Instance.ActivateCommonMarketing(this, new SettingsProvider<SolvelixAnalytics.MarketingAnalyticsSettings>("Master/AnalyticsSettings.json", PersistenceLibrary.ForSettings, true));
			SolvelixAnalytics.Instance.ActivateCloudSave(storage => GetPlayerLevel(storage));
			SolvelixAnalytics.Instance.ActivateInAppPurchase(
				this,
				GetCurrentMatch3LevelAttemptsCount,
				GetCurrentQuestDayNumber,
				GetSoftCurrencyRewardAmount,
				settings.GetValue<string>(AnalyticsSettings.InAppPurchaseSaleRegexpPattern),
				settings.GetValue<double>(AnalyticsSettings.ShopBundlesValuenessFactor),
				settings.GetValue<string>(AnalyticsSettings.CohortPayersGroupId));
			SolvelixAnalytics.Instance.ActivatePlayStreakEvent(
				() => PlayerHealth.Instance.InfinityHealthTime > 0,
				this,
				GetPlayStreakRewardsPayloads,
				() => QuestManager.Instance.GetQuestCurrencyShortageBalance(),
				() => PlayerInventory.Instance.GetSoftCurrencyShortageBalance());
			SolvelixAnalytics.Instance.ActivateSpecialOffers(this);
			SolvelixAnalytics.Instance.ActivateAssetBundles(GetCurrentQuestDayNumber);

			Game.Instance.GameSessionBegan += OnAnalyticsGameSessionBegan;
			Game.Instance.GameSessionEnded += OnAnalyticsGameSessionEnded;
			// Both calls run the handler at once, so the known balances start from the current
			// state.
			PlayerInventory.Instance.Subscribe(OnPlayerInventoryChanged);
			PlayerHealth.Instance.Subscribe(OnPlayerHealthChanged);
		}
	}
}
