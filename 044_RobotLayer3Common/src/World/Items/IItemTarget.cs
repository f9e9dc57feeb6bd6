/*
 * Item target whose enabled state can only be written through this interface.
 */
namespace Robot.Layer3.Common.World.Items
{
	public interface IItemTarget
	{
		bool IsEnabled { set; }
	}
}
