namespace Cyvinix.Core1.Common.Utils
{
	/// <summary>
	/// A move along one of the two screen axes, or none.
	/// </summary>
	public enum Direction2DStaticOrthogonal
	{
		None,
		Left,
		Right,
		Up,
		Down,
	}
}
