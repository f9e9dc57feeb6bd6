/*
 * Adapts an optional callback into a reward consumer: it reports the id it was built with,
 * forwards each consumed reward to the callback, and declines every presenter.
 */
using System;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Cyvinix.Core2.Common.RewardSystem
{
  public class BasicRewardConsumer : IRewardConsumer
  {
    private readonly IRewardConsumerId id;
    private readonly Action<Reward> onConsumed;

       public BasicRewardConsumer(IRewardConsumerId id, Action<Reward> onConsumed = null)
    {
      this.id = id;
      this.onConsumed = onConsumed;
    }

    IRewardConsumerId IRewardConsumer.Id => this.id;

    void IRewardConsumer.OnConsumed(Reward consumedReward)
    {
      // A null callback makes consumption a no-op.
      this.onConsumed?.Invoke(consumedReward);
    }

    bool IRewardConsumer.IsPutInPresenter(Fragment presenter) => false;
  }
}
