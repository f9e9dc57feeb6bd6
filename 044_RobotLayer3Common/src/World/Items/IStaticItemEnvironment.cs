/*
 * Supplies the current environment id to static items.
 */
namespace Robot.Layer3.Common.World.Items
{
	public interface IStaticItemEnvironment
	{
		int GetEnvironmentId();
	}
}
