/*
 * Draws the board's per-frame visuals and manages the widgets that follow items. RenderCells walks
 * the visible cells plus a one-cell border. RenderCell then issues each cell's layers in a fixed
 * call order: underlays and decorators, then item-related parts, then blockers on top. Butter and
 * galantine are drawn as connected sheets by building a 4-bit mask from each 2x2 group of
 * neighbouring cells and using it to pick a corner texture. Bonus widgets are created lazily by
 * EnsureBonusWidget and detached by RemoveBonusWidget, which may hand line bonuses to a small
 * falling-physics simulation. Several per-cell arrays are filled lazily on first use.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Lime;

using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Mechanics;


#endregion  // Using Directives

namespace Match3.Game
{
	// ATTENTION: Do not fill cells, items, etc. here!!!
	// Please override fillers in the appropriate inherited boards
	// to keep this class as flexible as possible.

	public partial class Board : LogicBoard, IContextSeeker, ILinkerResolver, ILayeredRenderer, ISpawnResolver
	{
		/// <summary>
		/// Builds a 2D affine matrix whose rows U and V are the scaled rotation axes. T is chosen
		/// so that the local point size*pivot lands exactly on position. Example with no rotation:
		/// size (100,100), pivot (0.5,0.5), scale (2,2), position (50,50) gives rotCenter (50,50)
		/// and T (-50,-50), so local (50,50) maps to 50*2-50 = 50.
		/// </summary>
		private Matrix32 CalcSpriteRotationTransform(Vector2 position, Vector2 size,
			Vector2 pivot, Vector2 scale, float rotation)
		{
			Matrix32 transform;

			// Rotation arrives in degrees; CosSinRough returns an approximate (cos, sin) pair in X
			// and Y.
			var rad = (float)(Mathf.DegToRad * rotation);
			var rotTrans = Vector2.CosSinRough(rad);

			var rotCenter = new Vector2();

			rotCenter.X = size.X * pivot.X;
			rotCenter.Y = size.Y * pivot.Y;

			// An exact zero angle takes a plain scale-and-translate path instead of going through
			// the rotation rows.
			if (rotation != 0) {
				Vector2 scaleRow1, scaleRow2, pos = position;

				scaleRow1.X = rotTrans.X * scale.X;
				scaleRow1.Y = rotTrans.Y * scale.X;
				scaleRow2.X = -rotTrans.Y * scale.Y;
				scaleRow2.Y = rotTrans.X * scale.Y;

				transform.U = scaleRow1;
				transform.V = scaleRow2;

				// T is the position minus the pivot pushed through U and V, which is what keeps
				// the pivot fixed while the sprite turns.
				transform.T.X =
					(-rotCenter.X * scaleRow1.X - rotCenter.Y *
					 scaleRow2.X + pos.X);

				transform.T.Y =
					(-rotCenter.X * scaleRow1.Y - rotCenter.Y *
					 scaleRow2.Y + pos.Y);

			} else {
				transform.U.X = scale.X;
				transform.U.Y = 0;
				transform.V.X = 0;
				transform.V.Y = scale.Y;
				transform.T.X = position.X - rotCenter.X * scale.X;
				transform.T.Y = position.Y - rotCenter.Y * scale.Y;

			}

			return transform;
		}

		/// <summary>
		/// Rotates and scales the sprite about its own centre. The pivot is half the size, and the
		/// transform is anchored at position + size/2. The sprite is then drawn at the origin
		/// because the transform already places it. Transform1 is pushed and popped so the caller's
		/// transform is unchanged afterwards.
		/// </summary>
		private void DrawSpriteRotated(ITexture texture, Color4 color, Vector2 position, Vector2 size,
			Vector2 uv0, Vector2 uv1, float scale, float rotation)
		{
			var rotImgPivot = Vector2.Half;

			RendererWrapper.Current.PushState(RenderState.Transform1);

			var imgTransform = CalcSpriteRotationTransform(
				position + size * rotImgPivot, size, rotImgPivot,
				Vector2.One * scale, rotation);

			// The sprite transform is applied before the frame's local-to-world transform, so
			// position and size are in the board frame's local space.
			RendererWrapper.Current.Transform1 = imgTransform * frame.LocalToWorldTransform;

			RendererWrapper.Current.DrawSprite(texture, color, Vector2.Zero, size, uv0, uv1);

			RendererWrapper.Current.PopState();
		}

		/// <summary>
		/// Per-cell random rotation and scale values. They are created only while null, so they
		/// keep the Width x Height they had on first render.
		/// </summary>
		private float[,] cellRotations = null;
		private float[,] cellScales = null;

		private void RenderCells()
		{
			// Nothing is drawn until the field transition reaches 1. From there
			// CalcTransitionAlpha fades the cells in.
			if (fieldTransitionProgress < 1f) {
				return;
			}

			if (cellRotations == null) {
				cellRotations = new float[Width, Height];
				cellRotations.Fill(() => Mathf.RandomFloat(-0.5f, 0.5f));
			}

			if (cellScales == null) {
				cellScales = new float[Width, Height];
				cellScales.Fill(() => Mathf.RandomFloat(0.97f, 1f));
			}

			Color4 transitionAlpha = ModulateAlpha(globalColor, (byte)(CalcTransitionAlpha() * 255));

			var drawingArea = GetDrawingArea();
			var boardArea = new IntRectangle(0, 0, Width, Height);
			// The visible area is widened by one cell each way and clipped to the board. Example:
			// visible (2,2)-(5,5) on an 8x8 board becomes (1,1)-(6,6); a visible edge at 0 stays
			// at 0.
			var verifiedArea = IntRectangle.Intersect(new IntRectangle(drawingArea.A - IntVector2.One, drawingArea.B + IntVector2.One), boardArea);

			for (var y = verifiedArea.Top; y < verifiedArea.Bottom; y++) {
				for (var x = verifiedArea.Left; x < verifiedArea.Right; x++) {
					var cell = Cells[x, y];
					if (cell == null) {
						continue;
					}
					var intVector2 = new IntVector2(x, y);
					var cellInDrawingArea = drawingArea.Contains(intVector2);
					// Cells inside the visible area draw both blockers and items. Border cells
					// draw only an item whose fall source lies in the visible area.
					RenderCell(cell, transitionAlpha, cellInDrawingArea, cellInDrawingArea || IsItemFallingOutsideDrawingArea(cell, drawingArea));

					// A visible cell whose teleport target lies outside the scanned area also
					// draws that target's item, without blockers. This catches items coming out of
					// the teleport. Targets inside the scanned area are skipped because the loop
					// visits them anyway.
					if (cellInDrawingArea && cell.teleportTarget != InvalidCell && !verifiedArea.Contains(cell.teleportTarget)) {
						cell = GetCellSafe(cell.teleportTarget);
						if (cell != null) {
							RenderCell(cell, transitionAlpha, false, IsItemFallingOutsideDrawingArea(cell, drawingArea));
						}
					}
				}
			}
		}

		/// <summary>
		/// Blocker parts are split around the item parts, so blockers, legacy blockers and dying
		/// mechanics are issued after the item and draw over it. Either group can be switched off
		/// on its own.
		/// </summary>
		private void RenderCell(Cell cell, Color4 color, bool renderBlockers, bool renderItem)
		{
			if (renderBlockers) {
				RenderCellUnderlay(cell, color);
				RenderCellDecorator(cell, color);
			}
			if (renderItem) {
				RenderIntercellulars(cell, color);
				RenderCellBonus(cell, color);
				RenderCellItem(cell, color);
				PostDrawItem(cell, color);
			}
			if (renderBlockers) {
				RenderCellBlocker(cell, color);
				RenderCellLegacyBlocker(cell, color);
				RenderDyingCellMechanic(cell, color);
			}
		}

		/// <summary>
		/// Finds the cell the falling item comes from and reports whether that cell lies in the
		/// area. For a straight drop through a teleport (no side fall, and the fall source opposite
		/// the fall direction) that is the teleport source. Otherwise it is the neighbour in the
		/// fall-source direction, shifted sideways by sideFall along that direction rotated
		/// clockwise. Empty or non-falling cells return false.
		/// </summary>
		private bool IsItemFallingOutsideDrawingArea(Cell cell, IntRectangle area)
		{
			if (cell.Item != null && cell.state == CellState.Falling) {
				IntVector2 targetCell;
				if (cell.teleportSource != InvalidCell && cell.sideFall == 0 && cell.currentFallSource == cell.FallDirection.Inverse()) {
					targetCell = cell.teleportSource;
				} else {
					targetCell = cell.Coordinate + cell.currentFallSource.ToIntVector() +
						cell.currentFallSource.RotateCW().ToIntVector() * cell.sideFall;
				}
				return area.Contains(targetCell);
			}
			return false;
		}

		private void RenderDyingCellMechanic(Cell cell, Color4 color)
		{
			// Dying mechanics are kept per coordinate; each one is drawn at the cell's transited
			// position with its shake offset.
			if (!dyingMechanics.TryGetValue(cell.Coordinate, out var mechanics)) {
				return;
			}

			var position = TransitedPosition(cell.Coordinate);
			var offset = GetPositionOffsetForShakeEffect(cell);

			foreach (var m in mechanics) {
				m.Render(
					this,
					cell.Coordinate,
					position,
					offset,
					LogicBoard.CellSize,
					color,
					Vector2.One,
					default,
					null);
			}
		}

		private void RenderCellBlocker(Cell cell, Color4 globalColor)
		{
			if (!Mechanics.TryGetValue(cell.Coordinate, out var blocker)) {
				return;
			}

			// The chip's freeze and matching flags are refreshed from the cell every frame before
			// the blocker draws.
			if (Chips.TryGetValue(cell.Coordinate, out var chip)) {
				chip.ResetFreeze(cell.IsItemFrozen, cell.IsGalantine || cell.IsOriginallyGalantine);
				// && binds tighter than ||, so this is true when the cell is a swap target during
				// a swap, or when its zoom factor is above 1.
				chip.IsMatching = cell.swapTarget && cell.state.IsSwapping() || cell.ZoomInFactor > 1f;
			}

			// A full freeze zeroes the shake offset, so a fully frozen mechanic stays still while
			// the cell shakes.
			CheckMechanicFreezesContent(cell, out _, out var isMechanicFullFreeze);

			var item = cell.Item;
			var offset = isMechanicFullFreeze ? Vector2.Zero : GetPositionOffsetForShakeEffect(cell);

			var color = ModulateAlpha(globalColor, TransitedAlpha(cell.X, cell.Y));

			// With no item, the blocker sits on the cell's own transited grid position.
			if (item == null) {
				var pos0 = TransitedPosition(cell.X, cell.Y);
				blocker.Render(
					this,
					cell.Coordinate,
					pos0,
					offset,
					LogicBoard.CellSize,
					color,
					Vector2.One,
					default,
					null);
				return;
			}

			{
				// With an item, the blocker follows the item. BasePosition in pixels divided by
				// CellSize gives grid units, and subtracting a half moves from the centre to the
				// corner. Example: CellSize (80,80) and BasePosition (200,120) give (2.5,1.5)
				// minus (0.5,0.5) = (2,1).
				var pos1 = item.BasePosition / LogicBoard.CellSize - Vector2.Half;
				if (item.clipping == 0.0f) {
					blocker.Render(
						this,
						cell.Coordinate,
						pos1,
						offset,
						LogicBoard.CellSize,
						color,
						Vector2.One,
						default,
						null);
				} else {
					// A clipped item draws the blocker with subtract-alpha blending at zero
					// offset.
					blocker.Render(
						this,
						cell.Coordinate,
						pos1,
						offset,
						LogicBoard.CellSize,
						color,
						Vector2.One,
						Vector2.Zero,
						(byte)BlendingMode.SubtractAlpha);

					// When there is a non-zero pair offset and the item's cell has a teleport
					// source, a second subtract-alpha pass is drawn shifted by clippingPairOffset.
					if (item.clippingPairOffset != Vector2.Zero &&
						item.cell.teleportSource != InvalidCell) {

						blocker.Render(
							this,
							cell.Coordinate,
							pos1,
							offset,
							LogicBoard.CellSize,
							color,
							Vector2.One,
							item.clippingPairOffset,
							(byte)BlendingMode.SubtractAlpha);
					}
				}
			}
		}

		//	Legacy version of mechanics' render
		private void RenderCellLegacyBlocker(Cell cell, Color4 globalColor)
		{
			// Какая-то закулисная магия, которая решает, в каком порядке рисовать слои.
			SetRenderingLayer(BoardLayer.Obstacles);

			// стоит учитывать офсет
			var worldInGridPosition = TransitedPosition(cell.X, cell.Y) + GetPositionOffsetForShakeEffect(cell);
			var color = ModulateAlpha(globalColor, TransitedAlpha(cell.X, cell.Y));

			// The tornado crack is drawn only while it would be visible, using subtract blending.
			// The blending state is pushed and popped around it so later sprites blend normally.
			if (cell.blockedByTornado > 0 && color.A > 0) {
				RendererWrapper.Current.PushState(RenderState.Blending);
				RendererWrapper.Current.Blending = Blending.Subtract;

				// Grid units are turned into pixels here, and the shared marble Y offset is added
				// so the crack lines up with the items.
				var worldPosition = worldInGridPosition * LogicBoard.CellSize;
				worldPosition.Y += Match3GlobalEnvironment.Instance.Config.MarblesPositionOffsetY;
				RendererWrapper.Current.DrawSprite(crackTexture, color, worldPosition, LogicBoard.CellSize, Vector2.Zero, Vector2.One);
				RendererWrapper.Current.PopState();
			}

			// The deep-desert sprite is drawn on its own layer at 1.2 cells wide, starting 0.1
			// cell up and left. That leaves an even 0.1-cell overhang on every side (0.1 + 1.0 +
			// 0.1). The previous layer is restored afterwards.
			if (cell.blocked == CellBlocker.DeepDesert) {
				var previousLayer = SetRenderingLayer(BoardLayer.Desert);
				RendererWrapper.Current.DrawSprite(
					deepDesertTexture, 
					color,
					(worldInGridPosition - new Vector2(0.1f, 0.1f)) * LogicBoard.CellSize,
					LogicBoard.CellSize * 1.2f,
					Vector2.Zero,
					Vector2.One
				);
				SetRenderingLayer(previousLayer);
			}
		}

		/// <summary>
		/// Draws every underlay mechanic registered for the cell, at its transited position with
		/// shake offset. A cell with no entry draws nothing.
		/// </summary>
		private void RenderCellUnderlay(Cell cell, Color4 globalColor)
		{
			var position = TransitedPosition(cell.X, cell.Y);
			var offset = GetPositionOffsetForShakeEffect(cell);
			var color = ModulateAlpha(globalColor, TransitedAlpha(cell.X, cell.Y));

			if (!Underlays.TryGetValue(cell.Coordinate, out var mechanics)) {
				return;
			}

			foreach (var m in mechanics) {
				m.Render(
					this,
					cell.Coordinate,
					position,
					offset,
					LogicBoard.CellSize,
					color,
					Vector2.One,
					default,
					null);
			}
		}

		/// <summary>
		/// Same pattern as the underlays, but for intercellular mechanics; it is called from the
		/// item group in RenderCell.
		/// </summary>
		private void RenderIntercellulars(Cell cell, Color4 globalColor)
		{
			var position = TransitedPosition(cell.X, cell.Y);
			var offset = GetPositionOffsetForShakeEffect(cell);
			var color = ModulateAlpha(globalColor, TransitedAlpha(cell.X, cell.Y));

			if (!Intercellulars.TryGetValue(cell.Coordinate, out var mechanics)) {
				return;
			}

			foreach (var m in mechanics) {
				m.Render(
					this,
					cell.Coordinate,
					position,
					offset,
					LogicBoard.CellSize,
					color,
					Vector2.One,
					default,
					null);
			}
		}

		private void RenderCellDecorator(Cell cell, Color4 globalColor)
		{
			var position = TransitedPosition(cell.X, cell.Y);
			var offset = GetPositionOffsetForShakeEffect(cell);
			var color = ModulateAlpha(globalColor, TransitedAlpha(cell.X, cell.Y));

			// NoMechanics stands in for a missing entry, so a cell without decorators loops over
			// an empty set instead of returning early.
			foreach (var m in Decorators.GetValueOrDefault(cell.Coordinate, NoMechanics)) {
				m.Render(
					this,
					cell.Coordinate,
					position,
					offset,
					LogicBoard.CellSize,
					color,
					Vector2.One,
					default,
					null);
			}
		}

		/// <summary>
		/// Keeps the item's bonus widget in step with the cell. Empty cells and swapping cells are
		/// skipped entirely.
		/// </summary>
		private void RenderCellBonus(Cell cell, Color4 globalColor)
		{
			if (cell.Item == null || cell.state.IsSwapping()) {
				return;
			}

			if (!cell.IsDying) {
				if (cell.Item.IsBonusOrFlash) {
					EnsureBonusWidget(cell);
				}
			} else if (cell.Item.bonusWidget != null) {
				// animation has already started for dying items; we should do bonus markers on dying widgets
				var bonusWidget = RemoveBonusWidget(cell.Item, "Hide", null, () => { });
				// A dying flash bomb carrying a marble-coloured bonus tints its widget with that
				// kind.
				if (cell.Item.kind == ItemKind.ItemFlashBombKind && cell.Item.dyingFlashBonus && cell.Item.dyingFlashBonusKind.IsMarble()) {
					Colorize(bonusWidget, cell.Item.dyingFlashBonusKind);
				}
			}

			var widget = cell.Item.bonusWidget;
			if (widget != null) {
				CheckMechanicFreezesContent(cell, out _, out var isMechanicFullFreeze);

				// The item position is in pixels while the shake offset is in grid units, hence
				// the multiplication by CellSize.
				widget.Position = isMechanicFullFreeze
					? cell.Item.Position
					: cell.Item.Position + GetPositionOffsetForShakeEffect(cell) * LogicBoard.CellSize;

				widget.Color = globalColor;

				switch (cell.state) {
					case CellState.Falling: {
						// Fall is started only if it is not already running, so it is not
						// restarted every frame. Drop is requested on every frame the cell is
						// Landed.
						if (widget.CurrentAnimation != "Fall") {
							widget.TryRunAnimation("Fall");
						}
						break;
					}
					case CellState.Landed: {
						widget.TryRunAnimation("Drop");
						break;
					}
				}
			}
		}

		/// <summary>
		/// Рендерит обычные маленькие видимые фишки.
		/// </summary>
		private void RenderCellItem(Cell cell, Color4 color)
		{
			if (cell.Item != null) {
				// The previous layer is saved so it can be restored after the item is drawn.
				// Flying and spiral or special dying items move to the flying layer, and galantine
				// cells move to their own item layer.
				var previousLayer = SetRenderingLayer(BoardLayer.Items);

				if (cell.state == CellState.FlyingTo || cell.state == CellState.DyingSpiral || cell.state == CellState.DyingSpecial) {
					// HACK - Flying bonuses must be rendered on the same layer as other flying items
					SetRenderingLayer(BoardLayer.FlyingItems);
				} else if (cell.IsGalantine) {
					SetRenderingLayer(BoardLayer.GalantineItems);
				}

				DrawItem(cell.Item);

				SetRenderingLayer(previousLayer);
			}

			// The lock is centred on the cell centre plus the marble Y offset. It is drawn as a
			// square whose side is the larger cell dimension.
			var worldInGridPosition = CellCenter(cell.X, cell.Y);
			worldInGridPosition.Y += Match3GlobalEnvironment.Instance.Config.MarblesPositionOffsetY;

			var cellVector = new Vector2(Math.Max(LogicBoard.CellSize.X, LogicBoard.CellSize.Y)); // now assume cell is square

			if (cell.blocked == CellBlocker.Lock) {
				BoardLayer prev = SetRenderingLayer(BoardLayer.Items);
				Vector2 p2 = worldInGridPosition - cellVector * 0.5f;
				// The lock is tinted only when LockColor is a valid palette index; otherwise it
				// keeps the plain transition colour.
				if (cell.LockColor >= 0  && cell.LockColor < palette.Length) {
					color *= palette[cell.LockColor];
				}
				RendererWrapper.Current.DrawSprite(lockTexture, color, p2, cellVector, Vector2.Zero, Vector2.One);
				SetRenderingLayer(prev);
			}
		}

		/// <summary>
		/// Draws every hidden object on its own layer with the transition-faded board colour, then
		/// restores the previous layer.
		/// </summary>
		private void RenderHiddenObjects()
		{
			var previousLayer = SetRenderingLayer(BoardLayer.HiddenObjects);
			foreach (HiddenObject hiddenObject in HiddenObjects) {
				Color4 color = ModulateAlpha(globalColor, (byte)(255f * CalcTransitionAlpha()));
				hiddenObject.Render(this, color, LogicBoard.CellSize);
			}
			SetRenderingLayer(previousLayer);
		}

		private void RenderButter()
		{
			// Returns 1 when the cell has butter and is not currently being animated. Cells off
			// the board read as 0 through GetCellSafe.
			int ButterValue(int x, int y)
			{
				return Convert.ToInt32((GetCellSafe(x, y)?.hasButter ?? false) && !animatedButter.ContainsKey(new IntVector2(x, y)));
			}

			SetRenderingLayer(BoardLayer.Butter);

			var butterOffset = new Vector2(0.0f, Match3GlobalEnvironment.Instance.Config.ButterPositionOffsetY);
			var drawingArea = GetDrawingArea();
			// The area is extended one cell up and left, so corners above and left of the first
			// visible row and column still get their frame piece.
			drawingArea.A -= IntVector2.One;
			for (int y = drawingArea.Top; y < drawingArea.Bottom; y++) {
				for (int x = drawingArea.Left; x < drawingArea.Right; x++) {
					// Bits are: right neighbour 1, the cell itself 2, below 4, below-right 8.
					// Example: butter on (x,y) and (x+1,y) only gives 1|2 = 3, so texture 3 is
					// used. Indexes range up to 15.
					int value =
						ButterValue(x + 1, y) |
						ButterValue(x + 0, y) << 1 |
						ButterValue(x + 0, y + 1) << 2 |
						ButterValue(x + 1, y + 1) << 3;
					if (value > 0) {
						var drawSize = Vector2.Zero;
						// Starting half a cell past the cell's corner and one cell in size, the
						// sprite covers the square between the centres of the four sampled cells.
						RendererWrapper.Current.DrawSprite(
							butterFrameTextures[value],
							ModulateAlpha(globalColor, TransitedAlpha(x, y)),
							TransitedPosition(x, y) * LogicBoard.CellSize + LogicBoard.CellSize * 0.5f + butterOffset,
							LogicBoard.CellSize,
							drawSize,
							Vector2.One
						);
					}
				}
			}
		}

		/// <summary>
		/// Fills cellVariations with random ints from a fixed seed. Every run therefore gets the
		/// same per-cell choices for a given board size. The array is rebuilt only when it is
		/// missing or the dimensions change.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
		protected void InitCellVariations()
		{
			// traverse
			if (cellVariations == null || cellVariations.GetLength(0) != Width || cellVariations.GetLength(1) != Height) {
				var random = new Random(12345);
				cellVariations = new int[Width, Height];
				for (var x = 0; x < Width; x++) {
					for (var y = 0; y < Height; y++) {
						cellVariations[x, y] = random.Next();
					}
				}
			}
		}
		
		/// <summary>
		/// Рисует Галантин. Рисуется всеми маленькими по 4 трепешка на галантинку 1х1. Каждый трепешек масштабируеммый тексфурной цвет-координатой.
		/// Галантинки рисуются в 2 фаза для того чтоб черная сеточка галантинок рисовалась поверх галантинок.
		/// - фаза 1: рисуются трепешки
		/// - фаза 2: трепешек немного крупнее налезает и закрывает трепешек, получается сеточка
		/// </summary>
		private void RenderGalantine()
		{
			// Counts a cell as galantine in any of its current or original galantine or egg forms.
			// Cells that do not exist read as 0.
			int GalantineValue(int x, int y)
			{
				return Convert.ToInt32(TryGetCell(x, y, out Cell c) && (c.IsGalantine || c.IsGalantineEgg || c.IsOriginallyGalantine || c.IsOriginallyGalantineEgg));
			}

			// Fills the shared vertex buffer as a triangle fan around a centre given in half-cell
			// units with a one-unit margin. Cell x has centre 2x+2, so (2x+2-1)*0.5 = x+0.5 cells,
			// which is the cell's middle. Fan offsets are scaled for position but not for UV.
			// Example: an offset of (-1,-1) maps to UV (0,0), and (1,1) maps to UV (1,1).
			void DrawTile(ITexture texture, IntVector2 center, Color4 color, float scale)
			{
				for (var i = 0; i < galantineVertices.Length; i++) {
					var gridOffset = (Vector2)(center - IntVector2.One) + (Vector2)fanOffsets[i] * scale;
					var vertex = gridOffset * 0.5f * LogicBoard.CellSize;
					// Per-vertex offsets, together with the config Y shift, apply only when the
					// offset grid exists. The grid is read at the unscaled half-cell coordinate.
					if (galantineVertexOffsets != null) {
						var gridPosition = center + fanOffsets[i];
						vertex.Y += Match3GlobalEnvironment.Instance.Config.GalantinePositionOffsetY;
						vertex += galantineVertexOffsets[gridPosition.X, gridPosition.Y];
					}
					galantineVertices[i].Pos = vertex;
					galantineVertices[i].UV1 = Vector2.Half + (Vector2)fanOffsets[i] * Vector2.Half;
					galantineVertices[i].UV2 = galantineVertices[i].UV1;
					galantineVertices[i].Color = color;
				}
				RendererWrapper.Current.DrawTriangleFan(texture, galantineVertices, galantineVertices.Length);
			}

			SetRenderingLayer(BoardLayer.Galantine);

			var innerScale = Match3GlobalEnvironment.Instance.Config.GalantineInnerScale;
			var drawingArea = GetDrawingArea();
			for (var y = drawingArea.Top; y < drawingArea.Bottom; y++) {
				for (var x = drawingArea.Left; x < drawingArea.Right; x++) {
					var cell = Cells[x, y];
					var color = ModulateAlpha(globalColor, TransitedAlpha(x, y));
					if (cell != null) {
						ITexture[] textures;
						if (cell.IsGalantineEgg || cell.IsOriginallyGalantineEgg) {
							// The hit-point count minus one selects the column. Row 2 holds eggs,
							// row 0 galantine without an item, and row 1 galantine with an item.
							// The argument is true when the cell is egg only in its original
							// state.
							var hitPoints = cell.GetGalantineHitPoints(!cell.IsGalantineEgg) - 1;
							textures = galantineTextures[2, hitPoints];
						}
						else if (cell.IsGalantine || cell.IsOriginallyGalantine) {
							var hitPoints = cell.GetGalantineHitPoints(!cell.IsGalantine) - 1;
							textures = cell.Item == null
								? galantineTextures[0, hitPoints]
								: galantineTextures[1, hitPoints];
						} else {
							continue;
						}
						if (textures.Length == 0) {
							continue;
						}

						ITexture texture;
						if (textures.Length > 1) {
							// Variations are ensured only when there is a choice of textures. The
							// same cell then picks the same variant every frame.
							InitCellVariations();
							texture = textures[cellVariations[x, y] % textures.Length];
						} else {
							texture = textures[0];
						}
						var center = new IntVector2(x * 2 + 2, y * 2 + 2);
						DrawTile(texture, center, color, innerScale);
					}
				}
			}

			// Second phase: frame pieces are drawn at full scale on the corners between cells
			// (2x+3 gives x+1 cells). They overlap the first phase's inner tiles. The bit layout
			// is the same as butter's.
			drawingArea.A -= IntVector2.One;
			for (var y = drawingArea.Top; y < drawingArea.Bottom; y++) {
				for (var x = drawingArea.Left; x < drawingArea.Right; x++) {
					var value = GalantineValue(x + 1, y) + GalantineValue(x, y) * 2 + GalantineValue(x, y + 1) * 4 + GalantineValue(x + 1, y + 1) * 8;
					if (value > 0) {
						var color = ModulateAlpha(globalColor, TransitedAlpha(x, y));
							DrawTile(galantineFrameTextures[value], new IntVector2(x * 2 + 3, y * 2 + 3), color, 1f);
					}
				}
			}
		}

		/// <summary>
		/// Redirects drawing into target with identity transforms, no scissor, default stencil and
		/// a projection mapping projection.A to projection.B. The target is cleared to transparent
		/// first. It must be paired with StopRenderingToTexture, which pops the state and then the
		/// target in reverse order.
		/// </summary>
		private static void StartRenderingToTexture(ITexture target, Rectangle projection)
		{
			RendererWrapper.Current.PushRenderTarget(target);
			RendererWrapper.Current.PushState(RenderState.Viewport | RenderState.Transform1 | RenderState.Transform2 | RenderState.Blending | RenderState.Shader | RenderState.ScissorState | RenderState.StencilState | RenderState.World | RenderState.View | RenderState.Projection);
			RendererWrapper.Current.ScissorState = ScissorState.ScissorDisabled;
			RendererWrapper.Current.StencilState = StencilState.Default;
			RendererWrapper.Current.Viewport = new Viewport(0, 0, target.ImageSize.Width, target.ImageSize.Height);
			RendererWrapper.Current.Transform1 = Matrix32.Identity;
			RendererWrapper.Current.Transform2 = Matrix32.Identity;
			RendererWrapper.Current.World = Matrix44.Identity;
			RendererWrapper.Current.View = Matrix44.Identity;
			RendererWrapper.Current.SetOrthogonalProjection(projection.A, projection.B);
			RendererWrapper.Current.Clear(Color4.Zero);
		}

		private static void StopRenderingToTexture()
		{
			RendererWrapper.Current.PopState();
			RendererWrapper.Current.PopRenderTarget();
		}

		private float CalcTransitionAlpha()
		{
			// Maps progress 1.0 to alpha 0 and progress 1.1 to alpha 1. Example: 1.05 gives 0.5,
			// and anything past 1.1 clamps to 1.
			return Mathf.Clamp((fieldTransitionProgress - 1) / 0.1f, 0, 1);
		}

		/// <summary>
		/// Создает бонус-виджеты для предметов (фишек) бросаемых в воздух взрывом.
		/// Виджет проигрывает анимацию горизонтального/вертикального взрыва при взрыве и останавливается
		/// при превращении в фишку.
		/// </summary>
		private void PrepareBonuses(Color4 globalColor)
		{
			for (var y = 0; y < Cells.GetLength(1); y++) {
				for (var x = 0; x < Cells.GetLength(0); x++) {
					var cell = Cells[x, y];

					if (cell?.Item == null) {
						continue;
					}

					if (!cell.IsDying) {
						if (cell.Item.IsBonusOrFlash) {
							EnsureBonusWidget(cell);
						}
					} else if (cell.Item.bonusWidget != null) {
						// animation has already started for dying items; we should do bonus markers on dying widgets
						var bonusWidget = RemoveBonusWidget(cell.Item, "Hide", null, null);
						if (cell.Item.kind == ItemKind.ItemFlashBombKind && cell.Item.dyingFlashBonus && cell.Item.dyingFlashBonusKind.IsMarble()) {
							Colorize(bonusWidget, cell.Item.dyingFlashBonusKind);
						}
					}

					var widget = cell.Item.bonusWidget;
					if (widget != null) {
						widget.Position = cell.Item.Position;
						widget.Color = globalColor;

						switch (cell.state) {
							case CellState.Falling: {
								if (widget.CurrentAnimation != "Fall") {
									widget.TryRunAnimation("Fall");
								}
								break;
							}
							case CellState.Landed: {
								widget.TryRunAnimation("Drop");
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Render chains are created once per z-index and then reused. Offset is overwritten on
		/// every call, so the offset of the last widget added wins for that chain.
		/// </summary>
		private LayeredRenderChain AddWidgetToLayeredRenderChain(Node node, BoardLayer boardLayer, Vector2 offset)
		{
			var zIndex = BoardLayerResolver.Resolve(boardLayer);

			var chain = renderChains[zIndex] ?? (renderChains[zIndex] = new LayeredRenderChain(this, zIndex));
			chain.Offset = offset;

			node.RenderChainBuilder?.AddToRenderChain(chain);
			return chain;
		}

		/// <summary>
		/// Draws the chain translated by its offset and then by the frame transform. It clears the
		/// chain afterwards so the next frame starts empty.
		/// </summary>
		private void RenderChainInBoardSpace(LayeredRenderChain chain)
		{
			RendererWrapper.Current.PushState(RenderState.Transform1 | RenderState.Transform2 | RenderState.Blending | RenderState.Shader);
			RendererWrapper.Current.Transform2 = Matrix32.Translation(chain.Offset) * frame.LocalToWorldTransform;
			RendererWrapper.Current.DrawRenderChain(chain);
			RendererWrapper.Current.PopState();

			chain.Clear();
		}

		/// <summary>
		/// Throws for any kind without a bonus widget. Both callers of EnsureBonusWidget check
		/// IsBonusOrFlash before calling it.
		/// </summary>
		protected static string GetBonusWidgetId(ItemKind kind)
		{
			switch (kind) {
				case ItemKind.ItemFlashBombKind: {
					return "BonusLightning";
				}
				case ItemKind.HorizontalBomb: {
					return "LineHoriz";
				}
				case ItemKind.VerticalBomb: {
					return "LineVert";
				}
				case ItemKind.AreaBomb: {
					return "BonusBomb";
				}
				case ItemKind.Kite: {
					return "BonusKiteNew";
				}
				default: {
					throw new InvalidOperationException();
				}
			}
		}

		private void EnsureBonusWidget(Cell cell)
		{
			// Frozen content, galantine and ice all skip the entry animations and keep the widget
			// standing.
			CheckMechanicFreezesContent(cell, out var freezesContent, out _);
			var skipAnimations = freezesContent || cell.IsGalantine || cell.IsIce;
			var item = cell.Item;
			var bonusWidgetId = GetBonusWidgetId(item.kind);

			// A widget is made when there is none, or when its Id no longer matches the item's
			// kind. A positive dontShowBonusWidgetTimeout delays this.
			if (item.bonusWidget == null || item.bonusWidget.Id != bonusWidgetId) {
				if (item.dontShowBonusWidgetTimeout > 0) {
					return;
				}
				var bonusWidget = BoardAnimsFrame[bonusWidgetId].Clone<Widget>();
				item.bonusWidget = bonusWidget;
				bonusWidget.AddToNode(mechanicsContainer);

				// In frame-skip testing mode the widget is attached with no animation and no glow
				// effect.
				if (Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode) {
					return;
				}

				// This reads as (!skip && !IsForEditor) || !TryRunAnimation("Stand"). In the
				// editor or when skipping, Stand is tried first, and the show animations run only
				// if Stand cannot be played.
				if (!skipAnimations && !IsForEditor || !bonusWidget.TryRunAnimation("Stand")) {
					var isBonusFlash = cell.Item.bonusSpawnedByFlash != null;
					if (isBonusFlash) {
						bonusWidget.RunAnimation("LightningShow");
					} else {
						var spawnedByCustomSpawner = cell.Item.spawnedByCustomSpawner;
						if (spawnedByCustomSpawner) {
							bonusWidget.RunAnimation("Stand");
						} else {
							bonusWidget.RunAnimation("Show");
						}
					}
					// A tiny advance applies the first animation frame straight away.
					bonusWidget.AdvanceAnimationsRecursive(0.001f);
				}
				if (item.kind == ItemKind.ItemFlashBombKind) {
					// attaching a new glow effect instance to the new widget
					bonusWidget.Updating += new FlashBonusGlowEffect(item, bonusWidget, this).Update;
				}
			} else {
				// reeval status for after a cancelled removal, keep flash standing
				var currentAnimation = item.bonusWidget.CurrentAnimation;
				// For an existing widget, skipping forces Stand. Otherwise only a widget currently
				// in Stand moves on, to Loop if it has one or else to Show.
				if (skipAnimations) {
					if (currentAnimation != "Stand") {
						item.bonusWidget.TryRunAnimation("Stand");
					}
				} else {
					if (currentAnimation != "Stand") {
						return;
					}
					if (!item.bonusWidget.TryRunAnimation("Loop")) {
						item.bonusWidget.RunAnimation("Show");
					}
				}
			}
		}

		/// <summary>
		/// Detaches the item's bonus widget and returns it. It returns null when there is no widget
		/// or when the marker animation cannot be played. With a marker, the widget moves into
		/// widgets on the dying-bonus layer. Line bonuses then get fall physics; other bonuses call
		/// onMarkerPlayed, or else UnlinkAndDispose, once the default animation stops.
		/// </summary>
		protected Widget RemoveBonusWidget(Item item, string markerId = null, Action onStartFalling = null, Action onMarkerPlayed = null)
		{
			var bonusWidget = item.bonusWidget;
			if (bonusWidget == null) {
				return null;
			}
			// A marker that is already playing on a running default animation counts as success,
			// so a repeated call does not restart it.
			if (markerId == null || bonusWidget.CurrentAnimation == markerId && bonusWidget.DefaultAnimation.IsRunning || bonusWidget.TryRunAnimation(markerId)) {
				// item is now disconneted, bonus should either be removed together with tile moving
				// to the dead area or move away alone
				item.bonusWidget.Unlink();
				item.bonusWidget = null;
				if (markerId != null) {  // marker is not null => bonus should be destroyed; otherwise, keep playing the animation and the link
					bonusWidget.Unlink();
					widgets.AddNode(bonusWidget);
					bonusWidget.Layer = BoardLayerResolver.Resolve(BoardLayer.DyingBonusWidgets);
					if (bonusWidget.Id == "LineHoriz" || bonusWidget.Id == "LineVert") {
						SetupLineBonusFallPhysics(bonusWidget, onStartFalling);
					} else {
						bonusWidget.DefaultAnimation.ScheduleAssuredStopped(onMarkerPlayed ?? bonusWidget.UnlinkAndDispose, true);
					}
				}
				return bonusWidget;
			}
			return null;
		}

		/// <summary>
		/// Launches the widget with a random velocity of 900 to 1100 px/s upward and up to 280 px/s
		/// sideways. Its Line and Shadow children spin in the same direction as the horizontal
		/// drift. Nothing moves until the HideFall marker fires.
		/// </summary>
		protected void SetupLineBonusFallPhysics(Widget widget, Action onStartFalling = null)
		{
			Vector2 velocity = new Vector2(
				Mathf.RandomFloat(-280f, 280f),
				Mathf.RandomFloat(-1100f, -900f)
			);

			// The angular speed is negative if the widget falls to the left side (roughly),
			// and positive otherwise.
			// Additionally the speed has a random offset (+/- 100).
			float rotationSpeed = velocity.X < 0
				? Mathf.RandomFloat(-270, -70)
				: Mathf.RandomFloat(70, 270);

			var group = widget["LineGroup"];
			Widget[] rotationWidgets = { group["Line"], group["Shadow"] };
			
			bool started = false;
			group.DefaultAnimation.Markers["HideFall"].CustomAction = () => {
				started = true;
				onStartFalling?.Invoke();
			};

			widget.Updating += delta => {
				if (started) {
					// The time step is capped at 0.06 s so a long frame cannot throw the widget
					// too far. Example: at vy = -1000 one capped step adds 5700*0.06 = 342, giving
					// vy = -658, and the widget then moves about -39.5 px.
					var packedDelta = Mathf.Min(delta, 0.06f);
					velocity += new Vector2(0.0f, 5700f * packedDelta);
					widget.Position += velocity * packedDelta;

					foreach (var rotationWidget in rotationWidgets) {
						rotationWidget.Rotation += rotationSpeed * packedDelta;
					}

					// Once the widget passes 1300 px down it is unlinked.
					if (widget.Position.Y > 1300) {
						widget.Unlink();
					}
				}
			};
		}

		/// <summary>
		/// After the transition, calls PostDrawItem for every board slot on the over-animated
		/// layer, regardless of the visible area.
		/// </summary>
		private void PostRenderItems()
		{
			if (fieldTransitionProgress < 1f) {
				return;
			}

			SetRenderingLayer(BoardLayer.OverAnimatedItems);
			var transitionAlpha = ModulateAlpha(globalColor, (byte)(CalcTransitionAlpha() * 255));
			for (var x = 0; x < Width; x++) {
				for (var y = 0; y < Height; y++) {
					PostDrawItem(Cells[x, y], transitionAlpha);
				}
			}
		}

		/// <summary>
		/// Reserved items get no texture and a zero size. Mystery-bag items index their texture
		/// array with kind minus one; every other item asks GetMarbleTexture. The size comes from
		/// the config's default item dimensions.
		/// </summary>
		public virtual void GetItemTextureAndSize(Item item, out ITexture tex, out Vector2 imageSize, MarbleTextureType type)
		{
			tex = null;
			imageSize = Vector2.Zero;
			if (item.kind != ItemKind.Reserved) {
				if (item.modifier == ModType.MysteryBag && (int)item.kind >= 1) {
					tex = mysteryBagTextures[(int)item.kind - 1];
				} else {
					tex = GetMarbleTexture(item.kind, type);
				}

				if (imageSize == Vector2.Zero) {
					imageSize = new Vector2(
						Match3GlobalEnvironment.Instance.Config.ItemDefaultWidth,
						Match3GlobalEnvironment.Instance.Config.ItemDefaultHeight);
				}
			}
		}

		/// <summary>
		/// Returns true only when it cloned and attached a new capsule. An item that already has a
		/// capsule is left untouched.
		/// </summary>
		private bool InitDropCapsule(Item item)
		{
			if (item.DropCapsule != null) {
				return false;
			}
			item.DropCapsule = dropCapsuleTemplate.Clone<Widget>();
			item.DropCapsule.AddToNode(mechanicsContainer);
			return true;
		}
	}
}
