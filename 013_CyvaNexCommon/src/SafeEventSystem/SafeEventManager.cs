/*
 * Runs a single event in which the player collects scores toward an in-app purchase, and supplies
 * the reward system with info screens, score-earned notices and purchase outcomes. GetItem merges
 * the persisted counters and watched flags in SharedStorage with the availability conditions and
 * the InAppPurchaseManager state into a SafeEventItem snapshot, and most other methods start from
 * that snapshot. Scores come in through TryEarnScores, wait in pendingScores while the state is
 * Loading, and are then capped at MaxScoreCount, with the overflow added to MissingScoreCount.
 * FillState, run through FillStateHelper, works out which info rewards may be shown and whether a
 * purchase result is waiting, and the IRewardsProvider methods hand those rewards out, whose
 * OnApplied callbacks write back to storage or consume the store item. Activate creates the
 * singleton and throws if it is called a second time.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;
using CyvaNex.Common.InAppPurchase;
using Lime;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Yuzu;
using EntityType = Cyvinix.Core1.Common.EntitiesLists.IListEntity.AfterType;

namespace CyvaNex.Common.SafeEventSystem
{
	public partial class SafeEventManager : IRewardsProvider
	{
		/// <summary>
		/// Supplies the project-specific parts: the reward item that stands for a score count, and
		/// the fragment paths that each reward presenter loads.
		/// </summary>
		public interface IEnvironment
		{
			/// <summary>
			/// GetItem calls this with the stored score count, plus the transition value when the
			/// item is built for view.
			/// </summary>
			IRewardItem BuildRewardItemByScoresCount(int scoreCount);
			string GetPurchaseSuccessFragmentPath();
			string GetPurchaseErrorFragmentPath();
			string GetPurchaseCanceledFragmentPath();
			string GetEventInfoFragmentPath();
			string GetEventPurchasableInfoFragmentPath();

			string GetEarnScoresFragmentPath();
		}

		/// <summary>
		/// GetItem maps InAppPurchaseManager.ItemState onto these values one to one, except
		/// Purchasable, which this class sets only when the item is Available and the score count
		/// has reached PurchasableSinceScoreCount.
		/// </summary>
		public enum SafeEventState
		{
			Loading,
			Unavailable,
			Disabled,
			Available,
			Purchasable,
			Purchasing,
			Purchased,
			Error,
			Canceled,
			Consuming,
		}

		public const string CommonScoresTransition = "CommonSafeEventScoresTransition";

		/// <summary>
		/// Notified at the end of every FillState and from ConsumeHandledEarnScores.
		/// </summary>
		public readonly SubscriptionHelper Changed;

		public static readonly SubscriptionHelper StoreDataChanged = new BasicSubscriptionHelper("StoreDataChanged@" + nameof(SafeEventManager));

		private readonly SafeEventDescription eventDescription = new SafeEventDescription();
		private readonly IEnvironment environment;
		private readonly string safeEventDescriptionPath;
		private readonly int rewardSystemPriority;
		private readonly FillStateHelper fillStateHelper;

		private ISubscription inAppManagerStateSubscription;
		private ISubscription inAppItemSubscription;
		private ISubscription storageSubscription;
		private IConditionsSubscription availabilitySubscription;
		private TransitionalNumberManager.ISubscription commonTransitionSubscription;

		/// <summary>
		/// FillState sets this when the store item is Purchased, Canceled or Error, and
		/// TryConsumeConcurrentReward clears it when it hands out the matching result, so a result
		/// is offered once per refresh.
		/// </summary>
		private bool hasUnconsumedPurchase;
		/// <summary>
		/// FillState recomputes both flags, and ConsumeReward checks canShowInfo before
		/// canShowInfoPurchasable.
		/// </summary>
		private bool canShowInfo;
		private bool canShowInfoPurchasable;
		/// <summary>
		/// ProcessPendingScores builds this, and ConsumeReward hands it out once to
		/// SafeEventScoresEarnedConsumerId and then nulls it.
		/// </summary>
		private RewardType scoresEarnedRewardType;

		/// <summary>
		/// Holds scores accepted by TryEarnScores but not applied yet because the state was
		/// Loading. FillState retries them.
		/// </summary>
		private int pendingScores;

		/// <summary>
		/// A persisted record of one completed purchase. OnPurchaseApplied stores the event's
		/// StoreValueness in ScoreCount, not a score total.
		/// </summary>
		private struct StorageRawPurchase
		{
			[YuzuMember]
			public DateTimeOffset Date;

			[YuzuMember]
			public int ScoreCount;

			public StorageRawPurchase(DateTimeOffset date, int scoreCount)
			{
				Date = date;
				ScoreCount = scoreCount;
			}
		}

		/// <summary>
		/// Persisted state in SharedStorage. It is read through
		/// SharedStorage.Instance.Get&lt;Storage&gt;(), and the code here writes it only inside
		/// AsyncStorage2&lt;SharedStorage&gt;.Change delegates.
		/// </summary>
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public int ScoreCount;

			/// <summary>
			/// Counts scores that did not fit under MaxScoreCount. OnPurchaseApplied resets it to 0
			/// along with ScoreCount.
			/// </summary>
			[YuzuMember]
			public int MissingScoreCount;

			[YuzuMember]
			public bool IsWatched;

			[YuzuMember]
			public bool IsPurchasableInfoWatched;

			[YuzuMember]
			public List<StorageRawPurchase> Purchases;

			public Storage()
			{
				Purchases = new List<StorageRawPurchase>();
			}

			void IAsyncStorage2Member.OnChanged() { }

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				// MemberwiseClone would leave both objects sharing one Purchases list, so the next
				// line gives the clone its own list and adding to one no longer changes the other.
				var clone = (Storage)MemberwiseClone();
				clone.Purchases = new List<StorageRawPurchase>(Purchases);

				return clone;
			}
		}

		public static SafeEventManager Instance { get; private set; }

		public int MissingScoreCount => SharedStorage.Instance.Get<Storage>().MissingScoreCount;
		/// <summary>
		/// ProcessPendingScores sets this to false once it accepts an earn, and
		/// ConsumeHandledEarnScores sets it back to true.
		/// </summary>
		public bool IsEarnScoresHandled { get; private set; } = false;

		private SafeEventManager(string safeEventDescriptionPath, IEnvironment environment, int rewardSystemPriority)
		{
			this.environment = environment;
			this.rewardSystemPriority = rewardSystemPriority;
			this.safeEventDescriptionPath = safeEventDescriptionPath;

			Changed = new BasicSubscriptionHelper(nameof(SafeEventManager));

			// FillState is passed in as the refresh callback, and OnAvailabilityChanged and
			// OnConditionsManagerConditionChanged request a refresh through ModelChanged.
			fillStateHelper = new FillStateHelper(
				false,
				true,
				false,
				FillState
			);
		}

		/// <summary>
		/// Builds a new snapshot on every call. When isForView is true, the common transition value
		/// is added to the stored count, so a displayed count can include scores that are still in
		/// transition. Logic paths pass false.
		/// </summary>
		public SafeEventItem GetItem(bool isForView)
		{
			// The purchase reward is the description's PurchasingReward plus the environment's
			// item for the current count. For example, with 40 scores it holds the
			// PurchasingReward items and the item built for 40.
			var rewardType = eventDescription.PurchasingReward.BuildForApplying();

			var scoreCount = SharedStorage.Instance.Get<Storage>().ScoreCount;
			if (isForView)
				scoreCount += (int)commonTransitionSubscription.Value;

			rewardType.Items.Add(environment.BuildRewardItemByScoresCount(scoreCount).BuildForApplying());


			// If the availability conditions fail, the state is Unavailable whatever the store
			// reports.
			var isItemAvailableByPurchases = availabilitySubscription.Check();

			// This default also stands if the store item's state matches none of the branches
			// below.
			var state = SafeEventState.Unavailable;

			if (!isItemAvailableByPurchases)
				state = SafeEventState.Unavailable;

			else if(InAppPurchaseManager.Instance.State == InAppPurchaseManager.StateType.Unavailable)
				state = SafeEventState.Unavailable;

			else if (InAppPurchaseManager.Instance.State == InAppPurchaseManager.StateType.Initializing)
				state = SafeEventState.Loading;
			else
			{
				var item = InAppPurchaseManager.Instance.GetItem(eventDescription.StoreId);

				state =
					item.State == InAppPurchaseManager.ItemState.Loading
						? SafeEventState.Loading :
					item.State == InAppPurchaseManager.ItemState.Unavailable
						? SafeEventState.Unavailable :
					item.State == InAppPurchaseManager.ItemState.Disabled
						? SafeEventState.Disabled :
					item.State == InAppPurchaseManager.ItemState.Available
						? SafeEventState.Available :
					item.State == InAppPurchaseManager.ItemState.Purchasing
						? SafeEventState.Purchasing :
					item.State == InAppPurchaseManager.ItemState.Purchased
						? SafeEventState.Purchased :
					item.State == InAppPurchaseManager.ItemState.Error
						? SafeEventState.Error :
					item.State == InAppPurchaseManager.ItemState.Canceled
						? SafeEventState.Canceled :
					item.State == InAppPurchaseManager.ItemState.Consuming
						? SafeEventState.Consuming :
					state;
			}

			// Example: with PurchasableSinceScoreCount 100, a count of 120 on an Available item
			// gives Purchasable, while 80 stays Available.
			if (state == SafeEventState.Available)
			{
				if (scoreCount >= eventDescription.PurchasableSinceScoreCount)
					state = SafeEventState.Purchasable;
			}

			return new SafeEventItem(
				eventDescription,
				state,
				rewardType,
				scoreCount,
				null,
				SharedStorage.Instance.Get<Storage>().IsWatched,
				SharedStorage.Instance.Get<Storage>().IsPurchasableInfoWatched
			);
		}

		/// <summary>
		/// Works out the state again from the stored count only, and starts the store purchase only
		/// when that state is Purchasable.
		/// </summary>
		public void Purchase()
		{
			var eventItem = GetItem(false);
			if (eventItem.State != SafeEventState.Purchasable)
				return;

			var item = InAppPurchaseManager.Instance.GetItem(eventItem.Description.StoreId);

			item?.Purchase();
		}

		public void ShowInfo()
		{
			// Clearing IsWatched lets the next FillState set canShowInfo again, so the info reward
			// is offered once more.
			if (SharedStorage.Instance.Get<Storage>().IsWatched)
			{
				// The delegate writes through the storage parameter it is given.
				AsyncStorage2<SharedStorage>.Change(delegate (ref Storage storage)
				{
					storage.IsWatched = false;
				});
			}
		}

		/// <summary>
		/// Returns default, a null id and 0, before Activate has run.
		/// </summary>
		public static (string StoreId, int Valueness) GetInAppStoreData()
		{
			if (Instance?.eventDescription == null)
				return default;

			return (Instance.eventDescription.StoreId,Instance.eventDescription.StoreValueness);
		}

		public static void Activate(string safeEventDescriptionPath, IEnvironment environment, int rewardSystemPriority)
		{
			if (Instance != null)
				throw new InvalidOperationException("SafeEventManager already activated");

			Instance = new SafeEventManager(safeEventDescriptionPath, environment, rewardSystemPriority);
			Instance.Initialize();
		}

		public void ConsumeHandledEarnScores()
		{
			IsEarnScoresHandled = true;
			Changed?.Notify();
		}

		/// <summary>
		/// A negative count throws. A count of zero adds nothing, and ProcessPendingScores then
		/// returns at once.
		/// </summary>
		public void TryEarnScores(int count)
		{
			if (count < 0)
				throw new ArgumentException();

			pendingScores += count;

			ProcessPendingScores();
		}

		private void ProcessPendingScores()
		{
			if (pendingScores <= 0)
				return;

			var eventItem = GetItem(false);
			// While Loading, the scores stay pending so that FillState can apply them later.
			if (eventItem.State == SafeEventState.Loading)
				return;

			var earnedScoresCount = pendingScores;
			// The queue is emptied before the Disabled and Unavailable check, so scores earned in
			// those states are dropped and not kept for later.
			pendingScores = 0;

			if (earnedScoresCount == 0
				|| eventItem.State == SafeEventState.Disabled
				|| eventItem.State == SafeEventState.Unavailable)
			{
				return;
			}

			IsEarnScoresHandled = false;

			var willCount = eventItem.ScoreCount + earnedScoresCount;

			var missingCount = 0;

			// Example: ScoreCount 90, MaxScoreCount 100, earning 25 gives willCount 115, so
			// missingCount is 15, willCount becomes 100 and the positive delta is 10.
			if(willCount > eventDescription.MaxScoreCount)
			{
				missingCount = willCount - eventDescription.MaxScoreCount;
				willCount = eventDescription.MaxScoreCount;
			}

			var positiveDeltaWillCount = willCount - eventItem.ScoreCount;

			// At the cap the delta is 0. For example, at 100 earning 5 only adds 5 to
			// MissingScoreCount, and no score-earned reward is offered.
			if(positiveDeltaWillCount <= 0)
			{
				scoresEarnedRewardType = null;

				AsyncStorage2<SharedStorage>.Change(delegate(ref Storage storage) {
					storage.MissingScoreCount += missingCount;
				});

				return;
			}

			scoresEarnedRewardType = new RewardType();
			scoresEarnedRewardType.PlaceholderId = "SafeEventEarnedScores";
			scoresEarnedRewardType.Items.Add(new ScoresEarnedRewardItem(positiveDeltaWillCount));
			if (missingCount > 0)
				scoresEarnedRewardType.Items.Add(new ScoresMissedRewardItem(missingCount));

			// The items' Apply methods do nothing, so applying here only runs the reward pipeline.
			// The new count is persisted by the storage change below.
			scoresEarnedRewardType = scoresEarnedRewardType.BuildForApplying();
			scoresEarnedRewardType.TryApply();

			AsyncStorage2<SharedStorage>.Change(delegate (ref Storage storage) {
				storage.ScoreCount = willCount;
				storage.MissingScoreCount += missingCount;
			});
		}

		/// <summary>
		/// Both flags start false, so Loading, Disabled and Unavailable states leave no info reward
		/// to show.
		/// </summary>
		private void FillState(bool animated)
		{
			canShowInfo = false;
			canShowInfoPurchasable = false;

			var eventItem = GetItem(false);

			// eventItem was taken before this call, so the checks below use the score count from
			// before these scores were applied.
			if (pendingScores > 0 && eventItem.State != SafeEventState.Loading)
				ProcessPendingScores();

			if (eventItem.State == SafeEventState.Unavailable)
			{
				// Resetting both watched flags while the event is Unavailable makes both info
				// screens show again once it becomes available.
				if (eventItem.IsWatched || eventItem.IsPurchasableInfoWatched)
				{
					AsyncStorage2<SharedStorage>.Change(delegate (ref Storage storage)
					{
						storage.IsWatched = false;
						storage.IsPurchasableInfoWatched = false;
					});
				}
			}
			else if (eventItem.State != SafeEventState.Loading && eventItem.State != SafeEventState.Disabled)
			{
				canShowInfo = !eventItem.IsWatched;
				// The purchasable info is offered only after the score threshold has been reached
				// and that screen has not been watched yet.
				canShowInfoPurchasable = !eventItem.IsPurchasableInfoWatched && eventItem.ScoreCount >= eventDescription.PurchasableSinceScoreCount;
			}

			switch(eventItem.State)
			{
				case SafeEventState.Purchased:
				case SafeEventState.Canceled:
				case SafeEventState.Error:
					hasUnconsumedPurchase = true;
					break;
				default:
					hasUnconsumedPurchase = false;
					break;
			}

			Changed?.Notify();
		}

		/// <summary>
		/// Clears progress and records the purchase with the current time in storage first, then
		/// consumes the store item so its Purchased state is released.
		/// </summary>
		private void OnPurchaseApplied()
		{
			AsyncStorage2<SharedStorage>.Change(delegate(ref Storage storage) {
				storage.IsPurchasableInfoWatched = false;
				storage.ScoreCount = 0;
				storage.MissingScoreCount = 0;
				storage.Purchases.Add(new StorageRawPurchase(TimeManager.Instance.Now, eventDescription.StoreValueness));
			});

			var item = InAppPurchaseManager.Instance.GetItem(eventDescription.StoreId);
			item?.Consume();
		}

		/// <summary>
		/// A failed or canceled purchase only releases the store item, and the score progress is
		/// kept.
		/// </summary>
		private void OnFailedPurchaseApplied()
		{
			var item = InAppPurchaseManager.Instance.GetItem(eventDescription.StoreId);
			item?.Consume();
		}

		private void OnEventInfoWatched()
		{
			// The guard avoids a storage write when the flag is already set.
			if (!SharedStorage.Instance.Get<Storage>().IsWatched)
			{
				AsyncStorage2<SharedStorage>.Change(delegate (ref Storage storage)
				{
					storage.IsWatched = true;
				});
			}
		}

		private void OnEventPurchasableInfoWatched()
		{
			if (!SharedStorage.Instance.Get<Storage>().IsPurchasableInfoWatched)
			{
				AsyncStorage2<SharedStorage>.Change(delegate (ref Storage storage)
				{
					storage.IsPurchasableInfoWatched = true;
				});
			}
		}

		private void OnAvailabilityChanged(string id) => fillStateHelper.ModelChanged();
		private void OnConditionsManagerConditionChanged(Type conditionType) => fillStateHelper.ModelChanged();

		/// <summary>
		/// Answers only a null consumer type or SafeEventConsumerId. The flag is cleared before the
		/// state is read, so if the state has moved on, nothing is returned until FillState sets
		/// the flag again.
		/// </summary>
		private bool TryConsumeConcurrentReward(Type rewardConsumerIdType, out Reward reward)
		{
			if (hasUnconsumedPurchase)
			{
				if (rewardConsumerIdType == null || rewardConsumerIdType == typeof(SafeEventConsumerId))
				{
					hasUnconsumedPurchase = false;

					var eventItem = GetItem(false);
					switch (eventItem?.State)
					{
						case SafeEventState.Purchased:
							reward = new PurchaseSuccessRewardImpl(this, eventItem);
							return true;

						case SafeEventState.Error:
							reward = new PurchaseErrorRewardImpl(this);
							return true;

						case SafeEventState.Canceled:
							reward = new PurchaseCanceledRewardImpl(this);
							return true;
					}
				}
			}

			reward = null;
			return false;
		}

		/// <summary>
		/// Priority order: general info, then purchasable info, then the score-earned notice, then
		/// a pending purchase result. For example, with a null consumer type and canShowInfo true,
		/// the info reward comes back even while a purchase result is waiting.
		/// </summary>
		Reward IRewardsProvider.ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
		{
			if (rewardConsumerIdType == null || rewardConsumerIdType == typeof(SafeEventConsumerId))
			{
				if (canShowInfo)
					return new EventInfoRewardImpl(this);
				else if (canShowInfoPurchasable)
					return new EvenPurchasableInfoRewardImpl(this);
			}

			// The score-earned notice goes only to the exact SafeEventScoresEarnedConsumerId type,
			// never to a null consumer type.
			if (scoresEarnedRewardType != null && rewardConsumerIdType == typeof(SafeEventScoresEarnedConsumerId))
			{
				var rawReward = scoresEarnedRewardType;
				scoresEarnedRewardType = null;

				return new ScoresEarnedRewardImpl(rawReward);
			}

			if (TryConsumeConcurrentReward(rewardConsumerIdType, out var reward))
				return reward;

			return null;
		}

		/// <summary>
		/// A purchase result can only accompany an active info reward from this manager. Any other
		/// active reward gets null.
		/// </summary>
		Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward)
		{
			if (activeReward is EventInfoRewardImpl || activeReward is EvenPurchasableInfoRewardImpl)
			{
				if (TryConsumeConcurrentReward(rewardConsumerIdType, out var reward))
					return reward;
			}

			return null;
		}

		/// <summary>
		/// Has no reward type. Applying it marks the purchasable info as watched.
		/// </summary>
		private class EvenPurchasableInfoRewardImpl : Reward
		{
			private readonly SafeEventManager manager;

			public EvenPurchasableInfoRewardImpl(SafeEventManager manager) : base(null)
			{
				this.manager = manager;
			}

			protected override void OnApplied() => manager.OnEventPurchasableInfoWatched();

			public override Fragment CreatePresenter()
			{
				// The fragment path comes from the static Instance, not from the manager field.
				var presenter = SafeEventManager.Instance.environment.GetEventPurchasableInfoFragmentPath().LoadOrDefault<Fragment>();
				var component = presenter.Components.Get<SafeEventComponent>();
				if (component != null)
					component.IsWatchedByPlayer = false;

				return presenter;
			}
		}

		private class EventInfoRewardImpl : Reward
		{
			private readonly SafeEventManager manager;

			public EventInfoRewardImpl(SafeEventManager manager) : base(null)
			{
				this.manager = manager;
			}

			protected override void OnApplied() => manager.OnEventInfoWatched();

			public override Fragment CreatePresenter()
			{
				var presenter = SafeEventManager.Instance.environment.GetEventInfoFragmentPath().LoadOrDefault<Fragment>();
				var component = presenter.Components.Get<SafeEventComponent>();
				if (component != null)
					component.IsWatchedByPlayer = false;

				return presenter;
			}
		}

		/// <summary>
		/// Applying it only consumes the store item, in the same way as the error result.
		/// </summary>
		private class PurchaseCanceledRewardImpl : Reward
		{
			private readonly SafeEventManager manager;

			public PurchaseCanceledRewardImpl(SafeEventManager manager) : base(null)
			{
				this.manager = manager;
			}

			protected override void OnApplied() => manager.OnFailedPurchaseApplied();

			public override Fragment CreatePresenter()
			{
				return SafeEventManager.Instance.environment.GetPurchaseCanceledFragmentPath().LoadOrDefault<Fragment>();
			}
		}

		private class PurchaseErrorRewardImpl : Reward
		{
			private readonly SafeEventManager manager;

			public PurchaseErrorRewardImpl(SafeEventManager manager) : base(null)
			{
				this.manager = manager;
			}

			protected override void OnApplied() => manager.OnFailedPurchaseApplied();

			public override Fragment CreatePresenter()
			{
				return SafeEventManager.Instance.environment.GetPurchaseErrorFragmentPath().LoadOrDefault<Fragment>();
			}
		}

		private class PurchaseSuccessRewardImpl : Reward
		{
			private readonly SafeEventManager manager;

			/// <summary>
			/// The base reward is the snapshot's RewardType, so the player receives
			/// PurchasingReward plus the item for the score count at the time the reward is
			/// consumed.
			/// </summary>
			public PurchaseSuccessRewardImpl(SafeEventManager manager, SafeEventItem item) : base(item.RewardType)
			{
				this.manager = manager;
			}

			protected override void OnApplied() => manager.OnPurchaseApplied();

			public override Fragment CreatePresenter()
			{
				return SafeEventManager.Instance.environment.GetPurchaseSuccessFragmentPath().LoadOrDefault<Fragment>();
			}
		}

		public class SafeEventScoresEarnedConsumerId : IRewardConsumerId { }

		/// <summary>
		/// OnApplied is empty because ProcessPendingScores has already applied the reward and saved
		/// the scores.
		/// </summary>
		private class ScoresEarnedRewardImpl : Reward
		{
			public ScoresEarnedRewardImpl(RewardType rewardType) : base(rewardType)
			{
			}

			protected override void OnApplied()
			{
			}

			public override Fragment CreatePresenter()
			{
				return SafeEventManager.Instance.environment.GetEarnScoresFragmentPath().LoadOrDefault<Fragment>();
			}
		}

		public class SafeEventConsumerId : IRewardConsumerId { }

		/// <summary>
		/// An item that is only displayed. Fill writes the earned count to every suggested number
		/// acceptor, and Apply changes nothing.
		/// </summary>
		private class ScoresEarnedRewardItem : IRewardItem, IListEntity
		{
			private int count;

			[SuppressMessage("Style", "IDE1006:Стили именования", Justification = "Это не наш код, но нам надо реализовать его")]
			string IListEntity.EntityId => null;

			public ScoresEarnedRewardItem(int count)
			{
				this.count = count;
			}

			string IRewardItem.GetModeMarkerId()
			{
				return "SafeEventScoresEarned";
			}

			void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors != null)
				{
					foreach (var numberAcceptor in suggestedNumberAcceptors)
						numberAcceptor.Number = count;
				}
			}

			void IRewardItem.Apply()
			{
			}


			[SuppressMessage("Style", "IDE1006:Стили именования", Justification = "Это не наш код, но нам надо реализовать его")]
			EntityType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred) => EntityType.None;

			IRewardItem IRewardItem.BuildForApplying()
			{
				return this;
			}

			/// <summary>
			/// Merging adds the counts together. For example, items of 10 and 5 become one item of
			/// 15.
			/// </summary>
			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				if (another is ScoresEarnedRewardItem anotherScoresEarned)
				{
					count += anotherScoresEarned.count;
					return true;
				}

				return false;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}

		/// <summary>
		/// Works the same way as ScoresEarnedRewardItem, but carries the overflow count that went
		/// past MaxScoreCount.
		/// </summary>
		private class ScoresMissedRewardItem : IRewardItem, IListEntity
		{
			private int count;

			[SuppressMessage("Style", "IDE1006:Стили именования", Justification = "Это не наш код, но нам надо реализовать его")]
			string IListEntity.EntityId => null;

			public ScoresMissedRewardItem(int count)
			{
				this.count = count;
			}

			string IRewardItem.GetModeMarkerId()
			{
				return "SafeEventScoresMissed";
			}


			void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors != null)
				{
					foreach (var numberAcceptor in suggestedNumberAcceptors)
						numberAcceptor.Number = count;
				}
			}

			void IRewardItem.Apply()
			{
			}


			[SuppressMessage("Style", "IDE1006:Стили именования", Justification = "Это не наш код, но нам надо реализовать его")]
			EntityType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred) => EntityType.None;

			IRewardItem IRewardItem.BuildForApplying()
			{
				return this;
			}

			/// <summary>
			/// Merges only with another missed-scores item, by adding its count, and returns false
			/// for any other item type.
			/// </summary>
			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				if (another is ScoresMissedRewardItem anotherScoresMissed)
				{
					count += anotherScoresMissed.count;
					return true;
				}

				return false;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}
	}
}
