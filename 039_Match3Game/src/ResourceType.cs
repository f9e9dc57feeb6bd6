/*
 * Three resource kinds, numbered zero to two in order.
 */
namespace Match3.Game
{
	public enum ResourceType
	{
		Resource1,
		Resource2,
		Resource3
	}
}
