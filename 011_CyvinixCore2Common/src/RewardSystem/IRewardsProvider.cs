/*
 * Contracts for reward lookup: a proxy that yields a destination fragment, and a provider that
 * returns a reward for a consumer Id type, a set of consumer Ids and a presenter activity type.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Cyvinix.Core2.Common.RewardSystem
{
	public interface IIsPutInPresenterProxy
	{
		ActivitiesSystem.Fragment GetDestFragment();
	}

	public interface IRewardsProvider
	{
		/// <param name="rewardConsumerIdType">Consumer type</param>
		/// <param name="rewardConsumerIds">Consumer Ids</param>
		/// <param name="activityType">Presenter</param>
		/// <returns>Reward</returns>
		Reward ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType);

		/// <summary>
		/// Takes the same inputs as ConsumeReward, plus the reward that is already active.
		/// </summary>
		Reward ConsumeConcurrentReward(
			Type rewardConsumerIdType,
			IEnumerable<IRewardConsumerId> rewardConsumerIds,
			Type activityType,
			Reward activeReward);
	}
}
