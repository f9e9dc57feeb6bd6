/*
 * Core contract for anything placed on the board: identity, interaction layer, size and parts,
 * flags for fixed, wrapping and solid behavior, goal and valueness queries, wrapping other
 * mechanics, and rendering through a layered renderer.
 */
using System;
using System.Collections.Generic;
using Lime;
using Match3.Game.Common;

namespace Match3.Game.Mechanics
{
	public interface IMechanic : IDisposable, IMechanicTarget
	{
		object KindId { get; }
		int InteractionLayer { get; }
		bool IsFixed { get; }
		bool IsWrapper { get; }
		bool IsSolid { get; }
		Size Size { get; }
		IReadOnlyDictionary<IntVector2, ICellContent> Parts { get; }
		bool FreezeContentAnimation { get; }
		bool FreezeContentMovement { get; }
		GoalType? OwnGoalType { get; }

		// Render is unified for chips, blockers, etc
		int GetCurrentPossibleDamageCount();
		Dictionary<GoalType, int> GetValueness(ISet<IntVector2> localPositionsOfEffect);
		bool TryWrapAround(IntVector2 offset, IMechanic mechanic);
		/// <summary>
		/// Returns each wrapped mechanic with its offset as a read-only collection of tuples.
		/// </summary>
		IReadOnlyCollection<(IntVector2 offset, IMechanic mechanic)> Unwrap();
		IEnumerable<GoalType> GetGoalParts();

		void Render(ILayeredRenderer renderer, IntVector2 coordinate, Vector2 cellPosition, Vector2 cellOffset, Vector2 size, Color4 color, Vector2 scaleFactor, Vector2 renderOffset = default, byte? stencilValue = default);
	}
}
