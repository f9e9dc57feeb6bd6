/*
 * Base for rewards: the constructor prepares the reward type for applying, and Apply runs
 * OnApplying, the type's TryApply and OnApplied in that order.
 */
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Cyvinix.Core2.Common.RewardSystem
{
  public abstract class Reward
  {
    public readonly RewardType RewardType;
    private bool applied;

    /// <summary>
    /// A null type stays null, as with fragment-only rewards.
    /// </summary>
    public Reward(RewardType rewardType) => this.RewardType = rewardType?.BuildForApplying();

    public virtual bool IsPresenterImmediate => false;

    public void Apply()
    {
      // The flag is set before the steps run, so a repeated call, even one made during them,
      // returns here.
      if (applied)
        return;
      applied = true;
      this.OnApplying();
      this.RewardType?.TryApply();
      this.OnApplied();
    }

    protected abstract void OnApplied();

    public abstract Fragment CreatePresenter();

    public virtual void NotifyPresented()
    {
    }

    protected virtual void OnApplying()
    {
    }
  }
}
