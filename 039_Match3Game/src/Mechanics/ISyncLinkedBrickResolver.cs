/*
 * Applies damage to a set of board positions in one call.
 */
using System.Collections.Generic;
using Lime;

namespace Match3.Game.Mechanics
{
	public interface ISyncLinkedBrickResolver
	{
		void ExecuteDamage(IEnumerable<IntVector2> positions);
	}
}
