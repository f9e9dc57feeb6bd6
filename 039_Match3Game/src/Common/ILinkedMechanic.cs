/*
 * Mechanic joined to neighbors on its right and below, sharing a link id.
 */
using Lime;

namespace Match3.Game.Common
{
	public interface ILinkedMechanic
	{
		object LinkedMechanicId { get; }
		bool HasLinkRight { get; }
		bool HasLinkDown { get; }

		void RefreshConnections(int mask);
	}
}
