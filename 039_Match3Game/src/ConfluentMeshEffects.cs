using System;
using System.Collections.Generic;
using Lime;

namespace Match3.Game
{
	/// <summary>
	/// Folds a mesh's sheet away: over its duration the tiles fade out, then the effect takes
	/// itself off the mesh.
	/// </summary>
	public class SheetMeshEffect : IConfluentMeshEffect
	{
		private const float Duration = 0.5f;
		private readonly List<IConfluentMeshEffect> nested = new List<IConfluentMeshEffect>();
		private readonly HashSet<IntVector2> cells = new HashSet<IntVector2>();
		private ConfluentMesh parent;
		private float time;

		public IntVector2 PreferredDetalizationOfConfluentMesh => IntVector2.One;

		public void Start() => time = 0;

		public void Reset() => time = 0;

		public void Update(float delta, ref Vector2[,] offsetMesh)
		{
			time += delta;
			if (time >= Duration) {
				parent?.RemoveEffect(this);
			}
		}

		public Color4 GetColor(Vector2 pos, IntVector2 indexCell) =>
			Color4.White.Transparentify(Math.Min(time / Duration, 1));

		public bool DoesPermitRenderTile(IntVector2 indexCell, bool isOverBoard) => true;

		/// <summary>
		/// The sheet's cells keep their place while it folds.
		/// </summary>
		public bool InterceptRelaxing(IntVector2 indexCell) => cells.Contains(indexCell);

		public void AddEffect(IConfluentMeshEffect effect) => nested.Add(effect);

		public void RemoveEffect(IConfluentMeshEffect effect) => nested.Remove(effect);

		public void SetParent(ConfluentMesh parent) => this.parent = parent;

		public void AddIndexCell(IntVector2 index) => cells.Add(index);

		public IConfluentMeshEffect Duplicate() => new SheetMeshEffect();
	}

	/// <summary>
	/// Shakes the mesh with the board: each cell's vertices follow the cell's shake offset while
	/// the board says the mesh is to be calculated.
	/// </summary>
	public class ShakeEffect : IConfluentMeshEffect
	{
		private readonly Func<IntVector2, Vector2> getOffset;
		private readonly Func<bool> isActive;
		private readonly HashSet<IntVector2> cells = new HashSet<IntVector2>();
		private readonly List<IConfluentMeshEffect> nested = new List<IConfluentMeshEffect>();
		private ConfluentMesh parent;

		public IntVector2 PreferredDetalizationOfConfluentMesh { get; }

		public ShakeEffect(IntVector2 detalization, Func<IntVector2, Vector2> getOffset, Func<bool> isActive)
		{
			PreferredDetalizationOfConfluentMesh = detalization;
			this.getOffset = getOffset;
			this.isActive = isActive;
		}

		public void Start() { }

		public void Reset() { }

		/// <summary>
		/// The cell's shake offset is written at the vertex in the middle of the cell.
		/// </summary>
		public void Update(float delta, ref Vector2[,] offsetMesh)
		{
			if (parent == null || !isActive()) {
				return;
			}
			foreach (var cell in cells) {
				var v = parent.VertexOf(cell);
				if (v.X >= 0 && v.Y >= 0 && v.X < offsetMesh.GetLength(0) && v.Y < offsetMesh.GetLength(1)) {
					offsetMesh[v.X, v.Y] = getOffset(cell) * LogicBoard.CellSize;
				}
			}
		}

		public Color4 GetColor(Vector2 pos, IntVector2 indexCell) => Color4.White;

		public bool DoesPermitRenderTile(IntVector2 indexCell, bool isOverBoard) => true;

		public bool InterceptRelaxing(IntVector2 indexCell) => false;

		public void AddEffect(IConfluentMeshEffect effect) => nested.Add(effect);

		public void RemoveEffect(IConfluentMeshEffect effect) => nested.Remove(effect);

		public void SetParent(ConfluentMesh parent) => this.parent = parent;

		public void AddIndexCell(IntVector2 index) => cells.Add(index);

		public IConfluentMeshEffect Duplicate() => new ShakeEffect(PreferredDetalizationOfConfluentMesh, getOffset, isActive);
	}
}
