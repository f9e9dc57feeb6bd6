/*
 * Manages the board's lifecycle and answers queries about its cells. InitClear rebuilds or empties
 * the cell grid and resets mechanics, spawn areas and hidden objects. Attach hooks Update onto a
 * Lime frame's Updating event, and Detach removes it. Each tick, Update scales time by pause and
 * speed, then drives the transition effect, subclass OnUpdate, desert, waffles, galantine and
 * ice-cube visuals. The longboard helpers turn area rectangles into scissor rectangles. The query
 * methods scan the grid column by column (x outer, y inner) and yield cells or positions lazily.
 * Many virtual hooks are empty here so subclasses can override them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Match3.Game.Common;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics;
using Lime;

namespace Match3.Game
{
	public partial class Board : LogicBoard, Cyvinix.Core1.Common.Utils.IContextSeeker, Match3.Game.Common.ILinkerResolver, Match3.Game.Common.ILayeredRenderer, ISpawnResolver
	{
		/// <summary>
		/// Clones the template node found under BoardAnimsFrame, parents the clone under widgets
		/// and gives it the resolved render layer. The caller owns the clone and must Unlink it
		/// when done, as UpdateIceCubeState does.
		/// </summary>
		protected Lime.Widget CreateEffect(string name, BoardLayer layer)
		{
			Lime.Widget e = BoardAnimsFrame.FindNode(name).Clone<Lime.Widget>();
			e.AddToNode(widgets);
			e.Layer = BoardLayerResolver.Resolve(layer);
			return e;
		}
		
		/// <summary>
		/// Looks only inside widgets, which is where CreateEffect puts its clones.
		/// </summary>
		protected bool TryFindEffect(string name, out Lime.Widget effect)
		{
			return widgets.TryFind<Lime.Widget>(name, out effect);
		}
		
		/// <summary>
		/// Any existing ice visual is unlinked before its cell is replaced, because nothing would
		/// reference that widget afterwards. With createEmptyCells false every slot becomes null,
		/// and the null-checking queries below then skip the whole grid. OnCreate runs last, so it
		/// sees the reset state.
		/// </summary>
		public void InitClear(bool createEmptyCells)
		{
			for (int i = 0; i < Width; i++) {
				for (int j = 0; j < Height; j++) {
					if (Cells[i, j] != null && Cells[i, j].iceVisual != null) {
						Cells[i, j].iceVisual.Unlink();
					}
					Cells[i, j] = createEmptyCells ? new Cell(i, j) : null;
				}
			}
			ClearMechanics();
			ClearSpawnAreas();
			HiddenObjects.Clear();
			OnCreate();
		}
		
		/// <summary>
		/// Read-only access to the raw array: holes come back as null, and coordinates outside the
		/// array throw instead of returning null.
		/// </summary>
		public Cell this[int x, int y] {
			get { return Cells[x, y]; }
		}
		
		protected virtual void OnItemDying(Cell itemOwner)
		{
		}
		
		/// <summary>
		/// Rebuilds the linker from scratch. A mechanic is registered only when the factory reports
		/// it as sync-linked and it also implements ISyncLinkedBrick. Invalid cells are skipped.
		/// </summary>
		protected void InitializeLinkedMechanics()
		{
			mechanicsLinker.Clear();
			foreach (var cell in EnumerateCells()) {
				if (!IsValidCell(cell.Coordinate)) {
					continue;
				}
				if (Mechanics.TryGetValue(cell.Coordinate, out var mechanic) && MechanicFactory.IsSyncLinkedBrick(mechanic) && mechanic is ISyncLinkedBrick brick) {
					mechanicsLinker.Register(cell.Coordinate, brick);
				}
			}
		}
		
		/// <summary>
		/// After the base class resizes the grid, the anims and widgets containers are set to Width
		/// by Height cells of CellSize. The cached scale and rotation arrays are dropped because
		/// they were sized for the old grid. Animated butter widgets and linker registrations are
		/// keyed to old positions, so they are disposed and cleared.
		/// </summary>
		protected override void UpdateBoardSize(int newWidth, int newHeight)
		{
			base.UpdateBoardSize(newWidth, newHeight);
			anims.Size = new Vector2(Width, Height) * CellSize;
			widgets.Size = anims.Size;
			desertRenderer?.SetSize(Width, Height);
			cellScales = null;
			cellRotations = null;
			foreach (var butter in animatedButter.Values) {
				butter?.UnlinkAndDispose();
			}
			animatedButter.Clear();
			mechanicsLinker.Clear();
		}
		
		/// <summary>
		/// Rebuilds the waffle mesh and requests a one-shot desert refresh, which Update consumes
		/// on the next tick.
		/// </summary>
		protected override void OnCreate()
		{
			base.OnCreate();
			InitConfluentMeshForWaffles();
			refreshDesert = true;
		}
		
		/// <summary>
		/// Finds the first position whose decorator list holds the crawler and moves it one cell in
		/// the given direction. The checks short-circuit in order, so removal runs only when both
		/// cells exist and setup runs only after removal. Any failure stops the search without
		/// moving the CrawlerExtra. On success the extra is popped from the source cell and added
		/// to the target cell.
		/// </summary>
		protected virtual void OnCrawlerLanding(ICrawler crawler, Direction direction)
		{
			foreach (var (pos, mechanicsList) in Decorators) {
				if (!mechanicsList.Contains(crawler)) {
					continue;
				}
				var target = pos + direction.ToIntVector();
				if (!TryGetCell(pos, out var sourceCell) || !TryGetCell(target, out var targetCell) || !TryRemoveDecorator(pos, crawler) || !TrySetupDecorator(target, crawler, null)) {
					break;
				}
				CellExtraFactory.TryPop<CrawlerExtra>(sourceCell.Extras, out var crawlerExtra);
				targetCell.Extras.Add(crawlerExtra);
				return;
			}
		}
		
		protected virtual void OnWalkerMoving(IWalker walker, Direction direction, CancelEventArgs eventArgs)
		{
		}

		protected virtual void OnWalkerMoved(IWalker walker, Direction direction)
		{
		}
		
		/// <summary>
		/// Only the first mechanic equal to matchAround is handled. Every cell it covers is flagged
		/// DyingMatchAround and the removal sound plays once.
		/// </summary>
		protected virtual void OnMatchAroundComplete(IMechanic matchAround)
		{
			foreach (var (pos, mechanic) in Mechanics) {
				if (!mechanic.Equals(matchAround)) {
					continue;
				}
				foreach (var cell in EnumerateMechanicCells(pos, mechanic)) {
					cell.DyingMatchAround = true;
				}
				Match3GlobalEnvironment.Instance.PlaySound("MatchAroundRemove", "MatchAroundRemove", 200, 50, 1f, 0.5f);
				return;
			}
		}
		
		protected virtual void OnPlagueExpanding(IPlague plagueSource, Direction direction)
		{
		}

		protected virtual void OnPlagueExpanded(IPlague plagueSource, Direction direction)
		{
		}
		
		/// <summary>
		/// By default no colours are offered to a marble damager, and the next hook maps any random
		/// kind to None.
		/// </summary>
		protected virtual IReadOnlyCollection<ItemKind> OnMarbleDamagerRequestColors()
		{
			return Array.Empty<ItemKind>();
		}

		protected virtual ItemKind OnMarbleDamagerRequestRandomColorGroup(ItemKind randomKind)
		{
			return ItemKind.None;
		}
		
		protected virtual void OnHardTrashMoved(IMovingHardTrash movingHardTrash, Direction direction, CancelEventArgs eventArgs)
		{
		}

		protected virtual void OnHardTrashMoving(IMovingHardTrash movingHardTrash, Direction direction, CancelEventArgs eventArgs)
		{
		}
		
		/// <summary>
		/// Default implementation: no projectile exists for any id, length or direction.
		/// </summary>
		public virtual bool TryGetProjectile(string id, int length, Direction direction, out Projectile projectile)
		{
			projectile = null;
			return false;
		}
		
		/// <summary>
		/// Does nothing while the container already has a parent. Attaching to a different node
		/// therefore needs a DetachMechanicsContainer call first.
		/// </summary>
		public virtual void AttachMechanicsContainer(Lime.Node container)
		{
			if (mechanicsContainer.Parent != null) {
				return;
			}
			mechanicsContainer.AddToNode(container);
		}

		public virtual void DetachMechanicsContainer()
		{
			mechanicsContainer.Unlink();
		}
		
		/// <summary>
		/// Keeps the frame and its parent widget, subscribes Update to every frame tick and adds
		/// anims to the frame. Each call adds another subscription, so calls should be paired with
		/// Detach.
		/// </summary>
		public virtual void Attach(Lime.Frame frame)
		{
			this.frame = frame;
			parent = frame.ParentWidget;
			frame.Updating += Update;
			frame.AddNode(anims);
		}

		/// <summary>
		/// Unsubscribes Update only if a frame is attached, but always unlinks anims and removes
		/// the mechanic event handlers.
		/// </summary>
		public virtual void Detach()
		{
			if (frame != null) {
				var node = frame;
				node.Updating -= Update;
				frame = null;
			}
			anims.Unlink();
			LightDetach();
		}

		/// <summary>
		/// Removes the four MechanicFactory handlers without touching the frame or anims.
		/// </summary>
		public virtual void LightDetach()
		{
			MechanicFactory.MechanicHit -= OnMechanicHit;
			MechanicFactory.MechanicBreak -= OnMechanicBreak;
			MechanicFactory.MechanicBroken -= OnMechanicBroken;
			MechanicFactory.MechanicFree -= OnMechanicFree;
		}

		/// <summary>
		/// Disposes anims only. It neither unsubscribes from the frame nor removes the factory
		/// handlers, so Detach has to be called separately.
		/// </summary>
		public void Dispose()
		{
			anims.Dispose();
		}

		public void StartTransition()
		{
			isTransitionLocked = false;
		}
		
		/// <summary>
		/// Converts the area's cell rectangle to local pixels, then pads each side that has no
		/// connected neighbour. A side with an extension gets the extended border, others the
		/// normal one. Connected sides get no padding, so adjacent areas meet edge to edge.
		/// Example: cell rect A=(0,0), B=(9,12) with an unconnected left side and no extension
		/// gives AX = 0 - borderSize.X.
		/// </summary>
		private Rectangle GetLongboardAreaScissorRectangleHelper(LongboardArea area)
		{
			var borderSize = CellSize * Match3GlobalEnvironment.Instance.Config.LongboardBorderSize;
			var extendedBorderSize = CellSize * Match3GlobalEnvironment.Instance.Config.ExtendedLongboardBorderSize;
			var result = new Rectangle((Vector2)area.Rect.A * CellSize, (Vector2)area.Rect.B * CellSize);
			if (!area.IsLeftConnected) {
				result.AX -= area.HasExtensionAtLeftSide ? extendedBorderSize.X : borderSize.X;
			}
			if (!area.IsRightConnected) {
				result.BX += area.HasExtensionAtRightSide ? extendedBorderSize.X : borderSize.X;
			}
			if (!area.IsTopConnected) {
				result.AY -= area.HasExtensionAtTopSide ? extendedBorderSize.Y : borderSize.Y;
			}
			if (!area.IsBottomConnected) {
				result.BY += area.HasExtensionAtBottomSide ? extendedBorderSize.Y : borderSize.Y;
			}
			return result;
		}
		
		/// <summary>
		/// LongboardPreviewChanged fires only when the value actually changes, so setting the same
		/// value again raises nothing.
		/// </summary>
		public bool IsLongboardPreview
		{
			get
			{
				return isLongboardPreview;
			}
			set
			{
				if (isLongboardPreview != value) {
					isLongboardPreview = value;
					if (LongboardPreviewChanged != null) {
						LongboardPreviewChanged();
					}
				}
			}
		}
		
		private Rectangle GetLongboardAreaScissorRectangle(LongboardArea area)
		{
			var result = GetLongboardAreaScissorRectangleHelper(area);
			
			// Make current area bigger if its neighbor is larger. This is made for ways like "parallel" of snake to have same height.
			if (IsLongboardPreview) {
				// IndexOf yields -1 for an unknown area. Together with the first and last areas,
				// that case fails the range check and gets no widening.
				var index = LongboardAreas.IndexOf(area);
				if (index > 0 && index + 1 < LongboardAreas.Count) {
					var prev = GetLongboardAreaScissorRectangleHelper(LongboardAreas[index - 1]);
					var next = GetLongboardAreaScissorRectangleHelper(LongboardAreas[index + 1]);
					// Only grows, centred on the area. Example: current width 600, neighbours 500
					// and 800 give delta 100, so the left edge moves by -100 and the right by
					// +100, ending at 800.
					var maxWidth = Mathf.Max(prev.Width, next.Width);
					var maxHeight = Mathf.Max(prev.Height, next.Height);
					if (maxWidth > result.Width) {
						var delta = (maxWidth - result.Width) / 2f;
						result.Left -= delta;
						result.Right += delta;
					}
					if (maxHeight > result.Height) {
						var delta = (maxHeight - result.Height) / 2f;
						result.Top -= delta;
						result.Bottom += delta;
					}
				}
			}
			
			return result;
		}
		
		private Rectangle GetScissorsRectInLocalMatrix()
		{
			// During a transition the rectangle moves linearly toward the next area's rectangle. A
			// factor of 0 keeps the current one, and 0.25 covers a quarter of the way. The last
			// area has no next area, so it is returned unchanged.
			var currentArea = LongboardAreas[CurrentLongboardAreaIndex];
			var rect = GetLongboardAreaScissorRectangle(currentArea);
			if (LongboardTransitionFactor > 0 && CurrentLongboardAreaIndex < LongboardAreas.Count - 1) {
				var nextArea = LongboardAreas[CurrentLongboardAreaIndex + 1];
				var nextRect = GetLongboardAreaScissorRectangle(nextArea);
				rect.A = Vector2.Lerp(LongboardTransitionFactor, rect.A, nextRect.A);
				rect.B = Vector2.Lerp(LongboardTransitionFactor, rect.B, nextRect.B);
			}
			return rect;
		}
		
		private void Update(float delta)
		{
			// The mesh-recalculation flag is raised for the whole tick while a transition runs and
			// is cleared at the end. Steps in between, including shake offsets, can set it and
			// read it within this tick only.
			if (!TransitionFinished) {
				IsNeedCalculatedMesh = true;
			}
			// While paused, delta becomes 0, so every step below still runs but time does not
			// advance.
			delta *= IsPaused ? 0f : Speed;
			UpdateTransitionEffect(delta);
			if (frame != null && frame.GloballyVisible) {
				OnUpdate(delta);
			}
			time += delta;
			// Reading the flag and resetting it at once means each refresh request reaches the
			// desert renderer at most once.
			bool refresh = refreshDesert;
			refreshDesert = false;
			// Turbo updates skip desert widgets and container size syncing. Frame-skip testing
			// skips only the desert widget pass.
			if (!Match3GlobalEnvironment.Instance.IsTurboUpdate) {
				if (!Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode) {
					desertRenderer?.EnsureDesertWidgets(delta, refresh);
				}
				anims.Size = new Vector2(Width, Height) * CellSize;
				widgets.Size = anims.Size;
				desertRenderer?.UpdateSize();
			}
			UpdateWaffles(delta);
			UpdateGalantine(delta);
			UpdateCellGraphics(delta);
			IsNeedCalculatedMesh = false;
		}
		
		private void UpdateCellGraphics(float delta)
		{
			// In frame-skip testing mode no ice visuals are created, changed or moved.
			if (Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode) {
				return;
			}
			for (int i = 0; i < Width; i++) {
				for (int j = 0; j < Height; j++) {
					var cell = Cells[i, j];
					if (cell == null) {
						continue;
					}
					UpdateIceCubeState(i, j, cell, delta);
				}
			}
		}
		
		private void UpdateIceCubeState(int x, int y, Cell cell, float delta)
		{
			// IceCube1 to IceCube3 map to levels 1 to 3, and every other blocker maps to 0.
			int state = 0;
			if (cell.blocked == CellBlocker.IceCube1) {
				state = 1;
			} else if (cell.blocked == CellBlocker.IceCube2) {
				state = 2;
			} else if (cell.blocked == CellBlocker.IceCube3) {
				state = 3;
			}
			// Growth, or a missing visual, waits for iceCubeAppearDelay to run out while the old
			// state is kept. Example: target level 2, delay 0.3, delta 0.1 returns with 0.2 left;
			// once the delay is at or below 0, a visual is created with the "Level02" animation.
			if (state > cell.iceVisualState || cell.iceVisual == null) {
				cell.iceCubeAppearDelay -= delta;
				if (cell.iceCubeAppearDelay > 0) {
					return;
				}
			}
			// When ice grows, the old widget is dropped and a new one is built at the new level,
			// rather than the existing one being animated up.
			if (state > cell.iceVisualState && cell.iceVisual != null) {
				cell.iceVisual.Unlink();
				cell.iceVisual = null;
			}
			var position = CellCenter(x, y);
			if (state > 0 && cell.iceVisual == null) {
				cell.iceVisual = CreateEffect("IceCube", BoardLayer.Ice);
				cell.iceVisual.Position = position;
				cell.iceVisual["Cube"].RunAnimation("Level0" + state);
				cell.iceVisual.RunAnimation(playIceCubeAppearAnimations ? "Show" : "Shown");
				// The lower bound is 2 when the cell has no item and 1 otherwise. The same variant
				// is applied to both group widgets.
				int variant = Mathf.RandomInt((cell.Item == null) ? 2 : 1, 3);
				cell.iceVisual["IceCube2Group"].RunAnimation(string.Format("V{0}", variant));
				cell.iceVisual["IceCube3Group"].RunAnimation(string.Format("V{0}", variant));
			} else if (state < cell.iceVisualState && cell.iceVisual != null) {
				cell.iceVisual["Cube"].RunAnimation("ToLevel0" + state);
				// At level 0 the widget unlinks itself once its default animation stops. The
				// reference is cleared right away so a later freeze builds a fresh widget.
				if (state == 0) {
					cell.iceVisual.DefaultAnimation.ScheduleAssuredStopped(cell.iceVisual.Unlink, true);
					cell.iceVisual = null;
				}
				playIceCubeBreakSound = true;
			}
			if (state > 0 && cell.iceVisual != null) {
				cell.iceVisual.Position = position + GetPositionOffsetForShakeEffect(cell) * CellSize;
			}
			// The delay is reset after every completed update, so a delay set elsewhere applies to
			// one appearance only.
			cell.iceVisualState = state;
			cell.iceCubeAppearDelay = 0f;
		}
		
		protected virtual void OnUpdate(float delta)
		{
		}
		
		/// <summary>
		/// Positions outside the board return no offset instead of failing.
		/// </summary>
		public Vector2 GetPositionOffsetForShakeEffect(IntVector2 posCell)
		{
			if (!IsCellWithinBoard(posCell)) {
				return Vector2.Zero;
			}
			return GetPositionOffsetForShakeEffect(GetCell(posCell));
		}

		public Vector2 GetPositionOffsetForShakeEffect(Cell cell)
		{
			if (cell == null || cell.ShakeEffectTime <= 0) {
				return Vector2.Zero;
			}
			IsNeedCalculatedMesh = true;
			// The shake follows a triangle over its duration: a remaining-time ratio of 0.5 gives
			// factor 1, and 0 or 1 give factor 0. Example: a ratio of 0.75 gives 1 - 0.25*2 = 0.5.
			// The offset points along the force angle with a length of factor/4, in cell units,
			// which callers multiply by CellSize.
			float factor = cell.ShakeEffectTime / ShakeEffectTime;
			factor = 1f - (Math.Abs(factor - 0.5f) * 2f);
			return Vector2.CosSinRough(cell.ShakeEffectForce.Atan2Rad) * factor / 4;
		}
		
		protected bool IsMatchProcessing(int x, int y)
		{
			Cell cell;
			return TryGetCell(x, y, out cell) && cell.matchProcessing;
		}
		
		public void MarkCornerstoneTargets()
		{
			// After the first pass, yMax holds the smallest row index of any existing cell, or -1
			// if none exists. A spawner already holding a cornerstone item becomes a cornerstone
			// spawner, and any such spawner turns off allowStonesSpawnEverywhere.
			int yMax = -1;
			allowStonesSpawnEverywhere = true;
			for (int x = 0; x < Width; ++x) {
				for (int y = 0; y < Height; ++y) {
					if (CellExists(x, y)) {
						if ((yMax == -1) || (y < yMax)) {
							yMax = y;
						}
						Cells[x, y].cornerstoneTarget = IsCornerstoneTarget(x, y);
						if (IsSpawner(x, y)) {
							Cells[x, y].cornerstoneSpawner = (Cells[x, y].Item != null) && (Cells[x, y].Item.kind == ItemKind.ItemCornerstoneKind);
							if (Cells[x, y].cornerstoneSpawner) {
								allowStonesSpawnEverywhere = false;
							}
						} else {
							Cells[x, y].cornerstoneSpawner = false;
						}
					}
				}
			}
			// With the normal fall direction, spawners on that smallest row that are not yet
			// flagged also qualify if a path leads down to a cornerstone target.
			if (!haveModifiedFallDirection) {
				for (int x = 0; x < Width; ++x) {
					if (CellExists(x, yMax) && IsSpawner(x, yMax)) {
						var cell = Cells[x, yMax];
						if (!cell.cornerstoneSpawner) {
							cell.cornerstoneSpawner = HasPathDownToCornerstoneTarget(x, yMax);
							if (cell.cornerstoneSpawner) {
								allowStonesSpawnEverywhere = false;
							}
						}
					}
				}
			}
		}
		
		/// <param name="countIceBombs">Count ice-bombs on the board.</param>
		/// <returns>Returns number of turns left. If the limit is not set, returns -1.</returns>
		public int GetTurnsLeft(bool countIceBombs)
		{
			// Returns the smallest turnsLeft among items with a positive turnLimit, skipping ice
			// bombs unless countIceBombs is set. Example: 5 and 3 give 3. With no limited items
			// the result stays -1.
			int min = -1;
			foreach (var item in EnumerateItems()) {
				if (item.turnLimit <= 0) {
					continue;
				}
				if (item.iceBomb && !countIceBombs) {
					continue;
				}
				if (min < 0 || item.turnsLeft < min) {
					min = item.turnsLeft;
				}				
			}
			return min;
		}

		private bool CanSpreadDesertTo(int x, int y)
		{
			// The target must be a valid, unblocked, idle, item-holding cell that is not held by a
			// tornado or locked by the longboard.
			return
				IsValidCell(x, y) &&
				Cells[x, y].blocked == CellBlocker.None &&
				Cells[x, y].blockedByTornado == 0 &&
				Cells[x, y].Item != null &&
				Cells[x, y].state == CellState.Idle &&
				!Cells[x, y].isLockedByLongboard &&
				true;
		}
		
		/// <summary>
		/// Yields cells that can receive desert and have at least one direction where desert can
		/// spread. Evaluation is lazy, so the grid is read while the caller iterates.
		/// </summary>
		protected IEnumerable<Cell> DesertCandidates()
		{
			IntVector2 pos = IntVector2.Zero;
			for (int x = 0; x < Width; ++x) {
				pos.X = x;
				for (int y = 0; y < Height; ++y) {
					pos.Y = y;
					if (!CanSpreadDesertTo(x, y)) {
						continue;
					}
					if (
						CanSpreadDesert(pos, Direction.Left) ||
						CanSpreadDesert(pos, Direction.Right) ||
						CanSpreadDesert(pos, Direction.Up) ||
						CanSpreadDesert(pos, Direction.Down)
					) {
						yield return Cells[x, y];
					}						
				} // y
			} // x
		}		
		
		/// <summary>
		/// Same scan as DesertCandidates, but it asks CanIgniteDesert instead of CanSpreadDesert.
		/// </summary>
		protected IEnumerable<Cell> FlaggedDesertCandidates()
		{
			IntVector2 pos = IntVector2.Zero;
			for (int x = 0; x < Width; ++x) {
				pos.X = x;
				for (int y = 0; y < Height; ++y) {
					pos.Y = y;
					if (!CanSpreadDesertTo(x, y)) {
						continue;
					}
					if (
						CanIgniteDesert(pos, Direction.Left) ||
						CanIgniteDesert(pos, Direction.Right) ||
						CanIgniteDesert(pos, Direction.Up) ||
						CanIgniteDesert(pos, Direction.Down)
					) {
						yield return Cells[x, y];
					}
				}
			}
		}
		
		protected IEnumerable<IntVector2> TornadoCandidates(bool clear)
		{
			for (int x = 0; x < Width; ++x) {
				for (int y = 0; y < Height; ++y) {
					if (!IsValidCell(x, y)) {
						continue;
					}
					var cell = Cells[x, y];
					// Rejects cells held by a tornado, locked, deep desert, match-around,
					// colour-quad or longboard-locked. An item rejects the cell when it is not
					// idle, carries a modifier, or has a kind below ItemMarble1 and is not one of
					// the trash types. An empty cell passes the item checks. With clear set, any
					// blocker rejects the cell.
					if (
						(cell.blockedByTornado != 0) ||
						(cell.blocked == CellBlocker.DeepDesert) ||
						(cell.blocked == CellBlocker.Lock) ||
						cell.IsMatchAround ||
						cell.IsColorQuadSlices ||
						cell.isLockedByLongboard ||		
						(cell.Item != null && (
						cell.state != CellState.Idle ||
						((cell.Item.kind < ItemKind.ItemMarble1)
						&& (!MechanicFactory.IsTrash(cell.Content)) && (!MechanicFactory.IsTrashInnateLevelOne(cell.Content))
						&& (!MechanicFactory.IsTrashInnateLevelTwo(cell.Content))
						) ||
						cell.Item.modifier != ModType.None
						)) ||
						(clear && cell.blocked != CellBlocker.None)
					) {
						continue;
					}
					yield return new IntVector2(x, y);
				}
			}
		}

		public IEnumerable<IntVector2> NormalMarbles()
		{
			for (int x = 0; x < Width; ++x) {
				for (int y = 0; y < Height; ++y) {
					if (Cells[x, y] != null) {
						var cell = Cells[x, y];
						// Blockers are ignored here, unlike in NormalNotBlockedMarbles. The kind
						// must be at least ItemMarble1, and the item must be idle and unmodified.
						if (cell.Item == null ||
							cell.state != CellState.Idle ||
							cell.Item.kind < ItemKind.ItemMarble1 ||
							cell.Item.modifier != ModType.None
						) {
							continue;
						}
						yield return new IntVector2(x, y);
					}
				}
			}
		}

		public IEnumerable<IntVector2> NormalNotBlockedMarbles(bool currentAreaOnly)
		{
			for (int x = 0; x < Width; ++x) {
				for (int y = 0; y < Height; ++y) {
					if (TryGetCell(x, y, out var cell)) {
						// currentAreaOnly limits the results to cells flagged
						// isLongboardExclusive.
						if (currentAreaOnly && !cell.isLongboardExclusive) {
							continue;
						}
						// A null item makes the lifted comparison false, so empty cells are
						// skipped. This threshold is kind > 0, which differs from the ItemMarble1
						// bound in NormalMarbles.
						if ((cell.Item?.kind > 0) && (cell.blocked == CellBlocker.None) &&
							(cell.state == CellState.Idle) &&
							(cell.Item.modifier == ModType.None)
						) {
							yield return new IntVector2(x, y);
						}
					}
				}
			}
		}

		public IEnumerable<IntVector2> NormalNotBlockedBonuses(bool currentAreaOnly)
		{
			for (int x = 0; x < Width; ++x) {
				for (int y = 0; y < Height; ++y) {
					if (TryGetCell(x, y, out var cell)) {
						if (currentAreaOnly && !cell.isLongboardExclusive) {
							continue;
						}
						if ((cell.Item != null) && cell.Item.IsBonusOrFlash &&
							(cell.Item.modifier == ModType.None) && (cell.blocked == CellBlocker.None) &&
							(cell.state == CellState.Idle)
						) {
							yield return new IntVector2(x, y);
						}
					}
				}
			}
		}

		/// <summary>
		/// Null slots are skipped before checkFunc runs, so the checker never sees null. The next
		/// two methods follow the same rule.
		/// </summary>
		public IEnumerable<Cell> SpecificCells(CellChecker checkFunc)
		{
			for (int x = 0; x < Width; ++x) {
				for (int y = 0; y < Height; ++y) {
					if (Cells[x, y] != null) {
						Cell cell = Cells[x, y];
						if (checkFunc(cell)) {
							yield return cell;
						}
					}
				}
			}
		}
		
		public IEnumerable<IntVector2> SpecificCellPositions(CellPositionChecker checkFunc)
		{
			for (int x = 0; x < Width; ++x) {
				for (int y = 0; y < Height; ++y) {
					if (Cells[x, y] != null) {
						IntVector2 pos = new IntVector2(x, y);
						if (checkFunc(pos)) {
							yield return pos;
						}
					}
				}
			}
		}
		
		public IEnumerable<IntVector2> ValidCellPositions()
		{
			for (int x = 0; x < Width; ++x) {
				for (int y = 0; y < Height; ++y) {
					if (Cells[x, y] != null) {
						yield return new IntVector2(x, y);
					}
				}
			}
		}

		public IntVector2 GetPosForTornado(bool clear = true)
		{
			// The query is lazy and runs once for Any and again inside GetRandom. The board must
			// not change between those two runs.
			var q = TornadoCandidates(clear);
			if (!q.Any()) {
				return InvalidCell;
			}
			var pos = Toolbox.GetRandom(q);
			return pos;
		}

		private void DrawFan(Vector2 center, float radius, Color4 color, int slices, int fullColoredSlices)
		{
			// Draws one triangle per slice. Each covers 80% of the slice angle with a 10% gap on
			// each side, starting from (0,-1).
			var rotation = new Vector2(0, -1);
			Vector2 texPos = new Vector2(.5f, .5f);
			float angle = Mathf.TwoPi / slices;
			float stepAngle = angle * 0.2f;
			float arcAngle = angle * 0.8f;
			float stepAngleHalf = stepAngle / 2f;
			
			// The first fullColoredSlices slices use the frame's opacity, the next one uses 0.33,
			// and each later slice fades by 0.05 down to 0.1. Example: slices 4 and full 1 give
			// alphas of opacity, 0.33, 0.28 and 0.23, each scaled by the colour's original alpha.
			float stepAlpha = color.A / 255f;
			float alpha = frame.Opacity;
			fanVertices[0].Pos = center;
			fanVertices[0].Color = color;
			fanVertices[0].UV1 = texPos;
			var t = circleTexture;
			
			for (int j = 0; j < slices; ++j) {
				float a1 = stepAngleHalf + arcAngle;
				var p1 = Vector2.RotateRad(rotation, stepAngleHalf);
				var p2 = Vector2.RotateRad(rotation, a1);

				if (fullColoredSlices == 0) {
					alpha = 0.33f;
				} else if (fullColoredSlices < 0) {
					alpha = Mathf.Max(alpha - 0.05f, 0.1f);
				}
				color.A = (byte)((stepAlpha * alpha * 255f).Clamp(0, 255));
				
				fanVertices[1].Pos = center + p1 * radius;
				fanVertices[1].Color = color;
				// The UV maps a unit-circle point p into the texture square as 0.5 + 0.5*p, so the
				// wedge samples the matching part of circleTexture.
				fanVertices[1].UV1 = (texPos + (texPos * p1));
				
				fanVertices[2].Pos = center + p2 * radius;
				fanVertices[2].Color = color;
				fanVertices[2].UV1 = (texPos + (texPos * p2));
				
				fanVertices[0].Color = color;
				
				RendererWrapper.Current.DrawTriangleFan(t, fanVertices, 3);
				
				stepAngleHalf += angle;
				--fullColoredSlices;
			}
		}
		
		/// <summary>
		/// Draws black text offset by (-10,-16) from pos, using the font pool entry for a null key.
		/// </summary>
		protected void RenderInfoString(Vector2 pos, float height, string text)
		{
			var font = FontPool.Instance[null];
			RendererWrapper.Current.DrawTextLine(font, pos - new Vector2(10, 16), text, height, Color4.Black);
		}
		
		protected void ResetFlags()
		{
			for (int i = 0; i < Width; i++) {
				for (int j = 0; j < Height; j++) {
					if (Cells[i, j] != null) {
						Cells[i, j].flag = false;
					}
				}
			}
		}

		/// <summary>
		/// Flood-fills flags over the desert region connected to from. The start cell is flagged
		/// whatever its blocker. Passes repeat until one flags nothing new, and each pass costs
		/// Width*Height.
		/// </summary>
		protected void MarkDesert(IntVector2 from)
		{
			ResetFlags();
			if (IsValidCell(from)) {
				GetCell(from).flag = true;
				while (MarkDesertHelper());
			}
		}
		
		private bool MarkDesertHelper()
		{
			bool result = false;
			for (int i = 0; i < Width; i++) {
				for (int j = 0; j < Height; j++) {
					var cell = Cells[i, j];
					if (cell == null || cell.flag) {
						continue;
					}
					if (cell.blocked != CellBlocker.Desert && cell.blocked != CellBlocker.DeepDesert) {
						continue;
					}
					// A cell flagged earlier in the same pass can already spread to cells scanned
					// later, which can cut down the number of passes.
					if ((IsValidCell(i - 1, j) && Cells[i - 1, j].flag) ||
						(IsValidCell(i + 1, j) && Cells[i + 1, j].flag) ||
						(IsValidCell(i, j - 1) && Cells[i, j - 1].flag) ||
						(IsValidCell(i, j + 1) && Cells[i, j + 1].flag)
					) {
						cell.flag = true;
						result = true;
					}
				}
			}
			return result;
		}
		
		public Lime.Widget GetItemWidget(Item item)
		{
			// Widgets are chosen in order of precedence: the item's own widget, then the
			// cornerstone capsule, the bonus widget, the chip visual, and finally a marble widget
			// set up from the item.
			if (item == null) {
				return null;
			}
			if (item.widget != null) {
				return item.widget;
			}
			if (item.kind == ItemKind.ItemCornerstoneKind) {
				return item.DropCapsule;
			}
			if (item.IsBonusOrFlash) {
				return item.bonusWidget;
			}
			if (TryFindChip(item.cell.Coordinate, out var _, out var chip)) {
				return chip.Visual;
			}
			// The marble widget takes the item's combined rotation and position, and its current
			// scale is multiplied by the item's scale factor. Marbles get the shadowed texture and
			// colour, while blocker bombs have their texture cleared.
			var wdg = GetMarble(GetItemAnimationWidgetId(item.kind));
			wdg.Rotation = item.BaseRotation + item.AdvancedRotation;
			wdg.Scale *= item.AdvancedScaleFactor;
			wdg.Position = item.Position;
			if (item.IsMarble) {
				TexturizeMarble(wdg, GetMarbleTexture(item.kind, MarbleTextureType.ItemWithShadow));
				Colorize(wdg, item.kind, 1f);
			} else if (item.kind == ItemKind.ItemBlockerBombKind) {
				TexturizeMarble(wdg, null);
			}
			return wdg;
		}
	}
}
