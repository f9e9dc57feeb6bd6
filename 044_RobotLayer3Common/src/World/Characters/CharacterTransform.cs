/*
 * Immutable value pairing a 2D position with a rotation angle.
 */
using Lime;

namespace Robot.Layer3.Common.World.Characters
{
	public struct CharacterTransform
	{
		public readonly Vector2 Position;
		public readonly float Rotation;

		public CharacterTransform(Vector2 position, float rotation)
		{
			Position = position;
			Rotation = rotation;
		}
	}
}
