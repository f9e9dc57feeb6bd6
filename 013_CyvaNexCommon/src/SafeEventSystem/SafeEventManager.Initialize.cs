/*
 * Reads the safe event description and announces its store data. It then ties the event's
 * availability, the in-app purchase manager, the event's own store item, the shared storage and
 * the common score transition to refills. Finally it registers the manager as a reward provider
 * and starts the fill helper.
 */
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;
using CyvaNex.Common.InAppPurchase;
using Lime;

namespace CyvaNex.Common.SafeEventSystem
{
	public partial class SafeEventManager
	{
		/// <summary>
		/// The description is read into the existing instance, and its store data is announced
		/// through StoreDataChanged once it is known.
		/// </summary>
		private void Initialize()
		{
			Node.Load(safeEventDescriptionPath, eventDescription);
			StoreDataChanged.Notify();
			eventDescription.AvailabilityConditions.Subscribe(out availabilitySubscription, fillStateHelper.ModelChangedForSubscription);
			InAppPurchaseManager.Instance.Changed.Subscribe(ref inAppManagerStateSubscription, null, fillStateHelper.ModelChangedForSubscription);
			// Only changes to the item whose id is the description's StoreId reach
			// OnAvailabilityChanged. That id is read here, so the description must already be
			// loaded.
			InAppPurchaseManager.Instance.ItemChanged.Subscribe(ref inAppItemSubscription, null, eventDescription.StoreId, OnAvailabilityChanged);
			SharedStorage.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), OnConditionsManagerConditionChanged);
			commonTransitionSubscription = TransitionalNumberManager.Instance.Subscribe(CommonScoresTransition, fillStateHelper.ModelChangedForSubscription);
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
			fillStateHelper.Start();
		}
	}
}
