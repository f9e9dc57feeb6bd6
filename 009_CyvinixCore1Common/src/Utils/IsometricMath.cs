using Lime;

namespace Cyvinix.Core1.Common.Utils
{
	/// <summary>
	/// The 2:1 isometric projection: one world step along X is (1, 0.5) on screen, along Y
	/// (-1, 0.5). Angles are in degrees and distances in world units.
	/// </summary>
	public static class IsometricMath
	{
		public static readonly Matrix32 DefaultWorldToScreenProjection = new Matrix32(new Vector2(1, 0.5f), new Vector2(-1, 0.5f), Vector2.Zero);

		public static readonly Matrix32 DefaultScreenToWorldProjection = DefaultWorldToScreenProjection.CalcInversed();

		/// <summary>
		/// The world direction from one screen point to another, as an angle.
		/// </summary>
		public static float GetRotationForDirection(Vector2 from, Vector2 to) =>
			from.GetRotationForDirection(to, DefaultScreenToWorldProjection);

		public static float GetRotationForDirection(this Vector2 from, Vector2 to, Matrix32 screenToWorld) =>
			screenToWorld.TransformNormal(to - from).Atan2Deg;

		/// <summary>
		/// The world distance between two screen points.
		/// </summary>
		public static float GetDistanceForDirection(this Vector2 from, Vector2 to, Matrix32 screenToWorld) =>
			screenToWorld.TransformNormal(to - from).Length;
	}
}
