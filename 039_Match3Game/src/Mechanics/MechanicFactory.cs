/*
 * Builds board mechanics from level extra data, tests which kind a cell content or mechanic is,
 * and offers helpers for render order and footprint overlap. Every TryCreate overload looks up a
 * mechanic type by the extra's ExtraId in the shared MechanicTypesManager.Instance; on a hit it
 * constructs the concrete mechanic in the given container, and on a miss it sets the out value to
 * null and returns false. The Is checks all go through the two CheckContent helpers, which compare
 * KindId with each kind's Id. The class is static and partial, so the events and helpers are
 * shared by every caller in the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Lime;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Extensions;
using IntVector2 = Lime.IntVector2;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		/// <summary>
		/// These events are static, so any handler added here stays referenced for the life of the
		/// process and is shared by every board; a subscriber that goes away without removing its
		/// handler is kept alive by it.
		/// </summary>
		public static event MechanicHitHandler MechanicHit;
		public static event MechanicBreakHandler MechanicBreak;
		public static event MechanicBrokenHandler MechanicBroken;
		public static event MechanicFreeHandler MechanicFree;

		/// <summary>
		/// Produces a single integer sort key in which the row counts most, then the column, then
		/// the interaction layer.
		/// </summary>
		public static int CalcRenderOrder(IntVector2 coordinate, Vector2 offset, int interactionLayer = 0)
		{
			// Divides the pixel offset by the cell size to get cells, adds it to the grid
			// coordinate and rounds to the nearest cell, so an offset of one full cell in X moves
			// the key to the next column.
			var gridPos = (coordinate.ToVector2() + offset / LogicBoard.DefaultCellSize).Round();
			// Worked example: coordinate (2,3), zero offset, layer 0 gives 1000 * (2 + 300) + 500
			// = 302500, and layer 1 gives 302600. Rows step by 100000 and columns by 1000, so row
			// order wins only while X stays below 100. The layer term 100 * (5 + layer) stays
			// inside one cell's 1000-wide band only for layers -5 through 4.
			return 1000 * (gridPos.X + gridPos.Y * 100) + 100 * (5 + interactionLayer);
		}

		/// <summary>
		/// Returns the absolute board cells that both mechanics occupy. The result is lazy, so it
		/// is computed each time it is enumerated.
		/// </summary>
		public static IEnumerable<IntVector2> Intersect(IntVector2 position1, IMechanic mechanic1, IntVector2 position2, IMechanic mechanic2)
		{
			// Each key of Parts is a cell offset relative to the mechanic's position, so adding it
			// to the position gives an absolute cell. LINQ Intersect then yields each cell present
			// in both sequences only once, relying on IntVector2 equality. Example: mechanic1 at
			// (0,0) with parts (0,0) and (1,0), and mechanic2 at (1,0) with part (0,0), share only
			// cell (1,0).
			return (from partOffset in mechanic1.Parts.Keys select position1 + partOffset)
				.Intersect(
				from partOffset in mechanic2.Parts.Keys select position2 + partOffset);
		}

		/// <summary>
		/// Classifies how two mechanics overlap and reports the one on the lower interaction layer.
		/// It returns Undefined for a null input or for an overlap on equal layers, Apart when no
		/// cell is shared whatever the layers, Full when every cell of the lower mechanic is
		/// shared, and Partial otherwise.
		/// </summary>
		private static MechanicNesting CalcNesting<T>(
			IntVector2 position1, T mechanic1, IntVector2 position2, T mechanic2, out T lowMechanic)
			where T : class, IMechanic
		{
			// The out value must be assigned before any return. It stays null for Undefined and
			// Apart, so callers get a mechanic only with Full or Partial.
			lowMechanic = null;
			if (mechanic1 == null || mechanic2 == null) {
				return MechanicNesting.Undefined;
			}

			// Count enumerates the lazy intersection once, so the shared cells are counted only
			// here.
			int intersections = Intersect(position1, mechanic1, position2, mechanic2).Count();
			if (intersections == 0) {
				return MechanicNesting.Apart;
			}

			// When the layers are equal, neither mechanic can be called the lower one, so the
			// overlap is left Undefined and lowMechanic stays null.
			if (mechanic1.InteractionLayer == mechanic2.InteractionLayer) {
				return MechanicNesting.Undefined;
			}

			// Ties were excluded above, so the smaller layer value picks exactly one mechanic.
			lowMechanic = mechanic1.InteractionLayer < mechanic2.InteractionLayer ? mechanic1 : mechanic2;
			// Parts keys are unique and the intersection is distinct, so the count cannot exceed
			// the lower mechanic's part count. Example: a lower mechanic with 4 parts that shares
			// 4 cells is Full, and one that shares 2 is Partial.
			if (intersections >= lowMechanic.Parts.Count) {
				return MechanicNesting.Full;
			}

			return MechanicNesting.Partial;
		}

		/// <summary>
		/// Most kinds below get this same pair of checks. One is an extension on ICellContent and
		/// the other a plain static method on IMechanic, which must be called through the class
		/// name. Both throw ArgumentNullException for a null argument instead of returning false.
		/// </summary>
		public static bool IsBubble(this ICellContent content)
		{
			return CheckContent(content, Bubble.Id);
		}

		public static bool IsBubble(IMechanic mechanic)
		{
			return CheckContent(mechanic, Bubble.Id);
		}

		/// <summary>
		/// A null extraData throws NullReferenceException when ExtraId is read. The compiler picks
		/// the overload from the static type of the extra, so each extra class maps to one concrete
		/// mechanic.
		/// </summary>
		public static bool TryCreate(Node container, BubbleExtra extraData, out IMechanic bubble)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var bubbleType)) {
				bubble = new Bubble(container, bubbleType, extraData);
				return true;
			}

			bubble = null;
			return false;
		}

		public static bool IsBubblePack(this ICellContent content)
		{
			return CheckContent(content, BubblePack.Id);
		}

		public static bool IsBubblePack(IMechanic mechanic)
		{
			return CheckContent(mechanic, BubblePack.Id);
		}

		/// <summary>
		/// Same lookup-then-construct pattern, but the result is exposed as IBubblePack so callers
		/// get that narrower interface without casting.
		/// </summary>
		public static bool TryCreate(Node container, BubblePackExtra extraData, out IBubblePack bubblePack)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var bubblePackType)) {
				bubblePack = new BubblePack(container, bubblePackType, extraData);
				return true;
			}

			bubblePack = null;
			return false;
		}

		public static bool IsChain(this ICellContent content)
		{
			return CheckContent(content, Chain.Id);
		}

		public static bool IsChain(IMechanic mechanic)
		{
			return CheckContent(mechanic, Chain.Id);
		}

		/// <summary>
		/// Chain, ColorBrick, GravityCap, HardBrick, HardQuadSlices, Obstacle and SurpriseBox are
		/// all returned as IBlocker, so callers need the matching Is check to tell them apart.
		/// </summary>
		public static bool TryCreate(Node container, ChainExtra extraData, out IBlocker chain)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var chainType)) {
				chain = new Chain(container, chainType, extraData);
				return true;
			}

			chain = null;
			return false;
		}

		public static bool IsColorBrick(this ICellContent content)
		{
			return CheckContent(content, ColorBrick.Id);
		}

		public static bool IsColorBrick(IMechanic blocker)
		{
			return CheckContent(blocker, ColorBrick.Id);
		}

		public static bool TryCreate(Node container, ColorBrickExtra extraData, out IBlocker colorBrick)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var colorBrickType)) {
				colorBrick = new ColorBrick(container, colorBrickType, extraData);
				return true;
			}

			colorBrick = null;
			return false;
		}

		public static bool IsColorQuadSlices(this ICellContent content)
		{
			return CheckContent(content, ColorQuadSlices.Id);
		}

		public static bool IsColorQuadSlices(IMechanic mechanic)
		{
			return CheckContent(mechanic, ColorQuadSlices.Id);
		}

		public static bool TryCreate(Node container, ColorQuadSlicesExtra extraData, out IColorQuadSlices colorQuadSlices)
		{
			// Only the type lookup decides success. No other field of the extra is checked before
			// construction, so invalid extra contents surface in the constructor rather than as a
			// false result.
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId,
				out var colorQuadSlicesType)) {

				colorQuadSlices = new ColorQuadSlices(container, colorQuadSlicesType, extraData);
				return true;
			}

			colorQuadSlices = null;
			return false;
		}

		public static bool IsCoverFold(this ICellContent content)
		{
			return CheckContent(content, CoverFold.Id);
		}

		public static bool IsCoverFold(IMechanic mechanic)
		{
			return CheckContent(mechanic, CoverFold.Id);
		}

		public static bool TryCreate(Node container, CoverFoldExtra extraData, out ICoverFold coverFold)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var coverFoldType)) {
				coverFold = new CoverFold(container, coverFoldType, extraData);
				return true;
			}

			coverFold = null;
			return false;
		}

		public static bool IsCrawler(this ICellContent content)
		{
			return CheckContent(content, Crawler.Id);
		}

		public static bool IsCrawler(IMechanic mechanic)
		{
			return CheckContent(mechanic, Crawler.Id);
		}

		public static bool TryCreate(Node container, CrawlerExtra extraData, out ICrawler crawler)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var crawlerType)) {
				crawler = new Crawler(container, crawlerType, extraData);
				return true;
			}

			crawler = null;
			return false;
		}

		public static bool IsCrawlerArea(this ICellContent content)
		{
			return CheckContent(content, CrawlerArea.Id);
		}

		public static bool IsCrawlerArea(IMechanic mechanic)
		{
			return CheckContent(mechanic, CrawlerArea.Id);
		}

		public static bool TryCreate(Node container, CrawlerAreaExtra extraData, out ICrawlerArea crawlerArea)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var crawlerAreaType)) {
				crawlerArea = new CrawlerArea(container, crawlerAreaType, extraData);
				return true;
			}

			crawlerArea = null;
			return false;
		}

		/// <summary>
		/// Only a cell-content form exists for this check, and it compares against
		/// EmptyCellContent.Id.
		/// </summary>
		public static bool IsEmptyCellMechanic(this ICellContent content)
		{
			return CheckContent(content, EmptyCellContent.Id);
		}

		/// <summary>
		/// The static object.Equals returns true for the same reference, false when KindId is null,
		/// and otherwise calls KindId.Equals. Boxed value ids therefore match by value, and a null
		/// KindId yields false instead of throwing.
		/// </summary>
		private static bool CheckContent(IMechanic mechanic, object contentId)
		{
			if (mechanic == null) {
				throw new ArgumentNullException(nameof(mechanic));
			}

			// A null contentId would make every comparison meaningless, so it is rejected here
			// rather than returning false.
			if (contentId == null) {
				throw new ArgumentNullException(nameof(contentId));
			}

			return Equals(mechanic.KindId, contentId);
		}

		/// <summary>
		/// Same rules as the IMechanic overload, applied to cell content. Both null checks run
		/// before the comparison, so the exception always names the offending argument.
		/// </summary>
		private static bool CheckContent(ICellContent cellContent, object contentId)
		{
			if (cellContent == null) {
				throw new ArgumentNullException(nameof(cellContent));
			}

			if (contentId == null) {
				throw new ArgumentNullException(nameof(contentId));
			}

			return Equals(cellContent.KindId, contentId);
		}

		/// <summary>
		/// Returns a new instance on every call without any type lookup, so unlike the TryCreate
		/// overloads it cannot fail.
		/// </summary>
		public static ICellContent CreateEmptyCellContent()
		{
			return new EmptyCellContent();
		}

		public static bool IsGravityCap(this ICellContent content)
		{
			return CheckContent(content, GravityCap.Id);
		}

		public static bool IsGravityCap(IMechanic mechanic)
		{
			return CheckContent(mechanic, GravityCap.Id);
		}

		public static bool TryCreate(Node container, GravityCapExtra extraData, out IBlocker gravityCap)
		{
			// Like the others, a missing or unavailable type id leaves the out value null, so
			// callers must check the return value before using it.
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var gravityCapType)) {
				gravityCap = new GravityCap(container, gravityCapType, extraData);
				return true;
			}

			gravityCap = null;
			return false;
		}

		public static bool IsHardBrick(this ICellContent content)
		{
			return CheckContent(content, HardBrick.Id);
		}

		public static bool IsHardBrick(IMechanic mechanic)
		{
			return CheckContent(mechanic, HardBrick.Id);
		}

		public static bool TryCreate(Node container, HardBrickExtra extraData, out IBlocker hardBrick)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var hardBrickType)) {

				hardBrick = new HardBrick(container, hardBrickType, extraData);
				return true;
			}

			hardBrick = null;
			return false;
		}

		public static bool IsHardQuadSlices(this ICellContent content)
		{
			return CheckContent(content, HardQuadSlices.Id);
		}

		public static bool IsHardQuadSlices(IMechanic mechanic)
		{
			return CheckContent(mechanic, HardQuadSlices.Id);
		}

		public static bool TryCreate(Node container, HardQuadSlicesExtra extraData, out IBlocker hardQuadSlices)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var hardQuadSlicesType)) {
				hardQuadSlices = new HardQuadSlices(container, hardQuadSlicesType, extraData);
				return true;
			}

			hardQuadSlices = null;
			return false;
		}

		public static bool IsHardTrash(IMechanic mechanic)
		{
			return CheckContent(mechanic, HardTrash.Id);
		}

		public static bool IsHardTrash(this ICellContent content)
		{
			return CheckContent(content, HardTrash.Id);
		}

		/// <summary>
		/// Shares the IChip result type with Trash and the two innate trash kinds.
		/// </summary>
		public static bool TryCreate(Node container, HardTrashExtra extraData, out IChip chip)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var hardTrashType)) {
				// Only Lime.Exception from the constructor is caught; it is logged and the method
				// falls through to the null-and-false exit. Any other exception type propagates to
				// the caller.
				try {
					chip = new HardTrash(container, hardTrashType, extraData);
					return true;
				} catch(Lime.Exception e) {
					// The cast selects the Error overload that takes a System.Exception.
					Log.Instance.Error("Unable to create HardTrash", (System.Exception)e);
				}
			}

			chip = null;
			return false;
		}

		/// <summary>
		/// Only an IMechanic form of this check exists, with no cell-content extension.
		/// </summary>
		public static bool IsHardWall(IMechanic mechanic)
		{
			return CheckContent(mechanic, HardWall.Id);
		}

		public static bool TryCreate(Node container, HardWallExtra extraData, out IWall hardWall)
		{
			// A wall with an Undefined anchor is rejected before the type lookup runs, so the
			// manager is never queried for such data even when its id is valid.
			if (extraData.Anchor == Direction.Undefined) {
				hardWall = null;
				return false;
			}
			
			// Both failure paths end the same way, with a null wall and false, so callers cannot
			// tell a bad anchor from an unknown id.
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var hardWallType)) {
				hardWall = new HardWall(container, hardWallType, extraData);
				return true;
			}

			hardWall = null;
			return false;
		}

		public static bool IsHoodedQuadSlices(this ICellContent content)
		{
			return CheckContent(content, HoodedQuadSlices.Id);
		}

		public static bool IsHoodedQuadSlices(IMechanic mechanic)
		{
			return CheckContent(mechanic, HoodedQuadSlices.Id);
		}

		public static bool TryCreate(Node container, HoodedQuadSlicesExtra extraData, out IHoodedQuadSlices hoodedQuadSlices)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var hoodedQuadSlicesType)) {

				hoodedQuadSlices = new HoodedQuadSlices(container, hoodedQuadSlicesType, extraData);
				return true;
			}

			hoodedQuadSlices = null;
			return false;
		}

		public static bool IsInfinityMarbleDamager(this ICellContent content)
		{
			return CheckContent(content, InfinityMarbleDamager.Id);
		}

		public static bool IsInfinityMarbleDamager(IMechanic mechanic)
		{
			return CheckContent(mechanic, InfinityMarbleDamager.Id);
		}

		/// <summary>
		/// Returned as IColorDamager, the same interface MarbleDamager uses, so the Is checks tell
		/// the two apart.
		/// </summary>
		public static bool TryCreate(Node container, InfinityMarbleDamagerExtra extraData, out IColorDamager infinityMarbleDamager)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var infinityMarbleDamagerType)) {

				infinityMarbleDamager = new InfinityMarbleDamager(container, infinityMarbleDamagerType, extraData);
				return true;
			}

			infinityMarbleDamager = null;
			return false;
		}

		public static bool IsInfinitySlices(this ICellContent content)
		{
			return CheckContent(content, InfinitySlices.Id);
		}

		public static bool IsInfinitySlices(IMechanic mechanic)
		{
			return CheckContent(mechanic, InfinitySlices.Id);
		}

		public static bool TryCreate(Node container, InfinitySlicesExtra extraData, out IInfinitySlices infinitySlices)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var infinitySlicesType)) {

				infinitySlices = new InfinitySlices(container, infinitySlicesType, extraData);
				return true;
			}

			infinitySlices = null;
			return false;
		}

		public static bool IsLinkedBrick(this ICellContent content)
		{
			return CheckContent(content, LinkedBrick.Id);
		}

		public static bool IsLinkedBrick(IMechanic mechanic)
		{
			return CheckContent(mechanic, LinkedBrick.Id);
		}

		/// <summary>
		/// Plain linked and synced linked bricks have separate factories and separate result
		/// interfaces.
		/// </summary>
		public static bool TryCreate(Node container, LinkedBrickExtra extraData, out ILinkedBrick linkedBrick)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var linkedBrickType)) {

				linkedBrick = new LinkedBrick(container, linkedBrickType, extraData);
				return true;
			}

			linkedBrick = null;
			return false;
		}

		public static bool IsMarbleDamager(this ICellContent content)
		{
			return CheckContent(content, MarbleDamager.Id);
		}

		public static bool IsMarbleDamager(IMechanic mechanic)
		{
			return CheckContent(mechanic, MarbleDamager.Id);
		}

		public static bool TryCreate(Node container, MarbleDamagerExtra extraData, out IColorDamager marbleDamager)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var marbleDamagerType)) {

				marbleDamager = new MarbleDamager(container, marbleDamagerType, extraData);
				return true;
			}

			marbleDamager = null;
			return false;
		}

		public static bool IsMatchAround(this ICellContent content)
		{
			return CheckContent(content, MatchAround.Id);
		}

		public static bool IsMatchAround(IMechanic mechanic)
		{
			return CheckContent(mechanic, MatchAround.Id);
		}

		public static bool TryCreate(Node container, MatchAroundExtra extraData, out IMatchAround matchAround)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var matchAroundType)) {

				matchAround = new MatchAround(container, matchAroundType, extraData);
				return true;
			}

			matchAround = null;
			return false;
		}

		public static bool IsMovingHardTrash(IMechanic mechanic)
		{
			return CheckContent(mechanic, MovingHardTrash.Id);
		}

		public static bool IsMovingHardTrash(this ICellContent content)
		{
			return CheckContent(content, MovingHardTrash.Id);
		}

		public static bool TryCreate(Node container, MovingHardTrashExtra extraData, out IMovingHardTrash movingHardTrash)
		{
			// Uses the same guarded construction as HardTrash. A Lime.Exception thrown by the
			// constructor becomes a logged error and a false result instead of escaping.
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var movingHardTrashType)) {
				try {
					movingHardTrash = new MovingHardTrash(container, movingHardTrashType, extraData);
					return true;
				} catch(Lime.Exception e) {
					Log.Instance.Error("Unable to create MovingHardTrash", e);
				}
			}

			movingHardTrash = null;
			return false;
		}

		public static bool IsObstacle(this ICellContent content)
		{
			return CheckContent(content, Obstacle.Id);
		}

		public static bool IsObstacle(IMechanic mechanic)
		{
			return CheckContent(mechanic, Obstacle.Id);
		}

		public static bool TryCreate(Node container, ObstacleExtra extraData, out IBlocker obstacle)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var obstacleType)) {

				obstacle = new Obstacle(container, obstacleType, extraData);
				return true;
			}

			obstacle = null;
			return false;
		}

		public static bool IsPad(this ICellContent content)
		{
			return CheckContent(content, Pad.Id);
		}

		public static bool IsPad(IMechanic mechanic)
		{
			return CheckContent(mechanic, Pad.Id);
		}

		public static bool TryCreate(Node container, PadExtra extraData, out IPad pad)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var padType)) {

				pad = new Pad(container, padType, extraData);
				return true;
			}

			pad = null;
			return false;
		}

		public static bool IsPadPack(this ICellContent content)
		{
			return CheckContent(content, PadPack.Id);
		}

		public static bool IsPadPack(IMechanic mechanic)
		{
			return CheckContent(mechanic, PadPack.Id);
		}

		public static bool TryCreate(Node container, PadPackExtra extraData, out IPadPack padPack)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var padPackType)) {

				padPack = new PadPack(container, padPackType, extraData);
				return true;
			}

			padPack = null;
			return false;
		}

		/// <summary>
		/// Behaves like the other cell-content checks, even though the parameter is named
		/// cellContent here.
		/// </summary>
		public static bool IsPlague(this ICellContent cellContent)
		{
			return CheckContent(cellContent, Plague.Id);
		}

		public static bool IsPlague(IMechanic mechanic)
		{
			return CheckContent(mechanic, Plague.Id);
		}

		public static bool TryCreate(Node container, PlagueExtra extraData, out IPlague plague)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var plagueType)) {

				plague = new Plague(container, plagueType, extraData);
				return true;
			}

			plague = null;
			return false;
		}

		public static bool IsSpawnerDecorator(this ICellContent content)
		{
			return CheckContent(content, SpawnerDecorator.Id);
		}

		public static bool IsSpawnerDecorator(IMechanic mechanic)
		{
			return CheckContent(mechanic, SpawnerDecorator.Id);
		}

		public static bool TryCreate(Node container, SpawnerDecoratorExtra extraData, out ISpawnerDecorator spawnerDecorator)
		{
			// Unlike several other factories, this one has no blank line before the return, but
			// its logic is the same lookup-then-construct step.
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var spawnerDecoratorType)) {
				spawnerDecorator = new SpawnerDecorator(container, spawnerDecoratorType, extraData);
				return true;
			}
			spawnerDecorator = null;
			return false;
		}

		public static bool IsSurpriseBox(this ICellContent content)
		{
			return CheckContent(content, SurpriseBox.Id);
		}

		public static bool IsSurpriseBox(IMechanic mechanic)
		{
			return CheckContent(mechanic, SurpriseBox.Id);
		}

		public static bool TryCreate(Node container, SurpriseBoxExtra extraData, out IBlocker surpriseBox)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var surpriseBoxType)) {
				surpriseBox = new SurpriseBox(container, surpriseBoxType, extraData);
				return true;
			}

			surpriseBox = null;
			return false;
		}

		public static bool IsSyncLinkedBrick(this ICellContent content)
		{
			return CheckContent(content, SyncLinkedBrick.Id);
		}

		public static bool IsSyncLinkedBrick(IMechanic mechanic)
		{
			return CheckContent(mechanic, SyncLinkedBrick.Id);
		}

		public static bool TryCreate(Node container, SyncLinkedBrickExtra extraData, out ISyncLinkedBrick syncLinkedBrick)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var syncLinkedBrickType)) {
				syncLinkedBrick = new SyncLinkedBrick(container, syncLinkedBrickType, extraData);
				return true;
			}

			syncLinkedBrick = null;
			return false;
		}

		public static bool IsTrash(IMechanic mechanic)
		{
			return CheckContent(mechanic, Trash.Id);
		}

		public static bool IsTrash(this ICellContent content)
		{
			return CheckContent(content, Trash.Id);
		}

		public static bool TryCreate(Node container, TrashExtra extraData, out IChip chip)
		{
			// Construction is guarded, so a Lime.Exception during setup leaves the chip null and
			// returns false after logging.
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var trashType)) {
				try {
					chip = new Trash(container, trashType, extraData);
					return true;
				} catch(Lime.Exception e) {
					Log.Instance.Error("Unable to create Trash", (System.Exception)e);
				}
			}

			chip = null;
			return false;
		}

		public static bool IsTrashInnateLevelOne(IMechanic mechanic)
		{
			return CheckContent(mechanic, TrashInnateLevelOne.Id);
		}

		public static bool IsTrashInnateLevelOne(this ICellContent content)
		{
			return CheckContent(content, TrashInnateLevelOne.Id);
		}

		public static bool TryCreate(Node container, TrashInnateLevelOneExtra extraData, out IChip chip)
		{
			// Same guard as Trash. Only the logged message and the constructed class differ.
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var trashInnateLevelOneType)) {
				try {
					chip = new TrashInnateLevelOne(container, trashInnateLevelOneType, extraData);
					return true;
				} catch(Lime.Exception e) {
					Log.Instance.Error("Unable to create TrashInnateLevelOne", e);
				}
			}

			chip = null;
			return false;
		}

		public static bool IsTrashInnateLevelTwo(IMechanic mechanic)
		{
			return CheckContent(mechanic, TrashInnateLevelTwo.Id);
		}

		public static bool IsTrashInnateLevelTwo(this ICellContent content)
		{
			return CheckContent(content, TrashInnateLevelTwo.Id);
		}

		public static bool TryCreate(Node container, TrashInnateLevelTwoExtra extraData, out IChip chip)
		{
			// The level-two factory mirrors level one exactly, including the caught exception
			// type.
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var trashInnateLevelTwoType)) {
				try {
					chip = new TrashInnateLevelTwo(container, trashInnateLevelTwoType, extraData);
					return true;
				} catch(Lime.Exception e) {
					Log.Instance.Error("Unable to create TrashInnateLevelTwo", e);
				}
			}

			chip = null;
			return false;
		}

		public static bool IsTrashPack(this ICellContent content)
		{
			return CheckContent(content, TrashPack.Id);
		}

		public static bool IsTrashPack(IMechanic mechanic)
		{
			return CheckContent(mechanic, TrashPack.Id);
		}

		/// <summary>
		/// Exposed as ITrashPack, while single trash pieces come back as IChip.
		/// </summary>
		public static bool TryCreate(Node container, TrashPackExtra extraData, out ITrashPack trashPack)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var trashPackType)) {

				trashPack = new TrashPack(container, trashPackType, extraData);
				return true;
			}

			trashPack = null;
			return false;
		}

		public static bool IsVoid(this ICellContent content)
		{
			return CheckContent(content, Void.Id);
		}

		public static bool IsVoid(IMechanic mechanic)
		{
			return CheckContent(mechanic, Void.Id);
		}

		/// <summary>
		/// The @ prefix lets the keyword void serve as a parameter name. The result is typed only
		/// as the base IMechanic.
		/// </summary>
		public static bool TryCreate(Node container, VoidExtra extraData, out IMechanic @void)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var voidType)) {
				@void = new Void(container, voidType, extraData);
				return true;
			}

			@void = null;
			return false;
		}

		public static bool IsWalker(this ICellContent content)
		{
			return CheckContent(content, Walker.Id);
		}

		public static bool IsWalker(IMechanic mechanic)
		{
			return CheckContent(mechanic, Walker.Id);
		}

		/// <summary>
		/// Walker and WalkerPath are built by separate factories from their own extra types, each
		/// with its own result interface.
		/// </summary>
		public static bool TryCreate(Node container, WalkerExtra extraData, out IWalker walker)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var walkerType)) {
				walker = new Walker(container, walkerType, extraData);
				return true;
			}

			walker = null;
			return false;
		}

		public static bool IsWalkerPath(IMechanic mechanic)
		{
			return CheckContent(mechanic, WalkerPath.Id);
		}

		public static bool IsWalkerPath(this ICellContent cellContent)
		{
			return CheckContent(cellContent, WalkerPath.Id);
		}

		/// <summary>
		/// The last factory follows the same rule as the others: success depends only on the type
		/// lookup, and the out value is null whenever false is returned.
		/// </summary>
		public static bool TryCreate(Node container, WalkerPathExtra extraData, out IWalkerPath walkerPath)
		{
			if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var walkerPathType)) {
				walkerPath = new WalkerPath(container, walkerPathType, extraData);
				return true;
			}

			walkerPath = null;
			return false;
		}
	}
}
