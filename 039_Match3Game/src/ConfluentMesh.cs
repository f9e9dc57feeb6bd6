using System.Collections.Generic;
using System.Linq;
using Lime;

namespace Match3.Game
{
	/// <summary>
	/// A mesh laid over a group of board cells, such as the cells of one waffle. Effects move its
	/// vertices; tiles are drawn at their cell shifted by the offset of the cell's centre vertex.
	/// </summary>
	public class ConfluentMesh
	{
		private readonly HashSet<IntVector2> cells;
		private readonly List<IConfluentMeshEffect> effects = new List<IConfluentMeshEffect>();
		private readonly IntVector2 origin;
		private readonly IntVector2 detalization;
		private Vector2[,] offsets;

		public IReadOnlyCollection<IntVector2> Cells => cells;

		/// <summary>
		/// detalizationX and detalizationY are the vertices along each cell side; margin is the
		/// number of spare cells kept around the group on each side.
		/// </summary>
		public ConfluentMesh(int detalizationX, int detalizationY, List<IntVector2> cells, IntVector2 margin)
		{
			this.cells = new HashSet<IntVector2>(cells);
			detalization = new IntVector2(detalizationX, detalizationY);
			var min = cells.Count == 0 ? IntVector2.Zero : cells.Aggregate(IntVector2.Min);
			var max = cells.Count == 0 ? IntVector2.Zero : cells.Aggregate(IntVector2.Max);
			origin = min - margin;
			var size = max - min + IntVector2.One + margin * 2;
			offsets = new Vector2[size.X * detalizationX + 1, size.Y * detalizationY + 1];
		}

		public bool Contains(IntVector2 cell) => cells.Contains(cell);

		public bool HasEffect(IConfluentMeshEffect effect) => effects.Contains(effect);

		public void AddEffect(IConfluentMeshEffect effect)
		{
			effect.SetParent(this);
			foreach (var cell in cells) {
				effect.AddIndexCell(cell);
			}
			effects.Add(effect);
			effect.Start();
		}

		public void RemoveEffect(IConfluentMeshEffect effect) => effects.Remove(effect);

		public void Update(float delta)
		{
			foreach (var effect in effects.ToList()) {
				effect.Update(delta, ref offsets);
			}
		}

		/// <summary>
		/// The index of the vertex at the centre of the cell.
		/// </summary>
		public IntVector2 VertexOf(IntVector2 cell) =>
			new IntVector2((cell.X - origin.X) * detalization.X + detalization.X / 2, (cell.Y - origin.Y) * detalization.Y + detalization.Y / 2);

		/// <summary>
		/// The offset of the vertex at the centre of the cell.
		/// </summary>
		public Vector2 GetTileOffset(IntVector2 cell)
		{
			var v = VertexOf(cell);
			return v.X >= 0 && v.Y >= 0 && v.X < offsets.GetLength(0) && v.Y < offsets.GetLength(1) ? offsets[v.X, v.Y] : Vector2.Zero;
		}

		/// <summary>
		/// Lets the cell's vertices settle back to their rest place, unless an effect holds them.
		/// </summary>
		public void RelaxTile(IntVector2 cell)
		{
			if (effects.Any(e => e.InterceptRelaxing(cell))) {
				return;
			}
			var x0 = (cell.X - origin.X) * detalization.X;
			var y0 = (cell.Y - origin.Y) * detalization.Y;
			for (var x = x0; x <= x0 + detalization.X && x < offsets.GetLength(0); x++) {
				for (var y = y0; y <= y0 + detalization.Y && y < offsets.GetLength(1); y++) {
					if (x >= 0 && y >= 0) {
						offsets[x, y] *= 0.5f;
					}
				}
			}
		}

		public bool PermitsRenderTile(IntVector2 cell, bool isOverBoard) => effects.All(e => e.DoesPermitRenderTile(cell, isOverBoard));

		public Color4 GetColor(Vector2 position, IntVector2 cell) =>
			effects.Aggregate(Color4.White, (color, effect) => color * effect.GetColor(position, cell));
	}

	/// <summary>
	/// The meshes of several groups of cells, one per key.
	/// </summary>
	public class ConfluentMeshGroup<TKey>
	{
		private readonly Dictionary<TKey, ConfluentMesh> meshes = new Dictionary<TKey, ConfluentMesh>();
		private readonly List<IConfluentMeshEffect> effects = new List<IConfluentMeshEffect>();

		/// <summary>
		/// While set, tiles are let settle each frame.
		/// </summary>
		public bool IsMeshRelaxing { get; set; }
		public bool IsMeshToStaticPosition { get; set; }

		public void AddConfluentMesh(TKey key, ConfluentMesh mesh) => meshes[key] = mesh;

		public void RemoveConfluentMeshe(TKey key) => meshes.Remove(key);

		public void AddEffect(TKey key, IConfluentMeshEffect effect)
		{
			if (meshes.TryGetValue(key, out var mesh)) {
				mesh.AddEffect(effect);
			}
		}

		/// <summary>
		/// Puts a copy of the effect on every mesh.
		/// </summary>
		public void AddEffect(IConfluentMeshEffect effect)
		{
			foreach (var mesh in meshes.Values) {
				mesh.AddEffect(effect.Duplicate());
			}
			effects.Add(effect);
		}

		public bool HasEffect(TKey key, IConfluentMeshEffect effect) => meshes.TryGetValue(key, out var mesh) && mesh.HasEffect(effect);

		public void RemoveEffect(IConfluentMeshEffect effect)
		{
			if (effect == null) {
				return;
			}
			effects.Remove(effect);
			foreach (var mesh in meshes.Values) {
				mesh.RemoveEffect(effect);
			}
		}

		public void Update(float delta)
		{
			foreach (var mesh in meshes.Values) {
				mesh.Update(delta);
			}
		}

		public void RelaxateTile(IntVector2 cell, Vector2 position)
		{
			FindMesh(cell)?.RelaxTile(cell);
		}

		public Vector2 GetApproxTileOffset(IntVector2 cell) => FindMesh(cell)?.GetTileOffset(cell) ?? Vector2.Zero;

		public void RenderTile(ITexture texture, Color4 color, IntVector2 cell, bool isOverBoard) =>
			RenderTile(texture, null, color, cell, isOverBoard, null);

		/// <summary>
		/// Draws the tile of the cell where its mesh puts it; corners are drawn over the sides that
		/// are not marked to be kept.
		/// </summary>
		public void RenderTile(ITexture texture, ITexture corners, Color4 color, IntVector2 cell, bool isOverBoard, bool[] dontCutCorner)
		{
			var mesh = FindMesh(cell);
			if (mesh != null && !mesh.PermitsRenderTile(cell, isOverBoard)) {
				return;
			}
			var position = (Vector2)cell * LogicBoard.CellSize + (mesh?.GetTileOffset(cell) ?? Vector2.Zero);
			var tileColor = color * (mesh?.GetColor(position, cell) ?? Color4.White);
			RendererWrapper.Current.DrawSprite(texture, tileColor, position, LogicBoard.CellSize, Vector2.Zero, Vector2.One);
			if (corners != null && dontCutCorner != null && dontCutCorner.Any(keep => !keep)) {
				RendererWrapper.Current.DrawSprite(corners, tileColor, position, LogicBoard.CellSize, Vector2.Zero, Vector2.One);
			}
		}

		private ConfluentMesh FindMesh(IntVector2 cell) => meshes.Values.FirstOrDefault(m => m.Contains(cell));
	}
}
