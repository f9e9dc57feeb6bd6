/*
 * Base type for a board projectile: it holds the visual, length and direction, and it disposes the
 * visual with itself.
 */
using Lime;

namespace Match3.Game
{
	public abstract class Projectile : Disposable
	{
		public abstract float[] GetDurations(bool isFast);

		public abstract bool TryRun(Vector2 position, bool isFast, out Animation animation);

		public Widget Visual { get; }

		public int Length { get; }

		public Direction Direction { get; }

		protected Projectile(Widget visual, int length, Direction direction)
		{
			Visual = visual;
			Length = length;
			Direction = direction;
		}

		protected override void PerformDispose()
		{
			// Each projectile owns its visual clone, so disposing it unlinks that clone from the
			// scene.
			Visual.UnlinkAndDispose();
		}
	}
}
