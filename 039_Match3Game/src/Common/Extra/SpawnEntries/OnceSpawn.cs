/*
 * Spawn entry that uses the fixed Min/Max window of its first loop and reports Done once the group
 * has reset.
 */
using Match3.Game.Common.Extra;

namespace Match3.Game.Common.Extra.SpawnEntries
{
	class OnceSpawn : AdvancedSpawn
	{
		/// <summary>
		/// Set by the first reset and never cleared, so the entry ends for good.
		/// </summary>
		private bool isReseted;
		public override bool IsMaxReached => true;
		
		public OnceSpawn(ISpawnResolver spawnResolver, SpawnerGroup spawnerGroup, SpawnerData settings)
			: base(spawnResolver, spawnerGroup, settings)
		{
		}
		
		protected override void Reset(int previousIteration)
		{
			isReseted = true;
			base.Reset(previousIteration);
		}


		protected override SpawnState GetRangeState()
		{
			if (isReseted)
			{
				return SpawnState.Done;
			}
			
			if (SpawnCount >= SpawnTarget || group.SpawnAvailable <= 0)
			{
				return SpawnState.SkipByCount;
			}

			if (group.CurrentSpawnIteration <= minIteration)
			{
				return SpawnState.SkipByMin;
			}

			// Same wait-or-must rule as in the loop entries, but with the absolute window rather
			// than a shifted one.
			if (maxIteration - group.CurrentSpawnIteration >= group.SpawnAvailable)
			{
				return SpawnState.CanSpawn;
			}

			return SpawnState.MustSpawn;
		}
	}
}
