/*
 * Loop spawn entry that counts as max-reached only after the group iteration passes the current
 * loop's max, which blocks group resets until then.
 */
using Match3.Game.Common.Extra;

namespace Match3.Game.Common.Extra.SpawnEntries
{
	class FullLoopSpawn : LoopSpawn
	{
		public override bool IsMaxReached => group.CurrentSpawnIteration > maxLoopIteration;
		
		public FullLoopSpawn(ISpawnResolver spawnResolver, SpawnerGroup spawnerGroup, SpawnerData settings)
			: base(spawnResolver, spawnerGroup, settings)
		{
		}
	}
}
