/*
 * Drives how board items are drawn and animated, and computes the board's layout, fall order and
 * debug overlays. AnimateItem picks between a chip animator, a capsule or a pooled marble widget
 * for each item, then textures, colours and trims that widget before running the named marker; the
 * UnAnimate methods hand widgets back through ReleaseMarblePartial. The layout methods derive the
 * occupied cell bounding box, optionally per longboard area, and turn it into offsets and sizes in
 * pixels. UpdateFallSources sets haveModifiedFallDirection, which AnimateItem reads, and then runs
 * CalculateCellFallOrder to rebuild cellsFromTopToBottom.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Lime;
using Match3;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	using ItemIdMap = Dictionary<string, int>;

	public partial class Board : LogicBoard, Cyvinix.Core1.Common.Utils.IContextSeeker, Match3.Game.Common.ILinkerResolver, Match3.Game.Common.ILayeredRenderer, ISpawnResolver
	{
		/// <summary>
		/// Runs the marker named by animation on whatever visual the item currently uses. The
		/// widget is kept only if its Id matches sourceWidgetName, so switching the source widget
		/// releases the old one first.
		/// </summary>
		protected virtual void AnimateItem(Item item, string sourceWidgetName, string animation,
			BoardLayer layer = BoardLayer.AnimatedItems)
		{
			// Moves the node onto the layer resolved for the board layer, and sets the speed only
			// when the marker was found and started.
			void RunItemAnimation(Node node, string m, BoardLayer n, float speed)
			{
				node.Layer = BoardLayerResolver.Resolve(n);
				if (node.TryRunAnimation(m)) node.AnimationSpeed = speed;
			}

			// A cornerstone that has a drop capsule animates the capsule at normal speed and
			// nothing else.
			if (item.kind == ItemKind.ItemCornerstoneKind && item.DropCapsule != null)
			{
				RunItemAnimation(item.DropCapsule, animation, layer, 1);
				return;
			}

			// Release happens before the frame-skip early return, so a mismatched widget is
			// dropped even when nothing new is shown.
			if (item.widget != null && item.widget.Id != sourceWidgetName) {
				item.widget.Unlink();
				ReleaseMarblePartial(item.widget.Id, item.widget);
				item.widget = null;
				item.ResetFallAnimationAdjusting();
			}

			if (Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode) {
				return;
			}
			if (item.widget != null) {
				item.widget.DefaultAnimation.IsRunning = false;
			}
			// Match animations get a random speed between 0.85 and 1, so neighbouring items do not
			// pop in perfect sync; every other animation runs at 1.
			var animationSpeed = animation.StartsWith("Match") ? Mathf.RandomFloat(0.85f, 1f) : 1f;
			// A chip on the item's cell takes over the visuals, so the item's own widget is
			// detached and the chip's animator plays the marker.
			if (item.cell != null && Chips.TryGetValue(item.cell.Coordinate, out var chip)) {
				item.widget?.Unlink();
				item.widget = null;
				if (haveModifiedFallDirection && !item.TryBlendFallAnimation("MarbleGroup", animation)) {
					chip.Animator.AdjustFallAnimation(item);
				}
				chip.Animator.Animate(animation, layer);
				chip.Animator.Speed = animationSpeed;
			} else {
				// Reserved items have no widget of their own here, so nothing is created or run
				// for them.
				if (item.kind == ItemKind.Reserved) {
					return;
				}
				// No widget yet: take one from the pool by name, falling back to MarbleDefault
				// when that widget has no marker for the requested animation.
				if (item.widget == null) {
					item.widget = GetMarble(sourceWidgetName);
					if (item.widget.DefaultAnimation.Markers.TryFind(animation) == null) {
						item.widget = GetMarble("MarbleDefault");
					}
					// Inside a blocker the advanced rotation is left out and the inside-blocker
					// scale factor is used instead of the normal one.
					bool blocked = item.cell != null && item.cell.blocked != CellBlocker.None;
					item.widget.Position = item.Position;
					item.widget.Rotation = item.BaseRotation + (blocked ? 0 : item.AdvancedRotation);
					item.widget.Scale *= blocked ? item.AdvancedScaleFactorInsideBlocker : item.AdvancedScaleFactor;
					widgets.AddNode(item.widget);
					if (item.IsMarble) {
						// Mystery bags take their texture from mysteryBagTextures at kind minus
						// one, the same index CanMakeMysteryBoxFrom checks.
						if (item.modifier == ModType.MysteryBag) {
							TexturizeMarble(item.widget, mysteryBagTextures[(int)(item.kind - 1)]);
						} else {
							TexturizeMarble(item.widget, GetMarbleTexture(item.kind, MarbleTextureType.ItemWithShadow));
						}
						Colorize(item.widget, item.kind);
						if (item.cell != null) {
							// Level 1 shows the single chain, level 2 the double chain, and -1
							// (not chained or no blocker found) hides both.
							int maxBlockerLevel =
								item.cell.IsChained &&
								TryFindBlocker(item.cell.Coordinate, out _, out var blocker) ?
									blocker.Level :
									-1;
							SetChainBlockerVisibility(
								item.widget,
								maxBlockerLevel == 1,
								maxBlockerLevel == 2
							);
						}
					} else if (item.kind == ItemKind.ItemBlockerBombKind) {
						TexturizeMarble(item.widget, null);
					}
					// Optional decorations are unlinked from the fresh widget unless the item
					// carries them, so a pooled widget shows only what this item has.
					var timeBonus = item.widget.TryFindNode("TimeBonus");
					if (timeBonus != null && !item.timeBonus) {
						timeBonus.Unlink();
					} else {
						if (haveModifiedFallDirection) {
							item.AdjustFallAnimation(timeBonus);
						}
					}
					var montpensier = item.widget.TryFindNode("MontpensierGroup");
					if (montpensier != null && !item.montpensier) {
						montpensier.Unlink();
					}
					if (haveModifiedFallDirection) {
						item.AdjustFallAnimation(item.widget.Nodes.TryFind("MarbleGroup"));
						item.AdjustFallAnimation(item.widget.Nodes.TryFind("Marble"));
					}
				} else {
					// With an existing widget, the marble group is blended so the new marker
					// starts from its current place rather than jumping.
					if (haveModifiedFallDirection) {
						item.TryBlendFallAnimation("MarbleGroup", animation);
					} else if (sourceWidgetName.StartsWith("Marble")) {
						var originalMarbleGroup = item.widget.TryFindNode("MarbleGroup");
						if (originalMarbleGroup != null && originalMarbleGroup.Parent == item.widget) {
							BlendInto(originalMarbleGroup, animation);
						}
					}
				}
				RunItemAnimation(item.widget, animation, layer, animationSpeed);
				return;
			}
		}

		/// <summary>
		/// Rewrites the Position and Scale keys that sit on the marker's frame with the given
		/// values, or with the node's current ones, so playing towards that marker starts from
		/// where the node is now. Nothing changes unless the marker exists and both animators have
		/// a key on exactly that frame.
		/// </summary>
		public static void BlendInto(
			Node node, string markerId, Vector2? position = null, Vector2? scale = null)
		{
			var marker = node.Parent.DefaultAnimation.Markers.TryFind(markerId);
			if (marker == null) return;
			var positionAnimator = node.Animators["Position"] as Animator<Vector2>;
			var scaleAnimator = node.Animators["Scale"] as Animator<Vector2>;
			var positionKey =
				positionAnimator
				.Keys
				.FirstOrDefault(k => k.Frame == marker.Frame);
			var scaleKey =
				scaleAnimator
				.Keys
				.FirstOrDefault(k => k.Frame == marker.Frame);
			if (positionKey != null && scaleKey != null)
				 {
				positionKey.Value = position ?? node.AsWidget.Position;
				scaleKey.Value = scale ?? node.AsWidget.Scale;
				// Para forzar a que recalcule de nuevo el valor
				positionAnimator.ResetCache();
				scaleAnimator.ResetCache();
			}
		}

		/// <summary>
		/// Hard removal: the widget is detached and released at once, whether or not it is still
		/// animating. A null item is ignored.
		/// </summary>
		protected void UnAnimateItem(Item item)
		{
			if (item == null) return;
			if (item.widget != null) {
				item.widget.Unlink();
				ReleaseMarblePartial(item.widget.Id, item.widget);
				item.widget = null;
			}
			item.ResetFallAnimationAdjusting();
		}

		/// <summary>
		/// Soft removal: a widget whose animation still runs is released only once that animation
		/// stops.
		/// </summary>
		protected void UnAnimateItemSoft(Item item)
		{
			if (item.widget != null) {
				if (!item.widget.DefaultAnimation.IsRunning) {
					item.widget.Unlink();
					ReleaseMarblePartial(item.widget.Id, item.widget);
				} else {
					// The widget is captured in a local because item.widget is cleared below,
					// before the handler fires.
					var w = item.widget;
					item.widget.AnimationStopped += () => {
						w.Unlink();
						ReleaseMarblePartial(w.Id, w);
					};
				}
				item.widget = null;
				item.ResetFallAnimationAdjusting();
			}
		}

		/// <summary>
		/// Finds the bounding box of valid cells in board coordinates. Returns false when there is
		/// none, since mins stays at int.MaxValue and maxs at int.MinValue.
		/// </summary>
		public bool CalcBoardMaxMins(out IntVector2 mins, out IntVector2 maxs)
		{
			mins = new IntVector2(int.MaxValue);
			maxs = new IntVector2(int.MinValue);
			for (int x = 0; x < Width; x++) {
				for (int y = 0; y < Height; y++) {
					if (IsValidCell(x, y)) {
						mins.X = Math.Min(mins.X, x);
						mins.Y = Math.Min(mins.Y, y);
						maxs.X = Math.Max(maxs.X, x);
						maxs.Y = Math.Max(maxs.Y, y);
					}
				}
			}
			return (maxs.X >= mins.X && maxs.Y >= mins.Y);
		}

		/// <summary>
		/// Same bounding box but over one longboard area, with coordinates relative to that area's
		/// top-left, and counting any non-null cell. In the editor or on a normal board the whole
		/// grid is used.
		/// </summary>
		public bool CalcBoardMaxMinsForLongboard(out IntVector2 mins, out IntVector2 maxs, int longBoardArea)
		{
			mins = new IntVector2(int.MaxValue);
			maxs = new IntVector2(int.MinValue);
			IntRectangle rect = new IntRectangle(0, 0, Width, Height);
			if (IsLongboard && !IsForEditor) {
				rect = LongboardAreas[longBoardArea].Rect;
			}
			for (int x = rect.Left; x < rect.Right; x++) {
				for (int y = rect.Top; y < rect.Bottom; y++) {
					if (Cells[x, y] != null) {
						mins.X = Math.Min(mins.X, x - rect.Left);
						mins.Y = Math.Min(mins.Y, y - rect.Top);
						maxs.X = Math.Max(maxs.X, x - rect.Left);
						maxs.Y = Math.Max(maxs.Y, y - rect.Top);
					}
				}
			}
			return (maxs.X >= mins.X && maxs.Y >= mins.Y);
		}

		/// <summary>
		/// Returns the shift that centres the occupied box of the chosen area inside the default
		/// frame, or zero when no cell exists.
		/// </summary>
		public Vector2 CalcOffset(int longBoardArea = 0)
		{
			if (!CalcBoardMaxMinsForLongboard(out var mins, out var maxs, longBoardArea)) {
				return Vector2.Zero;
			}

			// Both terms are centres: the default frame's centre, and the centre of the occupied
			// box measured from the area origin. For example, mins (0,0) and maxs (8,8) give 9 by
			// 9 cells times CellSize over 2.
			Vector2 frameSize = new Vector2(LogicBoard.DefaultWidth, LogicBoard.DefaultHeight) * LogicBoard.DefaultCellSize / 2;
			Vector2 boardActualSize = (maxs + mins + IntVector2.One) * LogicBoard.CellSize / 2;
			// When cells are shorter than the default size, the box is pulled up by half the lost
			// height of each occupied row. For example, 9 rows with yFactor 0.8 subtract 9 × 0.2 ×
			// DefaultCellSize × 0.5.
			float yFactor = LogicBoard.CellSize.Y / LogicBoard.DefaultCellSize;
			boardActualSize.Y -= (maxs.Y - mins.Y + 1) * (1f - yFactor) * LogicBoard.DefaultCellSize * .5f;
			return (frameSize - boardActualSize);
		}

		/// <summary>
		/// Walks the node tree and tints every widget whose Id starts with "Colorize" with the
		/// palette colour for kind, keeping each widget's own alpha. A frac below 1 blends towards
		/// that colour instead of replacing it. Kinds outside the palette leave the whole tree
		/// untouched.
		/// </summary>
		public void Colorize(Node n, ItemKind kind, float frac = 1)
		{
			int i = (int)kind - 1;
			if (i >= 0 && i < palette.Length) {
				if (n.Id.StartsWith("Colorize")) {
					var w = n.AsWidget;
					if (w != null) {
						Color4 color = palette [i];
						color.A = w.Color.A; // don't lose alpha value
						if (frac < 1f) {
							w.Color = Color4.Lerp(frac, w.Color, color);
						} else {
							w.Color = color;
						}
					}
				}
				foreach (Node nn in n.Nodes) {
					Colorize(nn, kind, frac);
				}
			}
		}

		/// <summary>
		/// Palette colour for kind, which maps to index kind minus one; kinds with no palette entry
		/// give white.
		/// </summary>
		public Color4 GetMarbleColor(ItemKind kind)
		{
			int i = (int)kind - 1;
			if (i >= 0 && i < palette.Length) {
				return palette [i];
			} else {
				return Color4.White;
			}
		}

		/// <summary>
		/// Sets tex on every Image named "Marble" anywhere below n. A null texture hides the image
		/// instead.
		/// </summary>
		public static void TexturizeMarble(Node n, ITexture tex) {
			foreach (Node nn in n.Nodes) {
				if (nn.Id == "Marble") {
					var img = nn as Image;
					if (img != null) {
						img.Texture = tex;
						if (img.Texture != null) {
							var topLeftCorner = img.Position + (Vector2.Half - img.Pivot) * img.Size;
							img.Pivot = Vector2.Half - (topLeftCorner - img.Position) / img.Size;
						} else {
							img.Visible = false;
						}
					}
				}
				TexturizeMarble(nn, tex);
			}
		}

		/// <summary>
		/// Shows or hides the two chain overlays anywhere below n; recursion goes only through
		/// widget children.
		/// </summary>
		public static void SetChainBlockerVisibility(Node n, bool singleChain, bool doubleChain) {
			foreach (var nn_ in n.Nodes) {
				var nn = nn_.AsWidget;
				if (nn != null) {
					if (nn.Id == "ChainBlocker") nn.Visible = singleChain;
					if (nn.Id == "ChainBlockerLv2") nn.Visible = doubleChain;
					SetChainBlockerVisibility(nn, singleChain, doubleChain);
				}
			}
		}

		public void ReplaceCornerstoneTexture(string id){
			cornerstoneTexture = new SerializableTexture (id);
		}

		public ITexture GetCornerstoneTexture(){
			return cornerstoneTexture;
		}

		/// <summary>
		/// marbleTextures is indexed [texture type, kind minus one]; a kind outside the second
		/// dimension gives null.
		/// </summary>
		public ITexture GetMarbleTexture(ItemKind kind, MarbleTextureType type)
		{
			int i = (int)kind - 1;
			if (i < 0 || i > marbleTextures.GetUpperBound(1)){
				return null;
			}

			return marbleTextures[(int)type, i];
		}

		/// <summary>
		/// Moves each cell's ice visual to its cell centre, then lets the desert renderer and the
		/// waffle meshes catch up with the new positions.
		/// </summary>
		public void UpdateCellGraphicsPositions()
		{
			for (int y = 0; y < Width; y++) {
				for (int x = 0; x < Height; x++) {
					var cell = Cells[y, x];
					if(cell?.iceVisual != null) {
						cell.iceVisual.Position = CellCenter(y, x);
					}
				}
			}
			desertRenderer?.UpdateCellPositions();
			RefreshConfluentMeshesForWaffles();
		}

		/// <summary>
		/// Only reserved mechanics are moved here; a blocked cell on either side cancels the swap.
		/// </summary>
		public void SwapChips(Cell c1, Cell c2)
		{
			if (c1.blocked != CellBlocker.None || c2.blocked != CellBlocker.None) {
				return;
			}
			bool c1isReserved = c1.Item?.kind == ItemKind.Reserved;
			bool c2isReserved = c2.Item?.kind == ItemKind.Reserved;
			// Both reserved: rotate through an off-board temporary cell, c2 to temp, c1 to c2,
			// temp to c1. The chain stops at the first move that fails.
			if (c1isReserved && c2isReserved) {
				var tempCell = new Cell(-1, -1);
				if (TryMoveMechanicDirectly(c2, tempCell) &&
					TryMoveMechanicDirectly(c1, c2) &&
					TryMoveMechanicDirectly(tempCell, c1)) {
					// ok
				}
			} else if (c1isReserved) {
				TryMoveMechanicDirectly(c1, c2);
			} else if (c2isReserved) {
				TryMoveMechanicDirectly(c2, c1);
			}
		}
		
		/// <summary>
		/// Swaps item references only; positions are swapped separately through SwapPositions.
		/// </summary>
		public static void SwapItems(Cell c1, Cell c2)
		{
			var tmpItem = c1.Item;
			c1.Item = c2.Item;
			c2.Item = tmpItem;
		}

		public void SwapItems(IntVector2 c1, IntVector2 c2)
		{
			SwapItems(GetCell(c1), GetCell(c2));
		}

		public static void SwapPositions(Item lhs, Item rhs)
		{
			var tmp = lhs.Position;
			lhs.Position = rhs.Position;
			rhs.Position = tmp;
		}

		public static void SwapPositions(Widget lhs, Widget rhs)
		{
			var tmp = lhs.Position;
			lhs.Position = rhs.Position;
			rhs.Position = tmp;
		}

		/// <summary>
		/// Cornerstones use "CornerStone", non-marble kinds use "MarbleDefault", and marbles use
		/// their numbered id.
		/// </summary>
		protected static string GetItemAnimationWidgetId(ItemKind kind)
		{
			if (kind == ItemKind.ItemCornerstoneKind) {
				return "CornerStone";
			}
			if (!kind.IsMarble()) {
				return "MarbleDefault";
			}
			return GetMarbleAnimationWidgetId(kind);
		}

		protected static string GetMarbleAnimationWidgetId(ItemKind kind)
		{
			return GetMarbleAnimationWidgetId((int)kind - 1);
		}

		/// <summary>
		/// Adds a two-digit skin suffix; for example, index 2 with skin 5 gives "Marble03Skin05".
		/// </summary>
		protected static string GetMarbleAnimationWidgetId(int marbleIndex, int skin)
		{
			return $"{GetMarbleAnimationWidgetId(marbleIndex)}Skin{skin:00}";
		}

		/// <summary>
		/// The index is zero-based but the name is one-based and two digits wide, so index 0 gives
		/// "Marble01".
		/// </summary>
		protected static string GetMarbleAnimationWidgetId(int marbleIndex)
		{
			return $"Marble{marbleIndex+1:00}";
		}

		/// <summary>
		/// Cantidad de items en el mapa que son explosivos o tipo RISA.
		/// </summary>
		/// <returns>Cantidad de items.</returns>
		public int CountItemsWithBonus()
		{
			// Cells locked by the longboard are left out, so only the active area is counted.
			int itemCount = 0;
			for (int i = 0; i < Cells.GetLength(0); i++)
			{
				for (int j = 0; j < Cells.GetLength(1); j++)
				{
					var item = Cells[i, j]?.Item;

					if (item != null)
					{
						if (item.IsBonusOrFlash && !Cells[i,j].isLockedByLongboard)
							itemCount++;
					}
				}
			}
			return itemCount;
		}

		/// <summary>
		/// Calcula el tamaño real ocupado por el mapa. Agrega un margen para los sprites que son más
		/// grandes que su celda. Si las celdas ocupan todo el mapa, el tamaño calculado es exactamente
		/// el tamaño del Board.
		/// </summary>
		public Vector2 CalcActualSize()
		{
			// On a longboard the size is the largest width and height over all areas, each padded
			// by 0.3 cell on every side. For example, a 9 by 7 area gives 9.6 by 7.6 cells times
			// CellSize.
			if (IsLongboard) {
				Vector2 possibleSize = Vector2.Zero;
				int longboardAreasCount = LongboardAreas.Count;
				for (int i = 0; i < longboardAreasCount; i++) {
					if (CalcBoardMaxMinsForLongboard(out var min, out var max, i)) {
						var sizeForCurrentArea = (Vector2)(max - min + IntVector2.One) + Vector2.One * 0.3f * 2.0f;
						possibleSize = new Vector2(possibleSize.X.Max(sizeForCurrentArea.X), possibleSize.Y.Max(sizeForCurrentArea.Y));
					}
				}
				if (possibleSize.SqrLength > 0) {
					return possibleSize * LogicBoard.CellSize;
				}
			} else {
				if (CalcBoardMaxMins(out var min, out var max)) {
					Vector2 size = (Vector2) (max - min + IntVector2.One) + Vector2.One * 0.3f * 2.0f;
					return size * LogicBoard.CellSize;
				} 
			}
			// Fallback when no cell exists: the full grid size.
			return new Vector2(Width, Height) * LogicBoard.CellSize;
		}

		/// <summary>
		/// Calcula el "espacio en blanco" que deja el tablero al lado izquierdo y superior.
		/// </summary>
		public Vector2 CalcActualLeftTop()
		{
			// The 0.3 cell margin matches the padding used by CalcActualSize. For example, mins
			// (2,1) give (1.7, 0.7) times CellSize.
			if (!CalcBoardMaxMins(out var min, out var max)) {
				return Vector2.Zero;
			}

			return ((Vector2)min - Vector2.One * 0.3f) * LogicBoard.CellSize;
		}

		/// <summary>
		/// Avanza al siguiente tablero
		/// </summary>
		public virtual void StartNextLongboardArea()
		{
			// Does nothing on the last area. Otherwise cells outside the new area become locked
			// and those inside become exclusive to it.
			if (CurrentLongboardAreaIndex < LongboardAreas.Count - 1)
			{
				CurrentLongboardAreaIndex++;
				LongboardTransitionFactor = 0;
				LongboardArea longboardArea = LongboardAreas[CurrentLongboardAreaIndex];
				
				foreach (var cell in this.EnumerateCells()) {
					cell.isLockedByLongboard = !longboardArea.Rect.Contains(cell.Coordinate);
					cell.isLongboardExclusive = !cell.isLockedByLongboard;
				}
				//seteamos como not exclusive todas las celdas de todos los tableros siguientes
				for (int i = CurrentLongboardAreaIndex + 1; i < LongboardAreas.Count; i++)
				{
					longboardArea = LongboardAreas[i];
					foreach (var cell in this.EnumerateCells()) {
						if (longboardArea.Rect.Contains(cell.Coordinate)) {
							cell.isLongboardExclusive = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// True only when kind minus one falls inside mysteryBagTextures and a texture exists at
		/// that index.
		/// </summary>
		protected bool CanMakeMysteryBoxFrom(ItemKind kind)
		{
			int i = (int)kind - 1;
			return i >= 0 && i < mysteryBagTextures.Length && mysteryBagTextures[i] != null;
		}

		/// <summary>
		/// kind is a zero-based marble index. Returns the matrix that maps the unit square onto the
		/// Montpensier image's rectangle in its marble widget's space, or Identity when either node
		/// is missing.
		/// </summary>
		private Matrix32 CalcMontpensierTransform(int kind)
		{
			var parent = BoardAnimsFrame.TryFind<Widget>(GetMarbleAnimationWidgetId(kind));
			var image = parent?.TryFind<Image>("Montpensier");

			if (image != null) {
				return
					Matrix32.Scaling(image.Size) *
					image.CalcTransitionToSpaceOf(parent);
			}
			return Matrix32.Identity;
		}

		/// <summary>
		/// Retorna el area de dibujado horizontal
		/// Dectancia en celdas
		/// </summary>
		public virtual IntRectangle GetDrawingArea()
		{
			return new IntRectangle(0, 0, Width, Height);
		}

		/// <summary>
		/// Lazy breadth-first flood fill over the four prime directions from startPos. It yields
		/// startPos first and then each connected cell that passes checkFunc, in order of distance.
		/// Nothing is yielded when the start is invalid or fails the check.
		/// </summary>
		protected IEnumerable<IntVector2> ConnectedCellsPositions(IntVector2 startPos, CellPositionChecker checkFunc)
		{
			if (IsValidCell(startPos) && checkFunc(startPos))
			{
				yield return startPos;
				var flags = new bool[Width, Height];
				var frontier = new HashSet<IntVector2> { startPos };
				flags[startPos.X, startPos.Y] = true;
				for (HashSet<IntVector2> newFrontier; frontier.Count > 0; frontier = newFrontier)
				{
					newFrontier = new HashSet<IntVector2>();
					foreach (var p in frontier)
					{
						foreach (var dir in Toolbox.PrimeDirections)
						{
							var p2 = p + dir;
							if (IsValidCell(p2) && !flags[p2.X, p2.Y])
							{
								if (checkFunc(p2))
								{
									yield return p2;
									newFrontier.Add(p2);
								}
								// Cells that fail the check are marked as well, so each cell is
								// tested at most once.
								flags[p2.X, p2.Y] = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds, for every cell, which neighbours feed into it: the straight fall target gets
		/// the inverse of the fall direction in FallSources, and the two 45-degree neighbours get
		/// slide flags.
		/// </summary>
		public void UpdateFallSources()
		{
			bool hasFallModification = false;
			for (int x = 0; x < Width; x++) {
				for (int y = 0; y < Height; y++) {
					var cell = Cells[x, y];
					if (cell != null) {
						cell.FallSources = Directions.None;
						cell.LeftSlideSources = Diagonals.None;
						cell.RightSlideSources = Diagonals.None;
					}
				}
			}
			for (int x = 0; x < Width; x++) {
				for (int y = 0; y < Height; y++) {
					if (Cells[x, y] != null) {
						Direction dir = Cells[x, y].FallDirection;
						if ((dir != Direction.Down)) {
							// Any cell that does not fall down switches on the fall-animation
							// adjustments in AnimateItem.
							hasFallModification = true;
						}
						IntVector2 pos = new IntVector2(x, y);
						// vertical
						IntVector2 p0 = pos + dir.ToIntVector();
						if (CellExists(p0)) {
							GetCell(p0).FallSources |= DirectionHelpers.GetFlag(dir.Inverse());
						}
						// diagonal izquierdo (antihorario)
						IntVector2 p1 = pos + dir.Rotate45CW().ToIntVector();
						if (CellExists(p1)) {
							GetCell(p1).LeftSlideSources |= DirectionHelpers.GetFlag(dir.Rotate45CW().Inverse());
						}
						// diagonal derecho (horario)
						IntVector2 p2 = pos + dir.Rotate45CCW().ToIntVector();
						if (CellExists(p2)) {
							GetCell(p2).RightSlideSources |= DirectionHelpers.GetFlag(dir.Rotate45CCW().Inverse());
						}
					}
				}
			}
			// The fall order must be recomputed after the sources it depends on.
			haveModifiedFallDirection = hasFallModification;
			CalculateCellFallOrder();
		}

		/// <summary>
		/// Peels the grid into rows: each pass flags every unflagged cell for which CanFallEx is
		/// false, with the current row number. If a pass finds no such cell while unflagged cells
		/// remain, the A and then the B transparency rule are relaxed. When both are off and
		/// nothing changes, the remaining cells form a gravity loop and the pass stops.
		/// </summary>
		private void CalculateCellFallOrder()
		{
			ResetFlags();
			int numFlags = 0;
			Cell cellWithoutCalculatedFlag = null;
			bool useATransparencyRule = true, useBTransparencyRule = true;
			int row = 0;
			bool hasGravityLoop = false;
			while (true)
			{
				bool foundAnySource = false;
				Cell invalidList = null;
				for (int x = 0; x < Width; x++) {
					for (int y = 0; y < Height; y++) {
						var cell = Cells[x, y];
						if (cell != null && !cell.flag) {
							if (!CanFallEx(new IntVector2(x, y), useATransparencyRule, useBTransparencyRule)) {
								cell.AddToList(ref invalidList);
							} else {
								foundAnySource = true;
							}
						}
					}
				}
				if (invalidList != null)
				{
					// Any progress turns both transparency rules back on for the next pass.
					useATransparencyRule = true; 
					useBTransparencyRule = true;
					do
					{
						var cell = invalidList;
						cell.flag = true;
						cell.FallRow = row;
						cell.RemoveFromList(ref invalidList);
						cell.AddToList(ref cellWithoutCalculatedFlag);
						numFlags++;
					} while (invalidList != null);
					row++;
				}
				else if (foundAnySource)
				{
					if (useATransparencyRule)
					{
						useATransparencyRule = false;
					}
					else
					{
						if (useBTransparencyRule)
						{
							useBTransparencyRule = false;
						}
						else
						{
							hasGravityLoop = true;
							break;
						}
					}
				}
				else
				{
					break;
				}
			}

			if (hasGravityLoop) {
				// aqui entro cuando tengo celdas que no se calcularon su fallrow
				// Hay algun loop de transparencia
				Console.WriteLine("===================================");
				Console.WriteLine("Level design ERROR! Gravity loops are not allowed!");
				Console.WriteLine("===================================");
			}

			int c = 0;
			cellsFromTopToBottom = new Cell[numFlags];
			while (cellWithoutCalculatedFlag != null)
			{
				// Rows are flipped so cells flagged first get the highest FallRow. For example,
				// after 3 rows the first-pass cells get 3 and the last get 1.
				cellWithoutCalculatedFlag.FallRow = row - cellWithoutCalculatedFlag.FallRow;
				cellsFromTopToBottom[c++] = cellWithoutCalculatedFlag;
				cellWithoutCalculatedFlag.RemoveFromList(ref cellWithoutCalculatedFlag);
			}
		}

		protected void UpdateCellPositions()
		{
			for (int y = 0; y < Width; y++) {
				for (int x = 0; x < Height; x++) {
					if (Cells[y, x] != null) {
						Cells[y, x].Position = new IntVector2(y, x);
					}
				}
			}
		}

		/// <summary>
		/// Gives each teleport pair one shared bit. After 32 pairs the bits start over, so pair 0
		/// and pair 32 share a bit.
		/// </summary>
		protected void UpdateTeleportFlags()
		{
			int currentFlag = 0;
			for (int row = 0; row < Width; row++) {
				for (int col = 0; col < Height; col++) {
					var cell = Cells[row, col];
					if (cell != null) {
						if (cell.teleportTarget != InvalidCell) {
							cell.TeleportFlag = 1 << currentFlag;
							GetCell(cell.teleportTarget).TeleportFlag = 1 << currentFlag;
							currentFlag++;
							if (currentFlag == 32) {
								currentFlag = 0;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Puts a labelled clone of the DebugCell template over every existing cell and starts
		/// refreshing their indicators each frame.
		/// </summary>
		private void ShowDebugCells()
		{
			debugCells.Clear();
			var template = BoardAnimsFrame["DebugCell"];
			for (int row = 0; row < Height; row++) {
				for (int col = 0; col < Width; col++) {
					if (TryGetCell(col, row, out var cell)) {
						var w = (Widget)template.Clone();
						w.Position = CellCenter(col, row);
						w.Layer = Match3GlobalEnvironment.Instance.DialogResBarLayer;
						w.Size = LogicBoard.CellSize;
						if (w.TryFind<SimpleText>("Text", out var textWidget))
						{
							textWidget.Text = col + "; " + row;
						}
						debugCells.Add(new IntVector2(col, row), w);
						overlays.AddNode(w);
					}
				}
			}
			overlays.Updating += UpdateDebugCells;
		}

		private void RemoveDebugCells()
		{
			// Works on a copy of the node list because nodes are unlinked while iterating.
			foreach (var node in overlays.Nodes.ToArray())
			{
				if (node.Id == "DebugCell") {
					node.UnlinkAndDispose();
				}
			}
			debugCells.Clear();
			overlays.Updating -= UpdateDebugCells;
		}

		public void SwitchDebugCells()
		{
			if (isDebugCellsVisible) {
				RemoveDebugCells();
			} else {
				ShowDebugCells();
			}
			isDebugCellsVisible = !isDebugCellsVisible;
		}

		/// <summary>
		/// Marks reserved cells with a red R and cells with a fall lock timer above zero with an
		/// orange L; R wins when both apply.
		/// </summary>
		private void UpdateDebugCells(float delta)
		{
			foreach (var (pos, widget) in debugCells) {
				if (widget.TryFind<Widget>("IndicatorTopRight", out var indicatorTopRight)) {
					if (IsCellReserved(pos)) {
						indicatorTopRight.Visible = true;
						indicatorTopRight["Color"].Color = Color4.Red.Transparentify(.5f);
						indicatorTopRight["Text"].Text = "R";
					} else if (TryGetCell(pos, out var cell) && (cell.lockedFromFallingTimer > 0 || cell.lockedFromIdleFallingTimer > 0)) {
						indicatorTopRight.Visible = true;
						indicatorTopRight["Color"].Color = Color4.Orange.Transparentify(.5f);
						indicatorTopRight["Text"].Text = "L";
					} else {
						indicatorTopRight.Visible = false;
					}
				}
			}
		}

		/// <summary>
		/// Sums the targets left on match-around mechanics. With localOnLongboard, only mechanics
		/// having at least one part on a longboard-exclusive cell are counted. hitsById, when
		/// given, accumulates the same counts per mechanic Id.
		/// </summary>
		public override int NumMatchAroundsHits(bool localOnLongboard = false, Dictionary<string, int> hitsById = null)
        {
            int counter = 0;
            foreach (var (position, mechanic) in Mechanics)
            {
                if (mechanic is IMatchAround ma
                    && (!localOnLongboard || mechanic.Parts.Keys.Any(ofs => IsLongboardExclusive(position + ofs))))
                {
                    var targetsLeft = ma.TargetsLeft;
                    counter += targetsLeft;
                    if (hitsById != null) {
                        hitsById[ma.Id] = hitsById.GetValueOrDefault(ma.Id) + targetsLeft;
                    }
                }
            }
            return counter;
        }

        /// <summary>
        /// Same counting as NumMatchAroundsHits, for hooded quad slice mechanics.
        /// </summary>
        public override int NumHoodedQuadSlicesHits(bool localOnLongboard = false, Dictionary<string, int> hitsById = null)
        {
            int counter = 0;
            foreach (var (position, mechanic) in Mechanics)
            {
                if (mechanic is IHoodedQuadSlices hqs
                    && (!localOnLongboard || mechanic.Parts.Keys.Any(ofs => IsLongboardExclusive(position + ofs))))
                {
                    var targetsLeft = hqs.TargetsLeft;
                    counter += targetsLeft;
                    if (hitsById != null) {
                        hitsById[hqs.Id] = hitsById.GetValueOrDefault(hqs.Id) + targetsLeft;
                    }
                }
            }
            return counter;
        }

	}
}
