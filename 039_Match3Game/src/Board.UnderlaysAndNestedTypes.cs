/*
 * Keeps the board's spawn areas, spawner groups, spawn rules and underlay mechanics, and defines
 * small nested helpers for widgets, rendering and glow effects. The areas map (area id to
 * coordinates) mirrors the SpawnAreaExtra on each cell: InitializeSpawnAreas builds the map from
 * those extras, and AddSpawnAreaPart and RemoveSpawnAreaPart change both sides together. Underlays
 * are keyed by their anchor coordinate. TrySetupUnderlay composes a mechanic into every cell it
 * covers before recording it, and TryRemoveUnderlay decomposes those cells before dropping the
 * entry. The nested types cover pooled widget clones, a render job that restores the visual it
 * changes, a neighbour-driven glow tint and a priority-ordered render queue.
 */
#pragma warning disable 649
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Components;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Extra;
using EntriesDescription = Match3.Game.Common.Extra.EntriesDescription;
using Match3.Game.Common.Extra.SpawnEntries;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;
using Cyvinix.Core1.Common.Utils;

namespace Match3.Game
{
	public partial class Board
	{
		public delegate bool CellPositionChecker(IntVector2 pos);
		public delegate bool CellChecker(Cell cell);

		/// <summary>
		/// Fills areas from the cells' extras: a cell whose SpawnAreaExtra lists areas 1 and 3 adds
		/// its coordinate under both ids.
		/// </summary>
		protected void InitializeSpawnAreas()
		{
			foreach (var cell in EnumerateCells()) {
				if (CellExtraFactory.TryGet<SpawnAreaExtra>(cell.Extras, out var spawnAreaExtra)) {
					foreach (int id in spawnAreaExtra.AreasIds) {
						areas.AppendValueCollectionOrCreate(id, cell.Coordinate);
					}
				}
			}
		}

		/// <summary>
		/// Off-board coordinates are ignored. A coordinate already in the area returns early, so
		/// the cell's extras are left alone. Otherwise the cell gets a new SpawnAreaExtra or has
		/// the id appended, and the Contains check keeps the id list free of duplicates.
		/// </summary>
		protected void AddSpawnAreaPart(int areaId, IntVector2 coordinate)
		{
			if (!TryGetCell(coordinate, out var cell)) {
				return;
			}
			if (!areas.TryGetValue(areaId, out var area)) {
				areas.Add(areaId, new HashSet<IntVector2> { coordinate });
			} else if (!area.Add(coordinate)) {
				return;
			}
			if (!CellExtraFactory.TryGet<SpawnAreaExtra>(cell.Extras, out var spawnAreaExtra)) {
				cell.Extras.Add(new SpawnAreaExtra(areaId));
			} else if (!spawnAreaExtra.AreasIds.Contains(areaId)) {
				spawnAreaExtra.AreasIds.Add(areaId);
			}
		}

		/// <summary>
		/// Mirrors AddSpawnAreaPart: an unknown area, or a coordinate not in it, changes nothing.
		/// An area that becomes empty keeps its key, so GetSpawnAreaParts then yields an empty set.
		/// </summary>
		protected void RemoveSpawnAreaPart(int areaId, IntVector2 coordinate)
		{
			if (!areas.TryGetValue(areaId, out var area)) {
				return;
			}
			if (!area.Remove(coordinate)) {
				return;
			}
			if(!TryGetCell(coordinate, out var cell)) {
				return;
			}
			if (!CellExtraFactory.TryGet<SpawnAreaExtra>(cell.Extras, out var spawnAreaExtra)) {
				return;
			}
			spawnAreaExtra.AreasIds.Remove(areaId);
			// The extra is dropped once its last id is gone, so no cell keeps an empty
			// SpawnAreaExtra.
			if (spawnAreaExtra.AreasIds.Count == 0) {
				cell.Extras.Remove(spawnAreaExtra);
			}
		}

		protected IEnumerable<IntVector2> GetSpawnAreaParts(int areaId)
		{
			var actual = areas.GetValueOrDefault(areaId);
			return actual ?? Enumerable.Empty<IntVector2>();
		}

