/*
 * Top or middle points on the left or right side, used to anchor bubbles.
 */
namespace Robot.Layer3.Common.World.Bubbles
{
	public enum Anchor
	{
		TopLeft,
		MiddleLeft,
		TopRight,
		MiddleRight,
	}
}
