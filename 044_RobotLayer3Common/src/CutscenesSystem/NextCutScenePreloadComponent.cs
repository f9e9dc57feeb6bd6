/*
 * Keeps the next cutscene asset loading in the background while the owning node is in game. A
 * fill-state helper combines the built and in-game conditions and calls OnStart and OnStop.
 * OnStart subscribes to the next cutscene's descriptor in AssetsManager, and OnStop releases that
 * subscription.
 */
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Robot.Layer3.Common.CutscenesSystem
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Robot/")]
	[TangerineTooltip("Запускает фоновую предзагрузку следующей катсцены\n\nRuns background preloading of the next cutscene")]
	public class NextCutScenePreloadComponent : CitronComponent<NextCutScenePreloadComponent>
	{
		private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
		private ISubscription subscription;

		public NextCutScenePreloadComponent()
		{
			// OnStart and OnStop run as the helper's conditions are started and stopped by OnBuilt
			// and OnInGameOwnerChanged.
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(true, false, null, OnStart, OnStop);
		}


		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			
			if (Owner?.IsInGame() == true)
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
			// With no next cutscene, nothing is subscribed, and OnStop then only clears a null
			// field.
			var loadingDescriptor = CutScenesManager.Instance.GetNextCutSceneLoadingDescriptor(false);

			if (loadingDescriptor == null)
			{
				return;
			}

			// Passing the field by reference lets the manager store the subscription there for
			// OnStop to release.
			AssetsManager.Instance.Subscribe(ref subscription, loadingDescriptor);
		}

		private void OnStop()
		{
			// The field is cleared after unsubscribing, so a later OnStart can subscribe again.
			subscription?.Unsubscribe();
			subscription = null;
		}
	}
}
