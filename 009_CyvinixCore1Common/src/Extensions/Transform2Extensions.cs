/*
 * Supplies a shared identity transform with no translation, no rotation and unit scale.
 */
using Lime;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class Transform2Extensions
	{
		public static Transform2 Identity = new Transform2 { Translation = Vector2.Zero, Rotation = 0f, Scale = Vector2.One };
	}
}
