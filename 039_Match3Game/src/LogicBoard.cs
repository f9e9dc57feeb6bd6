/*
 * Keeps a match-3 board as a Width×Height grid of cells, answers queries about it, and reads and
 * writes it as text. The queries cover cell validity, goal and mechanic counts, falling and
 * sliding rules, and paths for cornerstones. Load reads an optional parenthesized header with the
 * size and longboard strips, then a bordered grid with one character per cell, an optional second
 * grid of fall directions, and free-form extra lines; Save writes the same layout back. Cells,
 * teleport links, walls stored as intercellular extras and the longboard area list are shared
 * state that the movement and counting queries read. Subclasses hook in through OnCreate,
 * ClearMechanics, ClearSpawnAreas and UpdateBoardSize, and Load calls OnCreate last, only when
 * createAfterLoad is true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using EntriesDescription = Match3.Game.Common.Extra.EntriesDescription;
using Match3.Game.Extensions;
using Exception = Lime.Exception;

namespace Match3.Game
{
	public class LogicBoard
	{
		/// <summary>
		/// Sentinel meaning "no cell": teleportSource and teleportTarget hold it when there is no
		/// link, and GetCellCoords(Cell) returns it when the cell is not in the grid.
		/// </summary>
		public static readonly IntVector2 InvalidCell = new IntVector2(-1, -1);

		public const int LatestVersion = 1; // Should be updated every time we change format.

		public const float DefaultCellSize = 85.0f;

		public static readonly Vector2 CellSize = new Vector2(DefaultCellSize, DefaultCellSize);
		/// <summary>
		/// Mean of the two cell sides; with the 85×85 default it is 85.
		/// </summary>
		public static readonly float fCellSize = (CellSize.X + CellSize.Y) * 0.5f;

		/// <summary>
		/// Read from the config on every access, so the constructor and Load use whatever values
		/// are current at that moment.
		/// </summary>
		public static int DefaultWidth => Match3GlobalEnvironment.Instance.Config.DefaultCellsCountX;
		public static int DefaultHeight => Match3GlobalEnvironment.Instance.Config.DefaultCellsCountY;

		/// <summary>
		/// Unlike the properties around them, these static readonly fields are captured once, when
		/// the class is first initialized. The blink count is time × blinks per second: for example
		/// 0.5 s × 4 per second gives 2.
		/// </summary>
		public static readonly float MatchHighlightTime = Match3GlobalEnvironment.Instance.Config.MatchHighlightTime;
		public static readonly float MatchHighlightBlinks = Match3GlobalEnvironment.Instance.Config.MatchHighlightTime * Match3GlobalEnvironment.Instance.Config.MatchHighlightBlinksPerSec;
		public const float MatchHighlightBrightness = 0.5f;
		public const float MatchHighlightSize = 0.2f;

		public const float MontpensierFadeTime = 0.2f;

		public static float SwapTime => Match3GlobalEnvironment.Instance.Config.ItemSwapTime;
		public static float ShakeEffectTime => Match3GlobalEnvironment.Instance.Config.ItemShakeTime;

		// Combo indication
		public const float ComboHighlightTime = 1.5f;
		public const int ComboHighlightBlinks = 2;
		public const float ComboHighlightBrightness = 0.3f;
		public const float ComboHighlightSize = 0.1f;
		public const float ComboHighlightOffset = 0.1f;

		public static float BobEffectDuration => Match3GlobalEnvironment.Instance.Config.BobEffectDuration;
		public static float BobEffectMarbleScale => Match3GlobalEnvironment.Instance.Config.BobEffectMarbleScale;
		public static float BobEffectGainFactor => Match3GlobalEnvironment.Instance.Config.BobEffectGainFactor;

		/// <summary>
		/// Swap budget that IsCornerstoneEasyToDrop passes to CheckCornerstoneWayFrom: a path may
		/// leave the fall direction at most once.
		/// </summary>
		private const int MaxSwapForEasyCornerstoneDrop = 1;

		/// <summary>
		/// Prefixes of the teleport extra tokens. "invisible teleport to " does not start with
		/// "teleport to ", so StartsWith on the visible marker alone tells the two apart.
		/// </summary>
		private const string TeleportMarker = "teleport to ";
		private const string InvisibleTeleportMarker = "invisible teleport to ";

		/// <summary>
		/// Lazy cache of GetTypesOfItems. It stores the deferred iterator itself, not a list, so
		/// each enumeration of TypesOfItems reruns GetExtraSpawn over the board as it is at that
		/// moment.
		/// </summary>
		private IEnumerable<string> typesOfItems;
		protected int version;

		/// <summary>
		/// SpawnMoreStones and StashedCornerstones are added on top of the cornerstones counted on
		/// the board in NumCornerstones.
		/// </summary>
		public int SpawnMoreStones;
		public int StonesBoardLimit;
		public bool haveModifiedFallDirection;
		public int StashedCornerstones;

		private IEnumerable<string> TypesOfItems
		{
			get
			{
				return typesOfItems ?? (typesOfItems = GetTypesOfItems());
			}
		}

		/// <summary>
		/// Indexed [x, y], with x from 0 to Width-1 and y from 0 to Height-1. A null entry is a
		/// hole in the board. UpdateBoardSize replaces the whole array, and the constructor creates
		/// it.
		/// </summary>
		public Cell[,] Cells { get; private set; }
		/// <summary>
		/// True as soon as any area is present, whether it came from a Rows/Columns header or from
		/// an "Area:" extra line.
		/// </summary>
		public bool IsLongboard => LongboardAreas.Count > 0;

		public readonly List<LongboardArea> LongboardAreas = new List<LongboardArea>();

		/// <summary>
		/// Returns the view offset that brings an area's A corner to the origin, in pixels.
		/// </summary>
		public Vector2 GetLongboardAreaOffset(int areaIndex)
		{
			if (LongboardAreas.Count == 0)
			{
				return Vector2.Zero;
			}

			// The index is clamped, so the -1 that Load stores in CurrentLongboardAreaIndex maps
			// to area 0 and an index past the end maps to the last area.
			var area = LongboardAreas[areaIndex.Clamp(0, LongboardAreas.Count - 1)];
			// Example: an area whose A corner is (0, 9) gives (0, 9) × (-85, -85) = (0, -765).
			return (Vector2)area.Rect.A * -CellSize;
		}

		/// <summary>
		/// Load resets this to -1 before reading a board.
		/// </summary>
		public int CurrentLongboardAreaIndex;
		public float LongboardTransitionFactor;

		/// <summary>
		/// Packs the area index and the transition progress into one number. Setting 2.25 stores
		/// index 2 and factor 0.25, and the getter returns 2 + 0.25.
		/// </summary>
		public float LongboardPositionFactor
		{
			get { return CurrentLongboardAreaIndex + LongboardTransitionFactor; }
			set
			{
				CurrentLongboardAreaIndex = value.Floor();
				LongboardTransitionFactor = value - CurrentLongboardAreaIndex;
			}
		}

		public List<HiddenObject> HiddenObjects = new List<HiddenObject>();

		public int Width { get; protected set; }
		public int Height { get; protected set; }

		/// <summary>
		/// Allocates a grid of the default size in which every entry is null. Load later resizes it
		/// through UpdateBoardSize before any rows are read.
		/// </summary>
		public LogicBoard(int version)
		{
			this.version = version;
			Width = DefaultWidth;
			Height = DefaultHeight;
			Cells = new Cell[Width, Height];
		}

		public bool IsValidCell(IntVector2 c)
		{
			return IsValidCell(c.X, c.Y);
		}

		/// <summary>
		/// Stricter than CellExists: the cell must be inside the bounds, present, and not locked by
		/// the longboard.
		/// </summary>
		public bool IsValidCell(int x, int y)
		{
			return IsCellWithinBoard(x, y) && Cells[x, y] != null && !Cells[x, y].isLockedByLongboard;
		}

		public bool CellExists(IntVector2 c)
		{
			return CellExists(c.X, c.Y);
		}

		/// <summary>
		/// Bounds plus presence only, so cells locked by the longboard still count here.
		/// </summary>
		public bool CellExists(int x, int y)
		{
			return IsCellWithinBoard(x, y) && Cells[x, y] != null;
		}

		public bool IsLongboardExclusive(IntVector2 c)
		{
			return IsLongboardExclusive(c.X, c.Y);
		}

		/// <summary>
		/// True only for an existing cell that carries the isLongboardExclusive flag. Out-of-range
		/// and null entries give false.
		/// </summary>
		public bool IsLongboardExclusive(int x, int y)
		{
			return IsCellWithinBoard(x, y) && Cells[x, y] != null && Cells[x, y].isLongboardExclusive;
		}

		public bool IsCellWithinBoard(in IntVector2 c)
		{
			return IsCellWithinBoard(c.X, c.Y);
		}

		/// <summary>
		/// Pure bounds test; holes inside the rectangle still pass.
		/// </summary>
		public bool IsCellWithinBoard(int x, int y)
		{
			return x >= 0 && x < Width && y >= 0 && y < Height;
		}

		/// <summary>
		/// Converts a pixel position to cell coordinates by dividing by the cell size. For example,
		/// (200, 90) becomes (2.35, 1.06) before the cast to IntVector2.
		/// </summary>
		[Obsolete]
		public IntVector2 GetCellCoords(Vector2 p)
		{
			return (IntVector2)(p / CellSize);
		}

		[Obsolete]
		protected IntVector2 GetCellCoords(Item item)
		{
			return GetCellCoords(item.Position);
		}

		/// <summary>
		/// Linear search over the whole array, costing Width×Height comparisons. Returns
		/// InvalidCell when the cell is not on this board.
		/// </summary>
		[Obsolete("Use Cell.X and Cell.Y instead")]
		protected IntVector2 GetCellCoords(Cell cell)
		{
			for (int i = 0; i < Cells.GetLength(0); ++i) {
				for (int j = 0; j < Cells.GetLength(1); ++j) {
					if (cell == Cells[i, j]) {
						return new IntVector2(i, j);
					}
				}
			}
			return InvalidCell;
		}

		/// <summary>
		/// No bounds check: coordinates outside the array throw IndexOutOfRangeException, and a
		/// hole returns null.
		/// </summary>
		public Cell GetCell(IntVector2 v)
		{
			return Cells[v.X, v.Y];
		}

		/// <summary>
		/// Returns null both outside the bounds and for holes. It does not check the longboard
		/// lock.
		/// </summary>
		public Cell GetCellSafe(IntVector2 v)
		{
			if (!IsCellWithinBoard(v))
			{
				return null;
			}

			return Cells[v.X, v.Y];
		}

		public Cell GetCell(int x, int y)
		{
			return Cells[x, y];
		}

		public Cell GetCellSafe(int x, int y)
		{
			if (!IsCellWithinBoard(x, y)) {
				return null;
			}
			return Cells[x, y];
		}

		/// <summary>
		/// Returns false in the same two cases: outside the grid, or a hole.
		/// </summary>
		public bool TryGetCell(int x, int y, out Cell cell)
		{
			cell = GetCellSafe(x, y);
			return cell != null;
		}

		public bool TryGetCell(IntVector2 coordinate, out Cell cell)
		{
			cell = GetCellSafe(coordinate);
			return cell != null;
		}

		/// <summary>
		/// Pixel position of a cell's top-left corner: (2, 3) × 85 gives (170, 255).
		/// </summary>
		public Vector2 CellLeftTop(int x, int y)
		{
			return new Vector2(x, y) * CellSize;
		}

		public Vector2 CellLeftTop(IntVector2 pos)
		{
			return CellLeftTop(pos.X, pos.Y);
		}

		/// <summary>
		/// The half-cell shift gives the centre: (2, 3) gives (212.5, 297.5).
		/// </summary>
		public Vector2 CellCenter(int x, int y)
		{
			return new Vector2(x + 0.5f, y + 0.5f) * CellSize;
		}

		public Vector2 CellCenter(IntVector2 pos)
		{
			return CellCenter(pos.X, pos.Y);
		}

		/// <summary>
		/// Counts every non-null cell, including cells locked by the longboard.
		/// </summary>
		public int NumCells()
		{
			int num = 0;
			for (int i = 0; i < Width; ++i) {
				for (int j = 0; j < Height; ++j) {
					Cell cell = Cells[i, j];
					if (cell != null) {
						num++;
					}
				}
			}
			return num;
		}

		public bool HaveButter()
		{
			for (int i = 0; i < Width; ++i) {
				for (int j = 0; j < Height; ++j) {
					if (Cells[i, j] != null && Cells[i, j].hasButter) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Only plain Desert counts; DeepDesert cells are not included.
		/// </summary>
		public int NumDesertCells()
		{
			int num = 0;
			for (int i = 0; i < Width; ++i) {
				for (int j = 0; j < Height; ++j) {
					Cell cell = Cells[i, j];
					if (cell != null && cell.blocked == CellBlocker.Desert) {
						num++;
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Counts hidden objects not yet collected. With localOnLongboard, objects for which
		/// IsComplete(this, true) returns true are also left out.
		/// </summary>
		public int NumHiddenObjects(bool localOnLongboard = false)
		{
			int num = 0;
			foreach (var item in HiddenObjects) {
				if (!item.IsCollected && !(localOnLongboard && item.IsComplete(this, true))) {
					num++;
				}
			}
			return num;
		}

		/// <summary>
		/// A cell counts if it is an egg now or was one originally. With localOnLongboard, only
		/// longboard-exclusive cells are considered.
		/// </summary>
		public int NumGalantineEggs(bool localOnLongboard = false)
		{
			int num = 0;
			foreach (var c in EnumerateCells())
			{
				if (!localOnLongboard || c.isLongboardExclusive)
				{
					if (c.IsGalantineEgg || c.IsOriginallyGalantineEgg)
					{
						num++;
					}
				}
				
			}
			return num;
		}

		/// <summary>
		/// Returns how many cells still need butter: cells without butter that are not DeepDesert.
		/// The result is non-zero only while at least one cell already has butter. Example: 10
		/// cells, 2 with butter, 1 DeepDesert gives 7. With no buttered cell the result is 0.
		/// </summary>
		public int NumCellsToFillWithButter(bool localOnLongboard = false)
		{
			int fillableCells = 0;
			int cellsWithButter = 0;
			for (int i = 0; i < Width; ++i)
			{
				for (int j = 0; j < Height; ++j)
				{
					var cell = Cells[i, j];
					if (cell != null)
					{
						// Locked cells are skipped for both tallies, so butter that lies only in
						// locked cells makes the local result 0.
						if (localOnLongboard && cell.isLockedByLongboard)
						{
							continue;
						}
						if (cell.hasButter)
						{
							cellsWithButter++;
						}
						else if (cell.blocked != CellBlocker.DeepDesert)
						{
							fillableCells++;
						}
					}
				}
			}
			if (cellsWithButter > 0)
				return fillableCells;
			else
				return 0;
		}

		/// <summary>
		/// Counts distinct new-format waffle objects, not cells.
		/// </summary>
		public int NumWaffles()
		{
			return GetAllWaffles().Length;
		}

		/// <summary>
		/// Counts cornerstone items on cells that are not dying. The local filter here uses
		/// isLongboardExclusive, not the lock flag.
		/// </summary>
		public int CalcCountOfCornerstonesOnBoard(bool localOnLongboard = false)
		{
			int num = 0;
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];
					if (cell != null && cell.Item is Item item &&
						item.kind == ItemKind.ItemCornerstoneKind && !cell.IsDying)
					{
						if (localOnLongboard && !cell.isLongboardExclusive)
						{
							continue;
						}
						num++;
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Adds cornerstones on the board, stashed ones and ones still to spawn.
		/// </summary>
		public int NumCornerstones(bool localOnLongboard = false)
		{
			return CalcCountOfCornerstonesOnBoard(localOnLongboard) + StashedCornerstones + SpawnMoreStones;
		}

		/// <summary>
		/// The XOR lets IsSpawnInversed flip the computed answer. Cells[x, y] must exist:
		/// IsSpawnerHelper reads it directly before the null-tolerant check on the right runs.
		/// </summary>
		public bool IsSpawner(int x, int y)
		{
			return IsSpawnerHelper(x, y) ^ (Cells[x, y]?.IsSpawnInversed ?? false);
		}

		/// <summary>
		/// A cell counts as a spawner when nothing can feed it. It must not be a teleport
		/// destination, and no neighbour may drop into it.
		/// </summary>
		private bool IsSpawnerHelper(int x, int y)
		{
			if (Cells[x, y].teleportSource != InvalidCell) {
				return false;
			}
			var position = new IntVector2(x, y);
			var direction = Direction.Up;
			// Checks all four sides, starting Up and rotating clockwise. For each side, the
			// neighbour n on that side must not fall straight back into this cell. The two cells
			// beside n must not fall toward this cell and be able to slide diagonally into it.
			for (int c = 0; c < 4; c++) {
				var oppositeDir = DirectionHelpers.Inverse(direction);

				IntVector2 n = position + DirectionHelpers.ToIntVector(direction);
				if (TryGetCell(n, out Cell cell) && cell.FallDirection == oppositeDir) {
					return false;
				}

				var diagonalCW = n + DirectionHelpers.ToIntVector(DirectionHelpers.RotateCCW(direction));
				if (TryGetCell(diagonalCW, out Cell spawnerCandidateCW) &&
				    spawnerCandidateCW.FallDirection == oppositeDir &&
				    CanSlideRight(diagonalCW, false)) {
					return false;
				}

				var diagonalCCW = n + DirectionHelpers.ToIntVector(DirectionHelpers.RotateCW(direction));
				if (TryGetCell(diagonalCCW, out Cell spawnerCandidateCCW) &&
				    spawnerCandidateCCW.FallDirection == oppositeDir &&
					CanSlideLeft(diagonalCCW, false)) {
					return false;
				}
				direction = DirectionHelpers.RotateCW(direction);
			}

			return true;
		}

		/// <summary>
		/// Adds, for each cell with a MatchAroundExtra, the default target count of its mechanic
		/// type; ids unknown to MechanicTypesManager add 0. When hitsById is given, each id's total
		/// is added to whatever the dictionary already holds, so one dictionary can collect totals
		/// across calls. Example: two cells with id "X" and a target count of 3 return 6 and add 6
		/// to hitsById["X"].
		/// </summary>
		public virtual int NumMatchAroundsHits(bool localOnLongboard = false, Dictionary<string, int> hitsById = null)
		{
			int GetTargetCount(string id)
			{
				if (!MechanicTypesManager.Instance.
					TryGetAvailableMechanicTypeById(id, out var type))
				{
					return 0;
				}
				return type.GetDefaultTargetCount();
			}

			int count = 0;
			foreach (Cell cell in EnumerateCells())
			{
				// IsValidCell also rejects cells locked by the longboard, so only the active part
				// of a longboard is counted.
				if (localOnLongboard && !IsValidCell(cell.Coordinate)) continue;
				// TryGet finds a single extra, so a cell contributes at most one MatchAroundExtra.
				if (CellExtraFactory.TryGet(cell.Extras, out MatchAroundExtra extra))
				{
					int itemCount = GetTargetCount(extra.ExtraId);
					count += itemCount;
					if (hitsById != null)
					{
						hitsById[extra.ExtraId] = hitsById.GetValueOrDefault(extra.ExtraId) + itemCount;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Same accumulation as NumMatchAroundsHits, applied to HoodedQuadSlicesExtra.
		/// </summary>
		public virtual int NumHoodedQuadSlicesHits(bool localOnLongboard = false, Dictionary<string, int> hitsById = null)
		{
			int GetTargetCount(string id)
			{
				if (!MechanicTypesManager.Instance.
					TryGetAvailableMechanicTypeById(id, out var type))
				{
					return 0;
				}
				return type.GetDefaultTargetCount();
			}

			int count = 0;
			foreach (Cell cell in EnumerateCells())
			{
				if (localOnLongboard && !IsValidCell(cell.Coordinate)) continue;
				if (CellExtraFactory.TryGet(cell.Extras, out HoodedQuadSlicesExtra extra))
				{
					int itemCount = GetTargetCount(extra.ExtraId);
					count += itemCount;
					if (hitsById != null)
					{
						hitsById[extra.ExtraId] = hitsById.GetValueOrDefault(extra.ExtraId) + itemCount;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Same accumulation as NumMatchAroundsHits, applied to ColorQuadSlicesExtra.
		/// </summary>
		public virtual int NumColorQuadSlicesHits(bool localOnLongboard = false, Dictionary<string, int> hitsById = null)
		{
			int GetTargetCount(string id)
			{
				if (!MechanicTypesManager.Instance.
					TryGetAvailableMechanicTypeById(id, out var type))
				{
					return 0;
				}
				return type.GetDefaultTargetCount();
			}

			int count = 0;
			foreach (Cell cell in EnumerateCells())
			{
				if (localOnLongboard && !IsValidCell(cell.Coordinate)) continue;
				if (CellExtraFactory.TryGet(cell.Extras, out ColorQuadSlicesExtra extra))
				{
					int itemCount = GetTargetCount(extra.ExtraId);
					count += itemCount;
					if (hitsById != null)
					{
						hitsById[extra.ExtraId] = hitsById.GetValueOrDefault(extra.ExtraId) + itemCount;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Counts cover folds that have a From direction set but no To direction. Extras with both
		/// directions set, or with no From, are not counted.
		/// </summary>
		public virtual int NumCoverFolds(bool localOnLongboard)
		{
			var count = 0;
			foreach (Cell cell in EnumerateCells())
			{
				if (localOnLongboard && !IsValidCell(cell.Coordinate))
				{
					continue;
				}

				if (CellExtraFactory.TryGet<CoverFoldExtra>(cell.Extras, out var extra) && 
					extra.From != Direction.Undefined && 
					extra.To == Direction.Undefined)
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Lazy and column-major: x is the outer loop and y the inner. Holes are skipped, and the
		/// grid is read as it is during enumeration.
		/// </summary>
		public IEnumerable<Cell> EnumerateCells()
		{
			for (int i = 0; i < Width; ++i) {
				for (int j = 0; j < Height; ++j) {
					if (Cells[i, j] != null) {
						yield return Cells[i, j];
					}
				}
			}
		}

		public IEnumerable<Item> EnumerateItems()
		{
			for (int i = 0; i < Width; ++i) {
				for (int j = 0; j < Height; ++j) {
					var item = Cells[i, j]?.Item;
					if (item != null) {
						yield return item;
					}
				}
			}
		}

		/// <summary>
		/// The reader is disposed when Load returns or throws.
		/// </summary>
		public void LoadFromString(string str, bool createAfterLoad = true)
		{
			using (var input = new StringReader(str)) {
				Load(input, createAfterLoad);
			}
		}

		public virtual string SaveToString()
		{
			var output = new StringBuilder();
			using (var writer = new StringWriter(output)) {
				Save(writer);
			}
			return output.ToString();
		}

		/// <summary>
		/// A null first line (empty input) throws Lime.Exception, as does a first line that starts
		/// with neither a space (grid border) nor '(' (header).
		/// </summary>
		public void Load(TextReader reader, bool createAfterLoad = true)
		{
			CurrentLongboardAreaIndex = -1;
			LongboardAreas.Clear();
			int row = 0;
			string str = reader.ReadLine();
			if (str == null || (str[0] != ' ' && str[0] != '(')) {
				throw new Exception("Invalid board format, line: [{0}]", str);
			}

			// Parses a header such as "(Size 9x18, Rows 0-8, Rows 9-17)" one parameter at a time,
			// each cut at the next ',' or ')'. "Size" must come first, because Rows and Columns
			// rectangles use the Width and Height current at that point. "Rows 0-8" becomes a
			// rectangle from (0, 0) to (Width, 9), with the far edge exclusive.
			if (str[0] == '(') {
				str = str.Substring(1);
				while (str.IndexOf(')') >= 0) {
					int end = str.IndexOfAny(new[] { ',', ')' });
					string param = str.Substring(0, end);
					ParseLongboardParameter(param, out LongboardParameter paramType, out int a, out int b);
					switch (paramType) {
						case LongboardParameter.Size:
							UpdateBoardSize(a, b);
							break;
						case LongboardParameter.Rows:
							LongboardAreas.Add(new LongboardArea(new IntRectangle(0, a, Width, b + 1)));
							break;
						case LongboardParameter.Columns:
							LongboardAreas.Add(new LongboardArea(new IntRectangle(a, 0, b + 1, Height)));
							break;
					}
					// After the closing ')' the remainder is empty, so the loop ends.
					str = str.Substring(end + 1).Trim();
				}
				// Reads the top border line. The row loop below starts with another ReadLine, so
				// in both branches the border has already been consumed when rows begin.
				str = reader.ReadLine();
			} else {
				UpdateBoardSize(DefaultWidth, DefaultHeight);
			}

			// Clears state from any previously loaded level before the new rows and extras are
			// applied.
			ClearMechanics();
			ClearSpawnAreas();
			HiddenObjects.Clear();
			// Rows start with '|'. A line starting with a space is the bottom border: the line
			// after it is read and becomes the first extra line. Rows beyond Height and other
			// lines are ignored.
			for (str = reader.ReadLine(); str != null; str = reader.ReadLine()) {
				if (str[0] == ' ') {
					str = reader.ReadLine();
					break;
				}
				if (str[0] == '|' && row < Height) {
					int j = 0;
					int k = 1;
					// Takes one cell character per column until the closing '|' or Width is
					// reached. Columns not present in the line stay null.
					while (j < Width && k < str.Length && str[k] != '|') {
						Cells[j, row] = BoardLoader.CellFromCharacter(str[k], j, row);
						j++;
						k++;
					}
					// Skips the gap to an optional second grid. Example "|ab|  |vv|": the first
					// grid ends at index 3, the loop stops at the '|' at index 6, and "vv" are
					// applied to the same row's cells as an extra layer; Save writes fall
					// directions there.
					while (++k < str.Length && Char.IsWhiteSpace(str[k])) {
					}
					if (k < str.Length) {
						if (str[k] == '|') {
							k++;
							j = 0;
							while (j < Width && k < str.Length && str[k] != '|') {
								BoardLoader.ApplyExtraLayerToCell(Cells[j, row], str[k]);
								j++;
								k++;
							}
						}
					}
					row++;
				}
			}

			// Every remaining line, starting with the one after the bottom border, goes to
			// ReadExtra. If the border never appeared, str is null and nothing is read.
			if (str != null) {
				var lines = new List<string>();
				do
				{
					lines.Add(str);
					str = reader.ReadLine();
				} while (str != null);

				ReadExtra(lines);
			}

			// Runs after the extras are read, because "Area:" lines, teleports and spawner
			// decorators come from there. Each flag is only ORed to true here, never cleared.
			foreach (var area in LongboardAreas)
			{
				int left = area.Rect.Left;
				int right = area.Rect.Right - 1;
				for (int y = area.Rect.Top; y < area.Rect.Bottom; y++)
				{
					for (int yo = -1; yo <= 1; yo++) {
						// An area is left-connected when some row has a cell in its left column
						// and a cell just outside it in the same row or one row above or below.
						// Right, top and bottom work the same way.
						area.IsLeftConnected = area.IsLeftConnected || GetCellSafe(left, y) != null && GetCellSafe(left - 1, y + yo) != null;
						area.IsRightConnected = area.IsRightConnected || GetCellSafe(right, y) != null && GetCellSafe(right + 1, y + yo) != null;
					}

					area.HasExtensionAtLeftSide = area.HasExtensionAtLeftSide || CheckTeleportForLongboard(left, y, Direction.Left) || CheckSpawnerDecoratorForLongboard(left, y);
					area.HasExtensionAtRightSide = area.HasExtensionAtRightSide || CheckTeleportForLongboard(right, y, Direction.Right) || CheckSpawnerDecoratorForLongboard(right, y);
				}

				int top = area.Rect.Top;
				int bottom = area.Rect.Bottom - 1;
				for (int x = area.Rect.Left; x < area.Rect.Right; x++)
				{
					for (int xo = -1; xo <= 1; xo++) {
						area.IsTopConnected = area.IsTopConnected || GetCellSafe(x, top) != null && GetCellSafe(x + xo, top - 1) != null;
						area.IsBottomConnected = area.IsBottomConnected || GetCellSafe(x, bottom) != null && GetCellSafe(x + xo, bottom + 1) != null;
					}

					area.HasExtensionAtTopSide = area.HasExtensionAtTopSide || CheckTeleportForLongboard(x, top, Direction.Up) || CheckSpawnerDecoratorForLongboard(x, top);
					area.HasExtensionAtBottomSide = area.HasExtensionAtBottomSide || CheckTeleportForLongboard(x, bottom, Direction.Down) || CheckSpawnerDecoratorForLongboard(x, bottom);
				}
			}

			// Runs last, so subclasses see cells, extras and areas fully loaded.
			if (createAfterLoad) {
				OnCreate();
			}
		}
		
		/// <summary>
		/// Whether cell with coordinates [x;y] has spawner decorator which leads to additional area outside [x;y]
		/// </summary>
		/// <returns>true if cell [x;y] exists and have spawner decorator which leads to additional area outside [x;y]</returns>
		private bool CheckSpawnerDecoratorForLongboard(int x, int y)
		{
			return TryGetCell(x, y, out var cell) &&
			       CellExtraFactory.TryGet(cell.Extras, out SpawnerDecoratorExtra spawnerDecoratorExtra) &&
			       !string.IsNullOrEmpty(spawnerDecoratorExtra.DecoratorKind);
		}

		/// <summary>
		/// Whether cell with coordinates [x;y] has teleport(s) which lead to additional area outside [x;y]
		/// </summary>
		/// <returns>true if cell [x;y] exists and have teleport(s) which lead to additional area outside [x;y]</returns>
		private bool CheckTeleportForLongboard(int x, int y, Direction side)
		{
			// Only sides along the cell's fall axis can count. On the side the cell falls toward,
			// an outgoing teleport counts; on the opposite side, an incoming one counts. A cell
			// falling Down on an area's bottom edge counts when teleportTarget is set.
			Cell cell = GetCellSafe(x, y);
			if (cell != null)
			{
				var checkOutputAnchor = side == cell.FallDirection;
				var checkInputAnchor = side == cell.FallDirection.Inverse();
				return (checkOutputAnchor && (cell.teleportTarget != InvalidCell)) ||
				       (checkInputAnchor && (cell.teleportSource != InvalidCell));
			}

			return false;
		}

		/// <summary>
		/// Each line is tried against JsonExtra, simple extra tokens, HiddenObject, Waffle and
		/// Area, in that order. The first form that accepts the line wins, and lines matching none
		/// are ignored.
		/// </summary>
		private void ReadExtra(List<string> lines)
		{
			for (int i = 0; i < lines.Count; i++)
			{
				var line = lines[i];

				if (line.StartsWith("JsonExtra:"))
				{
					var removeEmptyMapChildren = CellExtraManager.TryExtractJsonFromLines(lines, i, out var newIndex, out var jsonString);
					// A JsonExtra block that cannot be extracted stops the whole load with a
					// FormatException.
					if (!removeEmptyMapChildren)
					{
						throw new FormatException("Wrong 'JsonExtra' format");
					}

					// A block may span several lines; setting i to newIndex - 1 lets the loop's
					// i++ resume at newIndex.
					i = newIndex - 1;

					if (CellExtraManager.TryParseJsonExtra(jsonString, out var cellExtrasDatas))
					{
						// Validation may move extras to neighbouring positions. Positions with no
						// cell are dropped by TryGetCell, and existing extras are appended to, not
						// replaced.
						ValidateCellExtrasData(cellExtrasDatas, out var fixedExtrasDatas);
						foreach (var (position, cellExtrasData) in fixedExtrasDatas)
						{
							if (TryGetCell(position, out var cell))
							{
								cell.Extras.AddRange(cellExtrasData.Extras);
							}
						}
					}
				}

				else if (CellExtraManager.TryParseExtra(line, out IntVector2 position, out string extra))
				{
					SetExtraSpawn(position.X, position.Y, extra);
				}
				else if (line.StartsWith("HiddenObject:"))
				{
					string kind = null;
					// Expected "HiddenObject: x y w h rotation [kind]", split on single spaces,
					// where parts[0] is the tag. Example "HiddenObject: 2 3 2 1 0 crown" gives
					// position (2,3), size (2,1), rotation 0 and kind "crown". Any other part
					// count throws, and int.Parse throws on non-numbers.
					var parts = line.Split(' ');
					if (parts.Length == 7) {
						kind = parts[6];
					} else if (parts.Length != 6) {
						throw new InvalidDataException("Wrong HiddenObject format");
					}
					HiddenObjects.Add(new HiddenObject(
							new IntVector2(int.Parse(parts[1]), int.Parse(parts[2])),
							new IntVector2(int.Parse(parts[3]), int.Parse(parts[4])),
							(HiddenObject.HORotation)int.Parse(parts[5]),
							kind));
				}
				else if (line.StartsWith("Waffle: "))
				{
					// The index 8 is the length of "Waffle: ".
					WaffleHelper.DecodeWaffle(line.Substring(8), this);
				}
				else if (line.StartsWith("Area: "))
				{
					// "Area: from 0x9 to 9x18" splits into from, 0x9, to, 9x18. Lines that fail
					// the shape or coordinate checks are skipped without an error.
					var parts = line.Substring(6).Split(null as char[], 4, StringSplitOptions.RemoveEmptyEntries); // explicitly remove empty entries to support "a, b" format - there is no a+ in default compact format
					var startPosition = new IntVector2();
					var endPosition = new IntVector2();
					if (parts.Length == 4 && parts[0] == "from" && parts[2] == "to" && Toolbox.TryParseCoordinates(parts[1], ref startPosition) && Toolbox.TryParseCoordinates(parts[3], ref endPosition))
					{
						LongboardAreas.Add(new LongboardArea(new IntRectangle(startPosition, endPosition)));
					}
				}
			}
		}

		/// <summary>
		/// Works on a clone, so the parsed data is not changed. Returns every position that
		/// received extras, starting with the original one.
		/// </summary>
		private void ValidateCellExtrasData(CellExtrasData cellExtrasData, out Dictionary<IntVector2, CellExtrasData> fixedExtrasDatas)
		{
			var cloned = Cloner.Clone(cellExtrasData);
			var position = cloned.Position;
			var extras = cloned.Extras;

			fixedExtrasDatas = new Dictionary<IntVector2, CellExtrasData>
			{
				{ position, cloned },
			};

			// A crawler without a crawler area is dropped.
			if (CellExtraFactory.Contains<CrawlerExtra>(extras) &&
			    !CellExtraFactory.Contains<CrawlerAreaExtra>(extras))
			{
				CellExtraFactory.RemoveAll<CrawlerExtra>(extras);
			}

			// Caps the walker target level at the number of walker paths on the cell: level 5 with
			// 3 paths becomes 3. The replacement keeps the same order.
			if (CellExtraFactory.TryGet<WalkerTargetExtra>(extras, out var targetExtra))
			{
				var validLevel = Math.Min(targetExtra.Level, CellExtraFactory.CountOf<WalkerPathExtra>(extras));
				extras.Remove(targetExtra);
				extras.Add(
					new WalkerTargetExtra(validLevel, targetExtra.Order)
				);
			}
			
			// Each intercellular extra (such as a wall) stays where it is if its own cell is valid
			// and it is already normalized, or if only its own cell is valid. Otherwise it is
			// moved to the neighbour it points at, with its anchor inverted. Example: a
			// Right-anchored extra on (2,4) that is not normalized, with (3,4) valid, moves to
			// (3,4) anchored Left.
			if (CellExtraFactory.TryGetAll<IntercellularExtra>(extras, out var intercellularExtras))
			{
				foreach (var intercellularExtra in intercellularExtras)
				{
					var firstPositionIsValid = IsValidCell(position);
					
					if (firstPositionIsValid && intercellularExtra.IsNormalized)
					{
						continue;
					}

					var secondPosition = position + intercellularExtra.Anchor.ToIntVector();
					var secondPositionIsValid = IsValidCell(secondPosition);
					
					if (!secondPositionIsValid && firstPositionIsValid)
					{
						continue;
					}
                    
					extras.Remove(intercellularExtra);
                    
					intercellularExtra.Anchor = intercellularExtra.Anchor.Inverse();

					// Several moved extras that land on one neighbour share one entry.
					if (fixedExtrasDatas.TryGetValue(secondPosition, out var secondCellExtrasData))
					{
						secondCellExtrasData.Extras.Add(intercellularExtra);
					}
					else
					{
						fixedExtrasDatas.Add(secondPosition, new CellExtrasData(secondPosition,
							new List<ICellExtraData> { intercellularExtra }));
					}
				}
			}
		}

		/// <summary>
		/// Strips the known prefix and splits at the first 'x', '-' or ';': "Rows 9-17" gives a =
		/// 9, b = 17 and "Size 9x18" gives 9 and 18. Because '-' is a separator, neither number can
		/// be negative. No prefix is a prefix of another, so the loop order does not matter. An
		/// unknown parameter throws.
		/// </summary>
		private void ParseLongboardParameter(string param, out LongboardParameter paramType, out int a, out int b)
		{
			var paramsMap = new Dictionary<LongboardParameter, string> {
				{ LongboardParameter.Size, "Size" },
				{ LongboardParameter.Rows, "Rows" },
				{ LongboardParameter.Columns, "Columns" }
			};
			foreach (var type in paramsMap.Keys) {
				if (param.StartsWith(paramsMap[type])) {
					paramType = type;
					param = param.Substring(paramsMap[type].Length).Trim();
					int i = param.IndexOfAny(new[] { 'x', '-', ';' });
					a = int.Parse(param.Substring(0, i));
					param = param.Substring(i + 1);
					b = int.Parse(param);
					return;
				}
			}
			throw new Exception("Unknown longboard parameter: " + param);
		}

		/// <summary>
		/// Never shrinks below the default size: "Size 5x20" on a 9×9 default gives 9×20. The new
		/// array is all null, so anything loaded earlier is discarded; Load calls this before
		/// reading rows.
		/// </summary>
		protected virtual void UpdateBoardSize(int newWidth, int newHeight)
		{
			Width = Math.Max(newWidth, DefaultWidth);
			Height = Math.Max(newHeight, DefaultHeight);
			Cells = new Cell[Width, Height];
		}

		/// <summary>
		/// Runs OnCreate for callers that loaded with createAfterLoad set to false.
		/// </summary>
		public void Create()
		{
			OnCreate();
		}

		protected virtual void OnCreate()
		{
		}

		/// <summary>
		/// Strips can be written in the compact header only when every area is a full-width strip
		/// DefaultHeight rows tall (Rows) or a full-height strip DefaultWidth columns wide
		/// (Columns), and the areas' left and top never decrease. With both layouts possible, Rows
		/// wins.
		/// </summary>
		private void Save(TextWriter writer)
		{
			// Find out whether this is a "Rows" or "Columns" Longboard
			bool followsRows = true;
			bool followsColumns = true;
			for (int i = 0; i < LongboardAreas.Count; i++)
			{
				var layout = LongboardAreas[i];
				if (layout.Rect.Left != 0 || layout.Rect.Right != Width || layout.Rect.Height != DefaultHeight)
					followsRows = false;
				if (layout.Rect.Top != 0 || layout.Rect.Bottom != Height || layout.Rect.Width != DefaultWidth)
					followsColumns = false;

				var prev = i > 0 ? LongboardAreas[i - 1] : null;
				if (prev != null)
				{
					if (prev.Rect.Left > layout.Rect.Left || prev.Rect.Top > layout.Rect.Top)
					{
						followsRows = false;
						followsColumns = false;
					}
				}
			}
			bool isLongboard = followsRows || followsColumns;

			// A header is written only for a non-default size. Example: 9×18 with areas
			// (0,0)-(9,9) and (0,9)-(9,18) and default height 9 writes "(Size 9x18, Rows 0-8, Rows
			// 9-17)", which Load turns back into the same rectangles. On a default-size board,
			// areas fall through to "Area:" lines.
			if (Width != DefaultWidth || Height != DefaultHeight) {
				var parts = new List<string>();
				parts.Add(String.Format("Size {0}x{1}", Width, Height));
				if (isLongboard) {
					foreach (var l in LongboardAreas) {
						if (followsRows) {
							parts.Add(String.Format("Rows {0}-{1}", l.Rect.Top, l.Rect.Bottom - 1));
						} else {
							parts.Add(String.Format("Columns {0}-{1}", l.Rect.Left, l.Rect.Right - 1));
						}
					}
				}
				writer.WriteLine("(" + string.Join(", ", parts) + ")");
			} else {
				isLongboard = false;
			}

			// The fall-direction grid is written only when some cell does not fall Down. The
			// border is widened to cover both grids; Load only looks at its first character.
			bool extendedFormat = HasModifiedFallDirection();
			string border = " " + new String('-', Width) + " ";
			if (extendedFormat) {
				border = border + "   " + new String('-', Width) + " ";
			}
			writer.WriteLine(border);
			for (int i = 0; i < Height; i++) {
				var line = new StringBuilder();
				line.Append('|');
				for (int j = 0; j < Width; j++) {
					line.Append(BoardLoader.CharacterFromCell(Cells[j, i]));
				}
				line.Append('|');
				if (extendedFormat) {
					line.Append("  |");
					for (int j = 0; j < Width; j++) {
						line.Append(BoardLoader.FallDirectionFromCell(Cells[j, i]));
					}
					line.Append('|');
				} 
				writer.WriteLine(line);
			}
			writer.WriteLine(border);

			// Areas not written in the header are written here as "Area:" lines, in a form
			// ReadExtra accepts.
			if (!isLongboard) {
				foreach (var l in LongboardAreas) {
					var a = l.Rect.A;
					var b = l.Rect.B;
					writer.WriteLine("Area: from {0}x{1} to {2}x{3}", a.X, a.Y, b.X, b.Y);
				}
			}

			// Column-major, like the loader's extras. For each cell, a JSON extras line comes
			// first, then one line per simple token from GetExtraSpawn.
			for (int i = 0; i < Width; ++i) {
				for (int j = 0; j < Height; ++j) {
					IntVector2 position = new IntVector2(i, j);
					var cell = GetCellSafe(i, j);
					if (cell != null && cell.Extras.Count > 0)
					{
						// A default SpawnerExtra is removed from the live cell, not from a copy,
						// so saving also removes it from the board in memory.
						if (CellExtraFactory.TryGet<SpawnerExtra>(cell.Extras, out var spawnerExtra) && SpawnerExtra.IsDefault(spawnerExtra))
						{
							CellExtraFactory.RemoveAll<SpawnerExtra>(cell.Extras);
						}
						
						var line = CellExtraManager.FormatJsonExtra(position, cell.Extras);
						if (!string.IsNullOrWhiteSpace(line))
						{
							writer.WriteLine(line);
						}
					}
					
					foreach (var extra in GetExtraSpawn(i, j)) {
						if (!string.IsNullOrEmpty(extra)) {
							writer.WriteLine(CellExtraManager.FormatExtra(position, extra));
						}
					}
				}
			}

			// Writes the 6- or 7-part form that ReadExtra expects. The kind is added only when it
			// is not blank.
			foreach (var ho in HiddenObjects) {
				string line = String.Format("HiddenObject: {0} {1} {2} {3} {4}", ho.Position.X, ho.Position.Y, ho.Size.X, ho.Size.Y, (int)ho.Rotation);
				if (!string.IsNullOrWhiteSpace(ho.Kind)) {
					line += " " + ho.Kind;
				}
				writer.WriteLine(line);
			}
			// Waffles come last and cover only the new format; old-format waffles are written as
			// "waffle n/m" tokens by GetExtraSpawn.
			foreach (var waffle in GetAllWaffles()) {
				writer.WriteLine("Waffle: " + WaffleHelper.EncodeWaffle(waffle, this));
			}
		}

		/// <summary>
		/// The HashSet collapses a Waffle object shared by many cells into one entry. The array
		/// order follows the set, not the board.
		/// </summary>
		protected Waffle[] GetAllWaffles()
		{
			var waffles = new HashSet<Waffle>();
			for (int x = 0; x < Width; ++x) {
				for (int y = 0; y < Height; ++y) {
					var cell = Cells[x, y];
					if (cell != null && cell.waffle != null && !cell.waffle.UsesOldFormat) {
						waffles.Add(cell.waffle);
					}
				}
			}
			return waffles.ToArray();
		}

		/// <summary>
		/// A border exists when exactly one side is a waffle cell. When both are, old-format
		/// waffles count as null, so two old-format cells have no border, while an old-format and a
		/// new-format cell do. Past the early returns, both cells are non-null.
		/// </summary>
		protected bool IsWaffleBorder(Cell a, Cell b)
		{
			bool aS = a != null && a.IsWaffle;
			bool bS = b != null && b.IsWaffle;
			if (!aS && !bS) {
				return false;
			}
			if (aS != bS) {
				return true;
			}
			var aW = a.waffle != null && !a.waffle.UsesOldFormat ? a.waffle : null;
			var bW = b.waffle != null && !b.waffle.UsesOldFormat ? b.waffle : null;
			return aW != bW;
		}

		/// <summary>
		/// Produces the simple extra tokens that SetExtraSpawn reads back. The strings on both
		/// sides must match exactly for a save and load to round-trip. Order matters for dependent
		/// tokens: a turn limit is yielded before "color blocker", which copies it.
		/// </summary>
		protected IEnumerable<string> GetExtraSpawn(int x, int y)
		{
			var cell = Cells[x, y];
			if (cell == null) {
				yield break;
			}
			if (cell.blocked == CellBlocker.Desert) {
				yield return "desert";
			}
			if (cell.blocked == CellBlocker.DeepDesert) {
				yield return "deep desert";
			}
			if (cell.Item != null && cell.Item.turnLimit > 0) {
				yield return cell.Item.iceBomb ? String.Format("{0} turns ice bomb", cell.Item.turnLimit) : String.Format("{0} turns limit", cell.Item.turnLimit);
			}
			// A teleport is written only from its source cell, and only when the target points
			// back to it, so one-sided links are not saved.
			if (cell.teleportTarget != InvalidCell) {
				var targetPosition = cell.teleportTarget;
				if (CellExists(targetPosition) && GetCell(targetPosition).teleportSource == new IntVector2(x, y)) {
					yield return (cell.isTargetTeleportVisible ? TeleportMarker : InvisibleTeleportMarker) +
						String.Format("{0}x{1}", targetPosition.X, targetPosition.Y);
				}
			}
			if (cell.Item != null && cell.Item.kind == ItemKind.HorizontalBomb) {
				yield return "horizontal bomb";
			}
			if (cell.Item != null && cell.Item.kind == ItemKind.VerticalBomb) {
				yield return "vertical bomb";
			}
			if (cell.Item != null && cell.Item.kind == ItemKind.AreaBomb) {
				yield return "area bomb";
			}
			if (cell.Item != null && cell.Item.kind == ItemKind.Kite) {
				yield return "kite";
			}
			if (cell.Item != null && cell.Item.modifier == ModType.MysteryBag) {
				yield return "mystery bag";
			}
			if (cell.Item != null && cell.Item.kind == ItemKind.ItemBlockerBombKind) {
				yield return "color blocker";
			}
			if (cell.blocked == CellBlocker.IceCube1) {
				yield return "ice lv1";
			}
			if (cell.blocked == CellBlocker.IceCube2) {
				yield return "ice lv2";
			}
			if (cell.blocked == CellBlocker.IceCube3) {
				yield return "ice lv3";
			}

			// A galantine token is written when the current or the original level matches, so a
			// cell can yield two. Each token sets both fields in SetExtraSpawn, so the last one
			// read decides both.
			if (cell.blocked == CellBlocker.Galantine1 || cell.originallyBlocked == CellBlocker.Galantine1) {
				yield return "galantine lv1";
			}
			if (cell.blocked == CellBlocker.Galantine2 || cell.originallyBlocked == CellBlocker.Galantine2) {
				yield return "galantine lv2";
			}
			if (cell.blocked == CellBlocker.Galantine3 || cell.originallyBlocked == CellBlocker.Galantine3) {
				yield return "galantine lv3";
			}
			if (cell.blocked == CellBlocker.Galantine4 || cell.originallyBlocked == CellBlocker.Galantine4) {
				yield return "galantine lv4";
			}
			if (cell.blocked == CellBlocker.Galantine5 || cell.originallyBlocked == CellBlocker.Galantine5) {
				yield return "galantine lv5";
			}
			if (cell.blocked == CellBlocker.Galantine1Egg || cell.originallyBlocked == CellBlocker.Galantine1Egg) {
				yield return "galantine egg lv1";
			}
			if (cell.blocked == CellBlocker.Galantine2Egg || cell.originallyBlocked == CellBlocker.Galantine2Egg) {
				yield return "galantine egg lv2";
			}
			if (cell.blocked == CellBlocker.Galantine3Egg || cell.originallyBlocked == CellBlocker.Galantine3Egg) {
				yield return "galantine egg lv3";
			}
			if (cell.blocked == CellBlocker.Galantine4Egg || cell.originallyBlocked == CellBlocker.Galantine4Egg) {
				yield return "galantine egg lv4";
			}
			if (cell.blocked == CellBlocker.Galantine5Egg || cell.originallyBlocked == CellBlocker.Galantine5Egg) {
				yield return "galantine egg lv5";
			}

			// 2 is written as the full tornado and 1 as the crack; SetExtraSpawn maps them back
			// the same way.
			if (cell.blockedByTornado == 2) {
				yield return "Tornado";
			}
			if (cell.blockedByTornado == 1) {
				yield return "Tornado Crack";
			}
			if (cell.IsSpawnInversed) {
				yield return "Spawn Inversed";
			}
			if (cell.IsCornerstoneTargetInversed) {
				yield return "Cornerstone Target Inversed";
			}
			if (cell.hasButter) {
				yield return "Butter";
			}
			if (cell.waffle == null || cell.waffle.UsesOldFormat) {
				if (cell.originallyBlocked == CellBlocker.Waffle2) {
					switch (cell.blocked) {
					case CellBlocker.WaffleEmpty:
						yield return "waffle 0/2";
						break;
					case CellBlocker.Waffle1:
						yield return "waffle 1/2";
						break;
					case CellBlocker.Waffle2:
						yield return "waffle 2/2";
						break;
					}
				}
				if (cell.originallyBlocked == CellBlocker.Waffle3) {
					switch (cell.blocked) {
					case CellBlocker.WaffleEmpty:
						yield return "waffle 0/3";
						break;
					case CellBlocker.Waffle1:
						yield return "waffle 1/3";
						break;
					case CellBlocker.Waffle2:
						yield return "waffle 2/3";
						break;
					case CellBlocker.Waffle3:
						yield return "waffle 3/3";
						break;
					}
				}
			}
			if (cell.Item != null && cell.Item.kind == ItemKind.ItemRandom1) {
				yield return "random1";
			}
			if (cell.Item != null && cell.Item.kind == ItemKind.ItemRandom2) {
				yield return "random2";
			}
			if (cell.Item != null && cell.Item.kind == ItemKind.ItemRandom3) {
				yield return "random3";
			}
			if (cell.Item != null && cell.Item.kind == ItemKind.ItemRandom4) {
				yield return "random4";
			}
			if (cell.Item != null && cell.Item.kind == ItemKind.ItemRandom5) {
				yield return "random5";
			}
			if (cell.Item != null && cell.Item.kind == ItemKind.ItemRandom6) {
				yield return "random6";
			}
			// A negative LockColor writes a plain "lock", which loads back as -1.
			if (cell.blocked == CellBlocker.Lock) {
				yield return cell.LockColor >= 0 ? String.Format("lock (color {0})", cell.LockColor) : "lock";
			}
			if (cell.Item != null && cell.Item.HaveKey) {
				yield return "key";
			}
		}

		/// <summary>
		/// Applies one token to an existing cell. Missing cells and unknown tokens are ignored.
		/// </summary>
		protected void SetExtraSpawn(int x, int y, string type)
		{
			if (!CellExists(x, y)) {
				return;
			}
			var cell = Cells[x, y];
			if (type == "galantine lv1") {
				cell.blocked = CellBlocker.Galantine1;
				cell.originallyBlocked = cell.blocked;
			} else if (type == "galantine lv2") {
				cell.blocked = CellBlocker.Galantine2;
				cell.originallyBlocked = cell.blocked;
			} else if (type == "galantine lv3") {
				cell.blocked = CellBlocker.Galantine3;
				cell.originallyBlocked = cell.blocked;
			} else if (type == "galantine lv4") {
				cell.blocked = CellBlocker.Galantine4;
				cell.originallyBlocked = cell.blocked;
			} else if (type == "galantine lv5") {
				cell.blocked = CellBlocker.Galantine5;
				cell.originallyBlocked = cell.blocked;
			} else if (type == "galantine egg lv1") {
				cell.blocked = CellBlocker.Galantine1Egg;
				cell.originallyBlocked = cell.blocked;
			} else if (type == "galantine egg lv2") {
				cell.blocked = CellBlocker.Galantine2Egg;
				cell.originallyBlocked = cell.blocked;
			} else if (type == "galantine egg lv3") {
				cell.blocked = CellBlocker.Galantine3Egg;
				cell.originallyBlocked = cell.blocked;
			} else if (type == "galantine egg lv4") {
				cell.blocked = CellBlocker.Galantine4Egg;
				cell.originallyBlocked = cell.blocked;
			} else if (type == "galantine egg lv5") {
				cell.blocked = CellBlocker.Galantine5Egg;
				cell.originallyBlocked = cell.blocked;
			} else if (type == "desert") {
				cell.blocked = CellBlocker.Desert;
			} else if (type == "deep desert") {
				cell.blocked = CellBlocker.DeepDesert;
				cell.Item = null;
			} else if (type.Length > 12 && type.Substring(type.Length - 12, 12) == " turns limit") {
				var t = type.Substring(0, type.Length - 12);
				int n;
				if (int.TryParse(t, out n) && cell.Item != null) {
					cell.Item.turnLimit = n;
					cell.Item.turnsLeft = n;
					cell.Item.iceBomb = false;
				}
			} else if (type.Length > 15 && type.Substring(type.Length - 15, 15) == " turns ice bomb") {
				var t = type.Substring(0, type.Length - 15);
				int n;
				if (int.TryParse(t, out n) && cell.Item != null) {
					cell.Item.turnLimit = n;
					cell.Item.turnsLeft = n;
					cell.Item.iceBomb = true;
				}
			} else if (type.StartsWith(TeleportMarker) || type.StartsWith(InvisibleTeleportMarker)) {
				bool visible = type.StartsWith(TeleportMarker);
				int prefixLength = (visible ? TeleportMarker : InvisibleTeleportMarker).Length;
				var args = type.Substring(prefixLength).Split('x');
				int tx, ty;
				Cell cx;
				if (args.Length == 2 && int.TryParse(args[0], out tx) && int.TryParse(args[1], out ty) && TryGetCell(tx, ty, out cx)) {
					cell.teleportTarget = new IntVector2(tx, ty);
					cell.isTargetTeleportVisible = visible;
					cx.teleportSource = new IntVector2(x, y);
					cx.isSourceTeleportVisible = visible;
				}
			} else if (type == "horizontal bomb") {
				cell.Item = new Item() { kind = ItemKind.HorizontalBomb, predefined = true };
			} else if (type == "vertical bomb") {
				cell.Item = new Item() { kind = ItemKind.VerticalBomb, predefined = true };
			} else if (type == "area bomb") {
				cell.Item = new Item() { kind = ItemKind.AreaBomb, predefined = true };
			} else if (type == "color blocker") {
				// Wraps a regular item (kind >= 0), keeping its turn counters and remembering its
				// kind. Without such an item the token has no effect.
				if (cell.Item != null && cell.Item.kind >= 0) {
					var item = new Item() { kind = ItemKind.ItemBlockerBombKind, turnLimit = cell.Item.turnLimit, turnsLeft = cell.Item.turnsLeft, blockerBombBasisItemKind = cell.Item.kind };
					cell.Item = item;
					cell.Item.predefined = true;
				}
			} else if (type == "kite") {
				cell.Item = new Item() { kind = ItemKind.Kite, predefined = true };
			} else if (type == "mystery bag") {
				if (cell.Item != null && cell.Item.kind >= 0) {
					cell.Item.modifier = ModType.MysteryBag;
				}
			} else if (type == "ice lv1") {
				cell.blocked = CellBlocker.IceCube1;
			} else if (type == "ice lv2") {
				cell.blocked = CellBlocker.IceCube2;
			} else if (type == "ice lv3") {
				cell.blocked = CellBlocker.IceCube3;
			} else if (type == "Tornado Crack") {
				cell.blockedByTornado = 1;
			} else if (type == "Tornado") {
				cell.blockedByTornado = 2;
			} else if (type == "Spawn Inversed") {
				cell.IsSpawnInversed = true;
			} else if (type == "Cornerstone Target Inversed") {
				cell.IsCornerstoneTargetInversed = true;
			} else if (type == "Butter") {
				cell.hasButter = true;
			} else if (type == "waffle 0/2") {
				cell.originallyBlocked = CellBlocker.Waffle2;
				cell.blocked = CellBlocker.WaffleEmpty;
			} else if (type == "waffle 1/2") {
				cell.originallyBlocked = CellBlocker.Waffle2;
				cell.blocked = CellBlocker.Waffle1;
			} else if (type == "waffle 2/2") {
				cell.originallyBlocked = CellBlocker.Waffle2;
				cell.blocked = CellBlocker.Waffle2;
			} else if (type == "waffle 0/3") {
				cell.originallyBlocked = CellBlocker.Waffle3;
				cell.blocked = CellBlocker.WaffleEmpty;
			} else if (type == "waffle 1/3") {
				cell.originallyBlocked = CellBlocker.Waffle3;
				cell.blocked = CellBlocker.Waffle1;
			} else if (type == "waffle 2/3") {
				cell.originallyBlocked = CellBlocker.Waffle3;
				cell.blocked = CellBlocker.Waffle2;
			} else if (type == "waffle 3/3") {
				cell.originallyBlocked = CellBlocker.Waffle3;
				cell.blocked = CellBlocker.Waffle3;
			} else if (type == "lock") {
				cell.blocked = CellBlocker.Lock;
				cell.LockColor = -1;
			} else if (type.StartsWith("lock (color ")) {
				// 12 is the length of "lock (color ": "lock (color 3)" finds ')' at 13 and parses
				// "3". A malformed token leaves the cell unchanged.
				var end = type.IndexOf(')', 12);
				int lockColor;
				if (end >= 0 && int.TryParse(type.Substring(12, end - 12), out lockColor)) {
					cell.blocked = CellBlocker.Lock;
					cell.LockColor = lockColor;
				}
			} else if (type == "random1") {
				cell.Item = new Item() { kind = ItemKind.ItemRandom1, predefined = true };
			} else if (type == "random2") {
				cell.Item = new Item() { kind = ItemKind.ItemRandom2, predefined = true };
			} else if (type == "random3") {
				cell.Item = new Item() { kind = ItemKind.ItemRandom3, predefined = true };
			} else if (type == "random4") {
				cell.Item = new Item() { kind = ItemKind.ItemRandom4, predefined = true };
			} else if (type == "random5") {
				cell.Item = new Item() { kind = ItemKind.ItemRandom5, predefined = true };
			} else if (type == "random6") {
				cell.Item = new Item() { kind = ItemKind.ItemRandom6, predefined = true };
			} else if (type == "key") {
				// A key needs an item already in the cell; the token is ignored otherwise.
				if (cell.Item != null) {
					cell.Item.HaveKey = true;
				}
			}
		}

		public bool HaveCornerstonesOnBoard()
		{
			// Unlike CalcCountOfCornerstonesOnBoard, this ignores cornerstones on blocked cells
			// but does not check IsDying.
			return EnumerateCells().Any(c => c.blocked == CellBlocker.None && c.Item?.kind == ItemKind.ItemCornerstoneKind);
		}

		public bool HaveSurpriseBoxOnBoard()
		{
			return EnumerateCells().Any(cell => cell.IsSurpriseBox);
		}

		/// <summary>
		/// Lazy: the filter runs when the result is enumerated.
		/// </summary>
		internal IEnumerable<Cell> EnumerateBonusesOnBoard(bool localOnLongboard = false)
		{
			return EnumerateCells().Where(cell =>
				cell.blocked == CellBlocker.None &&
				(!localOnLongboard || !cell.isLockedByLongboard) &&
				cell.Item?.IsBonusOrFlash == true);
		}

		public bool HaveCornerstoneTargets()
		{
			// The item must be a regular kind (>= 0). A null item compares as null and fails.
			return EnumerateCells().Any(cell => cell.blocked == CellBlocker.None && cell.cornerstoneTarget && cell.Item?.kind >= 0);
		}

		public bool HaveObstaclesOnBoard()
		{
			return EnumerateCells().Any(cell => cell.IsObstacle);
		}

		public bool HaveBlockerBombs()
		{
			return EnumerateItems().Any(item => item.kind == ItemKind.ItemBlockerBombKind);
		}

		private IEnumerable<string> GetTypesOfItems()
		{
			for (int x = 0; x < Width; ++x)
			{
				for (int y = 0; y < Height; ++y)
				{
					foreach (string typeOfItem in GetExtraSpawn(x, y))
					{
						if (!string.IsNullOrEmpty(typeOfItem))
						{
							yield return typeOfItem;
						}
					}
				}
			}
		}
		
		private bool HasModifiedFallDirection()
		{
			return EnumerateCells().Any(cell => cell.FallDirection != Direction.Down);
		}

		/// <summary>
		/// p must exist, since GetCell is not null-checked. True when the cell ahead exists with no
		/// wall in between, or a diagonal cell ahead exists and the matching slide is allowed.
		/// Occupancy of the target is not considered.
		/// </summary>
		internal bool CanFall(IntVector2 p)
		{
			Direction dir = GetCell(p).FallDirection;

			var posDown = p + dir.ToIntVector();
			var posDownRight = posDown + dir.RotateCW().ToIntVector();
			var posDownLeft = posDown + dir.RotateCCW().ToIntVector();

			return (CellExists(posDown) && !IsWallInDirection(p, dir)) ||
					(CellExists(posDownRight) && CanSlideLeft(p, false)) ||
					(CellExists(posDownLeft) && CanSlideRight(p, false));
		}

		/// <summary>
		/// Uses each cell's flag as an occupancy mark set by the caller, so flagged targets do not
		/// count. A teleport target is read with GetCell, so it must exist. Unlike CanFall, the
		/// straight case here checks flag but not walls.
		/// </summary>
		internal bool CanFallEx(IntVector2 p, bool withSlides, bool withPortals)
		{
			Direction dir = GetCell(p).FallDirection;

			var posDown = p + dir.ToIntVector();
			var posDownRight = posDown + dir.RotateCW().ToIntVector();
			var posDownLeft = posDown + dir.RotateCCW().ToIntVector();

			return (withPortals && GetCell(p).teleportTarget != InvalidCell && !GetCell(GetCell(p).teleportTarget).flag) ||
				(CellExists(posDown) && !GetCell(posDown).flag) ||
				(withSlides && CellExists(posDownRight) && !GetCell(posDownRight).flag && CanSlideLeft(p, false)) ||
				(withSlides && CellExists(posDownLeft) && !GetCell(posDownLeft).flag && CanSlideRight(p, false));
		}

		/// <summary>
		/// The diagonal can be reached forward-then-sideways or sideways-then-forward. The slide is
		/// refused when both routes are walled, or when one route is walled and the other's middle
		/// cell is missing. The cell 45° counter-clockwise of the fall direction is read without a
		/// check, so it must exist.
		/// </summary>
		internal bool CanSlideRight(IntVector2 pos, bool noSlideWhenStraightFallAvailable)
		{
			var fallDir = GetCell(pos).FallDirection;
			var rotateCCW = fallDir.RotateCCW();

			var posForward = pos + fallDir.ToIntVector();
			var posCCW = pos + rotateCCW.ToIntVector();
			var posCCWInverse = pos + fallDir.Rotate45CCW().ToIntVector();

			var wallForward = IsWallInDirection(pos, fallDir);
			var wallCCWForward = wallForward || IsWallInDirection(posForward, rotateCCW);

			var wallCCW = IsWallInDirection(pos, rotateCCW) || IsWallInDirection(posCCW, fallDir);

			if (wallCCWForward && wallCCW) {
				return false;
			}

			if (wallCCWForward && !CellExists(posCCW)) {
				return false;
			}

			if (wallCCW && !CellExists(posForward)) {
				return false;
			}

			// With the flag set, a free straight fall into an empty, unblocked cell takes priority
			// over sliding.
			if (noSlideWhenStraightFallAvailable && !wallForward && CellExists(posForward) && CanFallPotentiallyTo(GetCell(posForward))) {
				return false;
			}

			if (GetCell(posCCWInverse).FallDirection.Inverse() == fallDir) {
				// adjacent cells' conveyor turns in opposite side
				return false;
			}

			return true;
		}

		/// <summary>
		/// Mirror of CanSlideRight on the clockwise side.
		/// </summary>
		internal bool CanSlideLeft(IntVector2 pos, bool noSlideWhenStraightFallAvailable)
		{
			var fallDir = GetCell(pos).FallDirection;
			var rotateCW = fallDir.RotateCW();

			var posForward = pos + fallDir.ToIntVector();
			var posCW = pos + rotateCW.ToIntVector();
			var posCWInverse = pos + fallDir.Rotate45CW().ToIntVector();

			var wallForward = IsWallInDirection(pos, fallDir);
			var wallCWForward = wallForward || IsWallInDirection(posForward, rotateCW);

			var wallCW = IsWallInDirection(pos, rotateCW) || IsWallInDirection(posCW, fallDir);

			if (wallCWForward && wallCW) {
				return false;
			}

			if (wallCWForward && !CellExists(posCW)) {
				return false;
			}

			if (wallCW && !CellExists(posForward)) {
				return false;
			}

			if (noSlideWhenStraightFallAvailable && !wallForward && CellExists(posForward) && CanFallPotentiallyTo(GetCell(posForward))) {
				return false;
			}

			if (GetCell(posCWInverse).FallDirection.Inverse() == fallDir) {
				// adjacent cells' conveyor turns in opposite side
				return false;
			}

			return true;
		}

		/// <summary>
		/// A target qualifies only when it is present, empty, unblocked, not squeezed, not
		/// swapping, not locked by a power-up and free of tornado; null gives false.
		/// </summary>
		protected internal bool CanFallPotentiallyTo(Cell cell)
		{
			return cell != null && !cell.isSqueezed && cell.blocked == CellBlocker.None && cell.Item == null && !cell.state.IsSwapping() &&
				cell.state != CellState.LockedByPowerUp && cell.blockedByTornado == 0;
		}

		/// <summary>
		/// Returns null when there is no cell, or when the cell neither spawns cornerstones nor
		/// holds one. Otherwise it tells whether a target is reachable with at most
		/// MaxSwapForEasyCornerstoneDrop detours.
		/// </summary>
		public bool? IsCornerstoneEasyToDrop(int cellX, int cellY)
		{
			if (!CellExists(cellX, cellY))
			{
				return null;
			}

			var cell = GetCell(cellX, cellY);

			if (!cell.cornerstoneSpawner && !(cell.Item?.kind == ItemKind.ItemCornerstoneKind))
			{
				return null;
			}

			return CheckCornerstoneWayFrom(cellX, cellY, MaxSwapForEasyCornerstoneDrop);
		}

		/// <summary>
		/// A target sits at the bottom of the fall: it has no outgoing teleport, and every cell
		/// along its row perpendicular to the fall, on both sides up to the first missing cell,
		/// cannot fall and shares its fall direction. The first walk starts at the cell itself, so
		/// the cell is checked too.
		/// </summary>
		private bool IsCornerstoneTargetInternal(int x, int y)
		{
			if (Cells[x, y].teleportTarget != InvalidCell) {
				return false;
			}
			var fallDir = Cells[x, y].FallDirection;
			var vCCW = fallDir.RotateCCW().ToIntVector();
			var vCW = fallDir.RotateCW().ToIntVector();
			var p = new IntVector2(x, y);
			while (CellExists(p)) {
				if (CanFall(p) || GetCell(p).FallDirection != fallDir) {
					return false;
				}
				p += vCCW;
			}
			p = new IntVector2(x, y) + vCW;
			while (CellExists(p)) {
				if (CanFall(p) || GetCell(p).FallDirection != fallDir) {
					return false;
				}
				p += vCW;
			}
			return true;
		}

		protected bool IsCornerstoneTarget(int x, int y)
		{
			// The XOR lets IsCornerstoneTargetInversed flip the computed answer.
			return IsCornerstoneTargetInternal(x, y) ^ (Cells[x, y].IsCornerstoneTargetInversed);
		}

		internal bool CheckCornerstoneWayFrom(int x, int y, int maxSwapsCount)
		{
			// Each query gets its own visited set.
			var traversed = new HashSet<IntVector2>();
			return TraverseCornerstoneWayFrom(x, y, maxSwapsCount, traversed);
		}

		private bool TraverseCornerstoneWayFrom(IntVector2 cellPosition, int maxSwapsCount, ISet<IntVector2> traversed)
		{
			return TraverseCornerstoneWayFrom(cellPosition.X, cellPosition.Y, maxSwapsCount, traversed);
		}
		
		/// <summary>
		/// Follows the fall direction from (x, y), returning true at the first cornerstone target.
		/// Teleports are followed without spending swaps. The visited set ends loops, and because
		/// branches share it, a cell visited by a failed branch is not tried again.
		/// </summary>
		private bool TraverseCornerstoneWayFrom(int x, int y, int maxSwapsCount, ISet<IntVector2> traversed)
		{
			bool CanMoveInDirection(IntVector2 from, Direction direction)
			{
				// A move needs a defined direction, an existing destination that is not
				// DeepDesert, and no wall on the way.
				return direction != Direction.Undefined && TryGetCell(from + direction.ToIntVector(), out var to) &&
				       to.blocked != CellBlocker.DeepDesert && !IsWallInDirection(from, direction);
			}
			
			var p = new IntVector2(x, y);
			while (CellExists(p)) {
				if (IsCornerstoneTarget(p.X, p.Y))
				{
					return true;
				}

				if (!traversed.Add(p))
				{
					return false;
				}
				
				var cell = GetCell(p);
				var teleportTarget = cell.teleportTarget;
				if (teleportTarget != InvalidCell)
				{
					return TraverseCornerstoneWayFrom(teleportTarget, maxSwapsCount, traversed);
				}
				
				var fallDir = cell.FallDirection;
				// When straight movement is blocked, each detour (counter-clockwise side,
				// backwards, clockwise side) costs one swap. With budget 0 the search stops here,
				// so maxSwapsCount 0 means pure falling through teleports.
				if (!CanMoveInDirection(p, fallDir))
				{
					if (maxSwapsCount == 0)
					{
						return false;
					}
					
					var validDirections = 0;
					foreach (var direction in DirectionHelpers.AllDirections)
					{
						if (CanMoveInDirection(p, direction))
						{
							validDirections++;
						}
					}
					
					if (validDirections == 1) // skip dead ends to decrease traverse time
					{
						return false;
					}

					var directions = new[]
					{
						fallDir.RotateCCW(),
						fallDir.Inverse(),
						fallDir.RotateCW(),
					};
					
					foreach (var direction in directions)
					{
						// Example with budget 1: from a blocked cell, a detour sideways continues
						// with budget 0 and can then only fall or teleport.
						if (CanMoveInDirection(p, direction) && TraverseCornerstoneWayFrom(p + direction.ToIntVector(), maxSwapsCount - 1, traversed))
						{
							return true;
						}
					}
					
					return false;
				}
			
				p += fallDir.ToIntVector();
			}
			return false;
		}
		
		internal bool HasPathDownToCornerstoneTarget(int x, int y)
		{
			return CheckCornerstoneWayFrom(x, y, 0);
		}

		/// <summary>
		/// Adds the default target count of the first TExtra on each cell whose mechanic type is
		/// known. currentAreaOnly keeps only longboard-exclusive cells.
		/// </summary>
		public int GetMechanicTargetsLeft<TExtra>(bool currentAreaOnly) where TExtra : MechanicExtra
		{
			int count = 0;
			foreach (Cell cell in EnumerateCells())
			{
				if (currentAreaOnly && !cell.isLongboardExclusive) continue;
				if (CellExtraFactory.TryGet(cell.Extras, out TExtra extra) &&
					MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extra.ExtraId, out var type))
				{
					count += type.GetDefaultTargetCount();
				}
			}
			return count;
		}

		/// <summary>
		/// Unlike GetMechanicTargetsLeft, this counts every TExtra instance on a cell.
		/// </summary>
		public int GetMechanicsCount<TExtra>(bool currentAreaOnly) where TExtra : ICellExtraData
		{
			int count = 0;
			foreach (Cell cell in EnumerateCells())
			{
				if (currentAreaOnly && !cell.isLongboardExclusive) continue;
				count += CellExtraFactory.CountOf<TExtra>(cell.Extras);
			}
			return count;
		}

		public IEnumerable<EntriesDescription.SpawnKind> GetNestedSpawns(bool currentAreaOnly)
		{
			var spawns = new List<EntriesDescription.SpawnKind>();
			foreach (Cell cell in EnumerateCells())
			{
				if (currentAreaOnly && !cell.isLongboardExclusive) continue;
				if (CellExtraFactory.TryGetAll<SpawnerMechanicExtra>(cell.Extras, out var extras))
				{
					foreach(var extra in extras)
					{
						spawns.AddRange(extra.GetNestedSpawns());
					}
				}
			}
			return spawns;
		}

		/// <summary>
		/// Removes extensions from the board when loading new game for the next level.
		/// </summary>
		protected virtual void ClearMechanics()
		{
		}

		/// <summary>
		/// Same as <see cref="ClearMechanics"/>, but for spawn zones.
		/// </summary>
		protected virtual void ClearSpawnAreas()
		{
		}

		/// <summary>
		/// Runs backwards so RemoveAt does not shift entries still to be checked. A hidden object
		/// is dropped when any of its cells is not valid, including cells locked by the longboard.
		/// </summary>
		protected virtual void CleanupBoardObjects()
		{
			for (int i = HiddenObjects.Count - 1; i >= 0; i--)
			{
				HiddenObject hiddenObject = HiddenObjects[i];
				if (hiddenObject.Cells.Any(offset => !IsValidCell(hiddenObject.Position + offset)))
				{
					HiddenObjects.RemoveAt(i);
				}
			}

			// Each end of a teleport is checked on its own: a link is cleared when the other end
			// is not valid or does not point back to this cell.
			foreach (var cell in EnumerateCells())
			{
				if (cell.teleportSource != InvalidCell && (!IsValidCell(cell.teleportSource) || GetCell(cell.teleportSource).teleportTarget != cell.Coordinate))
				{
					cell.teleportSource = InvalidCell;
				}
				if (cell.teleportTarget != InvalidCell && (!IsValidCell(cell.teleportTarget) || GetCell(cell.teleportTarget).teleportSource != cell.Coordinate))
				{
					cell.teleportTarget = InvalidCell;
				}
			}
		}
		
		/// <summary>
		/// Finds every random-group kind used by items, spawner entries, surprise box buckets and
		/// color damager sequences. For each group it lists the allowed kinds that cause no match
		/// when placed in that group's board cells. A kind used only by spawns has no board cells,
		/// so no match can touch it and every allowed kind is listed.
		/// </summary>
		public Dictionary<ItemKind, List<ItemKind>> GetRandomMarbleGroups(List<ItemKind> allowedItems, MatchProcessor matchProcessor = null)
		{
			void AddRandomGroupIfNew(ItemKind kind, IDictionary<ItemKind, List<ItemKind>> groups)
			{
				if (kind.IsRandomGroup() && !groups.ContainsKey(kind))
				{
					groups.Add(kind, new List<ItemKind>());
				}
			}

			// Temporarily writes replacementKind into every item of randomKind, asks the match
			// processor for matches, and restores the original kind afterwards. Example: Random1
			// on (1,1) and (1,2), tried as Red, with Red at (1,0): a match covers a replaced cell,
			// so Red is excluded.
			bool HaveMatches(ItemKind randomKind, ItemKind replacementKind)
			{
				HashSet<IntVector2> replacedCells = new HashSet<IntVector2>();
				
				for (int x = 0; x < Width; x++)
				{
					for (int y = 0; y < Height; y++)
					{
						var cell = Cells[x, y];
						if (cell != null && cell.Item != null && cell.Item.kind == randomKind)
						{
							replacedCells.Add(new IntVector2(x, y));
							cell.Item.kind = replacementKind;
						}
					}
				}

				bool haveMatch = false;
				// The callback receives the corners lt and rb of each match and scans that
				// rectangle inclusively for replaced cells.
				matchProcessor.FindMatches((lt, rb) =>
				{
					for (int x = lt.X; x <= rb.X; x++)
					{
						for (int y = lt.Y; y <= rb.Y; y++)
						{
							var position = new IntVector2(x, y);
							if (replacedCells.Contains(position))
							{
								haveMatch = true;
							}
						}
					}
				}, true);

				foreach (var coordinates in replacedCells)
				{
					GetCell(coordinates).Item.kind = randomKind;
				}
				return haveMatch;
			}

			var groups = new Dictionary<ItemKind, List<ItemKind>>();
			
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];
					if (cell != null)
					{
						if (cell.Item != null)
							AddRandomGroupIfNew(cell.Item.kind, groups);
						if (CellExtraFactory.TryGet(cell.Extras, out SpawnerExtra spawner))
						{
							foreach (var entry in spawner.Entries)
							{
								if (entry.SpawnKind.TryGetItem(out var itemKind))
								{
									AddRandomGroupIfNew(itemKind, groups);
								}
							}
						}
						if (CellExtraFactory.TryGet(cell.Extras, out SurpriseBoxExtra surpriseBox))
						{
							foreach (var bucket in surpriseBox.Buckets)
							{
								foreach (var entry in bucket.Entries)
								{
									if (entry.SpawnKind.TryGetItem(out var itemKind))
									{
										AddRandomGroupIfNew(itemKind, groups);
									}
								}
							}
						}
						if(CellExtraFactory.TryGet(cell.Extras, out ColorDamagerMechanicExtra colorDamager))
                        {
							foreach (var spawn in colorDamager.InitialSequence)
							{
								var decreasedSpawn = spawn - 1;
								var spawnKind = (ItemKind)decreasedSpawn + 1;
								AddRandomGroupIfNew(spawnKind, groups);
							}
						}
					}
				}
			}

			if (groups.Count > 0)
			{
				// The processor is created only when there is a group to test, so HaveMatches
				// always has one.
				matchProcessor ??= new MatchProcessor(this);

				foreach (var group in groups)
				{
					foreach (var itemKind in allowedItems)
					{
						if (!HaveMatches(group.Key, itemKind))
						{
							group.Value.Add(itemKind);
						}
					}
				}
			}

			return groups;
		}

		/// <summary>
		/// The base board reserves no cell; subclasses can override this.
		/// </summary>
		public virtual bool IsCellReserved(IntVector2 position) => false;

		/// <summary>
		/// A wall is an intercellular extra with id "HardWall". Cells that are not orthogonal
		/// neighbours never have one between them.
		/// </summary>
		public bool IsWallBetween(IntVector2 coordinate1, IntVector2 coordinate2)
		{
			return TryGetIntercellularExtraBetween(coordinate1, coordinate2, out var extra) &&
					extra.ExtraId == "HardWall";
		}
		
		public bool IsWallInDirection(IntVector2 coordinate, Direction direction)
		{
			return TryGetIntercellularExtraInDirection(coordinate, direction, out var extra) &&
					extra.ExtraId == "HardWall";
		}
		
		public bool IsHardWallBetween(IntVector2 coordinate1, IntVector2 coordinate2)
		{
			return TryGetIntercellularExtraBetween(coordinate1, coordinate2, out var extra) &&
				   extra.ExtraId == "HardWall";
		}

		public bool IsHardWallInDirection(IntVector2 coordinate, Direction direction)
		{
			return TryGetIntercellularExtraInDirection(coordinate, direction, out var extra) &&
					extra.ExtraId == "HardWall";
		}

		private bool TryGetIntercellularExtraBetween(IntVector2 coordinate1, IntVector2 coordinate2,
			out IntercellularExtra extra)
		{
			// Only orthogonal neighbours are accepted: a diagonal or identical pair has a
			// Manhattan length other than 1 and returns false.
			var delta = coordinate2 - coordinate1;

			if (delta.ManhattanLength() != 1)
			{
				extra = null;
				return false;
			}
			
			return TryGetIntercellularExtraInDirection(coordinate1, delta.ToDirection(), out extra);
		}

		/// <summary>
		/// The extra may be stored on either side. It is looked up on this cell anchored toward
		/// direction, then on the neighbour anchored back. A missing cell yields null, and
		/// list.Find returns the first match.
		/// </summary>
		private bool TryGetIntercellularExtraInDirection(IntVector2 coordinate, Direction direction,
			out IntercellularExtra extra)
		{
			IntercellularExtra GetWithAnchorOrDefault(IntVector2 position, Direction anchor)
			{
				return TryGetCell(position, out var cell) && CellExtraFactory.TryGetAll(cell.Extras, out List<IntercellularExtra> list) 
						? list.Find(item => item.Anchor == anchor) 
						: null;
			}
			
			extra = GetWithAnchorOrDefault(coordinate, direction) ?? GetWithAnchorOrDefault(coordinate + direction.ToIntVector(), direction.Inverse());
			return extra != null;
		}
	}
}
