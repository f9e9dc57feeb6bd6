/*
 * Tells a plague where it can grow and which cells it can expand into.
 */
using System.Collections.Generic;
using Lime;

namespace Match3.Game.Mechanics
{
	public interface IPlagueResolver
	{
		bool CanGrowUpAt(IntVector2 position);
		IEnumerable<Cell> GetExpansions(IntVector2 from);
	}
}
