/*
 * Turns game and platform state changes into analytics events sent through AnalyticsManager under
 * a common tag, a marketing tag or a third tag. The static Activate creates the single instance,
 * and each feature is then switched on by its own Activate method, which stores providers and, for
 * most features, subscribes to a manager. Many handlers compare the manager's current state with a
 * last-known copy held in fields and send events only on the transitions they report. Facts that
 * must outlast a session, such as conversion, tutorial ids, pending bundles, purchase counts and
 * the highest payment, live in the nested AnalyticsStorage inside SharedStorage and are read and
 * changed through AsyncStorage2. Providers such as the common environment and the quest-day
 * function are shared by several handlers, so the Activate methods that set them must run before
 * those handlers fire.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.Authorization;
using CyvaNex.Common.ShopSystem;
using CyvaNex.Common.CloudSave;
using CyvaNex.Common.InAppPurchase;
using CyvaNex.Common.PlayStreakEvent;
using CyvaNex.Common.Tournament;
using CyvaNex.Common.SafeEventSystem;
using CyvaNex.Common.Network;
using CyvaNex.Common.GDPR;
using CyvaNex.Common.Identification;
using CyvaNex.Common.Statistics;
using Quarenia.Analytics;
using Yuzu;
using CyvaNex.Common.CohortGroups;
using System.Linq;
using System.Text.RegularExpressions;
using Cyvinix.Core2.Common.PlatformInfo;
using CyvaNex.Common.Facebook.Authorization;
using Cyvinix.Core1.Common.BundleManager;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core2.Common.IntentSystem;
using Cyvinix.Solvelix.Common.Native;
using Cyvinix.Solvelix.Common.Authorization;

namespace Cyvinix.Solvelix.Common.Analytics
{
	/// <summary>
	/// Shop, play-streak, cloud-save and tournament callbacks arrive through the explicit interface
	/// implementations below. The shop and play-streak callbacks do nothing until their feature's
	/// flag is set. The cloud-save callbacks need ActivateCloudSave to have created the save-id map
	/// and the level provider.
	/// </summary>
	public class SolvelixAnalytics : ShopManager.IEventsConsumer, PlayStreakEventManager.IEventsConsumer, CloudSaveManager.IEventsConsumer, TournamentManager.IEventsConsumer
	{
		/// <summary>
		/// Per-player bookkeeping stored inside SharedStorage. The YuzuMember fields are the
		/// serialized state that the one-time checks in this class read before sending and set
		/// after sending.
		/// </summary>
		class AnalyticsStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public bool WasFirstRunNotified                          = false;

			[YuzuMember]
			public bool WasFirstTutorialCompleteNotified             = false;

			[YuzuMember]
			public int? LastKnownMarketingAchievedLevel              = null;

			[YuzuMember]
			public int SafeEventLevelsWonCount                       = 0;

			[YuzuMember]
			public int SafeEventPurchasesCount                       = 0;

			[YuzuMember]
			public bool WasConversion                                = false;

			[YuzuMember]
			public bool WasFirstPurchaseAfterConversion              = false;

			[YuzuMember]
			public int MaximumPurchaseValueness                      = 0;

			[YuzuMember]
			public bool UpdateWindowOpenedEventSent                  = false;

			[YuzuMember]
			public int FacebookAuthenticateActionCount               = 0;

			[YuzuMember]
			public List<string> CompletedTutorials                   = new List<string>();

			[YuzuMember]
			public int LastReportedAppOpenedEventDaysCount           = 0;

			[YuzuMember]
			public int LastKnownInAppPurchaseCount                   = 0;

			[YuzuMember]
			public HashSet<string> AlreadyPendingBundleNames         = new HashSet<string>();

			[YuzuMember]
			public DateTimeOffset? VerifiedInstallTime               = null;

			/// <summary>
			/// No reaction is needed here; every reader in this class fetches the stored copy again
			/// through AsyncStorage2.
			/// </summary>
			void IAsyncStorage2Member.OnChanged()
			{}

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				// MemberwiseClone copies value fields but shares references, so both collections
				// are rebuilt below. Without that, a Change lambda adding to CompletedTutorials or
				// AlreadyPendingBundleNames on the clone would also alter the original's
				// collection.
				var clone = (AnalyticsStorage)MemberwiseClone();
				clone.CompletedTutorials = new List<string>          (CompletedTutorials);
				clone.AlreadyPendingBundleNames = new HashSet<string>(AlreadyPendingBundleNames);
				return clone;
			}
		} 

		/// <summary>
		/// Carries the arguments of TrackUserInfo as serialized members, so the intent system can
		/// perform the user-property update by calling Handle.
		/// </summary>
		public class TrackUserInfoIntent : IIntent
		{
			[Obsolete("Yuzu Only")]
			public TrackUserInfoIntent()
			{}

			public TrackUserInfoIntent(string parameterName, object value)
			{
				this.ParameterName = parameterName;
				this.Value = value;
			}

			[YuzuMember]
			public string ParameterName;

			[YuzuMember] 
			public object Value;

			void IIntent.Handle()
			{
				SolvelixAnalytics.TrackUserInfo(ParameterName, Value);
			}
		}

		/// <summary>
		/// Intent form of TrackUserSkill; only the win or lose outcome is stored, and the skill
		/// value is computed when Handle runs.
		/// </summary>
		public class TrackUserSkillIntent : IIntent
		{
			[Obsolete("Yuzu Only")]
			public TrackUserSkillIntent()
			{}

			public TrackUserSkillIntent(bool isWin)
			{
				this.IsWin = isWin;
			}
			
			[YuzuMember]
			public bool IsWin;

			void IIntent.Handle()
			{
				SolvelixAnalytics.TrackUserSkill(IsWin);
			}
		}
		
		public enum Settings
		{
			AppOpenedEventDays
		}

		/// <summary>
		/// Setting keys for the marketing settings provider. MarketingAnalyticsMaxTrackedLevel caps
		/// which levels also produce the marketing-tagged LevelAchieved event.
		/// </summary>
		public enum MarketingAnalyticsSettings
		{
			MarketingAnalyticsMaxTrackedLevel
		}

		/// <summary>
		/// Game-supplied view of player state. Changed drives the marketing tutorial and level
		/// checks, and PlayerLevel is attached to many custom events.
		/// </summary>
		public interface ICommonEnvironment
		{
			SubscriptionHelper Changed { get; }
			int PlayerLevel { get; }
			bool IsFirstTutorialFinished { get; }
		}

		/// <summary>
		/// Set once by Activate; the feature Activate methods and public tracking methods are then
		/// called on this instance.
		/// </summary>
		public static SolvelixAnalytics Instance { get; private set; }

		ISubscription localUserIdChangedSubscription;

		private	ISubscription safeEventChangedSubscription;
		private ISubscription inAppPurchaseChangedSubscription;
		private ISubscription assetBundleManagerBundleChangedSubscription;

		/// <summary>
		/// Shared by several features. ActivateCommon, ActivatePlayStreakEvent,
		/// ActivateSpecialOffers and ActivateCommonMarketing each set it only while it is null,
		/// whereas ActivateInAppPurchase always overwrites it.
		/// </summary>
		private ICommonEnvironment commonEnvironment;
		private Func<bool>         unlimitedLivesProvider;
		private Func<int>          currentMatch3LevelAttemptsProvider;
		private Func<int>          questCurrencyShortageBalanceProvider;
		/// <summary>
		/// ActivateAssetBundles also assigns this field, so whichever of it and
		/// ActivateInAppPurchase runs last decides the provider used by the conversion, purchase
		/// and update-window events.
		/// </summary>
		private Func<int>          currentQuestDayNumberProvider;
		private Func<int>          softCurrencyShortageBalanceProvider;
		private Func<List<IRewardItem>, int>                   softCurrencyRewardAmountProvider;
		/// <summary>
		/// Turns claimed play-streak reward items into extra property pairs that are appended to
		/// ProgressChest.Open.
		/// </summary>
		private Func<List<IRewardItem>, List<(string, object)>> preparePlayStreakRewardClaimingProvider;
		/// <summary>
		/// Reads the player level out of a given save. The conflict callbacks use it to report the
		/// level on both sides.
		/// </summary>
		private Func<SharedStorage, int>                                 currentLevelByStorageProvider;

		/// <summary>
		/// Activation flags. A second call to the matching Activate method throws, and the shop and
		/// play-streak callbacks stay silent until their flag is set.
		/// </summary>
		private bool isCommonActivated;

		private bool isInAppPurchaseActivated;
		private bool isCloudSaveActivated;
		private bool isPlayStreakEventCollectionActivated;
		private bool isSafeEventCollectionActivated;
		private bool isSpecialOffersCollectionActivated;
		private bool isAssetBundlesActivated;

		//safe event
		private SafeEventManager.SafeEventState lastKnownSafeEventState;
		/// <summary>
		/// Snapshot of the safe event taken in ActivateSafeEvent and refreshed at the end of every
		/// OnSafeEventChanged. The handler reports the transition from these values to the current
		/// ones.
		/// </summary>
		private int lastKnownSafeEventScore;

		//asset bundles
		private Dictionary<string, AssetBundleManager.BundleUpdatingState> lastKnownBundleUpdatingStateByBundleName;

		//cloud save
		private string lastKnownSaveId;
		/// <summary>
		/// Cohort group whose active cohort id is sent as payer_type. A missing group or cohort
		/// gives "undefined".
		/// </summary>
		private string cohortPayersGroupId;
		/// <summary>
		/// Pattern matched against a shop bundle id. Its first and second capture groups become
		/// sale_type and sale_num in iap.purchase.
		/// </summary>
		private string inAppPurchaseSaleRegexpPattern;
		/// <summary>
		/// Holds the latest non-null save id for each shared user id.
		/// OnSolvelixAuthorizationChanged fills it, so the conflict events can name the save that
		/// belonged to the local data's user.
		/// </summary>
		private Dictionary<string, string> sharedUserIdToSaveIdMap;

		private ISubscription solvelixAuthorizationSubscription;
		private ISubscription solvelixCommonAuthorizationSubscription;
		private ISubscription networkSubscription;
		private ISubscription authorizationSubscription;
		private ISubscription timeVerificationSubscription;
		private ISubscription commonStorageChangedSubscription;
		private FillStateHelper commonFillStateHelper;

		/// <summary>
		/// Starts null, so the first network notification always produces an InternetInfo event.
		/// </summary>
		private NetworkManager.NetworkState? lastKnownNetworkState;
		private AuthAccount lastKnownUserAccount;

		/// <summary>
		/// Multiplier that turns purchase valueness into the maxPayment and averagePayment user
		/// properties. For example, valueness 499 with factor 0.01 reports 4.99.
		/// </summary>
		private double shopBundlesValuenessFactor;

		private bool isMarketingActivated;
		private ISubscription commonEnvironmentMarketingSubscription;
		private ISubscription gdprSubscription;
		/// <summary>
		/// The GDPR state before the latest notification. marketing.install fires only on a move
		/// from Unaccepted or Disabled to Accepted.
		/// </summary>
		private GdprManager.ManagerState lastKnownGdprState;
		private SettingsProvider<MarketingAnalyticsSettings> marketingAnalyticsSettings;

		/// <summary>
		/// Tags passed with each TrackEvent call; GetSolvelixAnalyticConsumers pairs each consumer
		/// with an array of tags.
		/// </summary>
		public static readonly string AnalyticsCommonTag            = "AnalyticsCommonTag";
		public static readonly string AnalyticsMarketingTag         = "AnalyticsMarketingTag";
		public static readonly string AnalyticsMarketingAppsFlyerTag= "AnalyticsMarketingAppsFlyerTag";

		/// <summary>
		/// Private, so the only instance is the one Activate creates.
		/// </summary>
		private SolvelixAnalytics()
		{}

		private void Initialize()
		{ 
			// Each change of the local user id is copied to AnalyticsManager.UserId as the shared
			// user id.
			LocalUserIdManager.Instance.Changed.Subscribe(ref localUserIdChangedSubscription, null, LocalUserIdChanged);
		}

		private void LocalUserIdChanged()
		{
			AnalyticsManager.Instance.UserId = LocalUserIdManager.Instance.GetSharedUserId();
		}

		/// <summary>
		/// Sends the device and connection info once, then follows Facebook sign-in, save id and
		/// network changes. The current account is the baseline, so a player already signed in
		/// is not reported as connecting.
		/// </summary>
		public void ActivateCommon(ICommonEnvironment commonEnvironment)
		{
			// Each feature may be activated once; a repeat call throws.
			if (isCommonActivated)
				throw new InvalidOperationException("CommonSolvelixAnalytics already activated");
			isCommonActivated = true;

			// An environment already supplied by another Activate method is kept.
			if (this.commonEnvironment == null)
				this.commonEnvironment = commonEnvironment;

			// Device and connection info is sent once here. The handlers subscribed below report
			// only later changes.
			SendUserInfoEvents();
			lastKnownUserAccount = AuthorizationManager.Instance.UserAccount;
			AuthorizationManager.Instance.Changed.Subscribe(ref authorizationSubscription, null, OnAuthorizationChanged);
			SolvelixAuthorization.Instance.Changed.Subscribe(ref solvelixCommonAuthorizationSubscription, null, OnCommonSolvelixAuthorizationChanged);
			NetworkManager.Instance.Changed.Subscribe(ref networkSubscription, null, OnNetworkStateChanged);
		}

		public void ActivateCloudSave(Func<SharedStorage, int> currentLevelFromSaveProvider)
		{
			if (isCloudSaveActivated) 
				throw new InvalidOperationException("ActivateCloudSave already activated");
			isCloudSaveActivated = true;
			this.currentLevelByStorageProvider = currentLevelFromSaveProvider;
			
			// Created before the subscription below, because that handler and the conflict
			// callbacks both index into it.
			sharedUserIdToSaveIdMap = new Dictionary<string, string>();
			SolvelixAuthorization.Instance.Changed.Subscribe(ref solvelixAuthorizationSubscription, null, OnSolvelixAuthorizationChanged);
		}

		public void ActivateInAppPurchase(ICommonEnvironment commonEnvironment, 
                                          Func<int> currentMatch3LevelAttemptsProvider, 
		                                  Func<int> currentQuestDayNumberProvider, 
		                                  Func<List<IRewardItem>, int> softCurrencyRewardAmountProvider,
		                                  string inAppPurchaseSaleRegexpPattern,
		                                  double shopBundlesValuenessFactor,
		                                  string cohortPayersGroupId)
		{
			if (isInAppPurchaseActivated)
				throw new InvalidOperationException("InAppPurchaseSolvelixAnalytics already activated");

			// Overwrites unconditionally, unlike the other Activate methods, which keep an
			// environment that is already set.
			this.commonEnvironment                   = commonEnvironment;
			this.currentMatch3LevelAttemptsProvider  = currentMatch3LevelAttemptsProvider;
            this.currentQuestDayNumberProvider       = currentQuestDayNumberProvider;
            this.softCurrencyRewardAmountProvider    = softCurrencyRewardAmountProvider;
			this.inAppPurchaseSaleRegexpPattern      = inAppPurchaseSaleRegexpPattern;
			this.shopBundlesValuenessFactor          = shopBundlesValuenessFactor;
			this.cohortPayersGroupId                 = cohortPayersGroupId;
			
			// Every in-app purchasing change is routed to OnInAppPurchaseChanged, which itself
			// decides whether a new logged purchase exists.
			InAppPurchaseManager.Instance.InAppPurchasingChanged.Subscribe(ref inAppPurchaseChangedSubscription, null, OnInAppPurchaseChanged);

			isInAppPurchaseActivated = true;
		}

		public void ActivatePlayStreakEvent(Func<bool>   unlimitedLivesProvider, 
		                                    ICommonEnvironment commonEnvironment, 
		                                    Func<List<IRewardItem>, List<(string, object)>> preparePlayStreakRewardClaimingProvider,
		                                    Func<int> questCurrencyShortageBalanceProvider,
		                                    Func<int> softCurrencyShortageBalanceProvider)
		{
			if (isPlayStreakEventCollectionActivated)
				throw new InvalidOperationException("PlayStreakEventSolvelixAnalytics already activated");

			// Only commonEnvironment is also set elsewhere. For the play-streak providers these
			// null checks simply keep the first assignment.
			if (this.unlimitedLivesProvider == null) 
				this.unlimitedLivesProvider = unlimitedLivesProvider;
			if (this.commonEnvironment == null) 
				this.commonEnvironment = commonEnvironment;
			if (this.preparePlayStreakRewardClaimingProvider == null) 
				this.preparePlayStreakRewardClaimingProvider = preparePlayStreakRewardClaimingProvider;
			if (this.questCurrencyShortageBalanceProvider == null) 
				this.questCurrencyShortageBalanceProvider = questCurrencyShortageBalanceProvider;
			if (this.softCurrencyShortageBalanceProvider == null) 
				this.softCurrencyShortageBalanceProvider = softCurrencyShortageBalanceProvider;

			isPlayStreakEventCollectionActivated = true;
		}

		public void ActivateSafeEvent()
		{
			if (isSafeEventCollectionActivated)
				throw new InvalidOperationException("SafeEventSolvelixAnalytics already activated");

			// The snapshot is taken before subscribing, so the first change notification is
			// compared with the state at activation rather than with default values.
			var safeEventItem = SafeEventManager.Instance.GetItem(true);

			this.lastKnownSafeEventState = safeEventItem.State;
			this.lastKnownSafeEventScore = safeEventItem.ScoreCount;

			SafeEventManager.Instance.Changed.Subscribe(ref safeEventChangedSubscription, null, OnSafeEventChanged);
			isSafeEventCollectionActivated = true;
		}

		
		/// <summary>
		/// Enables only the shop's OnInfoPresenting callback. No subscription is made because
		/// ShopManager reaches this class through its consumer interface.
		/// </summary>
		public void ActivateSpecialOffers(ICommonEnvironment commonEnvironment)
		{
			if (isSpecialOffersCollectionActivated)
				throw new InvalidOperationException("SpecialOfferSolvelixAnalytics already activated");
			
			if (this.commonEnvironment == null) 
				this.commonEnvironment = commonEnvironment;
			
			isSpecialOffersCollectionActivated = true;
		}

		
		public void ActivateAssetBundles(Func<int> currentQuestDayNumberProvider)
		{
			if(isAssetBundlesActivated)
				throw new InvalidOperationException("AssetBundlesAnalytics already activated");
			
			isAssetBundlesActivated = true;
			this.currentQuestDayNumberProvider = currentQuestDayNumberProvider;

			// The first BundleChanged notification only records the state of every attached
			// bundle; see OnAssetBundleManagerChanged.
			AssetBundleManager.Instance.BundleChanged.Subscribe(ref assetBundleManagerBundleChangedSubscription, null, OnAssetBundleManagerChanged);
		}
		
		/// <summary>
		/// Counts won levels toward the next Piggybank.Progress report, but only while the safe
		/// event is not Unavailable. Piggybank.Buy resets the counter.
		/// </summary>
		public void AddLevelsWon()
		{
			var safeEventItem = SafeEventManager.Instance.GetItem(true);
			if (safeEventItem.State != SafeEventManager.SafeEventState.Unavailable)
				AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => storage.SafeEventLevelsWonCount++, true);
		}

		/// <summary>
		/// Sends Updates.WindowOpened at most once per stored AnalyticsStorage. The quest-day
		/// provider must already be set by ActivateInAppPurchase or ActivateAssetBundles.
		/// </summary>
		public void TryTrackUpdateWindowOpenedEvent()
		{
			var isUpdateWindowOpenedEventSent = AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().UpdateWindowOpenedEventSent;
			if (isUpdateWindowOpenedEventSent)
				return;

			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Updates.WindowOpened",
			                                                              PrivacyRegulationsSeverity.NonViolating,
			                                                              ("day_id", currentQuestDayNumberProvider())),
			                                     AnalyticsCommonTag);

			AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => storage.UpdateWindowOpenedEventSent = true, true);
		}

		/// <summary>
		/// Reports only moves into or out of a Facebook account. Switching between two non-Facebook
		/// accounts sends nothing.
		/// </summary>
		void OnAuthorizationChanged()
		{
			var currentAccount = AuthorizationManager.Instance.UserAccount;
			if (currentAccount == lastKnownUserAccount)
				return;
			
			// When neither account is a Facebook account the baseline is left as it was. Only
			// whether the baseline is a FacebookAccount matters here, so later comparisons still
			// pick the right action.
			if (!(currentAccount is FacebookAccount) && !(lastKnownUserAccount is FacebookAccount))
				return;
			
			var authenticationActionName = currentAccount is FacebookAccount ? "Connect" : "Disconnect";
			
			lastKnownUserAccount = currentAccount;
			
			// The persistent count covers connects and disconnects together and is incremented
			// before the event reads it back.
			AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => storage.FacebookAuthenticateActionCount++, true);

            
            AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Facebook.Action", PrivacyRegulationsSeverity.NonViolating,
                ("action", authenticationActionName),
                ("count", AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().FacebookAuthenticateActionCount),
                ("level",commonEnvironment.PlayerLevel)),
                      AnalyticsCommonTag);
            
            // A connect also sends the standard Login event under the marketing tag; a disconnect
            // sends only Facebook.Action.
            if (currentAccount is FacebookAccount)
                AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(AnalyticsEventType.Login,
				                                                        PrivacyRegulationsSeverity.NonViolating), AnalyticsMarketingTag);
		}

		void OnCommonSolvelixAuthorizationChanged()
		{
			// The first call only seeds the baseline, so the save id present at that moment is
			// never reported.
			if (this.lastKnownSaveId == null)
				this.lastKnownSaveId = SolvelixAuthorization.Instance.SaveId;

			var saveId = SolvelixAuthorization.Instance.SaveId;
			// A null save id is ignored without clearing the baseline, so if the same id comes
			// back after a null it is not reported again.
			if (saveId == this.lastKnownSaveId || saveId == null)
				return;
		
			TrackUserInfo("save_id", saveId);

			this.lastKnownSaveId = saveId;
		}

		void OnNetworkStateChanged()
		{
			var networkState = NetworkManager.Instance.State;
			if (this.lastKnownNetworkState == networkState)
				return;

			this.lastKnownNetworkState = networkState;

			// connection is 1 only for Available; every other state reports 0.
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("InternetInfo", 
			                                                              PrivacyRegulationsSeverity.NonViolating, 
			                                                              ("connection", networkState == NetworkManager.NetworkState.Available ? 1 : 0)),
			                                     AnalyticsCommonTag);
		}

		/// <summary>
		/// Called once, from ActivateCommon. Later changes to the device or connection type are not
		/// sent again from here.
		/// </summary>
		void SendUserInfoEvents()
		{
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("UserInfo.Device", 
			                                                              PrivacyRegulationsSeverity.NonViolating, 
			                                                              ("type", PlatformInfoManager.Instance.DeviceId), 
			                                                              ("device", PlatformInfoManager.Instance.ModelId)),
			                                     AnalyticsCommonTag);

			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("UserInfo.InternetConnection",
			                                                              PrivacyRegulationsSeverity.NonViolating,
				("type", NetworkManager.Instance.DirectManager.ConnectionType)),
			                                     AnalyticsCommonTag);
		}

		/// <summary>
		/// Offer icon shown or clicked in the shop. showId falls back to 0 when the bundle has no
		/// special-offer item.
		/// </summary>
		void ShopManager.IEventsConsumer.OnInfoPresenting(string bundleId, bool byPlayer)
		{
			if (!this.isSpecialOffersCollectionActivated)
				return;
            
			AnalyticsManager.Instance.TrackEvent(
				new CustomAnalyticsEvent("EventIcon", 
			                             PrivacyRegulationsSeverity.NonViolating, 
			                             ("event_id", "SpecialOffer"), 
			                             ("icon_status", byPlayer ? "click" : "show"),
			                             ("offer_id", bundleId),
				                         ("showId", ShopManager.Instance.GetBundleSpecialOfferItem(bundleId)?.AppearanceCount ?? 0)),
				AnalyticsCommonTag);
        }
		
		/// <summary>
		/// chest_number is the chest being filled, EarnedRewardsCount + 1; with 2 rewards already
		/// earned it reports 3.
		/// </summary>
		void PlayStreakEventManager.IEventsConsumer.OnScoresEarning(int score, bool isWin)
		{
			if (!this.isPlayStreakEventCollectionActivated)
				return;
			
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("ProgressChest.PointGain", 
			                                                              PrivacyRegulationsSeverity.NonViolating, 
			                                                              ("level", commonEnvironment.PlayerLevel), 
			                                                              ("point_count", score), 
			                                                              ("chest_number", PlayStreakEventManager.Instance.GetItem(true).EarnedRewardsCount + 1),
			                                                              ("source", isWin ? "Win" : "LoseLive"),
			                                                              ("current_progress", PlayStreakEventManager.Instance.GetItem(true).Progress),
			                                                              ("unlimited_lives", unlimitedLivesProvider() ? 1 : 0)), 
			                                     AnalyticsCommonTag);
		}

		void PlayStreakEventManager.IEventsConsumer.OnEventRewardClaiming(RewardType reward)
		{
			if (!this.isPlayStreakEventCollectionActivated)
				return;
			
			// resource_deficit_sum adds the two shortage balances; for example, soft 150 and quest
			// 20 give 170.
			var errorAmount = softCurrencyShortageBalanceProvider() + questCurrencyShortageBalanceProvider();
			var customProperties = new List<(string, object)>() {
				("level", commonEnvironment.PlayerLevel),
				("point_count", PlayStreakEventManager.Instance.GetItem(true).ScoresCount),
				("chest_number", PlayStreakEventManager.Instance.GetItem(true).EarnedRewardsCount + 1),
				("resource_deficit_sum", errorAmount), 
				("unlimited_lives", unlimitedLivesProvider() ? 1 : 0)
			};
				
			// Reward-specific pairs follow the fixed ones, in the order the provider returns them.
			var customRewardProperties = preparePlayStreakRewardClaimingProvider(reward.Items);
			customProperties.AddRange(customRewardProperties);
			
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("ProgressChest.Open",
			                                                              PrivacyRegulationsSeverity.NonViolating, 
			                                                              customProperties.ToArray()), 
			                                     AnalyticsCommonTag);
		}

		/// <summary>
		/// offer_id is always 0 here, unlike the shop variant, which sends the bundle id.
		/// </summary>
		void PlayStreakEventManager.IEventsConsumer.OnInfoPresenting(bool byPlayer)
		{
			if (!this.isPlayStreakEventCollectionActivated)
				return;
			
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("EventIcon", PrivacyRegulationsSeverity.NonViolating, 
			                                                              ("event_id", "PlayStreak"), 
			                                                              ("icon_status", byPlayer ? "click" : "show"),
			                                                              ("offer_id", 0)), AnalyticsCommonTag);
		}

		/// <summary>
		/// Reports at most one purchase per call. If the logged list has grown by several since the
		/// stored count, only the last purchase is described and the stored count jumps to the full
		/// length. For example, a stored count of 2 with four logged purchases sends only the
		/// fourth and stores 4. The parameter is not read.
		/// </summary>
		void OnInAppPurchaseChanged(IEnumerable<string> i)
		{
			var lastKnownInAppPurchaseCount = AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().LastKnownInAppPurchaseCount;
			
			var realLoggedPurchases = InAppPurchaseManager.Instance.EnumerateLoggedPurchases().ToList();
			// Also returns when the logged list is shorter than the stored count, so nothing is
			// sent until the list grows past it.
			if (lastKnownInAppPurchaseCount >= realLoggedPurchases.Count)
				return;
			
			var purchase = realLoggedPurchases.Last();			
			// Read before the flag is set below, so this value also makes isConversion 1 in
			// iap.purchase for the converting purchase.
			var wasConversion = AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().WasConversion;
			
			if (!wasConversion)
			{
				// days rounds real play time up to whole days. For example, 90000 seconds is about
				// 1.04 days and reports 2, while 0 seconds reports 0.
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Conversion.Conversion",
				                                                              PrivacyRegulationsSeverity.NonViolating,
				                                                              ("level", commonEnvironment.PlayerLevel),
				                                                              ("tries", currentMatch3LevelAttemptsProvider()),
				                                                              ("day_id", currentQuestDayNumberProvider()),
				                                                              ("days",(int)Math.Ceiling(TimeSpan.FromSeconds(TimeManager.Instance.TotalRealTime).TotalDays)),
				                                                              ("bundle_id", purchase.StoreId)),
				                                     AnalyticsCommonTag);
				
				AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => storage.WasConversion = true, true);
			}
			
			var loggedPurchaseItem      = InAppPurchaseManager.Instance.GetItem(purchase.StoreId);
			var currency                = loggedPurchaseItem.Type.CurrencyCode;
			var price                   = loggedPurchaseItem.Type.Price;
			
			var bundle                  = ShopManager.Instance.GetBundleItemByStoreId(purchase.StoreId);
			// A purchase with no matching shop bundle reports reward_amount 0, showId 0, bundle_id
			// "undefined" and the default sale fields.
			var rewardAmount            = bundle == null ? 0 : this.softCurrencyRewardAmountProvider(bundle.Type.Reward.Items);
			string inAppPurchaseSaleType= "undefined";
			string inAppPurchaseSaleNumber = "0";
			
			var showId 	                = bundle == null ? 0 : ShopManager.Instance.GetBundleSpecialOfferItem(bundle.Type.Id)?.AppearanceCount ?? 0;

			if (bundle != null)
			{
				// Only the first match is used. A group number the pattern does not define gives
				// an empty string instead of throwing.
				var matches = Regex.Matches(bundle.Type.Id, this.inAppPurchaseSaleRegexpPattern);

				if (matches.Count > 0)
				{
					var match = matches[0];
					inAppPurchaseSaleType = match.Groups[1].Value;
					inAppPurchaseSaleNumber = match.Groups[2].Value;
				}
			}
			
			// Any missing link in the chain (group, active cohort or id) yields "undefined".
			var cohort			        = CohortGroupsManager.Instance.GetItem(this.cohortPayersGroupId)?.ActiveCohort?.CohortId ?? "undefined";
            // Null purchase fields are replaced: transaction_id by "error", the receipt fields by
            // "empty", and a missing IPv6 value by "None".
            AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("iap.purchase", PrivacyRegulationsSeverity.NonViolating,
				("transaction_id", purchase.TransactionId ?? "error"),
				("receipt", purchase.Receipt ?? "empty"),
				("receipt_signature", purchase.ReceiptSignature ?? "empty"),
				("product_id", purchase.StoreId),
				("reward_amount", rewardAmount),
				("reward_currency", "coins"),
				("offer_price", purchase.Valueness),
				("offer_local_price", price),
				("offer_local_currency", currency),
				("level", commonEnvironment.PlayerLevel),
				("payer_type", cohort),
				("day_id", currentQuestDayNumberProvider()),
				("sale_type", inAppPurchaseSaleType),
				("bundle_id", bundle?.Type.Id ?? "undefined"),
				("sale_num", inAppPurchaseSaleNumber),
				("showId", showId),
				("isConversion", !wasConversion ? 1 : 0),
				("ipv6", NetworkManager.Instance.IpV6Value ?? "None")),
				AnalyticsCommonTag);

            // Standard Purchase event for marketing consumers.
            // ProcessCommonConsumerPurchaseAnalyticsEvent can later rewrite its receipt and
            // transaction entries.
            AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(AnalyticsEventType.Purchase,
                             PrivacyRegulationsSeverity.NonViolating, 
                             (AnalyticsEventParameterName.Currency, currency),
                             (AnalyticsEventParameterName.ItemId, purchase.StoreId),
                             (AnalyticsEventParameterName.Value, price),
                             (AnalyticsEventParameterName.Quantity, 1),
                             (AnalyticsEventParameterName.Validated, true),
                             (AnalyticsEventParameterName.Transaction, purchase.TransactionId ?? "empty"),
                             (AnalyticsEventParameterName.Receipt, purchase.Receipt ?? "empty"),
                             (AnalyticsEventParameterName.ReceiptSignature, purchase.ReceiptSignature ?? "empty")), AnalyticsMarketingTag);
				
			// maxPayment is sent again only when this purchase is strictly larger than any stored
			// one; an equal value sends nothing.
			if (AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().MaximumPurchaseValueness < purchase.Valueness)
			{
				AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => storage.MaximumPurchaseValueness = purchase.Valueness, true);
				TrackUserInfo("maxPayment", purchase.Valueness * shopBundlesValuenessFactor);
			}
			
			// The average covers every logged purchase, not only the new ones. For example,
			// valueness 100 and 300 with factor 0.01 report 2.
			var averagePayment = realLoggedPurchases.Average(rawInAppPurchase => rawInAppPurchase.Valueness);
			TrackUserInfo("averagePayment", averagePayment * shopBundlesValuenessFactor);
			
			// Stored last, so if an earlier step throws, the count is unchanged and the same
			// purchase is examined again on the next change.
			AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => storage.LastKnownInAppPurchaseCount = realLoggedPurchases.Count, true);
		}

		/// <summary>
		/// Sends Conversion.FirstPurchase once, and only after OnInAppPurchaseChanged has recorded
		/// a conversion. The caller supplies the product id.
		/// </summary>
		public void TryTrackFirstPurchaseAfterConversion(string purchaseId)
		{
            var wasConversion = AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().WasConversion;
            if (!wasConversion)
            	return;
			
			var wasFirstPurchaseAfterConversion = AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().WasFirstPurchaseAfterConversion;
			if (wasFirstPurchaseAfterConversion)
				return;

            AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Conversion.FirstPurchase",
											                              PrivacyRegulationsSeverity.NonViolating,
											                              ("product", purchaseId)),
                                                  AnalyticsCommonTag);

            AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => storage.WasFirstPurchaseAfterConversion = true, true);
		}

        /// <summary>
        /// With onceProtectionRequired, the id is recorded in CompletedTutorials before sending,
        /// and later calls for that id are skipped. Without it, the event is sent every time and
        /// nothing is recorded.
        /// </summary>
        public void OnTutorialStepCompleted(string tutorialId, bool onceProtectionRequired)
        {
            if (onceProtectionRequired)
            {
                var alreadySented = AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().CompletedTutorials.Contains(tutorialId);
                if (alreadySented)
                    return;

                AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => storage.CompletedTutorials.Add(tutorialId), true);
            }

            AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Tutorial", PrivacyRegulationsSeverity.NonViolating,
                ("tutorial_id", tutorialId),
                ("level",commonEnvironment.PlayerLevel)),
                                                 AnalyticsCommonTag);
        }

		/// <summary>
		/// Compares the current safe event with the stored snapshot; one notification can send
		/// several events.
		/// </summary>
		void OnSafeEventChanged()
		{
			var safeEventItem = SafeEventManager.Instance.GetItem(false);
			var currentSafeEventState = safeEventItem.State;
			var currentSafeEventScore = safeEventItem.ScoreCount;
			
			var missingCoins = SafeEventManager.Instance.MissingScoreCount;
			
			var purchasesCount = AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().SafeEventPurchasesCount;

			//safe event started
			if (lastKnownSafeEventState == SafeEventManager.SafeEventState.Unavailable && currentSafeEventState == SafeEventManager.SafeEventState.Available)
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Piggybank.Start",
				                                                              PrivacyRegulationsSeverity.NonViolating,
				                                                              ("level", commonEnvironment.PlayerLevel)),
				                                     AnalyticsCommonTag);

			// amount is the gain since the snapshot; for example, going from 40 to 65 reports 25.
			// A decrease sends nothing.
			if (currentSafeEventScore > lastKnownSafeEventScore)
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Piggybank.AddCoins",
				                                                              PrivacyRegulationsSeverity.NonViolating,
													                          ("buy_index", purchasesCount),
				                                                              ("level", commonEnvironment.PlayerLevel),
				                                                              ("source", "main_sequence"),
				                                                              ("amount", currentSafeEventScore - lastKnownSafeEventScore),
				                                                              ("applied_coins", currentSafeEventScore),
				                                                              ("ignored_coins", missingCoins),
				                                                              ("multiplier", 1)),
					                                 AnalyticsCommonTag);

			// An empty tag after the two checks means no progress event is sent.
			var progressTag = string.Empty;

			// Full fires only on the notification that crosses MaxScoreCount. For example, with a
			// maximum of 100, going from 80 to 100 sends it, and staying at 100 sends nothing
			// more.
			if (currentSafeEventScore >= safeEventItem.Description.MaxScoreCount && lastKnownSafeEventScore < safeEventItem.Description.MaxScoreCount)
				progressTag = "Full";
				
			// Checked after Full, so when both happen in one notification a single event is sent
			// with CanBuy.
			if (lastKnownSafeEventState == SafeEventManager.SafeEventState.Available && currentSafeEventState == SafeEventManager.SafeEventState.Purchasable)
				progressTag = "CanBuy";

			if (progressTag != string.Empty)
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Piggybank.Progress",
				                                                              PrivacyRegulationsSeverity.NonViolating,
				                                                              ("progress_tag", progressTag),
				                                                              ("buy_index", purchasesCount),
				                                                              ("level", commonEnvironment.PlayerLevel),
				                                                              ("source", "main_sequence"),
				                                                              ("levels_won", AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().SafeEventLevelsWonCount),
				                                                              ("applied_coins", currentSafeEventScore),
				                                                              ("ignored_coins", missingCoins)),
				                                     AnalyticsCommonTag);

			// buy_index in Piggybank.Buy is the count before this purchase, because the increment
			// below runs after the event.
			if (lastKnownSafeEventState == SafeEventManager.SafeEventState.Purchasing && currentSafeEventState == SafeEventManager.SafeEventState.Purchased)
			{
				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Piggybank.Buy",
				                                                              PrivacyRegulationsSeverity.NonViolating,
				                                                              ("buy_index", purchasesCount),
				                                                              ("level", commonEnvironment.PlayerLevel),
				                                                              ("applied_coins", currentSafeEventScore),
				                                                              ("ignored_coins", missingCoins)),
				                                     AnalyticsCommonTag);
				// Resetting the won-level counter makes the next Piggybank.Progress count only the
				// levels won since this purchase.
				AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) =>
				{
					storage.SafeEventPurchasesCount++;
					storage.SafeEventLevelsWonCount = 0;
				}, true);
			}

			// Updated on every call, including calls that sent nothing.
			lastKnownSafeEventState = currentSafeEventState;
			lastKnownSafeEventScore = currentSafeEventScore;
		}
		
		/// <summary>
		/// A null save id is ignored, so the previous mapping for the user stays.
		/// </summary>
		void OnSolvelixAuthorizationChanged()
		{
			if (SolvelixAuthorization.Instance.SaveId == null)
				return;
			
			sharedUserIdToSaveIdMap[LocalUserIdManager.Instance.GetSharedUserId()] = SolvelixAuthorization.Instance.SaveId;
		}

		/// <summary>
		/// rejected_save_id is the current authorization save id, and current_save_id is the id
		/// mapped to the local data's shared user, or "undefined" if none was recorded.
		/// </summary>
		void CloudSaveManager.IEventsConsumer.OnSaveConflictToLocalResolving(SharedStorage localStorage, SharedStorage serverStorage)
		{
			sharedUserIdToSaveIdMap.TryGetValue(LocalUserIdManager.Instance.GetSharedUserId(localStorage),
												out var oldSaveId);

			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("UserInfo.SaveRejected", PrivacyRegulationsSeverity.NonViolating,
                ("rejected_save_id", SolvelixAuthorization.Instance.SaveId),
                ("current_save_id", oldSaveId ?? "undefined"),
                ("current_evdemex_id", LocalUserIdManager.Instance.GetSharedUserId(localStorage)),
                ("rejected_level", currentLevelByStorageProvider(serverStorage)),
                ("current_level", currentLevelByStorageProvider(localStorage))),
                AnalyticsCommonTag);
		}

		/// <summary>
		/// old_save_id comes from the map for the local data's user, or "undefined"; new_save_id is
		/// the current authorization save id.
		/// </summary>
		void CloudSaveManager.IEventsConsumer.OnSaveConflictToServerResolving(SharedStorage localStorage, SharedStorage serverStorage)
		{
			sharedUserIdToSaveIdMap.TryGetValue(LocalUserIdManager.Instance.GetSharedUserId(localStorage),
												out var oldSaveId);

			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("UserInfo.SaveReplaced", PrivacyRegulationsSeverity.NonViolating,
				("old_save_id", oldSaveId ?? "undefined"),
				("new_save_id", SolvelixAuthorization.Instance.SaveId),
				("old_evdemex_id", LocalUserIdManager.Instance.GetSharedUserId(localStorage)),
				("new_evdemex_id", LocalUserIdManager.Instance.GetSharedUserId(serverStorage)),
				("old_level", currentLevelByStorageProvider(localStorage)),
				("new_level", currentLevelByStorageProvider(serverStorage))),
                AnalyticsCommonTag);
		}

		/// <summary>
		/// Affects only marketing, and does nothing unless ActivateCommonMarketing has run.
		/// </summary>
		void CloudSaveManager.IEventsConsumer.OnSaveConflictToServerResolved(SharedStorage localStorage, SharedStorage serverStorage)
		{
			this.OnSaveConflictToServerResolvedForMarketing();
		}

		/// <summary>
		/// Tournament callbacks produce no events.
		/// </summary>
		void TournamentManager.IEventsConsumer.OnScoresEarning(int score)
		{ }

		void TournamentManager.IEventsConsumer.OnEventRewardClaiming(RewardType reward)
		{ }

		void TournamentManager.IEventsConsumer.OnInfoPresenting(bool byPlayer)
		{ }

		/// <summary>
		/// The first call only builds a snapshot of every attached bundle and ignores the names
		/// passed in. Later calls compare each named bundle with that snapshot and then update it.
		/// </summary>
		void OnAssetBundleManagerChanged(IEnumerable<string> bundleNames)
		{
			if (this.lastKnownBundleUpdatingStateByBundleName == null)
			{
				this.lastKnownBundleUpdatingStateByBundleName = new Dictionary<string, AssetBundleManager.BundleUpdatingState>();
				var bundleItems = AssetBundleManager.Instance.EnumerateAttachedBundles();
				foreach (var bundleItem in bundleItems)
					this.lastKnownBundleUpdatingStateByBundleName.Add(bundleItem.BundleDescription.BundleName, bundleItem.UpdatingState);
				return;
			}
			
			if (bundleNames == null)
				return;
			
			foreach (var bundleName in bundleNames)
			{
				var bundleItem = AssetBundleManager.Instance.GetBundleItem(bundleName);

				AssetBundleManager.BundleUpdatingState lastKnownUpdatingState;
				// Leaving Downloading for any other state counts as downloaded. A bundle missing
				// from the snapshot produces no PackDownloaded.
				if (
                    this.lastKnownBundleUpdatingStateByBundleName.TryGetValue(bundleItem.BundleDescription.BundleName,
                                                               out lastKnownUpdatingState)
                     && lastKnownUpdatingState == AssetBundleManager.BundleUpdatingState.Downloading 
                     && bundleItem.UpdatingState != AssetBundleManager.BundleUpdatingState.Downloading)
				{
					AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Updates.PackDownloaded",
					                                                              PrivacyRegulationsSeverity.NonViolating,
					                                                              ("pack_name", bundleItem.BundleDescription.BundleName),
					                                                              ("version", bundleItem.CurrentVersion)),
					                                     AnalyticsCommonTag);
				}
				
				if (bundleItem.UpdatingState == AssetBundleManager.BundleUpdatingState.Downloading)
				{
					// The persisted set makes PackPending fire once per bundle name across
					// sessions, even when the bundle enters Downloading again.
					var isBundleAlreadyRegisteredAsPending = AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().AlreadyPendingBundleNames.Contains(bundleName);
					if (!isBundleAlreadyRegisteredAsPending)
					{
						AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Updates.PackPending", PrivacyRegulationsSeverity.NonViolating, 
						                                                              ("pack_name", bundleName)),
						                                     AnalyticsCommonTag);
						AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => storage.AlreadyPendingBundleNames.Add(bundleName), true);
					}
				}
				
				// Also adds bundles that were not present when the snapshot was taken, so their
				// next transition can be reported.
				this.lastKnownBundleUpdatingStateByBundleName[bundleItem.BundleDescription.BundleName] = bundleItem.UpdatingState;
			}
		}

		/// <summary>
		/// Must run before any feature Activate method, because those are instance methods reached
		/// through Instance. A second call throws.
		/// </summary>
		public static void Activate()
		{
			if (SolvelixAnalytics.Instance != null) throw new InvalidOperationException("SolvelixAnalytics already activated");

			SolvelixAnalytics.Instance = new SolvelixAnalytics();
			SolvelixAnalytics.Instance.Initialize();
		}

		/// <summary>
		/// Unlike the other Activate methods, a repeat call returns silently. marketing.open is
		/// sent at once, and the GDPR and environment subscriptions follow.
		/// </summary>
		public void ActivateCommonMarketing(ICommonEnvironment commonEnvironment, SettingsProvider<MarketingAnalyticsSettings> marketingAnalyticsSettings)
		{
			if (isMarketingActivated)
				return;
			
			isMarketingActivated = true;
			
			if (this.marketingAnalyticsSettings == null)
				this.marketingAnalyticsSettings = marketingAnalyticsSettings;

			if (this.commonEnvironment == null)
				this.commonEnvironment = commonEnvironment;
			
			SendMarketingOpenEvent();
			
			// The baseline is taken before subscribing, so a state that is already Accepted at
			// activation sends no install event.
			lastKnownGdprState = GdprManager.Instance.State;
			GdprManager.Instance.Changed.Subscribe(ref gdprSubscription, null, () => 
			{
				var currentState = GdprManager.Instance.State;
				
				// device_language and device_region both carry the current localization language.
				if (currentState == GdprManager.ManagerState.Accepted)
					if (lastKnownGdprState == GdprManager.ManagerState.Unaccepted || lastKnownGdprState == GdprManager.ManagerState.Disabled)
						AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("marketing.install", PrivacyRegulationsSeverity.NonViolating, 
							BuildMarketingPayload(
								("country", NetworkManager.Instance.ExternalCountryCode),
								("device_type", PlatformInfoManager.Instance.DeviceTypeValue),
								("device_model", $"{PlatformInfoManager.Instance.Manufacturer} {PlatformInfoManager.Instance.ModelId}"),
								("device_code", PlatformInfoManager.Instance.DeviceDescription),
								("os_version", PlatformInfoManager.Instance.SystemVersion),
								("app_version", PlatformInfoManager.Instance.BuildVersion),
								("device_language", Lime.Localization.GetCurrentLanguage()),
								("device_region", Lime.Localization.GetCurrentLanguage())
							)), AnalyticsCommonTag);

				// Updated on every notification, so a notification from Accepted to Accepted
				// cannot resend the install event.
				lastKnownGdprState = currentState;
			});
			

			// Every environment change runs both checks; each sends only when its stored marker
			// shows the value has not yet been reported.
			this.commonEnvironment.Changed.Subscribe(ref commonEnvironmentMarketingSubscription, null, () => 
			{
				this.TryTrackMarketingEventLevel0Accomplishment();
				this.TryTrackMarketingEventNextLevelAccomplishment();
			});
		}

		private void OnSaveConflictToServerResolvedForMarketing()
		{
			if (!isMarketingActivated)
				return;

			TryTrackMarketingEventNewDevice();
		}
		
		/// <summary>
		/// Sends the custom open event with the marketing payload and the standard Marketing event
		/// under the marketing tag.
		/// </summary>
		private static void SendMarketingOpenEvent()
		{
            AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("marketing.open", PrivacyRegulationsSeverity.NonViolating, 
                BuildMarketingPayload(
                    ("country", NetworkManager.Instance.ExternalCountryCode),
                    ("device_type", PlatformInfoManager.Instance.DeviceTypeValue),
                    ("device_model", PlatformInfoManager.Instance.Manufacturer + " " + PlatformInfoManager.Instance.ModelId),
                    ("device_code", PlatformInfoManager.Instance.DeviceDescription),
                    ("os_version", PlatformInfoManager.Instance.SystemVersion),
                    ("app_version", PlatformInfoManager.Instance.BuildVersion),
                    ("device_language", Lime.Localization.GetCurrentLanguage()),
                    ("device_region", Lime.Localization.GetCurrentLanguage())
                )), AnalyticsCommonTag);
            AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(AnalyticsEventType.Marketing, PrivacyRegulationsSeverity.NonViolating), AnalyticsMarketingTag);
		}

		private static ValueTuple<string, object>[] BuildMarketingPayload(params ValueTuple<string, object>[] additionalPayload)
		{
			var appleDeviceIdfa             = "";
			var appleDeviceIdfv				= "";
            var androidDeviceAdvertisingId  = "";
			
			var result						= new List<ValueTuple<string, object>>();
			
			if (!string.IsNullOrEmpty(appleDeviceIdfa)) result.Add(("idfa", appleDeviceIdfa));
			if (!string.IsNullOrEmpty(appleDeviceIdfv)) result.Add(("idfv", appleDeviceIdfv));
			if (!string.IsNullOrEmpty(androidDeviceAdvertisingId)) result.Add(("gaid", androidDeviceAdvertisingId));
			
			// The fields go in this order: store, ip and ipv6, then the caller's pairs. store is 1
			// when the installer source is in ValidInstallers and 0 otherwise.
			result.Add(("store", IsApplicationInstalledFromValidSource() ? 1 : 0));
			result.Add(("ip", NetworkManager.Instance.ExternalIpAddress));
			result.Add(("ipv6", NetworkManager.Instance.IpV6Value ?? "None"));
			
			result.AddRange(additionalPayload);

			return result.ToArray();
		}

		/// <summary>
		/// Case-sensitive exact lookup of the installer name in ValidInstallers.
		/// </summary>
		public static bool IsApplicationInstalledFromValidSource()
		{
			return ValidInstallers.Contains(PlatformInfoManager.Instance.ApplicationSource);
		}

		/// <summary>
		/// Installer identifiers accepted as an official store source for the store field of the
		/// marketing payload.
		/// </summary>
		private static readonly HashSet<string> ValidInstallers = new HashSet<string>()
		{
			"AppStore",
			"com.android.vending",
			"com.amazon.venezia",
			"com.amazon.mShop.android",
			"com.tmobile.pr.adapt",
			"com.LogiaGroup.LogiaDeck",
			"com.dti.*",
			"com.sec.android.app.samsungapps",
			"com.huawei.appmarket",
			"com.sprint.ce.updater",
			"com.orange.update",
			"com.orange.aura.oobe",
			"com.sec.android.easyMover",
			"com.lge.appbox.installer",
			"com.lge.bnr",
			"com.lge.lginstallservies",
			"com.samsung.android.scloud",
			"com.warranteer.helper.blu",
			"com.sonyericsson.updatecenter",
			"com.hicloud.android.clone",
			"com.aura.oobe.ml",
			"com.aura.oobe.blu",
			"com.aura.oobe.vodafone",
			"com.ironsource.appcloud.oobe.wiko",
			"com.ironsource.appcloud.oobe.tinno",
			"com.ironsource.appcloud.oobe.intex",
			"com.ironsource.appcloud.oobe.mtc",
			"com.ironsource.appcloud.oobe.panasonic",
			"com.ironsource.appcloud.oobe",
			"com.ironsource.appcloud.oobe.hutchison",
			"com.ironsource.appcloud.oobe.blu"
		};
		
		/// <summary>
		/// Stamps client_time as Unix seconds taken from TimeManager.SystemNow. TryAdd keeps a
		/// value that is already present, and other event kinds pass through unchanged.
		/// </summary>
		public static void BuildCommonMarketingPayloads(AnalyticsEvent @event)
		{
			var currentUtcTime = TimeManager.Instance.SystemNow;
			
			var clientTimeInSeconds = currentUtcTime.ToUnixTimeSeconds().ToString();
			
			switch (@event)
			{
				case SpecialAnalyticsEvent specialEventCustomProperties:
					specialEventCustomProperties.AdditionalFeatures.TryAdd("client_time", clientTimeInSeconds);
					break;
				
				case CustomAnalyticsEvent eventCustomProperties:
					eventCustomProperties.Features.TryAdd("client_time", clientTimeInSeconds);
					break;
			}
		}

		
		/// <summary>
		/// Acts only on Purchase events: Receipt takes the transaction id, and the transaction and
		/// signature entries are removed. Other types are left as they are.
		/// </summary>
		public static void ProcessCommonConsumerPurchaseAnalyticsEvent(SpecialAnalyticsEvent special)
		{
			switch (special.Type)
			{
				case AnalyticsEventType.Purchase:
					special.Features[AnalyticsEventParameterName.Receipt] = special.Features[AnalyticsEventParameterName.Transaction];
					special.Features.Remove(AnalyticsEventParameterName.Transaction);
					special.Features.Remove(AnalyticsEventParameterName.ReceiptSignature);
					break;
			}
		}
		
		/// <summary>
		/// Sends a single user property as a UserUpdate event under the common tag.
		/// </summary>
		public static void TrackUserInfo(string parameterName, object value)
		{
   			var userInfoEvent = new SpecialAnalyticsEvent(AnalyticsEventType.UserUpdate,PrivacyRegulationsSeverity.NonViolating);
   			userInfoEvent.AdditionalFeatures.Add(parameterName, value);
			AnalyticsManager.Instance.TrackEvent(userInfoEvent, AnalyticsCommonTag);
		}
		
		public static void TrackUserSkill(bool isWin)
		{
			WinLoseStatistics.Instance.TrackWinLose("SolvelixAnalyticsSkill", isWin);
			
			// The lose factor is formatted with "F", fixed-point with the culture's default digit
			// count; for example, 0.25 becomes "0.25" with two digits.
			var loseFactor = WinLoseStatistics.Instance.GetLoseFactor("SolvelixAnalyticsSkill");
			var skillSeg   = loseFactor.ToString("F");
			
			SolvelixAnalytics.TrackUserInfo("skill_seg", skillSeg);
		}

		/// <summary>
		/// Returns null when no native environment exists.
		/// </summary>
		public static IEnumerable<(IAnalyticsConsumer consumer, string[] tags)> GetSolvelixAnalyticConsumers()
		{
			return NativeEnvironment.Instance?.GetAnalyticConsumers();
		}
		
		/// <summary>
		/// Needs commonEnvironment to have been set by an earlier Activate method.
		/// </summary>
		public void TrackFacebookClickedEvent()
		{
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Facebook.Pressed", 
			                                                              PrivacyRegulationsSeverity.NonViolating,  
			                                                              ("level", commonEnvironment.PlayerLevel)),
			                                     AnalyticsCommonTag);
		}

		/// <summary>
		/// Sends the payload-bearing custom event under the common tag and a bare NewDevice event
		/// under the third tag.
		/// </summary>
		void TryTrackMarketingEventNewDevice()
		{
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("marketing.new_device", PrivacyRegulationsSeverity.NonViolating, 
			                                                              BuildMarketingPayload()), AnalyticsCommonTag);
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("NewDevice", PrivacyRegulationsSeverity.NonViolating), AnalyticsMarketingAppsFlyerTag);
		}

		/// <summary>
		/// Sends once per storage, and only after IsFirstTutorialFinished is true; until then it is
		/// tried again on each environment change.
		/// </summary>
		void TryTrackMarketingEventLevel0Accomplishment()
		{
			if (!commonEnvironment.IsFirstTutorialFinished)
				return;

			var wasFirstTutorialCompleteNotified = AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().WasFirstTutorialCompleteNotified;
			if (wasFirstTutorialCompleteNotified)
				return;
			
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("marketing.tutorial_completed", PrivacyRegulationsSeverity.NonViolating, 
				BuildMarketingPayload()), AnalyticsCommonTag);

			AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(AnalyticsEventType.TutorialCompletion, PrivacyRegulationsSeverity.NonViolating), AnalyticsMarketingTag);
			
			AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => storage.WasFirstTutorialCompleteNotified = true, true);
		}

		/// <summary>
		/// Reports any level change, up or down, against the stored level. The stored value starts
		/// null and never equals an int, so the first check always reports.
		/// </summary>
		void TryTrackMarketingEventNextLevelAccomplishment()
		{
			var currentLevel     = commonEnvironment.PlayerLevel;
			var lastKnownLevel   = AsyncStorage2<SharedStorage>.Instance.Get<AnalyticsStorage>().LastKnownMarketingAchievedLevel;
			
			if (currentLevel == lastKnownLevel)
				return;

			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("marketing.level_achieved", PrivacyRegulationsSeverity.NonViolating, 
				BuildMarketingPayload(("level", commonEnvironment.PlayerLevel))), AnalyticsCommonTag);
			
			var marketingAnalyticsMaxTrackedLevel = 
				marketingAnalyticsSettings.GetValueOrDefault<int>(MarketingAnalyticsSettings.MarketingAnalyticsMaxTrackedLevel);
			// The standard LevelAchieved event is limited to levels up to the configured maximum.
			// For example, with a maximum of 20, level 21 sends only the custom event. The stored
			// level is updated either way.
			if (commonEnvironment.PlayerLevel <= marketingAnalyticsMaxTrackedLevel)
				AnalyticsManager.Instance.TrackEvent(new SpecialAnalyticsEvent(
					AnalyticsEventType.LevelAchieved, PrivacyRegulationsSeverity.NonViolating, 
					(AnalyticsEventParameterName.Level, commonEnvironment.PlayerLevel)), AnalyticsMarketingTag);
			
			AsyncStorage2<SharedStorage>.Change<AnalyticsStorage>((ref AnalyticsStorage storage) => 
				storage.LastKnownMarketingAchievedLevel = commonEnvironment.PlayerLevel, true);
		}
	}
}
