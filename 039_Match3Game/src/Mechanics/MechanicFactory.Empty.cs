using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
	}
}
