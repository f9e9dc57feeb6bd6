/*
 * Spawn entry whose min/max iteration window moves forward on every group reset, so the same
 * window repeats in each loop.
 */
using Match3.Game.Common.Extra;

namespace Match3.Game.Common.Extra.SpawnEntries
{
	abstract class LoopSpawn : AdvancedSpawn
	{
		protected int minLoopIteration;
		protected int maxLoopIteration;

		protected LoopSpawn(ISpawnResolver spawnResolver, SpawnerGroup spawnerGroup, SpawnerData settings)
			: base(spawnResolver, spawnerGroup, settings)
		{
			minLoopIteration = minIteration;
			maxLoopIteration = maxIteration;
		}

		protected override void Reset(int previousIteration)
		{
			base.Reset(previousIteration);
			// Example: with Min 2 and Max 5, a reset after iteration 7 moves the window to 9..12.
			minLoopIteration = previousIteration + minIteration;
			maxLoopIteration = previousIteration + maxIteration;
		}

		/// <summary>
		/// Checks run in order: the entry's own count or the group's capacity first, then the start
		/// of the window, then whether enough iterations remain before the max.
		/// </summary>
		protected override SpawnState GetRangeState()
		{
			if (SpawnCount >= SpawnTarget || group.SpawnAvailable <= 0)
			{
				return SpawnState.SkipByCount;
			}

			if (group.CurrentSpawnIteration <= minLoopIteration)
			{
				return SpawnState.SkipByMin;
			}

			// If the iterations left before the max cover the group's remaining spawns, spawning
			// may wait. Example: max 12, iteration 10, 3 available gives 2 < 3, so the result is
			// MustSpawn.
			if (maxLoopIteration - group.CurrentSpawnIteration >= group.SpawnAvailable)
			{
				return SpawnState.CanSpawn;
			}

			return SpawnState.MustSpawn;
		}
	}
}
