/*
 * Scores how much a bonus of a given kind would achieve if used at each valid board cell.
 * RebuildValuenessMap first sorts cells into butter sets and looks for an unblocked drop when
 * those goals apply. Then, for each pivot cell, it walks the bonus's area of effect and asks
 * GetPositionValueness to score each affected cell. That score combines item, galantine and
 * mechanic scores, and CalcDistanceToCornerstone is used to mark cells above a drop as goals.
 * Results go into one reused CellValueness array: Local for each affected cell and Accumulated for
 * each pivot. The per-run sets live in fields and are cleared at the start of each rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Extensions;
using Lime;

namespace Match3.Game
{
    internal class KiteAnalyzer
    {
        private static Match3GlobalEnvironment.GameConfiguration GameConfig => Match3GlobalEnvironment.Instance.Config;
        private static Match3GlobalEnvironment.BonusConfiguration BonusConfig => Match3GlobalEnvironment.Instance.BonusConfig;

        /// <summary>
        /// Passed as the goal filter when a cell is already a goal; an empty filter makes
        /// GetMechanicValueness accept every goal type.
        /// </summary>
        private static readonly IList<GoalType> NoGoalTypes = new List<GoalType>(0);

        /// <summary>
        /// Goal type reported by a mechanic that passes any filter.
        /// </summary>
        private const GoalType AnyGoalType = (GoalType)(-1);

        /// <summary>
        /// Valid cells where butter can spread, split by whether they already hold butter; filled
        /// only when the goals include butter.
        /// </summary>
        private readonly HashSet<IntVector2> butterSources;
        private readonly HashSet<IntVector2> butterTargets;

        /// <summary>
        /// The same split for cells where butter cannot spread.
        /// </summary>
        private readonly HashSet<IntVector2> butterSourcesBlocked;
        private readonly HashSet<IntVector2> butterTargetsBlocked;

        /// <summary>
        /// Positions already searched for a path to a drop, so each one is searched at most once
        /// per rebuild.
        /// </summary>
        private readonly HashSet<IntVector2> checkedForCornerstonePaths;
        /// <summary>
        /// Positions found to lie on a non-teleported path to a drop within the configured length;
        /// they count as goals.
        /// </summary>
        private readonly HashSet<IntVector2> cornerstonePaths;

        private readonly PlayBoard playBoard;
        private readonly Mechanics.CoverFoldManager coverFoldManager;

        /// <summary>
        /// Reused across rebuilds while the board size stays the same; GetCellsValuenessMap returns
        /// this array itself, so a later call overwrites an earlier result.
        /// </summary>
        private Size kiteCacheSize;
        private CellValueness[,] kiteCache;

        /// <summary>
        /// True once any valid cell holds an unblocked drop item; it enables the drop-path check in
        /// GetPositionValueness.
        /// </summary>
        private bool hasNonBlockedDropInArea;

        public KiteAnalyzer(PlayBoard playBoard, Mechanics.CoverFoldManager coverFoldManager)
        {
            butterSources = new HashSet<IntVector2>();
            butterTargets = new HashSet<IntVector2>();

            butterSourcesBlocked = new HashSet<IntVector2>();
            butterTargetsBlocked = new HashSet<IntVector2>();

            checkedForCornerstonePaths = new HashSet<IntVector2>();
            cornerstonePaths = new HashSet<IntVector2>();

            this.playBoard = playBoard;
            this.coverFoldManager = coverFoldManager;
        }

        /// <summary>
        /// Rebuilds and returns the map indexed [x, y]; bonusKind selects the area of effect,
        /// withButter switches the butter rules for each pivot, and goalTypes are the goals that
        /// raise scores.
        /// </summary>
        public CellValueness[,] GetCellsValuenessMap(ItemKind bonusKind, bool withButter, IEnumerable<GoalType> goalTypes)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            RebuildValuenessMap(bonusKind, withButter, goalTypes);
            sw.Stop();
            return kiteCache;
        }

        private void RebuildValuenessMap(ItemKind bonusKind, bool withButter, IEnumerable<GoalType> goals)
        {
            var size = new Size(playBoard.Width, playBoard.Height);

            // Allocates only on first use or after a board resize; otherwise the old values are
            // cleared below.
            if (kiteCache == null || kiteCacheSize != size)
            {
                kiteCacheSize = size;
                kiteCache = new CellValueness[size.Width, size.Height];
            }

            kiteCache.Fill(default(CellValueness));
            butterSources.Clear();
            butterTargets.Clear();

            butterSourcesBlocked.Clear();
            butterTargetsBlocked.Clear();

            checkedForCornerstonePaths.Clear();
            cornerstonePaths.Clear();

            hasNonBlockedDropInArea = false;

            // Materialized once because the goals are searched many times per cell.
            var goalTypesList = goals.ToList();
            var containsDrop = goalTypesList.Contains(GoalType.Drop);
            var containsButter = goalTypesList.Contains(GoalType.Butter);

            var positions = playBoard.SpecificCellPositions(playBoard.IsValidCell).ToList();

            var mechanicGroupsVisited = new Dictionary<int, int>();
            var accumulatedGroups = new HashSet<int>();

            var cachedChecked = new HashSet<Mechanics.IMechanic>();
            var aoeCache = new List<IntVector2>();

            // The butter sets and the drop flag are built only for those goals; without them the
            // sets stay empty and no cell becomes a goal through them.
            if (containsButter || containsDrop)
            {
                foreach (var position in positions)
                {
                    var cell = playBoard.GetCell(position);
                    if (containsButter)
                    {
                        var drain = cell.CanSpreadButterHere()
                            ? cell.hasButter ? butterSources : butterTargets
                            : cell.hasButter ? butterSourcesBlocked : butterTargetsBlocked;

                        drain.Add(position);
                    }

                    // The guard stops a later cell from clearing the flag once an earlier cell has
                    // set it.
                    if (containsDrop && !hasNonBlockedDropInArea)
                    {
                        hasNonBlockedDropInArea = cell.blocked == CellBlocker.None && cell.Item?.kind == ItemKind.ItemCornerstoneKind;
                    }
                }
            }

            var withBonus = bonusKind.IsBonus();

            // Each valid cell is treated as a pivot where the bonus would be used.
            foreach (var position in positions)
            {
                // With withButter, a pivot counts as filled with butter unless butter is blocked
                // there; otherwise only a bonus used on a free butter source counts.
                var positionButter = withButter
                    ? !butterTargetsBlocked.Contains(position) && !butterSourcesBlocked.Contains(position)
                    : withBonus && butterSources.Contains(position);
                var acc = 0;

                // The area is kept in a list so it can be passed on as the effect area for
                // mechanics in GetPositionValueness.
                aoeCache.AddRange(AreaOfEffects(bonusKind, position));
                foreach (var effectPosition in aoeCache)
                {
                    var effectPositionCell = playBoard.GetCellSafe(effectPosition);

                    // Skips positions off the board (null cell) and cells locked by a longboard.
                    if (effectPositionCell?.isLockedByLongboard != false)
                        continue;

                    // Local is overwritten by each pivot whose area covers this cell, so it holds
                    // the score from the last such pivot.
                    ref var result = ref kiteCache[effectPosition.X, effectPosition.Y].Local;

                    var mechanic = default(Mechanics.IMechanic);

                    if (!playBoard.TryFindMechanic(effectPosition, out var mechanicPosition, out mechanic))
                    {
                        result = GetPositionValueness(effectPositionCell, positionButter, withButter, withBonus, goalTypesList, cachedChecked, aoeCache);
                        acc += result;
                    }
                    else
                    {
                        // A cell whose mechanic belongs to a cover-fold group is scored once per
                        // group for the whole rebuild, as the best score among the group's fold
                        // cells.
                        if (coverFoldManager.TryGetGroup(mechanic, out var group) && coverFoldManager.TryGetCoverFolds(group, out var coverFolds))
                        {
                            if (!mechanicGroupsVisited.TryGetValue(group, out var visited))
                            {
                                // A single-element area, so each fold mark is scored as if hit
                                // alone at its own position.
                                var mechanicArrayForLookup = new IntVector2[1];

                                foreach (var coverFold in coverFolds)
                                {
                                    // Finds the board position of this fold's mark; only the first
                                    // match is scored.
                                    foreach (var (markPosition, mechanicMark) in playBoard.Mechanics)
                                    {
                                        if (!coverFold.Equals(mechanicMark))
                                            continue;

                                        mechanicArrayForLookup[0] = markPosition;

                                        visited = visited.Max(GetPositionValueness(playBoard.GetCell(markPosition), positionButter, withButter, withBonus, goalTypesList, cachedChecked, mechanicArrayForLookup));
                                        break;
                                    }
                                }

                                mechanicGroupsVisited.Add(group, visited);
                            }

                            result = visited;
                            // Group scores are added once per pivot after the loop, so a group
                            // spanning several affected cells is not counted repeatedly.
                            accumulatedGroups.Add(group);
                        }
                        else
                        {
                            result = GetPositionValueness(effectPositionCell, positionButter, withButter, withBonus, goalTypesList, cachedChecked, aoeCache);
                            acc += result;
                        }
                    }
                }

                // For example, an area hitting two plain cells worth 3 and 5 and three cells of
                // one group worth 7 gives Accumulated 3 + 5 + 7 = 15.
                foreach (var accumulatedGroup in accumulatedGroups)
                {
                    acc += mechanicGroupsVisited.GetValueOrDefault(accumulatedGroup);
                }

                kiteCache[position.X, position.Y].Accumulated = acc;

                // This is per-pivot state; clearing cachedChecked lets the same mechanic score
                // again for the next pivot.
                accumulatedGroups.Clear();
                cachedChecked.Clear();
                aoeCache.Clear();
            }
        }

        /// <summary>
        /// Scores one cell in three steps. It first sets a goal flag from the butter sets and drop
        /// paths, then adds galantine and item scores, then takes the best score of any mechanic
        /// on, decorating or underlying the cell. checkedMechanic stops a mechanic already scored
        /// for the current pivot from scoring again. areaOfEffects is shifted into each mechanic's
        /// frame before the mechanic is asked.
        /// </summary>
        private int GetPositionValueness(Cell cell, bool willButterBeFilled, bool kiteWithButter, bool kiteWithBonus, List<GoalType> goalTypes, ISet<Mechanics.IMechanic> checkedMechanic, ICollection<IntVector2> areaOfEffects)
        {
            // Makes positions relative to offset; for example, (5,3) with offset (4,3) becomes
            // (1,0).
            ISet<IntVector2> OffsetTo(IEnumerable<IntVector2> source, IntVector2 offset) =>
                source.Select(position => position - offset).ToHashSet();

            int GetMarbleValueness(ItemKind itemKind, bool useGoal)
            {
                switch (itemKind)
                {
                    case ItemKind.ItemMarble1:
                        return useGoal ? GameConfig.Resource1GoalValueness : GameConfig.Resource1Valueness;
                    case ItemKind.ItemMarble2:
                        return useGoal ? GameConfig.Resource2GoalValueness : GameConfig.Resource2Valueness;
                    case ItemKind.ItemMarble3:
                        return useGoal ? GameConfig.Resource3GoalValueness : GameConfig.Resource3Valueness;
                    default:
                        // regular marble
                        return useGoal ? GameConfig.MarbleGoalValueness : GameConfig.MarbleValueness;
                }
            }

            var position = cell.Coordinate;

            // With willButterBeFilled, a cell is a goal if butter can spread to it. Otherwise a
            // blocked butter source is a goal only when no free source exists (with a bonus) or
            // when kiteWithButter is false (without one).
            var inGoal =
                kiteWithBonus
                    ? willButterBeFilled
                        ? butterTargets.Contains(position)
                        : butterSources.Count == 0 && butterSourcesBlocked.Contains(position)
                    : willButterBeFilled
                        ? butterTargets.Contains(position)
                        : !kiteWithButter && butterSourcesBlocked.Contains(position);

            // The drop-path result is cached: a position is searched at most once per rebuild and
            // is remembered if it lies on a path.
            if (hasNonBlockedDropInArea)
            {
                if (cornerstonePaths.Contains(position))
                    inGoal = true;
                else if (checkedForCornerstonePaths.Add(position))
                {
                    var (distance, teleported) = CalcDistanceToCornerstone(playBoard, position, GameConfig.KiteAnalysisPathUnderDropLength);

                    // Distance 0 means the cell itself holds the drop and -1 means no drop was
                    // reached, so neither marks a path; paths through a teleport are not counted.
                    if (distance > 0 && !teleported)
                    {
                        cornerstonePaths.Add(position);
                        inGoal = true;
                    }
                }
            }

            var valueness = 0;
            // Galantine and egg scores are added to the item score below; eggs also use the goal
            // score when the goals include Eggs.
            if (cell.IsGalantine || cell.IsOriginallyGalantine)
                valueness += inGoal ? GameConfig.GalantineGoalValueness : GameConfig.GalantineValueness;
            else if (cell.IsGalantineEgg || cell.IsOriginallyGalantineEgg)
                valueness += (inGoal || goalTypes.Contains(GoalType.Eggs)) ? GameConfig.GalantineGoalValueness : GameConfig.GalantineValueness;

            // An empty cell scores only when unblocked, and a drop item scores only when it is a
            // goal or its cell is blocked.
            if (cell.Item is null)
            {
                if (cell.blocked == CellBlocker.None)
                    valueness += inGoal ? GameConfig.EmptyCellGoalValueness : GameConfig.EmptyCellValueness;
            }
            else if (cell.Item.kind == ItemKind.ItemCornerstoneKind)
            {
                if (inGoal || cell.blocked != CellBlocker.None)
                    valueness += GameConfig.FrozenDropValueness;
            }
            else if (cell.Item.IsMarble)
            {
                var goalType = BoardGoal.GetGoalType(cell.Item.kind);
                valueness += GetMarbleValueness(cell.Item.kind, inGoal || goalTypes.Contains(goalType));
            }
            else if (cell.Item.IsBonusOrFlash)
            {
                var bonusGoalType = BoardGoal.GetBonusGoalType(cell.Item.kind);
                valueness += (inGoal || goalTypes.Contains(GoalType.AnyBonus) || goalTypes.Contains(bonusGoalType))
                    ? GameConfig.BonusGoalValueness
                    : GameConfig.BonusValueness;
            }

            // Once the cell is a goal, mechanics are scored for every goal type; otherwise only
            // for the listed goals.
            var forGoalTypesOnly = inGoal ? NoGoalTypes : goalTypes;
            Mechanics.IMechanic firstMechanic;

            var interactionLayerOfChecked = int.MinValue;
            // The mechanic found for this position is scored once per pivot, with the area shifted
            // to that mechanic's origin at firstMechanicPosition.
            if (playBoard.TryFindMechanic(position, out var firstMechanicPosition, out firstMechanic) && checkedMechanic.Add(firstMechanic))
            {
                var mechanicValueness = GetMechanicValueness(forGoalTypesOnly, firstMechanic,
                    OffsetTo(areaOfEffects, firstMechanicPosition));

                // A positive score replaces a lower item score. A zero score wipes the cell's
                // score and hides decorators and underlays whose layer is not above this
                // mechanic's.
                if (mechanicValueness > 0)
                    valueness = valueness.Max(mechanicValueness);
                else
                {
                    interactionLayerOfChecked = firstMechanic.InteractionLayer;
                    valueness = 0;
                }
            }

            // Shifted lazily and shared by decorators and underlays, which use the cell position
            // as their origin.
            ISet<IntVector2> adjustedAreaOfEffects = null;

            if (playBoard.Decorators.TryGetValue(position, out var decoratorMechanics))
            {
                foreach (var mechanic in decoratorMechanics.Where(checkedMechanic.Add))
                {
                    if (mechanic.InteractionLayer <= interactionLayerOfChecked)
                        continue;

                    adjustedAreaOfEffects ??= OffsetTo(areaOfEffects, position);
                    valueness = valueness.Max(GetMechanicValueness(forGoalTypesOnly, mechanic, adjustedAreaOfEffects));
                }
            }

            if (playBoard.Underlays.TryGetValue(position, out var underlayMechanics))
            {
                foreach (var mechanic in underlayMechanics.Where(checkedMechanic.Add))
                {
                    if (mechanic.InteractionLayer <= interactionLayerOfChecked)
                        continue;

                    adjustedAreaOfEffects ??= OffsetTo(areaOfEffects, position);
                    valueness = valueness.Max(GetMechanicValueness(forGoalTypesOnly, mechanic, adjustedAreaOfEffects));
                }
            }

            return valueness;
        }

        /// <summary>
        /// Horizontal and vertical bombs cover the pivot's whole row or column, and an area bomb
        /// covers the cells AreaBombExplosion returns for the configured radius. Any other kind
        /// covers only the pivot.
        /// </summary>
        private IEnumerable<IntVector2> AreaOfEffects(ItemKind bonusKind, IntVector2 pivot)
        {
            return bonusKind switch
            {
                ItemKind.AreaBomb => PositionsOfAreaBomb(pivot),
                ItemKind.HorizontalBomb => PositionsOfHorizontalLine(pivot),
                ItemKind.VerticalBomb => PositionsOfVerticalLine(pivot),
                _ => Enumerable.Repeat(pivot, 1)
            };
        }

        private IEnumerable<IntVector2> PositionsOfHorizontalLine(IntVector2 pivot)
        {
            // Yields every cell of the pivot's row from column 0; for example, width 4 gives x =
            // 0..3.
            pivot.X = 0;
            while (pivot.X < playBoard.Width)
            {
                yield return pivot;
                pivot.X++;
            }
        }

        private IEnumerable<IntVector2> PositionsOfVerticalLine(IntVector2 pivot)
        {
            // Yields every cell of the pivot's column from row 0.
            pivot.Y = 0;
            while (pivot.Y < playBoard.Height)
            {
                yield return pivot;
                pivot.Y++;
            }
        }

        private IEnumerable<IntVector2> PositionsOfAreaBomb(IntVector2 pivot)
        {
            return AreaBombExplosion.Explode(playBoard, pivot, BonusConfig.BombSettings.SingleBombRadius)
                .Select(cell => cell.Coordinate);
        }

        /// <summary>
        /// Returns the highest score the mechanic reports for the shifted area among goal types
        /// that pass the filter, or 0. For example, reports (Eggs, 5) and (Butter, 8) give 5 with
        /// filter [Eggs] and 8 with an empty filter.
        /// </summary>
        private static int GetMechanicValueness(IList<GoalType> forGoalTypesOnly, Mechanics.IMechanic mechanic, ISet<IntVector2> localEffect)
        {
            var allTypes = forGoalTypesOnly.Count == 0;

            var local = 0;

            foreach (var (mechanicGoalType, mechanicValueness) in mechanic.GetValueness(localEffect))
            {
                // Scores not above the current best are skipped before the filter is checked.
                if (local >= mechanicValueness)
                    continue;

                if ((allTypes || mechanicGoalType == AnyGoalType || forGoalTypesOnly.Contains(mechanicGoalType)))
                    local = mechanicValueness;
            }

            return local;
        }

        /// <summary>
        /// Depth-limited search backwards along fall, slide and teleport sources for a
        /// longboard-exclusive drop. It returns the shortest step count, or -1 when no drop is
        /// reached within maxSteps, and whether the chosen path used a teleport.
        /// </summary>
        private static (int, bool) CalcDistanceToCornerstone(LogicBoard board, IntVector2 from, int maxSteps)
        {
            var fromCell = board.GetCell(from);

            // At the drop itself the distance is 0 and the flag carries whether that cell is
            // blocked, which GetPositionValueness treats like a teleported path.
            if (fromCell?.Item?.kind == ItemKind.ItemCornerstoneKind && fromCell.isLongboardExclusive)
                return (0, fromCell.blocked != CellBlocker.None);

            var result = (-1, false);

            void CheckSource(IntVector2 p, bool viaTeleport = false)
            {
                if (!board.IsValidCell(p))
                    return;

                var (source, teleported) = CalcDistanceToCornerstone(board, p, maxSteps - 1);

                // Keeps a candidate only if it is strictly shorter than the best so far; for
                // example, a source at 2 gives 3, which replaces 4 but not another 3.
                if (source < 0 || result.Item1 > 0 && source + 1 >= result.Item1)
                    return;

                result = (source + 1, teleported || viaTeleport);
            }

            // Out of steps or off the board: no path.
            if (maxSteps == 0 || fromCell is null)
                return result;

            var isOverDirectSource = false;

            foreach (var direction in DirectionHelpers.AllDirections)
            {
                // A direct fall source behind a wall is not followed.
                if (DirectionHelpers.Contains(fromCell.FallSources, direction) && !board.IsWallInDirection(from, direction))
                {
                    CheckSource(from + DirectionHelpers.ToIntVector(direction));
                    isOverDirectSource = true;
                }
            }

            // Slide sources are tried only when no direct fall source exists and both config
            // switches allow it.
            if (!isOverDirectSource && GameConfig.CanDropSlide && GameConfig.KiteAnalysisPathUnderDropAsSlide)
            {
                foreach (var direction in DirectionHelpers.AllDiagonals)
                {
                    if (DirectionHelpers.Contains(fromCell.LeftSlideSources, direction) || DirectionHelpers.Contains(fromCell.RightSlideSources, direction))
                    {
                        CheckSource(from + DirectionHelpers.ToIntVector(direction));
                    }
                }
            }

            // (-1, -1) marks no teleport source.
            if (fromCell.teleportSource != new IntVector2(-1, -1))
                CheckSource(fromCell.teleportSource, true);

            return result;
        }

        /// <summary>
        /// Local holds the cell's own score as last written by a covering pivot; Accumulated holds
        /// the total over the area of a bonus used at this cell.
        /// </summary>
        internal struct CellValueness
        {
            public int Local;
            public int Accumulated;
        }
    }
}
