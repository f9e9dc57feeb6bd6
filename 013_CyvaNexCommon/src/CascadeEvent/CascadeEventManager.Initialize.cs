using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;
using Lime;

namespace CyvaNex.Common.CascadeEvent
{
	public partial class CascadeEventManager
	{
		/// <summary>
		/// Loads the description and follows its availability, its event index, the stored
		/// progress and both view transitions; any change fills the state again.
		/// </summary>
		private void Initialize()
		{
			description = Node.Load<CascadeEventDescription>(descriptionPath);
			description.AvailabilityConditions.Subscribe(out availabilitySubscription, fillStateHelper.ModelChangedForSubscription);
			description.IndexGenerator.Subscribe(out indexGeneratorSubscription, fillStateHelper.ModelChangedForSubscription, null);
			scoreCommonTransitionSubscription = TransitionalNumberManager.Instance.Subscribe(description.ScoresCommonTransitionId, fillStateHelper.ModelChangedForSubscription);
			stageCommonTransitionSubscription = TransitionalNumberManager.Instance.Subscribe(description.StageCommonTransitionId, fillStateHelper.ModelChangedForSubscription);
			AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), OnStorageChanged);
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
			fillStateHelper.Start();
		}
	}
}
