/*
 * A contract for a component that receives its RewardType through ProvideType.
 */
using JetBrains.Annotations;
using Lime;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Cyvinix.Core2.Common.RewardSystem
{
	public interface IRewardComponent
	{
		void ProvideType(RewardType rewardType);
	}
}
