/*
 * Renders desert patches over the board: every cell whose blocker is Desert gets a cloned patch
 * widget, a mask clone of it and a highlight, all placed inside blocks of 9×9 cells that each own
 * a clone of the block template. SetSize must run first to build the per-cell grids and the
 * blocks. EnsureDesertWidgets then compares board state with desertWidgets, creating patches (with
 * grow animation, ripples and bubbles) or removing them (with hide animation). Neighbour checks
 * through CheckCoffee pick the animation direction and whether a patch is scaled up. Short-lived
 * widgets are disposed by global tasks that wait for their animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Extensions;

namespace Match3.Game
{
	class DesertRenderer
	{
		/// <summary>
		/// Flags for the orthogonal neighbours that hold desert; the combined value is the key into
		/// the orientation tables.
		/// </summary>
		[Flags]
		enum Side
		{
			None = 0,
			Left = 1 << 0,
			Right = 1 << 1,
			Top = 1 << 2,
			Bottom = 1 << 3
		}

		int blocksWidth;
		int blocksHeight;
		/// <summary>
		/// Blocks covering up to 9×9 cells each. It starts as a 0×0 array, so the first SetSize has
		/// nothing to dispose.
		/// </summary>
		Block[,] blocks;
		const int BlockWidth = 9;
		const int BlockHeight = 9;
		readonly Widget template;
		readonly Widget container;
		/// <summary>
		/// Per-cell grids indexed by cell coordinates; an entry is null where the cell has no
		/// patch.
		/// </summary>
		Widget[,] desertWidgets;
		Widget[,] highlightMaskWidgets;
		Widget[,] highlightsWidgets;
		/// <summary>
		/// Records whether the cell's GrowGroup was last sent to the scaled-up state, so
		/// ScaleIfRequired runs each transition once.
		/// </summary>
		bool[,] isScaled;
		Widget[,] bubbles;
		readonly Board board;

		readonly Widget patchTemplate;

		/// <summary>
		/// Cell being added without the immediate flag. NeedToGrow reads it, and each
		/// EnsureDesertWidgets pass resets it.
		/// </summary>
		IntVector2? justAddedCell;

		public DesertRenderer(Board board, Widget template, Widget patchTemplate, Widget container)
		{
			this.board = board;
			this.template = template;
			this.patchTemplate = patchTemplate;
			this.container = container;
			blocks = new Block[0, 0];
		}

		/// <summary>
		/// Reallocates all per-cell grids, disposes the old blocks and builds ceil(width/9) ×
		/// ceil(height/9) new ones. For example, width 10 gives 2 blocks across, and the second
		/// sits at X = 9 × CellSize.X.
		/// </summary>
		public void SetSize(int width, int height)
		{
			desertWidgets = new Widget[width, height];
			highlightMaskWidgets = new Widget[width, height];
			highlightsWidgets = new Widget[width, height];
			isScaled = new bool[width, height];
			bubbles = new Widget[width, height];

			for(var i = 0; i < blocks.GetLength(0); i++)
				for(var j = 0; j < blocks.GetLength(1); j++)
					blocks[i, j].UnlinkAndDispose();
			blocksWidth = ((float)width / BlockWidth).Ceiling();
			blocksHeight = ((float)height / BlockHeight).Ceiling();
			blocks = new Block[blocksWidth, blocksHeight];
			for(var i = 0; i < blocksWidth; i++)
				for(var j = 0; j < blocksHeight; j++)
				{
					var widget = template.Clone<Widget>();
					blocks[i, j] = new Block(widget);
					widget.X = i * BlockWidth * LogicBoard.CellSize.X;
					widget.Y = j * BlockHeight * LogicBoard.CellSize.Y;
					container.AddNode(widget);
				}
		}

		public void UpdateSize()
		{
			for(var i = 0; i < blocksWidth; i++)
				for(var j = 0; j < blocksHeight; j++)
					blocks[i, j].UpdateSize();
		}

		/// <summary>
		/// For x ≥ 0, ceil((x+1)/9) − 1 equals x/9. For example, x=8 gives ceil(1)−1=0 and x=9
		/// gives ceil(1.11)−1=1. Max clamps negative input to block 0.
		/// </summary>
		static IntVector2 GetBlockCoords(int x, int y) => new IntVector2(
				Math.Max(((x + 1) / (float)BlockWidth).Ceiling() - 1, 0),
				Math.Max(((y + 1) / (float)BlockHeight).Ceiling() - 1, 0));

		Block GetBlock(int x, int y)
		{
			var blockPos = GetBlockCoords(x, y);
			return blocks[blockPos.X, blockPos.Y];
		}

		/// <summary>
		/// Wraps the position into one block's pixel area by subtracting whole tiles, floored per
		/// axis, so a widget placed past the block edge lands back inside it.
		/// </summary>
		void AdjustPosition(Widget desertWidget)
		{
			var desertTileSize = new Vector2(BlockWidth * LogicBoard.CellSize.X, BlockHeight * LogicBoard.CellSize.Y);
			desertWidget.Position -= Vector2.Floor(desertWidget.Position / desertTileSize) * desertTileSize;
		}

		/// <summary>
		/// Recomputes block-local positions of all three widgets of every patch cell from the
		/// current cell centres.
		/// </summary>
		public void UpdateCellPositions()
		{
			for(var i = 0; i < board.Width; i++)
				for(var j = 0; j < board.Height; j++)
					if(desertWidgets[i, j] != null)
					{
						var delta = CellCenterInBlock(i, j);
						desertWidgets[i, j].Position = delta;
						highlightMaskWidgets[i, j].Position = delta;
						highlightsWidgets[i, j].Position = delta;

						AdjustPosition(desertWidgets[i, j]);
						AdjustPosition(highlightMaskWidgets[i, j]);
						AdjustPosition(highlightsWidgets[i, j]);
					}
		}

		/// <summary>
		/// For each cell: if the board cell is null, any patch is unlinked. If the blocker is no
		/// longer Desert, the patch is removed. If it became Desert, a patch is created. immediate
		/// selects final states instead of animations.
		/// </summary>
		public void EnsureDesertWidgets(float delta, bool immediate)
		{
			justAddedCell = null;
			for(var i = 0; i < board.Width; i++)
				for(var j = 0; j < board.Height; j++)
				{
					if(board[i, j] == null)
					{
						if(desertWidgets[i, j] != null)
						{
							desertWidgets[i, j].Unlink();
							desertWidgets[i, j] = null;
						}
					}
					else
					{
						var cell = board[i, j];

						if(desertWidgets[i, j] != null && cell.blocked != CellBlocker.Desert)
						{
							// Runs before the slots are cleared because CoffeeDeleted still needs
							// the widgets. By this point CheckCoffee is already false for this
							// cell, so the neighbours re-scale without it.
							CoffeeDeleted(i, j, immediate);
							desertWidgets[i, j] = null;
							isScaled[i, j] = false;
							highlightsWidgets[i, j] = null;
							highlightMaskWidgets[i, j] = null;
						}
						else if(desertWidgets[i, j] == null && cell.blocked == CellBlocker.Desert)
						{
							InitCoffeeCell(i, j);
							if(immediate)
								CoffeeInitialized(i, j);
							else
								CoffeeAdded(i, j);
						}
						// Runs for every non-null cell, patch or not; UpdateBubble itself returns
						// early unless the cell is desert.
						UpdateBubble(i, j);
					}
				}
		}

		/// <summary>
		/// Passes the cell coordinates modulo 9 to CellCenter to get a position relative to the
		/// block origin. For example, cell (10,3) uses CellCenter(1,3).
		/// </summary>
		Vector2 CellCenterInBlock(int x, int y) => board.CellCenter(x % BlockWidth, y % BlockHeight);

		/// <summary>
		/// Builds the patch, its mask and its highlight, then adds all three to the owning block.
		/// The first child of every "R" node under GrowRotate gets a random rotation, so
		/// neighbouring patches differ.
		/// </summary>
		void InitCoffeeCell(int x, int y)
		{
			desertWidgets[x, y] = patchTemplate.Clone<Widget>();
			desertWidgets[x, y].Position = CellCenterInBlock(x, y);
			foreach(var node in desertWidgets[x, y]["GrowRotate"].Nodes)
			{
				if(node.Id == "R")
					node.Nodes[0].AsWidget.Rotation = Mathf.RandomFloat(0, 360);
			}

			// The mask is cloned after the rotation is randomized, so it matches the patch
			// exactly; it starts in the scaled-down mask state.
			highlightMaskWidgets[x, y] = desertWidgets[x, y].Clone<Widget>();
			highlightMaskWidgets[x, y]["GrowGroup"].RunAnimation("InMaskScaledDown");

			highlightsWidgets[x, y] = patchTemplate["Highlight"].Clone<Widget>();
			highlightsWidgets[x, y].Visible = true;
			highlightsWidgets[x, y].Position = CellCenterInBlock(x, y);
			var block = GetBlock(x, y);
			var highlights = highlightsWidgets[x, y].Descendants.OfType<Image>().ToList();
			// Each highlight image is masked by the block's CoffeeBg/Render widget.
			foreach(var highlight in highlights)
				MaskWithRenderTexture(highlight, block.Widget["CoffeeBg/Render"], 'e');

			block.AddNode(desertWidgets[x, y]);
			block.AddHighlightMask(highlightMaskWidgets[x, y]);
			block.AddHighlight(highlightsWidgets[x, y]);
			AdjustPosition(desertWidgets[x, y]);
			AdjustPosition(highlightMaskWidgets[x, y]);
		}

		/// <summary>
		/// Jumps straight to the grown and shown end states, then scales the 3×3 area (the cell
		/// included) without transitions.
		/// </summary>
		void CoffeeInitialized(int x, int y)
		{
			desertWidgets[x, y]["GrowRotate"].RunAnimation("Grown");
			highlightMaskWidgets[x, y]["GrowRotate"].RunAnimation("Grown");
			highlightsWidgets[x, y].RunAnimation("Shown");
			UpdateScaleInArea(x, y, true);
		}

		void CoffeeAdded(int x, int y)
		{
			// Must be set before UpdateScaleInArea, because NeedToGrow uses it to grow the new
			// cell's orthogonal neighbours.
			justAddedCell = new IntVector2(x, y);

			RunShowAnimation(x, y);

			UpdateScaleInArea(x, y, false);

			AddGrowthBubbles(x, y);
		}

		void CoffeeDeleted(int x, int y, bool immediately)
		{
			// Re-evaluates scale for the up to 8 neighbours inside the board, skipping the removed
			// cell itself.
			for(var i = Math.Max(0, x - 1); i <= Math.Min(board.Width - 1, x + 1); i++)
				for(var j = Math.Max(0, y - 1); j <= Math.Min(board.Height - 1, y + 1); j++)
					if(x != i || y != j)
						ScaleIfRequired(i, j);

			if(immediately)
			{
				desertWidgets[x, y].UnlinkAndDispose();
				highlightMaskWidgets[x, y].UnlinkAndDispose();
				highlightsWidgets[x, y].UnlinkAndDispose();
			}
			else
			{
				RunHideAnimation(x, y);
				AddShrinkBubbles(x, y);
			}

			// The idle bubble plays "Hide" and is disposed after that animation finishes.
			if(bubbles[x, y] != null)
			{
				bubbles[x, y].RunAnimation("Hide");
				RemoveAfterAnimation(bubbles[x, y]);
				bubbles[x, y] = null;
			}
		}

		/// <summary>
		/// Patch and mask are each disposed when their own GrowRotate finishes. The highlight has
		/// no hide animation and is disposed when the patch's GrowRotate finishes.
		/// </summary>
		void RunHideAnimation(int x, int y)
		{
			Action<Widget> hide = (w) =>
			{
				w["GrowRotate"].RunAnimation("HideMiddle");
				RemoveAfterAnimation(w, w["GrowRotate"]);
			};

			hide(desertWidgets[x, y]);
			hide(highlightMaskWidgets[x, y]);

			RemoveAfterAnimation(highlightsWidgets[x, y], desertWidgets[x, y]["GrowRotate"]);
		}

		/// <summary>
		/// Does nothing while the cell's idle bubble is still attached. Once its removal task
		/// unlinks it, ParentWidget is null and a new one may spawn.
		/// </summary>
		void UpdateBubble(int x, int y)
		{
			if(bubbles[x, y] != null && bubbles[x, y].ParentWidget != null)
				return;

			if(CheckCoffee(x, y))
			{
				Func<bool, int> toInt = Convert.ToInt32;
				var neighbours =
					toInt(CheckCoffee(x - 1, y)) +
					toInt(CheckCoffee(x + 1, y)) +
					toInt(CheckCoffee(x, y - 1)) +
					toInt(CheckCoffee(x, y + 1)) +
					toInt(CheckCoffee(x + 1, y + 1)) +
					toInt(CheckCoffee(x - 1, y + 1)) +
					toInt(CheckCoffee(x + 1, y - 1)) +
					toInt(CheckCoffee(x - 1, y - 1));

				// Spawn chance per call rises with the number of desert cells among all 8
				// neighbours. For example, 0 neighbours give 0.0035, and all 8 give 0.0035 + 8 ×
				// 0.00002 = 0.00366.
				var p = 0.0035f + neighbours * 0.00002f;
				var r = Mathf.RandomDouble();
				if(r < p)
				{
					var block = GetBlock(x, y);
					var bubble = CloneBubblesWidget("BubblesIdle", block.Widget["Bubbles/Container"], block.Widget["Render"], "Ring");
					bubbles[x, y] = bubble;
					var size = bubble["Bounds"].Size;
					// Random offset inside the Bounds rectangle, centred on the cell centre.
					var delta = new Vector2(Mathf.RandomFloat(0, size.X), Mathf.RandomFloat(0, size.Y)) - size / 2;
					bubble.Position = CellCenterInBlock(x, y) + delta;
					// Starts a random marker of Container's default animation, so bubbles are out
					// of phase with each other.
					bubble["Container"].RunAnimation(((IList<Marker>)(bubble["Container"]).DefaultAnimation.Markers).Random().Id);
					bubble["Container"].AnimationSpeed *= 0.9f;
					bubble.Scale *= Mathf.RandomFloat(0.7f, 1.2f);
					var angle = Mathf.RandomFloat(0, 360);
					bubble.Rotation = angle;
					// The whole bubble group is rotated by a random angle, and its "Bubble" images
					// are turned back by the same angle.
					RotateBubbles(bubble, -angle);
					bubble.RunAnimation("Shown");
					RemoveAfterAnimation(bubble, GetActiveBubble(bubble));
				}
			}
		}

		/// <summary>
		/// First visible widget under Container. First throws if none is visible.
		/// </summary>
		Widget GetActiveBubble(Widget bubblesContainer) => bubblesContainer["Container"].Nodes.OfType<Widget>().First(w => w.Visible);

		void UpdateScaleInArea(int x, int y, bool immediately)
		{
			for(var i = Math.Max(0, x - 1); i <= Math.Min(board.Width - 1, x + 1); i++)
				for(var j = Math.Max(0, y - 1); j <= Math.Min(board.Height - 1, y + 1); j++)
					ScaleIfRequired(i, j, immediately);
		}

		/// <summary>
		/// Picks the grow direction from the orthogonal neighbours. For example, Left|Top maps to
		/// "Top". Opposite pairs choose randomly each call. Masks not in the table (none, three or
		/// four sides) keep the default "Left". GrowRotate plays "GrowCorner" when IsDiagonal
		/// holds.
		/// </summary>
		void RunShowAnimation(int x, int y)
		{
			var neighbours = Side.None;

			if(CheckCoffee(x - 1, y))
				neighbours |= Side.Left;
			if(CheckCoffee(x + 1, y))
				neighbours |= Side.Right;
			if(CheckCoffee(x, y - 1))
				neighbours |= Side.Top;
			if(CheckCoffee(x, y + 1))
				neighbours |= Side.Bottom;

			var orientation = "Left";

			var neighboursOrientationMapping = new Dictionary<Side, string> {
				[Side.Left] = "Left",
				[Side.Right] = "Right",
				[Side.Bottom] = "Bottom",
				[Side.Top] = "Top",
				[Side.Left | Side.Bottom] = "Left",
				[Side.Left | Side.Top] = "Top",
				[Side.Right | Side.Top] = "Right",
				[Side.Right | Side.Bottom] = "Bottom",
				[Side.Left | Side.Right] = Mathf.RandomBool() ? "Left" : "Right",
				[Side.Top | Side.Bottom] = Mathf.RandomBool() ? "Top" : "Bottom",
			};

			if(neighboursOrientationMapping.ContainsKey(neighbours))
				orientation = neighboursOrientationMapping[neighbours];

			Action<Widget> show = (w) =>
			{
				w["GrowScale"].RunAnimation(orientation);
				w["GrowRotate"].RunAnimation("Grow" + (IsDiagonal(x, y) ? "Corner" : ""));
			};

			show(desertWidgets[x, y]);
			show(highlightMaskWidgets[x, y]);
			highlightsWidgets[x, y].RunAnimation("Show");
		}

		/// <summary>
		/// Same neighbour mask, but two-sided corners map to combined names. Any mask not in the
		/// table (none, an opposite pair, three or four sides) yields "Middle".
		/// </summary>
		string GetOrientationAnimationForRipplesHiding(int x, int y)
		{
			var neighbours = Side.None;

			if(CheckCoffee(x - 1, y))
				neighbours |= Side.Left;
			if(CheckCoffee(x + 1, y))
				neighbours |= Side.Right;
			if(CheckCoffee(x, y - 1))
				neighbours |= Side.Top;
			if(CheckCoffee(x, y + 1))
				neighbours |= Side.Bottom;

			var orientation = "Middle";

			var neighboursOrientationMapping = new Dictionary<Side, string> {
				[Side.Left] = "Left",
				[Side.Right] = "Right",
				[Side.Bottom] = "Bottom",
				[Side.Top] = "Top",
				[Side.Left | Side.Bottom] = "LeftBottom",
				[Side.Left | Side.Top] = "LeftTop",
				[Side.Right | Side.Top] = "RightTop",
				[Side.Right | Side.Bottom] = "RightBottom",
			};

			if(neighboursOrientationMapping.ContainsKey(neighbours))
				orientation = neighboursOrientationMapping[neighbours];
			return orientation;
		}

		/// <summary>
		/// True when at least one of the four 2×2 squares containing the cell is fully desert, for
		/// example the left, top and top-left cells.
		/// </summary>
		bool IsDiagonal(int x, int y)
		{
			bool left = CheckCoffee(x - 1, y);
			bool right = CheckCoffee(x + 1, y);
			bool top = CheckCoffee(x, y - 1);
			bool bottom = CheckCoffee(x, y + 1);

			bool topLeft = CheckCoffee(x - 1, y - 1);
			bool bottomRight = CheckCoffee(x + 1, y + 1);
			bool bottomLeft = CheckCoffee(x - 1, y + 1);
			bool topRight = CheckCoffee(x + 1, y - 1);

			return (left && top && topLeft) || (top && right && topRight) || (right && bottom && bottomRight) || (bottom && left && bottomLeft);
		}

		/// <summary>
		/// Scaling uses hysteresis. A patch scales up when NeedToGrow holds, and scales back down
		/// only when NeedToShrink finds no desert at all around it. immediately selects end-state
		/// animation names instead of transitions.
		/// </summary>
		void ScaleIfRequired(int x, int y, bool immediately = false)
		{
			if(!CheckCoffee(x, y))
				return;
			if(desertWidgets[x, y] == null)
				return;

			var g = desertWidgets[x, y]["GrowGroup"];
			var g2 = highlightMaskWidgets[x, y]["GrowGroup"];
			if(!isScaled[x, y] && NeedToGrow(x, y))
			{
				g.RunAnimation(immediately ? "ScaledUp" : "ScaleUp");
				g2.RunAnimation(immediately ? "InMask" : "InMaskScaleUp");
				isScaled[x, y] = true;
			}
			else if(isScaled[x, y] && NeedToShrink(x, y))
			{
				g.RunAnimation(immediately ? "ScaledDown" : "ScaleDown");
				g2.RunAnimation(immediately ? "InMaskScaledDown" : "InMaskScaleDown");
				isScaled[x, y] = false;
			}
		}

		/// <summary>
		/// Grows with two or more orthogonal desert neighbours or any diagonal one. Because
		/// &amp;&amp; binds tighter than ||, a recently added cell also grows each cell at distance
		/// ≤ 1 from it other than itself. For example, the right neighbour of a new cell grows even
		/// if that cell is its only neighbour.
		/// </summary>
		bool NeedToGrow(int x, int y)
		{
			Func<bool, int> toInt = Convert.ToInt32;
			var neighbours =
				toInt(CheckCoffee(x - 1, y)) +
				toInt(CheckCoffee(x + 1, y)) +
				toInt(CheckCoffee(x, y - 1)) +
				toInt(CheckCoffee(x, y + 1));

			var thirdNeighbour =
				CheckCoffee(x - 1, y - 1) ||
				CheckCoffee(x + 1, y + 1) ||
				CheckCoffee(x - 1, y + 1) ||
				CheckCoffee(x + 1, y - 1);

			if(justAddedCell.HasValue)
			{
				var here = new IntVector2(x, y);
				return (here != justAddedCell.Value && (here - justAddedCell.Value).Length() <= 1 || neighbours >= 2) || thirdNeighbour;
			}
			return neighbours >= 2 || thirdNeighbour;
		}

		/// <summary>
		/// True only when none of the in-board cells around (x,y) holds desert; positions off the
		/// board are ignored.
		/// </summary>
		bool NeedToShrink(int x, int y)
		{
			var allNeighbours = true;

			for(int i = Math.Max(0, x - 1); i <= Math.Min(board.Width - 1, x + 1); i++)
				for(var j = Math.Max(0, y - 1); j <= Math.Min(board.Height - 1, y + 1); j++)
					if(x != i || y != j)
						allNeighbours &= !CheckCoffee(i, j);
			return allNeighbours;
		}

		/// <summary>
		/// Plays a ripple in the inverted orientation, then launches one moving bubble group per
		/// direction named in that inversion. For example, only a left neighbour gives "Left",
		/// inverted to "Right", so one "Right" group. "LeftTop" inverts to "RightBottom", giving
		/// "Right" and "Bottom". "Middle" launches all four. Groups are scaled by 0.85 with two or
		/// more orthogonal neighbours.
		/// </summary>
		void AddGrowthBubbles(int x, int y)
		{
			var block = GetBlock(x, y);
			var w = CloneBubblesWidget("Ripple", block.Widget["Bubbles/Container"], block.Widget["Render"]);
			w.Position = CellCenterInBlock(x, y);
			var orientation = GetOrientationAnimationForRipplesHiding(x, y);
			w.RunAnimation(InvertAnimation(orientation));
			w["RipplePosition"].RunAnimation("Show");
			RemoveAfterAnimation(w, w["RipplePosition"]);

			Func<bool, int> toInt = Convert.ToInt32;
			var neighbours =
				toInt(CheckCoffee(x - 1, y)) +
				toInt(CheckCoffee(x + 1, y)) +
				toInt(CheckCoffee(x, y - 1)) +
				toInt(CheckCoffee(x, y + 1));
			var scaleModifier = neighbours > 1 ? 0.85f : 1.0f;

			Action<string> initBubbles = ani =>
			{
				var bubble = CloneBubblesWidget("BubblesMove");
				block.AddBubble(bubble);
				bubble.Position = CellCenterInBlock(x, y);
				bubble.Scale *= scaleModifier;
				bubble.RunAnimation(ani);
				(bubble["Frame"]).RunAnimation($"Show{Mathf.RandomInt(1, 2)}");
				// Turns the "Bubble" images by the negative of Frame's rotation minus 90 degrees,
				// read after Frame's animation starts.
				RotateBubbles(bubble, -bubble["Frame"].Rotation - 90);
				RemoveAfterAnimation(bubble, bubble["Frame"]);
			};

			var invertedOrientation = InvertAnimation(orientation);
			Action<string> initBubblesIfSameOrientation = ani =>
			{
				// Substring test, so "RightBottom" matches both "Right" and "Bottom"; the two
				// branches never both fire, since "Middle" contains no direction name.
				if(invertedOrientation.Contains(ani))
					initBubbles(ani);
				if(invertedOrientation == "Middle")
					initBubbles(ani);
			};
			initBubblesIfSameOrientation("Top");
			initBubblesIfSameOrientation("Left");
			initBubblesIfSameOrientation("Right");
			initBubblesIfSameOrientation("Bottom");
		}

		void RotateBubbles(Widget root, float angle)
		{
			foreach(var w in root.Descendants.OfType<Image>().Where(w => w.Id == "Bubble"))
				w.Rotation += angle;
		}

		/// <summary>
		/// Swaps a direction with its opposite; any name not listed, such as "Middle", is returned
		/// unchanged.
		/// </summary>
		static string InvertAnimation(string ani)
		{
			List<Tuple<string, string>> oppositeValues = new List<Tuple<string, string>> {
				Tuple.Create("Top", "Bottom"),
				Tuple.Create("Left", "Right"),
				Tuple.Create("LeftTop", "RightBottom"),
				Tuple.Create("RightTop", "LeftBottom"),
			};

			foreach(var pair in oppositeValues)
			{
				if(ani == pair.Item1)
					return pair.Item2;
				if(ani == pair.Item2)
					return pair.Item1;
			}
			return ani;
		}

		/// <summary>
		/// Sends one bubble group toward each orthogonal desert neighbour (scaled by 0.7 when there
		/// are two or more), then plays a ripple in the non-inverted orientation. RipplePosition
		/// shows for "Middle" and hides otherwise.
		/// </summary>
		void AddShrinkBubbles(int x, int y)
		{
			var block = GetBlock(x, y);

			Func<bool, int> toInt = Convert.ToInt32;
			var neighbours =
				toInt(CheckCoffee(x - 1, y)) +
				toInt(CheckCoffee(x + 1, y)) +
				toInt(CheckCoffee(x, y - 1)) +
				toInt(CheckCoffee(x, y + 1));
			var scaleModifier = neighbours > 1 ? 0.7f : 1.0f;

			Action<string> addBubbles = (aniName) =>
			{
				var bubbles = CloneBubblesWidget("BubblesMove");
				bubbles.Position = CellCenterInBlock(x, y);
				bubbles.Scale *= scaleModifier;
				bubbles.RunAnimation(aniName);
				(bubbles["Frame"]).RunAnimation($"Hide{Mathf.RandomInt(1, 3)}");
				block.AddBubble(bubbles);
				RotateBubbles(bubbles, -bubbles["Frame"].Rotation - 90);
				RemoveAfterAnimation(bubbles, bubbles["Frame"]);
			};

			if(CheckCoffee(x - 1, y))
				addBubbles("Left");
			if(CheckCoffee(x + 1, y))
				addBubbles("Right");
			if(CheckCoffee(x, y - 1))
				addBubbles("Top");
			if(CheckCoffee(x, y + 1))
				addBubbles("Bottom");

			var w = CloneBubblesWidget("Ripple", block.Widget["Bubbles/Container"], block.Widget["Render"]);
			w.Position = CellCenterInBlock(x, y);
			var orientation = GetOrientationAnimationForRipplesHiding(x, y);
			w.RunAnimation(orientation);
			w["RipplePosition"].RunAnimation(orientation == "Middle" ? "Show" : "Hide");
			RemoveAfterAnimation(w, w["RipplePosition"]);
		}

		/// <summary>
		/// Clones the named widget into parent. Before each Image (or only those whose Id is
		/// widgetId), it inserts an ImageCombiner and a mask image sized like alignWith.
		/// </summary>
		Widget CloneBubblesWidget(string name, Widget parent, Widget alignWith, string widgetId = null)
		{
			var widget = CloneBubblesWidget(name);
			widget.Scale = patchTemplate.Scale;
			parent.AddNode(widget);

			var imageRenderTextureMask = new ImageCombiner();
			var image = new Image
			{
				Size = alignWith.Size,
				Pivot = alignWith.Pivot,
				Texture = new SerializableTexture("#c"),
			};

			var images = widget.Descendants.OfType<Image>().ToList();
			if(widgetId != null)
				images = images.Where(i => i.Id == widgetId).ToList();
			foreach(var i in images)
			{
				imageRenderTextureMask.Clone().InsertBefore(i);
				var mask = image.Clone<Image>();
				mask.InsertBefore(i);
				Action updateTransform = () =>
				{
					// Converts alignWith's transform into the mask's parent space. Re-running this
					// on each Updated keeps the mask in place as the bubble moves or rotates.
					var t = alignWith.CalcTransitionToSpaceOf(mask.ParentWidget).ToTransform2();
					mask.Position = t.Translation;
					mask.Rotation = t.Rotation;
					mask.Scale = t.Scale;
				};
				updateTransform();
				widget.Updated += _ => updateTransform();
			}
			return widget;
		}

		/// <summary>
		/// Same masking as CloneBubblesWidget, for a single widget, with the texture name built
		/// from the given character.
		/// </summary>
		void MaskWithRenderTexture(Widget widget, Widget alignWith, char texture)
		{
			var mask = new Image
			{
				Size = alignWith.Size,
				Pivot = alignWith.Pivot,
				Texture = new SerializableTexture($"#{texture}"),
			};
			new ImageCombiner().InsertBefore(widget);
			mask.InsertBefore(widget);
			Action updateTransform = () =>
			{
				var t = alignWith.CalcTransitionToSpaceOf(mask.ParentWidget).ToTransform2();
				mask.Position = t.Translation;
				mask.Rotation = t.Rotation;
				mask.Scale = t.Scale;
			};
			updateTransform();
			widget.Updated += _ => updateTransform();
		}

		/// <summary>
		/// Clones a child of patchTemplate by name, makes it visible and matches the template's
		/// scale.
		/// </summary>
		Widget CloneBubblesWidget(string name)
		{
			var widget = patchTemplate[name].Clone<Widget>();
			widget.Visible = true;
			widget.Scale = patchTemplate.Scale;
			return widget;
		}

		/// <summary>
		/// Removal is queued on the global tasks widget, so it runs in later updates after this
		/// call returns.
		/// </summary>
		void RemoveAfterAnimation(Widget w, Widget animatedWidget = null)
		{
			Match3GlobalEnvironment.Instance.GlobalTasksWidget.Tasks.Add(RemoveAfterAnimationTask(w, animatedWidget));
		}

		IEnumerator<object> RemoveAfterAnimationTask(Widget w, Widget animatedWidget = null)
		{
			// Yielding a widget makes the task wait until its animation stops. Waiting on
			// animatedWidget lets a child's animation decide when w is disposed.
			yield return animatedWidget ?? w;
			w.UnlinkAndDispose();
		}

		/// <summary>
		/// Returns false for positions off the board or null cells, so callers may pass neighbour
		/// coordinates past the edges.
		/// </summary>
		bool CheckCoffee(int x, int y) => board.IsCellWithinBoard(x, y) && board.Cells[x, y] != null && board.Cells[x, y].blocked == CellBlocker.Desert;
	}
}
