/*
 * Gives tutorial scripts access to the play board and host screen, and schedules which tutorials
 * run during a level. ShowIfRequired filters the tutorial coroutines from the global environment
 * twice: first into availableTutorials, then into a display list that is queued as
 * ShowLevelTutorialsTask on the frame's late tasks. ShowMidGameTutorialsIfRequired re-filters the
 * same availableTutorials later, so it relies on ShowIfRequired having filled them. The task waits
 * for board and screen to settle, runs each tutorial, records it in shownTutorials and sets
 * IsComplete; FinishLevelTutorials then persists those records. ShowTutorial opens a dialog, sets
 * the frame that BoardCellPos maps into, and can start a slow-motion ramp published through
 * SlowMotionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core2.Common.DevMode.Cheats;
using Lime;
using Match3.Game.Mechanics;

namespace Match3.Game.Tutorial
{
	/// <summary>
	/// Class for showing InGameTutorials.
	/// </summary>
	public abstract class InGameTutorial : ITutorialsEnvironment
	{
		public delegate void SlowMotionHandler(float currentSpeed);
		/// <summary>
		/// Raised once per ramp step of SlowMotionRoutine with the current speed value.
		/// </summary>
		internal event SlowMotionHandler SlowMotionChanged;

		/// <summary>
		/// Set by ShowTutorial to the dialog root; BoardCellPos and GetCellsCenter return positions
		/// in this frame's space.
		/// </summary>
		public Frame TutorialDialogFrame { get; private set; }
		public bool IsFieldStatic { get { return board.IsFieldStatic(); } }
		public bool IsFieldStatic2 { get { return board.IsFieldStatic2(); } }
		abstract protected bool IsAvailable(TutorialType type);
		public IntVector2[] PrimeDirections { get { return Toolbox.PrimeDirections; } }
		public float MatchHighlightTime { get { return LogicBoard.MatchHighlightTime; } }
		public float RoomForHand { get { return 60f; } }
		readonly Match3HostController gameScreen;
		/// <summary>
		/// Cap checked against shownCount before each tutorial in ShowLevelTutorialsTask.
		/// </summary>
		public const int MaxTutorialsPerLevel = 99;
		readonly Frame frame;
		readonly PlayBoard board;
		/// <summary>
		/// Counts tutorials run by this instance; it is never reset.
		/// </summary>
		int shownCount;
		/// <summary>
		/// Keyed by tutorial type; ShowIfRequired iterates the keys and InvokeTutorial yields the
		/// value coroutine.
		/// </summary>
		readonly Dictionary<TutorialType, IEnumerator<object>> tutorials;
		/// <summary>
		/// Tutorials run this level but not yet persisted; used to exclude repeats until
		/// FinishLevelTutorials marks them as shown.
		/// </summary>
		readonly List<TutorialType> shownTutorials;
		/// <summary>
		/// Filled by ShowIfRequired and reused by ShowMidGameTutorialsIfRequired.
		/// </summary>
		readonly List<TutorialType> availableTutorials;
		/// <summary>
		/// Set only while InvokeTutorial runs; read by ReportFailed and by the unlock callback to
		/// look up slow-motion timing.
		/// </summary>
		TutorialType? currentTutorial;

		/// <summary>
		/// False while a queued display task is running; ShowMidGameTutorialsIfRequired refuses to
		/// queue another while false.
		/// </summary>
		public bool IsComplete { get; private set; }

		abstract protected bool IsAllowedKB(TutorialType type);
		abstract protected bool IsKBTutorialAllowed();

		internal InGameTutorial(Frame frame, PlayBoard board, Match3HostController gameScreen)
		{
			this.board = board;
			this.frame = frame;
			this.gameScreen = gameScreen;
			// Passes this instance so the tutorial coroutines are built against this environment.
			this.tutorials = Match3GlobalEnvironment.Instance.GetTutorials(this);
			this.shownTutorials = new List<TutorialType>();
			this.availableTutorials = new List<TutorialType>();
		}

		public void FinishLevelTutorials()
		{
			this.shownTutorials.ForEach(t => t.SetAsShown());
		}

		/// <summary>
		/// A type that passes IsAvailable but not IsReadyToAppear stays in availableTutorials for a
		/// later mid-game check. The tutorials themselves run in the late task, not in this
		/// enumerator, which yields once after queuing.
		/// </summary>
		public IEnumerator<object> ShowIfRequired()
		{
			this.availableTutorials.Clear();
			foreach (var tut in this.tutorials)
			{
				TryAddTutorialToAvailableList(tut.Key, false, this.availableTutorials);
			}

			var displayTutorialsList = new List<TutorialType>();
			foreach (var type in this.availableTutorials)
			{
				TryAddTutorialToAppearanceList(type, displayTutorialsList);
			}

			if (displayTutorialsList.Count > 0)
			{
				IsComplete = false;
				this.frame.LateTasks.Add(ShowLevelTutorialsTask(displayTutorialsList));
			}
			else
			{
				IsComplete = true;
			}
			yield return null;
		}

		public bool ShowKbTutorialsIfRequired()
		{
			// Rejection returns false without changing IsComplete.
			if (!IsKBTutorialAllowed())
			{
				return false;
			}
			var displayTutorialsList = new List<TutorialType>();

			if (displayTutorialsList.Count > 0)
			{
				IsComplete = false;
				this.frame.LateTasks.Add(ShowLevelTutorialsTask(displayTutorialsList));
			}
			else
			{
				IsComplete = true;
			}
			return displayTutorialsList.Count > 0;
		}

		public bool ShowMidGameTutorialsIfRequired()
		{
			// Keeps a second display task from being queued while one is still running.
			if (!IsComplete)
				return false;

			List<TutorialType> showTutorialsList = new List<TutorialType>();
			// Types shown since the last ShowIfRequired are dropped here by the IsShown and
			// shownTutorials conditions.
			foreach (var tutorialType in availableTutorials)
			{
				TryAddTutorialToAppearanceList(tutorialType, showTutorialsList);
			}

			if (showTutorialsList.Count > 0)
			{
				IsComplete = false;
				frame.LateTasks.Add(ShowLevelTutorialsTask(showTutorialsList));
			}
			else
			{
				IsComplete = true;
			}

			return showTutorialsList.Count > 0;
		}

		public BoardGoal GetGoal(GoalType type)
		{
			if (!gameScreen.TryGetGoal(type, out var result)) {
				return null;
			}
			return result;
		}

		public Widget GetGoalsWidget() => gameScreen.GetGoalsWidget();

		public Widget GetLimitsWidget() => gameScreen.GetLimitsWidget();

		public Widget FindButtonForPowerUp(PowerUpType type) => gameScreen.FindButtonForPowerUp(type);

		public Node CloneInplace(Node node) => node.CloneInplace();

		public int GetGoalIndex(BoardGoal boardGoal) => gameScreen.Goals.IndexOf(boardGoal);

		/// <summary>
		/// Counts match cells holding the same item kind as each swap cell and moves the cell with
		/// more matches to index 0; counts 1 and 3 swap the pair, a tie keeps the order. Needs at
		/// least two swap cells, both holding items.
		/// </summary>
		public void SortSwapCells(IList<IntVector2> swapCells, IEnumerable<IntVector2> matchCells)
		{
			var swap0 = swapCells[0];
			var swap1 = swapCells[1];
			var countForSwap0 = matchCells.Count(c => board.GetCellSafe(c)?.Item != null
				&& board.GetCell(c).Item.kind == board.GetCell(swap0).Item.kind);
			var countForSwap1 = matchCells.Count(c => board.GetCellSafe(c)?.Item != null
				&& board.GetCell(c).Item.kind == board.GetCell(swap1).Item.kind);
			if (countForSwap0 < countForSwap1)
			{
				swapCells[0] = swap1;
				swapCells[1] = swap0;
			}
		}

		/// <summary>
		/// Two or more cells give a finger direction from the first to the second, one cell gives a
		/// tap hint chosen by config, none gives Highlight.None; the board is squeezed in every
		/// case.
		/// </summary>
		public Highlight SqueezePlayToCells(params IntVector2[] cells)
		{
			Highlight result = Highlight.None;
			if (cells.Length > 1)
			{
				result = SelectFingerHighlight(cells[0], cells[1]);
			}
			else if (cells.Length == 1)
			{
				result = Match3GlobalEnvironment.Instance.Config.ActivateBonusWithSingleTap ? Highlight.FillSingleTap : Highlight.WarningFingerToBottom;
			}
			board.SqueezePlayToCells(cells);
			return result;
		}

		public void UnsqueezePlay() => board.UnsqueezePlay();

		/// <summary>
		/// Creates the list on first use and appends, so repeated calls accumulate duplicates until
		/// ClearAllowedBonusesInSqueeze.
		/// </summary>
		public void AddAllowedBonusesInSqueeze(List<PowerUpType> bonuses)
		{
			if (board.AllowedBonusesInSqueeze == null) {
				board.AllowedBonusesInSqueeze = new List<PowerUpType>();
			}
			board.AllowedBonusesInSqueeze.AddRange(bonuses);
		}

		public void ClearAllowedBonusesInSqueeze() => board.AllowedBonusesInSqueeze.Clear();

		/// <summary>
		/// Every condition must be true: tutorials not globally restricted, allowed for the KB or
		/// level path, not persisted as shown, not shown this level, plus any caller flags. Logs
		/// the outcome either way; ShowIfRequired ignores the returned bool.
		/// </summary>
		bool TryAddTutorialToAvailableList(TutorialType tutorialType, bool isKB, ICollection<TutorialType> availableList, params bool[] advancedConditions)
		{
			var conditions = new List<bool> {
				! Match3GlobalEnvironment.Instance.TutorialsConfig.IsTutorialsRestricted,
				isKB ? IsAllowedKB(tutorialType) : IsAvailable(tutorialType),
				! tutorialType.IsShown(),
				! this.shownTutorials.Contains(tutorialType)
			};
			conditions.AddRange(advancedConditions);
			if (conditions.Contains(false))
			{
				Log.Instance.Write(Log.Level.Info, $"Warning: Tutorial {tutorialType} can't be started, because " +
				                  "some conditions are not fulfilled.");
				return false;
			}
			availableList.Add(tutorialType);
			Log.Instance.Write(Log.Level.Info, $"Tutorial {tutorialType} is ready to show.");
			return true;
		}

		/// <summary>
		/// Same gate as the availability check but uses IsReadyToAppear instead, and rejects
		/// silently.
		/// </summary>
		void TryAddTutorialToAppearanceList(TutorialType tutorialType, ICollection<TutorialType> showList, params bool[] advancedConditions)
		{
			var conditions = new List<bool> {
				! Match3GlobalEnvironment.Instance.TutorialsConfig.IsTutorialsRestricted,
				this.IsReadyToAppear(tutorialType),
				! tutorialType.IsShown(),
				! this.shownTutorials.Contains(tutorialType)
			};
			conditions.AddRange(advancedConditions);
			if (conditions.Contains(false))
			{
				return;
			}
			showList.Add(tutorialType);
			Log.Instance.Write(Log.Level.Info, $"Tutorial {tutorialType} is ready to show.");
		}

		/// <summary>
		/// Default lets every available tutorial appear in the first pass.
		/// </summary>
		protected virtual bool IsReadyToAppear(TutorialType type) => true;

		/// <summary>
		/// Averages the mapped cell centers; positions (0,0) and (100,0) give (50,0). No
		/// coordinates gives Vector2.Zero rather than dividing by zero.
		/// </summary>
		public Vector2 GetCellsCenter(params IntVector2[] coords)
		{
			var posSum = Vector2.Zero;
			foreach (var coord in coords)
			{
				posSum += this.BoardCellPos(coord);
			}

			if (coords.Length != 0)
			{
				posSum /= coords.Length;
			}
			return posSum;
		}

		/// <summary>
		/// Uses at most the first two coordinates, the cells of a swap.
		/// </summary>
		public Vector2 GetCellsCenterForSwap(params IntVector2[] coords)
		{
			if (coords.Length == 1)
			{
				return GetCellsCenter(coords[0]);
			}
			if (coords.Length > 1)
			{
				return GetCellsCenter(coords[0], coords[1]);
			}
			return Vector2.Zero;
		}

		public void SetDisableParallelMoves(bool value) => board.DisableParallelMoves = value;

		public void SetAllowDoubleTapInSqueeze(bool value) => board.AllowDoubleTapInSqueeze = value;

		public void SetMatchTipTimer(float seconds) => board.DefaultMatchTipTimer = seconds;

		public void SetMaximumPriority(SwapPriority priority) => board.MaximumPriority = priority;

		public bool FindDoubleTapToActivateBonus(params ItemKind[] bonusTypes) => board.FindDoubleTapToActivateBonus(bonusTypes);

		public bool FindDoubleTapToActivateBonus(out IntVector2 tapCell, int skip, params ItemKind[] bonusTypes) => board.FindDoubleTapToActivateBonus(out tapCell, skip, bonusTypes);

		public IEnumerable<Item> EnumerateItems() => board.EnumerateItems();

		/// <summary>
		/// A vertical difference wins over a horizontal one: (2,3) to (2,4) gives FingerToBottom.
		/// Identical cells fall through to FingerToRight.
		/// </summary>
		public Highlight SelectFingerHighlight(IntVector2 fromCell, IntVector2 toCell)
		{
			if (fromCell.Y != toCell.Y)
			{
				return fromCell.Y <= toCell.Y ? Highlight.FingerToBottom : Highlight.FingerToTop;
			}
			return fromCell.X <= toCell.X ? Highlight.FingerToRight : Highlight.FingerToLeft;
		}

		/// <summary>
		/// state indexes the per-step cell arrays in config; a missing type or an out-of-range
		/// state yields an empty list.
		/// </summary>
		public List<IntVector2> GetAdditionalHighlightedCells(TutorialType type, int state = 0)
		{
			var additionalHighlights = new List<IntVector2>();
			if (Match3GlobalEnvironment.Instance.TutorialsConfig.AdditionalHighlightCells.TryGetValue(type, out var cells)
				&& state < cells.Length)
			{
				additionalHighlights.AddRange(cells[state]);
			}
			return additionalHighlights;
		}

		/// <summary>
		/// Like GetAdditionalHighlightedCells, but also drops coordinates with no board cell.
		/// </summary>
		public List<IntVector2> GetAdditionalActiveCells(TutorialType type, int state = 0)
		{
			var additionalHighlights = new List<IntVector2>();
			if (Match3GlobalEnvironment.Instance.TutorialsConfig.AdditionalActiveCells.TryGetValue(type, out var cells)
				&& state < cells.Length)
			{
				additionalHighlights.AddRange(cells[state].Where(cell => board.GetCell(cell) != null));
			}
			return additionalHighlights;
		}

		public List<IntVector2> GetCellsByKind(ItemKind kind) => this.board.NormalMarbles()
			.Where(m => GetCell(m).Item.kind == kind).ToList();

		/// <summary>
		/// Queries with ItemKind.None and the current goal types; only the target coordinates are
		/// returned.
		/// </summary>
		public List<IntVector2> GetCellsAvailableAsKiteTarget(bool kiteWithButter)
		{
			var cells = board.GetCellsAvailableAsKiteTarget(ItemKind.None, kiteWithButter, gameScreen.Goals.Select(goal => goal.Type));
			return cells.Keys.ToList();
		}

		public List<IntVector2> GetMainMatchCells(TutorialType type, int state = 0)
		{
			var mainMatchCells = new List<IntVector2>();
			if (Match3GlobalEnvironment.Instance.TutorialsConfig.MainMatchPositions.TryGetValue(type, out var cells)
				&& state < cells.Length)
			{
				mainMatchCells.AddRange(cells[state].Where(cell => board.GetCell(cell) != null));
			}
			return mainMatchCells;
		}

		public List<FoundMove> FindAllMoves() => board.FindAllMoves();

		public bool FindMatchToMakeBonus(ItemKind kind) => board.FindMatchToMakeBonus(kind);

		public bool IsBoardContainsMatchAround(IntVector2 position)
		{
			return board.Mechanics.TryGetValue(position, out var mechanic)
				   && MechanicFactory.IsMatchAround(mechanic);
		}

		/// <summary>
		/// A null selector matches every mechanic, and currentAreaOnly keeps only
		/// isLongboardExclusive cells. Part keys are offsets from the anchor: part (1,0) at anchor
		/// (3,2) yields (4,2).
		/// </summary>
		public List<IntVector2> GetMechanicsPositionBySelector(Func<IMechanic, bool> selector, bool currentAreaOnly)
		{
			var result = new List<IntVector2>(0);
			foreach (var cell in board.EnumerateCells())
			{
				if (currentAreaOnly && !cell.isLongboardExclusive)
				{
					continue;
				}
				if (board.Mechanics.TryGetValue(cell.Coordinate, out var mechanic))
				{
					if (selector?.Invoke(mechanic) ?? true)
					{
						result.AddRange(mechanic.Parts.Keys.Select(c => c + cell.Coordinate));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same as the mechanics query but walks every underlay stacked on a cell.
		/// </summary>
		public List<IntVector2> GetUnderlaysPositionBySelector(Func<IMechanic, bool> selector, bool currentAreaOnly)
		{
			var result = new List<IntVector2>(0);
			foreach (var cell in board.EnumerateCells())
			{
				if (currentAreaOnly && !cell.isLongboardExclusive)
				{
					continue;
				}
				if (board.Underlays.TryGetValue(cell.Coordinate, out var mechanics))
				{
					foreach (var mechanic in mechanics)
					{
						if (selector?.Invoke(mechanic) ?? true)
						{
							result.AddRange(mechanic.Parts.Keys.Select(c => c + cell.Coordinate));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Adds the anchor cell once per matching decorator, so a cell with two matching decorators
		/// appears twice.
		/// </summary>
		public List<IntVector2> GetDecoratorsPositionBySelector(Func<IMechanic, bool> selector, bool currentAreaOnly)
		{
			var result = new List<IntVector2>(0);
			foreach (var cell in board.EnumerateCells())
			{
				if (currentAreaOnly && !cell.isLongboardExclusive)
				{
					continue;
				}
				if (board.Decorators.TryGetValue(cell.Coordinate, out var mechanics))
				{
					foreach (var mechanic in mechanics)
					{
						if (selector?.Invoke(mechanic) ?? true)
						{
							result.Add(cell.Coordinate);
						}
					}
				}
			}
			return result;
		}

		public Cell GetCell(IntVector2 v) => board.GetCell(v);

		public bool IsCellBlocked(Cell cell)
		{
			return cell != null && cell.blocked != CellBlocker.None;
		}

		public bool FindMatchToMakeBonus(ItemKind kind, out List<IntVector2> matchCells, out List<IntVector2> swapCells, out FoundMove foundMove, int skipMatches = 0) =>
			board.FindMatchToMakeBonus(kind, out matchCells, out swapCells, out foundMove, skipMatches);

		/// <summary>
		/// First tries the pair at leftTop and requires both swap cells to hold items; otherwise
		/// shifts one step and tries again, so horizontal (2,5) tries (2,5)-(3,5) then (3,5)-(4,5).
		/// The second try has no item check.
		/// </summary>
		public bool CheckSwapBidirectional(IntVector2 leftTop, bool horizontal, out List<IntVector2> matchCells, out List<IntVector2> swapCells, BonusSpawnResult bonusSpawnResult = null)
		{
			var result = CheckSwap(leftTop, horizontal, out matchCells, out swapCells, bonusSpawnResult)
			             && swapCells.All(c => board.GetCellSafe(c).Item != null);
			if (result)
			{
				return result;
			}
			leftTop += horizontal ? IntVector2.Right : IntVector2.Down;
			return CheckSwap(leftTop, horizontal, out matchCells, out swapCells, bonusSpawnResult);
		}

		public bool CheckSwap(IntVector2 leftTop, bool horizontal, out List<IntVector2> matchCells, out List<IntVector2> swapCells, BonusSpawnResult bonusSpawnResult = null)
		{
			var matchItems = new HashSet<Item>();
			var priority = board.CheckMatchForTip(leftTop, horizontal, matchItems, bonusSpawnResult);
			// A negative priority means no match; both outputs are null.
			if (priority.Priority < 0)
			{
				matchCells = null;
				swapCells = null;
				return false;
			}
			var bottomRight = leftTop + (horizontal ? IntVector2.Right : IntVector2.Down);
			swapCells = new List<IntVector2> { leftTop, bottomRight };
			// Match cells come from the matched items, then both swap cells are appended if
			// absent.
			matchCells = matchItems.Select(i => i.cell.Coordinate).ToList();
			if (!matchCells.Contains(leftTop))
			{
				matchCells.Add(leftTop);
			}
			if (!matchCells.Contains(bottomRight))
			{
				matchCells.Add(bottomRight);
			}
			return true;
		}

		/// <summary>
		/// Board cell center mapped from the board frame into the dialog frame.
		/// </summary>
		public Vector2 BoardCellPos(IntVector2 pos) => this.board.Frame.CalcTransitionToSpaceOf(TutorialDialogFrame) * this.board.CellCenter(pos);

		public Cell GetCellSafely(IntVector2 v) => this.board.GetCellSafe(v);

		public void MakePowerUpFree(PowerUpType type) => this.gameScreen.MakePowerUpFree(type);

		public IEnumerator<object> FadeOutAndKill(Widget widget, float time) => Toolbox.FadeOutAndKill(widget, time);

		/// <summary>
		/// Column-major order: all rows of column 0, then column 1, and so on.
		/// </summary>
		public IEnumerable<IntVector2> EnumerateBoardCoords()
		{
			for (int x = 0; x < this.board.Width; ++x)
			{
				for (int y = 0; y < this.board.Height; ++y)
				{
					yield return new IntVector2(x, y);
				}
			}
		}

		/// <summary>
		/// Each tutorial waits, polling every 0.2 s, until no turn is processing, the screen is
		/// topmost and static, the field is static and speed is exactly 1; the board stays locked
		/// while waiting.
		/// </summary>
		IEnumerator<object> ShowLevelTutorialsTask(List<TutorialType> tutorials)
		{
			var taskGap = 0.2f;
			foreach (var tutorialType in tutorials)
			{
				if (tutorialType.IsShown())
				{
					continue;
				}
				// Holds the debug-info entry refreshed during the wait; freed once the wait ends.
				Cyvinix.Core1.Common.Utils.LockHelper.IContextualLock<(string, string), (bool processingTurn, bool isTopMostGameScreen, bool isGameScreenStatic, bool isBoardStatic, bool isBoardInSlowMotion)> controllerLock = null;
				while(board.processingTurn 
					|| !gameScreen.extension.IsTopmostGameScreen()
					|| !gameScreen.IsStatic()
					|| !board.IsFieldStatic2()
					|| gameScreen.CurrentAnimationSpeed != 1f)
				{
					DebugInfoManager.Instance?.AddDebugInfo("Match3 Tutorials state", GetDebugInfoText, (board.processingTurn, gameScreen.extension.IsTopmostGameScreen(), gameScreen.IsStatic(), board.IsFieldStatic2(), gameScreen.CurrentAnimationSpeed != 1f), ref controllerLock);
					board.Locked = true;
					yield return taskGap;
				}
				controllerLock?.Free();

				// Reaching the cap abandons the remaining tutorials but still marks the run
				// complete.
				if (this.shownCount >= MaxTutorialsPerLevel)
				{
					IsComplete = true;
					yield break;
				}

				// Checked again because the tutorial may have been marked shown during the wait.
				if (!tutorialType.IsShown())
				{
					// Unlocks the board so the player can act inside the tutorial.
					board.Locked = false;
					yield return InvokeTutorial(tutorialType);
					this.shownTutorials.Add(tutorialType);
					++this.shownCount;
					Match3GlobalEnvironment.Instance.OnTutorialStepComplete(tutorialType.ToString());
				}
			}
			IsComplete = true;
		}

		string GetDebugInfoText()
		{
			return $"isBoardProcessingTurn: {board.processingTurn}, " +
				$"isTopMostGameScreen: {gameScreen.extension.IsTopmostGameScreen()}, " +
				$"isGameScreenStatic: {gameScreen.IsStatic()}, " +
				$"isBoardStatic: {board.IsFieldStatic2()}, " +
			    $"isBoardInSlowMotion: {gameScreen.CurrentAnimationSpeed != 1f}";
		}

		internal static bool TryGetTutorialTiming(TutorialType? tutorialType, out Match3TutorialTiming tutorialTiming)
		{
			// Null type or no configured timing gives false.
			tutorialTiming = tutorialType.HasValue ? Match3GlobalEnvironment.Instance.GetTutorialTiming(tutorialType.Value) : null;
			return tutorialTiming != null;
		}

		IEnumerator<object> InvokeTutorial(TutorialType tutorialType)
		{
			currentTutorial = tutorialType;
			this.tutorials.TryGetValue(tutorialType, out var tutorial);
			// Yielding the coroutine makes the task runner finish it before this one resumes.
			yield return tutorial;
			currentTutorial = null;
		}

		public IEnumerator<object> ShowTutorial(TutorialData td, bool overPowerUpHint = false, TaskResult<ITutorialDialogHost> outDialog = null)
		{
			// && binds tighter than ||, so a processing turn always waits, while booster state
			// waits only when overPowerUpHint is false.
			while (gameScreen.IsInBoosterActivatedState && !overPowerUpHint || board.processingTurn)
			{
				yield return null;
			}
			var tutorialDialogHost = Match3GlobalEnvironment.Instance.CreateTutorialDialogHost();
			var controller = tutorialDialogHost.GetController();
			TutorialDialogFrame = controller.Root;
			// Gives the dialog BoardCellPos so it can place elements over board cells in its own
			// frame.
			controller.Setup(td, BoardCellPos);
			if (outDialog != null) {
				outDialog.Value = tutorialDialogHost;
			}
			// With an unlock handler, the board's completion callback closes the dialog and may
			// start slow motion from the board's current speed.
			if (td.UnlockHandler != null) {
				board.TutorialConditionDone = () => {
					// Cleared first so the callback fires only once.
					board.TutorialConditionDone = null;
					tutorialDialogHost.Close();

					if (TryGetTutorialTiming(currentTutorial, out var tutorialTiming)) {
						gameScreen.Root.Tasks.Add(SlowMotionRoutine(tutorialTiming, board.Speed));
					}
				};
			}
			board.ResetSelectedCell();
			// Returns only after the dialog closes, whether by the callback or otherwise.
			while (!tutorialDialogHost.IsClosed)
			{
				yield return null;
			}
		}

		public void ReportFailed() {
			string currentTutorialTypeName = this.currentTutorial?.ToString() ?? "unknown";
			string message = "Warning: tutorial failed (" + currentTutorialTypeName + ")";
			Logger.Write(message);
		}

		/// <summary>
		/// With speed 1 and Slowdown 0.25, ramps 1 to 0.25 over SecondsIn, holds for Duration, then
		/// ramps back to 1 over SecondsOut.
		/// </summary>
		IEnumerator<object> SlowMotionRoutine(Match3TutorialTiming tutorialTiming, float currentSpeed)
		{
			var fromSpeed = currentSpeed;
			var toSpeed = fromSpeed * tutorialTiming.Slowdown;
			yield return LinearMotionRoutine(tutorialTiming.SecondsIn, fromSpeed, toSpeed);
			yield return WaitRoutine(tutorialTiming.Duration);
			yield return LinearMotionRoutine(tutorialTiming.SecondsOut, toSpeed, fromSpeed);
		}

		IEnumerator<object> WaitRoutine(float time)
		{
			while (time > 0)
			{
				// Only unpaused frame time counts down the wait.
				if (!board.IsPaused)
				{
					time -= Task.Current.Delta;
				}
				yield return null;
			}
		}

		IEnumerator<object> LinearMotionRoutine(float time, float fromSpeed, float toSpeed)
		{
			foreach (var speed in Task.LinearMotion(time, fromSpeed, toSpeed))
			{
				// Pausing halts the ramp at its current value instead of skipping steps.
				while (board.IsPaused)
				{
					yield return null;
				}
				SlowMotionChanged?.Invoke(speed);
				yield return null;
			}
		}
	}
}
