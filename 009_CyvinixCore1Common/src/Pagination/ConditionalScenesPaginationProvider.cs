/*
 * Builds a page list from the scenes whose availability conditions currently hold, and keeps
 * background preloads for the requested page indexes. OnStart subscribes to each scene's
 * conditions. Each condition change, and each PreloadPages call, asks the fill-state helper to
 * rerun FillStateInner. That method rebuilds the active scene list, maps the inner provider's
 * start page onto it, drops preloads that no longer match, starts missing ones and notifies
 * Changed. GetPage, GetPagesCount and GetStartPageIndex read only what the last rebuild produced,
 * and OnStop releases every subscription.
 */
using System.Collections.Generic;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Conditions;

namespace Cyvinix.Core1.Common.Pagination
{
	[TangerineTooltip("Провайдер хранит у себя список страниц вместе с условием доступности каждой из них.\n" +
		"Возвращает индекс начальной страницы, начиная с 1, в зависимости от доступности страниц в целом.\n" +
		"Если номер активной страницы не совпадает с доступной, то вернет номер последней страницы.\n" +
		"The provider keeps a list of pages along with the condition of the availability of each of them.\n" +
		"Returns the index of the starting page, starting at 1, based on the overall availability of the pages.\n" +
		"If the number of the active page does not match the available one, it will return the number of the last page.")]
	public class ConditionalScenesPaginationProvider : IPaginationProvider, IPaginationStartPageProvider
	{
		/// <summary>
		/// Listeners of the pagination interface get this helper, which FillStateInner notifies at
		/// the end of each rebuild.
		/// </summary>
		SubscriptionHelper IPaginationProvider.Changed => Changed;
		SubscriptionHelper Changed { get; }

		readonly FillStateHelper fillStateHelper;

		/// <summary>
		/// One conditions subscription per scene path, filled by OnStart; FillStateInner throws
		/// when a scene's path has no entry, so a rebuild must not run before OnStart has filled
		/// the map.
		/// </summary>
		private readonly Dictionary<string, IConditionsSubscription> sceneConditionsSubscriptionByPathMap = new Dictionary<string, IConditionsSubscription>();
		/// <summary>
		/// Background preload subscriptions keyed by scene path; Index records the active-scene
		/// position the preload was requested for, so a later rebuild can tell when that position
		/// now holds another scene.
		/// </summary>
		private readonly Dictionary<string, PreloadingSceneServiceData> PreloadingScenesServiceData = new Dictionary<string, PreloadingSceneServiceData>();

		internal class PreloadingSceneServiceData
		{
			internal ISubscription Subscription;
			internal int Index;
		}

		/// <summary>
		/// Start page as an index into activeScenes, not Scenes; it is -1 only when no scene is
		/// active.
		/// </summary>
		private int actualStartIndex;

		private IPaginationStartPageProvider provider;

		private readonly List<ConditionalScene> activeScenes = new List<ConditionalScene>();
		private readonly List<string> removingPaths = new List<string>();
		/// <summary>
		/// Active-scene indexes to preload; PreloadPages keeps the caller's set by reference, so
		/// later changes to that set are seen by the next rebuild.
		/// </summary>
		private HashSet<int> preloadIndexes = new HashSet<int>();
		private List<ConditionalScene> scenes = new List<ConditionalScene>();

		public ConditionalScenesPaginationProvider()
		{
			Changed = new BasicSubscriptionHelper("ConditionalScenesPaginationProvider", 50);
			fillStateHelper = new FillStateHelper(
				false, true, false,
				this.FillStateInner
			);
		}

		void FillStateInner(bool animated)
		{
			// This is an index into Scenes, which the loop below translates into an index among
			// the active scenes.
			var startPageIndex = this.Provider.GetStartPageIndex();

			this.actualStartIndex = -1;
			this.activeScenes.Clear();
			// For example, with five scenes where only 0, 2 and 4 pass their conditions and a
			// start index of 2, activeScenes becomes [0, 2, 4] and actualStartIndex becomes 1; a
			// start index of 3 matches no active scene and falls back to 2, the last active page.
			for (int i = 0; i < this.Scenes.Count; i++)
			{
				var conditionalScene = this.Scenes[i];
				if (!this.sceneConditionsSubscriptionByPathMap.TryGetValue(conditionalScene.Path, out var sceneConditionsSubscription))
					throw new Lime.Exception("Could not find IConditionsSubscription for path = " + conditionalScene.Path + ". ");

				if (sceneConditionsSubscription.Check())
				{
					this.activeScenes.Add(conditionalScene);
					
					// The start page is given as an index into Scenes and kept as its index among
					// the active scenes.
					if (startPageIndex >= 0 && startPageIndex == i)
						this.actualStartIndex = this.activeScenes.Count - 1;
				}
			}

			// if no active scene has been found, mark the last scene as active
			if (this.actualStartIndex < 0)
				this.actualStartIndex = activeScenes.Count - 1;

			// let's remove what is no longer needed
			removingPaths.Clear();
			// An entry is dropped when its index is no longer requested or when the scene now at
			// that index has another path, for example after an earlier scene turned inactive and
			// shifted the list; paths are collected first because the dictionary cannot be changed
			// while it is being enumerated.
			foreach (var scene in PreloadingScenesServiceData)
				if (!preloadIndexes.Contains(scene.Value.Index))
					removingPaths.Add(scene.Key);
				else if (scene.Value.Index >= activeScenes.Count || scene.Key != activeScenes[scene.Value.Index].Path)
					removingPaths.Add(scene.Key);

			foreach (var path in removingPaths)
			{
				if (PreloadingScenesServiceData.TryGetValue(path, out var data))
				{
					data.Subscription?.Unsubscribe();
					PreloadingScenesServiceData.Remove(path);
				}
			}

			// Indexes outside the active list are skipped, and a path that already has a preload
			// keeps its existing subscription.
			foreach (var index in preloadIndexes)
			{
				if (index >= activeScenes.Count || index < 0) continue;
				var path = activeScenes[index].Path;
				if (PreloadingScenesServiceData.ContainsKey(path)) continue;

				var preloadingSceneServiceData = new PreloadingSceneServiceData { Index = index };
				PreloadingScenesServiceData[path] = preloadingSceneServiceData;
				// Preloads use the immutable cache policy and an empty completion callback, while
				// GetPage requests the same path with the mutable policy.
				AssetsManager.Instance.Subscribe(ref preloadingSceneServiceData.Subscription,
							new AssetsManager.LoadingDescriptor(path,
								cachePolicy: AssetsManager.CachePolicy.Immutable,
								preloadAssets: AssetsManager.PreloadAssetsType.OnlyInBackground), _ => { });
			}

			this.Changed?.Notify();
		}