		/// <summary>
		/// Group 0 builds a new SpawnerGroup on every call, so two calls with 0 never share an
		/// instance. Any other id is looked up in spawnerGroups, and CreateNew supplies the group
		/// when that id has no entry yet.
		/// </summary>
		public SpawnerGroup GetSpawnGroup(int group)
		{
			SpawnerGroup CreateNew() => new SpawnerGroup();
			return group == 0 ? CreateNew() : spawnerGroups.GetValueOrCreateAndAdd(group, CreateNew);
		}

		protected bool IsSpawnAllowed(ItemKind spawnKind)
		{
			// Wraps a bare item kind in a SpawnKind with a SpecificLevel, so both overloads apply
			// one set of rules.
			return IsSpawnAllowed(new EntriesDescription.SpawnKind(spawnKind, new EntriesDescription.SpecificLevel()));
		}

		protected bool IsSpawnAllowed(EntriesDescription.SpawnKind spawnKind)
		{
			// Spawn kinds that carry no item are always allowed.
			if (!spawnKind.TryGetItem(out var kind)) {
				return true;
			}
			switch (kind) {
				case ItemKind.ItemCornerstoneKind:
					// Cornerstones need SpawnMoreStones above zero. A StonesBoardLimit of 0 means
					// no cap; with a limit of 3 and 3 cornerstones already counted, the spawn is
					// refused.
					return SpawnMoreStones > 0 && (StonesBoardLimit is 0 || CalcCountOfCornerstonesOnBoard(true) < StonesBoardLimit);
				case ItemKind.None:
					return false;
				default:
					return true;
			}
		}

		bool ISpawnResolver.IsSpawnAllowed(EntriesDescription.SpawnKind spawnKind)
		{
			return IsSpawnAllowed(spawnKind);
		}

		public IReadOnlyDictionary<IntVector2, List<IMechanic>> Underlays => underlays;

		protected void CreateUnderlays() => CreateUnderlaysInCells(EnumerateCells());

		/// <summary>
		/// For each cell, a bubble and then a pad mechanic are built from its extras. The result of
		/// TrySetupUnderlay is not checked, so a mechanic that fails to compose is never recorded
		/// in underlays.
		/// </summary>
		protected void CreateUnderlaysInCells(IEnumerable<Cell> cells)
		{
			foreach (var cell in cells) {
				if (CellExtraFactory.TryGet<BubbleExtra>(cell.Extras, out var bubbleExtra)
					 && MechanicFactory.TryCreate(mechanicsContainer, bubbleExtra, out var bubble)) {
					TrySetupUnderlay(cell.Coordinate, bubble);
				}
				if (CellExtraFactory.TryGet<PadExtra>(cell.Extras, out var padExtra)
					 && MechanicFactory.TryCreate(mechanicsContainer, padExtra, out var pad)) {
					TrySetupUnderlay(cell.Coordinate, pad);
				}
			}
		}

		/// <summary>
		/// Each covered cell takes the mechanic part at its offset from the anchor: anchor (2,3)
		/// and cell (3,3) use Parts[(1,0)]. On the first TryCompose failure this returns false
		/// without recording the mechanic. Cells composed before that failure are left as they are.
		/// </summary>
		protected bool TrySetupUnderlay(IntVector2 position, IMechanic mechanic)
		{
			foreach (Cell cell in EnumerateMechanicCells(position, mechanic)) {
				IntVector2 relativePosition = cell.Coordinate - position;
				if (!cell.Content.TryCompose(mechanic.InteractionLayer, mechanic.Parts[relativePosition])) {
					return false;
				}
			}
			underlays.AppendValueCollectionOrCreate(position, mechanic);
			return true;
		}

		protected bool TryRemoveUnderlay(IntVector2 position, IMechanic mechanic, bool disposeImmediately = true) => TryRemoveUnderlay(position, m => m == mechanic, disposeImmediately);

