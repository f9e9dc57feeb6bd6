/*
 * Draws the board's background and provides cell positions and mask tiles for other widgets.
 * Render runs its passes in a fixed order, and each pass picks its target layer through
 * SetRenderingLayer, which skips a switch to the layer already set. RenderHelper resets the
 * remembered layer around Render so the first switch of each frame is always applied. Frame and
 * mask tiles come from texture tables indexed 1 to 15 by which of four neighbouring cells exist.
 */
using System;
using System.Collections.Generic;
using Yuzu;
using Lime;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics;
using Cyvinix.Core1.Common.Utils;

namespace Match3.Game
{
	public partial class Board
	{
		public bool TransitionFinished => fieldTransitionProgress >= 1.0f;

		public bool IsBoardDrawingDisabled { get; set; }

		/// <summary>
		/// Returns the layer that was active before, so a caller can switch back.
		/// </summary>
		public BoardLayer SetRenderingLayer(BoardLayer layer)
		{
			if (currentRenderingLayer == layer) {
				return currentRenderingLayer;
			}
			widgets.SetLayer(BoardLayerResolver.Resolve(layer));
			var prevLayer = currentRenderingLayer;
			currentRenderingLayer = layer;
			return prevLayer;
		}

		void RenderHelper()
		{
			currentRenderingLayer = BoardLayer.Undefined;
			globalColor = widgets.GlobalColor;
			mechanicsContainer.Visible = true;
			Render();
			mechanicsContainer.Visible = false;
			currentRenderingLayer = BoardLayer.Undefined;
		}

		public List<(ITexture texture, Vector2 position, Vector2 size)> GetBoardMaskInSpaceOf(Widget space)
		{
			int BoardValue(int x, int y) => IsValidCell(x, y) ? 1 : 0;
			var transition = widgets.CalcTransitionToSpaceOf(space);
			var maskCellSize = CellSize * transition - Vector2.Zero * transition;
			var maskNodes = new List<ValueTuple<ITexture, Vector2, Vector2>>();
			var area = GetDrawingArea();
			// Starting one row and column early gives the top and left edges their outer corner
			// tiles.
			area.A -= IntVector2.One;
			for (int y = area.Top; y < area.Bottom; y++) {
				for (int x = area.Left; x < area.Right; x++) {
					// Bit values 1, 2, 4 and 8 come from (x+1,y), (x,y), (x,y+1) and (x+1,y+1):
					// only (x,y) present gives 2, all four give 15, and none gives 0, which is
					// skipped.
					var index = BoardValue(x + 1, y) | BoardValue(x, y) << 1 | BoardValue(x, y + 1) << 2 | BoardValue(x + 1, y + 1) << 3;
					if (index > 0) {
						// Widget overlap calculation had major impact on performance.
						maskNodes.Add((boardHighlightFrameTextures[index],
							(TransitedPosition(x, y) * CellSize + CellSize * 0.5f) * transition,
							maskCellSize));
					}
				}
			}
			return maskNodes;
		}

		public Vector2 GetCellPositionInSpaceOf(Widget space, IntVector2 cellPosition)
		{
			return GetCellPositionInSpaceOf(space, cellPosition, Vector2.Half);
		}

		/// <summary>
		/// Pivot (0.5,0.5) gives the cell centre and (0,0) its top-left corner, both mapped into
		/// the target widget's space.
		/// </summary>
		public Vector2 GetCellPositionInSpaceOf(Widget space, IntVector2 cellPosition, Vector2 pivot)
		{
			var transition = widgets.CalcTransitionToSpaceOf(space);
			var localPos = TransitedPosition(cellPosition.X, cellPosition.Y) * CellSize + CellSize * pivot;
			return localPos * transition;
		}

		protected virtual void Render()
		{
			RenderStencilMask();
			RenderBoard();
			RenderHiddenObjects();
			RenderButter();
			RenderWaffles(false);
			RenderCells();
			RenderGalantine();
			RenderWaffles(true);
			mechanicRenderQueue.Render(this);
		}

