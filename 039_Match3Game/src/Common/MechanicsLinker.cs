/*
 * Groups board cells that hold linked mechanics into connected groups and tells each mechanic
 * which neighbours share its group. Mechanics are partitioned by LinkedMechanicId. Each id owns a
 * LinkedMechanicsDescription, sized from the resolver's board size when the id is first
 * registered. A description stores mechanics by position plus a grid of group ids, where -1 means
 * none. Registering merges groups along right and down links, then sends connection bit masks to
 * nearby mechanics through RefreshConnections.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Lime;

namespace Match3.Game.Common
{
	public class MechanicsLinker : Disposable
	{
		private class LinkedMechanicsDescription : Disposable
		{
			/// <summary>
			/// The order fixes the mask bit layout. Bit 0 is the cell itself, and bits 1 to 8 are
			/// Left+Up, Up, Right+Up, Right, Right+Down, Down, Left+Down and Left. A mechanic with
			/// no same-group neighbours gets the mask 1.
			/// </summary>
			private static readonly IntVector2[] connectionOffsets = new[]
			{
				IntVector2.Zero,
				IntVector2.Left + IntVector2.Up,
				IntVector2.Up,
				IntVector2.Right + IntVector2.Up,
				IntVector2.Right,
				IntVector2.Right + IntVector2.Down,
				IntVector2.Down,
				IntVector2.Left + IntVector2.Down,
				IntVector2.Left,
			};

			private readonly Dictionary<IntVector2, ILinkedMechanic> linkedEntries;
			/// <summary>
			/// Group id for each in-field cell, indexed [x, y], where -1 means ungrouped.
			/// </summary>
			private readonly int[,] mappedGroups;
			private readonly Size fieldSize;
			/// <summary>
			/// Source of fresh group ids; RecalculateGroup resets it to 0.
			/// </summary>
			private int nextGroupIndex;

			public LinkedMechanicsDescription(Size fieldSize)
			{
				linkedEntries = new Dictionary<IntVector2, ILinkedMechanic>();
				mappedGroups = new int[fieldSize.Width, fieldSize.Height];
				mappedGroups.Fill(-1);
				this.fieldSize = fieldSize;
			}

			public void Register(IntVector2 position, ILinkedMechanic linkedMechanic)
			{
				ThrowIfDisposed();
				if (linkedMechanic == null) {
					return;
				}
				// If a mechanic is already registered at this position, the existing one stays and
				// the call does nothing else.
				if (!linkedEntries.TryAdd(position, linkedMechanic)) {
					return;
				}
				CalculateGroup(position);
				RefreshAdjacentLinks(position);
			}

			public void Unregister(IntVector2 position)
			{
				ThrowIfDisposed();
				if (!linkedEntries.Remove(position)) {
					return;
				}
				// Only this cell's id is cleared. Neighbours keep their ids, so removing a
				// bridging cell does not split a group until RecalculateGroup runs.
				TrySetGroupIndexByPosition(position, -1);
				RefreshAdjacentLinks(position);
			}

			/// <summary>
			/// Finds the mechanic with Equals in a linear scan over the entries, then reads the
			/// group id stored at its position.
			/// </summary>
			public bool TryGetMechanicGroupId(ILinkedMechanic linkedMechanic, out int groupId)
			{
				ThrowIfDisposed();
				if (linkedMechanic != null) {
					foreach (var (mechanicPosition, mechanic) in linkedEntries) {
						if (mechanic.Equals(linkedMechanic)) {
							return TryGetGroupIndexByPosition(mechanicPosition, out groupId);
						}
					}
				}
				groupId = -1;
				return false;
			}

			/// <summary>
			/// Scans the grid row by row, so positions come out ordered by y and then by x. Any
			/// non-negative id returns true, even when no cell carries it.
			/// </summary>
			public bool TryGetGroupPositions(int groupId, out List<IntVector2> positions)
			{
				ThrowIfDisposed();
				if (groupId < 0) {
					positions = new List<IntVector2>(0);
					return false;
				}
				positions = new List<IntVector2>();
				for (var y = 0; y < fieldSize.Height; y++) {
					for (var x = 0; x < fieldSize.Width; x++) {
						if (mappedGroups[x, y] == groupId) {
							positions.Add(new IntVector2(x, y));
						}
					}
				}
				return true;
			}

			/// <summary>
			/// Clears every id and regroups each registered in-field position from scratch, in
			/// dictionary enumeration order.
			/// </summary>
			public void RecalculateGroup()
			{
				ThrowIfDisposed();
				nextGroupIndex = 0;
				mappedGroups.Fill(-1);
				foreach (var position in linkedEntries.Keys.Where(IsFieldContains)) {
					CalculateGroup(position);
					RefreshAdjacentLinks(position);
				}
			}

			protected override void PerformDispose()
			{
				linkedEntries.Clear();
			}

			private void CalculateGroup(IntVector2 position)
			{
				if (!linkedEntries.TryGetValue(position, out var mechanic)) {
					return;
				}
				if (!TryGetGroupIndexByPosition(position, out var mechanicIndex)) {
					return;
				}
				// An ungrouped cell gets a fresh id. For example, A at (0,0) with HasLinkRight on
				// an empty grid gets id 0, and (1,0) is stamped 0 as well even if nothing is
				// registered there. A mechanic registered at (1,0) later joins group 0.
				var index = mechanicIndex >= 0 ? mechanicIndex : nextGroupIndex++;
				if (mechanic.HasLinkRight) {
					var position3 = position + IntVector2.Right;
					index = GroupWith(position3, index);
					_ = TrySetGroupIndexByPosition(position3, index);
				}
				if (mechanic.HasLinkDown) {
					var position4 = position + IntVector2.Down;
					index = GroupWith(position4, index);
					_ = TrySetGroupIndexByPosition(position4, index);
				}
				_ = TrySetGroupIndexByPosition(position, index);
				return;

				[ExcludeFromCodeCoverage]
				int GroupWith(IntVector2 target, int index)
				{
					if (!TryGetGroupIndexByPosition(target, out var targetMechanicIndex)) {
						return index;
					}
					var min = Mathf.Min(index, targetMechanicIndex);
					if (min == -1) {
						return index;
					}
					var max = Mathf.Max(index, targetMechanicIndex);
					for (var y = 0; y < fieldSize.Height; y++) {
						for (var x = 0; x < fieldSize.Width; x++) {
							if (mappedGroups[x, y] == min) {
								mappedGroups[x, y] = max;
								RefreshAdjacentLinks(new IntVector2(x, y));
							}
						}
					}
					return max;
				}
			}

			private int GetConnectionsFor(IntVector2 center)
			{
				// Bit i is set when the cell at connectionOffsets[i] holds a registered mechanic
				// with the centre's group id. Out-of-field centres yield 0.
				if (!TryGetGroupIndexByPosition(center, out var groupIndexCenter)) {
					return 0;
				}
				var result = 0;
				for (var i = 0; i < connectionOffsets.Length; i++) {
					var position = center + connectionOffsets[i];
					if (linkedEntries.ContainsKey(position) &&
					    TryGetGroupIndexByPosition(position, out var groupIndexAdjacent) 
					    && groupIndexAdjacent == groupIndexCenter) {
						result |= 1 << i;
					}
				}
				return result;
			}

			private bool TrySetGroupIndexByPosition(IntVector2 position, int groupIndex)
			{
				if (!IsFieldContains(position)) {
					return false;
				}
				mappedGroups[position.X, position.Y] = groupIndex;
				return true;
			}

			private bool TryGetGroupIndexByPosition(IntVector2 position, out int groupIndex)
			{
				if (!IsFieldContains(position)) {
					groupIndex = -1;
					return false;
				}
				groupIndex = mappedGroups[position.X, position.Y];
				return true;
			}

			private void RefreshAdjacentLinks(IntVector2 pivot)
			{
				for (var i = -1; i <= 1; i++) {
					for (var j = -1; j <= 1; j++) {
						var position = pivot + new IntVector2(j, i);
						var connectionFlag = GetConnectionsFor(position);
						// Any registered in-field cell always sets its own bit 0. A zero mask
						// therefore comes only from empty or out-of-field cells, and those are
						// skipped.
						if (connectionFlag == 0) {
							continue;
						}
						if (linkedEntries.TryGetValue(position, out var mechanic)) {
							mechanic.RefreshConnections(connectionFlag);
						}
					}
				}
			}
			
			private bool IsFieldContains(IntVector2 position)
			{
				return position.X >= 0 && position.X < fieldSize.Width && position.Y >= 0 && position.Y < fieldSize.Height;
			}
		}

		/// <summary>
		/// One description per LinkedMechanicId, keyed by the id object's equality.
		/// </summary>
		private readonly Dictionary<object, LinkedMechanicsDescription> descriptions;
		private ILinkerResolver resolver;

		public MechanicsLinker(ILinkerResolver linkerResolver)
		{
			descriptions = new Dictionary<object, LinkedMechanicsDescription>();
			resolver = linkerResolver;
		}

		public void Register(IntVector2 position, ILinkedMechanic linkedMechanic)
		{
			ThrowIfDisposed();
			if (linkedMechanic == null) {
				return;
			}
			if (!descriptions.TryGetValue(linkedMechanic.LinkedMechanicId, out var mechanicsDescription)) {
				// The board size is read only when an id is first seen, so the grid for that id
				// keeps this size.
				mechanicsDescription = new LinkedMechanicsDescription(resolver.GetBoardSize());
				descriptions.Add(linkedMechanic.LinkedMechanicId, mechanicsDescription);
			}
			mechanicsDescription.Register(position, linkedMechanic);
		}

		public void Unregister(IntVector2 position, ILinkedMechanic linkedMechanic)
		{
			ThrowIfDisposed();
			if (linkedMechanic == null) {
				return;
			}
			// Does nothing if no mechanic with this id has ever been registered.
			descriptions.GetValueOrDefault(linkedMechanic.LinkedMechanicId)?.Unregister(position);
		}

		/// <summary>
		/// Returns every in-field cell with the mechanic's group id, including cells stamped
		/// through links that hold no registered mechanic. Returns an empty list if any lookup
		/// fails.
		/// </summary>
		public List<IntVector2> GetPositionsLinkedWith(ILinkedMechanic linkedMechanic)
		{
			ThrowIfDisposed();
			if (descriptions.TryGetValue(linkedMechanic.LinkedMechanicId, out var mechanicsDescription) 
			    && mechanicsDescription.TryGetMechanicGroupId(linkedMechanic, out var mechanicGroupId) 
			    && mechanicsDescription.TryGetGroupPositions(mechanicGroupId, out var mechanicGroupPositions)) {
				return mechanicGroupPositions;
			}
			return new List<IntVector2>(0);
		}

		public void RecalculateGroup(ILinkedMechanic linkedMechanic)
		{
			ThrowIfDisposed();
			descriptions.GetValueOrDefault(linkedMechanic.LinkedMechanicId)?.RecalculateGroup();
		}

		public void Clear()
		{
			ThrowIfDisposed();
			// After clearing, the next Register for any id builds a fresh description using the
			// resolver's current board size.
			descriptions.Clear();
		}

		protected override void PerformDispose()
		{
			descriptions.Clear();
			resolver = null;
		}
	}
}
