/*
 * Answers whether a spawn kind is allowed and returns the spawner group for a numeric group id.
 */
using Match3.Game.Common.Extra.EntriesDescription;
using Match3.Game.Common.Extra.SpawnEntries;

namespace Match3.Game
{
	public interface ISpawnResolver
	{
		bool IsSpawnAllowed(SpawnKind spawnKind);
		SpawnerGroup GetSpawnGroup(int group);
	}
}
