/*
 * A reward consumer contract: an Id, a callback with the consumed reward, and a check against a
 * presenter fragment.
 */
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Cyvinix.Core2.Common.RewardSystem
{
	public interface IRewardConsumer
	{
		IRewardConsumerId Id { get; }
		void OnConsumed(Reward consumedReward);
		bool IsPutInPresenter(Fragment presenter);
	}
}
