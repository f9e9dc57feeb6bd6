/*
 * Coordinates spawn items that share one iteration counter. Available spawns equal the largest
 * target among the items minus the sum of their counts, and both values are cached. Register and
 * Unregister drop the cached target, and each iteration change drops the cached count. When a
 * change leaves nothing available and every item reports its max reached, Reseted fires with the
 * previous iteration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Match3.Game.Common.Extra.SpawnEntries
{
	public class SpawnerGroup : Disposable
	{
		private readonly List<ISpawnerGroupItem> items;
		private int? cachedTarget;
		private int? cachedCount;
		private int currentSpawnIteration;

		public event Action<int> Reseted;

		public SpawnerGroup()
		{
			items = new List<ISpawnerGroupItem>();
		}

		public void Register(ISpawnerGroupItem item)
		{
			ThrowIfDisposed(nameof(SpawnerGroup));
			cachedTarget = null;
			items.Add(item);
		}

		public void Unregister(ISpawnerGroupItem item)
		{
			ThrowIfDisposed(nameof(SpawnerGroup));
			cachedTarget = null;
			items.Remove(item);
		}

		public int CurrentSpawnIteration
		{
			get => currentSpawnIteration;
			// Assigning the current value does nothing, so no reset check runs.
			set
			{
				if (currentSpawnIteration != value)
				{
					var previousIteration = currentSpawnIteration;
					currentSpawnIteration = value;
					ApplySpawnIteration(previousIteration);
				}
			}
		}

		/// <summary>
		/// Example: targets 3 and 5 with counts 2 and 1 give 5 - 3 = 2.
		/// </summary>
		public int SpawnAvailable => Target - Count;

		/// <summary>
		/// An empty group has target int.MaxValue, so its SpawnAvailable is int.MaxValue.
		/// </summary>
		private int Target => cachedTarget ??= GetMaxTarget(items);

		private int Count => cachedCount ??= GetSumCount(items);

		protected override void PerformDispose()
		{
			items.Clear();
		}

		private void ApplySpawnIteration(int previousIteration)
		{
			cachedCount = null;

			if (SpawnAvailable > 0 || items.Any(groupItem => !groupItem.IsMaxReached))
			{
				return;
			}

			Reseted?.Invoke(previousIteration);
			// Both caches are cleared after the handlers run, so counts zeroed by Reset are read
			// again.
			cachedTarget = null;
			cachedCount = null;
		}

		private static int GetMaxTarget(IReadOnlyCollection<ISpawnerGroupItem> collection)
		{
			return collection.Count != 0
				? collection.Max(item => item.SpawnTarget)
				: int.MaxValue;
		}

		private static int GetSumCount(IReadOnlyCollection<ISpawnerGroupItem> collection)
		{
			return collection.Count != 0
				? collection.Sum(item => item.SpawnCount)
				: 0;
		}
	}
}
