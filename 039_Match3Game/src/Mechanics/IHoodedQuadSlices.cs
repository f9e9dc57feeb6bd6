/*
 * Blocker exposing a string Id.
 */
namespace Match3.Game.Mechanics
{
	public interface IHoodedQuadSlices : IBlocker
	{
		string Id { get; }
	}
}
