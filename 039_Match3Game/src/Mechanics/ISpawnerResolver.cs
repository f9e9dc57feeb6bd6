/*
 * Checks whether a given spawner lies in the local area.
 */
namespace Match3.Game.Mechanics
{
	public interface ISpawnerResolver
	{
		bool IsSpawnerMechanicInLocalArea(ISpawnerMechanic spawner);
	}
}
