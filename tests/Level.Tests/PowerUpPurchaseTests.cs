using System.Reflection;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Match3.Game;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;
using Robot.Layer3.Common.Purchase;
using Xunit;

/// <summary>
/// The Hammer power-up's purchase window in level 1, opened by the level's host as tapping the
/// power-up with none owned opens it. The game lives once for the process (GameRun.Started), so
/// each test takes the state the others leave; none of these makes a move.
/// </summary>
public class PowerUpPurchaseTests
{
	private const int Price = 30;

	private static int Owned() => PlayerInventory.Instance.GetPowerUpItem(Match3PowerUpTypesManager.Instance.GetPowerUpType("Hammer")).Count;

	/// <summary>Level 1 started in the world; the board's host opens the Hammer's purchase window.</summary>
	private static FragmentUniversalPurchase Window(System.Action onSuccess)
	{
		LevelTests.StartInTheWorld(() => Match3MetaManager.Instance.TryStartLevel(Match3MetaManager.Instance.BuildLevelId("MainSequence", 0)));
		((FragmentMatch3Board.IEnvironment)ActivityManager.Instance.GetActivity()).OnPowerUpShowPurchaseDialog(PowerUpType.Shovel, onSuccess);
		return LevelTests.Shown<FragmentUniversalPurchase>();
	}

	[Fact]
	public void AHammerIsBoughtInItsPurchaseWindowAndTheWindowCloses()
	{
		var successes = 0;
		var window = Window(() => successes++);
		PlayerInventory.Instance.EarnSoftCurrency(Price, 0);
		var coins = PlayerInventory.Instance.SoftCurrency;
		var owned = Owned();

		// Its buy button (its art is absent): the handler the window wires to its click.
		typeof(FragmentUniversalPurchase).GetMethod("OnPurchaseButtonClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, null);
		Assert.True(GameRun.Until(() => !window.IsAttached && successes > 0));
		Assert.Equal(1, successes);
		Assert.Equal(coins - Price, PlayerInventory.Instance.SoftCurrency);
		Assert.Equal(owned + 1, Owned());
		LevelTests.LeaveForTheWorld();
	}

	[Fact]
	public void ThePurchaseWindowClosedByItsCloseButtonBuysNothing()
	{
		var successes = 0;
		var window = Window(() => successes++);
		var coins = PlayerInventory.Instance.SoftCurrency;
		var owned = Owned();

		// Its close button (its art is absent) calls RemoveFromActivity.
		window.RemoveFromActivity();
		Assert.True(GameRun.Until(() => !window.IsAttached));
		// The host's wait for the window's close runs its frame after.
		for (var i = 0; i < 5; i++)
			GameRun.Started.Frame(1 / 60f);
		Assert.Equal(0, successes);
		Assert.Equal(coins, PlayerInventory.Instance.SoftCurrency);
		Assert.Equal(owned, Owned());
		LevelTests.LeaveForTheWorld();
	}
}
