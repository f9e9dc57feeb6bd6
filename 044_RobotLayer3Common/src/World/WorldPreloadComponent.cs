/*
 * Keeps the current world asset loading in the background while the owner is built and in game. It
 * does this by holding an AssetsManager subscription for WorldManager's loading descriptor. Start
 * and stop go through a FillStateHelper keyed on the build and in-game conditions.
 */
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.World;

namespace Robot.Layer3.Common.World
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Robot/")]
    [TangerineTooltip("Запускает фоновую предзагрузку мира\n\n" +
                      "Runs background preload of the world")]
    public class WorldPreloadComponent : CitronComponent<WorldPreloadComponent>
    {
        private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
        private ISubscription subscription;

        public WorldPreloadComponent()
        {
            fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(true, false,
                null, OnStart, OnStop);
        }

        protected override void OnBuilt()
        {
            base.OnBuilt();
            // Reports the built condition to the helper. Preloading starts only when the helper's
            // conditions allow it.
            fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
        }

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();
            // Entering the game reports the in-game condition. Leaving it, or losing the owner,
            // withdraws that condition.
            if (Owner?.IsInGame(false) == true)
            {
                fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
            }
            else
            {
                fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
            }
        }

        private void OnStart()
        {
            // The descriptor is read at start time, so a world path change that comes later is not
            // picked up until the next start.
            AssetsManager.Instance.Subscribe(ref subscription, WorldManager.Instance.GetWorldLoadingDescriptor());
        }

        private void OnStop()
        {
            subscription.Unsubscribe();
            // Cleared so the next start creates a new subscription through the ref parameter.
            subscription = null;
        }
    }
}
