/*
 * Lets an entity receive the mechanic part that defines its type.
 */
using Match3.Game.Mechanics;

namespace Match3.Game.Common.Components.Mechanics
{
	public interface IMechanicPartEntity
	{
		void ProvideType(IMechanicPart mechanicPart);
	}
}
