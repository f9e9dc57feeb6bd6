/*
 * Receives board positions to schedule damage on.
 */
using System.Collections.Generic;
using Lime;

namespace Match3.Game.Mechanics
{
	public interface ILinkedBrickResolver
	{
		void ScheduleDamage(IEnumerable<IntVector2> positions);
	}
}
