/*
 * Counts the remaining targets of quad-slice, cover-fold and trash-pack mechanics, and shows or
 * hides attached widgets by whether they overlap the visible longboard areas. It also pools marble
 * widgets and keeps the decorator and intercellular registries. Each registry pairs a
 * position-keyed map of lists with a description map keyed by the mechanic instance, and the setup
 * and removal methods change both together. Intercellulars built from cell extras are queued in
 * pendingIntercellulars rather than registered directly. Mechanic lookup, centring and the
 * look-ahead search over later longboard areas read these maps along with the mechanics, blocker,
 * chip and underlay collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Lime;
using Cyvinix.Core1.Common.Utils;
using Match3.Game.Common;
using Match3.Game.Common.Extra;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;
using Widget = Lime.Widget;

namespace Match3.Game
{
	public partial class Board :
		LogicBoard,
		IContextSeeker,
		ILinkerResolver,
		ILayeredRenderer,
		ISpawnResolver
	{
		/// <summary>
		/// Sums TargetsLeft over every IColorQuadSlices mechanic. When hitsById is given it also
		/// adds each quad's count under its Id, so two quads sharing an Id with 3 and 2 targets
		/// left store 5.
		/// </summary>
		public override int NumColorQuadSlicesHits(
			bool localOnLongboard = false,
			Dictionary<string, int> hitsById = null)
		{
			var accumulatedSlicesHits = 0;

			foreach (var (position, mechanic) in Mechanics)
			{
				if (!(mechanic is IColorQuadSlices quad))
				{
					continue;
				}

				// A quad counts as local when any one of its parts is in a longboard-exclusive
				// cell, not only when all of them are; parts are offsets from the mechanic's
				// anchor position.
				if (localOnLongboard &&
				    !quad.Parts.Keys.Any(ofs => IsLongboardExclusive(position + ofs)))
				{
					continue;
				}

				var quadSlicesHits = quad.TargetsLeft;
				accumulatedSlicesHits += quadSlicesHits;
				if (hitsById != null)
				{
					hitsById[quad.Id] = hitsById.GetValueOrDefault(quad.Id) + quadSlicesHits;
				}
			}

			return accumulatedSlicesHits;
		}

		public override int NumCoverFolds(bool localOnLongboard)
		{
			var coverFolds = 0;

			foreach (var (position, mechanic) in Mechanics)
			{
				// Unlike the quad and trash-pack counts, only the anchor position is tested here,
				// not each part.
				if (localOnLongboard && !IsLongboardExclusive(position))
				{
					continue;
				}

				if (!(mechanic is ICoverFold coverFold))
				{
					continue;
				}

				// Only folds with a From direction set and To still Undefined are counted.
				if (coverFold.From == Direction.Undefined ||
				    coverFold.To != Direction.Undefined)
				{
					continue;
				}

				++coverFolds;
			}

			return coverFolds;
		}

		/// <summary>
		/// Returns the number of trash packs, or the sum of their TargetsLeft when hits is true;
		/// for example, packs with 4 and 1 targets left give 2, or 5 with hits.
		/// </summary>
		public int NumTrashPacksHitPoints(bool localOnLongboard, bool hits = false)
		{
			var accumulatedEntities = 0;
			var accumulatedHits = 0;

			foreach (var (position, mechanic) in Mechanics)
			{
				if (!(mechanic is ITrashPack trashPack))
				{
					continue;
				}

				if (localOnLongboard && !trashPack.Parts.Keys.Any(ofs => IsLongboardExclusive(position + ofs)))
				{
					continue;
				}

				accumulatedHits += trashPack.TargetsLeft;
				++accumulatedEntities;
			}

			return !hits ? accumulatedEntities : accumulatedHits;
		}

		public virtual void AttachWidgetToCell(Widget widget, Cell cell)
		{
			AttachWidgetToPosition(widget, cell.Coordinate);
		}

		public void AttachWidgetToPosition(Widget widget, int x, int y)
		{
			AttachWidgetToPosition(widget, new IntVector2(x, y));
		}

		public void AttachWidgetToPosition(Widget widget, IntVector2 pos)
		{
			// A single cell is stored as a rectangle whose mins and maxs are the same.
			AttachWidgetToPosition(widget, pos, pos);
		}

		/// <summary>
		/// Records the widget with inclusive cell bounds as a weak reference, so the list does not
		/// keep widgets alive. Dead entries are marked null during the scan and pruned by one
		/// RemoveAll afterwards, because removing while indexing would skip items. The scan stops
		/// at the widget's own entry, so dead entries after it are left for a later call.
		/// </summary>
		public void AttachWidgetToPosition(Widget widget, IntVector2 mins, IntVector2 maxs)
		{
			if (attachedWidgets == null)
			{
				attachedWidgets =
					new List<(WeakReference<Widget> WeakReference, IntVector2 MinPos, IntVector2 MaxPos)>();
			}

			var emptyFound = false;
			var foundInRecord = false;
			var recordUpdate = false;

			for (var i = 0; i < attachedWidgets.Count; ++i)
			{
				var node = attachedWidgets[i];

				// node is a copy of a value tuple, so each change must be written back into
				// attachedWidgets[i] to stick.
				if (!node.WeakReference.TryGetTarget(out var attached))
				{
					node.WeakReference = null;
					attachedWidgets[i] = node;
					emptyFound = true;
					continue;
				}

				if (attached != widget)
				{
					continue;
				}

				foundInRecord = true;

				// The same widget with the same bounds leaves recordUpdate false, so its Visible
				// flag is not touched.
				if (node.MinPos == mins && node.MaxPos == maxs)
				{
					break;
				}

				node.MinPos = mins;
				node.MaxPos = maxs;
				attachedWidgets[i] = node;
				recordUpdate = true;
				break;
			}

			if (emptyFound)
			{
				attachedWidgets.RemoveAll(r => r.WeakReference == null);
			}

			if (!foundInRecord)
			{
				attachedWidgets.Add((
					new WeakReference<Widget>(widget), mins,
					maxs));

				recordUpdate = true;
			}

			// Until SetVisibleLongboardRange has been called, attached widgets keep whatever
			// visibility they already had.
			if (!recordUpdate || visibleLongboardRange == null)
			{
				return;
			}

			widget.Visible = IsInVisibleLongboardRange(mins, maxs);
		}

		/// <summary>
		/// Checks the widget's bounds against the num areas starting at index from, so from + num
		/// must not exceed LongboardAreas.Count. Mins are compared with &lt; against Right and
		/// Bottom and maxs with &gt;=, so with an area of Left 0 and Right 9, a widget spanning X
		/// 8..10 overlaps but one starting at X 9 does not.
		/// </summary>
		private bool IsInVisibleLongboardRange(IntVector2 mins, IntVector2 maxs)
		{
			var from = visibleLongboardRange.Item1;
			var num = visibleLongboardRange.Item2;

			for (var i = 0; i < num; ++i)
			{
				var area = LongboardAreas[from + i];
				var areaRect = area.Rect;

				if (maxs.X >= areaRect.Left &&
				    mins.X < areaRect.Right &&
				    maxs.Y >= areaRect.Top &&
				    mins.Y < areaRect.Bottom)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Repeating the current range returns early. Otherwise it stores the range and recomputes
		/// Visible for every live attached widget, pruning dead references the same way
		/// AttachWidgetToPosition does.
		/// </summary>
		public void SetVisibleLongboardRange(int startIdx, int count)
		{
			if (visibleLongboardRange != null &&
			    visibleLongboardRange.Item1 == startIdx &&
			    visibleLongboardRange.Item2 == count)
			{
				return;
			}

			visibleLongboardRange = Tuple.Create(startIdx, count);

			if (attachedWidgets == null)
			{
				return;
			}

			var emptyFound = false;

			for (var i = 0; i < attachedWidgets.Count; ++i)
			{
				var node = attachedWidgets[i];

				if (!node.WeakReference.TryGetTarget(out var attached))
				{
					node.WeakReference = null;
					attachedWidgets[i] = node;
					emptyFound = true;
					continue;
				}

				attached.Visible = IsInVisibleLongboardRange(node.MinPos, node.MaxPos);
			}

			if (emptyFound)
			{
				attachedWidgets.RemoveAll(r => r.WeakReference == null);
			}
		}

		public Matrix32 CalcTransitionToMechanicsContainerFor(Widget space)
		{
			return space.CalcTransitionToSpaceOf(mechanicsContainer);
		}

		public Vector2 CalcPositionInSpaceOfMechanicsContainerFor(Widget widget)
		{
			return widget.CalcPositionInSpaceOf(mechanicsContainer);
		}

		/// <summary>
		/// Takes a pooled marble when one is available and otherwise clones the node named type
		/// from BoardAnimsFrame.
		/// </summary>
		public Widget GetMarble(string type)
		{
			Widget marble = null;
			AcquireMarblePartial(type, ref marble);
			return (marble ?? BoardAnimsFrame.FindNode(type).Clone<Widget>());
		}

		/// <summary>
		/// Tries the board itself first and then a seeker over frame, passing the same
		/// analyzedObjects set to both.
		/// </summary>
		C IContextSeeker.FindContext<C>(
			Func<C, bool> predicate,
			HashSet<object> analyzedObjects)
		{
			if (ContextSeeker.AnalyzeObject(this, predicate, analyzedObjects, out C context))
			{
				return context;
			}
			return new DefaultNodesContextSeeker(frame).FindContext(predicate, analyzedObjects);
		}

		Size ILinkerResolver.GetBoardSize()
		{
			return new Size(Width, Height);
		}

		/// <summary>
		/// A pooled widget that has the named animation gets it applied at once, so it starts from
		/// that animation's pose.
		/// </summary>
		private void AcquireMarblePartial(string type, ref Widget item)
		{
			item = marbleWidgetPool.Fetch(type);
			if (item != null && item.TryRunAnimation("Default"))
			{
				item.ApplyAnimationImmediately(null, true);
			}
		}

		/// <summary>
		/// Resets scale, rotation, click handler, animation speed and the animation stop callbacks
		/// before pooling, so a reused marble keeps no handlers or transform from its last use.
		/// Each particle emitter is also sent OnStart through the listener interface.
		/// </summary>
		private void ReleaseMarblePartial(string type, Widget item)
		{
			if (item == null)
			{
				return;
			}

			item.Scale = Vector2.One;
			item.Rotation = 0;
			item.Clicked = null;
			item.AnimationSpeed = 1f;

			foreach (var p in item.DescendantsOf<ParticleEmitter>())
			{
				((ITangerinePreviewAnimationListener)p).OnStart();
			}

			foreach (var a in item.Animations)
			{
				a.Stopped = null;
				a.AssuredStopped = null;
			}

			marbleWidgetPool.Store(item, type);
		}

		private void CtorPartial()
		{
			// Reserves one pool slot for each marble index up to NumMarbles, keyed by that index's
			// animation widget id.
			marbleWidgetPool = new MarbleWidgetPool(this);
			for (int i = 0; i < NumMarbles; ++i)
			{
				marbleWidgetPool.Reserve(GetMarbleAnimationWidgetId(i));
			}
		}

		public IReadOnlyDictionary<IntVector2, List<IMechanic>> Decorators => decoratorsByPosition;

		protected virtual void CreateDecorators()
		{
			CreateDecoratorsInCells(EnumerateCells());
		}

		/// <summary>
		/// A spawner decorator is hooked to SpawnedCustom and rotated to the cell's fall direction
		/// only when its kind is non-empty, the factory creates it and registration succeeds. A
		/// crawler gets its Landing handler before registration, whatever TrySetupDecorator
		/// returns.
		/// </summary>
		protected void CreateDecoratorsInCells(IEnumerable<Cell> cells)
		{
			foreach (var cell in cells)
			{
				if (cell.Extras.TryGet(out SpawnerDecoratorExtra spawnerDecoratorExtra) &&
				    !string.IsNullOrEmpty(spawnerDecoratorExtra.DecoratorKind) &&
				    MechanicFactory.TryCreate(mechanicsContainer, spawnerDecoratorExtra, out ISpawnerDecorator spawnerDecorator) &&
				    TrySetupDecorator(cell.Coordinate, spawnerDecorator, spawnerDecoratorExtra))
				{
					cell.SpawnedCustom += spawnerDecorator.Spawn;
					spawnerDecorator.Rotate(cell.FallDirection);
				}

				if (cell.Extras.TryGet(out CrawlerExtra crawlerExtra) &&
				    MechanicFactory.TryCreate(mechanicsContainer, crawlerExtra, out ICrawler crawler))
				{
					crawler.Landing += OnCrawlerLanding;
					TrySetupDecorator(cell.Coordinate, crawler, crawlerExtra);
				}
			}
		}

		protected bool TrySetupDecorator(IntVector2 position, IMechanic decorator, ICellExtraData extra)
		{
			return TrySetupDecorator(new DecoratorDescription(position, decorator, extra));
		}

		/// <summary>
		/// decoratorDescriptions is keyed by the mechanic instance, so registering the same
		/// decorator twice fails. It then never appears twice in decoratorsByPosition.
		/// </summary>
		protected bool TrySetupDecorator(DecoratorDescription description)
		{
			if (!decoratorDescriptions.TryAdd(description.Decorator, description))
			{
				return false;
			}

			decoratorsByPosition.AppendValueCollectionOrCreate(description.Position, description.Decorator);
			return true;
		}

		protected bool TryRemoveDecorator(IntVector2 position, IMechanic mechanic, bool disposeImmediately = true) => TryRemoveDecorator(position, m => m == mechanic, disposeImmediately);

		/// <summary>
		/// Removes only the first decorator at the position that passes the selector; a null
		/// selector takes the first one. It returns right after Remove, so the foreach never
		/// continues over the changed list. An emptied list stays in decoratorsByPosition.
		/// </summary>
		protected bool TryRemoveDecorator(IntVector2 position, Func<IMechanic, bool> selector, bool disposeImmediately = true)
		{
			if (!decoratorsByPosition.TryGetValue(position, out var list))
			{
				return false;
			}

			foreach (var item in list)
			{
				if (selector != null && !selector(item))
				{
					continue;
				}

				decoratorsByPosition[position].Remove(item);
				decoratorDescriptions.Remove(item);
				if (disposeImmediately)
				{
					item.Dispose();
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// A cell with an entry in Decorators counts those that pass the selector, or all of them
		/// when selector is null. A cell with no entry falls back to counting TExtra items in its
		/// extras, and an entry holding an empty list counts zero.
		/// </summary>
		public int GetDecoratorsCount<TExtra>(Func<IMechanic, bool> selector, bool currentAreaOnly = false)
			where TExtra : ICellExtraData
		{
			var sum = 0;

			foreach (var cell in EnumerateCells())
			{
				if (currentAreaOnly && !cell.isLongboardExclusive)
				{
					continue;
				}

				if (Decorators.TryGetValue(cell.Coordinate, out var decorators))
				{
					foreach (var decorator in decorators)
					{
						if (selector?.Invoke(decorator) ?? true)
						{
							++sum;
						}
					}
				}
				else
				{
					sum += CellExtraFactory.CountOf<TExtra>(cell.Extras);
				}
			}

			return sum;
		}

		public IReadOnlyDictionary<IntVector2, List<IIntercellular>> Intercellulars => intercellulars;

		/// <summary>
		/// Only orthogonal neighbours qualify. For example, (2,3) to (3,3) gives diff (1,0) and
		/// searches to the right of the first cell, while a diagonal diff (1,1) has length 2 and
		/// fails.
		/// </summary>
		protected bool TryFindIntercellularBetween(
			IntVector2 coordinate1,
			IntVector2 coordinate2,
			out IntVector2 intercellularPosition,
			out IIntercellular intercellular
		)
		{
			var diff = coordinate2 - coordinate1;
			if (diff.ManhattanLength() != 1)
			{
				intercellularPosition = InvalidCell;
				intercellular = null;
				return false;
			}

			return TryFindIntercellularInDirection(coordinate1, diff.ToDirection(), out intercellularPosition, out intercellular);
		}

		/// <summary>
		/// An intercellular between two cells may be stored on either side. For Right from (2,3),
		/// it checks (2,3) for an item anchored Right, then (3,3) for one anchored Left. On failure
		/// intercellular is already null from the second lookup.
		/// </summary>
		public bool TryFindIntercellularInDirection(
			IntVector2 coordinate,
			Direction direction,
			out IntVector2 intercellularPosition,
			out IIntercellular intercellular
		)
		{
			IIntercellular GetWithAnchorOrDefault(IntVector2 position, Direction anchor)
			{
				return Intercellulars.TryGetValue(position, out var items)
					? items.Find(item => item.Anchor == anchor)
					: default;
			}

			// choose right intercellular if there are two intercellular in one direction, for example :right-hard-wall-half:
			intercellularPosition = coordinate;
			intercellular = GetWithAnchorOrDefault(intercellularPosition, direction);
			if (intercellular != null)
			{
				return true;
			}

			// search for intercellular in neighborhood cells
			intercellularPosition = coordinate + direction.ToIntVector();
			intercellular = GetWithAnchorOrDefault(intercellularPosition, direction.Inverse());
			if (intercellular != null)
			{
				return true;
			}

			intercellularPosition = InvalidCell;
			return false;
		}

		protected void CreateIntercellulars()
		{
			CreateIntercellularsInCells(EnumerateCells());
		}

		/// <summary>
		/// Only queues the descriptions in pendingIntercellulars; registration in intercellulars
		/// happens through TrySetupIntercellular.
		/// </summary>
		protected void CreateIntercellularsInCells(IEnumerable<Cell> cells)
		{
			foreach (var cell in cells)
			{
				if (TryCreateIntercellular(cell.Coordinate, cell.Extras, out var descriptions))
				{
					pendingIntercellulars.AddRange(descriptions);
				}
			}
		}

		/// <summary>
		/// Adds one description for each HardWallExtra the factory turns into an IWall.
		/// descriptions stays null when the extras are empty or no wall is created, and false is
		/// returned.
		/// </summary>
		protected bool TryCreateIntercellular(IntVector2 position, ICollection<ICellExtraData> extras, out List<IntercellularDescription> descriptions)
		{
			descriptions = null;
			if (extras.Count == 0)
			{
				return false;
			}

			if (CellExtraFactory.TryGetAll(extras, out List<HardWallExtra> hardWalls))
			{
				foreach (var hardWall in hardWalls)
				{
					if (MechanicFactory.TryCreate(mechanicsContainer, hardWall, out IWall wall))
					{
						Toolbox.CreateListAndAdd(ref descriptions, new IntercellularDescription(position, wall, hardWall));
					}
				}
			}

			return descriptions?.Count > 0;
		}
		
		protected bool TrySetupIntercellular(IntVector2 position, IIntercellular intercellular, IntercellularExtra extraData)
		{
			return TrySetupIntercellular(new IntercellularDescription(position, intercellular, extraData));
		}

		protected bool TrySetupIntercellular(IntercellularDescription description)
		{
			// TryAdd returns true when the description was newly added, despite the variable's
			// name.
			var hasIntercellularDescriptionBeforeAdding = intercellularDescriptions.TryAdd(description.Intercellular, description);

			if (!intercellulars.TryGetValue(description.Position, out var values))
			{
				intercellulars.AppendValueCollectionOrCreate(description.Position, description.Intercellular);
				return true;
			}

			// Only one intercellular per anchor is allowed at a position. On a clash the
			// description just added is removed again, so both maps stay in step; a description
			// that already existed is left alone.
			foreach (var anyIntercellular in values)
			{
				if (anyIntercellular.Anchor == description.Intercellular.Anchor)
				{
					if (hasIntercellularDescriptionBeforeAdding)
					{
						intercellularDescriptions.Remove(description.Intercellular);
					}
					return false;
				}
			}

			values.Add(description.Intercellular);
			return true;
		}

		/// <summary>
		/// Delegates the first match to the instance overload and returns at once, since that
		/// overload changes the list being enumerated.
		/// </summary>
		protected bool TryRemoveIntercellular(IntVector2 position, Func<IIntercellular, bool> selector, bool disposeImmediately = true)
		{
			if (!intercellulars.TryGetValue(position, out var items))
			{
				return false;
			}

			foreach (var intercellular in items)
			{
				if (selector != null && !selector(intercellular))
				{
					continue;
				}

				return TryRemoveIntercellular(position, intercellular, disposeImmediately);
			}

			return false;
		}

		/// <summary>
		/// Strips the intercellular's extra data from the cell when the cell exists, then removes
		/// it from the list and its description. The position key is dropped once its list is
		/// empty, so Intercellulars holds no empty lists from this path.
		/// </summary>
		protected bool TryRemoveIntercellular(IntVector2 position, IIntercellular intercellular, bool disposeImmediately = true)
		{
			if (!intercellulars.TryGetValue(position, out var items))
			{
				return false;
			}

			foreach (var item in items)
			{
				if (!Equals(item, intercellular))
				{
					continue;
				}

				if (TryGetCell(position, out var cell))
				{
					intercellular.TryRemoveExtraData(cell.Extras, out var index);
				}

				if (items.Remove(intercellular))
				{
					if (items.Count == 0)
					{
						intercellulars.Remove(position);
					}
					intercellularDescriptions.Remove(intercellular);
				}
				if (disposeImmediately)
				{
					intercellular.Dispose();
				}

				return true;
			}

			return false;
		}

		public IReadOnlyDictionary<IntVector2, IMechanic> Mechanics => mechanics;

		protected IReadOnlyDictionary<IntVector2, List<IMechanic>> DyingMechanics => dyingMechanics;

		/// <summary>
		/// Galantine cells freeze animation but still allow movement. Otherwise the mechanic
		/// covering the cell decides both flags, and with no mechanic nothing is frozen.
		/// </summary>
		public void CheckMechanicFreezesContent(Cell cell, out bool animation, out bool movement)
		{
			if (cell.IsGalantine)
			{
				animation = true;
				movement = false;
				return;
			}

			if (TryFindMechanic(cell.Coordinate, out var mechanicPosition, out var mechanic))
			{
				animation = mechanic.FreezeContentAnimation;
				movement = mechanic.FreezeContentMovement;
				return;
			}

			animation = false;
			movement = false;
		}

		/// <summary>
		/// A direct hit means the cell is a mechanic's anchor. Otherwise it scans every mechanic
		/// for one whose Parts values contain the cell's content object, so the cost grows with the
		/// number of mechanics. Missing cells and empty-cell content are rejected before the scan.
		/// </summary>
		public bool TryFindMechanic(IntVector2 cellPosition, out IntVector2 mechanicPosition, out IMechanic mechanic)
		{
			if (mechanics.TryGetValue(cellPosition, out mechanic))
			{
				mechanicPosition = cellPosition;
				return true;
			}

			if (!TryGetCell(cellPosition, out var cell) ||
			    MechanicFactory.IsEmptyCellMechanic(cell.Content))
			{
				mechanicPosition = InvalidCell;
				return false;
			}

			foreach (var (position, mech) in mechanics)
			{
				if (!mech.Parts.Values.Contains(cell.Content))
				{
					continue;
				}

				mechanicPosition = position;
				mechanic = mech;
				return true;
			}

			mechanicPosition = InvalidCell;
			return false;
		}

		/// <summary>
		/// Averages the absolute cells of all parts, adds half a cell and scales to pixels. Parts
		/// (0,0),(1,0),(0,1),(1,1) anchored at (2,2) sum to (10,10), giving (2.5,2.5), then (3,3)
		/// times CellSize, the centre of the 2x2 block.
		/// </summary>
		public Vector2 MechanicCenter(IntVector2 cellPosition)
		{
			if (!TryFindMechanic(cellPosition, out var mechanicPosition, out var mechanic))
			{
				return CellCenter(cellPosition);
			}

			var localCenter = IntVector2.Zero;
			foreach (var localPosition in mechanic.Parts.Keys)
			{
				localCenter += (mechanicPosition + localPosition);
			}

			return (Vector2.Half + localCenter.ToVector2() / mechanic.Parts.Count) * CellSize;
		}

		public bool HasMechanicsForward(Func<IMechanic, bool> selector)
		{
			return HasMechanicsAfterArea(CurrentLongboardAreaIndex, selector);
		}

		/// <summary>
		/// Looks in the areas after afterAreaIndex. With 5 areas and index 3, num is 1 and only
		/// area 4 is checked; with index 4 or higher the result is false. Only each item's
		/// registered position is tested against the rectangles, in this order: blockers, chips,
		/// decorators, underlays, intercellulars.
		/// </summary>
		public bool HasMechanicsAfterArea(int afterAreaIndex, Func<IMechanic, bool> selector)
		{
			bool AlwaysTrue(object _) => true;

			var num = LongboardAreas.Count - afterAreaIndex - 1;
			if (num <= 0)
			{
				return false;
			}

			// A null selector is replaced so that every mechanic passes.
			selector ??= AlwaysTrue;
			var areaRects = new List<IntRectangle>(num);

			bool HasMechanic(IMechanic mechanic, IntVector2 position)
			{
				return selector(mechanic) && areaRects.Any(rectangle => rectangle.Contains(position));
			}

			for (var i = afterAreaIndex + 1; i < LongboardAreas.Count; ++i)
			{
				areaRects.Add(LongboardAreas[i].Rect);
			}

			foreach (var (mechanic, blockerDescription) in blockerDescriptions)
			{
				var position = blockerDescription.Position;
				if (HasMechanic(mechanic, position))
				{
					return true;
				}
			}

			foreach (var (mechanic, chipDescription) in chipDescriptions)
			{
				var position = chipDescription.Position;
				if (HasMechanic(mechanic, position))
				{
					return true;
				}
			}

			foreach (var (mechanic, decoratorDescription) in decoratorDescriptions)
			{
				var position = decoratorDescription.Position;
				if (HasMechanic(mechanic, position))
				{
					return true;
				}
			}

			foreach (var (position, mechanicList) in underlays)
			{
				foreach (var m in mechanicList)
				{
					if (HasMechanic(m, position))
					{
						return true;
					}
				}
			}

			foreach (var (position, intercellularList) in intercellulars)
			{
				foreach (var m in intercellularList)
				{
					if (HasMechanic(m, position))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Each call subscribes the handlers again, so calling it twice runs each handler twice per
		/// event.
		/// </summary>
		protected virtual void InitializeMechanics()
		{
			MechanicFactory.MechanicHit += OnMechanicHit;
			MechanicFactory.MechanicBreak += OnMechanicBreak;
			MechanicFactory.MechanicBroken += OnMechanicBroken;
			MechanicFactory.MechanicFree += OnMechanicFree;
		}
	}
}
