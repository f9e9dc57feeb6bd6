/*
 * Pairs the list of booster items to spawn, each a board position and item kind, with the spawn
 * descriptions that produced them.
 */
using System.Collections.Generic;

namespace Match3.Game
{
	public class BoostersSpawnData
	{
		public readonly List<(Lime.IntVector2 Position, ItemKind Kind)> SpawningItems;
		public readonly List<BoostersSpawnDescription> UsedDescriptions;
		public BoostersSpawnData(List<(Lime.IntVector2 Position, ItemKind Kind)> spawningItems, List<BoostersSpawnDescription> usedDescriptions)
		{
			SpawningItems = spawningItems;
			UsedDescriptions = usedDescriptions;
		}
	}
}
