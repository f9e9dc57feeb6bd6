/*
 * Component that reads the last applied reward type stored under rewardTypeId in RewardsManager
 * and passes it to its reward component base through ProvideType. A FillStateHelper ties the steps
 * together: it is started on build, started or stopped as the owner enters or leaves the game, and
 * calls OnStart, OnStop and FillState. OnStart subscribes to changes for this id, each change asks
 * the helper to refill, and FillState does the lookup. Consumes chooses between the plain getter
 * and the consuming one.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.RewardSystem
{
  [TangerineRegisterComponent]
  [TangerineMenuPath("Reward System/")]
  [TangerineTooltip("[Art]\nПозволяет получить и отобразить запомненные последние награды, которые получал игрок\nAllows you to get and display the memorized last awards that the player received")]
  public class LastAppliedRewardComponent : RewardComponent<LastAppliedRewardComponent>
  {
    /// <summary>
    /// Receives the build and in-game signals and turns them into the start, clean and fill
    /// callbacks given in the constructor.
    /// </summary>
    private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
    private ISubscription subscription;
    private string rewardTypeIdValue;
    private bool enabled = true;
    private bool consumes = true;

    public LastAppliedRewardComponent() => this.fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(true, false, new FillStateHelper.OnFillState(this.FillState), new FillStateHelper.OnStartState(this.OnStart), new FillStateHelper.OnCleanState(this.OnStop));

    private void OnStart()
    {
      // The changed value is ignored; FillState reads the stored type again when the helper
      // refills.
      RewardsManager.Instance.LastAppliedRewardChanged.Subscribe(ref subscription, null, this.rewardTypeId, new System.Action<string>(_ => this.fillStateHelper.ModelChanged(null, false)));
    }

    private void OnStop()
    {
      // Nulling the field lets a later OnStart subscribe afresh through the ref parameter.
      this.subscription?.Unsubscribe();
      this.subscription = null;
    }

    private void FillState(bool animated)
    {
      // A disabled component leaves whatever type was provided earlier in place.
      if (!this.Enabled)
        return;
      RewardType lastAppliedRewardType = !this.consumes ? RewardsManager.Instance.GetLastAppliedRewardType(this.rewardTypeId) : RewardsManager.Instance.ConsumeLastAppliedRewardType(this.rewardTypeId);
      // Null means nothing is stored for this id, so no type is provided and the earlier state
      // stays.
      if (lastAppliedRewardType == null)
        return;
      ((IRewardComponent) this).ProvideType(lastAppliedRewardType);
    }

    protected override void OnBuilt()
    {
      base.OnBuilt();
      this.fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
    }

    protected override void OnInGameOwnerChanged()
    {
      base.OnInGameOwnerChanged();
      // A null owner counts as not in game and stops the helper.
      if (Owner?.IsInGame() == true)
        this.fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
      else
        this.fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
    }

    protected override void OnAnimated()
    {
      base.OnAnimated();
      // Asks the helper to refill, so FillState runs again with the current Enabled and Consumes
      // values.
      this.fillStateHelper.ModelChanged();
    }

    [YuzuMember]
    [TangerineStaticProperty]
    [TangerineTooltip("Идентификатор награды, которую искать в хранилище\nThe identifier of the reward to look for in the repository")]
    public string rewardTypeId
    {
      get => this.rewardTypeIdValue;
      [System.Obsolete("Yuzu Only")] set => this.rewardTypeIdValue = value;
    }

    [YuzuMember]
    [TangerineTooltip("Работает ли\nDoes it work")]
    public bool Enabled
    {
      get => this.enabled;
      [System.Obsolete("Yuzu Only")] set => this.SetAnimatedField(ref this.enabled, value);
    }

    [YuzuMember]
    [TangerineTooltip("Убирает ли найденный RewardType из хранилища\nWhether the found RewardType is removed from storage")]
    public bool Consumes
    {
      get => this.consumes;
      [System.Obsolete("Yuzu Only")] set => this.SetAnimatedField(ref this.consumes, value);
    }
  }
}
