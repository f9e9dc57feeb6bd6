using System;
using System.Linq;
using System.Reflection;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.InGamePurchaseSystem;
using Lime;
using Match3.Game;
using Robot.Layer3.Common.Activities;
using Robot.Layer3.Common.Fragments.Match3;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;
using Robot.Layer4.Common;
using Xunit;

/// <summary>
/// The pre-level booster of the game's data (a bomb), bought and picked in level 1's start window in
/// the world and given to the level's board. The game lives once for the process (GameRun.Started),
/// so each test takes the state the others leave; none of these wins a level, so the next level is
/// the one it was.
/// </summary>
public class PrelevelBoosterTests
{
	private const int Price = 30;
	private const string SmallShopPath = "Group_Shop/Assets_Fragments/Scenes/FragmentSmallShop";

	private static Activity Activity() => ActivityManager.Instance.GetActivity();

	private static Match3PrelevelBoosterType Booster() => Match3PrelevelBoosterTypesManager.Instance.GetPrelevelBoosterTypes().Single();

	private static int Owned() => PlayerInventory.Instance.GetPrelevelBoosterItem(Booster()).Count;

	/// <summary>
	/// Level 1 started in the world (by its id: it is the next level only until LevelTests wins it):
	/// its start window opens and offers the booster, available, in the list of pre-level boosters
	/// that its booster items show (its art is absent).
	/// </summary>
	private static FragmentMatch3Start StartWindow()
	{
		LevelTests.InTheWorld();
		Match3MetaManager.Instance.TryStartLevel(Match3MetaManager.Instance.BuildLevelId("MainSequence", 0));
		Assert.Equal(Match3Manager.State.Preview, Match3Manager.Instance.CurrentState);
		Assert.Equal(1, ((GameProvider)Match3Manager.Instance.PeekLevel()).MetaLevelInfo.LevelNumber);
		FragmentMatch3Start window = null;
		// The back key closes the blank greetings popups (live events') queued before it.
		Assert.True(GameRun.Until(() => (window = Activity().Fragments.OfType<FragmentMatch3Start>().SingleOrDefault(f => f.IsActive)) != null, () => {
			if (Activity().GetFrontFragment(behaviour: Fragment.BehaviourType.Independent, checkForIsActive: f => f.IsActive) != null)
				GameRun.Started.BackPressed();
		}));

		var offered = ((IEntitiesListProvider)new Match3PrelevelBoosterEntitiesListProvider()).EnumerateEntities().Cast<Match3PrelevelBoosterItem>().Single();
		Assert.Equal("Bomb", offered.Type.Id);
		Assert.True(offered.Available);
		return window;
	}

	/// <summary>
	/// A node of the start window's scene (its art is absent): its consumer of in-game purchases,
	/// whatever lies in front of the window (here the world menu does).
	/// </summary>
	private class PurchaseConsumer : Widget
	{
		public PurchaseConsumer()
		{
#pragma warning disable CS0618
			Components.Add(new RewardConsumptionComponent {
				ConsumerId = new InGamePurchaseManager.InGamePurchaseConsumerId(),
				RequiredFrontmostType = RewardConsumptionComponent.FrontmostTypeEnum.None,
			});
#pragma warning restore CS0618
		}

		public void Build() => NotifyOnBuilt();
	}

	/// <summary>
	/// What the purchase window's buy button does: the booster bought in soft currency, the reward
	/// taken by the start window's consumer of in-game purchases. A small shop that the purchase
	/// opens for want of coins is closed as its close button does (its art is absent), by a player
	/// who buys no coins there. Tells whether the purchase succeeded and whether the shop opened.
	/// </summary>
	private static (bool Success, bool ShopOpened) Purchase(FragmentMatch3Start window)
	{
		var consumer = new PurchaseConsumer();
		window.AddNode(consumer);
		consumer.Build();
		Assert.True(GameRun.Until(() => RewardsManager.Instance.IsConsumingPotentiallyPossible(typeof(InGamePurchaseManager.InGamePurchaseConsumerId))));

		bool? result = null;
		var shopOpened = false;
		InGamePurchaseManager.Instance.TryStartPurchaseProcess(Booster(), new DefaultNodesContextSeeker(window), r => result = r.success);
		Assert.True(GameRun.Until(() => result != null, () => {
			if (Activity().Fragments.FirstOrDefault(f => f.ContentsPath == SmallShopPath && f.IsActive) is { } shop) {
				shopOpened = true;
				shop.RemoveFromActivity();
			}
		}));
		consumer.UnlinkAndDispose();
		return (result.Value, shopOpened);
	}

