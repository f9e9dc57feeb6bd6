/*
 * Spawn entry with no target and no loop window: it may spawn on any group iteration after its
 * Min, never forces a spawn and never blocks a group reset.
 */
using Match3.Game.Common.Extra;

namespace Match3.Game.Common.Extra.SpawnEntries
{
	class SimpleSpawn : SpawnEntry
	{
		//	Not iterable
		public override int SpawnTarget => 0;
		
		//	Not iterable
		public override bool IsMaxReached => true;
		
		public SimpleSpawn(ISpawnResolver spawnResolver, SpawnerGroup spawnerGroup, SpawnerData settings)
			: base(spawnResolver, spawnerGroup, settings)
		{
		}
		
		protected override SpawnState GetRangeState()
		{
			if (group.CurrentSpawnIteration > minIteration)
			{
				return SpawnState.CanSpawn;
			}

			return SpawnState.SkipByMin;
		}
	}
}
