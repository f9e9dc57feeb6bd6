/*
 * Keeps a singleton index from interactive static items to their nearest navigation points and
 * uses it to pick weighted random targets for characters. Items enter and leave the index through
 * ItemsManager registration events, which keep two mirrored dictionaries. GetRandomTarget first
 * draws a reachable, non-busy navigation point weighted by interaction weight and distance, then
 * draws one item from the forced items plus that point's available items. Activate must run once
 * before Instance is used, and per-character data such as disabled points, groups, parallel
 * animation and nailing comes from the data provider keyed by character id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.NavigationSystem;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.World.Characters;
using Robot.Layer3.Common.World.InteractionScenes;
using Robot.Layer3.Common.World.Items;

namespace Robot.Layer3.Common.World.AiScripts
{
	public class AiScriptsManager
	{
		/// <summary>
		/// Sentinel compared by reference: CharacterMoved events that carry this reason are ignored
		/// by FragmentAiScripts.
		/// </summary>
		public static readonly object Reason = new object();
		private readonly IAiScriptsDataProvider dataProvider;
		private readonly IAiScriptsEnvironment environment;

		/// <summary>
		/// Navigation point to the items snapped to it; mirrored by navigationPointCache, and a
		/// point's set is dropped once it becomes empty.
		/// </summary>
		private readonly Dictionary<NavigationGraph.NavigationPoint, HashSet<IStaticItem>> staticItemWidgetsCache =
			new Dictionary<NavigationGraph.NavigationPoint, HashSet<IStaticItem>>();

		/// <summary>
		/// Reverse lookup from an item to the navigation point it was snapped to when it
		/// registered.
		/// </summary>
		private readonly Dictionary<IStaticItem, NavigationGraph.NavigationPoint> navigationPointCache =
			new Dictionary<IStaticItem, NavigationGraph.NavigationPoint>();

		private AiScriptsManager(
			SettingsProvider<AiScriptsManager.Setting> settings, IAiScriptsDataProvider dataProvider,
			IAiScriptsEnvironment environment)
		{
			this.dataProvider = dataProvider;
			this.environment = environment;
			Settings = settings;

			// Registration events keep both caches current, and taps are relayed through
			// ItemTapped.
			ItemsManager.Instance.PrimaryItemRegistered += RegisterItem;
			ItemsManager.Instance.PrimaryItemUnregistered += UnregisterItem;
			ItemsManager.Instance.ItemTapped += TapItem;
		}

		private void TapItem(IStaticItem itemWidget) => ItemTapped?.Invoke(itemWidget);
		public SubscriptionHelper EnvironmentIdChanged => environment.EnvironmentIdChanged;
		public int EnvironmentId => environment.GetEnvironmentId();

		public static AiScriptsManager Instance { get; private set; }

		public delegate void ItemTappedHandler(IStaticItem itemWidget);
		public event ItemTappedHandler ItemTapped;

		public IEnumerable<string> GetDisablePoints(ICharacter character) => dataProvider.GetDisablePoints(character.Id);

		public IEnumerable<string> GetDisabledGroups(ICharacter character) =>
			dataProvider.GetDisabledGroups(character.Id);

		public string GetParallelAnimation(ICharacter character)
		{
			return dataProvider.GetCharacterParallelAnimation(character.Id);
		}

		public bool IsNailed(ICharacter character)
		{
			return dataProvider.IsCharacterNailed(character.Id);
		}

		public IStaticItem GetRandomTarget(ICharacter character, IEnumerable<IStaticItem> forcedItems)
		{
			// A null transform means the character has no placement in the current environment
			// yet.
			CharacterTransform? transform = character.GetTransform(this.EnvironmentId);
			if (transform == null)
			{
				// too early for random activity
				return null;
			}

			Vector2 characterPos = transform.Value.Position;
			int totalWeight = 0;
			List<KeyValuePair<IStaticItem, int>> itemWidgetList = new List<KeyValuePair<IStaticItem, int>>();
			List<KeyValuePair<NavigationGraph.NavigationPoint, int>> availableNavigationPoints =
				new List<KeyValuePair<NavigationGraph.NavigationPoint, int>>();

			IEnumerable<string> disabledPoints = this.GetDisablePoints(character);
			IEnumerable<string> disabledGroups = this.GetDisabledGroups(character);
			// Reachability is computed in ground space by multiplying the screen position by the
			// screen-to-ground transform; a missing graph or a null result ends the search with
			// null.
			HashSet<NavigationGraph.NavigationPoint> reachablePoints = NavigationGraph?.GetReachablePoints(
				characterPos * WorldManager.Instance.CalcScreenToGroundTransform(), disabledPoints, disabledGroups,
				character.Range);
			if (reachablePoints == null)
				return null;

			// Points holding busy items are removed, so the draw below only sees free points.
			foreach (IStaticItem staticItem in ItemsManager.Instance.EnumerateBusyItems())
			{
				if (this.navigationPointCache.TryGetValue(staticItem, out NavigationGraph.NavigationPoint np))
					reachablePoints.Remove(np);
			}

			float decreaseWeightFactor = character.DecreaseWeightFactor;
			foreach (NavigationGraph.NavigationPoint availablePoint in reachablePoints)
			{
				if (!this.staticItemWidgetsCache.TryGetValue(availablePoint, out HashSet<IStaticItem> itemWidgets))
					continue;

				int totalInteractionsWeight = 0;
				Dictionary<IInteractionData, List<IStaticItem>> interactions =
					new Dictionary<IInteractionData, List<IStaticItem>>();
				Vector2 toItem =
					availablePoint.Position - characterPos * WorldManager.Instance.CalcScreenToGroundTransform();
				// pw is the distance divided by the character's Range, and Mathf.Lerp blends it
				// with 1 by DecreaseWeightFactor to scale interaction weights.
				float pw = toItem.Length / character.Range;
				float multiplier = Mathf.Lerp(pw, 1f, decreaseWeightFactor);
				foreach (IStaticItem staticItem in itemWidgets)
				{
					if (!staticItem.IsAvailable())
						continue;

					foreach (IInteractionData interactionData in
						staticItem.GetInteractions(character.Id, withScene: true))
					{
						// Each distinct interaction adds its weight once per point even when
						// several items offer it; the scaled weight is truncated to int, so small
						// weights can become 0.
						if (!interactions.ContainsKey(interactionData))
						{
							interactions[interactionData] = new List<IStaticItem>();
							totalInteractionsWeight += (int) (interactionData.GetWeight() * multiplier);
						}

						interactions[interactionData].Add(staticItem);
					}
				}

				// Points whose total is 0 are left out and can never be drawn.
				if (totalInteractionsWeight > 0)
					availableNavigationPoints.Add(
						new KeyValuePair<NavigationGraph.NavigationPoint, int>(
							availablePoint, totalInteractionsWeight));

				totalWeight += totalInteractionsWeight;
			}

			// The roll is walked down the list, subtracting each weight until it falls below one:
			// with weights 3 and 5, a roll of 4 skips the first (4 ≥ 3, leaving 1) and picks the
			// second.
			int weight = totalWeight > 0 ? Mathf.RandomInt(0, totalWeight - 1) : 0;
			NavigationGraph.NavigationPoint navigationPoint = null;
			foreach (KeyValuePair<NavigationGraph.NavigationPoint, int> pair in availableNavigationPoints)
			{
				if (weight < pair.Value)
				{
					navigationPoint = pair.Key;
					break;
				}

				weight -= pair.Value;
			}

			// The second stage reuses totalWeight for item weights, with forced items first and
			// then the available items at the chosen point; if no point was chosen, only forced
			// items compete.
			totalWeight = 0;
			var busyWidgets = new List<IStaticItem>();
			if (forcedItems != null)
				busyWidgets.AddRange(forcedItems);
			// Бизнес нельзя пересекать. Это фундаментальное ограничение игры, которое обусловленно тем,
			// что рисуется только ближайший до клика виджет. В случае когда группа объектов пересекается
			// нельзя гарантировать что будет нажат нужный виджет, нажат будет ближайший. В некоторых играх
			// правда приходится бизнесы пересекать, для этого на каждый из бизнесов должен быть своей тач
			// областью. Так же следует избегать кучкования бизнесов. Потому что у игрока не должно быть ощущения
			// что все бизнесы вокруг которых ходят роботы идут по кругу а клики по виджетам происходят исключительно
			// через случайные попадания. (не всегда удается добиться того что бы на каждый виджет прокликивался
			// с одинаковой вероятностью).
			if (navigationPoint != null && this.staticItemWidgetsCache.TryGetValue(
				navigationPoint, out HashSet<IStaticItem> navPointBusyItems))
			{
				busyWidgets.AddRange(navPointBusyItems.Where(item => item.IsAvailable()));
			}

			foreach (IStaticItem itemWidget in busyWidgets)
			{
				if (itemWidget == null)
					continue;
				// Items missing from the cache are skipped, including forced ones, because their
				// distance can't be measured.
				if (!this.navigationPointCache.TryGetValue(itemWidget, out NavigationGraph.NavigationPoint np))
					continue;
				Vector2 toItem = np.Position - characterPos * WorldManager.Instance.CalcScreenToGroundTransform();
				float pw = toItem.Length / character.Range;
				float multiplier = Mathf.Lerp(pw, 1f, decreaseWeightFactor);
				// Item weight is scaled by the same distance multiplier and truncated, and items
				// that end at 0 are dropped.
				int widgetWeight = (int) (itemWidget.GetInteractionWeight(character.Id, true) * multiplier);
				if (widgetWeight == 0)
					continue;
				totalWeight += widgetWeight;
				itemWidgetList.Add(new KeyValuePair<IStaticItem, int>(itemWidget, widgetWeight));
			}

			weight = totalWeight > 0 ? Mathf.RandomInt(0, totalWeight - 1) : 0;
			foreach (KeyValuePair<IStaticItem, int> pair in itemWidgetList)
			{
				if (weight < pair.Value)
					return pair.Key;
				weight -= pair.Value;
			}

			// Reached when no item has a positive weight.
			return null;
		}

		// Выдаёт точки занятые взаимодействием
		public HashSet<NavigationGraph.NavigationPoint> GetBusyPoints()
		{
			// Busy items that were never snapped to a point contribute nothing.
			HashSet<NavigationGraph.NavigationPoint> busyPoints = new HashSet<NavigationGraph.NavigationPoint>();
			foreach (IStaticItem staticItem in ItemsManager.Instance.EnumerateBusyItems())
			{
				if (this.navigationPointCache.TryGetValue(staticItem, out NavigationGraph.NavigationPoint np))
					busyPoints.Add(np);
			}

			return busyPoints;
		}

		/// <summary>
		/// Items without interactions, or already cached, are ignored; the position comes from the
		/// ground conversation host and is snapped to the closest graph point with no disabled
		/// points or groups, and if either lookup fails the item stays out of both caches.
		/// </summary>
		private void RegisterItem(IStaticItem itemWidget)
		{
			if (itemWidget.GetInteractionsCount() < 1)
				return;
			if (this.navigationPointCache.ContainsKey(itemWidget))
				return;
			Vector2? position = WorldManager.Instance.GroundConversationHost.CalculatePositionFor(itemWidget);
			if (!position.HasValue)
				return;

			NavigationGraph.NavigationPoint point = NavigationGraph?.FindClosestPoint(position.Value, null, null);
			if (point == null) 
				return;
			
			this.navigationPointCache[itemWidget] = point;
			if (!this.staticItemWidgetsCache.TryGetValue(point, out HashSet<IStaticItem> widgets))
				this.staticItemWidgetsCache[point] = new HashSet<IStaticItem>() {itemWidget};
			else if (!widgets.Contains(itemWidget))
				this.staticItemWidgetsCache[point].Add(itemWidget);
		}

		/// <summary>
		/// Removes the item from both caches and drops the point's set when it becomes empty,
		/// keeping the two dictionaries mirrored.
		/// </summary>
		private void UnregisterItem(IStaticItem itemWidget)
		{
			if (!this.navigationPointCache.TryGetValue(itemWidget, out NavigationGraph.NavigationPoint point))
				return;
			this.navigationPointCache.Remove(itemWidget);
			this.staticItemWidgetsCache[point].Remove(itemWidget);
			if (this.staticItemWidgetsCache[point].Count <= 0)
				this.staticItemWidgetsCache.Remove(point);
		}

		/// <summary>
		/// Fetched from WorldManager on every access and may be null, which callers handle with the
		/// null-conditional operator.
		/// </summary>
		private static NavigationGraph NavigationGraph => WorldManager.Instance.GetNavigationGraph();

		public static void Activate(
			SettingsProvider<AiScriptsManager.Setting> settings, IAiScriptsDataProvider dataProvider,
			IAiScriptsEnvironment environment)
		{
			// Instance is set only here, so a second call throws instead of replacing it.
			if (Instance != null)
				throw new InvalidOperationException("AiScriptsManager already activated");

			Instance = new AiScriptsManager(settings, dataProvider, environment);
		}

		public SettingsProvider<AiScriptsManager.Setting> Settings { get; }

		public enum Setting : int
		{
			NavigationFollowerPreRotationFactor = 0,
			NavigationMeshWidgetRandomFactorFindPath = 1,
			NavigationBusyPointWeight = 2,
			AiScriptRewindTime = 3,
			AiScriptCharacterBubbleDurationSec = 4,
			AiScriptConcurrentBubblesSingleCountdownSec = 5,
			AiScriptConcurrentBubblesSequenceCountdownSec = 6,
			AiScriptConcurrentBubblesSequenceMaxCount = 7,
		}
	}
}
