using Cyvinix.Core1.Common.Store;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Solvelix.Common.Authorization;
using CyvaNex.Common.CloudSave;

namespace Cyvinix.Solvelix.Common.CloudSave
{
    public partial class SolvelixServerBoxesManager
    {
        /// <summary>
        /// Boxes are requested and parsed again when the save id, the applied boxes or the
        /// uploaded cloud save change.
        /// </summary>
        private void Initialize()
        {
            SolvelixAuthorization.Instance.Changed.Subscribe(ref authorizationSubscription, null, fillStateHelper.ModelChangedForSubscription);
            AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), HandleInitUserAuthorization);
            CloudSaveManager.Instance.Changed.Subscribe(ref cloudSubscription, null, fillStateHelper.ModelChangedForSubscription);
            RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
            fillStateHelper.Start();
        }
    }
}
