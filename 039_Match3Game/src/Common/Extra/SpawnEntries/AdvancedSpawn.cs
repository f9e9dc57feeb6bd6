/*
 * Base for spawn entries with a target amount; it reads the configured Max iteration and Amount
 * once, at construction.
 */
using Match3.Game.Common.Extra;

namespace Match3.Game.Common.Extra.SpawnEntries
{
	abstract class AdvancedSpawn : SpawnEntry
	{
		protected readonly int maxIteration;
		public override int SpawnTarget { get; }
		
		protected AdvancedSpawn(ISpawnResolver spawnResolver, SpawnerGroup spawnerGroup, SpawnerData settings)
			: base(spawnResolver, spawnerGroup, settings)
		{
			maxIteration = settings.Max;
			SpawnTarget = settings.Amount;
		}
		
	}
}
