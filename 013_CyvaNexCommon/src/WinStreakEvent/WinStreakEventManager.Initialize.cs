/*
 * Loads the win streak description, then links its availability conditions, its level transition
 * and the stored data to refills. It registers the manager as a reward provider and starts the
 * fill helper last.
 */
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;
using Lime;

namespace CyvaNex.Common.WinStreakEvent
{
	public partial class WinStreakEventManager
	{
		/// <summary>
		/// Availability, the stored level and the level transition all refill the state.
		/// </summary>
		void Initialize()
		{
			description = Node.Load<WinStreakEventDescription>(descriptionPath);
			description.AvailabilityConditions.Subscribe(out availabilitySubscription, fillStateHelper.ModelChangedForSubscription);
			// The transition id comes from the loaded description, so this line must follow the
			// load.
			levelCommonTransitionSubscription = TransitionalNumberManager.Instance.Subscribe(description.LevelCommonTransitionId, fillStateHelper.ModelChangedForSubscription);
			AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), OnStorageChanged);
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
			fillStateHelper.Start();
		}
	}
}
