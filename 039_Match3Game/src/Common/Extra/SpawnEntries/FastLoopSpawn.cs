/*
 * Loop spawn entry that always reports its max as reached, so it never holds back a group reset.
 */
using Match3.Game.Common.Extra;

namespace Match3.Game.Common.Extra.SpawnEntries
{
	class FastLoopSpawn : LoopSpawn
	{
		public override bool IsMaxReached => true;
		
		public FastLoopSpawn(ISpawnResolver spawnResolver, SpawnerGroup spawnerGroup, SpawnerData settings)
			: base(spawnResolver, spawnerGroup, settings)
		{
		}
	}
}
