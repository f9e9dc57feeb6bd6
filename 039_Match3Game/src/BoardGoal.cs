/*
 * Represents one level objective and builds the full set for a level. GetGoals reads a LevelInfo
 * and a freshly loaded LogicBoard and creates one BoardGoal per non-zero or forced target. During
 * play, Update compares the Current delegate with Target to set IsCompleted, which raises
 * Completed. Update also subtracts SuspendedCount to decide what the bound widget shows and which
 * animation it runs. BindTo must attach the widget before Update can drive its number fields.
 * Update, GetCurrent and BindTo all invoke Current, so it must be non-null when they are called.
 */
namespace Match3.Game
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Cyvinix.Core1.Common.CitronLifeCycle;
	using Cyvinix.Core1.Common.Extensions;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using Match3.Game.Mechanics;

	public class BoardGoal
	{
		/// <summary>
		/// Set through IsCompleted from raw progress (current &gt;= Target).
		/// </summary>
		private bool isCompleted;
		/// <summary>
		/// Completion as displayed: counts only after suspended items are subtracted and the
		/// animation predicate allows it. Once this and isCompleted are both true, Update stops
		/// recalculating either flag.
		/// </summary>
		private bool isViewCompleted;
		/// <summary>
		/// Makes Remind play its animation at most once per instance.
		/// </summary>
		private bool isAlreadyReminded = false;
		/// <summary>
		/// Displayed count (current minus suspended) from the last Update; the next Update compares
		/// against it to decide whether to play GetUpdate or CountCompleted.
		/// </summary>
		private int currentForView;
		/// <summary>
		/// Baseline captured by RegisterOriginalHitPoints; stays 0 until then, which makes
		/// CompletionInHitPoints return 0.
		/// </summary>
		private int originalHitPoints;
		private Widget view_GoalGroup;
		/// <summary>
		/// These helpers find INumberAcceptor descendants of GoalGroup tagged GoalLeft, GoalCurrent
		/// and GoalTarget; they are null while no view is bound.
		/// </summary>
		private LimeReferenceHelper<INumberAcceptor> goalLeftHelper;
		private LimeReferenceHelper<INumberAcceptor> goalCurrentHelper;
		private LimeReferenceHelper<INumberAcceptor> goalTargetHelper;
		/// <summary>
		/// Last numbers Update wrote to the left and current acceptors, so it rewrites them only
		/// when they change.
		/// </summary>
		private int goalLeft;
		private int goalCurrent;
		public readonly ISkinner Skinner;

		public int CurrentForView => currentForView;

		/// <param name="type">Goal type.</param>
		/// <param name="target">Initial value.</param>
		/// <param name="current">Delegate for get current progress, or null to use complete BoardGoal as sign of progress.</param>
		/// <param name="hitPoints">Delegate for get current percentage (the value from 0 to target), or null for simulate.</param>
		public BoardGoal(GoalType type, int target, Func<int> current, Func<int> hitPoints)
		{
			Type = type;
			Target = target;
			Current = current;
			HitPoints = hitPoints;
			// BuildMarkerId is passed as a delegate together with the goal type.
			Skinner = Match3.Game.Skinner.CreateBuilder(type, BuildMarkerId);
		}

		/// <summary>
		/// Maps the item kind through GetGoalType; marble goals from GetGoals are created this way.
		/// </summary>
		public BoardGoal(ItemKind itemKind, int target, Func<int> current, Func<int> hitPoints)
			: this(GetGoalType(itemKind), target, current, hitPoints)
		{}

		// No weak events, goal lives through the entire game session (in fake session as well!).
		public event EventHandler Completed;

		public GoalType Type { get; }
		public int Target { get; }
		public Func<int> Current { get; private set; }

		public Widget View { get; private set; }
		public Func<int> HitPoints { get; }

		public Func<string> GoalTextProvider { get; set; }
		/// <summary>
		/// A null predicate counts as true in Update.
		/// </summary>
		public Func<bool> GoalAnimationCompletePredicate { get; set; }
		/// <summary>
		/// Fraction of hit points removed since the baseline. For example, a baseline of 40 and a
		/// current 10 give 1 - 10/40 = 0.75. A zero baseline returns 0 instead of dividing.
		/// </summary>
		public float CompletionInHitPoints => originalHitPoints == 0 ? 0f : 1 - (float)HitPoints() / (float)originalHitPoints;

		/// <summary>
		/// Goals are appended in a fixed order, and every one starts with null Current and
		/// HitPoints delegates.
		/// </summary>
		public static List<BoardGoal> GetGoals(LevelInfo info, int maxCount)
		{
			// A forced goal is added even when its target is 0 or negative.
			void AddIfNeed(ICollection<BoardGoal> goals, GoalType goalType, int target, bool force)
			{
				if (force || target > 0) {
					goals.Add(new BoardGoal(goalType, target, null, null));
				}
			}

			// Every board count in this method passes false, while
			// IsGoalCompleteInCurrentLongboardArea passes true.
			LogicBoard board = Match3GlobalEnvironment.Instance.BoardProvider.GetBoard<LogicBoard>(info, 1);

			// Counts nested spawns whose goal type matches; only the plague goal uses it.
			int GetNestedGoalsCount(GoalType goalType, bool isLocal)
				=> board.GetNestedSpawns(isLocal)
					.Count(spawnKind => spawnKind.GetGoalType() == goalType);

			board.SpawnMoreStones = info.stones;
			List<BoardGoal> goals = new List<BoardGoal>();

			AddIfNeed(goals, GoalType.Score, info.scoreGoal, false);

			int hiddenObjects = board.NumHiddenObjects(false);
			if (hiddenObjects > 0) {
				goals.Add(new BoardGoal(GoalType.HiddenObject, hiddenObjects, null, null));
			}

			AddIfNeed(goals, GoalType.Walker, board.GetMechanicTargetsLeft<Common.Extra.WalkerExtra>(false), false);
			AddIfNeed(goals, GoalType.Butter, board.NumCellsToFillWithButter(false), false);

			// Assume stones should always be seen on board. Even if there are no corner stones on gameboard and in LevelInfo all stones are counted.
			AddIfNeed(goals, GoalType.Drop, board.NumCornerstones(false), info.stones > 0);

			AddIfNeed(goals, GoalType.Crawler, board.GetMechanicsCount<Common.Extra.CrawlerExtra>(false), false);

			int pads = board.GetMechanicsCount<Common.Extra.PadExtra>(false);
			int padPied = board.GetMechanicTargetsLeft<Common.Extra.PadPackExtra>(false);
			// Pads and pack targets share one goal. For example, 3 pads and 2 pack targets give a
			// target of 5. The goal is forced whenever packs are present.
			AddIfNeed(goals, GoalType.Pad, pads + padPied, padPied > 0);

			int bubbles = board.GetMechanicsCount<Common.Extra.BubbleExtra>(false);
			int bubblePied = board.GetMechanicTargetsLeft<Common.Extra.BubblePackExtra>(false);
			AddIfNeed(goals, GoalType.Bubble, bubbles + bubblePied, bubblePied > 0);

			// One dictionary is reused for three goal families and cleared between them so entries
			// don't carry over. Each entry becomes a separate goal whose target is that entry's
			// count, and the keys are ignored.
			var matchAroundGoals = new Dictionary<string, int>();
			if (board.NumMatchAroundsHits(false, matchAroundGoals) > 0) {
				foreach (var (_, count) in matchAroundGoals) {
					goals.Add(new BoardGoal(GoalType.MatchAround, count, null, null));
				}
			}

			matchAroundGoals.Clear();
			if (board.NumHoodedQuadSlicesHits(false, matchAroundGoals) > 0) {
				foreach (var (_, count) in matchAroundGoals) {
					goals.Add(new BoardGoal(GoalType.HoodedQuadSlices, count, null, null));
				}
			}

			matchAroundGoals.Clear();
			if (board.NumColorQuadSlicesHits(false, matchAroundGoals) > 0) {
				foreach (var (_, count) in matchAroundGoals) {
					goals.Add(new BoardGoal(GoalType.ColorQuadSlices, count, null, null));
				}
			}

			AddIfNeed(goals, GoalType.Res1, info.resource1Goal, false);
			AddIfNeed(goals, GoalType.Res2, info.resource2Goal, false);
			AddIfNeed(goals, GoalType.Res3, info.resource3Goal, false);

			AddIfNeed(goals, GoalType.BonusLine, info.LineBonusGoal, false);
			AddIfNeed(goals, GoalType.BonusBomb, info.BombBonusGoal, false);
			AddIfNeed(goals, GoalType.BonusKite, info.KiteBonusGoal, false);
			AddIfNeed(goals, GoalType.BonusLightning, info.LightningBonusGoal, false);
			AddIfNeed(goals, GoalType.AnyBonus, info.AnyBonusGoal, false);
			AddIfNeed(goals, GoalType.Trash, info.TrashGoal, false);
			AddIfNeed(goals, GoalType.TrashInnateLevelOne, info.TrashInnateLevelOneGoal, false);
			AddIfNeed(goals, GoalType.TrashInnateLevelTwo, info.TrashInnateLevelTwoGoal, false);
			AddIfNeed(goals, GoalType.HardTrash, info.HardTrashGoal, false);
			AddIfNeed(goals, GoalType.MovingHardTrash, info.MovingHardTrashGoal, false);
			AddIfNeed(goals, GoalType.TrashPack, info.TrashPackGoal, false);
			AddIfNeed(goals, GoalType.Obstacle, info.ObstacleGoal, false);
			AddIfNeed(goals, GoalType.Waffle, info.WaffleGoal, false);
			AddIfNeed(goals, GoalType.Ice, info.IceGoal, false);
			AddIfNeed(goals, GoalType.GravityCap, info.GravityCapGoal, false);
			AddIfNeed(goals, GoalType.Eggs, board.NumGalantineEggs(false), false);
			AddIfNeed(goals, GoalType.HardBrick, board.GetMechanicsCount<Common.Extra.HardBrickExtra>(false), false);
			AddIfNeed(goals, GoalType.HardQuadSlices, board.GetMechanicsCount<Common.Extra.HardQuadSlicesExtra>(false), false);
			AddIfNeed(goals, GoalType.ColorBrick, board.GetMechanicsCount<Common.Extra.ColorBrickExtra>(false), false);
			AddIfNeed(goals, GoalType.PadPack, info.PadPackGoal, false);
			AddIfNeed(goals, GoalType.SyncLinkedBrick, board.GetMechanicsCount<Common.Extra.SyncLinkedBrickExtra>(false), false);
			AddIfNeed(goals, GoalType.CoverFold, info.CoverFoldGoal, false);
			AddIfNeed(goals, GoalType.MarbleDamager, info.MarbleDamagerGoal, false);
			AddIfNeed(goals, GoalType.SurpriseBox, board.GetMechanicsCount<Common.Extra.SurpriseBoxExtra>(false), false);

			// The InfinitySlices goal is forced when such mechanics are on the board, even if the
			// level's goal value is 0.
			bool force = board.GetMechanicsCount<Common.Extra.InfinitySlicesExtra>(false) > 0;
			AddIfNeed(goals, GoalType.InfinitySlices, info.InfinitySlicesGoal, force);

			// The saved kind is converted to an ItemKind and then to a goal type. The count is
			// used as the target even when it is 0.
			if (info.MarbleKindGoal > 0) {
				ItemKind kind = LevelInfo.TransformSavedItemKind(info.MarbleKindGoal);
				goals.Add(new BoardGoal(kind, info.MarbleCountGoal, null, null));
			}

			if (info.MarbleKindGoal2 > 0) {
				ItemKind kind = LevelInfo.TransformSavedItemKind(info.MarbleKindGoal2);
				goals.Add(new BoardGoal(kind, info.MarbleCountGoal2, null, null));
			}

			// This goal is added whenever the flag is set, with the board's desert cell count as
			// its target.
			if (info.DesertGoal) {
				goals.Add(new BoardGoal(GoalType.Desert, board.NumDesertCells(), null, null));
			}

			if (info.PlagueGoal) {
				int plagues = board.GetMechanicsCount<Common.Extra.PlagueExtra>(false)
					+ GetNestedGoalsCount(GoalType.Plague, false);

				goals.Add(new BoardGoal(GoalType.Plague, plagues, null, null));
			}

			// A positive result from Reduce is only logged; the list is still returned.
			if (goals.Reduce(maxCount) > 0) {
				Console.WriteLine($"WARNING: more than {maxCount} goals at {info.StatisticsKey}!");
			}

			return goals;
		}

		/// <summary>
		/// Horizontal and vertical bombs share BonusLine. Any other kind yields NonGoal.
		/// </summary>
		public static GoalType GetBonusGoalType(ItemKind itemKind)
		{
			switch (itemKind) {
				case ItemKind.ItemFlashBombKind:
					return GoalType.BonusLightning;
				case ItemKind.HorizontalBomb:
				case ItemKind.VerticalBomb:
					return GoalType.BonusLine;
				case ItemKind.AreaBomb:
					return GoalType.BonusBomb;
				case ItemKind.Kite:
					return GoalType.BonusKite;
				default:
					return GoalTypeHelper.NonGoal;
			}
		}

		/// <summary>
		/// Shifts the numeric value, so ItemKind value 1 becomes GoalType value 5 (1 - 1 + 5).
		/// GetGoalItemKind reverses it exactly (5 - 5 + 1 = 1).
		/// </summary>
		public static GoalType GetGoalType(ItemKind itemKind) => (GoalType)((int)itemKind - 1 + 5);

		public static ItemKind GetGoalItemKind(GoalType type) => (ItemKind)((int)type - 5 + 1);

		/// <summary>
		/// Returns the goal name alone when no mechanic type is registered for it; otherwise it
		/// appends the mechanic's skin id to the name.
		/// </summary>
		private static string BuildMarkerId(GoalType goal)
		{
			if (!Common.Components.Mechanics.MechanicTypesManager.Instance.TryGetAvailableMechanicTypeByGoalType(
					goal, out var mechanicType)) {
				return goal.ToString();
			}

			return goal + mechanicType.GetSkinId();
		}

		/// <summary>
		/// Clears only the view and the progress delegate. Completion flags, cached numbers and the
		/// helpers are left unchanged.
		/// </summary>
		public void Reset()
		{
			View = null;
			Current = null;
		}

		/// <summary>
		/// Completed is raised only on a false-to-true change. Setting true again, or setting
		/// false, raises nothing.
		/// </summary>
		public bool IsCompleted
		{
			get { return isCompleted; }

			set
			{
				if (isCompleted != value) {
					isCompleted = value;
					if (value) {
						Completed?.Invoke(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Invoked directly by GetCurrent when withSuspended is true; Update and BindTo go through
		/// GetSuspendedCount, which treats null as 0.
		/// </summary>
		public Func<int> SuspendedCount { get; set; }

		/// <summary>
		/// Clamping happens before the suspended count is subtracted, so the result can go below
		/// zero. For example, Target 10, Current 12 and suspended 3 give min(12, 10) - 3 = 7.
		/// </summary>
		public int GetCurrent(bool clamped, bool withSuspended)
		{
			int value = clamped ? Current().Clamp(0, Target) : Current();

			if (!withSuspended) {
				return value;
			}

			return value - SuspendedCount();
		}

		/// <summary>
		/// Update state and bound view if any.
		/// </summary>
		public void Update()
		{
			int current = Current();
			var suspendedCount = GetSuspendedCount();
			// After both flags are set, only the CountCompleted animation can run, and IsCompleted
			// is never reset here.
			if (IsCompleted && isViewCompleted) {
				// continue animation but without changing not-goal text fields!
				if (Type != GoalType.Score && Type != GoalType.BonusBomb && Type != GoalType.BonusKite &&
					Type != GoalType.BonusLightning && Type != GoalType.BonusLine && Type != GoalType.AnyBonus &&
					View != null &&
					current - suspendedCount > currentForView &&
					(view_GoalGroup.CurrentAnimation != "Complete" || !view_GoalGroup.DefaultAnimation.IsRunning)) {

					view_GoalGroup.RunAnimation("CountCompleted");
				}
			} else {
				// Logical and displayed completion can differ. For example, with Target 5, current
				// 5 and suspended 2, Completed fires, but the view shows 3 with 2 left and plays
				// no Complete animation.
				IsCompleted = current >= Target;
				isViewCompleted = current - suspendedCount >= Target && 
					(GoalAnimationCompletePredicate?.Invoke() ?? true);

				if (View != null) {
					if (!isViewCompleted) {
						// GetUpdate runs only when the displayed count differs from the previous
						// Update.
						if (current - suspendedCount != currentForView) {
							view_GoalGroup.RunAnimation("GetUpdate");
						}

						if (goalLeftHelper != null && goalLeft != Target - (current - suspendedCount)) {
							goalLeft = Target - (current - suspendedCount);
							foreach (var accessor in goalLeftHelper.EnumerateReferencedInstances()) {
								accessor.Number = goalLeft;
							}
						}

						if (goalCurrentHelper != null && goalCurrent != current - suspendedCount) {
							goalCurrent = current - suspendedCount;
							foreach (var accessor in goalCurrentHelper.EnumerateReferencedInstances()) {
								accessor.Number = goalCurrent;
							}
						}
					} else if (GoalAnimationCompletePredicate?.Invoke() ?? true) {
						view_GoalGroup.RunAnimation("Complete");
					}
				}
			}
			// Runs on both branches, so the completed branch also compares against the newest
			// count.
			currentForView = current - suspendedCount;
		}

		/// <summary>
		/// Display goals reminder animation only once.
		/// </summary>
		public void Remind()
		{
			// Returns without effect when no view is bound or the animation has already played.
			if (View == null || isAlreadyReminded) {
				return;
			}

			isAlreadyReminded = true;
			View.RunAnimation("Remind");
		}

		/// <summary>
		/// Bind view to update UI.
		/// </summary>
		public void BindTo(Widget view)
		{
			View = view;
			if (View != null) {
				// The bound widget must have a child named GoalGroup.
				view_GoalGroup = View["GoalGroup"];
				view_GoalGroup.RunAnimation("Normal");

				// This local goalLeft holds raw progress, not the remaining count. With Target 10,
				// progress 4 and suspended 1, the widget shows left 7, current 3 and target 10.
				int goalLeft = Current();
				int suspendedCount = GetSuspendedCount();

				// Each helper searches GoalGroup's descendants for its tag, and its acceptors are
				// filled immediately.
				goalLeftHelper = new LimeReferenceHelper<INumberAcceptor>(
					new OnceCitronLifeCycleProvider(view_GoalGroup),
					string.Empty, ReferenceTargetPathTypeEnum.Descendants,
					false, true, "GoalLeft");
				foreach (var accessor in goalLeftHelper.EnumerateReferencedInstances()) {
					accessor.Number = (Target - (goalLeft - suspendedCount));
				}
				goalCurrentHelper = new LimeReferenceHelper<INumberAcceptor>(
					new OnceCitronLifeCycleProvider(view_GoalGroup),
					string.Empty, ReferenceTargetPathTypeEnum.Descendants,
					false, true, "GoalCurrent");
				foreach (var accessor in goalCurrentHelper.EnumerateReferencedInstances()) {
					accessor.Number = (goalLeft - suspendedCount);
				}
				goalTargetHelper = new LimeReferenceHelper<INumberAcceptor>(
					new OnceCitronLifeCycleProvider(view_GoalGroup),
					string.Empty, ReferenceTargetPathTypeEnum.Descendants,
					false, true, "GoalTarget");
				foreach (var accessor in goalTargetHelper.EnumerateReferencedInstances()) {
					accessor.Number = Target;
				}
			} else {
				// Binding null drops the group and all helpers, so Update then skips every view
				// step.
				view_GoalGroup = null;
				goalLeftHelper = null;
				goalCurrentHelper = null;
				goalTargetHelper = null;
			}
		}

		public int GetSuspendedCount() => SuspendedCount?.Invoke() ?? 0;

		/// <summary>
		/// Completes goals for cheat codes for tests
		/// </summary>
		public void CheatForceComplete()
		{
			// Replaces progress with a constant equal to Target, so the next Update marks the goal
			// complete.
			Current = () => Target;
		}

		public bool IsResourceGoal => GoalTypeGroups.Resources.Contains(Type);

		public bool IsGenericMarbleGoal => GoalTypeGroups.Marbles.Contains(Type);

		public bool IsAutoGoal => GoalTypeGroups.AutoGoals.Contains(Type);

		/// <summary>
		/// Without a HitPoints delegate the baseline stays at its previous value, initially 0.
		/// </summary>
		public void RegisterOriginalHitPoints()
		{
			if (HitPoints != null) {
				originalHitPoints = HitPoints();
			}
		}

		/// <summary>
		/// Each supported type checks the board's remaining targets, passing true. Any type not
		/// listed counts as complete.
		/// </summary>
		internal bool IsGoalCompleteInCurrentLongboardArea(PlayBoard board)
		{
			var isLastLongboardArea = board.CurrentLongboardAreaIndex == board.LongboardAreas.Count - 1;
			switch (Type) {
				case GoalType.Obstacle:
					return board.NumBlockedCells(CellBlocker.Obstacle, true) == 0;
				case GoalType.Desert:
					return board.NumBlockedCells(CellBlocker.Desert, true) == 0;
				case GoalType.Ice:
					return board.NumBlockedCells(CellBlocker.IceCube1, true)
						+ board.NumBlockedCells(CellBlocker.IceCube2, true)
						+ board.NumBlockedCells(CellBlocker.IceCube3, true) == 0;
				case GoalType.GravityCap:
					return board.GetMechanicTargetsLeft<Common.Extra.GravityCapExtra>(
						MechanicFactory.IsGravityCap, true) == 0;
				case GoalType.Trash:
					return board.GetMechanicTargetsLeft<Common.Extra.TrashExtra>(
						MechanicFactory.IsTrash, true) == 0;
				case GoalType.TrashInnateLevelOne:
					return board.GetMechanicTargetsLeft<Common.Extra.TrashInnateLevelOneExtra>(
						MechanicFactory.IsTrashInnateLevelOne, true) == 0;
				case GoalType.TrashInnateLevelTwo:
					return board.GetMechanicTargetsLeft<Common.Extra.TrashInnateLevelTwoExtra>(
						MechanicFactory.IsTrashInnateLevelTwo, true) == 0;
				case GoalType.HardTrash:
					return board.GetMechanicTargetsLeft<Common.Extra.HardTrashExtra>(
						MechanicFactory.IsHardTrash, true) == 0;
				case GoalType.MovingHardTrash:
					return board.GetMechanicTargetsLeft<Common.Extra.MovingHardTrashExtra>(
						MechanicFactory.IsMovingHardTrash, true) == 0;
				// Assured spawns of plague count as remaining, so plague isn't complete while any
				// are still due.
				case GoalType.Plague:
					return board.GetMechanicsCount<Common.Extra.PlagueExtra>(true)
						+ board.SpawnerMechanicsManager.GetAssuredSpawnCount(
							spawnKind => spawnKind.GetGoalType() == Type, true) == 0;
				case GoalType.Waffle:
					return !board.AreWafflesOnBoard(true);
				case GoalType.Walker:
					return board.GetMechanicTargetsLeft<Common.Extra.WalkerExtra>(
						MechanicFactory.IsWalker, true) == 0;
				case GoalType.PadPack:
					return board.GetMechanicTargetsLeft<Common.Extra.PadPackExtra>(
						MechanicFactory.IsPadPack, true) == 0;
				case GoalType.SyncLinkedBrick:
					return board.GetMechanicTargetsLeft<Common.Extra.SyncLinkedBrickExtra>(
						MechanicFactory.IsSyncLinkedBrick, true) == 0;
				case GoalType.CoverFold:
					return board.NumCoverFolds(true) == 0;
				case GoalType.MarbleDamager:
					return board.GetMechanicsCount<Common.Extra.MarbleDamagerExtra>(
						MechanicFactory.IsMarbleDamager, true) == 0;
				case GoalType.SurpriseBox:
					return board.GetMechanicsCount<Common.Extra.SurpriseBoxExtra>(
						MechanicFactory.IsSurpriseBox, true) == 0;
				case GoalType.Res1:
				case GoalType.Res2:
				case GoalType.Res3:
				case GoalType.Marble1:
				case GoalType.Marble2:
				case GoalType.Marble3:
				case GoalType.Marble4:
				case GoalType.Marble5:
				case GoalType.Marble6:
				case GoalType.Marble7:
				case GoalType.Marble8:
					// Resource and marble types are converted back to item kinds. If the kind can
					// still spawn and this is not the last area, the goal counts as complete.
					// Otherwise it is complete only when no longboard-exclusive cell holds an item
					// of that kind.
					var itemKind = GetGoalItemKind(Type);
					if (board.IsItemKindAllowed(itemKind) && !isLastLongboardArea) {
						return true;
					}
					foreach (Cell cell in board.EnumerateCells()) {
						if (cell.isLongboardExclusive) {
							var item = cell.Item;
							if (item?.kind == itemKind) {
								return false;
							}
						}
					}
					return true;
				default:
					return true;
			}
		}
	}
}
