/*
 * Keeps the assets of the cutscene that CutScenesManager names as the potential cutscene
 * subscribed in AssetsManager, so they can load in the background. A FillStateHelper starts the
 * component from OnBuilt and when the owner is in game. On start it subscribes to the manager's
 * Changed, which reruns FillState. When the owner leaves the game it is stopped, and OnStop drops
 * both subscriptions.
 */
using System.Runtime.CompilerServices;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;


namespace Robot.Layer3.Common.CutscenesSystem
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Robot/")]
	[TangerineTooltip("Запускает фоновую предзагрузку потенциальной катсцены\n\nRuns background preloading of the potential cutscene")]
	public class PotentialCutScenePreloadComponent : CitronComponent<PotentialCutScenePreloadComponent>
	{
		private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;

		private ISubscription cutScenesManagerChangedSubscription;

		/// <summary>
		/// Paired with activeAssetsSubscription: the descriptor whose assets are currently
		/// subscribed, or null.
		/// </summary>
		private AssetsManager.LoadingDescriptor activeLoadingDescriptor;
		private ISubscription activeAssetsSubscription;
			
		public PotentialCutScenePreloadComponent()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(
				true,
				false,
				onFillState: FillState,
				onStartState: OnStart,
				onCleanState: OnStop
			);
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
				return;
			}
			
			fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
		}

		private void OnStart()
		{
			CutScenesManager.Instance.Changed.Subscribe(ref cutScenesManagerChangedSubscription,
				fillStateHelper.ModelChangedForSubscription);
		}

		private void OnStop()
		{
			activeAssetsSubscription?.Unsubscribe();
			activeAssetsSubscription = null;
			// Cleared so that the first FillState after a restart subscribes again.
			activeLoadingDescriptor = null;
			
			cutScenesManagerChangedSubscription?.Unsubscribe();
			cutScenesManagerChangedSubscription = null;
		}

		private void FillState(bool animated)
		{
			AssetsManager.LoadingDescriptor potentialCutSceneLoadingDescriptor =
				CutScenesManager.Instance.GetPotentialCutSceneLoadingDescriptor();

			//Поверхностное сравнение того, что список assetов на загрузку еще не изменился.

			if (activeLoadingDescriptor != null && 
			    potentialCutSceneLoadingDescriptor != activeLoadingDescriptor)
			{
				activeAssetsSubscription?.Unsubscribe();
				activeAssetsSubscription = null;
				activeLoadingDescriptor = null;
			}

			// Null means there is nothing to preload; the same object means it is already
			// subscribed.
			if (potentialCutSceneLoadingDescriptor == null ||
			    potentialCutSceneLoadingDescriptor == activeLoadingDescriptor)
				return;

			activeLoadingDescriptor = potentialCutSceneLoadingDescriptor;
			AssetsManager.Instance.Subscribe(
				ref activeAssetsSubscription, 
				potentialCutSceneLoadingDescriptor
			);
		}
	}
}
