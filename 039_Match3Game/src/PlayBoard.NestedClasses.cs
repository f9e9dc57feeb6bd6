/*
 * Holds the helper methods and nested types that PlayBoard uses for blast damage, match
 * bookkeeping, flash-bomb recolouring, hint fingers and the search for possible moves. Blast
 * damage goes through DamageNeighbour into BreakNearby, with the damage reason chosen by the
 * source of the hit and the content of the cell. Match rectangles (MatchRec) are stored per cell
 * in MatchedCell grids, which the bonus-spawn helpers read and mark. MovesFinder scans every
 * adjacent swap one step per Advance call and then adds double-tap cells, keeping its progress in
 * a single counter. FlashBombColorize entries in flashBombColorize count turns and recolour flash
 * bombs between turns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.Common.Components;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	public partial class PlayBoard: Board, IPlayBoard,
		IMatch3BoardMonitorContext,
		IContextSeeker,
		IPlagueResolver,
		IMovingHardTrashResolver,
		ICellRaceResolver,
		ILinkedBrickResolver,
		ISyncLinkedBrickResolver,
		ISpawnerResolver,
		IColorDamagerResolver,
		IGoalsResolver,
		IMatch3EventReactionStrategy.IEnvironment
	{
		/// <summary>
		/// Damages the neighbourhood of pos for a blast centred at xy. The checks run in order
		/// and the first that matches returns, so a later branch never doubles the damage of an
		/// earlier one.
		/// </summary>
		void DamageNeighbour(Lime.IntVector2 pos, DamageReason rootDamageReason, IntVector2 xy, MatchInfo info, bool galantineOnly)
		{
			// A cell that already has damage pending from this same root reason is skipped, so one
			// blast never hits the same cell twice.
			var cellSafe = GetCellSafe(pos);
			if (cellSafe != null && cellSafe.IsDamagePendingFromRoot(rootDamageReason))
				return;
			// A flash or marble-damager bolt centred on a marble hits everything around it, but
			// whether trash is hit depends on the disco ball setting.
			if ((DamageReason.IsFromFlash(rootDamageReason) || DamageReason.IsFromMarbleDamagerBolt(rootDamageReason)) && IsValidCell(xy) && (GetCell(xy).Item?.IsMarble ?? false)) {
				var useBurstDamageForTrash = Match3GlobalEnvironment.Instance.BonusConfig.DiscoBallSettings.IsBurstDamagesTrash;
				BreakNearby(pos.X, pos.Y, rootDamageReason, hitMatchAround: true, hitGalantine: true, hitTrash: useBurstDamageForTrash);
				return;
			}
			var logicCell = GetCellSafe(pos);
			var isFromShovel = DamageReason.IsFromShovel(rootDamageReason);
			// A shovel or cheat fired from a marble gives full damage when the target holds any of
			// the listed obstacle, trash or special contents.
			if ((isFromShovel || DamageReason.IsFromCheat(rootDamageReason)) && 
			     IsValidCell(pos) && 
			     IsValidCell(xy) && 
			     (GetCell(xy).Item?.IsMarble ?? false) &&
			     (logicCell.IsObstacle || logicCell.IsTrash || logicCell.IsCrawlerArea || logicCell.IsMatchAround || logicCell.IsHoodedQuadSlices || logicCell.IsColorQuadSlices || logicCell.IsTrashPack || logicCell.IsTrashInnateLevelOne || logicCell.IsTrashInnateLevelTwo || logicCell.Content.IsPadPack() || logicCell.Content.IsHardTrash() || logicCell.Content.IsCoverFold() || logicCell.Content.IsColorBrick() || logicCell.Content.IsMovingHardTrash() || logicCell.Content.IsInfinityMarbleDamager() || logicCell.Content.IsBubblePack() || logicCell.Content.IsSurpriseBox() || logicCell.Content.IsInfinitySlices() || logicCell.Content.IsLinkedBrick() || logicCell.Content.IsHardQuadSlices() || logicCell.Content.IsSyncLinkedBrick() || logicCell.Content.IsMarbleDamager())) {
				// Colour bricks get a match reason carrying the centre marble's kind, so they are
				// damaged as if that colour had been matched next to them.
				var damageReason = cellSafe.Content.IsColorBrick() ? DamageReason.FromMatch(GetCell(xy).Item.kind, rootDamageReason) : rootDamageReason;
				BreakNearby(pos.X, pos.Y, damageReason, hitMatchAround: true, hitGalantine: true, hitTrash: true);
				return;
			}
			// A shovel hitting a walker from a marble wraps the root reason in a "Special" reason
			// instead of passing it on as is.
			if (isFromShovel && 
			    IsValidCell(pos) &&
			    IsValidCell(xy) &&
			    (GetCell(xy).Item?.IsMarble ?? false) && 
			    logicCell.Content.IsWalker()) {
				var damageReason = new DamageReason("Special", rootDamageReason);
				BreakNearby(pos.X, pos.Y, damageReason, hitMatchAround: true, hitGalantine: true, hitTrash: true);
				return;
			}
			// The IsValidCell check comes before cellSafe is read, so a position off the board
			// counts as not a galantine cell.
			var isGalantineCell = IsValidCell(pos) && (cellSafe.IsGalantine || cellSafe.IsGalantineEgg || cellSafe.IsPlague);
			var isOpenedMysteryBox = isGalantineCell && info != null && info.OpenedMysteryBoxes.SafeContains(pos);
			// The single | binds tighter than &&, so this reads (!galantineOnly | isGalantineCell)
			// && the other two checks; with galantineOnly true on a plain item cell, false|false
			// means no damage.
			if (!galantineOnly | isGalantineCell && !isOpenedMysteryBox && !DamageReason.IsFromWalker(rootDamageReason)) {
				BreakNearby(pos.X, pos.Y, rootDamageReason, hitMatchAround: true, hitGalantine: true, hitTrash: true);
			}
		}

		void BreakDyingSpiralItem(Cell c, DamageReason spiralFinishDamageReason)
		{
			// The counters below are read after Die, so they reflect the cell's flags at that
			// point.
			Die(c, spiralFinishDamageReason, BreakType.FlashAndFlashFinish);
			if (c.IsTrash)
				RemovedTrashCount++;
			if (c.IsTrashInnateLevelOne)
				RemovedTrashInnateLevelOneCount++;
			if (c.IsTrashInnateLevelTwo)
				RemovedTrashInnateLevelTwoCount++;
			// A collected item leaves the cell idle and empty, so nothing stays behind in it.
			if (c.Item.IsCollected) {
				c.state = CellState.Idle;
				c.Item = null;
			}
		}

		static IntVector2? FindItemSpawnCell(MatchRec match, MatchedCell[,] map)
		{
			// Cells are visited in MatchRec.Cells order, so the first cell that records a
			// bonus-spawn position decides the result.
			foreach (var cell in match.Cells)
				if (map[cell.X, cell.Y].spawnsBonus != null)
					return map[cell.X, cell.Y].spawnsBonus;
			return null;
		}

		static bool IsAnimationStopped(Node node)
		{
			return !node.DefaultAnimation.IsRunning;
		}

		static void RemoveMatchRecFromMap(MatchRec m, List<MatchRec>[,] map)
		{
			// Nothing is taken out of the map; every MatchRec listed on any cell of m's rectangle,
			// m included if it is listed, is only flagged as used for a bonus spawn.
			for (var x = m.lt.X; x <= m.rb.X; x++)
				for (var y = m.lt.Y; y <= m.rb.Y; y++)
					map[x, y].ForEach(om => om.usedInBonusSpawn = true);
		}

		/// <summary>
		/// Draws one finger widget that points at a suggested move, and keeps at most one finger
		/// alive at a time.
		/// </summary>
		class AdaptiveHint
		{
			readonly PlayBoard board;
			readonly AdaptiveHintParams parameters;
			Widget activeFinger;

			public AdaptiveHint(PlayBoard playBoard, in AdaptiveHintParams hintParams)
			{
				board = playBoard;
				parameters = hintParams;
			}

			public void Show()
			{
				// Any finger still shown is disposed first, so calling Show twice does not leave
				// two fingers on screen.
				FreeVisual();
				var cell = board.CellCenter(parameters.Position);
				var adjacentCell = board.CellCenter(parameters.Position + parameters.Direction.ToIntVector());
				activeFinger = CreateFinger(parameters.FingersContainer, parameters.Direction);
				activeFinger.Visible = true;
				activeFinger.Color = Lime.Color4.White;
				activeFinger.PushToNode(board.overlays);
				// The finger sits halfway between the two cell centres, for example centres
				// (100,200) and (160,200) give (130,200).
				activeFinger.Position = (cell + adjacentCell) / 2;
				activeFinger.TryRunAnimation("Show");
			}

			public void Hide()
			{
				if (activeFinger == null)
					return;
				try {
					// When a Hide animation exists, the widget is disposed only once that
					// animation stops; otherwise it is disposed at once.
					if (activeFinger.TryRunAnimation("Hide")) {
						activeFinger.DefaultAnimation.ScheduleAssuredStopped(FreeVisual);
					} else {
						FreeVisual();
					}
				} catch {
				}
			}

			private void FreeVisual()
			{
				activeFinger?.UnlinkAndDispose();
				activeFinger = null;
			}

			private static Widget CreateFinger(Widget owner, Direction direction)
			{
				switch (direction)
				{
					case Direction.Up:
						return owner["FingerToTop"].Clone<Widget>();
					case Direction.Left:
						return owner["FingerToLeft"].Clone<Widget>();
					case Direction.Down:
						return owner["FingerToBottom"].Clone<Widget>();
					case Direction.Right:
						return owner["FingerToRight"].Clone<Widget>();
					// Direction.Undefined stands for a tap on a bonus, and the config decides
					// whether the single-tap or the double-tap finger is shown.
					case Direction.Undefined:
						if (Match3GlobalEnvironment.Instance.Config.ActivateBonusWithSingleTap) {
							return owner["FingerSingleTap"].Clone<Widget>();
						} else {
							return owner["FingerDoubleTap"].Clone<Widget>();
						}
					default:
						throw new ArgumentException("Unknown Direction", nameof(direction));
				}
			}
		}

		void IncrementFlashBombColorizeTurns()
		{
			foreach (var b in flashBombColorize) {
				// Turns only count for entries whose item can still be read and whose cell is not
				// locked by a longboard.
				if (b.TryGetItem(out var colorize) && !colorize.cell.isLockedByLongboard)
					b.Turns++;
			}
		}

		void ResetCellsDamage()
		{
			foreach (var cell in EnumerateCells()) {
				cell.ClearTakenDamage();
				cell.Content.ResetDamage();
			}
		}

		void TryAddFlashBombColorize(Item item)
		{
			if (item.kind == ItemKind.ItemFlashBombKind)
				flashBombColorize.Add(new FlashBombColorize(item));
		}

		/// <summary>
		/// As an iterator, this body runs only when the caller enumerates it; it yields nothing and
		/// does all its work on the first MoveNext.
		/// </summary>
		IEnumerator<object> TryFlashBombColorize()
		{
			foreach (var item in EnumerateItems())
				TryAddFlashBombColorize(item);
			yield break;
		}

		void UpdateFlashBombColorize()
		{
			// This query is lazy, so it walks the board again each time Contains is called inside
			// the filter below.
			var openedMarbleKinds = EnumerateOpenedMarblesFromBoard().Select(cell => cell.Item.kind);
			// These are flash bombs whose chosen colour no longer matches any opened marble on the
			// board, so they need a new colour.
			var openedMarbleCellsBeforeDestruction = flashBombColorize
				.Where(colorize => colorize.TryGetItem(out var item) && !item.cell.isLockedByLongboard && !openedMarbleKinds.Contains(item.dyingFlashBonusKind))
				.ToList();
			// With no stale colours and no turn made since the last call, there is nothing to
			// update.
			if (openedMarbleCellsBeforeDestruction.Count == 0 && prevTurnCount == TurnsMade)
				return;
			prevTurnCount = TurnsMade;
			foreach (var colorize in flashBombColorize) {
				if (!colorize.TryGetItem(out var item) || item.bonusWidget == null || item.dyingFlashBonus)
					continue;
				// With colorizePerTurns 3, Turns 3 gives 3 % 3 == 0, so the bomb is recoloured and
				// its count goes back to 0.
				var shouldChangeColor = colorize.Turns > 0 && colorize.Turns % colorizePerTurns == 0;
				if (shouldChangeColor || openedMarbleCellsBeforeDestruction.Contains(colorize)) {
					item.dyingFlashBonusKind = GetRandomMarbleKindForLightning();
					Colorize(item.bonusWidget["AnimBall0001Group"], item.dyingFlashBonusKind, 1);
					colorize.Turns = 0;
				}
			}
		}

		public class Tornado
		{
			public Widget widget;
			public IntVector2 currentCell;
			public IntVector2 previousCell;
			public bool moving;
			public Vector2 moveSource;
			public Vector2 moveTarget;
			public float moveTime;
		}

		class CellScore
		{
			public IntVector2 coord;
			public int score;
			public int combo;
			public ItemKind color;
			public CellScoreType type;
			public bool AbovePowerUpEffect;
			public Vector2? floatCoord;
		}

		class MatchInfo
		{
			public List<Lime.IntVector2> OpenedMysteryBoxes;
		}

		/// <summary>
		/// An inclusive rectangle of matched cells from lt to rb with one colour; swapPoint starts
		/// as LogicBoard.InvalidCell.
		/// </summary>
		public class MatchRec
		{
			public IntVector2 lt;
			public IntVector2 rb;
			public IntVector2 swapPoint;
			public ItemKind color;
			public int breakScore;
			public bool crossSpawn;
			public bool usedInBonusSpawn;
			public bool suspended;
			public MatchRec crossMatch;
			
			public MatchRec(Lime.IntVector2 lt, Lime.IntVector2 rb, ItemKind color)
			{
				this.lt = lt;
				this.rb = rb;
				this.color = color;
				swapPoint = LogicBoard.InvalidCell;
			}

			/// <summary>
			/// The area of the rectangle, so a row from (2,5) to (4,5) gives 3 * 1 = 3.
			/// </summary>
			public int Length => (rb.X - lt.X + 1) * (rb.Y - lt.Y + 1);

			public bool CheckIntersection(MatchRec other)
			{
				// Inclusive rectangle overlap on both axes, so rectangles that share only an edge
				// cell still intersect.
				return lt.X <= other.rb.X && rb.X >= other.lt.X && lt.Y <= other.rb.Y && rb.Y >= other.lt.Y;
			}

			public MatchType Type
			{
				get {
					// A 2x2 block is a square; any other rectangle with a single row, a single
					// cell included, counts as horizontal.
					if (rb - lt == IntVector2.One)
						return MatchType.Square;
					if (lt.Y == rb.Y)
						return MatchType.Horizontal;
					else
						return MatchType.Vertical;
				}
			}

			public IEnumerable<IntVector2> Cells
			{
				get {
					// Cells come column by column, x in the outer loop.
					for (var x = lt.X; x <= rb.X; x++) {
						for (var y = lt.Y; y <= rb.Y; y++) {
							yield return new IntVector2(x, y);
						}
					}
				}
			}
		}

		public class MatchedCell
		{
			public List<MatchRec> matches = new List<MatchRec>();
			public IntVector2? spawnsBonus;
		}

		public class SwapData
		{
			public DamageReason swipeBonusActivation;
			public HashSet<IntVector2> hitCellsByMatch;
		}

		public struct MatchTipRec
		{
			public readonly SwapPriority Priority;
			public readonly List<Item> MatchedItems;
			
			public MatchTipRec(SwapPriority priority, List<Item> matchedItems)
			{
				Priority = priority;
				MatchedItems = matchedItems;
			}
		}

		public class SwapArgs: EventArgs
		{
			public SwapArgs(Item item1, Item item2)
			{
				Item1 = item1;
				Item2 = item2;
			}

			public Item Item1 { get; }
			public Item Item2 { get; }
			public bool Cancel { get; set; }
			public HashSet<TurnEvent> Events { get; set;}

			public void AddEventSafe(TurnEvent e)
			{
				if (Events == null) {
					Events = new HashSet<TurnEvent>();
				}
				Events.Add(e);
			}
		}

		private readonly struct Decal
		{
			public readonly IntVector2 CellPosition;
			public readonly ITexture Texture;
			public readonly Vector2 Offset;
			
			public Decal(in IntVector2 cellPosition, ITexture texture, in Vector2 offset)
			{
				CellPosition = cellPosition;
				Texture = texture;
				Offset = offset;
			}
		}

		/// <summary>
		/// Finds the possible moves one step per Advance call, so the search can be spread over
		/// frames; tipCheckCounter -1 means it is stopped.
		/// </summary>
		public class MovesFinder
		{
			readonly PlayBoard board;
			int tipCheckCounter;
			
			public List<FoundMove> FoundMoves { get; }

			public MovesFinder(PlayBoard playBoard)
			{
				board = playBoard;
				tipCheckCounter = -1;
				FoundMoves = new List<FoundMove>();
			}

			public void Start()
			{
				tipCheckCounter = 0;
				FoundMoves.Clear();
			}

			public void Reset()
			{
				tipCheckCounter = -1;
				FoundMoves.Clear();
			}

			/// <summary>
			/// Steps 0 to verticalSwaps-1 test vertical pairs, the next horizontalSwaps steps test
			/// horizontal pairs, and the last step collects double-tap cells; returns true only on
			/// the call that finishes the scan.
			/// </summary>
			public bool Advance()
			{
				if (tipCheckCounter < 0) {
					return false;
				}
				CalcSwaps(out var verticalSwaps, out var horizontalSwaps);
				var maxSwapIteration = verticalSwaps + horizontalSwaps;
				if (tipCheckCounter == 0) {
					FoundMoves.Clear();
				}
				if (tipCheckCounter < verticalSwaps) {
					var v1 = new IntVector2();
					// The counter is split by column, for example Height 9 and counter 10 give X =
					// 10 / 8 = 1 and Y = 2.
					v1.X = tipCheckCounter / (board.Height - 1);
					v1.Y = tipCheckCounter - v1.X * (board.Height - 1);
					var swap = board.CheckMatchForTip(v1, false).Priority;
					if (swap != SwapPriority.None) {
						FoundMoves.Add(new FoundMove(v1, MoveType.VerticalSwap, (int) swap));
					}
				} else if (tipCheckCounter < maxSwapIteration) {
					var h1 = new IntVector2();
					var i = tipCheckCounter - verticalSwaps;
					h1.Y = i / (board.Width - 1);
					h1.X = i - h1.Y * (board.Width - 1);
					var swap = board.CheckMatchForTip(h1, true).Priority;
					if (swap != SwapPriority.None) {
						FoundMoves.Add(new FoundMove(h1, MoveType.HorizontalSwap, (int) swap));
					}
				} else if (tipCheckCounter == maxSwapIteration) {
					for (var x = 0; x < board.Width; x++) {
						for (var y = 0; y < board.Height; y++) {
							var cell = board.Cells[x, y];
							if (cell != null && board.CanDoubleTapCell(cell)) {
								// Double taps are always added with priority 7.
								FoundMoves.Add(new FoundMove(new IntVector2(x, y), MoveType.DoubleTap, 7));
							}
						}
					}
				} else {
					// Once the scan is finished and found nothing, the counter goes back to 0, so
					// the next Advance starts a new scan and clears the list.
					if (FoundMoves.Count == 0) {
						tipCheckCounter = 0;
					}
					return false;
				}
				return ++tipCheckCounter == maxSwapIteration + 1;
			}

			public bool AreAllMovesFound()
			{
				CalcSwaps(out var verticalSwaps, out var horizontalSwaps);
				// Finished means the counter has gone past the double-tap step, the value Advance
				// reaches when it returns true.
				return tipCheckCounter == verticalSwaps + horizontalSwaps + 1;
			}
			
			public void FindAllMoves()
			{
				// Start is needed first; after Reset the counter stays at -1, Advance does nothing
				// and this loop would never end.
				Start();
				while (!AreAllMovesFound()) {
					Advance();
				}
			}
			
			private void CalcSwaps(out int verticalSwaps, out int horizontalSwaps)
			{
				// On a board of width 8 and height 9 this gives 8 * 8 = 64 vertical and 9 * 7 = 63
				// horizontal pairs.
				verticalSwaps = board.Width * (board.Height - 1);
				horizontalSwaps = board.Height * (board.Width - 1);
			}
		}
		
		public struct AdaptiveHintParams
		{
			public IntVector2 Position { get; set; }
			public Direction Direction { get; set; }
			public Widget FingersContainer { get; set; }
		}
		
		/// <summary>
		/// Gives the opposite result to DecreaseGemsCore for the same kind.
		/// </summary>
		bool DecreaseProductCore(ItemKind kind)
		{
			return !HaveItemGoalCallback(kind);
		}

		bool DecreaseGemsCore(ItemKind kind)
		{
			return HaveItemGoalCallback(kind);
		}

		IEnumerable<(IntVector2 coord, IMechanic mechanicOnThisCoord)> EnumerateMechanicsOnCellBorders2()
		{
			foreach (var (coord, mechanicContainer) in Intercellulars) {
				// Only the first mechanic of each border container is returned, and the default
				// (null) if the container is empty.
				yield return (coord, mechanicContainer.FirstOrDefault());
			}
		}

		static int PriorityGetter(SubscribedAdaptiveHint hint) =>
			hint.hintType.Priority;
	}
}
