/*
 * Models a multi-cell object laid over the board that is collected once all of its cells are
 * cleared. Its covered cells come from position, size and rotation and are cached until Rotation
 * changes. Update polls for completion and, the first time it holds, fires the board's event,
 * plays a sound and awards score at the object's center. Render draws one textured quad whose UV
 * order depends on rotation, and a string id built from size and kind selects the visual frame.
 * Static helpers convert between that id and its size and kind.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Lime;

namespace Match3.Game
{
	public class HiddenObject
	{
		public enum HORotation
		{
			CW0 = 0,
			CW90,
			CW180,
			CW270
		}

		public IntVector2 Position;
		public IntVector2 Size { get; private set; }
		public string Kind { get; private set; }
		public HORotation Rotation {
			get => rotation;
			set { rotation = value; rotationDirty = true; }
		}

		/// <summary>
		/// Recomputed on first read or after Rotation is set; assigning Position alone leaves the
		/// cached list unchanged.
		/// </summary>
		public List<IntVector2> Cells {
			get {
				if (cells == null || rotationDirty) return cells = CalcCells();
				return cells;
			}
		}

		public bool Visible = true;

		HORotation rotation;
		List<IntVector2> cells;
		bool rotationDirty = true;
		/// <summary>
		/// Two UV orders for the same quad: Render uses the first for CW0 and CW180 and the second
		/// for CW90 and CW270. The arrays are reused and overwritten on every draw.
		/// </summary>
		readonly Vertex[] verticesVertical = new Vertex[]
		{
			new Vertex{ UV1 = new Vector2(0, 0) },
			new Vertex{ UV1 = new Vector2(1, 0) },
			new Vertex{ UV1 = new Vector2(1, 1) },
			new Vertex{ UV1 = new Vector2(0, 1) },
		};
		readonly Vertex[] verticesHorizontal = new Vertex[]
		{
			new Vertex{ UV1 = new Vector2(0, 0) },
			new Vertex{ UV1 = new Vector2(0, 1) },
			new Vertex{ UV1 = new Vector2(1, 1) },
			new Vertex{ UV1 = new Vector2(1, 0) },
		};

#region check extended id
		/// <summary>
		/// Size 3x2 with kind pinball_bike_5 gives 3x2_pinball_bike_5, and a blank kind gives just
		/// 3x2.
		/// </summary>
		public static string GetId(IntVector2 size, string kind)
		{
			var id = string.Format("{0}x{1}", size.X, size.Y);
			if (!string.IsNullOrWhiteSpace(kind)) {
				id += "_" + kind;
			}
			return id;
		}

		/// <summary>
		/// Drops everything from the first underscore, splits on x and reads one character per
		/// dimension. So 3x2_pinball_bike_5 gives (3, 2), and only single-digit sizes parse.
		/// </summary>
		public static IntVector2 GetSizeFromId(string id)
		{
			if (string.IsNullOrWhiteSpace(id)) return IntVector2.Zero;

			if (id.Contains('_')) {
				id = id.Substring(0, id.IndexOf('_'));
			}

			var splitted = id.Split('x');
			return new IntVector2(int.Parse(splitted[0].Substring(0, 1)), int.Parse(splitted[1].Substring(0, 1)));
		}

		/// <summary>
		/// Takes all text after the first underscore, so underscores inside the kind survive. An id
		/// without an underscore yields null.
		/// </summary>
		public static string GetKindFromId(string id)
		{
			if (!string.IsNullOrWhiteSpace(id) && id.Contains('_')) {
				return id.Substring(id.IndexOf('_') + 1);
			}

			return null;
		}

		public static bool ContainsCell(string kind, int x, int y)
		{
			return ContainsCell(kind, new IntVector2(x, y));
		}

		/// <summary>
		/// Lists the local cells that a kind leaves out of its bounding box. Any other kind or cell
		/// counts as covered.
		/// </summary>
		public static bool ContainsCell(string kind, IntVector2 p)
		{
			switch (kind) {
				case "pinball_bike_5": // Bike
					if (p == new IntVector2(1, 0) || p == new IntVector2(2, 0)) {
						return false;
					}
					break;
				case "pinball_bike_7": // Bike
					if (p == new IntVector2(0, 1) || p == new IntVector2(0, 2) || p == new IntVector2(2, 1) || p == new IntVector2(2, 2)) {
						return false;
					}
					break;
			}

			return true;
		}
#endregion

		/// <summary>
		/// Built once from Size and Kind, whose setters are private, so it stays in step with them.
		/// </summary>
		readonly string cachedId;

		public HiddenObject(IntVector2 position, IntVector2 size, HORotation rotation, string kind)
		{
			Position = position;
			Size = size;
			Rotation = rotation;
			Kind = kind;
			cachedId = GetId(Size, Kind);
		}

		/// <summary>
		/// Clears the dirty flag first. It then walks the unrotated Size.X by Size.Y grid and
		/// offsets each rotated local cell by Position.
		/// </summary>
		List<IntVector2> CalcCells()
		{
			rotationDirty = false;

			var cells = new List<IntVector2>();

			for (int i = 0; i < Size.X; ++i) {
				for (int j = 0; j < Size.Y; ++j) {
					cells.Add(Position + Rotation.Rotate(i, j));
				}
			}

			return cells;
		}

		internal Widget GetVisual(Board board)
		{
			return board.GetHiddenObjectFrame()?[cachedId].Nodes[0] as Widget;
		}

		public bool IsCollected => isCollected;

		bool isCollected;

		/// <summary>
		/// Each covered cell must be unblocked and either Idle or Dying. With localOnLongboard,
		/// only long-board-exclusive cells are checked, and an object with no cells counts as
		/// complete.
		/// </summary>
		public bool IsComplete(LogicBoard board, bool localOnLongboard = false)
		{
			foreach (var pos in Cells) {
				var cell = board.GetCell(pos);
				if (localOnLongboard && !cell.isLongboardExclusive) continue;
				if (cell.blocked != CellBlocker.None || (cell.state != CellState.Idle && cell.state != CellState.Dying)) return false;
			}
			return true;
		}

		internal void Update(PlayBoard board, float dt)
		{
			// Collection is latched: once it is true, the check, event, sound and score never run
			// again for this instance.
			if (isCollected) return;

			isCollected = IsComplete(board);

			if (isCollected) {
				board?.CollectedHiddenObject?.Invoke(this);
				Match3GlobalEnvironment.Instance.PlaySound("TableclothCollect");
				// The score is the per-cell config value times the number of covered cells.
				board.AddScoreGeneric(Match3GlobalEnvironment.Instance.Config.CollectTeblclothScorePreCell * Cells.Count, CalcCenter(LogicBoard.CellSize));
			}
		}

		public void Render(Board board, Color4 globalColor, Vector2 cellSize)
		{
			if (!Visible) return;
			var tex = GetVisual(board)?.Texture;
			var endPoint = Rotation.Rotate(Size - IntVector2.One);
            var drawArea = board.GetDrawingArea();
			// Skips drawing only when neither the anchor cell nor the rotated far corner lies in
			// the drawing area.
			if (!(drawArea.Contains(Position) || drawArea.Contains(Position + endPoint)))
			{
				return;
			}
			var rotatedSize = Rotation.Rotate(Size);
			var offset = Rotation.Offset();

			var startPoint = Position + offset;
			var start = (Vector2)startPoint * cellSize;
			var sizes = (Vector2)rotatedSize * cellSize;

			var vertices = (int)Rotation % 2 == 0 ? verticesVertical : verticesHorizontal;

			vertices[0].Pos = start;
			vertices[1].Pos = new Vector2(start.X + sizes.X, start.Y);
			vertices[2].Pos = start + sizes;
			vertices[3].Pos = new Vector2(start.X, start.Y + sizes.Y);

			vertices[0].Color = globalColor;
			vertices[1].Color = globalColor;
			vertices[2].Color = globalColor;
			vertices[3].Color = globalColor;

			RendererWrapper.Current.DrawTriangleFan(tex, vertices, 4);
		}

		/// <summary>
		/// Shallow copy: the clone shares the vertex arrays with the original, and shares the
		/// cached cells list until its own Rotation is set.
		/// </summary>
		public HiddenObject Clone()
		{
			return (HiddenObject)base.MemberwiseClone();
		}

		internal void RefreshIcon(Board board)
		{
			var frame = board.GetHiddenObjectFrame()?[cachedId];
			if (frame?.TryFindNode("Icon") != null) {
				board.HiddenObjectIconTexture = frame["Icon"].Texture;
			}
		}

		/// <summary>
		/// Returns the midpoint of the cells' bounding box plus half a cell, in pixels. Cells with
		/// X from 2 to 4 give 3.5, the middle of cell 3.
		/// </summary>
		private Vector2 CalcCenter(Vector2 cellSize)
		{
			var x = new List<int>();
			var y = new List<int>();
			foreach (var cell in Cells) {
				x.Add(cell.X);
				y.Add(cell.Y);
			}
			float resultX = ((x.Min() + x.Max()) / 2.0f) + 0.5f;
			float resultY = ((y.Min() + y.Max()) / 2.0f) + 0.5f;
			return new Vector2(resultX, resultY) * cellSize;
		}

		public bool Contains(IntVector2 pos)
		{
			for (int i = 0; i < Cells.Count; ++i) {
				if (Cells[i] == pos) return true;
			}
			return false;
		}
	}
}
