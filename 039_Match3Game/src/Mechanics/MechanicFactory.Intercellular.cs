/*
 * Base class for mechanics attached to one edge of a cell. It stores the anchor direction and
 * adjusts each render job's priority by that edge, leaving hitting, damage reset and extra removal
 * to subclasses.
 */
using System.Collections.Generic;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;

namespace Match3.Game.Mechanics
{ 
	public static partial class MechanicFactory
	{
		private abstract class Intercellular : LayeredMechanic, IIntercellular
		{
			public abstract bool TryHit(CellMechanic.CellContentHit hit);

			public abstract void ResetDamage();

			public abstract bool TryRemoveExtraData(ICollection<ICellExtraData> extras, out ICellExtraData removedExtra);
			
			public Direction Anchor { get; }

			protected Intercellular(Node container, IMechanicType type, Direction anchor, int level) : base(container, type, level)
			{
				Anchor = anchor;
			}

			protected override SimpleRenderJob GetRenderJob(IntVector2 coordinate, Vector2 offset, byte? stencilValue)
			{
				// The edge offset is added to the base priority, so a job at 100 anchored Down
				// becomes 120 and one anchored Up becomes 80.
				int AnchorPriority(Direction anchor)
				{
					switch (anchor)
					{
						case Direction.Up:
							return -20;
						case Direction.Down:
							return 20;
						case Direction.Left:
							return -10;
						case Direction.Right:
							return 10;
						default:
							return 0;
					}
				}

				var job = base.GetRenderJob(coordinate, offset, stencilValue);
				job.Priority += AnchorPriority(Anchor);
				return job;
			}
		}
	}
}
