using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;

namespace CyvaNex.Common.MaintainInfo
{
	public partial class MaintainInfoManager
	{
		/// <summary>
		/// The flag is read again on every provider change; the conditions subscription is the one
		/// ConsumeReward checks.
		/// </summary>
		private void Initialize()
		{
			maintainFlagProvider.Changed.Subscribe(ref maintainFlagProviderSubscription, null, fillStateHelper.ModelChangedForSubscription);
			fillStateHelper.Start();
			UnderMaintenanceConditions.Subscribe(out underMaintenanceConditionsSubscription, Changed.Notify);
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
		}
	}
}
