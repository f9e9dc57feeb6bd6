using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using CyvaNex.Common.InGamePurchaseSystem;
using Lime;
using Match3.Game;
using Robot.Layer3.Common.Activities;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;
using Xunit;

/// <summary>
/// Match-3 levels of the main sequence played from the world through the host's touches. The game
/// lives once for the process (GameRun.Started), so each test takes the state the others leave.
/// </summary>
public class LevelTests
{
	internal static PlayBoard Board() => ((IContextSeeker)ActivityManager.Instance.GetActivity()).FindContext<PlayBoard>();

	internal static Match3HostController Controller() => ((IContextSeeker)ActivityManager.Instance.GetActivity()).FindContext<Match3HostController>();

	/// <summary>The world, opened from the first screen as the main menu's play button opens it.</summary>
	internal static void InTheWorld()
	{
		_ = GameRun.Started;
		Assert.True(GameRun.Until(() => ActivityManager.Instance.GetActivity() is ActivityStart or ActivityWorld));
		if (ActivityManager.Instance.GetActivity() is not ActivityWorld)
			ActivityManager.Instance.ShowActivity<ActivityWorldLoading>();
		Assert.True(GameRun.Until(() => ActivityManager.Instance.GetActivity() is ActivityWorld));
	}

	/// <summary>
	/// A level is started in the world as its play button does (<paramref name="start"/>) and as the
	/// start window's play button does (its art is absent); the world goes on to the level.
	/// </summary>
	internal static PlayBoard StartInTheWorld(Action start)
	{
		var host = GameRun.Started;
		InTheWorld();
		start();
		Assert.Equal(Match3Manager.State.Preview, Match3Manager.Instance.CurrentState);
		Match3Manager.Instance.ActivateLevel(new Match3StartParameters(new HashSet<Match3PrelevelBoosterType>()));
		Assert.True(GameRun.Until(() => ActivityManager.Instance.GetActivity() is ActivityMatch3 && Board() != null && Match3Manager.Instance.CurrentState == Match3Manager.State.PrePlay));
		// The board's items settle (fall in) before a swap is taken.
		for (var i = 0; i < 60; i++)
			host.Frame(1 / 60f);
		return Board();
	}

