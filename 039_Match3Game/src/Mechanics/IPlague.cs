/*
 * Blocker that expands in a direction or grows, with hit and expansion events.
 */
namespace Match3.Game.Mechanics
{
	public interface IPlague : IBlocker
	{
		event PlagueHitHandler Hit;
		event PlagueExpandHandler Expanding;
		event PlagueExpandHandler Expanded;

		void ExpandTo(Direction direction);
		void GrowUp();
	}
}
