/*
 * Runs in-game purchases one at a time through the reward system. TryStartPurchaseProcess queues a
 * request, and ProcessQueue starts the head only when no other element is having its conditions
 * checked, waiting to be consumed, or being applied. TryToStartPurchase checks the purchase
 * conditions; if they fail, it asks a failing condition to replenish and re-runs itself with the
 * condition the replenishment reports. Once the conditions hold, the element waits until the
 * RewardsManager calls ConsumeReward, which wraps it in an InGamePurchaseReward. Applying that
 * reward spends the conditions, raises the purchase events and reports success. Activate must be
 * called once to create the instance and register it as a provider.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Exception = System.Exception;

namespace CyvaNex.Common.InGamePurchaseSystem
{
	public partial class InGamePurchaseManager : IRewardsProvider
	{
		private readonly IEnvironment environment;
		/// <summary>
		/// Priority passed to RegisterProvider in Initialize.
		/// </summary>
		private readonly int rewardSystemPriority;
		
		/// <summary>
		/// Pending requests kept in FIFO order; ProcessQueue always takes index 0.
		/// </summary>
		private readonly List<PurchaseElement> queue = new List<PurchaseElement>();
		/// <summary>
		/// True while TryToStartPurchase is checking or replenishing conditions for the current
		/// head element, which stops ProcessQueue from starting another.
		/// </summary>
		private bool processingActive;
		
		/// <summary>
		/// Element whose conditions passed and which waits for the rewards manager to pull it
		/// through ConsumeReward.
		/// </summary>
		private PurchaseElement forRewardConsumingPurchase;
		/// <summary>
		/// Element already handed out as a reward and not yet applied; cleared by
		/// TryFreeActiveRewardConsumingPurchase.
		/// </summary>
		private PurchaseElement activeRewardingConsumingPurchase;

		public static InGamePurchaseManager Instance { get; private set; }

		private InGamePurchaseManager(IEnvironment environment, int rewardSystemPriority)
		{
			this.environment = environment;
			this.rewardSystemPriority = rewardSystemPriority;
		}

		/// <summary>
		/// When the rewards manager reports that consuming with InGamePurchaseConsumerId is not
		/// possible, onDone gets a failure and nothing is queued. onDone may run before this method
		/// returns.
		/// </summary>
		public void TryStartPurchaseProcess(
			IInGamePurchaseType purchaseType,
			IContextSeeker contextSeeker,
			Action<(bool success, IInGamePurchaseType purchaseType)> onDone)
		{
			if (!RewardsManager.Instance.IsConsumingPotentiallyPossible(
				    typeof(InGamePurchaseConsumerId), null))
			{
				onDone?.Invoke((success: false, purchaseType));
				
				return;
			}

			queue.Add(new PurchaseElement(purchaseType, contextSeeker, onDone));
			ProcessQueue();
		}

		private void Initialize()
		{
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
		}

		private void ProcessQueue()
		{
			// These four checks keep one element at a time across the three stages: condition
			// checking, waiting for consumption, and applying.
			if (processingActive ||
				queue.Count == 0 ||
				forRewardConsumingPurchase != null ||
				activeRewardingConsumingPurchase != null)
			{
				return;
			}
			
			processingActive = true;

			PurchaseElement processingPurchaseElement = queue[0];
			// The element is removed before it starts, so a re-entrant ProcessQueue from the
			// callbacks cannot pick it again.
			queue.RemoveAt(0);
			
			TryToStartPurchase(processingPurchaseElement, null);
		}

		/// <summary>
		/// lastReplenishedCondition is null on the first attempt. On retries it is the condition
		/// the replenishment callback reported, and it is passed back into the next
		/// ReplenishmentContext.
		/// </summary>
		private void TryToStartPurchase(
			PurchaseElement processingPurchaseElement,
			AvailabilityConditionBase lastReplenishedCondition)
		{
			if (processingPurchaseElement.PurchaseType.PurchaseConditions.CheckImmediately(
				    processingPurchaseElement.ContextSeeker))
			{
				// Checking ends here, but the queue stays blocked through
				// forRewardConsumingPurchase until the reward is consumed and applied.
				processingActive = false;
				forRewardConsumingPurchase = processingPurchaseElement;
				
				return;
			}

			// The subscription is taken only to get per-condition access, so its change callback
			// is empty; the finally block always unsubscribes.
			processingPurchaseElement.PurchaseType.PurchaseConditions.Subscribe(
				out IConditionsSubscription conditionsSubscription,
				() => {},
				processingPurchaseElement.ContextSeeker);

			try
			{
				IConditionSubscription conditionSubscription = conditionsSubscription.GetAnyFailedCondition();

				if (conditionSubscription == null)
				{
					// CheckImmediately just reported failure, so at least one failing condition is
					// expected here.
					throw new Exception("Inconsistent data");
				}

				// A null lastCondition in the callback abandons the purchase; a non-null one
				// restarts the whole check. A true return from TrySpend reports failure at once,
				// while false leaves the outcome to the callback.
				if (conditionSubscription.TrySpend(new ReplenishmentContext(
					    true,
					    lastCondition =>
					    {
						    if (lastCondition == null)
						    {
							    processingActive = false;
							    // The queue is resumed before onDone runs, so the next request may
							    // already be started when the caller hears of this failure.
							    ProcessQueue();
							    processingPurchaseElement.OnDone?.Invoke((
								    success: false,
								    processingPurchaseElement.PurchaseType));
						    }
						    else
						    {
							    TryToStartPurchase(processingPurchaseElement, lastCondition);
						    }
					    },
					    lastReplenishedCondition)))
				{
					processingActive = false;
					ProcessQueue();
					
					processingPurchaseElement.OnDone?.Invoke((
						success: false,
						processingPurchaseElement.PurchaseType));
				}
			}
			finally
			{
				conditionsSubscription.Unsubscribe();
			}
		}
		
		/// <summary>
		/// The provider answers only requests with a null consumer-id type or
		/// InGamePurchaseConsumerId. It re-checks the conditions, because they may have changed
		/// while the element waited.
		/// </summary>
		Reward IRewardsProvider.ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
		{
			if (rewardConsumerIdType != null && rewardConsumerIdType != typeof(InGamePurchaseConsumerId))
			{
				return null;
			}

			if (forRewardConsumingPurchase == null)
			{
				return null;
			}
			
			activeRewardingConsumingPurchase = forRewardConsumingPurchase;
			forRewardConsumingPurchase = null;

			if (!activeRewardingConsumingPurchase.PurchaseType.PurchaseConditions.CheckImmediately(
				    activeRewardingConsumingPurchase.ContextSeeker))
			{
				// Clearing the active slot first lets ProcessQueue run, and the element rejoins at
				// the tail, behind any requests queued meanwhile.
				PurchaseElement element = activeRewardingConsumingPurchase;
				activeRewardingConsumingPurchase = null;
				//try to purchase once more
				TryStartPurchaseProcess(element.PurchaseType, element.ContextSeeker, element.OnDone);

				return null;
			}
			
			return new InGamePurchaseReward(this, activeRewardingConsumingPurchase);
		}
		
		/// <summary>
		/// OnPurchasing is raised only while this element is still the active one.
		/// </summary>
		private void TryBeforeActivatingRewardConsumingPurchase(PurchaseElement byPurchaseElement)
		{
			if (!ReferenceEquals(activeRewardingConsumingPurchase, byPurchaseElement))
			{
				return;
			}

			byPurchaseElement.PurchaseType.EventsConsumer?.OnPurchasing(byPurchaseElement.PurchaseType);
		}

		/// <summary>
		/// The active slot is freed and the queue resumed before success is reported, followed by
		/// OnPurchased. A stale element does nothing.
		/// </summary>
		private void TryFreeActiveRewardConsumingPurchase(PurchaseElement byPurchaseElement)
		{
			if (!ReferenceEquals(activeRewardingConsumingPurchase, byPurchaseElement))
			{
				return;
			}
			
			activeRewardingConsumingPurchase = null;
			ProcessQueue();

			byPurchaseElement.OnDone?.Invoke((success: true, byPurchaseElement.PurchaseType));
			byPurchaseElement.PurchaseType.EventsConsumer?.OnPurchased(byPurchaseElement.PurchaseType);
		}

		Reward IRewardsProvider.ConsumeConcurrentReward(
			Type rewardConsumerIdType,
			IEnumerable<IRewardConsumerId> rewardConsumerIds,
			Type activityType,
			Reward activeReward)
		{
			// This provider never supplies concurrent rewards.
			return null;
		}

		public static void Activate(IEnvironment environment, int rewardSystemPriority)
		{
			// A second activation throws instead of replacing the instance.
			if (Instance != null)
			{
				throw new InvalidOperationException("InGamePurchaseManager already activated");
			}

			Instance = new InGamePurchaseManager(environment, rewardSystemPriority);
			Instance.Initialize();
		}
		
		/// <summary>
		/// One purchase request. The manager compares elements by reference, so each request is a
		/// distinct instance even when its purchase type repeats.
		/// </summary>
		private class PurchaseElement
		{
			public readonly IInGamePurchaseType PurchaseType;
			public readonly IContextSeeker ContextSeeker;
			public readonly Action<(bool success, IInGamePurchaseType purchaseType)> OnDone;

			public PurchaseElement(IInGamePurchaseType purchaseType, IContextSeeker contextSeeker, Action<(bool success, IInGamePurchaseType purchaseType)> onDone)
			{
				PurchaseType = purchaseType;
				ContextSeeker = contextSeeker;
				OnDone = onDone;
			}
		}
		
		private class InGamePurchaseReward : Reward
		{
			private readonly InGamePurchaseManager manager;
			private readonly PurchaseElement purchaseElement;

			/// <summary>
			/// The reward carries the purchase type's RewardType.
			/// </summary>
			public InGamePurchaseReward(InGamePurchaseManager manager, PurchaseElement purchaseElement) : base(purchaseElement.PurchaseType.RewardType)
			{
				this.manager = manager;
				this.purchaseElement = purchaseElement;
			}

			/// <summary>
			/// The order is: raise OnPurchasing, spend the conditions with an empty replenishment
			/// context, then free the manager slot and report success. ConsumeReward has already
			/// confirmed the conditions just before creating this reward.
			/// </summary>
			protected override void OnApplied()
			{
				manager.TryBeforeActivatingRewardConsumingPurchase(purchaseElement);
				
				if (!purchaseElement.PurchaseType.PurchaseConditions.TrySpendImmediately(
					    ReplenishmentContext.BuildEmpty(),
					    purchaseElement.ContextSeeker))
				{
					throw new Exception("Inconsistent data");
				}
				
				manager.TryFreeActiveRewardConsumingPurchase(purchaseElement);
			}

			public override Fragment CreatePresenter()
			{
				return purchaseElement.PurchaseType.RewardPresenterFragmentPath.LoadOrDefault<Fragment>();
			}
		}
		
		/// <summary>
		/// Marker type whose Type is the filter checked by ConsumeReward and by the possibility
		/// test in TryStartPurchaseProcess.
		/// </summary>
		public class InGamePurchaseConsumerId : IRewardConsumerId
		{
		}
	}
}
