/*
 * Condition that passes while RewardsManager reports active presenters and is evaluated again
 * whenever the manager's Changed helper notifies.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core2.Common.RewardSystem
{
  [TangerineMenuPath("Reward System/")]
  [TangerineTooltip("Нужен для проверки активности фрагмента в reward системе.\n\nIt is needed to check the activity of a fragment in the reward system.")]
  public class ConditionRewardHasPresenter : AvailabilityConditionBase
  {
    public override void Subscribe(
      out IConditionSubscription subscription,
      Action onChanged,
      IContextSeeker contextSeeker = null)
    {
      // The first delegate hooks onChanged to RewardsManager.Changed through the holder, and the
      // last releases that same holder subscription; the check leaves left time and increment null
      // and returns only the presenter test.
      new DelegatableNaiveConditionSubscription(out subscription, holder => RewardsManager.Instance.Changed.Subscribe(ref holder.Subscription, null, onChanged), (out TimeSpan? leftTime, out int? increment) =>
      {
        increment = new int?();
        leftTime = new TimeSpan?();
        return RewardsManager.Instance.HasActivePresenters();
      }, holder => holder.Subscription.Unsubscribe()).Start();
    }
  }
}
