using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Widgets;
using Lime;
using Match3.Game.Common.Components.PowerUps;

namespace Match3.Game
{
	/// <summary>
	/// A power-up button of the level screen: the power-up it starts and its view.
	/// </summary>
	public class PowerUpButton
	{
		public PowerUpType PowerUp { get; }
		public Button View { get; }
		/// <summary>
		/// Locked power-ups keep their button but only tell how to unlock them.
		/// </summary>
		public bool IsAvailable { get; }

		public PowerUpButton(PowerUpType powerUp, Button view, bool isAvailable)
		{
			PowerUp = powerUp;
			View = view;
			IsAvailable = isAvailable;
		}
	}

	/// <summary>
	/// The power-up buttons of a level and the power-ups behind them. One power-up may be free for
	/// the level; it is used without spending the player's stock.
	/// </summary>
	public class PowerUpsController : OverrideableHitTestFrame.IProvider
	{
		private readonly List<PowerUpButton> buttons = new List<PowerUpButton>();
		private readonly Dictionary<PowerUpType, PowerUp> powerUps = new Dictionary<PowerUpType, PowerUp>();
		private PowerUpButton activeButton;

		public event EventHandler<PowerUpButton> ButtonClicked;
		public event Action<PowerUp> PowerUpActivated;
		public event Action<PowerUp> PowerUpCompleted;

		public PowerUpType? FreePowerUp { get; private set; }

		public List<PowerUpType> AvailablePowerUps => buttons.Where(b => b.IsAvailable).Select(b => b.PowerUp).ToList();

		protected void AddPowerUp(PowerUp powerUp)
		{
			powerUps[powerUp.LegacyType] = powerUp;
			powerUp.Activated += () => PowerUpActivated?.Invoke(powerUp);
			powerUp.Completed += () => PowerUpCompleted?.Invoke(powerUp);
		}

		protected void AddButton(PowerUpButton button, bool hidden)
		{
			buttons.Add(button);
			button.View.Visible = !hidden;
			button.View.Clicked = () => ButtonClicked?.Invoke(this, button);
			UpdatePowerUpCount(button.View, button.PowerUp, false);
		}

		protected void SetFree(PowerUpType? type) => FreePowerUp = type;

		public bool IsFree(PowerUpType type) => FreePowerUp == type;

		public void MakeFree(PowerUpType type)
		{
			FreePowerUp = type;
			var button = FindButtonForPowerUp(type);
			if (button != null) {
				UpdatePowerUpCount(button, type, false);
			}
		}

		public void NoFree() => FreePowerUp = null;

		public Widget FindButtonForPowerUp(PowerUpType type) => buttons.FirstOrDefault(b => b.PowerUp == type)?.View;

		public Widget FindButtonForPowerUp(string id) => buttons.FirstOrDefault(b => b.View.Id == id)?.View;

		public bool TryGetButtonForPowerUp(PowerUpType type, out PowerUpButton button)
		{
			button = buttons.FirstOrDefault(b => b.PowerUp == type);
			return button != null;
		}

		public bool TryGetPowerUp(PowerUpType type, out PowerUp powerUp) => powerUps.TryGetValue(type, out powerUp);

		/// <summary>
		/// Marks the button as the one in use; a second press of it leaves the mode.
		/// </summary>
		public void SetActivated(PowerUpButton button)
		{
			activeButton = activeButton == button ? null : button;
			foreach (var b in buttons) {
				b.View.TryRunAnimation(b == activeButton ? "Active" : "Normal", "State");
			}
		}

		public void Deactivate()
		{
			if (activeButton != null && powerUps.TryGetValue(activeButton.PowerUp, out var powerUp)) {
				powerUp.Deactivate();
			}
			activeButton = null;
			foreach (var b in buttons) {
				b.View.TryRunAnimation("Normal", "State");
			}
		}

		/// <summary>
		/// Shows the player's stock of the power-up on its button, or a plus when there is none.
		/// </summary>
		public static void UpdatePowerUpCount(Widget button, PowerUpType type, bool animate = true)
		{
			var count = type.GetCount();
			if (button.TryFind<Widget>("Count", out var countText)) {
				countText.Text = count.ToString();
			}
			button.TryRunAnimation(count > 0 ? "HasCount" : "NoCount", "Count");
			if (animate) {
				button.TryRunAnimation("Changed", "CountChanged");
			}
		}

		IEnumerable<Widget> OverrideableHitTestFrame.IProvider.EnumerateWidgetsForPartialHitTest() =>
			buttons.Where(b => b.View.Visible).Select(b => (Widget)b.View);
	}

	/// <summary>
	/// Takes the level's power-ups from the host's extension: a button for each power-up type
	/// whose widget stands in the level screen, and the power-ups the settings describe.
	/// </summary>
	public class PowerUpsController<Match3Context, BoostersContext, PowerUpsContext> : PowerUpsController
	{
		public PowerUpsController(Match3HostController<Match3Context, BoostersContext, PowerUpsContext> host, bool hidden)
		{
			var settings = Match3GlobalEnvironment.Instance.PowerUpsConfig.PowerUpsSettings;
			var provider = host.board as IPowerUpProvider;
			if (settings?.Hammer != null) {
				AddPowerUp(new Hammer(settings.Hammer, provider));
			}
			if (settings?.CrossHammer != null) {
				AddPowerUp(new CrossHammer(settings.CrossHammer, provider));
			}
			if (settings?.Swapper != null) {
				AddPowerUp(new Swapper(settings.Swapper, provider));
			}
			var unlocked = PowerUps<PowerUpsContext>.GetUnlocked();
			foreach (var type in host.extension.GetPowerUpsTypes()) {
				if (host.Root.TryFind<Button>(type.ToString(), out var view)) {
					AddButton(new PowerUpButton(type, view, unlocked.Contains(type)), hidden);
				}
			}
			SetFree(host.extension.GetFreePowerUp());
		}
	}
}
