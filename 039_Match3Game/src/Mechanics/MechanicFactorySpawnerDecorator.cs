/*
 * Defines a decorative spawner marker that only plays animations: it cannot be hit, has no hit
 * animation and does nothing when broken. The constructor picks a "Kind" state from the extra
 * data, Rotate and Spawn switch to direction and action states, and rendering ignores the cell
 * offset.
 */
using System;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private class SpawnerDecorator : LayeredMechanic, ISpawnerDecorator
		{
			public static readonly object Id = new object();

			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.SpawnerDecorators;

			public SpawnerDecorator(Node container, IMechanicType type, SpawnerDecoratorExtra extra) : base(container, type, 0)
			{
				// If the decorator kind has no matching state, the "Die" state of the "Default"
				// animation is used instead.
				if (!Animations.TryRunOrDefault(Visual, "Kind", extra.DecoratorKind)) {
					Animations.TryRunOrDefault(Visual, "Default", "Die");
				}
			}

			protected override void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset, Vector2 cellSize, Vector2 scaleFactor, Color4 color)
			{
				base.PrepareForRender(renderer, cellPosition, Vector2.Zero, cellSize, scaleFactor, color);
			}

			protected override bool IsHitAllowed(ICellContent sender, CellContentHit hit) => false;

			protected override void HitParts(CellContentHit hit, int startLevel, int destinationLevel, out Animation animation) => animation = null;

			protected override void BreakMechanic(int fromLevel, Animation animation)
			{
			}

			public void Rotate(Direction direction)
			{
				// The state name is the direction's name.
				Animations.TryRunOrDefault(Visual, "Direction", direction.ToString());
			}

			public void Spawn()
			{
				Animations.TryRunOrDefault(Visual, "Default", "Action");
			}
			
		}
	}
}
