/*
 * Returns the spawn kinds a spawner assures, as a sequence.
 */
using System.Collections.Generic;
using Match3.Game.Common.Extra.EntriesDescription;

namespace Match3.Game.Mechanics
{
	public interface ISpawnerMechanic
	{
		IEnumerable<SpawnKind> GetAssuredSpawns();
	}
}