		void RenderStencilMask()
		{
			if (IsForEditor) {
				return;
			}
			// With colour writes off, only the stencil changes: 1 over the longboard scissor
			// rectangle, 2 over spawner and teleport cells, and 0 elsewhere after the clear.
			SetRenderingLayer(BoardLayer.SetupStencil);
			RendererWrapper.Current.Clear(ClearOptions.StencilBuffer);
			RendererWrapper.Current.PushState(RenderState.StencilState);
			RendererWrapper.Current.ColorWriteEnabled = ColorWriteMask.None;
			var isLongboard = IsLongboard;
			var skipTransitionClipping = isLongboard && (!TransitionFinished || IsStartTransitionAnimation);
			if (isLongboard) {
				var scissorsRect = GetScissorsRectInLocalMatrix();
				BeginStencilMask(referenceValue: 1);
				RendererWrapper.Current.DrawRect(scissorsRect.A, scissorsRect.Size + scissorsRect.A, Color4.White);
			}
			var area = GetDrawingArea();
			bool began = false;
			for (int y = area.Top; y < area.Bottom; y++) {
				for (int x = area.Left; x < area.Right; x++) {
					if (!skipTransitionClipping) {
						var cell = Cells[x, y];
						if (cell != null && (cell.spawner || cell.teleportTarget != InvalidCell || cell.teleportSource != InvalidCell)) {
							if (!began) {
								BeginStencilMask(referenceValue: 2);
								began = true;
							}
							var cellLeftTop = CellLeftTop(x, y);
							RendererWrapper.Current.DrawRect(cellLeftTop, cellLeftTop + CellSize, Color4.White);
						}
					}
				}
			}
			RendererWrapper.Current.PopState();
			if (isLongboard) {
				var layer = skipTransitionClipping ? BoardLayer.SetupStencil : BoardLayer.Field;
				// For longboards, later drawing is set to pass only where the stencil is not 0.
				ApplyStencilMask(referenceValue: 0, cmp: CompareFunc.NotEqual);
				SetRenderingLayer(layer);
			}
			RendererWrapper.Current.StencilState = StencilState.Default;
		}

		static void BeginStencilMask(byte referenceValue)
		{
			var stencil = StencilState.Default;
			stencil.Enable = true;
			stencil.Comparison = CompareFunc.Always;
			stencil.ReferenceValue = referenceValue;
			stencil.Pass = StencilOp.Replace;
			RendererWrapper.Current.StencilState = stencil;
		}

		static void ApplyStencilMask(byte referenceValue, CompareFunc cmp)
		{
			var stencil = StencilState.Default;
			stencil.Enable = true;
			stencil.Comparison = cmp;
			stencil.ReferenceValue = referenceValue;
			RendererWrapper.Current.StencilState = stencil;
		}

		protected Color4 ModulateAlpha(Color4 color, byte alpha)
		{
			// Scales color.A by alpha/255 with integers: a is alpha*257, so A=255 with alpha=128
			// gives (255*32896+255)>>16 = 128, while alpha 255 leaves A unchanged.
			int a = (alpha << 8) + alpha;
			color.A = (byte)(((color.A * a) + 255) >> 16);
			return color;
		}

		void RenderBoard()
		{
			// Cell presence here is tested with GetCellSafe, while the mask uses IsValidCell.
			int BoardValue(int x, int y) => GetCellSafe(x, y) != null ? 1 : 0;
			if (IsBoardDrawingDisabled) {
				return;
			}
			SetRenderingLayer(BoardLayer.Field);
			var area = GetDrawingArea();
			area.A -= IntVector2.One;
			for (int y = area.Top; y < area.Bottom; y++) {
				for (int x = area.Left; x < area.Right; x++) {
					var index = BoardValue(x + 1, y) | BoardValue(x, y) << 1 | BoardValue(x, y + 1) << 2 | BoardValue(x + 1, y + 1) << 3;
					if (index > 0) {
						// Each tile takes its alpha from the transition at its own position,
						// scaled into the global colour.
						RendererWrapper.Current.DrawSprite(
							boardFrameTextures[index],
							ModulateAlpha(globalColor, TransitedAlpha(x, y)),
							TransitedPosition(x, y) * CellSize + CellSize * 0.5f,
							CellSize,
							Vector2.Zero,
							Vector2.One);
					}
				}
			}
		}
	}
}