		/// <summary>
		/// Removes at most one mechanic: the first one at position that the selector accepts, or
		/// simply the first when the selector is null. Each of its cells is decomposed on its
		/// interaction layer, and the matching extra data is taken out of the cell's extras.
		/// </summary>
		protected bool TryRemoveUnderlay(IntVector2 position, Func<IMechanic, bool> selector, bool disposeImmediately = true)
		{
			if (!underlays.TryGetValue(position, out var underlayList)) {
				return false;
			}
			foreach (IMechanic mechanic in underlayList) {
				if (selector is not null && !selector(mechanic)) {
					continue;
				}
				foreach (Cell cell in EnumerateMechanicCells(position, mechanic)) {
					if (cell.Content.TryDecompose(mechanic.InteractionLayer, out var cellContent)) {
						cellContent.TryRemoveExtraData(cell.Extras, out _);
					}
				}
				underlays[position].Remove(mechanic);
				// The key is deleted when its list empties, so Underlays never holds an empty list
				// for a position.
				if (underlays[position].Count is 0) {
					underlays.Remove(position);
				}
				// When disposeImmediately is false, the caller is left to dispose the detached
				// mechanic.
				if (disposeImmediately) {
					mechanic.Dispose();
				}
				// This return must come right after the Remove: continuing the foreach over the
				// modified list would throw InvalidOperationException.
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only anchor cells have an entry in Underlays. A cell with an entry counts its mechanics
		/// that the selector accepts (null accepts all) and skips its extras. Every other cell,
		/// including a non-anchor cell covered by a multi-cell mechanic, counts its TExtra extras
		/// instead. With currentAreaOnly set, only cells marked isLongboardExclusive are counted.
		/// </summary>
		public int GetUnderlaysCount<TExtra>(Func<IMechanic, bool> selector, bool currentAreaOnly = false) where TExtra : ICellExtraData
		{
			int count = 0;
			foreach (var cell in EnumerateCells())  {
				if (currentAreaOnly && !cell.isLongboardExclusive)
					continue;
				if (Underlays.TryGetValue(cell.Coordinate, out var mechanics)) {
					foreach (IMechanic mechanic in mechanics) {
						if (selector is null || selector(mechanic)) {
							count++;
						}
					}
				} else {
					count += CellExtraFactory.CountOf<TExtra>(cell.Extras);
				}
			}
			return count;
		}

		protected static readonly Vertex[] galantineVertices = new Vertex[10];

		/// <summary>
		/// Starts at the origin, walks the eight neighbours in a ring and repeats (-1, 0) at the
		/// end so the ring closes. The ten entries match the length of galantineVertices.
		/// </summary>
		protected static readonly IntVector2[] fanOffsets = {
			new IntVector2(0, 0), new IntVector2(-1, 0), new IntVector2(-1, -1), new IntVector2(0, -1),
			new IntVector2(1, -1), new IntVector2(1, 0), new IntVector2(1, 1), new IntVector2(0, 1),
			new IntVector2(-1, 1), new IntVector2(-1, 0)
		};
		private static readonly Vertex[] fanVertices = new Vertex[4];

		/// <summary>
		/// One static instance shared by every board, so anything added to it would be seen by all
		/// its users.
		/// </summary>
		protected static readonly List<IMechanic> NoMechanics = new List<IMechanic>(0);

		/// <summary>
		/// Weak references let the four render textures be collected when nothing else holds them.
		/// </summary>
		private static WeakReference<RenderTexture>[] plagueCachedRenderTargets = {
			new WeakReference<RenderTexture>(null),
			new WeakReference<RenderTexture>(null),
			new WeakReference<RenderTexture>(null),
			new WeakReference<RenderTexture>(null) };

		private bool CanSpreadDesert(IntVector2 from, Direction direction)
		{
			IntVector2 pos = from + DirectionHelpers.ToIntVector(direction);
			// IsValidCell is evaluated first, so GetCell is only called for on-board positions.
			// Spreading also needs a Desert blocker in the neighbour and no wall between the two
			// cells.
			return IsValidCell(pos) && GetCell(pos).blocked == CellBlocker.Desert
				&& !IsWallInDirection(from, direction);
		}

		private bool CanIgniteDesert(IntVector2 from, Direction direction)
		{
			IntVector2 pos = from + DirectionHelpers.ToIntVector(direction);
			// Same bounds and wall rules as CanSpreadDesert, but it needs the neighbour's flag to
			// be set instead of a Desert blocker.
			return IsValidCell(pos) && GetCell(pos).flag && !IsWallInDirection(from, direction);
		}

		/// <summary>
		/// Pools widget clones in one queue per template name. Fetch dequeues when possible and
		/// otherwise clones the template from BoardAnimsFrame, returning null when no template of
		/// that name exists. Reserve pre-clones 20, and Store puts an item under whatever type name
		/// it is given.
		/// </summary>
		private class MarbleWidgetPool
		{
			private const int DefaultReserveCount = 20;
			private readonly Dictionary<string, ConcurrentQueue<Widget>> pool;
			private readonly Board manager;

			public MarbleWidgetPool(Board board)
			{
				pool = new Dictionary<string, ConcurrentQueue<Widget>>();
				manager = board;
			}

			public Widget Fetch(string type)
			{
				if (pool.TryGetValue(type, out var queue)) {
					if (queue.TryDequeue(out var result)) {
						return result;
					}
				}
				if (!TryGetTemplate(type, out var template)) {
					return null;
				}
				return template.Clone<Widget>();
			}

			public void Store(Widget item, string type)
			{
				pool.GetValueOrCreateAndAdd(type).Enqueue(item);
			}

			public void Reserve(string type)
			{
				if (!TryGetTemplate(type, out var template)) {
					return;
				}
				var queue = pool.GetValueOrCreateAndAdd(type);
				for (int i = 0; i < DefaultReserveCount; i++) {
					queue.Enqueue(template.Clone<Widget>());
				}
			}

			private bool TryGetTemplate(string type, out Widget widget)
			{
				return manager.BoardAnimsFrame.TryFind(type, out widget);
			}
		}

		private class BonusRenderJob : SimpleRenderJob
		{
			private readonly Color4 GlobalColor;
			private readonly float Highlight;

			public float Scale { get; set; }

			public BonusRenderJob(int priority, BoardLayer boardLayer, Widget visual, Color4 globalColor, Vector2 offset, float highlight, float scale = 1.0f)
			{
				Priority = priority;
				BoardLayer = boardLayer;
				Offset = offset;
				Scale = scale;
				Visual = visual;
				GlobalColor = globalColor;
				Highlight = highlight;
			}

			/// <summary>
			/// Tints and scales the shared Visual only for the duration of the draw, then restores
			/// the color and divides the scale back. With Highlight above zero, a second pass uses
			/// Burn blending with alpha scaled by Highlight, so 0.5 halves the overlay's alpha.
			/// Restoring the saved color undoes both multiplications.
			/// </summary>
			public override void Render(ILayeredRenderer renderer)
			{
				if (renderer is null) {
					return;
				}
				Color4 actualColor = Visual.Color;
				Visual.Color *= GlobalColor;
				Visual.Scale *= Scale;
				renderer.PrepareRender(Visual, BoardLayer, Offset);
				renderer.PerformRender(StencilValue);
				if(Highlight > 0) {
					Blending actualBlending = Visual.Blending;
					Visual.Blending = Blending.Burn;
					Visual.Color *= Color4.FromFloats(1, 1, 1, Highlight);
					renderer.PrepareRender(Visual, BoardLayer, Offset);
					renderer.PerformRender(StencilValue);
					Visual.Blending = actualBlending;
				}
				Visual.Color = actualColor;
				Visual.Scale /= Scale;
			}
		}

		/// <summary>
		/// Tints four side glows toward the color of a marble in the adjacent cell in that
		/// direction, or toward white when there is none. The constructor snaps the colors at once;
		/// after that each color moves at 10 units per second in RGB space.
		/// </summary>
		private class FlashBonusGlowEffect
		{
			private struct Part
			{
				public Widget Widget;
				public Vector3 Color;
				public IntVector2 Direction;
			}

			private readonly Item item;
			private readonly Part[] parts;

			private readonly Board board;

			public FlashBonusGlowEffect(Item item, Widget root, Board board)
			{
				this.item = item;
				this.board = board;
				parts = new Part[4];
				parts[0].Direction = IntVector2.Left;
				parts[0].Widget = root["GlowLeft"];
				parts[1].Direction = IntVector2.Up;
				parts[1].Widget = root["GlowTop"];
				parts[2].Direction = IntVector2.Right;
				parts[2].Widget = root["GlowRight"];
				parts[3].Direction = IntVector2.Down;
				parts[3].Widget = root["GlowBottom"];
				UpdateColors(0, true);
			}

			public void Update(float delta)
			{
				UpdateColors(delta, false);
			}

			private void UpdateColors(float delta, bool immediate)
			{
				// An item without a cell keeps its current glow colors.
				if (item.cell == null) {
					return;
				}
				IntVector2 pos = item.cell.Position;
				for (int i = 0; i < parts.Length; i++) {
					Vector3 color = Vector3.One;
					IntVector2 checkPos = pos + parts[i].Direction;
					if (board.IsValidCell(checkPos)) {
						Cell cell = board.GetCell(checkPos);
						if (cell.Item != null && cell.Item.IsMarble) {
							color = (Vector3)board.GetMarbleColor(cell.Item.kind).ToVector4();
						}
					}
					if (immediate) {
						parts[i].Color = color;
					} else {
						float changing = delta * 10;
						Vector3 colorDiff = color - parts[i].Color;
						// Snaps to the target when the remaining distance fits within this frame's
						// step: with delta 0.016 the step is 0.16, so a gap of 0.1 closes at once.
						if (changing.Sqr() >= colorDiff.SqrLength) {
							parts[i].Color = color;
						} else {
							parts[i].Color += colorDiff.Normalized * changing;
						}
					}
					// Only RGB is replaced; the widget's existing alpha is copied back into the
					// new color.
					byte alpha = parts[i].Widget.Color.A;
					var newColor = Color4.FromFloats(
						parts[i].Color.X,
						parts[i].Color.Y,
						parts[i].Color.Z,
						1.0f);
					newColor.A = alpha;
					parts[i].Widget.Color = newColor;
				}
			}
		}

		/// <summary>
		/// Jobs are ordered by priority alone, so two jobs with the same priority count as equal.
		/// With priorities 5, 2, 5, the second 5 is rejected with a warning, and Render draws 2 and
		/// then 5 before clearing the queue.
		/// </summary>
		private class RenderQueue
		{
			private readonly SortedSet<IMechanicRenderJob> queue;
			private static readonly IComparer<IMechanicRenderJob> JobPriorityComparer = Comparer<IMechanicRenderJob>.Create(
				(lhs, rhs) => Comparer<int>.Default.Compare(lhs.Priority, rhs.Priority));

			public RenderQueue()
			{
				queue = new SortedSet<IMechanicRenderJob>(JobPriorityComparer);
			}

			public void Enqueue(IMechanicRenderJob renderJob)
			{
				if (queue.Add(renderJob)) {
					return;
				}
				Log.Instance.Warning($"Can't enqueue renderJob with priority: {renderJob.Priority.ToString()}");
			}

			public void Render(ILayeredRenderer renderer)
			{
				foreach (var item in queue) {
					item.Render(renderer);
				}
				queue.Clear();
			}
		}

		private enum PlagueDistortionType
		{
			t1, t1b, t1c, t2a, t2b, t3, t4
		}

		public enum GalantineTextureType
		{
			Empty,
			Marble,
			Egg
		}

		public enum MarbleTextureType
		{
			ItemWithShadow,
			OnlyItem,
			OnlyShadow,
			BigShadowForFlying,
		}

		public enum SpawnPriorityType
		{
			NoneGoalItemsCells,
			NoneGoalBlockersCells,
			EmptyOrWithButterCells,
			GoalBlockersCells,
			GoalItemsCells,
			TrashCells,
			HardTrashCells,
			MovingHardTrashCells,
			KiteBonusCells,
			BombBonusCells,
			LineBonusCells,
			FlashBonusCells
		};
	}
}
