/*
 * Reward without a reward type whose only effect is its presenter, either a fragment given
 * directly or one loaded from a path.
 */
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Cyvinix.Core2.Common.RewardSystem
{
  public class PresentFragmentReward : Reward
  {
    private readonly string fragmentPath;
    private readonly Fragment fragment;

    public PresentFragmentReward(string fragmentPath)
      : base(null)
    {
      this.fragmentPath = fragmentPath;
    }

    public PresentFragmentReward(Fragment fragment)
      : base(null)
    {
      this.fragment = fragment;
    }

    protected override void OnApplied()
    {
    }

    /// <summary>
    /// The direct fragment wins; with only a path, each call loads again through LoadOrDefault.
    /// </summary>
    public override Fragment CreatePresenter() => this.fragment ?? this.fragmentPath.LoadOrDefault<Fragment>();
  }
}
