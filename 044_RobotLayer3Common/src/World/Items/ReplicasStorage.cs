/*
 * Keeps item interaction replicas in two lists: named groups read once from a JSON settings asset,
 * and per-scene copies of an item widget's interactions. ReplicasStorage is a lazily created
 * singleton, and its first use needs the asset bundle to be initialized. ResetReplicas records a
 * widget's interactions the first time its scene path is seen and assigns that recorded list back
 * on later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using Robot.Layer3.Common.World.InteractionScenes;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Yuzu;

namespace Robot.Layer3.Common.World.Items
{
	public class ItemInteractions
	{
		/// <summary>
		/// Key is either a group name from the JSON asset or a widget's scene path.
		/// </summary>
		public string Key { get; set; }
		public List<InteractionBaseData> Replicas { get; set; }

		public ItemInteractions()
		{
		}

		public ItemInteractions(string key, List<InteractionBaseData> replicas)
		{
			Key = key;
			Replicas = replicas;
		}
	}

	public class ReplicasStorage
	{
		public static ReplicasStorage Instance => lazyInstance.Value;

		private ReplicasStorage()
		{
			// Lazy<T> caches an exception thrown here, so every later Instance access rethrows it
			// too.
			if (!AssetBundle.Initialized)
			{
				throw new InvalidOperationException("AssetBundle is not initialized");
			}

			itemReplicas = new List<ItemInteractions>();
			itemReplicasGroups = new List<ItemInteractions>();

			const string ReplicaGroupFilePath = filePathWithoutExtensions + ".json";

			// The asset maps group names to replica lists; each entry becomes one
			// ItemInteractions, in enumeration order.
			var replicaGroups = PersistenceLibrary.ReadAsset<Dictionary<string, List<InteractionBaseData>>>(PersistenceLibrary.ForSettings, ReplicaGroupFilePath, AssetsManager.CachePolicy.Immutable, null);

			foreach (var replicasObj in replicaGroups)
			{
				itemReplicasGroups.Add(new ItemInteractions(replicasObj.Key, replicasObj.Value));
			}
		}

		public void ResetReplicas(StaticItemWidget itemWidget)
		{
			var itemPath = GetScenePath(itemWidget);

			// A widget with no asset bundle path has no key to be stored under, so it is skipped.
			if (string.IsNullOrWhiteSpace(itemPath))
			{
				return;
			}

			// The first call for a path stores the widget's current list; later calls assign that
			// stored list back to the widget.
			var resetReplicas = itemReplicas.Find(r => r.Key == itemPath);
			if (resetReplicas != null)
			{
				itemWidget.Interactions = resetReplicas.Replicas;
				return;
			}
			itemReplicas.Add(new ItemInteractions(itemPath, itemWidget.Interactions));
		}

		public ItemInteractions GetItemInteractionsByGroupName(string key)
		{
			// Returns null when no group has that name.
			return itemReplicasGroups.Find(r => r.Key == key);
		}

		public List<string> GetGroupsName()
		{
			return itemReplicasGroups.Select(f => f.Key).ToList();
		}

		static string GetScenePath(Widget widget)
		{
			// Returns an empty string when the widget has no AssetBundlePathComponent.
			return widget.Components.Get<Node.AssetBundlePathComponent>()?.Path ?? string.Empty;
		}

		private const string filePathWithoutExtensions = "Group_World/Group_Items/Assets/Texts/Replicas";
		private readonly List<ItemInteractions> itemReplicas;
		private readonly List<ItemInteractions> itemReplicasGroups;
		private static readonly Lazy<ReplicasStorage> lazyInstance = new Lazy<ReplicasStorage>(() => new ReplicasStorage());
	}
}