	/// <summary>The start window's play button (its art is absent): the handler the window wires to its click.</summary>
	private static void Play(FragmentMatch3Start window) =>
		typeof(FragmentMatch3Start).GetMethod("OnMainActionButtonClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, null);

	[Fact]
	public void ABoosterBoughtAndPickedInTheStartWindowIsOnTheBoardAndTakenAtTheFirstMove()
	{
		var window = StartWindow();
		var owned = Owned();

		// With the price in soft currency, the purchase takes it and adds one booster.
		PlayerInventory.Instance.EarnSoftCurrency(Price, 0);
		var coins = PlayerInventory.Instance.SoftCurrency;
		Assert.Equal((true, false), Purchase(window));
		Assert.Equal(coins - Price, PlayerInventory.Instance.SoftCurrency);
		Assert.Equal(owned + 1, Owned());

		// The booster item's toggle picks it, and the window's play button starts the level with it.
		((IMatch3PrelevelBoosterItemsContext)window).SetSelected(Booster(), true);
		// The board places the bomb by its logic's random numbers, here from a fixed seed: it lies in
		// level 1's right columns, which stand alone between holes, away from its goal marbles.
		Toolbox.LogicRng = new Random(1);
		Play(window);
		Assert.True(GameRun.Until(() => Activity() is ActivityMatch3 && Match3Manager.Instance.CurrentState == Match3Manager.State.PrePlay));
		Assert.Equal(new[] { Booster() }, Match3Manager.Instance.CurrentStartParameters.EnumerateActivatedBoosters());
		var board = LevelTests.Board();
		var controller = LevelTests.Controller();

		// The board's set-up places the bomb (level 1 has none of its own); the booster is still owned.
		var cells = LevelTests.Cells(board);
		IntVector2[] Bombs() => cells.Where(cell => board[cell.X, cell.Y].Item?.kind == ItemKind.AreaBomb).ToArray();
		Assert.True(GameRun.Until(() => Bombs().Length == 1 && controller.IsIdle()));
		Assert.Equal(owned + 1, Owned());

		// The first move swaps the bomb with its neighbour in its column: it explodes and clears its
		// cells, the board refills and settles, and the booster is taken from the inventory.
		var bomb = Bombs().Single();
		var neighbour = cells.Contains(bomb + IntVector2.Down) ? bomb + IntVector2.Down : bomb + IntVector2.Up;
		var items = new[] { bomb, neighbour }.Select(cell => board[cell.X, cell.Y].Item).ToList();
		GameRun.Swipe(board, bomb, neighbour);
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.Play));
		Assert.True(GameRun.Until(controller.IsIdle));
		Assert.Empty(Bombs());
		Assert.All(cells, cell => Assert.DoesNotContain(board[cell.X, cell.Y].Item, items));
		Assert.All(cells, cell => Assert.True(board[cell.X, cell.Y].Item != null && board[cell.X, cell.Y].state == CellState.Idle));
		Assert.Equal(owned, Owned());

		// The level is left as the exit window's exit button does (its art is absent): it is lost and
		// the world is back.
		Assert.True(GameRun.Until(controller.IsIdle));
		LevelTests.LeaveForTheWorld();
		Assert.Equal(owned, Owned());
	}

	[Fact]
	public void ABoosterGoneFromStockBeforeTheFirstMoveRefusesItAndTakesNoLife()
	{
		// The booster is bought, picked and placed on the board as above.
		var window = StartWindow();
		PlayerInventory.Instance.EarnSoftCurrency(Price, 0);
		Assert.Equal((true, false), Purchase(window));
		((IMatch3PrelevelBoosterItemsContext)window).SetSelected(Booster(), true);
		Toolbox.LogicRng = new Random(1);
		Play(window);
		Assert.True(GameRun.Until(() => Activity() is ActivityMatch3 && Match3Manager.Instance.CurrentState == Match3Manager.State.PrePlay));
		var board = LevelTests.Board();
		var controller = LevelTests.Controller();
		var cells = LevelTests.Cells(board);
		IntVector2[] Bombs() => cells.Where(cell => board[cell.X, cell.Y].Item?.kind == ItemKind.AreaBomb).ToArray();
		Assert.True(GameRun.Until(() => Bombs().Length == 1 && controller.IsIdle()));
		var lives = PlayerHealth.Instance.CalculateHealth(false);

		// The picked booster is spent before the first move: the first move is refused, and the
		// life it would take is kept.
		Assert.True(PlayerInventory.Instance.ConsumeBooster(Booster(), Owned()));
		var bomb = Bombs().Single();
		GameRun.Swipe(board, bomb, cells.Contains(bomb + IntVector2.Down) ? bomb + IntVector2.Down : bomb + IntVector2.Up);
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.None));
		Assert.Equal(lives, PlayerHealth.Instance.CalculateHealth(false));
		LevelTests.LeaveForTheWorld();
	}

	[Fact]
	public void WithTooLittleSoftCurrencyTheBoosterIsNotBought()
	{
		var window = StartWindow();
		PlayerInventory.Instance.SpendSoftCurrency(Math.Max(0, PlayerInventory.Instance.SoftCurrency - (Price - 1)));
		var coins = PlayerInventory.Instance.SoftCurrency;
		var owned = Owned();
		Assert.True(coins < Price);

		// The purchase offers coins in the small shop; with none bought there it fails and nothing
		// changes.
		Assert.Equal((false, true), Purchase(window));
		Assert.Equal(coins, PlayerInventory.Instance.SoftCurrency);
		Assert.Equal(owned, Owned());

		// The start window's close button (its art is absent) declines the level.
		Match3Manager.Instance.PopLevel();
		Assert.True(GameRun.Until(() => Match3Manager.Instance.CurrentState == Match3Manager.State.None && !Activity().Fragments.OfType<FragmentMatch3Start>().Any()));
	}
}
