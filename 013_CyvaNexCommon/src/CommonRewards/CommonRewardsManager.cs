/*
 * Singleton that loads the common rewards description once on Activate and answers lookups by
 * reward id. Activate throws if called twice, and FindReward has to come after Activate because it
 * reads the loaded description.
 */
using Lime;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core2.Common.RewardSystem;
using Log = Cyvinix.Core1.Common.Log;

namespace CyvaNex.Common.CommonRewards
{
    public class CommonRewardsManager
    {
        public static CommonRewardsManager Instance { get; private set; }

        private readonly string descriptionPath;

        private CommonRewardsDescription commonRewardsDescription;

        
        private CommonRewardsManager(string descriptionPath)
        {
            this.descriptionPath = descriptionPath;
        }

        /// <summary>
        /// An unknown id logs a warning and returns null, so callers must handle a missing reward.
        /// </summary>
        public RewardType FindReward(string rewardId)
        {
            if(commonRewardsDescription.Rewards.TryGetValue(rewardId, out var description))
            {
                return description;
            }

            Log.Instance.Warning("Try to find missing common reward '" + rewardId + "'");
            return null;
        }

        private void Initialize()
        {
            // Fetched synchronously through the asset manager with the OnlyInBackground preload
            // type.
            commonRewardsDescription = AssetsManager.Instance.GetSimpleSync<CommonRewardsDescription>(descriptionPath, AssetsManager.PreloadAssetsType.OnlyInBackground).Value;
        }

        public static void Activate(string descriptionPath)
        {
            if(Instance != null)
            {
                throw new System.InvalidOperationException("CommonRewardsManager already activated");
            }

            Instance = new CommonRewardsManager(descriptionPath);
            Instance.Initialize();
        }
    }
}
