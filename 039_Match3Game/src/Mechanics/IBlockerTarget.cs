/*
 * Mechanic target that reports whether it dies together with its item.
 */
namespace Match3.Game.Mechanics
{
	public interface IBlockerTarget : IMechanicTarget
	{
		bool DieWithItem { get; }
	}
}
