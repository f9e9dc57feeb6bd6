/*
 * Loads the rate-us description from descriptionPath and routes every source that can change the
 * popup state into the fill helper. It then registers the manager as a reward provider and starts
 * filling.
 */
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;

namespace CyvaNex.Common.RateUs
{
    public partial class RateUsManager
    {
        /// <summary>
        /// The three condition subscriptions FillState reads are made here, so the description must
        /// set NativePopupConditions.
        /// </summary>
        private void Initialize()
        {
            // Node.Load returns the description object that the three condition subscriptions
            // below use, so the load has to come first.
            description = Node.Load<RateUsDescription>(descriptionPath);
            description.AvailabilityConditions.Subscribe(out availabilitySubscription, fillStateHelper.ModelChangedForSubscription);
            description.CustomPopupConditions.Subscribe(out customPopupSubscription, fillStateHelper.ModelChangedForSubscription);
            description.NativePopupConditions.Subscribe(out nativePopupSubscription, fillStateHelper.ModelChangedForSubscription);
            AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), OnStorageChanged);
            RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
            // Start comes last, so every subscription and the provider registration already exist
            // before the first fill.
            fillStateHelper.Start();
        }
    }
}
