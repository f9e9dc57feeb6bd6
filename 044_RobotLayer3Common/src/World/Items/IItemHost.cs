/*
 * Host to which item targets are added and from which they are removed.
 */
namespace Robot.Layer3.Common.World.Items
{
	public interface IItemHost
	{
		void Add(IItemTarget itemTarget);

		void Remove(IItemTarget itemTarget);
	}
}