	[Fact]
	public void TheNextLevelIsWonByOneSwap()
	{
		var board = StartInTheWorld(() => Match3MetaManager.Instance.TryStartNextLevel(Match3Manager.DuplicationType.CompareAll));
		var controller = Controller();
		var level = Match3MetaManager.Instance.GetNextLevelPreview().LevelNumber;
		var lives = PlayerHealth.Instance.CalculateHealth(false);
		var coins = PlayerInventory.Instance.SoftCurrency;
		var goal = controller.Goals.Single();
		var turns = controller.TurnsLeft;

		// Level 1's goal marbles (three) sit in the bottom rows; one swap lines them up.
		GameRun.Swipe(board, new IntVector2(1, 4), new IntVector2(1, 3));
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.Win));
		Assert.Equal(turns - 1, controller.TurnsLeft);
		Assert.Equal(goal.Target, goal.Current());
		// The win screen leaves the level by itself.
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.None));

		// The progress goes on to the next level, the meta's win reward is given and the life the
		// level took is given back.
		Assert.Equal(level + 1, Match3MetaManager.Instance.GetNextLevelPreview().LevelNumber);
		Assert.True(PlayerInventory.Instance.SoftCurrency >= coins + 50);
		Assert.Equal(lives, PlayerHealth.Instance.CalculateHealth(false));
	}

	/// <summary>The lines a swap of two neighbours matches: three or more of one kind through either.</summary>
	private static IEnumerable<List<IntVector2>> Matched(PlayBoard board, IntVector2 a, IntVector2 b)
	{
		ItemKind Kind(IntVector2 cell)
		{
			cell = cell == a ? b : cell == b ? a : cell;
			return board.IsValidCell(cell.X, cell.Y) ? board[cell.X, cell.Y].Item?.kind ?? ItemKind.None : ItemKind.None;
		}
		foreach (var cell in new[] { a, b }.Where(cell => Kind(cell) != ItemKind.None)) {
			foreach (var step in new[] { new IntVector2(1, 0), new IntVector2(0, 1) }) {
				var line = new List<IntVector2> { cell };
				for (var next = cell + step; Kind(next) == Kind(cell); next += step)
					line.Add(next);
				for (var next = cell - step; Kind(next) == Kind(cell); next -= step)
					line.Add(next);
				if (line.Count >= 3)
					yield return line;
			}
		}
	}

	/// <summary>
	/// Swaps that match until the moves are spent, each one as <see cref="SwapOnce"/> takes it.
	/// </summary>
	private static void SpendTheMoves(PlayBoard board, Match3HostController controller)
	{
		while (controller.TurnsLeft > 0)
			SwapOnce(board, controller);
	}

	/// <summary>
	/// One swap that matches, where the board has one, a single line of three plain marbles that
	/// leaves level 1's goal marbles where they are: none matched, none falling into a cleared cell
	/// below it, no bonus made or set off; else one that moves no goal marble, else any. Level 1's
	/// goal marbles sit in its three left columns; its other columns stand alone between holes, so a
	/// swap there is taken first.
	/// </summary>
	private static void SwapOnce(PlayBoard board, Match3HostController controller)
	{
		Assert.True(GameRun.Until(controller.IsIdle));
		var cells = Cells(board).Where(cell => board[cell.X, cell.Y].Item != null).ToList();
		var goals = cells.Where(cell => board[cell.X, cell.Y].Item.kind == ItemKind.ItemMarble4).ToList();
		bool Safe(FoundMove move)
		{
			var lines = Matched(board, move.LeftTop, move.RightBottom).ToList();
			return lines.Count == 1 && lines[0].Count == 3 && lines[0].All(cell =>
				!board[cell.X, cell.Y].Item.IsBonusOrFlash && !goals.Any(goal => goal.X == cell.X && goal.Y <= cell.Y));
		}
		var moves = board.FindAllMoves().Where(m => m.Type is MoveType.HorizontalSwap or MoveType.VerticalSwap).ToList();
		var move = moves.Where(Safe).OrderBy(m => m.LeftTop.X < 3)
			.Concat(moves.Where(m => !goals.Contains(m.LeftTop) && !goals.Contains(m.RightBottom))).Concat(moves).First();
		var turns = controller.TurnsLeft;
		GameRun.Swipe(board, move.LeftTop, move.RightBottom);
		Assert.True(GameRun.Until(() => controller.TurnsLeft < turns));
	}

	/// <summary>The board's cells (not its holes).</summary>
	internal static List<IntVector2> Cells(PlayBoard board) =>
		Enumerable.Range(0, board.Width).SelectMany(x => Enumerable.Range(0, board.Height).Select(y => new IntVector2(x, y)))
			.Where(cell => board.IsValidCell(cell.X, cell.Y)).ToList();

	/// <summary>The level is left as the exit window's exit button does (its art is absent): the world is back.</summary>
	internal static void LeaveForTheWorld()
	{
		((FragmentMatch3Exit.IEnvironment)ActivityManager.Instance.GetActivity()).OnExitPerformed();
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.None && ActivityManager.Instance.GetActivity() is ActivityWorld));
	}

	/// <summary>The fragment of the given type that the level's activity shows, as the program made it (its scene is absent).</summary>
	internal static T Shown<T>() where T : Fragment
	{
		Assert.True(GameRun.Until(() => ActivityManager.Instance.GetActivity().Fragments.OfType<T>().Any(f => f.IsActive)));
		return ActivityManager.Instance.GetActivity().Fragments.OfType<T>().Single(f => f.IsActive);
	}

	[Fact]
	public void OutOfMovesMovesAreBoughtThenTheLevelIsLostAndTakesALife()
	{
		// The board's items come from a fixed seed, as the board's own test mode fixes them, so the
		// swaps that spend the moves find the same board each run.
		Toolbox.LogicRng = new Random(3);
		Mathf.RandomGenerator = new Random(3);
		var board = StartInTheWorld(() => Match3MetaManager.Instance.TryStartLevel(Match3MetaManager.Instance.BuildLevelId("MainSequence", 0)));
		var controller = Controller();
		// The player has the price of the moves.
		var price = 20;
		PlayerInventory.Instance.EarnSoftCurrency(price, 0);
		var lives = PlayerHealth.Instance.CalculateHealth(false);
		var coins = PlayerInventory.Instance.SoftCurrency;

		SpendTheMoves(board, controller);
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.NoMoves));
		// The out-of-moves window's buy button (its art is absent): the moves are paid for in soft
		// currency and the level goes on with them.
		var window = Shown<FragmentMatch3OutOfMoves>();
		InGamePurchaseManager.Instance.TryStartPurchaseProcess(Match3Manager.Instance.GetAdditionalMovesPurchase(), new DefaultNodesContextSeeker(window), null);
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.Play));
		Assert.Equal(5, controller.TurnsLeft);
		Assert.Equal(coins - price, PlayerInventory.Instance.SoftCurrency);

		// Out of moves again, the back key gives the level up from the window: the life its first
		// move took is spent, and the level is offered again. The start window's close button (its
		// art is absent) declines it.
		SpendTheMoves(board, controller);
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.NoMoves));
		Shown<FragmentMatch3OutOfMoves>();
		GameRun.Started.BackPressed();
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.Preview));
		Assert.Equal(lives - 1, PlayerHealth.Instance.CalculateHealth(false));
		Match3Manager.Instance.PopLevel();
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.None));
	}

	[Fact]
	public void ALevelIsLeftMidPlayThroughTheExitDialogAndTakesALife()
	{
		Toolbox.LogicRng = new Random(3);
		Mathf.RandomGenerator = new Random(3);
		var board = StartInTheWorld(() => Match3MetaManager.Instance.TryStartLevel(Match3MetaManager.Instance.BuildLevelId("MainSequence", 0)));
		var controller = Controller();
		var lives = PlayerHealth.Instance.CalculateHealth(false);
		var next = Match3MetaManager.Instance.GetNextLevelPreview().LevelNumber;

		// One swap that doesn't win, then the back key: the exit dialog opens; the back key closes
		// it again and the level goes on.
		SwapOnce(board, controller);
		Assert.True(GameRun.Until(controller.IsIdle));
		Assert.Equal(Match3Manager.State.Play, Match3Manager.Instance.CurrentState);
		GameRun.Started.BackPressed();
		Shown<FragmentMatch3Exit>();
		GameRun.Started.BackPressed();
		Assert.True(GameRun.Until(() => !ActivityManager.Instance.GetActivity().Fragments.OfType<FragmentMatch3Exit>().Any(f => f.IsActive)));
		Assert.Equal(Match3Manager.State.Play, Match3Manager.Instance.CurrentState);
		GameRun.Started.BackPressed();
		var dialog = Shown<FragmentMatch3Exit>();

		// Its exit button (its art is absent) gives the level up: the level is left for the world,
		// the life the first move took stays spent, and the next level offered is the one it was.
		dialog.LoseHelper.PerformCommonExit();
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.None && ActivityManager.Instance.GetActivity() is ActivityWorld));
		Assert.Equal(lives - 1, PlayerHealth.Instance.CalculateHealth(false));
		Assert.Equal(next, Match3MetaManager.Instance.GetNextLevelPreview().LevelNumber);
	}
}
