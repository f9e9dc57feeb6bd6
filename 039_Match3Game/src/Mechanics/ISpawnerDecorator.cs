/*
 * Mechanic that can be rotated to a direction and asked to spawn.
 */
namespace Match3.Game.Mechanics
{
	public interface ISpawnerDecorator : IMechanic
	{
		void Rotate(Direction direction);
		void Spawn();
	}
}