		void IPaginationProvider.OnStart()
		{
			foreach (var scene in this.Scenes)
			{
				scene.Conditions.Subscribe(
					out var conditionsSubscription,
					() => this.fillStateHelper.ModelChanged());

				this.sceneConditionsSubscriptionByPathMap[scene.Path] = conditionsSubscription;
			}

			// Started only after the map is filled, because FillStateInner looks up every scene's
			// subscription there.
			this.fillStateHelper.Start();
		}

		void IPaginationProvider.OnStop()
		{
			this.fillStateHelper.Stop();

			foreach (var sceneConditionsSubscription in this.sceneConditionsSubscriptionByPathMap)
				sceneConditionsSubscription.Value.Unsubscribe();
			this.sceneConditionsSubscriptionByPathMap.Clear();

			foreach (var sceneConditionsSubscription in this.PreloadingScenesServiceData)
				sceneConditionsSubscription.Value.Subscription.Unsubscribe();
			this.PreloadingScenesServiceData.Clear();
		}

		Widget IPaginationProvider.GetPage(int index)
		{
			// for negative values or when there's no pages at all return null
			if (index >= this.activeScenes.Count || index < 0)
				return null;

			// The index refers to the active scenes, so the same number can give another scene
			// after the conditions change.
			var widgetRef = AssetsManager.Instance.Get<Widget>(
				new AssetsManager.LoadingDescriptor(
					path: this.activeScenes[index].Path,
					cachePolicy: AssetsManager.CachePolicy.Mutable,
					preloadAssets: AssetsManager.PreloadAssetsType.OnlyInBackground),
				true);
			return widgetRef.Value;
		}

		int IPaginationProvider.GetPagesCount()
		{
			return this.activeScenes.Count;
		}

		void IPaginationProvider.PreloadPages(HashSet<int> indexes)
		{
			// The rebuild this triggers starts and drops preloads to match the new set.
			this.preloadIndexes = indexes;
			this.fillStateHelper.ModelChanged();
		}

		int IPaginationStartPageProvider.GetStartPageIndex()
		{
			return this.actualStartIndex;
		}

		[YuzuMember][TangerineStaticProperty][TangerineTooltip("Путь до сцен с условиями.\n\nThe path to scenes with conditions.")]
		public List<ConditionalScene> Scenes { get => scenes; [System.Obsolete("Yuzu Only")] set => scenes = value; }

		[YuzuMember][TangerineStaticProperty][TangerineTooltip("Провайдер который возвращает начальную выбранную страницу.\n\nThe provider that returns the initial selected page.")]
		public IPaginationStartPageProvider Provider { get => provider; [System.Obsolete("Yuzu Only")] set => provider = value; }

		[TangerineTooltip("Нужен для хранения пары - условия и сцена.\n\nNeeded to store the pair - conditions and the scene. ")]
		[TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
		public sealed class ConditionalScene
		{

			private AvailabilityConditions conditions;
			[YuzuMember][TangerineStaticProperty] [TangerineTooltip("Условие доступности сцены.\n\nScene availability condition.")]
			public AvailabilityConditions Conditions { get => conditions; [System.Obsolete("Yuzu Only")] set => conditions = value; }

			private string path;
			[YuzuMember][TangerineStaticProperty] [TangerineFileProperty(new[] { "tan", "scene" })] [TangerineTooltip("Путь до сцены.\n\nThe path to the scene.")]
			public string Path { get => path; [System.Obsolete("Yuzu Only")] set => path = value; }

			[System.Obsolete("Tangerine Only")]
			public static string GetIdForTangerine(ConditionalScene source)
			{
				if (Toolbox.IsNullOrWhiteSpace(source.Path))
					return "";

				// Returns the text after the last slash or backslash, so "scenes/menu/page.tan"
				// gives "page.tan"; when there is no separator, the only one is the first
				// character, or the path ends with one, the whole path is returned, so "/page.tan"
				// and "scenes/" stay unchanged.
				var index = source.Path.LastIndexOfAny("\\/".ToCharArray());
				if (index <= 0 || index == (source.Path.Length - 1))
					return source.Path;

				return source.Path.Substring(index + 1);
			}
		}
	}
}
