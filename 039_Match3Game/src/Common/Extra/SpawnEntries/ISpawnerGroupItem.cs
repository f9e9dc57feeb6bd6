/*
 * Progress of one spawner group entry: target, spawned count and whether the maximum is reached.
 */
namespace Match3.Game.Common.Extra.SpawnEntries
{
	public interface ISpawnerGroupItem
	{
		int SpawnTarget { get; }
		int SpawnCount { get; }
		bool IsMaxReached { get; }
	}
}
