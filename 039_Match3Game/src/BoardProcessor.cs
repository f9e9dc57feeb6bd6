/*
 * Groups selected cells into 4-connected regions. It uses a single row-major labeling pass that
 * records label equivalences in a union-find of Label nodes. A second pass then maps each cell's
 * label to its root. Each call builds its own labels, so calls share only the board's cell array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;

namespace Match3.Game
{
	public class BoardProcessor
	{
		/// <summary>
		/// This is a union-find node: Root is the parent link, a root points to itself, and Rank
		/// bounds tree height for union by rank.
		/// </summary>
		private class Label
		{
			public int Name { get; set; }

			public Label Root { get; set; }

			public int Rank { get; set; }

			public Label(int Name)
			{
				this.Name = Name;
				Root = this;
				Rank = 0;
			}

			/// <summary>
			/// Follows Root links until a node is its own root, then links only this node straight
			/// to that root.
			/// </summary>
			public Label GetRoot()
			{
				var nodeRoot = this;
				var currentNode = Root;

				while (nodeRoot != currentNode) {
					nodeRoot = currentNode;
					currentNode = currentNode.Root;
				}

				Root = currentNode;
				return Root;
			}

			/// <summary>
			/// Must be called on a root with another root, and attaches the lower-ranked tree under
			/// the higher one.
			/// </summary>
			public void Join(Label root2)
			{
				if (root2.Rank < Rank) {
					root2.Root = this;
				} else {
					Root = root2;
					if (Rank == root2.Rank) {
						root2.Rank++;
					}
				}
			}
		}

		private readonly IntVector2[] adjacentOffsets;
		private readonly Cell[,] cells;
		private readonly int height;

		private readonly int width;

		public BoardProcessor(Board board)
		{
			width = board.Width;
			height = board.Height;
			cells = board.Cells;

			adjacentOffsets = new[] {
				new IntVector2(-1, 0),
				new IntVector2(1, 0),
				new IntVector2(0, -1),
				new IntVector2(0, 1)
			};
		}

		public Dictionary<int, List<Cell>> FindConnectedItems(Func<Cell, bool> itemSelector)
		{
			// A label of 0 means an unselected cell, so labels start at 1.
			var labels = new int[width, height];
			var labelCounter = 0;
			var allLabels = new Dictionary<int, Label>();

			for (var y = 0; y < labels.GetLength(1); y++) {
				for (var x = 0; x < labels.GetLength(0); x++) {
					var cell = cells[x, y];
					if (cell == null || !itemSelector(cell)) {
						continue;
					}
					int label;

					// In row-major order the right and lower neighbors are still 0, so only the
					// left and upper labels show up here.
					var adjecents = GetAdjacentLabels(labels, x, y);

					if (!adjecents.Any()) {
						label = ++labelCounter;
						allLabels.Add(label, new Label(label));
					} else {
						// The cell takes the smallest root name among its neighbors, and the other
						// roots are joined under it. For example, with left label 3 and up label
						// 2, the cell takes label 2, and root 3 joins root 2, raising root 2's
						// rank to 1.
						label = adjecents.Min(adjacent => allLabels[adjacent].GetRoot().Name);
						var labelRoot = allLabels[label].GetRoot();
						foreach (var adjacent in adjecents) {
							if (labelRoot.Name != allLabels[adjacent].GetRoot().Name) {
								allLabels[adjacent].GetRoot().Join(labelRoot);
							}
						}
					}

					labels[x, y] = label;
				}
			}

			return AggregateLabels(labels, allLabels);
		}

		/// <summary>
		/// Dictionary keys are final root names, so they need not be consecutive.
		/// </summary>
		Dictionary<int, List<Cell>> AggregateLabels(int[,] labels, Dictionary<int, Label> allLabels)
		{
			var connectedItems = new Dictionary<int, List<Cell>>();
			for (var y = 0; y < labels.GetLength(1); y++) {
				for (var x = 0; x < labels.GetLength(0); x++) {
					var label = labels[x, y];
					if (label != 0) {
						label = allLabels[label].GetRoot().Name;
						if (!connectedItems.ContainsKey(label)) {
							connectedItems[label] = new List<Cell>();
						}

						connectedItems[label].Add(cells[x, y]);
					}
				}
			}

			return connectedItems;
		}

		/// <summary>
		/// Returns the nonzero labels of in-bounds neighbors, and may contain duplicates.
		/// </summary>
		List<int> GetAdjacentLabels(int[,] labels, int x, int y)
		{
			var result = new List<int>();
			foreach (var offset in adjacentOffsets) {
				var cellCoordinates = new IntVector2(x + offset.X, y + offset.Y);
				if (cellCoordinates.X >= 0 &&
				    cellCoordinates.X < width &&
				    cellCoordinates.Y >= 0 &&
				    cellCoordinates.Y < height)
				{
					var label = labels[cellCoordinates.X, cellCoordinates.Y];
					if (label != 0) {
						result.Add(label);
					}
				}
			}

			return result;
		}
	}
}
