/*
 * Gives static items the current world's id as their environment id.
 */
using Robot.Layer3.Common.World;
using Robot.Layer3.Common.World.Items;

namespace Robot.Layer4.Common
{
	public class StaticItemEnvironment : IStaticItemEnvironment
	{
		public int GetEnvironmentId() => WorldManager.Instance.GetWorldId();
	}
}
