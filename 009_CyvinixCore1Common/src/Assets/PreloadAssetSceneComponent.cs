/*
 * Component that keeps a scene subscribed in AssetsManager while the component is built and its
 * owner is in game. Two hierarchy states feed a fill-state helper whose start and stop callbacks
 * create and drop the subscription, using the serialized path, cache policy and preload mode.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Assets
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Assets/")]
	[TangerineTooltip("Компонент для презагрузки сцены в фоне, пока этот компонент находится в иераррхии\n" +
		"A component for preloading a scene in the background while this component is in the hierarchy")]
	public class PreloadAssetSceneComponent : CitronComponent<PreloadAssetSceneComponent>, IPropertyLocker
	{
		private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
		private ISubscription subscription;
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		[TangerineTooltip("Путь до сцены, которую грузить в фоне\n" +
			"The path to the scene to load in the background")]
		public string ScenePath { get; [Obsolete("Yuzu Only")] set; } = "";
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Как сцена будет использоваться. Если как Mutable, то лучше\n" +
			"выбрать Immutable. А если всегда одна и та же,\n" +
			"то лучше Singleton.\n" +
			"How the scene will be used. If it's Mutable, then it's better \n" +
			"to choose Immutable. And if it's always the same, \n" +
			"then Singleton is better.")]
		public AssetsManager.CachePolicy CachePolicy { get; [Obsolete("Yuzu Only")] set; } = AssetsManager.CachePolicy.Immutable;
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Загружать ли нужные сцене ассеты вместе с ней\n" +
			"Whether to load the necessary scene assets with it")]
		public AssetsManager.PreloadAssetsType PreloadAssetsType { get; [Obsolete("Yuzu Only")] set; } = AssetsManager.PreloadAssetsType.OnlyInBackground;
		/// <summary>
		/// Locks the three serialized properties only for external edits; non-external edits are
		/// left open.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (!isExternal)
			{
				return false;
			}
			switch (propertyName)
			{
				case nameof(ScenePath):
				case nameof(CachePolicy):
				case nameof(PreloadAssetsType):
					return true;
				default:
					return false;
			}
		}

		public PreloadAssetSceneComponent()
		{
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
			// A null owner counts as not in game and stops the helper's OnInGame state.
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
			// A fresh descriptor is built on every start; under Immutable or Singleton it equals
			// earlier ones by path and shares their cache entry, while Mutable and WeakSingleton
			// compare by reference and get a new entry each time.
			AssetsManager.Instance.Subscribe(ref subscription, new AssetsManager.LoadingDescriptor(ScenePath, CachePolicy, PreloadAssetsType), null);
		}

		private void OnStop()
		{
			// Clearing the field lets the next OnStart create a new subscription instead of
			// reusing the released one.
			subscription?.Unsubscribe();
			subscription = null;
		}
	}
}
