/*
 * Runs one match-3 level around a PlayBoard: it tracks goals and turn or time limits, plays the
 * intro and longboard area moves, opens booster hint overlays, runs the final cascade after a win,
 * and fills the level play summary that is flushed on close. Long sequences run as Lime task
 * coroutines on Root or the board. Most methods read the board field and the state property. The
 * state setter copies each new value into the board's monitor, so the board must be set before
 * state leaves Idle. Goal completions add board turn events, which GetWinEvents later reads. The
 * win path runs WinCascadeRoutine, whose final Finalize call reaches Win, and Win raises
 * LevelCompleted through ShowWinBar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Widgets;
using Lime;
using Yuzu;
using Toolbox = Lime.Toolbox;
using Button = Lime.Button;
using Frame = Lime.Frame;
using Log = Cyvinix.Core1.Common.Log;
using Widget = Lime.Widget;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Extra;
using EntriesDescription = Match3.Game.Common.Extra.EntriesDescription;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;
using Match3.Game.Tutorial;

namespace Match3.Game
{
	/// <summary>
	/// Implements both monitor interfaces on one object, so IMatch3HostMonitor.Change passes this
	/// same instance to the editor callback and then raises HostMonitorChanged. IContextSeeker lets
	/// context lookups search the board, this host, the reaction strategies and then the Root node
	/// tree.
	/// </summary>
	public class Match3HostController :
		IContextSeeker,
		IMatch3HostMonitorEditor,
		IMatch3HostMonitor
	{
		protected Frame boardContainer;
		internal PlayBoard board;

		protected int deliverStoneGoal;
		protected int eggsGoal;
		protected int fillWithButterGoal;
		protected bool hasTimeLimit;

		protected bool forceCheatWin;
		private bool forceCheatWinFast;
		private bool forceCheatWinFastWithResources;
		protected bool forceCheatLose;

		protected LevelInfo[] levelInfos;

		protected Widget topPanelNormal;
		protected Widget topPanel;
		protected Widget limitsText;
		protected Widget rewardPointEffectWidget;
		protected Widget resourceMultiplierEffectWidget;
		protected DateTimeOffset StartTime;

		/// <summary>
		/// Total time limit in seconds
		/// </summary>
		public float timeLimit;

		/// <summary>
		/// Elapsed game time in seconds.
		/// </summary>
		protected float gameClockElapsedTime;

		/// <summary>
		/// Elapsed real time
		/// </summary>
		protected float elapsedTime;

		/// <summary>
		/// Time left for completing the level in seconds
		/// </summary>
		protected float tileLeftForStatistics;

		protected int extraTime;
		protected float visibleTimeLimit;
		protected Scoremeter scoremeter;

		protected int finishTurns;
		protected int finishTurnsInitial;
		protected bool displayFinishTurns;

		protected bool perfectMatchHappened;

		protected int displayScore;
		protected float displayScoreUpdateTimer;

		public int previousAttempts;
		protected bool hasntBeatenYet;

		/// <summary>
		/// Counts bonus uses of four tracked kinds; OnFinishMatch3 adds its number of complete sets
		/// to the global all-bonus total.
		/// </summary>
		internal AllBonus allBonus = new AllBonus();
		/// <summary>
		/// Per-kind totals that OnFinishMatch3 copies into the global environment, one
		/// SetCollectedItemTotalCount call per entry.
		/// </summary>
		internal readonly Dictionary<ItemKind, int> collectedItemCount = new Dictionary<ItemKind, int>();

		protected int turnLimit;

		protected Widget goalsAndLimits;

		protected Widget matchMarblesSoundBox;
		protected Widget matchBonusesSoundBox;
		protected LimeReferenceHelper<INumberAcceptor> matchMarblesSoundBoxReferenceHelper;

		internal InGameTutorial inGameTutorialBase;

		protected bool takeLifeOnExit;
		protected bool lifeTaken;

		protected float shakeTimer;
		protected float shakeAmplitude;
		protected float shakeOfstLeft;
		protected float shakeOfsRight;
		protected bool shakeOfsResetLeft;

		protected FoundMove lastHintOffer;

		#region Winning / losing
		/// <summary>
		/// The value kept in innerState. ShouldDisplayAds tests Aborted, AboutToLose, Lose and Won,
		/// and UpdateLevelPlaySummary turns Aborted, Lose, WonCascade and Won into finish reasons;
		/// every other value counts as a loss there.
		/// </summary>
		public enum State
		{
			Greetings, // Doing intro animations, the board is frozen
			Tutorial,  // Being in tutorial, the board is active
			BoosterPlacement, // Is activating a booster on a board's cell
			Idle, // Turn processing hasn't been started
			TurnProcessing, // Processing a user turn
			MovingToNextLongboardArea,
			LevelTransition, // Level closing animation, the board is frozen
			Aborted,
			AboutToLose,
			Lose,
			WonCascade,
			Won,
			WaitingFreezerPowerUp,
			Reshuffling
		}

		/// <summary>
		/// Backing value for the state property. It starts at Idle, so assigning Idle before any
		/// other value returns early and never touches board.BoardMonitor.
		/// </summary>
		private State innerState = State.Idle;

		protected bool lockWinningAnimations;
		protected bool isLosingSuppressed;
		#endregion

		protected Soup soup;

		protected bool isTutorialChecked;

		protected Widget activeExtraComboHighlight;

		protected Widget pausable;
		protected bool isStuck;
		protected bool mustAbort;

		protected int numShuffles;

		protected float targetShakeAmplitude;

		/// <summary>
		/// Indicates losing because of time bombs. Important, because it differs from time loss
		/// </summary>
		protected bool losingBecauseOfTimeBombs;

		protected bool isLosing;

		protected Widget boardPlaceholder;
		protected Widget boosterSelectInfo;
		protected Widget boardMaskContent;
		protected OverrideableHitTestFrame overrideableHitTestFrame;
		protected bool isBoardHidden;
		protected float blockVoiceTimer;

		#region Limits
		protected bool inExitConfirmation;


		protected bool rewardVideoWatched;
		protected bool levelPlaySummaryCollected;
		#endregion

		#region PowerUps interaction

		/// <summary>
		/// Holds a value only while a booster hint overlay is open; HideSelectedBoosterInfo clears
		/// it, and IsInBoosterActivatedState reports whether it is set.
		/// </summary>
		private BeforePowerUpInfoOpeningUiState? uiState;
		/// <summary>
		/// Maps each goal type to its interned ToString name. GetSuspendedCount fills it lazily, so
		/// each name string is built once per type.
		/// </summary>
		private Dictionary<GoalType, string> goalTypeToTypeIdMap;

		/// <summary>
		/// Snapshot taken by ShowSelectedBoosterInfo: the chosen power-up button, and the Enabled
		/// flag that every Button under Root had before the others were disabled.
		/// HideSelectedBoosterInfo restores the flags from it.
		/// </summary>
		private struct BeforePowerUpInfoOpeningUiState
		{
			public PowerUpButton Button;
			public Dictionary<Button, bool> WasEnabled;
		}
		#endregion

		protected int currentLevelInfoIndex;
		protected EndOfLimitsDataContainer endOfLimitsState;
		protected bool isFinalBonusSpawningEnabled;
		protected bool isTestMode;
		protected float dontChangeLongboardAreaTimer;
		/// <summary>
		/// Base delay in seconds for LockLongBoardAreaChangeTimer, multiplied there by its
		/// timeFactor.
		/// </summary>
		protected const float DelayLongboardOnCollect = 2f;
		public bool SpawnSoupDrops;
		protected Widget resourceRoot;
		protected Widget resourceIcon;
		protected Widget resourceAmountAni;
		protected Widget resourceAmountText;
		public readonly Frame Root;
		public readonly IMatch3HostWidgetExtension extension;
		/// <summary>
		/// Reward points still owed after the win cascade. Each GenerateRewardPoint call spends
		/// one, and Win adds whatever is left to the summary before zeroing it.
		/// </summary>
		protected int extraRewardPointsAfterWinCascade;
		protected List<IMatch3EventReactionStrategy> eventReactionStrategies;
		protected Widget flyingAnimsContainer;
		protected Dictionary<string, Node> flyingProtos;
		/// <summary>
		/// Step count from each cell to the nearest cornerstone target. CalculateStonesWayToDropMap
		/// builds it and GetStonesTotalPathLength reads it; it stays null until the first
		/// calculation.
		/// </summary>
		private int[,] stonesWayToDropMap;
		/// <summary>
		/// Largest step count found at any cornerstone spawner cell. It is charged once for each
		/// stone that has not spawned yet.
		/// </summary>
		private int worstStoneSpawnPointPathLength;
		protected float boardIdleTimer;
		protected float boardInterruptedTimer;
		protected int findHiddenObjectsGoal;
		internal BoardGoal scoreGoal;
		protected bool dontCenterField;
		protected Widget turnToBonusFx;
		protected string levelTitle;
		public PowerUpsController powerUpsController;
		protected int turnLimitOverride;
		protected int turnsMadeOnPrevBoard;
		protected bool lifeLoosingLockedByProgress;
		protected bool levelAbortingLockedByProgress;
		protected List<BoostersSpawnDescription> initialBoosters;

		public LevelPlaySessionData SessionData { get; set; } = new LevelPlaySessionData();
		protected Dictionary<ItemKind, int> roughItemCount = new Dictionary<ItemKind, int>();
		protected int[] matchedMarbles = new int[11];
		/// <summary>
		/// EndOfLimits_onOk sets this to 4 and the freezer effect sets it to -1, each at the moment
		/// it puts the board back to Idle.
		/// </summary>
		protected int idleUpdatesBeforeTutorialCheck = -1;
		public float CurrentAnimationSpeed { get; private set; } = 1f;
		public int Tier { get; protected set; } = -1;
		public readonly List<BoardGoal> Goals = new List<BoardGoal>();
		/// <summary>
		/// For each sound animation id, how many numbered Start markers that animation has;
		/// OnPlayMatchSound counts them once and then reuses the number.
		/// </summary>
		private readonly Dictionary<string, int> marblesMatchSoundCount = new Dictionary<string, int>();
		private readonly object loseKbTaskTag = new object();
		public bool CanUseBoosters = true;
		protected int currentResourceAmount = -1;
		/// <summary>
		/// NextLongboardAreaTask resets this to -1 once a new longboard area is active.
		/// </summary>
		protected int savedBoardTurnsMade = -1;

		/// <summary>
		/// Stores only the root frame, the extension and an empty name cache. Board, goals, level
		/// infos and widgets are not set here, so members that use them must not run before that
		/// setup.
		/// </summary>
		public Match3HostController(Frame root, IMatch3HostWidgetExtension extension)
		{
			Root = root;
			this.extension = extension;

			goalTypeToTypeIdMap = new Dictionary<GoalType, string>();
		}

		#region Board interaction
		public IPlayBoard Board => board;
		#endregion

		/// <summary>
		/// Seconds taken from timeLimit for each remaining turn that the win cascade turns into a
		/// bonus.
		/// </summary>
		protected float BonusTime => Match3GlobalEnvironment.Instance.Config.BonusTime;

		public bool UseRandomResources => forceCheatWinFastWithResources;

		public bool IsInBoosterActivatedState => uiState.HasValue;

		public int LastTimeFoundMovesCount { get; protected set; }

		public ILevelPlaySummary LevelPlaySummary { get; set; }

		public IComboSummary ComboSummary { get; set; }

		/// <summary>
		/// A new value is also written into board.BoardMonitor so board observers see it; assigning
		/// the current value does nothing.
		/// </summary>
		protected State state
		{
			get => innerState;
			set
			{
				if (innerState == value) {
					return;
				}
				innerState = value;
				board.BoardMonitor.Change(monitor => {
					monitor.BoardState = value;
				});
			}
		}

		/// <summary>
		/// Level data at the current index; HaveNextLevel compares the same index with the array
		/// length.
		/// </summary>
		public LevelInfo Info => levelInfos[currentLevelInfoIndex];

		/// <summary>
		/// Turns left, clamped at zero: turnLimit 20 with 23 turns made gives 0, not -3.
		/// GetTurnsLeft wraps this and returns -1 when the level has no turn limit.
		/// </summary>
		public int TurnsLeft => Math.Max(turnLimit - board.TurnsMade, 0);

		internal bool ContainsGoal(GoalType type)
		{
			return ContainsGoal(type, false);
		}

		internal bool ContainsGoal(GoalType type, bool includeCompleted)
		{
			return TryGetGoal(type, out _, includeCompleted);
		}

		/// <summary>
		/// Returns the first goal of the type in Goals order. Completed goals are skipped unless
		/// includeCompleted is set, so for a type with one finished and one open goal the open one
		/// is returned by default.
		/// </summary>
		internal bool TryGetGoal(GoalType type, out BoardGoal boardGoal, bool includeCompleted = false)
		{
			foreach (var goal in Goals) {
				if (goal.Type == type && (includeCompleted || !goal.IsCompleted)) {
					boardGoal = goal;
					return true;
				}
			}
			boardGoal = null;
			return false;
		}

		/// <summary>
		/// True while another entry follows the current one: with three level infos, indices 0 and
		/// 1 have a next level and index 2 does not.
		/// </summary>
		protected bool HaveNextLevel()
		{
			return currentLevelInfoIndex < levelInfos.Length - 1;
		}

		#region Saving game

		/// <summary>
		/// Starts a track only on KB levels; other levels get no music from this method.
		/// </summary>
		protected void StartMusic()
		{
			if (Info.IsKbLevel) {
				Match3GlobalEnvironment.Instance.PlayMusic("Tutorial/INTRO_SO_KB", true);
			} 
		}

		public bool IsIdle()
		{
			return state == State.Idle;
		}

		public bool IsTutorial()
		{
			return state == State.Tutorial;
		}
		#endregion

		public event EventHandler<LevelCompleteArgs> LevelCompleted;

		public event Action BoardSwitched;
		
		/// <summary>
		/// Extends the area-change lock but never shortens it. With 1 s left and timeFactor 1.5 the
		/// timer becomes max(1, 2 × 1.5) = 3 s; with 4 s left it stays at 4.
		/// </summary>
		public void LockLongBoardAreaChangeTimer(float timeFactor)
		{
			dontChangeLongboardAreaTimer = Math.Max(dontChangeLongboardAreaTimer, DelayLongboardOnCollect * timeFactor);
		}

		/// <summary>
		/// Scales a trash period by a factor taken from a table. Previous attempts choose the table
		/// entry, so the period changes as the player keeps failing.
		/// </summary>
		protected int AdjustTrashPeriod(int trashPeriod)
		{
			var periodRatio = extension.GetCurrentBoardTrashPeriodRatio();
			float[] factors;
			// How the table is chosen. With no ratio, the config default is used. OffsetOfDefault
			// -1 uses the ratio's own factors. A non-negative offset pads the default with that
			// many 1.0 entries. An offset of -2 or less drops entries from the front of the
			// default but always keeps its last entry.
			if (periodRatio != null)
			{
				if (periodRatio.OffsetOfDefault == -1)
				{
					factors = periodRatio.Factors;
				}
				else if (periodRatio.OffsetOfDefault >= 0)
				{
					// Example: default [1, 0.9, 0.8] with offset 2 becomes [1, 1, 1, 0.9, 0.8], so
					// the reduction starts two attempts later.
					factors = Enumerable.Repeat(1.0f, periodRatio.OffsetOfDefault).Concat(Match3GlobalEnvironment.Instance.Config.DefaultBoardTrashPeriodRatio.Factors).ToArray();
				}
				else
				{
					// Example: default [1, 0.9, 0.8] with offset -2 skips two entries and leaves
					// [0.8]; offset -5 is capped at index 2 and gives the same table.
					var normalIndex = Math.Min(-periodRatio.OffsetOfDefault, Match3GlobalEnvironment.Instance.Config.DefaultBoardTrashPeriodRatio.Factors.Length - 1);
					factors = Match3GlobalEnvironment.Instance.Config.DefaultBoardTrashPeriodRatio.Factors.Skip(normalIndex).ToArray();
				}
			}
			else
			{
				factors = Match3GlobalEnvironment.Instance.Config.DefaultBoardTrashPeriodRatio.Factors;
			}
			var attempt = previousAttempts;
			// KB rounds always use the first factor. Otherwise the attempt count is the index and
			// stops at the last entry: attempt 7 on a 3-entry table uses index 2.
			var adjustFactor = factors[Math.Min(factors.Length - 1, kbRound != null ? 0 : attempt)];
			// The product is truncated: factor 0.9 on period 15 gives 13.5, which returns 13.
			return (int)(adjustFactor * trashPeriod);
		}

		/// <summary>
		/// Once attempts reach the level's helperOffset, lowers the weight of the last spawner
		/// entry by HelperReduceStep for each further attempt. When the weight reaches zero, the
		/// last character is removed from the allowed items string.
		/// </summary>
		protected void ApplyHelper(PlayBoard board)
		{
			var spawners = SpawnerExtra.Default.Entries;
			// Does nothing when there are fewer than three spawner entries, when the helper is
			// disabled, when the offset is negative, or before the attempt count reaches the
			// offset.
			if (spawners.Count < 3 || !Match3GlobalEnvironment.Instance.Config.IsHelperEnabled || Info.helperOffset < 0 ||
				previousAttempts < Info.helperOffset)
			{
				return;
			}
			var reduceStep = Match3GlobalEnvironment.Instance.Config.HelperReduceStep;
			// Example: step 0.25, offset 1 and 3 previous attempts give 1 - 0.25 × 2 = 0.5, so
			// weight 10 becomes 5. At 5 attempts the factor is 0 and the weight drops to 0. When
			// attempts equal the offset the factor is 1 and only rounding applies.
			var reduceFactor = 1 - reduceStep * (previousAttempts - Info.helperOffset);
			var horizontalSpawner = spawners.Last();
			horizontalSpawner.Weight = (reduceFactor * horizontalSpawner.Weight).Max(0f).Round();
			if (horizontalSpawner.Weight <= 0)
			{
				// Removes the final character of Info.items from the set of kinds the board may
				// spawn.
				board.SetAllowedItems(Info.items.Substring(0, Info.items.Length - 1));
			}
		}

		/// <summary>
		/// Positions outside the board count as having no bonus, so the neighbour checks can safely
		/// probe past the edges.
		/// </summary>
		private bool HasBonusHere(IntVector2 pos)
		{
			if (!board.IsValidCell(pos)) {
				return false;
			}
			var cell = board.GetCell(pos);
			return cell.Item != null && cell.Item.IsBonusOrFlash;
		}

		/// <summary>
		/// Only the four orthogonal neighbours are checked; a bonus on a diagonal does not count.
		/// </summary>
		private bool HasBonusNear(IntVector2 pos)
		{
			return HasBonusHere(pos + IntVector2.Right) ||
				HasBonusHere(pos + IntVector2.Left) ||
				HasBonusHere(pos + IntVector2.Down) ||
				HasBonusHere(pos + IntVector2.Up);
		}

		/// <summary>
		/// True when an open or completed marble or resource goal targets this kind. The placement
		/// checks reject cells that hold such items.
		/// </summary>
		private bool IsGoalItem(ItemKind kind)
		{
			foreach (var g in Goals) {
				if (g.IsGenericMarbleGoal || g.IsResourceGoal) {
					if (BoardGoal.GetGoalItemKind(g.Type) == kind) {
						return true;
					}
				}
			}
			return false;
		}

		/// <returns>True if an initial bonus can be placed here.</returns>
		protected bool CanPlaceInitialBonusHere(IntVector2 pos)
		{
			// Each config flag relaxes one rule: placing on predefined items, placing over an
			// existing bonus or flash item, and placing next to one.
			bool placeOnPreplacedItems = Match3GlobalEnvironment.Instance.Config.AllowBoostersSpawnOverPredefinedItems;
			bool allowPlaceOverBonuses = Match3GlobalEnvironment.Instance.Config.AllowBoostersSpawnOverBonuses;
			bool allowPlaceNearBonuses = Match3GlobalEnvironment.Instance.Config.AllowBoostersSpawnNearBonuses;

			var cell = board.GetCell(pos);
			var item = cell.Item;
			// A cell is rejected if it is empty; if its item has a negative kind, unless
			// overwriting bonuses is allowed and this cell holds one; if the item has a key or a
			// modifier; if the item is predefined and that is not allowed; if the cell is blocked,
			// tornado-blocked or locked by the longboard; if it holds a goal item; or if it
			// touches a bonus and that is not allowed.
			if (item == null ||
				 !(item.kind >= 0 || allowPlaceOverBonuses && HasBonusHere(pos)) ||
				 item.HaveKey || item.modifier != ModType.None ||
				 (!placeOnPreplacedItems && item.predefined) ||
				 cell.blocked != CellBlocker.None ||
				 cell.blockedByTornado != 0 ||
				 cell.isLockedByLongboard ||
				 IsGoalItem(item.kind) ||
				 (!allowPlaceNearBonuses && HasBonusNear(pos))) {
				return false;
			} else {
				return true;
			}
		}

		/// <summary>
		/// Strict check with no config switches. It needs an item of non-negative kind with no key
		/// or modifier, in a cell that is free and unlocked, with no bonus beside it and no goal
		/// kind.
		/// </summary>
		private bool CanPlaceBonusHereStrict(IntVector2 pos)
		{
			var cell = board.GetCell(pos);
			var item = cell.Item;
			return item != null &&
				(item.kind < 0 || item.HaveKey || item.modifier != ModType.None ||
				cell.blocked != CellBlocker.None || cell.blockedByTornado != 0 ||
				cell.isLockedByLongboard ||
				HasBonusNear(pos)
				|| IsGoalItem(item.kind)
				) == false;
		}

		/// <summary>
		/// Loose check: it also accepts an empty cell and ignores nearby bonuses and goal kinds. It
		/// checks only the item's kind, key and modifier and the cell's blockers.
		/// </summary>
		private bool CanPlaceBonusHereLoose(IntVector2 pos)
		{
			var cell = board.GetCell(pos);
			var item = cell.Item;
			return (item == null || item != null && item.kind >= 0 && !item.HaveKey && item.modifier == ModType.None) &&
				cell.blocked == CellBlocker.None && cell.blockedByTornado == 0 && !cell.isLockedByLongboard;
		}

		/// <summary>
		/// Breadth-first search that starts from every cornerstone target and moves outward one
		/// orthogonal step at a time through existing cells, giving each cell its shortest step
		/// count to a target.
		/// </summary>
		protected void CalculateStonesWayToDropMap()
		{
			var map = new int[board.Width, board.Height];
			var queue = new Queue<IntVector2>();
			for (var x = 0; x < board.Width; x++) {
				for (var y = 0; y < board.Height; y++) {
					if (board[x, y] != null && board[x, y].cornerstoneTarget) {
						map[x, y] = 0;
						queue.Enqueue(new IntVector2(x, y));
					} else {
						// Non-target cells start at 10000, so the first path that reaches a cell
						// is always lower and is taken.
						map[x, y] = 10000;
					}
				}
			}
			// A neighbour is updated only when the new count is lower, so a cell is never queued
			// again at an equal or worse distance. Reaching a cell that has a teleport source also
			// gives that source the next count, so distance flows back through the teleport link.
			Action<IntVector2, int> processPos = (p, w) => {
				if (board.IsCellWithinBoard(p) && board[p.X, p.Y] != null && map[p.X, p.Y] > w) {
					var cell = board[p.X, p.Y];
					map[p.X, p.Y] = w;
					queue.Enqueue(p);
					if (cell.teleportSource != LogicBoard.InvalidCell) {
						map[cell.teleportSource.X, cell.teleportSource.Y] = w + 1;
						queue.Enqueue(cell.teleportSource);
					}
				}
			};
			// Example: one target at (2,5) with a straight column of cells above it gives (2,4)=1,
			// (2,3)=2, and so on up to (2,0)=5.
			while (queue.Any()) {
				var pos = queue.Dequeue();
				var w = map[pos.X, pos.Y] + 1;
				processPos(pos + IntVector2.Left, w);
				processPos(pos + IntVector2.Right, w);
				processPos(pos + IntVector2.Up, w);
				processPos(pos + IntVector2.Down, w);
			}
			// Worst spawner distance: in the example a spawner at (2,0) yields 5. A spawner that
			// no target reaches keeps 10000 and becomes the worst value.
			worstStoneSpawnPointPathLength = 0;
			for (var x = 0; x < board.Width; x++) {
				for (var y = 0; y < board.Height; y++) {
					if (board[x, y] != null && board[x, y].cornerstoneSpawner && map[x, y] > worstStoneSpawnPointPathLength) {
						worstStoneSpawnPointPathLength = map[x, y];
					}
				}
			}
			stonesWayToDropMap = map;
		}

		/// <summary>
		/// Only the first goal of the type decides the result; a type with no goal reports false.
		/// </summary>
		protected bool IsGoalNotAchieved(GoalType goalType)
		{
			foreach (var goal in Goals) {
				if (goal.Type == goalType) {
					return !goal.IsCompleted;
				}
			}
			return false;
		}

		/// <summary>
		/// Lazy sequence over Goals in order; when isIncompleteOnly is false it also yields the
		/// types of completed goals.
		/// </summary>
		protected IEnumerable<GoalType> OnBoardRequestedGoalTypes(bool isIncompleteOnly)
		{
			foreach (var goal in Goals) {
				if (!isIncompleteOnly || !goal.IsCompleted) {
					yield return goal.Type;
				}
			}
		}

		/// <summary>
		/// Remaining count for the first goal of the type, minus the items already flying to it.
		/// Target 20, current 17 and 2 suspended give 1. A goal already met gives 0, and a missing
		/// goal gives null.
		/// </summary>
		protected int? OnBoardRequestedGoalCountLeft(GoalType goalType)
		{
			foreach (var goal in Goals) {
				if (goal.Type == goalType) {
					var count = goal.Target - goal.Current();
					return count > 0 ? Math.Max (count - goal.GetSuspendedCount(), 0) : 0;
				}
			}

			return null;
		}
	

		/// <summary>
		/// Sum of the per-cell ice hit points over every board cell.
		/// </summary>
		protected int GetIceHitPoints()
		{
			return board.EnumerateCells().Sum(c => c.GetIceHitPoints());
		}

		public Widget GetGoalFlyingEntitiesContainer()
		{
			return flyingAnimsContainer;
		}

		/// <summary>
		/// Hit points still needed for waffles. Each unfilled waffle sums originallyBlocked minus
		/// blocked over its cells; the sums are sorted largest first, and only as many as the
		/// waffles still required are added.
		/// </summary>
		public int GetWafflesHitPoints()
		{
			var left = Info.WaffleGoal - board.RemovedWafflesCount;
			var wafflesMap = new Dictionary<Waffle, int>();
			foreach (var c in board.EnumerateCells()) {
				if (c.waffle != null && !c.IsWaffleFull) {
					if (!wafflesMap.ContainsKey(c.waffle)) 
						wafflesMap[c.waffle] = 0;                        
					wafflesMap[c.waffle] += (int)c.originallyBlocked - (int)c.blocked;
				}
			}
			// Example: WaffleGoal 3 with 1 removed leaves 2, and sums [4, 1, 3] sort to [4, 3, 1]
			// and give 7. A count of zero or less makes Take return nothing, so the result is 0.
			var sorted = wafflesMap.Values.ToList();
			sorted.Sort((a, b) => b - a);			
			return sorted.Take(left).Sum();
		}


		public int GetHiddenObjectHitPoints()
		{
			return 0;   
		}

		/// <summary>
		/// Each stone still to spawn costs the worst spawner distance, and each stone on the board
		/// costs its own distance. Example: worst 5, 2 more to spawn and stones at 3 and 1 give 10
		/// + 4 = 14. CalculateStonesWayToDropMap must run first to fill the map.
		/// </summary>
		protected int GetStonesTotalPathLength()
		{
			var length = worstStoneSpawnPointPathLength * board.SpawnMoreStones;
			foreach (var cell in board.EnumerateCells().Where(c => c.Item != null && c.Item.kind == ItemKind.ItemCornerstoneKind)) {
				length += stonesWayToDropMap[cell.X, cell.Y];
			}
			return length;
		}
		#region Backend

		/// <summary>
		/// Pre-level booster spawn. It waits for the board transition, aims up to seven Spawn
		/// splines at the target cells, and plays the group animation chosen by the number of
		/// distinct presentations. Items are swapped in at its SpawnNow marker, and the board is
		/// unlocked afterwards.
		/// </summary>
		protected IEnumerator<object> SpawnBoostsTask(BoostersSpawnData boostersSpawnData)
		{
			while (!board.TransitionFinished) {
				yield return null;
			}
			yield return 0.3f;
			var group = Root["PrelevelBoosterAlternative"]["Boosters"];
			var spawns = Root["PrelevelBoosterAlternative"]["Spawns"];
			// There are seven Spawn widgets; any beyond the item count are hidden. Items past the
			// seventh still change kind at the marker but get no spline.
			for (var i = 0; i < 7; i++) {
				var spawn = spawns["Spawn" + (i + 1)];
				if (i < boostersSpawnData.SpawningItems.Count) {
					spawn.Visible = true;
					var spline = spawns.Find<Spline>("SpawnSpline" + (i + 1));
					Matrix32 t = boardContainer.CalcTransitionToSpaceOf(spline);
					// The spline end is the target cell's center converted into the spline's space
					// and divided by its size, because spline points are stored as fractions of
					// the spline.
					spline.Find<SplinePoint>("End").Position = t * board.CellCenter(boostersSpawnData.SpawningItems[i].Item1) / spline.Size;
				} else {
					spawn.Visible = false;
				}
			}
			// Distinct presentation ids in first-seen order; two ids select animation Boosts2 and
			// fill Bonus1 and Bonus2.
			var presentationIds = new List<string>();
			foreach (var desc in boostersSpawnData.UsedDescriptions) {
				if (!presentationIds.Contains(desc.PresentationId)) {
					presentationIds.Add(desc.PresentationId);
				}
			}
			var animId = "Boosts" + presentationIds.Count;
			group.RunAnimation(animId);
			for (var i = 0; i < presentationIds.Count; i++) {
				var bonus = group["Bonus" + (i + 1)];
				bonus["Texture"].RunAnimation(presentationIds[i]);
			}
			// The replacement runs inside the marker callback, so items change exactly when the
			// animation reaches SpawnNow.
			group.DefaultAnimation.Markers[animId + "SpawnNow"].CustomAction = () => {
				foreach (var itemPositionAndKind in boostersSpawnData.SpawningItems) {
					board.ReplaceItemKind(board.GetCell(itemPositionAndKind.Item1), itemPositionAndKind.Item2);
				}
			};
			// The task waits on the group widget; only after that are the board lock and the
			// initialization flag cleared and the state set to Idle.
			yield return group;
			board.Locked = false;
			board.ShowingInitialization = false;
			state = State.Idle;
		}

		protected void Board_ItemSwapping(object sender, PlayBoard.SwapArgs e)
		{
		}

		/// <summary>
		/// Marble counts are indexed from ItemMarble1; kinds before it or past the end of the
		/// board's array give 0.
		/// </summary>
		protected int GetMarbleCount(ItemKind gameKind)
		{
			var index = (int)gameKind - (int)ItemKind.ItemMarble1;
			if (index >= 0 && index < board.MatchedMarbles.Length) {
				return board.MatchedMarbles[index];
			}
			return 0;
		}

		/// <summary>
		/// Bonus counts come from the summary's Earned fields, which UpdateLevelPlaySummary writes;
		/// kinds not listed give 0.
		/// </summary>
		protected int GetBonusCount(ItemKind gameKind)
		{
			switch (gameKind) {
				case ItemKind.Kite:
					return LevelPlaySummary.EarnedKites;
				case ItemKind.HorizontalBomb:
					return LevelPlaySummary.EarnedHorizontalLines;
				case ItemKind.VerticalBomb:
					return LevelPlaySummary.EarnedVerticalLines;
				case ItemKind.AreaBomb:
					return LevelPlaySummary.EarnedBomb3x3Bonuses;
				case ItemKind.ItemFlashBombKind:
					return LevelPlaySummary.EarnedLightningBonuses;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Adds the completion to the summary text unless the current turn is a test turn, then
		/// maps the goal type to a turn event that GetWinEvents reads later.
		/// </summary>
		protected void Goal_Completed(object sender, EventArgs e)
		{
			var goal = sender as BoardGoal;
			var currentTurns = board.TurnsMade;
			if (!Match3GlobalEnvironment.Instance.IsTestTurnMade) {
				LevelPlaySummary.GoalCompletion += $"{goal.Type} at turn {currentTurns}, ";
			}
			switch (goal.Type) {
				case GoalType.Drop:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedDrop);
					break;
				case GoalType.Trash:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedTrash);
					break;
				case GoalType.TrashInnateLevelOne:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedTrashInnateLevelOne);
					break;
				case GoalType.TrashInnateLevelTwo:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedTrashInnateLevelTwo);
					break;
				case GoalType.HardTrash:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedHardTrash);
					break;
				case GoalType.MovingHardTrash:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedMovingHardTrash);
					break;
				case GoalType.BonusLine:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedBonusLine);
					break;
				case GoalType.BonusLightning:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedBonusLightning);
					break;
				case GoalType.BonusBomb:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedBonusBomb);
					break;
				case GoalType.BonusKite:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedBonusKite);
					break;
				case GoalType.AnyBonus:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedAnyBonus);
					break;
				case GoalType.HiddenObject:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedHiddenObject);
					break;
				case GoalType.Obstacle:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedObstacle);
					break;
				case GoalType.Eggs:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedEggs);
					break;
				case GoalType.Butter:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedButter);
					break;
				case GoalType.Waffle:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedWaffle);
					break;
				case GoalType.Ice:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedIce);
					break;
				// The three resource goals share one event.
				case GoalType.Res1:
				case GoalType.Res2:
				case GoalType.Res3:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedResource);
					break;
				case GoalType.MatchAround:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedMatchAround);
					break;
				case GoalType.HoodedQuadSlices:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedHoodedQuadSlices);
					break;
				case GoalType.ColorQuadSlices:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedColorQuadSlices);
					break;
				case GoalType.TrashPack:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedTrashPack);
					break;
				case GoalType.Desert:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedDesert);
					break;
				case GoalType.Walker:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedWalkers);
					break;
				case GoalType.ColorBrick:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedColorBrick);
					break;
				case GoalType.Bubble:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedBubble);
					break;
				// Completing this goal also switches off the board's infinity slices.
				case GoalType.InfinitySlices:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedInfinitySlices);
					board.DeactivateInfinitySlices();
					break;
				case GoalType.HardQuadSlices:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedHardQuadSlices);
					break;
				case GoalType.Pad:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedPad);
					break;
				case GoalType.PadPack:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedPadPack);
					break;
				// SurpriseBox shares its event with SyncLinkedBrick. Goal types with no case here
				// add no event.
				case GoalType.SyncLinkedBrick:
				case GoalType.SurpriseBox:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedSyncLinkedBrick);
					break;
				case GoalType.CoverFold:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedCoverFold);
					break;
				case GoalType.MarbleDamager:
					board.TurnEvents.Add(PlayBoard.TurnEvent.GoalReachedMarbleDamager);
					break;
			}
		}

		/// <summary>
		/// Counts goal items still in flight: direct children of flyingAnimsContainer whose Id
		/// equals the goal type name, plus children one level down inside FlyingMarbleContainer
		/// nodes.
		/// </summary>
		protected int GetSuspendedCount(BoardGoal goal)
		{
			string goalTypeName;
			if (!goalTypeToTypeIdMap.TryGetValue(goal.Type, out goalTypeName)) {
				goalTypeName = string.Intern(goal.Type.ToString());
				goalTypeToTypeIdMap[goal.Type] = goalTypeName;
			}
			int result = 0;
			for (var i = 0; i < flyingAnimsContainer.Nodes.Count; i++) {
				if (flyingAnimsContainer.Nodes[i].Id == goalTypeName) {
					result++;
				} else if (flyingAnimsContainer.Nodes[i].Id == "FlyingMarbleContainer") {
					var marbleContainer = flyingAnimsContainer.Nodes[i];
					for (var j = 0; j < marbleContainer.Nodes.Count; j++) {
						if (marbleContainer.Nodes[j].Id == goalTypeName) {
							result++;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Breaks every valid cell under the hidden object after 0.01 s. Trash contents use the
		/// hidden-object break type, and each cell is kept from falling for lockTime seconds.
		/// </summary>
		private void ExplodeHiddenObjectItems(HiddenObject ho, float lockTime = 1f)
		{
			var reason = new DamageReason("AnimateHiddenObjectFlyTask");
			foreach (var c in ho.Cells) {
				if (board.IsValidCell(c)) {
					var cell = board.GetCell(c);
					var isTrash = MechanicFactory.IsTrash(cell.Content) || MechanicFactory.IsTrashInnateLevelOne(cell.Content) || MechanicFactory.IsTrashInnateLevelTwo(cell.Content);
					var breakType = isTrash ? BreakType.TrashRemovedByHiddenObject : BreakType.Default;
					cell.AutoBreak(0.01f, reason, breakType);
					cell.LockFromFalling(lockTime);
				}
			}
		}

		/// <summary>
		/// Order of steps: break the covered cells, wait one second, hide the object, and play a
		/// flip of its cloned visual over the board. The clone is then moved into flyAnim and sent
		/// along a spline to the hidden-object goal view.
		/// </summary>
		protected IEnumerator<object> AnimateHiddenObjectFlyTask(HiddenObject ho, Widget flyAnim)
		{
			ExplodeHiddenObjectItems(ho);
			yield return 1f;
			ho.Visible = false;
			// In frame-skip test mode, or when the object has no visual, flyAnim is disposed at
			// once and nothing flies.
			if (!Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode) {
				var template = ((Widget)board.BoardAnimsFrame)["HiddenObjectAniTemplate"].Clone<Widget>();
				var spriteContainer = template["Container"];
				var highlight = template["Highlight"];
				var hoVisual = ho.GetVisual(board);
				if (hoVisual == null) {
					flyAnim.UnlinkAndDispose();
					yield break;
				}
				spriteContainer.Nodes.Clear();
				highlight.Nodes.Clear();
				var hoBase = hoVisual.Clone<Widget>();
				hoBase.Rotation = ho.Rotation.ToDegrees();
				spriteContainer.AddNode(hoBase);
				board.overlays.AddNode(template);
				// The top-left corner in pixels, shifted by the rotation's offset. Adding half the
				// rotated size gives the object's center, where the template is placed.
				var pos = ho.Position * LogicBoard.CellSize + ho.Rotation.Offset() * LogicBoard.CellSize;
				var hoPosCenterRotated = pos + ho.Rotation.Rotate(ho.Size) * LogicBoard.CellSize * 0.5f;
				template.Position = hoPosCenterRotated;
				highlight.Size = template.Size = ho.Size * LogicBoard.CellSize;
				hoBase.Size = spriteContainer.Size = template.Size;
				hoBase.CenterOnParent();
				spriteContainer.CenterOnParent();
				highlight.CenterOnParent();
				Animator<ITexture> t;
				// Only visuals with a Texture animator flip; at FlipHere the texture becomes the
				// value of the animator's second key.
				if (hoBase.Animators.TryFind("Texture", out t)) {
					template.RunAnimation("Flip");
					template.DefaultAnimation.Markers["FlipHere"].CustomAction += () => hoBase.Texture = t.ReadonlyKeys[1].Value;
				}
				yield return template;
				// The world scale is read before unlinking, so the clone keeps its on-board size
				// after it moves into flyAnim's container.
				var scale = template.LocalToWorldTransform.ToTransform2().Scale;
				template.Unlink();
				template.Position = Vector2.Zero;
				var widgetForTemplate = flyAnim["Container"].AsWidget;
				widgetForTemplate.Nodes.Clear();
				widgetForTemplate.AddNode(template);
				widgetForTemplate.Size = template.Size;
				template.Scale = scale;
				template.CenterOnParent();
				var windowWidget = Goals.Find(g => g.Type == GoalType.HiddenObject)?.View;
				flyAnim.Visible = true;
				flyAnim.RunAnimation("Start");
				PrepareFlyingSpline(flyAnim, hoPosCenterRotated, windowWidget);
				// flyAnim unlinks and disposes itself when its animation stops.
				flyAnim.AnimationStopped += flyAnim.UnlinkAndDispose;
			} else {
				flyAnim.UnlinkAndDispose();
			}
		}

		/// <summary>
		/// Sets the Start and End points of anim's Spline child. Start is pos moved from
		/// sourceContainer (boardContainer by default) into flyingAnimsContainer space; End is the
		/// target's center in that space. Both are divided by the spline size, and Update(0)
		/// applies them. Nothing happens when anim or target is null.
		/// </summary>
		protected Vector2 PrepareFlyingSpline(Widget anim, Vector2 pos, Widget target, Widget sourceContainer = null)
		{
			if (sourceContainer == null)
				sourceContainer = boardContainer;
			if (anim != null && target != null) {
				var spl = anim.TryFind<Spline>("Spline");
				if (spl != null) {
					Matrix32 boardSpace = sourceContainer.CalcTransitionToSpaceOf(flyingAnimsContainer);
					spl.Find<SplinePoint>("Start").Position = (boardSpace * pos) / spl.Size;
					spl.Find<SplinePoint>("End").Position = (target.CalcTransitionToSpaceOf(flyingAnimsContainer) * (target.Size * 0.5f)) / spl.Size;
				}
				anim.Update(0);
			}
			return new Vector2(1f, 1f);
		}
		#endregion

		#region Tasks

		/// <summary>
		/// Intro sequence. It locks the board, shows the whole longboard starting from its last
		/// area when the level has one, and runs the extension's extra greetings. It then unlocks
		/// and enters Tutorial (or Idle while the test bot runs) before tutorials.
		/// </summary>
		protected IEnumerator<object> GreetingsTask()
		{
			Match3GlobalEnvironment.Instance.OnGoalsShowing();
			board.Locked = true;
			board.SuppressMatchTips = true;
			board.ShowingInitialization = true;
			state = State.Greetings;
			if (board.IsLongboard) {
				// The preview starts at the last area and scrolls back to the first.
				board.CurrentLongboardAreaIndex = board.LongboardAreas.Count - 1;
				board.LongboardTransitionFactor = 0;
				board.IsStartTransitionAnimation = true;
				yield return ShowFullLongboardTask();
			}
			yield return extension.OnAdditionalGreetings();
			board.StartTransition();
			board.Locked = false;
			board.ShowingInitialization = false;
			state = Match3GlobalEnvironment.Instance.IsTestingBotRunning ? State.Idle : State.Tutorial;
			// KB levels start their tutorials without waiting; other levels wait for
			// ShowTutorialsTask.
			if (Info.IsKbLevel) {
				inGameTutorialBase.ShowKbTutorialsIfRequired();
			} else {
				yield return ShowTutorialsTask();
			}
		}

		/// <summary>
		/// Maps 0..1 onto 0..1 along half a sine wave: 0 gives 0, 0.5 gives 0.5 and 1 gives 1, with
		/// the curve flat at both ends.
		/// </summary>
		private static float SineEaseInOut(float progress)
		{
			return Mathf.Sin(progress * Mathf.Pi - Mathf.HalfPi) / 2f + 0.5f;
		}

		/// <summary>
		/// One area center on the preview path: the distance travelled to reach it, the area index
		/// as a float, and the board container position that centers that area.
		/// </summary>
		private class LongboardPreviewCheckpoint
		{
			public float Distance;
			public float PositionFactor;
			public Vector2 Offset;
		}

		/// <summary>
		/// A run of checkpoints in one travel direction, covering path distances from StartDistance
		/// to EndDistance.
		/// </summary>
		private class LongboardPreviewSegment
		{
			public float StartDistance;
			public float EndDistance;
			public List<LongboardPreviewCheckpoint> Checkpoints = new List<LongboardPreviewCheckpoint>();

			public float Length => EndDistance - StartDistance;

			public LongboardPreviewSegment(float initDistance)
			{
				StartDistance = initDistance;
				EndDistance = initDistance;
			}

			/// <summary>
			/// Finds the checkpoint pair around distance and returns the 0..1 fraction between
			/// them; it needs at least two checkpoints. Example: checkpoints at 0, 100 and 250 with
			/// distance 175 give the pair 100/250 and 0.5. Distances before the first or after the
			/// last clamp to 0 or 1 of the outer pair.
			/// </summary>
			public float FindCheckpoints(float distance, out LongboardPreviewCheckpoint cp1,
				out LongboardPreviewCheckpoint cp2)
			{
				int idx = 0;
				// The last checkpoint is never chosen as the first of a pair, so idx + 1 always
				// exists.
				for (var i = 0; i < Checkpoints.Count - 1; i++) {
					if (distance > Checkpoints[i].Distance) {
						idx = i;
					}
				}
				cp1 = Checkpoints[idx];
				cp2 = Checkpoints[idx + 1];
				return ((distance - cp1.Distance) / (cp2.Distance - cp1.Distance)).Clamp(0f, 1f);
			}
		}

		/// <summary>
		/// Scrolls the board over all longboard areas, from last to first, before play. Corners are
		/// smoothed by averaging samples along the path.
		/// </summary>
		private IEnumerator<object> ShowFullLongboardTask()
		{
			board.IsLockedByGameScreenAnimation = true;
			board.IsStartTransitionAnimation = true;
			board.IsLongboardPreview = true;
			if (deliverStoneGoal > 0) {
				board.ShowCornerstoneTargets();
			}
			board.StartTransition();
			yield return null;
			yield return null;
			var segments = new List<LongboardPreviewSegment>() { new LongboardPreviewSegment(0) };
			Vector2 lastDir = Vector2.Zero;
			LongboardPreviewCheckpoint lastCheckpoint = null;
			// Builds the path through the area centers. A step whose direction turns back on the
			// previous one (negative dot product) opens a new segment that starts at the previous
			// checkpoint, so each segment runs in one direction.
			for (var i = 0; i < board.LongboardAreas.Count; i++) {
				Vector2 estimatedPosition = CenterPosOn(i);
				if (lastCheckpoint != null) {
					var dir = estimatedPosition - lastCheckpoint.Offset;
					if (dir.SqrLength > Mathf.ZeroTolerance) {
						float len = dir.Length;
						dir = dir.Normalized;
						if (Vector2.DotProduct(dir, lastDir) < -Mathf.ZeroTolerance) {
							segments.Add(new LongboardPreviewSegment(segments.Last().EndDistance));
							segments.Last().Checkpoints.Add(lastCheckpoint);
						}
						segments.Last().EndDistance += len;
						lastDir = dir;
					}
				}
				// PositionFactor is the area index, so the averaged factor during the motion
				// blends between neighbouring areas.
				lastCheckpoint = new LongboardPreviewCheckpoint {
					Distance = segments.Last().EndDistance,
					PositionFactor = i,
					Offset = estimatedPosition
				};
				segments.Last().Checkpoints.Add(lastCheckpoint);
			}
			if (Info.isLongboardPreviewSkipped || board.LongboardAreas.Count < 2 ||
					segments.Last().EndDistance < LogicBoard.fCellSize) {
				board.LongboardPositionFactor = 0;
				boardContainer.Position = CenterPosOn(0);
			} else {
				yield return 1.3f;
				// The smoothing window is three cells wide and sampled at 20 points, and the speed
				// is nine cells per second; a 6-cell segment takes (6 + 3) / 9 = 1 s.
				float smoothDistance = LogicBoard.fCellSize * 3f;
				const int numSmoothPoints = 20;
				float speed = LogicBoard.fCellSize * 9f;
				// Segments are walked in reverse order, each from its end to its start, to match
				// the last-to-first scroll.
				segments.Reverse();
				foreach (var seg in segments) {
					float duration = (seg.Length + smoothDistance) / speed;
					// The motion starts smoothDistance past the segment end, so every sample first
					// clamps to the end checkpoint. At the start distance all samples clamp to the
					// first checkpoint, so the board starts and stops at rest.
					foreach (float dist in Task.LinearMotion(duration, seg.EndDistance + smoothDistance, seg.StartDistance)) {
						float positionFactor = 0;
						Vector2 positionOffset = Vector2.Zero;
						for (var i = 0; i < numSmoothPoints; i++) {
							// Samples run from dist back to dist minus smoothDistance. Their
							// average area factor and position are applied, which rounds off
							// corners between checkpoints.
							var d = dist - i * (smoothDistance / (numSmoothPoints - 1));
							LongboardPreviewCheckpoint cp1, cp2;
							float t = seg.FindCheckpoints(d, out cp1, out cp2);
							positionFactor += Mathf.Lerp(t, cp1.PositionFactor, cp2.PositionFactor);
							positionOffset += Vector2.Lerp(t, cp1.Offset, cp2.Offset);
						}
						board.LongboardPositionFactor = positionFactor / numSmoothPoints;
						boardContainer.Position = positionOffset / numSmoothPoints;
						yield return null;
					}
				}
			}
			// Once the preview ends, the flags are cleared and only the current area stays
			// visible.
			board.IsLockedByGameScreenAnimation = false;
			board.IsStartTransitionAnimation = false;
			board.IsLongboardPreview = false;
			if (deliverStoneGoal > 0) {
				board.ShowCornerstoneTargets();
			}
			board.SetVisibleLongboardRange(board.CurrentLongboardAreaIndex, 1);
		}

		/// <summary>
		/// Only non-KB levels outside the test bot enter Tutorial and wait for in-game tutorials;
		/// match tips stay suppressed meanwhile.
		/// </summary>
		private IEnumerator<object> ShowTutorialsTask()
		{
			if (!Info.IsKbLevel && !Match3GlobalEnvironment.Instance.IsTestingBotRunning) {
				state = State.Tutorial;
				board.SuppressMatchTips = true;
				yield return inGameTutorialBase.ShowIfRequired();
			}
		}

		/// <summary>
		/// Shows the combo compliment when every goal is reached or turns remain. GetTurnsLeft is
		/// -1 on levels with no turn limit, so there the compliment appears only after all goals
		/// are reached.
		/// </summary>
		protected void OnBoardMulticombo(int comboCounter, bool ignoreBlockVoiceTimer = false)
		{
			bool allGoalsReached = IsAllGoalsReached();

			if (allGoalsReached || GetTurnsLeft() > 0) {
				board.Frame.Tasks.Add(board.ShowMatchesComplimentRoutine(comboCounter));
			}
			// Combos of six or more, while goals are still open and the level is not losing, add
			// the HugeComboHappened event that GetWinEvents reads.
			if (comboCounter > 5 && !allGoalsReached && !isLosing) {
				board.TurnEvents.Add(PlayBoard.TurnEvent.HugeComboHappened);
			}
		}

		/// <summary>
		/// Picks the combo animation from the two bonus kinds, in either order. A flash bomb on
		/// either side decides first, then two area bombs, then a kite on either side; anything
		/// else plays LineBomb. Example: Kite with VerticalBomb gives LineKite, and HorizontalBomb
		/// with AreaBomb gives LineBomb.
		/// </summary>
		private void PlayChefsPower(Item item1, Item item2)
		{
			string animationName = null;
			if (item1.kind == ItemKind.ItemFlashBombKind) {
				if (item2.kind == ItemKind.ItemFlashBombKind)
					animationName = "ChefsPowerCleaverCleaver";
				else if (item2.kind == ItemKind.AreaBomb)
					animationName = "ChefsPowerCleaverBomb";
				else if (item2.kind == ItemKind.Kite)
					animationName = "ChefsPowerCleaverKite";
				else
					animationName = "ChefsPowerCleaverLine";
			} else if (item2.kind == ItemKind.ItemFlashBombKind) {
				if (item1.kind == ItemKind.AreaBomb)
					animationName = "ChefsPowerCleaverBomb";
				else if (item1.kind == ItemKind.Kite)
					animationName = "ChefsPowerCleaverKite";
				else
					animationName = "ChefsPowerCleaverLine";
			} else if (item1.kind == ItemKind.AreaBomb && item2.kind == ItemKind.AreaBomb) {
				animationName = "ChefsPowerBombBomb";
			} else if (item1.kind == ItemKind.Kite) {
				if (item2.kind == ItemKind.HorizontalBomb ||
				    item2.kind == ItemKind.VerticalBomb)
					animationName = "ChefsPowerLineKite";
				else if (item2.kind == ItemKind.AreaBomb)
					animationName = "ChefsPowerKiteBomb";
				else
					animationName = "ChefsPowerKiteKite";
			} else if (item2.kind == ItemKind.Kite) {
				if (item1.kind == ItemKind.HorizontalBomb ||
				    item1.kind == ItemKind.VerticalBomb)
					animationName = "ChefsPowerLineKite";
				else if (item1.kind == ItemKind.AreaBomb)
					animationName = "ChefsPowerKiteBomb";
				else
					animationName = "ChefsPowerKiteKite";
			} else {
				animationName = "ChefsPowerLineBomb";
			}
			// In frame-skip test mode the name is chosen, but nothing plays and the board is not
			// locked.
			if (Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode) {
				return;
			}
			Match3GlobalEnvironment.Instance.PlaySound("ChefsPowerJingle");
			var group = Root["Messages"][animationName];
			group.RunAnimation("Start");
			// The handler removes itself on the first stop, so the board lock is lifted once per
			// combo and handlers do not pile up on the shared group.
			Action handler = null;
			handler = () => {
				board.IsLockedByGameScreenAnimation = false;
				group.AnimationStopped -= handler;
			};
			group.AnimationStopped += handler;
			board.IsLockedByGameScreenAnimation = true;
			board.PauseTimer = 20f / 15;
		}
		#endregion

		private bool receiveOrientationEvents = false;

		/// <summary>
		/// Ignores orientation events until OrientationChanged(true) has run once.
		/// </summary>
		protected void OnOrientationChanged()
		{
			if (receiveOrientationEvents) {
				OrientationChanged(false);
			}
		}

		/// <summary>
		/// Fits BoardContainerWrapper into its parent without enlarging it, recenters the board,
		/// and refreshes visuals that depend on position. Example: parent 800x600 and wrapper
		/// 1000x500 give scales 0.8 and 1, so 0.8 is used.
		/// </summary>
		protected void OrientationChanged(bool onStart)
		{
			if (onStart) {
				receiveOrientationEvents = true;
			}
			Root.Update(0);
			var wrapper = Root["BoardContainerWrapper"];
			var parent = wrapper.ParentWidget;
			float scaleY = Math.Min(1.0f, parent.Height / wrapper.Height);
			float scaleX = Math.Min(1.0f, parent.Width / wrapper.Width);
			float newScale = Math.Min(scaleY, scaleX);
			wrapper.Scale = new Vector2(newScale);
			boardContainer.CenterOnParent();
			if (!dontCenterField) {
				// On start the board is centered on the last longboard area, where the greeting
				// preview begins. Later calls use the current area, and non-longboard levels use
				// area 0.
				var longboardAreaIndex = onStart ? board.LongboardAreas.Count - 1 : board.CurrentLongboardAreaIndex;
				var centerLongBoardAreaIndex = board.IsLongboard ? longboardAreaIndex : 0;
				boardContainer.Position += board.CalcOffset(centerLongBoardAreaIndex) +
					board.GetLongboardAreaOffset(centerLongBoardAreaIndex);
			}
			if (deliverStoneGoal > 0 && !Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode) {
				board.ShowCornerstoneTargets();
			}
			if (!Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode) {
				board.UpdateCellGraphicsPositions();
			}
			board.UpdateSelectedCellHighlightPosition();
			board.InvalidateComboHighlightPos();

			soup?.OrientationChanged();
			scoremeter?.OnOrientationChanged();
		}

		public Widget FindButtonForPowerUp(PowerUpType type)
		{
			return powerUpsController.FindButtonForPowerUp(type);
		}

		public Widget FindButtonForPowerUp(string id)
		{
			return powerUpsController.FindButtonForPowerUp(id);
		}

		/// <summary>
		/// Only paid power-ups are spent, have their count updated, are registered as investment
		/// and usage, and add Influence. The extension notice, the progress event and the tracker
		/// run for free power-ups too.
		/// </summary>
		protected void TakeOnePowerUp(Widget button, PowerUpType type)
		{
			if (!powerUpsController.IsFree(type)) {
				PowerUps.Spend(type);
				PowerUpsController.UpdatePowerUpCount(button, type);
				directorBase.RegisterInvestment(PowerUps.GetInvestmentLevel(type));
				SessionData.RegisterPowerUpUsage(type);
				LevelPlaySummary.Influence++;
			}
			extension.OnPowerUpUsed(type);
			Match3GlobalEnvironment.Instance.OnGameProgressChanged();
			LevelPlaySummary.IncPowerUpTracker(type);
		}
		#region Hints on selecting

		/// <summary>
		/// Opens the hint overlay for the chosen power-up. It sets the hint animations, makes the
		/// hit-test frame catch touches, and masks the board. It then saves and disables every
		/// other Button under Root, and raises the overlay to the dialog layer when it sits on
		/// layer 0.
		/// </summary>
		protected void ShowSelectedBoosterInfo(PowerUpButton powerUpButton)
		{
			Root.TryRunAnimation(IsTutorial() ? "DuringTutorial" : "DuringGame", "PowerUpHintsMode");
			var powerupHintAnim = powerUpsController.IsFree(powerUpButton.PowerUp) ? powerUpButton.View.Id + "Free" : powerUpButton.View.Id;
			Root.TryRunAnimation(powerupHintAnim, "PowerUpHintsType");
			// Any pending hide task is stopped first; otherwise its finally block could later
			// clear the hit-test target, the mask and the layer after this new setup.
			Root.Tasks.StopByTag(handleBoosterInfoTaskTag);
			boosterSelectInfo.RunAnimation("Show");
			if (overrideableHitTestFrame != null) {
				overrideableHitTestFrame.HitTestTarget = true;
			}
			boardMaskContent?.Nodes.Add(new Match3BoardMask(board.GetBoardMaskInSpaceOf));
			var buttons = Root.Descendants.OfType<Button>();
			// Records each Button's Enabled flag before any button is disabled.
			var wasEnabled = buttons.ToDictionary(b => b, b => b.Enabled);
			uiState = new BeforePowerUpInfoOpeningUiState {
				Button = powerUpButton,
				WasEnabled = wasEnabled
			};
			// Layer 0 is lifted to DialogTutorialLayerHack; HideBoosterInfoTask puts it back only
			// if it still has that layer.
			if (boosterSelectInfo.Layer == 0) {
				boosterSelectInfo.Layer = Match3GlobalEnvironment.Instance.DialogTutorialLayerHack;
			}
			foreach (var button in buttons) {
				// The selected power-up's own button stays enabled.
				if (button != powerUpButton.View)
					button.Enabled = false;
			}
			var animId = powerUpButton.PowerUp.ToString();
			var widgetHelp = boosterSelectInfo["BoostersHints"];
			widgetHelp.RunAnimation(animId);
			widgetHelp.ApplyAnimationImmediately(null, false, true);
		}

		/// <summary>
		/// Closes the overlay only for the power-up that opened it. It restores each saved Enabled
		/// flag except on the power-up's own button, clears the snapshot, and starts the tagged
		/// hide task.
		/// </summary>
		protected void HideSelectedBoosterInfo(PowerUpType powerUp)
		{
			if (!uiState.HasValue || uiState.Value.Button.PowerUp != powerUp) {
				return;
			}
			var powerUpButtonView = uiState.Value.Button.View;
			foreach (var wasEnabled in uiState.Value.WasEnabled) {
				var button = wasEnabled.Key;
				if (button != powerUpButtonView) {
					button.Enabled = wasEnabled.Value;
				}
			}
			uiState = null;
			Root.Tasks.Add(HideBoosterInfoTask(powerUpButtonView), handleBoosterInfoTaskTag);
		}

		/// <summary>
		/// Closes whichever overlay is open; does nothing when none is.
		/// </summary>
		protected void HideSelectedBoosterInfo()
		{
			if (uiState.HasValue) {
				HideSelectedBoosterInfo(uiState.Value.Button.PowerUp);
			}
		}

		/// <summary>
		/// The cleanup sits in a finally block, so it runs after the Hide animation and also when
		/// the task's enumerator is disposed early.
		/// </summary>
		private IEnumerator<object> HideBoosterInfoTask(Widget powerUpButton)
		{
			try {
				yield return boosterSelectInfo.RunAnimation("Hide");
			} finally {
				if (overrideableHitTestFrame != null) {
					overrideableHitTestFrame.HitTestTarget = false;
				}
				boardMaskContent?.Nodes.Clear();
				if (boosterSelectInfo.Layer == Match3GlobalEnvironment.Instance.DialogTutorialLayerHack) {
					boosterSelectInfo.Layer = 0;
				}
			}
		}

		private readonly object handleBoosterInfoTaskTag = new object();
		#endregion

		/// <summary>
		/// Freezer effect. For every item with a positive turnLimit, it sends a delayed effect
		/// along a spline from flySource to the cell; at the Act marker that item gains five turns.
		/// Returns false and changes nothing when no item qualifies.
		/// </summary>
		private bool RunBombFreezeEffect(Widget flySource)
		{
			int count = 0;
			var template = ((Widget)board.BoardAnimsFrame)["FreezeFXGroup"];
			var initTime = 0.1f;
			// Starts are staggered: the first after 0.1 s and then one every 0.5 s, so three items
			// start at 0.1, 0.6 and 1.1 s.
			var interval = 0.5f;
			foreach (var cellPos in board.ValidCellPositions()) {
				var cell = board.GetCell(cellPos);
				if (cell.Item != null && cell.Item.turnLimit > 0) {
					var animation = template.Clone() as Widget;
					Root["FlyingAnimations"].AddNode(animation);
					var sp = animation["Spline"];
					var boardSpace = (flySource.Parent as Widget).CalcTransitionToSpaceOf(animation);
					var start = boardSpace * flySource.Position;
					sp.Find<SplinePoint>("Start").Position = start / sp.Size;
					boardSpace = boardContainer.CalcTransitionToSpaceOf(animation);
					var end = boardSpace * board.CellCenter(cellPos);
					sp.Find<SplinePoint>("End").Position = end / sp.Size;
					Root.Tasks.Add(Task.Delay(initTime, () => {
						animation.RunAnimation("Start");

						animation.AnimationStopped += () => {
							animation.UnlinkAndDispose();
						};
						Root.Tasks.Add(Toolbox.WaitMarkerPass(animation, "Act", () => {
							// turnLimit is raised to cover the new turnsLeft, so turnsLeft never
							// exceeds it.
							cell.Item.turnsLeft += 5;
							cell.Item.turnLimit = Math.Max(cell.Item.turnLimit, cell.Item.turnsLeft);
							// The loop raises count for every item before any delay fires, so
							// count reaches zero only at the last Act. That call unlocks the board
							// and returns to Idle.
							if (--count == 0) {
								board.Locked = false;
								state = State.Idle;
								idleUpdatesBeforeTutorialCheck = -1;
							}
						}));
					}));
					count++;
					initTime += interval;
				}
			}
			// The board stays locked in WaitingFreezerPowerUp until the last effect reaches its
			// marker.
			if (count > 0) {
				board.Locked = true;
				state = State.WaitingFreezerPowerUp;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves displayValue toward targetValue by one step per call, adding the largest power of
		/// ten that does not exceed the gap; a target below the display snaps at once. Example: 0
		/// toward 2345 adds 1000 twice, 100 three times, 10 four times and 1 five times, 14 calls
		/// in all.
		/// </summary>
		protected void AnimateScore(ref int displayValue, int targetValue)
		{
			if (displayValue >= targetValue) {
				displayValue = targetValue;
			} else {
				// In steps of this magnitude:
				int diff = targetValue - displayValue;
				int[] steps = new int[] { 1000000, 100000, 10000, 1000, 100, 10, 1 };
				for (int i = 0; i < steps.Length; i++) {
					if (diff >= steps[i]) {
						displayValue += steps[i];
						break;
					}
				}
			}
		}

		protected bool HaveMovingWalkers()
		{
			return board.HasMovingWalkers();
		}

		/// <summary>
		/// Final cascade after a win. Phases A1 to A6 are reported to finalCascadeState together
		/// with item counters. Remaining turns become bonuses on random marbles, and bonuses are
		/// fired. The routine ends by invoking Finalize, which contains FinalizeCascade and so
		/// calls Win.
		/// </summary>
		protected IEnumerator<object> WinCascadeRoutine(FinalCascadeSettings cascadeConfig, FinalCascadeState finalCascadeState)
		{
			void FinalizeCascade()
			{
				board.HelperIntensity = 0;
				board.FinalCascadeActive = false;
				Win();
			}

			void HideWonCompliment()
			{
				board.HideWonCompliment();
			}

			// Counters for the kinds from ItemMarble1 up to kind value 16, taken from matched
			// marbles, plus five bonus kinds taken from the summary.
			Dictionary<ItemKind, int> GetApproximateInitBonusesCounters()
			{
				const int lastMarbleKindIndex = 16;
				var counters = new Dictionary<ItemKind, int>(21);
				for (var kind = ItemKind.ItemMarble1; (int)kind <= lastMarbleKindIndex; kind++) {
					counters[kind] = GetMarbleCount(kind);
				}
				counters[ItemKind.Kite] = GetBonusCount(ItemKind.Kite);
				counters[ItemKind.HorizontalBomb] = GetBonusCount(ItemKind.HorizontalBomb);
				counters[ItemKind.VerticalBomb] = GetBonusCount(ItemKind.VerticalBomb);
				counters[ItemKind.AreaBomb] = GetBonusCount(ItemKind.AreaBomb);
				counters[ItemKind.ItemFlashBombKind] = GetBonusCount(ItemKind.ItemFlashBombKind);
				return counters;
			}

			// Approximate number of turns to convert: all initial finish turns or, when unused
			// turns are ignored, no more than the marbles available now.
			int GetRemainingTimeBonusesCountApproximate()
			{
				if (!cascadeConfig.IgnoreUnusedTurns) {
					return finishTurnsInitial;
				}
				return Math.Min(GetMarblePositionsForFinalCascadeSpawns().Count(), finishTurnsInitial);
			}

			// Fires bonuses in the configured kind order. When the current kind can no longer fire
			// and the field is static, it moves to the next kind. After the last kind it unlocks
			// the board and stops if no turn is being processed; otherwise it restarts from the
			// first kind. An empty order stops at once.
			IEnumerator<object> FireBonusesSemiSmart()
			{
				var order = cascadeConfig.SemiSmartFiringBonusesOrder;
				var index = 0;
				while (!forceCheatWinFast) {
					if (order.Count == 0) {
						yield break;
					}
					if (!board.FireRandomPowerUp(order[index]) && board.IsFieldStatic2()) {
						index++;
						if (index < order.Count) {
							continue;
						}
						board.Locked = false;
						if (!board.IsProcessingTurn()) {
							yield break;
						}
						index = 0;
					}
					board.UpdateLastSignificantActivity();
					yield return null;
				}
			}

			foreach (var strategy in eventReactionStrategies)
				strategy.OnFinalCascadeStarted();
			// Phase A5 is skipped when end-of-cascade firing is skipped or semi-smart firing is
			// off. Phase A2 is skipped when blockers are kept and firing at the start is skipped.
			if (cascadeConfig.SkipBonusesFiringWhenCascadeEnds || !cascadeConfig.EnableSemiSmartBonusesFiring)
				finalCascadeState.IgnorePhase(FinalCascadeState.Phase.A5);
			if (!cascadeConfig.DestroyRemainingBlockers && cascadeConfig.SkipBonusesFiringWhenCascadeStarts)
				finalCascadeState.IgnorePhase(FinalCascadeState.Phase.A2);
			while (!extension.IsWonCascadeAllowed()) {
				board.UpdateLastSignificantActivity(); // STAT_INFO: stop timer
				yield return null;
			}
			yield return 0.3f;
			#region MOVES_TO_BONUSES_CONVERSION
			board.FinalCascadeActive = true;
			// HelperIntensity is set to -1 when the config asks to prevent matches during the
			// cascade; FinalizeCascade resets it to 0.
			if (cascadeConfig.PreventMatchesDuringFinalCascade)
				board.HelperIntensity = -1f;
			if (cascadeConfig.UseCustomAllowedItems)
				board.SetAllowedItems(cascadeConfig.GetSmartFinalCascadeAllowedItemsAsString());
			finalCascadeState.SetPhase(FinalCascadeState.Phase.A1, GetApproximateInitBonusesCounters(), GetRemainingTimeBonusesCountApproximate());
			// FinalizeCascade is attached here, so any later Finalize call, from this routine or
			// through finalCascadeState, ends the cascade with Win.
			finalCascadeState.Finalize += FinalizeCascade;
			var showWonLabelTask = Task.WaitWhile(() => lockWinningAnimations); // STAT_INFO: don't care how many time spent here - gameLogic is temporarily idle from participant's PO
			board.UpdateLastSignificantActivity(showWonLabelTask.TotalTime);
			yield return showWonLabelTask;
			// While the won compliment shows, HideWonCompliment is placed first in Finalize, so a
			// finalize during that time also hides the compliment; it is removed once the
			// compliment routine ends.
			finalCascadeState.Finalize = new Action(HideWonCompliment) + finalCascadeState.Finalize;
			board.HideMatchesCompliment();
			var showWonComplimentRoutine = board.ShowWonComplimentRoutine();
			// The compliment routine is stepped by hand, so activity can be updated every frame
			// while its yields are passed through.
			while (showWonComplimentRoutine.MoveNext()) {
				board.UpdateLastSignificantActivity(); // STAT_INFO: stop timer
				yield return showWonComplimentRoutine.Current;
			}
			finalCascadeState.Finalize -= HideWonCompliment;
			finalCascadeState.SetPhase(FinalCascadeState.Phase.A2, GetApproximateInitBonusesCounters(), null);
			#endregion
			#region REMAINING_BLOCKERS_DESTROYING
			// Destroys blockers, then intercellulars, then waits until the field stops moving.
			if (cascadeConfig.DestroyRemainingBlockers) {
				IEnumerator<object> destroyBlockersRoutine = DestroyRemainingBlockers();
				while (destroyBlockersRoutine.MoveNext()) {
					board.UpdateLastSignificantActivity(); // STAT_INFO: stop timer
					yield return null;
				}
				IEnumerator<object> destroyIntercellularsRoutine = DestroyRemainingIntercellulars();
				while (destroyIntercellularsRoutine.MoveNext()) {
					board.UpdateLastSignificantActivity(); // STAT_INFO: stop timer
					yield return null;
				}
				while (!board.IsFieldStatic()) {
					board.UpdateLastSignificantActivity(); // STAT_INFO: stop timer
					yield return null;
				}
			}
			#endregion
			#region BOARD_SQUEEZING
			// Extra cascade step supplied by the extension, advanced one frame per element.
			var boardCompressing = extension.OnAdditionalWinCascade();
			foreach (var _ in boardCompressing) {
				board.UpdateLastSignificantActivity(); // STAT_INFO: stop timer
				yield return null;
			} 
			#endregion
			if (!cascadeConfig.SkipBonusesFiringWhenCascadeStarts) {
				yield return board.HandleBonusesSmart(cascadeConfig.EnableSemiSmartBonusesFiring, cascadeConfig.SkipDelayBetweenBonusesFiring);
				if (cascadeConfig.SkipDelayBetweenBonusesFiring) {
					yield return board.WaitForFieldStaticRoutine();
				}
			}
			#region MOVES_TO_BONUSES_CONVERSION
			// Converts remaining turns into bonuses, one per loop pass, until no turns are left,
			// no target cell remains, or the fast win cheat is on.
			finalCascadeState.SetPhase(FinalCascadeState.Phase.A3, GetApproximateInitBonusesCounters(), GetRemainingTimeBonusesCountApproximate());
			{
				board.TurnAllTimeBonusesToAreaBombs();
				topPanel["Limits"].RunAnimation("StartShine");
				var hitCells = new HashSet<IntVector2>();
				float initTime = 0.3f;
				var effectsTotalCount = 0;
				int runningAnims = 0;
				var spawnIndex = 0;
				// With this option, cells outside the current longboard area are marked squeezed.
				if (cascadeConfig.LockCellsOutsideCurrentLongBoard && board.IsLongboard) {
					foreach (var cell in board.EnumerateCells()) {
						if (cell.isLockedByLongboard) {
							cell.isSqueezed = true;
						}
					}
				}
				// An empty allowed-items string stops the board from refilling before bonuses
				// spawn.
				if (cascadeConfig.StopFillBoardBeforeBonusesSpawn) {
					board.SetAllowedItems(string.Empty);
				}
				if (cascadeConfig.LockFromFallingBoardBeforeBonusesSpawn && !board.IsSqueezed) {
					board.SqueezeAllCells();
				}
				while (!forceCheatWinFast && finishTurns != 0) {
					// Targets are normal, unblocked marbles not yet hit in this loop. When none
					// remain and the config allows it, bonus cells are added as well.
					var validMarbles = GetMarblePositionsForFinalCascadeSpawns().Where((c) => !hitCells.Contains(c)).ToList();
					if (cascadeConfig.TargetBonusesByExtraTurnSpawn && validMarbles.Count == 0) {
						validMarbles.AddRange(GetBonusPositionsForFinalCascadeSpawns());
					}
					if (validMarbles.Count > 0) {
						// runningAnims rises for each effect and falls when that effect reaches
						// its Hidden marker.
						++runningAnims;
						--finishTurns;
						foreach (var strategy in eventReactionStrategies) {
							strategy.OnFinalCascadeTurnConverted();
						}
						// On timed levels each converted turn takes BonusTime off the limit, and
						// the last one sets it to zero.
						if (hasTimeLimit) {
							if (finishTurns > 0) {
								timeLimit -= BonusTime;
							} else {
								timeLimit = 0;
							}
						}
						var cell = Toolbox.Random(validMarbles);
						var turnToBonusEffect = turnToBonusFx.Clone<Widget>();
						var spawnBonusAtCellCenter = board.CellCenter(cell);
						var boardSpace = boardContainer.CalcTransitionToSpaceOf(board.overlays);
						var cellTargetPos = topPanel["LimitsText"].CalcPositionInSpaceOf(board.overlays);
						// Vector from the limits text to the cell, in overlay space; the effect
						// sits at the text and is rotated and stretched along this vector to reach
						// the cell.
						var postion = spawnBonusAtCellCenter * boardSpace - cellTargetPos;
						hitCells.Add(cell);
						++effectsTotalCount;
						turnToBonusEffect.AddToNode(board.overlays);
						turnToBonusEffect.Position = cellTargetPos;
						turnToBonusEffect.Rotation = postion.Atan2Deg;
						turnToBonusEffect.Width = postion.Length;
						// Sets the effect's audio acceptor number to the running effect count.
						var primaryAudioSource = new LimeReferenceHelper<INumberAcceptor>(new OnceCitronLifeCycleProvider(turnToBonusEffect), "PrimaryAudioSource",
							ReferenceTargetPathTypeEnum.Relative, false, true, string.Empty,
							acceptor => {
								acceptor.Number = effectsTotalCount;
							}, null, null);
						turnToBonusEffect.RunAnimation("Start");
						turnToBonusEffect.DefaultAnimation.Markers["SpawnBonus"].CustomAction += () => {
							var bonuses = cascadeConfig.FinalCascadeBonuses;
							var targetCell = board.GetCell(cell);
							// With ReplaceBonusesBySameKind, a cell that already holds a bonus, or
							// holds no item, only replays Show. Otherwise the kind cycles through
							// FinalCascadeBonuses by spawnIndex; with two kinds, spawns alternate
							// between them.
							if (cascadeConfig.ReplaceBonusesBySameKind && (targetCell.Item?.IsBonusOrFlash ?? true)) {
								board.GetItemWidget(targetCell.Item)?.TryRunAnimation("Show");
							} else {
								board.ReplaceItemKind(targetCell, bonuses[spawnIndex % bonuses.Count]);
							}

							// When bonuses carry rewards, either a reward point is generated now
							// or the new item is flagged to give one later.
							if (extension.IsExtraTurnsBonusesWithReward) {
								if (cascadeConfig.IsExtraTurnHitGeneratesReward)
									GenerateRewardPoint(targetCell, true);
								else
									targetCell.Item.withReward = true;
							}
							++spawnIndex;
						};
						turnToBonusEffect.DefaultAnimation.Markers["Hidden"].CustomAction += () => {
							--runningAnims;
							turnToBonusEffect.UnlinkAndDispose();
						};
						// The delay between conversions starts at 0.3 s and drops by 0.05 s each
						// time, with a floor of 0.1 s: 0.3, 0.25, 0.2, 0.15, 0.1, 0.1 and so on.
						var speedupDelay = initTime;
						initTime = Mathf.Max(0.1f, initTime - 0.05f);
						board.UpdateLastSignificantActivity(speedupDelay);
						yield return speedupDelay;
					} else {
						break;
					}
				}

				topPanel["Limits"].RunAnimation("StopShine");
				// Waits for every effect to reach its Hidden marker before moving to phase A4.
				yield return Task.WaitWhile(() => runningAnims > 0);

				finalCascadeState.SetPhase(FinalCascadeState.Phase.A4, GetApproximateInitBonusesCounters(), null);
			}
			if (!cascadeConfig.SkipBonusesFiringWhenCascadeEnds) {
				// Fires bonuses while any remain; without semi-smart firing only one pass runs.
				while (board.CountItemsWithBonus() > 0) {
					yield return board.HandleBonusesSmart(cascadeConfig.EnableSemiSmartBonusesFiring, cascadeConfig.SkipDelayBetweenBonusesFiring);
					if (cascadeConfig.SkipDelayBetweenBonusesFiring) {
						yield return board.WaitForFieldStaticRoutine();
					}
					if (!cascadeConfig.EnableSemiSmartBonusesFiring) {
						break;
					}
					finalCascadeState.SetPhase(FinalCascadeState.Phase.A5, GetApproximateInitBonusesCounters(), null);
				}

				// Repeats semi-smart firing, then waits for a static, locked field, until no bonus
				// positions remain or the fast cheat is on.
				if (cascadeConfig.EnableSemiSmartBonusesFiring) {
					do {
						board.UpdateLastSignificantActivity();
						if (forceCheatWinFast) {
							break;
						}
						yield return FireBonusesSemiSmart();
						board.Locked = true;
						yield return board.WaitForFieldStaticRoutine();
					} while (GetBonusPositionsForFinalCascadeSpawns().Any());
				}
			}
			#endregion
			finalCascadeState.SetPhase(FinalCascadeState.Phase.A6, GetApproximateInitBonusesCounters(), null);

			// Optional shake, with a sound and a 1.5 s wait, when the board starts its special
			// effect.
			if (!Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode && cascadeConfig.ShakeBoardBeforeFinishCascade) {
				int amount;
				if (board.TryStartSpecialLosingEffect(out amount, false)) {
					targetShakeAmplitude = 7;
					Match3GlobalEnvironment.Instance.PlaySound("ExplosionLevelEnd");
					var delay = 1.5f;
					board.UpdateLastSignificantActivity(delay);
					yield return delay;
				}
			}
			// Invoking Finalize runs Win; FinalizeCascade is then detached so a later call does
			// not win again.
			finalCascadeState.Finalize?.Invoke();
			finalCascadeState.Finalize -= FinalizeCascade;
		}

		protected void OnItemWithRewardDied(Cell itemCell)
		{
			GenerateRewardPoint(itemCell, false);
		}

		/// <summary>
		/// Adds one reward point, spends one owed extra point, and plays a clone of
		/// RewardPointEffect at the cell. The widget is looked up once and cached; without it only
		/// the counters change.
		/// </summary>
		private void GenerateRewardPoint(Cell itemCell, bool fastStart)
		{
			LevelPlaySummary.RewardPoints++;
			if (extraRewardPointsAfterWinCascade > 0) {
				extraRewardPointsAfterWinCascade--;
			}
			if (rewardPointEffectWidget == null) {
				rewardPointEffectWidget = board.BoardAnimsFrame.TryFind<Widget>("RewardPointEffect");
			}
			if (rewardPointEffectWidget == null) {
				return;
			}
			var rewardEffect = rewardPointEffectWidget.Clone().AsWidget;
			flyingAnimsContainer.AddNode(rewardEffect);
			rewardEffect.Position = board.GetCellPositionInSpaceOf(flyingAnimsContainer, itemCell.Position);
			rewardEffect.RunAnimationAndDie(fastStart ? "StartFastRewardEffect" : "StartRewardEffect");
		}

		protected IEnumerable<IntVector2> GetMarblePositionsForFinalCascadeSpawns()
		{
			return board.NormalNotBlockedMarbles(true);
		}

		protected IEnumerable<IntVector2> GetBonusPositionsForFinalCascadeSpawns()
		{
			return board.NormalNotBlockedBonuses(true);
		}

		/// <summary>
		/// Applies the speed to every direct child of Root except UIBottomGroup.
		/// </summary>
		protected void SetAnimationSpeed(float speed)
		{
			CurrentAnimationSpeed = speed;
			foreach(var child in Root.Nodes) {
				if(child.Id != "UIBottomGroup") {
					child.AnimationSpeed = speed;
				}
			}
		}

		/// <summary>
		/// The goals count as static only when no goal view's default animation is running and no
		/// goal has items in flight.
		/// </summary>
		public bool IsStatic()
		{
			foreach (var g in Goals) {
				if (g.View != null && g.View.DefaultAnimation.IsRunning) {
					return false;
				}
				if (g.GetSuspendedCount() != 0) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Blockers to clear at the end of the cascade or of an area. Each kind is included only
		/// when no open goal needs it. Chained and galantine cells are always included, and crawler
		/// areas also when the cell is longboard-exclusive. Cells locked by the longboard are
		/// skipped.
		/// </summary>
		private IEnumerable<Cell> RemainingBlockers()
		{
			bool haveGalantineGoal = IsGoalNotAchieved(GoalType.Eggs);
			bool haveObstacleGoal = IsGoalNotAchieved(GoalType.Obstacle);
			bool haveCrawlerGoal = IsGoalNotAchieved(GoalType.Crawler);
			bool havePlagueGoal = IsGoalNotAchieved(GoalType.Plague);
			bool haveColorBrick = IsGoalNotAchieved(GoalType.ColorBrick);
			bool haveHardQuadSlices = IsGoalNotAchieved(GoalType.HardQuadSlices);
			bool haveMarbleDamager = IsGoalNotAchieved(GoalType.MarbleDamager);
			foreach (var cell in board.EnumerateCells()) {
				if (!cell.isLockedByLongboard && cell.blocked != CellBlocker.None) {
					if ((!haveObstacleGoal && cell.IsObstacle) ||
					(!haveGalantineGoal && cell.IsGalantineEgg) ||
					(!havePlagueGoal && cell.IsPlague) ||
					(!haveHardQuadSlices && cell.IsHardQuadSlices) ||
					(!haveCrawlerGoal || cell.isLongboardExclusive) && cell.IsCrawlerArea ||
					(!haveColorBrick && MechanicFactory.IsColorBrick (cell.Content)) ||
					(!haveMarbleDamager && MechanicFactory.IsMarbleDamager(cell.Content)) ||
					cell.IsChained || cell.IsGalantine
					) {
						yield return cell;
					}
				}
			}
		}

		/// <summary>
		/// One entry per intercellular anchor, on cells that exist and are not locked by the
		/// longboard.
		/// </summary>
		private IEnumerable<(Cell cell, Direction direction)> RemainingIntercellulars()
		{
			foreach (var (position, intercellulars) in board.Intercellulars) {
				if (board.TryGetCell(position, out var cell) && !cell.isLockedByLongboard) {
					foreach (var intercellular in intercellulars) {
						yield return (cell, intercellular.Anchor);
					}
				}
			}
		}

		/// <summary>
		/// Decides whether the current longboard area is done. Every local mechanic count must be
		/// zero. The trash, hidden-object and plague checks apply only when those goals exist. Each
		/// open goal must be complete in this area, and the first area is held until
		/// hold1stLongboardAreaForMoves turns are made. Non-longboard boards and an index past the
		/// last area give false.
		/// </summary>
		public bool GetAreAllLongboardLocalGoalsComplete()
		{
			if (!board.IsLongboard || board.CurrentLongboardAreaIndex >= board.LongboardAreas.Count) {
				return false;
			}
			var result = board.NumMatchAroundsHits(true) == 0;
			result = result && board.NumHoodedQuadSlicesHits(true) == 0;
			result = result && board.NumColorQuadSlicesHits(true) == 0;
			result = result && board.GetMechanicTargetsLeft<HardBrickExtra>(MechanicFactory.IsHardBrick, true) == 0;
			result = result && board.GetMechanicsCount<HardQuadSlicesExtra>(MechanicFactory.IsHardQuadSlices, true) == 0;
			result = result && board.GetMechanicsCount<BubblePackExtra>(MechanicFactory.IsBubblePack, true) == 0;
			result = result && board.NumCornerstones(true) == 0;
			result = result && board.GetDecoratorsCount<CrawlerExtra>(MechanicFactory.IsCrawler, true) == 0;
			result = result && board.GetMechanicsCount<PadPackExtra> (MechanicFactory.IsPadPack, true) == 0;
			result = result && board.GetUnderlaysCount<PadExtra> (MechanicFactory.IsPad, true) == 0;
			result = result && board.GetUnderlaysCount<BubbleExtra>(MechanicFactory.IsBubble, true) == 0;
			result = result && board.GetMechanicsCount<ColorBrickExtra>(MechanicFactory.IsColorBrick, true) == 0;

			if (ContainsGoal(GoalType.TrashPack) || ContainsGoal(GoalType.Trash)) {
				result = result && board.NumTrashPacksHitPoints(true, false) == 0;
			}
			// Plague counts both the plague on the board and spawns already assured; any of either
			// keeps the area open.
			if (result && ContainsGoal (GoalType.Plague)) {
				bool IsPlagueSpawn(EntriesDescription.SpawnKind spawnKind) => spawnKind.GetGoalType() == GoalType.Plague; 
				var count = board.GetMechanicsCount<PlagueExtra>(true);
				count += board.SpawnerMechanicsManager.GetAssuredSpawnCount(IsPlagueSpawn);
				result = count == 0;
			}
			if (ContainsGoal(GoalType.HiddenObject)) {
				result = result && board.NumHiddenObjects(true) == 0;
			}
			result = result && board.NumCellsToFillWithButter(true) == 0;
			result = result && board.NumGalantineEggs(true) == 0;

			for (var i = 0; i < Goals.Count; i++) {
				var goal = Goals[i];
				if (!goal.IsCompleted) {
					result = result && goal.IsGoalCompleteInCurrentLongboardArea(board);
				}
			}
			if (ContainsGoal (GoalType.InfinitySlices)) {
				result = result && board.HasMechanicsForward(MechanicFactory.IsInfinitySlices);
			}
			// Example: a hold of 5 with 3 turns made gives false.
			result = result && !(board.TurnsMade < Info.hold1stLongboardAreaForMoves);
			return result;
		}

		/// <summary>
		/// Moves to the next longboard area. It clears leftover blockers and intercellulars in
		/// waves toward that area, slides the board over one second, and starts the new area. It
		/// then resets the flags and returns to Idle before tutorials.
		/// </summary>
		protected IEnumerator<object> NextLongboardAreaTask()
		{
			var destroyBlockersRoutine = DestroyRemainingBlockers(true);
			var destroyIntercellularsRoutine = DestroyRemainingIntercellulars(true);
			// The non-short-circuit | advances both routines on every frame, so they run side by
			// side until both have finished.
			while (destroyBlockersRoutine.MoveNext() | destroyIntercellularsRoutine.MoveNext()) {
				yield return null;
			}
			board.Locked = false;
			board.LockCellsForLongboardTransition();
			board.SuppressMatchTips = true;
			board.IsLockedByGameScreenAnimation = true;
			board.IsStartTransitionAnimation = true;
			board.SetVisibleLongboardRange(board.CurrentLongboardAreaIndex, 2);
			if (deliverStoneGoal > 0) {
				board.ShowCornerstoneTargets();
			}
			var posFrom = CenterPosOn(board.CurrentLongboardAreaIndex);
			var posTo = CenterPosOn(board.CurrentLongboardAreaIndex + 1);
			// SinMotion takes f from 0 to 1 over 1 s; the transition factor and the container
			// position follow it, and the mesh is marked for rebuild each frame.
			foreach (float f in Task.SinMotion(1f, 0f, 1f)) {
				board.LongboardTransitionFactor = f;
				board.IsNeedCalculatedMesh = true;
				boardContainer.Position = Vector2.Lerp(f, posFrom, posTo);
				yield return null;
			}
			// The area switches only after the slide, and then the flags are cleared.
			board.StartNextLongboardArea();
			board.IsLockedByGameScreenAnimation = false;
			board.IsStartTransitionAnimation = false;
			board.IsNeedCalculatedMesh = true;
			board.DisableParallelMovesInThisAreaOnly = false;
			board.SuppressMatchTips = false;
			board.SetVisibleLongboardRange(board.CurrentLongboardAreaIndex, 1);
			if (deliverStoneGoal > 0) {
				board.ShowCornerstoneTargets();
			}
			state = State.Idle;
			savedBoardTurnsMade = -1;
			yield return ShowTutorialsTask();
		}

		/// <summary>
		/// Breaks blockers in waves ordered by distance, 0.1 s apart, and keeps them from falling
		/// until the waves end. It then waits for a field that stays static for three frames in a
		/// row, plus 0.3 s more.
		/// </summary>
		protected IEnumerator<object> DestroyRemainingBlockers(bool isLongBoardCleanUp = false)
		{
			var remainingBlockers = RemainingBlockers().ToList();
			if (remainingBlockers.Count <= 0) {
				yield break;
			}
			// By default the order is the Manhattan distance from the board origin. In a longboard
			// cleanup the distance grows from the side away from the next area toward it, or from
			// the area's center when the two areas are not joined along matching sides.
			Func<IntVector2, int> calcDistanceFunc = (pos) => pos.ManhattanLength();

			if (isLongBoardCleanUp) {
				var currentArea = board.LongboardAreas[board.CurrentLongboardAreaIndex];
				// Both cleanups index the area after the current one, so they need one to exist.
				var nextArea = board.LongboardAreas[board.CurrentLongboardAreaIndex + 1];
				var currentAreaRect = currentArea.Rect;

				if (currentArea.IsRightConnected && nextArea.IsLeftConnected) {
					// Next area on the right: waves start at the left edge and move right.
					calcDistanceFunc = (pos) => pos.X - currentAreaRect.Left;
				} else if (currentArea.IsLeftConnected && nextArea.IsRightConnected) {
					calcDistanceFunc = (pos) => currentAreaRect.Right - pos.X;
				} else if (currentArea.IsBottomConnected && nextArea.IsTopConnected) {
					calcDistanceFunc = (pos) => pos.Y - currentAreaRect.Top;
				} else if (currentArea.IsTopConnected && nextArea.IsBottomConnected) {
					calcDistanceFunc = (pos) => currentAreaRect.Bottom - pos.Y;
				} else {
					calcDistanceFunc = (pos) => (pos - currentAreaRect.Center).ManhattanLength();
				}
			}

			// Example: distances {0, 2, 3} break at 0.01, 0.11 and 0.21 s. Distance 1 has no cell
			// and adds no time, so time ends at 0.3 and the cells are held until 0.6 s.
			var minDist = remainingBlockers.Select(c => calcDistanceFunc(c.Coordinate)).Min();
			var maxDist = remainingBlockers.Select(c => calcDistanceFunc(c.Coordinate)).Max();
			var reason = DamageReason.FromLongBoardCleanUp();
			float time = 0;
			for (int i = minDist; i <= maxDist; i++) {
				bool anyCell = false;
				foreach (var cell in remainingBlockers.Where(c => calcDistanceFunc(c.Coordinate) == i)) {
					cell.AutoBreak(time + 0.01f, reason, BreakType.BoardCleanUp);
					anyCell = true;
				}
				if (anyCell) {
					time += 0.1f;
				}
			}
			foreach (var cell in remainingBlockers) {
				cell.LockFromFalling(time + 0.3f);
			}
			{
				var steps = 0;
				// steps counts consecutive static frames and resets to zero on any movement.
				while (steps < 3) {
					yield return null;
					steps = board.IsFieldStatic2() ? steps + 1 : 0;
				}
			}
			yield return 0.3f;
		}

		/// <summary>
		/// Uses the same wave scheme as DestroyRemainingBlockers for anchors between cells,
		/// breaking each anchor's side; no falling lock is applied here.
		/// </summary>
		protected IEnumerator<object> DestroyRemainingIntercellulars(bool isLongBoardCleanUp = false)
		{
			var remainingIntercellulars = RemainingIntercellulars().ToList();
			if (remainingIntercellulars.Count == 0) {
				yield break;
			}

			var reason = DamageReason.FromLongBoardCleanUp();
			Func<IntVector2, int> calcDistanceFunc = (pos) => pos.ManhattanLength();

			if (isLongBoardCleanUp) {
				var currentArea = board.LongboardAreas[board.CurrentLongboardAreaIndex];
				var nextArea = board.LongboardAreas[board.CurrentLongboardAreaIndex + 1];
				var currentAreaRect = currentArea.Rect;

				if (currentArea.IsRightConnected && nextArea.IsLeftConnected) {
					calcDistanceFunc = (pos) => pos.X - currentAreaRect.Left;
				} else if (currentArea.IsLeftConnected && nextArea.IsRightConnected) {
					calcDistanceFunc = (pos) => currentAreaRect.Right - pos.X;
				} else if (currentArea.IsBottomConnected && nextArea.IsTopConnected) {
					calcDistanceFunc = (pos) => pos.Y - currentAreaRect.Top;
				} else if (currentArea.IsTopConnected && nextArea.IsBottomConnected) {
					calcDistanceFunc = (pos) => currentAreaRect.Bottom - pos.Y;
				} else {
					calcDistanceFunc = (pos) => (pos - currentAreaRect.Center).ManhattanLength();
				}
			}

			float time = 0;
			var distances = remainingIntercellulars.Select(item => calcDistanceFunc(item.cell.Coordinate));
			var minDist = distances.Min();
			var maxDist = distances.Max();
			for (var i = minDist; i <= maxDist; i++) {
				bool anyCell = false;
				foreach (var item in remainingIntercellulars.Where(item => calcDistanceFunc(item.cell.Coordinate) == i)) {
					var (cell, direction) = item;
					cell.AutoBreakIntercellular(time + 0.01f, reason, direction, BreakType.BoardCleanUp);
					anyCell = true;
				}
				if (anyCell) {
					time += 0.1f;
				}
			}
			{
				var steps = 0;
				while (steps < 3) {
					yield return null;
					steps = board.IsFieldStatic2() ? steps + 1 : 0;
				}
			}
			yield return 0.3f;
		}

		/// <summary>
		/// Board container position that centers area currentIndex: the parent's center, plus the
		/// board's offset unless dontCenterField is set, plus the area offset.
		/// </summary>
		private Vector2 CenterPosOn(int currentIndex)
		{
			var pos = (boardContainer.Parent as Widget).Size / 2;
			if (!dontCenterField) {
				pos += board.CalcOffset(currentIndex);
			}
			pos += board.GetLongboardAreaOffset(currentIndex);
			return pos;
		}
	
		/// <summary>
		/// Refreshes the counter on the power-up's button, if there is one.
		/// </summary>
		protected void UpdatePowerUp(PowerUpType powerUp)
		{
			var goalButton = powerUpsController.FindButtonForPowerUp(powerUp);
			if (goalButton != null) {
				PowerUpsController.UpdatePowerUpCount(goalButton, powerUp);
			}
		}

		/// <summary>
		/// Applies the extension granted after limits ran out. Moves raise turnLimit and time
		/// extends the clock; both unlock the board and return to Idle. Any other reason leaves the
		/// lock and the state as they are.
		/// </summary>
		protected void EndOfLimits_onOk(EndOfLimitsReason losingType, int gain, bool isWoF, ValueTuple<string, Sound> resumeMusic)
		{
			var endOfLimitsShade = topPanel.TryFindNode("EndOfLimitsShade");
			endOfLimitsShade?.RunAnimation("Hide");
			LevelPlaySummary.ExtraTurns += gain;
			LevelPlaySummary.Influence++;
			LevelPlaySummary.ExtraTurnsApplicationCount++;
			ChangeUIOpacity(1f);
			if (losingType == EndOfLimitsReason.Moves) {
				turnLimit += gain;
				// TotalGainedMoves adds up all moves granted this way.
				TotalGainedMoves += gain;
				goalsAndLimits["AddFX"].RunAnimation("Start");
				Match3GlobalEnvironment.Instance.PlaySound("+5Moves");
				board.Locked = false;
				state = State.Idle;
				idleUpdatesBeforeTutorialCheck = 4;
				SessionData.RegisterExtraMoves(gain);
			}	else if (losingType == EndOfLimitsReason.Time) {
				AddExtraTime(gain);
				board.Locked = false;
				state = State.Idle;
				idleUpdatesBeforeTutorialCheck = 4;
				SessionData.RegisterExtraTime(gain);
			}
			// Bonuses are spawned only when BoughtTimes is positive and isWoF is false.
			if (endOfLimitsState.BoughtTimes > 0 && !isWoF) {
				SpawnBonusAterMovesPurchase(endOfLimitsState.BoughtTimes);
			}
			forceCheatLose = false;
			// A saved track resumes; without one, music restarts unless the level has none.
			if (resumeMusic.Item1 != null) {
				Match3GlobalEnvironment.Instance.ResumeMusic(resumeMusic);
			} else {
				if (!Info.noMusic) {
					StartMusic();
				}
			}
		}

		/// <summary>
		/// Puts a Kite and an AreaBomb on the board, plus a flash bomb when boughtTimesBefore is
		/// above 1. For each, it hands Toolbox.ForRandomIn the strict and the loose cell sets.
		/// </summary>
		private void SpawnBonusAterMovesPurchase(int boughtTimesBefore)
		{
			var bonusTypeFn = new List<ItemKind>();
			bonusTypeFn.Add(ItemKind.Kite);
			bonusTypeFn.Add(ItemKind.AreaBomb);

			if(boughtTimesBefore > 1)
			{
				bonusTypeFn.Add(ItemKind.ItemFlashBombKind);
			}

			foreach (var bonus in bonusTypeFn) {
					Toolbox.ForRandomIn(
					board.SpecificCellPositions(CanPlaceBonusHereStrict),
					board.SpecificCellPositions(CanPlaceBonusHereLoose),
					pos => board.ReplaceItemKind(board.GetCell(pos), bonus));
			}
		}

		/// <summary>
		/// Also true for an empty goal list.
		/// </summary>
		public bool IsAllGoalsReached()
		{
			foreach (var goal in Goals) {
				if (!goal.IsCompleted) {
					return false;
				}
			}
			return true;
		}

		public int TotalGainedMoves { get; private set; }

		#region Cheats
		/// <summary>
		/// Debug keys that act on the hovered cell. Item edits need a valid cell with no blocker,
		/// or only a wrapper; the other keys act anywhere. Each edit calls
		/// ProcessTurnByCheatAction, and any change adds one to CheatsUsed at the end.
		/// </summary>
		protected void ProcessCheats()
		{
			var hadChanges = false;
			var boardCell = board.GetMouseCell();
			if (board.IsValidCell(boardCell) && (
				!board.TryFindBlocker(boardCell, out var _, out var blocker) || blocker.IsWrapper
				)) { // no matter which mod key is pressed
				// Z cycles the cell from a non-bonus item to HorizontalBomb, then VerticalBomb,
				// AreaBomb and Kite, and back to a random item.
				if (Root.Input.WasKeyPressed(Key.Z)) {
					var cell = board.GetCell(boardCell);
					if (cell.Item == null || !cell.Item.IsBonus) {
						board.ReplaceItemKind(cell, ItemKind.HorizontalBomb);
					} else if (cell.Item.kind == ItemKind.HorizontalBomb) {
						board.ReplaceItemKind(cell, ItemKind.VerticalBomb);
					} else if (cell.Item.kind == ItemKind.VerticalBomb) {
						board.ReplaceItemKind(cell, ItemKind.AreaBomb);
					} else if (cell.Item.kind == ItemKind.AreaBomb) {
						board.ReplaceItemKind(cell, ItemKind.Kite);
					} else if (cell.Item.kind == ItemKind.Kite) {
						cell.Item.widget?.Unlink();
						cell.Item.bonusWidget?.Unlink();
						cell.Item.DropCapsule?.Unlink();
						cell.Item = board.GenerateRandomItem(true);
					}
					board.ProcessTurnByCheatAction();
					hadChanges = true;
				} else if (Root.Input.WasKeyPressed(Key.K) || Root.Input.WasKeyPressed(Key.X)) {
					var cell = board.GetCell(boardCell);
					if (cell.Item?.IsBonusOrFlash ?? true) {
						if (cell.Item?.bonusWidget != null) {
							cell.Item.bonusWidget.Unlink();
							cell.Item.bonusWidget = null;
						}
						cell.Item = new Item {
							kind = ItemKind.ItemFlashBombKind
						};
						board.OnBonusSpawned(cell.Item);
					} else {
						board.ReplaceItemKind(cell, ItemKind.ItemFlashBombKind);
					}
					if (Root.Input.WasKeyPressed(Key.K)) {
						cell.SetAutoBreakTimer(0.01f, new DamageReason("Cheat"), BreakType.Default);
					}
					board.ProcessTurnByCheatAction();
					hadChanges = true;
				} else if (Root.Input.WasKeyPressed(Key.S)) {
					var cell = board.GetCell(boardCell);
					if (cell.Item?.IsMarble ?? false) {
						cell.Item.montpensier = !cell.Item.montpensier;
						board.ProcessTurnByCheatAction();
						hadChanges = true;
					}
				} else if (Root.Input.WasKeyPressed(Key.V)) {
					var cell = board.GetCell(boardCell);
					board.ReplaceItemKind(cell, ItemKind.Kite);
					board.ProcessTurnByCheatAction();
					hadChanges = true;
				} else if (Root.Input.WasKeyPressed(Key.Q) || Root.Input.WasKeyPressed(Key.T)) {
					// do nothing
				} else {
					// Keypad 1 to 5 place the kind HorizontalBomb + i, for i from 0 to 4,
					// following ItemKind order.
					for (var i = 0; i < 5; i++) { // keypad 1-5 = generate bonuses
						if (Root.Input.WasKeyPressed(Key.Keypad1 + i)) {
							var cell = board.GetCell(boardCell);

							var itemKind = ItemKind.HorizontalBomb + i;
							if (cell.Item?.IsBonusOrFlash ?? true) {
								if (cell.Item?.bonusWidget != null) {
									cell.Item.bonusWidget.Unlink();
									cell.Item.bonusWidget = null;
								}
								cell.Item = new Item {
									kind = itemKind
								};
							} else {
								board.ReplaceItemKind(cell, ItemKind.HorizontalBomb + i);
							}
							board.ProcessTurnByCheatAction();
							hadChanges = true;
							break;
						}
					}
					for (var i = 0; i < 1; i++) { // keypad 7 = generate marble
						if (Root.Input.WasKeyPressed(Key.Keypad7 + i)) {
							var cell = board.GetCell(boardCell);

							var itemKind = ItemKind.ItemMarble1 + i;
							if (cell.Item?.IsBonusOrFlash ?? true) {
								cell.Item = new Item {
									kind = itemKind
								};
							} else {
								board.ReplaceItemKind(cell, itemKind);
							}
							board.ProcessTurnByCheatAction();
							hadChanges = true;
							break;
						}
					}
				}
			}
			// Tab toggles debug cells on both press and release.
			if (Root.Input.WasKeyPressed(Key.Tab) || Root.Input.WasKeyReleased(Key.Tab)) {
				board.SwitchDebugCells();
			}
			if (Root.Input.WasKeyPressed(Key.W)) {
				WinCheat();
			} else if (Root.Input.WasKeyReleased(Key.R)) {
				FastWinCheat();
			} else if (Root.Input.WasKeyPressed(Key.L)) {
				// L leaves 0 turns, or 3 while Control is held.
				SetTurns(Root.Input.IsKeyPressed(Key.Control) ? 3 : 0);
			} else if (Root.Input.WasKeyPressed(Key.P)) {
				BoardWave();
			} else if (Root.Input.WasKeyPressed(Key.H)) {
				BoardShuffle();
			} else if (Root.Input.WasKeyPressed(Key.N)) {
				BoardHasNoMoves();
			}
			// Number keys 1 to 9 simulate combos of 4 to 12.
			for (var i = 0; i < 9; i++) { // keyboard 1-9 = generate combos
				if (Root.Input.WasKeyPressed(Key.Number1 + i)) {
					BoardMulticombo(4 + i);
				}
			}
			if (Root.Input.WasKeyPressed(Key.Number0)) { //keyboard 0 = 13 combo
				BoardMulticombo(13);
			}
			if (Root.Input.WasKeyPressed(Key.Minus)) { // keyboard minus = 14 combo
				BoardMulticombo(14);
			}
			// Control plus a left click damages the hovered cell even where item edits are not
			// allowed, provided the cell exists.
			if (Root.Input.WasKeyPressed(Key.Mouse0) && Root.Input.IsKeyPressed(Key.Control)) {
				DealCheatDamageToCell(boardCell);
				hadChanges = true;
			}
			if (hadChanges) {
				LevelPlaySummary.CheatsUsed++;
			}
		}

		/// <summary>
		/// Breaks the cell and its intercellulars on every side, wrapped as a dummy turn whose end
		/// is signalled 0.01 s later.
		/// </summary>
		private void DealCheatDamageToCell(IntVector2 cellPosition)
		{
			if (!board.TryGetCell(cellPosition, out var cell)) {
				return;
			}
			board.OnBeginDummyTurn?.Invoke();
			var reason = DamageReason.FromCheat();
			cell.AutoBreak(0.01f, reason, BreakType.Default);
			foreach (var direction in DirectionHelpers.AllDirections) {
				cell.AutoBreakIntercellular(0.01f, reason, direction, BreakType.Default);
			}
			board.softTasks.Add(Task.Delay(0.01f, () => {
				board.OnEndDummyTurn?.Invoke();
			}));
		}

		/// <summary>
		/// The first use forces a win; a second use also makes it fast.
		/// </summary>
		private void WinCheat()
		{
			if (forceCheatWin) {
				forceCheatWinFast = true;
			}
			forceCheatWin = true;
			LevelPlaySummary.CheatsUsed++;
		}

		private void FastWinCheat()
		{
			forceCheatWin = true;
			forceCheatWinFast = true;
			forceCheatWinFastWithResources = true;
			LevelPlaySummary.CheatsUsed++;
		}

		/// <summary>
		/// Example: 5 turns left plus 1 gives SetTurns(6); the sum is clamped to 0..turnLimit.
		/// </summary>
		private void AddTurns(int count)
		{
			SetTurns((TurnsLeft + count).Clamp(0, turnLimit));
		}

		/// <summary>
		/// Sets TurnsMade so that count turns remain: turnLimit 20 and count 3 give 17. When
		/// nothing changes, no cheat is counted and no monitor event is raised.
		/// </summary>
		private void SetTurns(int count)
		{
			var offset = turnLimit - count.Clamp(0, turnLimit);
			if (offset == board.TurnsMade)
				return;
			if (offset == 0) {
				forceCheatLose = true;
			}
			board.TurnsMade = offset;
			LevelPlaySummary.CheatsUsed++;
			RaiseMonitorChanged();
		}

		private void BoardWave()
		{
			board.Wave();
		}

		private void BoardShuffle()
		{
			board.Shuffle(true);
			LevelPlaySummary.CheatsUsed++;
		}

		private void BoardHasNoMoves()
		{
			board.OnAllMovesFound?.Invoke(false);
			LevelPlaySummary.CheatsUsed++;
		}

		private void BoardMulticombo(int count)
		{
			OnBoardMulticombo(count, true);
			LevelPlaySummary.CheatsUsed++;
		}

		/// <summary>
		/// Named actions for a debug menu, in display order.
		/// </summary>
		public IEnumerable<ValueTuple<string, Action>> GetAllCheats()
		{
			yield return (
				"Switch Debug Cells",
				board.SwitchDebugCells
			);
			yield return (
				"Win",
				WinCheat
			);
			yield return (
				"FastWin",
				FastWinCheat
			);
			yield return (
				"Set turns to 0",
				() => SetTurns(0)
			);
			yield return (
				"Set turns to 3",
				() => SetTurns(3)
			);
			yield return (
				"+1 turn",
				() => AddTurns(1)
			);
			yield return (
				"-1 turn ",
				() => AddTurns(-1)
			);
			yield return (
				"Board Wave",
				BoardWave
			);
			yield return (
				"Shuffle board",
				BoardShuffle
			);
			yield return (
				"Set no moves",
				BoardHasNoMoves
			);
			yield return (
				"Copy level hash to clipboard",
				() => Clipboard.Text = Info.Hash
			);
		}
		#endregion

		#region LevelPlaySummary

		protected void UpdateLevelPlaySummaryIcon()
		{
			extension.OnUpdateLevelPlaySummaryIcon(LevelPlaySummary);
		}

		/// <summary>
		/// The tier is shown 1-based and is left out on KB levels.
		/// </summary>
		protected void UpdateLevelInfoIcon()
		{
			var strategy = directorBase.Strategy == global::Match3.Game.DirectorStrategy.None ? "Disabled" : directorBase.LiverScenario.ToString();
			var tier = Info.IsKbLevel ? "" : $" | Tier: {Tier + 1}";
			string s = $"Level: {levelTitle} {tier} | Strategy: {strategy} | Attempt: {LevelPlaySummary.Attempt}";
			extension.OnUpdateLevelInfoIcon(s);
		}
		#endregion

		/// <summary>
		/// Handles a win. It returns a life that was taken, plays the jingle if allowed, locks the
		/// board, and moves to Won. It then writes the final summary, adds leftover extra reward
		/// points, pushes totals and starts ShowWinBar.
		/// </summary>
		private void Win()
		{
			if (lifeTaken) {
				extension.OnReturnOneLife();
			}
			LevelPlaySummary.FinishReasonsDescription = Match3FinishReasonFlags.Win;
			if (extension.IsWinJingleAllowed()) {
				Root.TryRunAnimation("Play", "Jingle");
			}
			board.Locked = true;
			state = State.Won;
			UpdateLevelPlaySummary(true);
			LevelPlaySummary.RewardPoints += extraRewardPointsAfterWinCascade;
			extraRewardPointsAfterWinCascade = 0;
			OnFinishMatch3();
			extension.OnWon();
			Root.Tasks.Add(ShowWinBar());
		}

		/// <summary>
		/// Pushes the collected counts, then adds the complete bonus sets to the global all-bonus
		/// count.
		/// </summary>
		internal void OnFinishMatch3()
		{
			foreach (var count in collectedItemCount) {
				Match3GlobalEnvironment.Instance.SetCollectedItemTotalCount(count.Key, count.Value);
			}
			var allBonusUsedInLevelCount = Match3GlobalEnvironment.Instance.GetAllBonusUsedInLevelCount();
			Match3GlobalEnvironment.Instance.SetAllBonusUsedInLevelCount(allBonusUsedInLevelCount + allBonus.GetUseAllBonusCount());
			Match3GlobalEnvironment.Instance.OnFinishMatch3();
		}

		/// <summary>
		/// Waits until the extension reports that it is the top dialog. KB levels complete at once;
		/// other levels fade out the UI and the board and send their win events.
		/// </summary>
		private IEnumerator<object> ShowWinBar()
		{
			while (!extension.IsTopDialog()) {
				yield return null;
			}
			if (Info.IsKbLevel) {
				RaiseLevelCompleted(new LevelCompleteArgs {
					IsWon = true
				});
				yield break;
			}
			ChangeUIOpacity(0f);
			ChangeBoardOpacity(0f);
			var args = new NormalLevelCompleteArgs {
				IsWon = true,
				WonEvents = GetWinEvents().ToList()
			};
			RaiseLevelCompleted(args);
		}

		/// <summary>
		/// Win events in a fixed order that ends with Generic. Most come from board.TurnEvents,
		/// which Goal_Completed and combos add. WithPlates is included at random when there is a
		/// Drop goal.
		/// </summary>
		protected virtual IEnumerable<SpecialInGameEvent> GetWinEvents()
		{
			var events = board.TurnEvents;
			if (perfectMatchHappened) {
				yield return SpecialInGameEvent.PerfectMatch;
			}
			if (Info.timeLimit > 0) {
				yield return SpecialInGameEvent.AtTimedLevel;
			}
			if (previousAttempts >= 2) {
				yield return SpecialInGameEvent.AfterLosing2OrMoreTimes;
			}
			if (events.Contains(PlayBoard.TurnEvent.StartedWithCleaverAndCleaverCombo)) {
				yield return SpecialInGameEvent.UsingCleaverCleaverOnLastTurn;
			}
			if (events.Contains(PlayBoard.TurnEvent.StartedWithChiefsPowerCombo)) {
				yield return SpecialInGameEvent.UsingChefsPowerOnLastTurn;
			}
			if (events.Contains(PlayBoard.TurnEvent.StartedUsingShovel)) {
				yield return SpecialInGameEvent.UsingShovelOnLastTurn;
			}
			if (events.Contains(PlayBoard.TurnEvent.StartedUsingEarthquake)) {
				yield return SpecialInGameEvent.UsingEarthquakeOnLastTurn;
			}
			if (events.Contains(PlayBoard.TurnEvent.StartedUsingWaterfall)) {
				yield return SpecialInGameEvent.UsingWaterfallOnLastTurn;
			}
			if (events.Contains(PlayBoard.TurnEvent.StartedUsingPowerUp)) {
				yield return SpecialInGameEvent.UsingPowerUpOnLastTurn;
			}
			// Reads finishTurnsInitial rather than finishTurns, which the cascade counts down.
			if (Info.turnLimit > 0 && finishTurnsInitial >= 12) {
				yield return SpecialInGameEvent.WithAtLeast12MovesLeft;
			}
			if (events.Contains(PlayBoard.TurnEvent.HugeComboHappened)) {
				yield return SpecialInGameEvent.WithHugeCombo;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedDrop)) {
				yield return SpecialInGameEvent.CompletingDrops;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedTrash)) {
				yield return SpecialInGameEvent.CompletingTrash;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedTrashInnateLevelOne)) {
				yield return SpecialInGameEvent.CompletingTrashInnateLevelOne;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedTrashInnateLevelTwo)) {
				yield return SpecialInGameEvent.CompletingTrashInnateLevelTwo;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedBonusLine)) {
				yield return SpecialInGameEvent.CompletingKnives;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedBonusLightning)) {
				yield return SpecialInGameEvent.CompletingAxes;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedBonusBomb)) {
				yield return SpecialInGameEvent.CompletingBombs;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedBonusKite)) {
				yield return SpecialInGameEvent.CompletingKites;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedAnyBonus)) {
				yield return SpecialInGameEvent.CompletingAnyBonuses;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedObstacle)) {
				yield return SpecialInGameEvent.CompletingObstacles;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedEggs)) {
				yield return SpecialInGameEvent.CompletingEggs;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedButter)) {
				yield return SpecialInGameEvent.CompletingButter;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedWaffle)) {
				yield return SpecialInGameEvent.CompletingWaffles;
			}
			if (events.Contains(PlayBoard.TurnEvent.GoalReachedHiddenObject)) {
				yield return SpecialInGameEvent.CompletingHiddenObject;
			}
			if (Goals.Any(g => g.Type == GoalType.Drop) && Mathf.RandomBool()) {
				yield return SpecialInGameEvent.WithPlates;
			}
			yield return SpecialInGameEvent.Generic;
		}

		/// <summary>
		/// Without console output the hammer check runs only when the monetization check fails;
		/// with output both checks run and are printed.
		/// </summary>
		protected bool IsOneTurnOrHammerLeftToWin(bool outputToConsole = false)
		{
			var analyzer = new BoardAnalyzer(board, powerUpsController, Goals);
			if (!outputToConsole) {
				return analyzer.CheckMonetizationPoint() || IsOneHammerLeftToWin(analyzer);
			} else {
				var m = analyzer.CheckMonetizationPoint();
				var h = IsOneHammerLeftToWin(analyzer);
				Console.WriteLine($"BoardAnalyzer: 1M={m}, 1H={h}");
				return m || h;
			}
		}

		/// <summary>
		/// The hammer result is cached per TurnsMade value; an analyzer is built only on a cache
		/// miss when none was passed in.
		/// </summary>
		private bool IsOneHammerLeftToWin(BoardAnalyzer analyzer)
		{
			if (hammerCache.Item1 != board.TurnsMade) {
				if (analyzer == null) {
					analyzer = new BoardAnalyzer(board, powerUpsController, Goals);
				}
				hammerCache.Item1 = board.TurnsMade;
				hammerCache.Item2 = analyzer.CalculateHammer();
			} 
			return hammerCache.Item2;
		}

		/// <summary>
		/// Holds the turns made at calculation time and the result; -1 forces the first
		/// calculation.
		/// </summary>
		protected (int, bool) hammerCache = (-1, false);

		/// <summary>
		/// True when exactly one listed goal is open and its remaining count is within the listed
		/// threshold. Two open listed goals give false, and types not listed are ignored. Example:
		/// only Res1 open with 2 left gives true; only Drop open with 2 left gives false.
		/// </summary>
		private bool IsCloseToCompletion () {			
			var goals = new [] {
				(GoalType.HiddenObject, 1),
				(GoalType.Drop, 1),
				(GoalType.MatchAround, 1),
				(GoalType.HoodedQuadSlices, 1), 
				(GoalType.ColorQuadSlices, 1),
				(GoalType.Res1, 3),
				(GoalType.Res3, 3),
				(GoalType.Res2, 3),
				(GoalType.Marble1, 3),
				(GoalType.Marble2, 3),
				(GoalType.Marble3, 3),
				(GoalType.Marble4, 3),
				(GoalType.Marble5, 3),
				(GoalType.Marble6, 3),
				(GoalType.Marble7, 3),
				(GoalType.Marble8, 3),
				(GoalType.BonusLine, 1),
				(GoalType.BonusBomb, 1),
				(GoalType.BonusKite, 1),
				(GoalType.BonusLightning, 1),
				(GoalType.AnyBonus, 1),
				(GoalType.Trash, 1),
				(GoalType.Obstacle, 1),
				(GoalType.Eggs, 1),
				(GoalType.Desert, 1),
				(GoalType.Score, 1)
			};
			var result = false;
			var goalsCount = 0;
			foreach (var (goalType, threshold) in goals) {
				var goal = Goals.FirstOrDefault(g => g.Type == goalType);
				if (goal != null && !goal.IsCompleted) {
					goalsCount++;
					if (goalsCount > 1)
						return false;
					if (goal.Target - goal.Current() <= threshold) {
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Teardown. It unsubscribes, tells the extension, sets the exit flag, and writes the final
		/// summary. Both summaries are flushed unless the level ended as Abort; then ambient sound
		/// stops and the board is detached.
		/// </summary>
		protected void OnClosing()
		{
			Match3GlobalEnvironment.Instance.UnsubscribeOnOrientationChanged(OnOrientationChanged);
			board.ItemWithRewardDied -= OnItemWithRewardDied;

			extension.OnClosing();
			board.IsExitRequired = true;
			UpdateLevelPlaySummary(true);
			if (IsAllowSaveLevelPlaySummary()) {
				LevelPlaySummary.Flush();
				ComboSummary.Flush();
			}
			Match3GlobalEnvironment.Instance.PlayAmbient(null);
			board.LightDetach();
		}

		protected void OnClosed()
		{
		}

		/// <summary>
		/// Only an Abort finish prevents saving.
		/// </summary>
		bool IsAllowSaveLevelPlaySummary()
		{
			return LevelPlaySummary.FinishReasonsDescription != Match3FinishReasonFlags.Abort;
		}

		/// <summary>
		/// Resource score from the board's matched marbles at the type's index. Resource1 uses the
		/// larger of that and the ItemMarble1 rough count, when one exists.
		/// </summary>
		protected int GetResourceScore(ResourceType type)
		{
			var fromLongboards = board.MatchedMarbles[(int) type];
			int itemCountDuringEarthquake; 
			if (type == ResourceType.Resource1 && roughItemCount.TryGetValue(ItemKind.ItemMarble1, out itemCountDuringEarthquake)) {
				return Math.Max(fromLongboards, itemCountDuringEarthquake);
			}
			// The fast win with resources adds an estimate clamped between the goal and the goal.
			// Example: turnLimit 20, 64 cells and 4 non-resource marbles give 1280 / 48 = 26 by
			// integer division, plus scoreGoal 5000 / 100 = 50, for 76. That is clamped to 30 when
			// resource1Goal is 30; a zero goal leaves 76.
			if (forceCheatWinFastWithResources) {
				var info = levelInfos[currentLevelInfoIndex];
				int roughResourceCount = info.turnLimit * board.NumCells() / (info.NumNonResourceMarbles * 12) + info.scoreGoal / 100;
				int goal = info.resource1Goal == 0 ? int.MaxValue : info.resource1Goal;
				return fromLongboards + Mathf.Clamp(roughResourceCount, info.resource1Goal, goal);
			}
			return fromLongboards;
		}

		/// <summary>
		/// Non-marble kinds give 0; otherwise the larger of the matched count and any rough count.
		/// </summary>
		protected int GetMarbleScore(ItemKind itemKind)
		{
			if (!itemKind.IsMarble()) {
				return 0;
			}
			var defaultValue = GetMarbleCount(itemKind);
			int specificValue;
			if (!roughItemCount.TryGetValue(itemKind, out specificValue)) {
				return defaultValue;
			}
			return Math.Max(defaultValue, specificValue);
		}

		/// <summary>
		/// Works like GetMarbleScore, for bonuses and the flash bomb.
		/// </summary>
		protected int GetBonusScore(ItemKind itemKind)
		{
			if (!itemKind.IsBonus() && itemKind != ItemKind.ItemFlashBombKind) {
				return 0;
			}
			var defaultValue = GetBonusCount(itemKind);
			int specificValue;
			if (!roughItemCount.TryGetValue(itemKind, out specificValue)) {
				return defaultValue;
			}
			return Math.Max(defaultValue, specificValue);
		}

		/// <summary>
		/// Delivered stones are the goal minus the cornerstones still on the board: goal 4 with 1
		/// left gives 3.
		/// </summary>
		public int GetDeliveredStones()
		{
			return deliverStoneGoal - board.NumCornerstones(false);
		}

		public int GetDeliverStoneGoal()
		{
			return deliverStoneGoal;
		}

		public int GetScore()
		{
			return board.Score;
		}

		public int GetTurnLimit()
		{
			return turnLimit;
		}

		public int GetButterGoal()
		{
			return fillWithButterGoal;
		}

		/// <summary>
		/// The butter goal minus the cells still to be filled.
		/// </summary>
		public int GetTilesFilledWithButter()
		{
			return fillWithButterGoal - board.NumCellsToFillWithButter(false);
		}

		/// <summary>
		/// The hidden-object goal minus the objects still on the board.
		/// </summary>
		public int GetFoundHiddenObjects()
		{
			return findHiddenObjectsGoal - board.NumHiddenObjects(false);
		}

		/// <summary>
		/// Returns -1 for levels without a turn limit, otherwise TurnsLeft.
		/// </summary>
		public int GetTurnsLeft()
		{
			if (turnLimit <= 0) {
				return -1;
			}
			return TurnsLeft;
		}

		public int GetNumShuffles()
		{
			return numShuffles;
		}

		public Scoremeter GetScoremeter()
		{
			return scoremeter;
		}

		/// <summary>
		/// Ads are displayed only at specific board state
		/// </summary>
		public bool ShouldDisplayAds()
		{
			return state == State.Aborted || state == State.AboutToLose || state == State.Lose || state == State.Won;
		}

		/// <summary>
		/// Adds to both the running limit and the extra-time tally.
		/// </summary>
		private void AddExtraTime(int value)
		{
			timeLimit += value;
			extraTime += value;
		}

		[System.Diagnostics.Conditional("DEBUG")]
		protected void DebugWrite(string format, params object[] args)
		{
			Console.WriteLine(format, args);
		}

		/// <summary>
		/// Set forced=true if all level's actions are finished
		/// </summary>
		public void UpdateLevelPlaySummary(bool forced)
		{
			// A non-forced call collects only once; forced calls always refresh.
			if (levelPlaySummaryCollected && !forced) {
				return;
			}
			levelPlaySummaryCollected = true;

			// Any set outcome flag counts as one cheat use for every collection.
			if (forceCheatLose || forceCheatWin ||
				forceCheatWinFast || forceCheatWinFastWithResources) {
				LevelPlaySummary.CheatsUsed++;
			}

			LevelPlaySummary.Timestamp = TimeManager.Instance.Now;

			LevelPlaySummary.Score = GetScore();

			LevelPlaySummary.MovesScore = GetScore();
			LevelPlaySummary.Resource1Score = GetResourceScore(ResourceType.Resource1);
			LevelPlaySummary.Resource2Score = GetResourceScore(ResourceType.Resource2);
			LevelPlaySummary.Resource3Score = GetResourceScore(ResourceType.Resource3);
			// Marble1Score through Marble5Score are filled from ItemMarble4 through ItemMarble8.
			LevelPlaySummary.Marble1Score = GetMarbleScore(ItemKind.ItemMarble4);
			LevelPlaySummary.Marble2Score = GetMarbleScore(ItemKind.ItemMarble5);
			LevelPlaySummary.Marble3Score = GetMarbleScore(ItemKind.ItemMarble6);
			LevelPlaySummary.Marble4Score = GetMarbleScore(ItemKind.ItemMarble7);
			LevelPlaySummary.Marble5Score = GetMarbleScore(ItemKind.ItemMarble8);
			LevelPlaySummary.EarnedKites = GetBonusScore(ItemKind.Kite);

			// Horizontal and vertical line counts are also summed into EarnedLinearBonuses.
			int i = GetBonusScore(ItemKind.HorizontalBomb), j = GetBonusScore(ItemKind.VerticalBomb);
			LevelPlaySummary.EarnedHorizontalLines = i;
			LevelPlaySummary.EarnedVerticalLines = j;
			LevelPlaySummary.EarnedLinearBonuses = i + j;

			LevelPlaySummary.EarnedBomb3x3Bonuses = GetBonusScore(ItemKind.AreaBomb);
			LevelPlaySummary.EarnedLightningBonuses = GetBonusScore(ItemKind.ItemFlashBombKind);
			LevelPlaySummary.TurnsLeft = GetTurnsLeft();
			// ElapsedTime and TimeLeft are rounded, and a negative time left is reported as 0.
			LevelPlaySummary.ElapsedTime = Mathf.Round(elapsedTime);
			LevelPlaySummary.TimeLeft = Mathf.Round(tileLeftForStatistics.Max(0));
			LevelPlaySummary.GameClockElapsedTimeSeconds = (int)gameClockElapsedTime;
			// Real seconds since StartTime, truncated.
			LevelPlaySummary.RealWorldElapsedTimeSeconds = (int)(TimeManager.Instance.Now - StartTime).TotalSeconds;
			LevelPlaySummary.CornerstoneScore = GetDeliveredStones();
			LevelPlaySummary.BoardState = board.SaveToString();
			LevelPlaySummary.LackOfMovesCount = board.LackOfMovesCount;
			LevelPlaySummary.DirectorStrategy = directorBase.Strategy == global::Match3.Game.DirectorStrategy.None ? "Off" : "On";
			LevelPlaySummary.DirectorScenario = directorBase.LiverScenario.ToString();
			LevelPlaySummary.HasSalt = HasSaltOnStart;
			LevelPlaySummary.IsHard = Info.IsHard;

			// Finish reasons follow the state: Aborted gives Abort, Lose ORs together every failed
			// limit and goal, and Won or WonCascade give Win. Any other state leaves None, which
			// counts as a loss below.
			LevelPlaySummary.FinishReasonsDescription = Match3FinishReasonFlags.None;
			switch (state) {
				case State.Aborted:
					LevelPlaySummary.FinishReasonsDescription = Match3FinishReasonFlags.Abort;
					break;
				case State.Lose:
					// OneTurnOrHammerToWin is recorded only on a loss, and that call prints the
					// analyzer results.
					LevelPlaySummary.OneTurnOrHammerToWin = IsOneTurnOrHammerLeftToWin(true) ? 1 : 0;
					if (Info.turnLimit > 0 && GetTurnsLeft() == 0) {
						LevelPlaySummary.FinishReasonsDescription |= Match3FinishReasonFlags.Lose_OutOfMoves;
					}
					// Elapsed time is rounded before the comparison, so 59.6 s on a 60 s limit
					// counts as out of time.
					if (Info.timeLimit > 0 && Mathf.Round(elapsedTime) >= Info.timeLimit) {
						LevelPlaySummary.FinishReasonsDescription |= Match3FinishReasonFlags.Lose_OutOfTime;
					}
					if (losingBecauseOfTimeBombs) {
						LevelPlaySummary.FinishReasonsDescription |= Match3FinishReasonFlags.Lose_TimeBomb;
					}
					if (fillWithButterGoal > 0) {
						if (board.NumCellsToFillWithButter(false) > 0) {
							LevelPlaySummary.FinishReasonsDescription |= Match3FinishReasonFlags.Lose_ButterFail;
						}
					}
					if (deliverStoneGoal > 0) {
						if (board.NumCornerstones(false) > 0) {
							LevelPlaySummary.FinishReasonsDescription |= Match3FinishReasonFlags.Lose_SouvenirGoalFail;
						}
					}
					if (Info.scoreGoal > 0) {
						if (board.Score < Info.scoreGoal) {
							LevelPlaySummary.FinishReasonsDescription |= Match3FinishReasonFlags.Lose_ScoreGoalFail;
						}
					}
					if (Info.resource1Goal > 0) {
						if (GetResourceScore(ResourceType.Resource1) < Info.resource1Goal) {
							LevelPlaySummary.FinishReasonsDescription |= Match3FinishReasonFlags.Lose_ResourceGoalFail;
						}
					}
					if (Info.resource2Goal > 0) {
						if (GetResourceScore(ResourceType.Resource2) < Info.resource2Goal) {
							LevelPlaySummary.FinishReasonsDescription |= Match3FinishReasonFlags.Lose_ResourceGoalFail;
						}
					}
					if (Info.resource3Goal > 0) {
						if (GetResourceScore(ResourceType.Resource3) < Info.resource3Goal) {
							LevelPlaySummary.FinishReasonsDescription |= Match3FinishReasonFlags.Lose_ResourceGoalFail;
						}
					}
					break;
				case State.WonCascade:
				case State.Won:
					LevelPlaySummary.FinishReasonsDescription = Match3FinishReasonFlags.Win;
					break;
			}
			// The result combines the win flag with whether any cheat was used.
			if (LevelPlaySummary.FinishReasonsDescription == Match3FinishReasonFlags.Win) {
				LevelPlaySummary.LevelResult = LevelPlaySummary.CheatsUsed > 0 ? Match3Result.WinCheat : Match3Result.Win;
			} else {
				LevelPlaySummary.LevelResult = LevelPlaySummary.CheatsUsed > 0 ? Match3Result.LoseCheat : Match3Result.Lose;
			}

			// Each open goal adds "Type: remaining, " to the text and its count to the collection.
			var remainingGoals = new StringBuilder();
			foreach (var goal in Goals) {
				if (!goal.IsCompleted) {
					var value = goal.Target - goal.Current();
					remainingGoals.Append($"{goal.Type}: {value}, ");
					LevelPlaySummary.RemainingGoalsCollection[goal.Type.ToString()] = value;
				}
			}
			LevelPlaySummary.RemainingGoals = remainingGoals.ToString();

			// SummaryCounter counts every collection, forced or not.
			LevelPlaySummary.SummaryCounter++;
			UpdateLevelPlaySummaryIcon();
			LevelPlaySummary.Score = GetScore();
			LevelPlaySummary.TotalResource1 = GetResourceScore(ResourceType.Resource1);
			LevelPlaySummary.TotalResource2 = GetResourceScore(ResourceType.Resource2);
			LevelPlaySummary.TotalResource3 = GetResourceScore(ResourceType.Resource3);
			LevelPlaySummary.TotalTime = Info.timeLimit;
			LevelPlaySummary.LackOfMovesCount = board.LackOfMovesCount;
			LevelPlaySummary.GoalCompletionPercent = Mathf.Floor(directorBase.GetBoardCompletionFactor(true) * 100);
			// A summary with any cheat use has its stats and the combo summary cleared.
			if (LevelPlaySummary.CheatsUsed > 0) {
				LevelPlaySummary.ClearStats();
				ComboSummary.Clear();
			}
		}

		/// <summary>
		/// Plays match sounds. Bonuses run the StartRandom marker of their animation. Marbles run
		/// StartRandom when random sounds are configured. Otherwise they run Start&lt;n&gt;, capped
		/// at the number of numbered markers, and a higher pitch number is sent for any overflow.
		/// </summary>
		protected void OnPlayMatchSound(int soundNumber, string matchSoundId, bool isBonus)
		{
			const string startMarkerId = "StartRandom";
			if (string.IsNullOrEmpty(matchSoundId) || matchMarblesSoundBox == null || matchBonusesSoundBox == null) {
				Log.Instance.Warning("Marbles or bonuses match sound widgets are missed or animation id is empty");
				return;
			}
			if (isBonus) {
				Animation bonusAnimation;
				if (!matchBonusesSoundBox.Animations.TryFind(matchSoundId, out bonusAnimation) || !bonusAnimation.TryRun(startMarkerId)) {
					Log.Instance.Warning("Animation for item type <" + matchSoundId + "> is not found or marker with id " + startMarkerId + " is missed");
				}
				return;
			}
			Animation marblesAnimation;
			if (!matchMarblesSoundBox.Animations.TryFind(matchSoundId, out marblesAnimation)) {
				Log.Instance.Warning("Marbles match sound widget is missed or animation for color type <" + matchSoundId + "> is not found");
				return;
			}

			string actualMarker = "Start" + soundNumber;
			if (Match3GlobalEnvironment.Instance.Config.PlayRandomMatchSound) {
				actualMarker = startMarkerId;
			} else {
				var markersCount = 0;
				if (!marblesMatchSoundCount.TryGetValue(matchSoundId, out markersCount)) {
					foreach (var marker in marblesAnimation.Markers) {
						// Only ids made of Start followed by an integer are counted, so
						// StartRandom is excluded.
						if (marker.Id.StartsWith("Start") && int.TryParse(marker.Id.Substring("Start".Length), out var _)) {
							markersCount++;
						}
					}
					marblesMatchSoundCount[matchSoundId] = markersCount;
				}
				// Example: 4 markers, soundNumber 6 and a cap of 3 give marker Start4 and pitch
				// min(1 + 2, 3) = 3; soundNumber 2 gives Start2 with pitch 1.
				var markerNumber = Math.Min(soundNumber, markersCount);
				actualMarker = "Start" + markerNumber;
				var pitchShift = 1;
				if (soundNumber > markersCount) {
					var availableHighPitchSoundMaxValue = Match3GlobalEnvironment.Instance.Config.MatchOverAvailableMaxSoundsPitchNumber;
					pitchShift = Math.Min(pitchShift + soundNumber - markersCount, availableHighPitchSoundMaxValue);
				}
				foreach (var acceptor in matchMarblesSoundBoxReferenceHelper.EnumerateReferencedInstances()) {
					acceptor.Number = pitchShift;
				}
			}

			if (!marblesAnimation.TryRun(actualMarker)) {
				Log.Instance.Warning("Marker with id " + actualMarker + " is missed");
			}
		}

		#region Board transition

		public bool HasSaltOnStart;
		public int? kbRound;
		internal DirectorChartImage directorChartImage;
		public IDirector Director => directorBase;

		internal Director directorBase { get; private protected set; }
		#endregion
		
		private readonly object changeBoardOpacityTagObject = new object();
		private readonly object changeUIOpacityTagObject = new object();

		/// <summary>
		/// Stops any running board fade first, so only one fade drives the opacity.
		/// </summary>
		protected void ChangeBoardOpacity(float value)
		{
			Root.Tasks.StopByTag(changeBoardOpacityTagObject);
			Root.Tasks.Add(ChangeBoardOpacityTask(value), changeBoardOpacityTagObject);
		}

		protected void ChangeUIOpacity(float value)
		{
			Root.Tasks.StopByTag(changeUIOpacityTagObject);
			Root.Tasks.Add(ChangeUIOpacityTask(value), changeUIOpacityTagObject);
		}

		protected IEnumerator<object> ChangeBoardOpacityTask(float value)
		{
			// Fades the board and the flying animations together, from the board's current
			// opacity, over 0.5 s.
			foreach (float f in Task.SinMotion(0.5f, boardContainer.Opacity, value)) {
				boardContainer.Opacity = f;
				flyingAnimsContainer.Opacity = f;
				yield return null;
			}
		}

		/// <summary>
		/// Moves each widget from the opacity it had at the start to value, over 0.5 s.
		/// </summary>
		private IEnumerator<object> ChangeUIOpacityTask(float value)
		{
			var widgets = new List<Widget> {
				Root["LevelGroupOnScreen"]
			};
			var startOpacity = widgets.Select(w => w.Opacity).ToList();
			foreach (float f in Task.SinMotion(0.5f, 0f, 1f)) {
				for (var i = 0; i < widgets.Count; i++) {
					widgets[i].Opacity = Mathf.Lerp(f, startOpacity[i], value);

				}
				yield return null;
			}

		}

		/// <summary>
		/// Flashes the moves counter while between 1 and the configured count of turns remain and
		/// the level is not won. Example: count 5 and ratio 2 need a turn limit of at least 10;
		/// otherwise nothing flashes.
		/// </summary>
		protected IEnumerator<object> LowMovesHighlightTask()
		{
			var turnsLimitFlashingCount = Match3GlobalEnvironment.Instance.Config.TurnsLimitFlashingCount;
			var c = Match3GlobalEnvironment.Instance.Config.TurnsLimitFlashingRatio;
			if (turnsLimitFlashingCount <= 0 || turnLimit < turnsLimitFlashingCount * c) {
				yield break;
			}
			var layer = GetLimitsWidget()["LimitsMoves"];
			while(true) {
				yield return Task.WaitWhile(() => !(TurnsLeft <= turnsLimitFlashingCount && TurnsLeft > 0 &&
					state != State.Won && state != State.WonCascade));
				layer.RunAnimation("OutOfMoves");
				yield return Task.WaitWhile(() => TurnsLeft <= turnsLimitFlashingCount && TurnsLeft > 0 &&
					state != State.Won && state != State.WonCascade);
				layer.RunAnimation("Def");
			}
		}

		public void MakePowerUpFree(PowerUpType type)
		{
			powerUpsController.MakeFree(type);
		}
		
		public void NoFreeBoosters()
		{
			powerUpsController.NoFree();
		}
		
		public void SetSuppressLosing(bool value)
		{
			isLosingSuppressed = value;
		}

		protected void OnBoardSwitched()
		{
			BoardSwitched?.Invoke();
		}

		protected void RaiseLevelCompleted(LevelCompleteArgs args)
		{
			LevelCompleted?.Invoke(this, args);
		}

		protected void RaiseMonitorChanged()
		{
			HostMonitorChanged?.Invoke();
		}

		int IMatch3HostMonitor.TurnsLeft => GetTurnsLeft(); 

		bool IMatch3HostMonitor.IsOneHammerUsageToWin() => IsOneHammerLeftToWin(null);

		/// <summary>
		/// The editor passed in is this instance; the changed event fires even when the processor
		/// is null.
		/// </summary>
		void IMatch3HostMonitor.Change(Action<IMatch3HostMonitorEditor> processor)
		{
			processor?.Invoke(this);
			RaiseMonitorChanged();
		}

		/// <summary>
		/// Calls the new subscriber right away, so it reads the current values.
		/// </summary>
		void IMatch3HostMonitor.Subscribe(Action onChanged)
		{
			HostMonitorChanged += onChanged;
			onChanged();
		}

		void IMatch3HostMonitor.Unsubscribe(Action onChanged)
		{
			HostMonitorChanged -= onChanged;
		}

		public event Action HostMonitorChanged;

		/// <summary>
		/// Search order is the board, this host, each reaction strategy, and then Root's nodes; the
		/// first match is returned.
		/// </summary>
		C IContextSeeker.FindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects)
		{
			C result;
			if (ContextSeeker.AnalyzeObject<C>(board, predicate, analyzedObjects, out result)) {
				return result;
			}
			if (ContextSeeker.AnalyzeObject<C>(this, predicate, analyzedObjects, out result)) {
				return result;
			}
			foreach (var strategy in eventReactionStrategies) {
				if (ContextSeeker.AnalyzeObject<C>(strategy, predicate, analyzedObjects, out result)) {
					return result;
				}
			}
			return new DefaultNodesContextSeeker(Root).FindContext(predicate, analyzedObjects);
		}

		public Widget GetLimitsWidget()
		{
			return topPanel["Limits"];
		}

		public Widget GetGoalsWidget()
		{
			return topPanel["Goals"]["GoalsGroup"];
		}

		/// <summary>
		/// True when some goal of the type is still incomplete.
		/// </summary>
		public bool IsGoalComplete(GoalType goalType)
		{
			return Goals.Any(goal => goal.Type == goalType && !goal.IsCompleted);
		}

		/// <summary>
		/// Counts bonus uses for each tracked kind; line bonuses are folded into HorizontalBomb.
		/// </summary>
		internal class AllBonus
		{
			Dictionary<ItemKind, int> allBonusesUsed = new Dictionary<ItemKind, int>();

			public AllBonus()
			{
				allBonusesUsed[ItemKind.Kite] = 0;
				allBonusesUsed[ItemKind.AreaBomb] = 0;
				allBonusesUsed[ItemKind.HorizontalBomb] = 0;
				allBonusesUsed[ItemKind.ItemFlashBombKind] = 0;
			}

			internal void SetBonus(ItemKind itemKind)
			{
				if (itemKind.IsLineBonus()) {
					itemKind = ItemKind.HorizontalBomb;
				}
				// Kinds other than the four tracked ones are ignored.
				if (allBonusesUsed.ContainsKey(itemKind)) {
					allBonusesUsed[itemKind]++;
				}
			}

			internal int GetUseAllBonusCount()
			{
				var result = int.MaxValue;
				foreach (var itemKindAndCount in allBonusesUsed) {
					result = Math.Min(itemKindAndCount.Value, result);
				}
				return result;
			}
		}
	}
}
