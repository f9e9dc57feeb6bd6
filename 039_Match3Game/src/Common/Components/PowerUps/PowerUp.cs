/*
 * Base class for board power-ups; each subclass decides which cells it accepts and supplies the
 * routine that plays the effect. SelectCell and Deactivate set or clear IsReadyToInteract, and
 * Activate clears it and raises Activated. StartPowerUp wraps the subclass routine: it locks board
 * control when the settings ask for it, yields the routine, raises Completed and then unlocks.
 */
using System;
using System.Collections.Generic;
using Match3.Game.Common.Components.PowerUps.Settings;

namespace Match3.Game.Common.Components.PowerUps
{
	public abstract class PowerUp
	{
		protected readonly IPowerUpProvider Provider;
		private readonly PowerUpSettings settings;

		public abstract bool IsAvailableToInteractWith(Cell cell);

		public event Action Activated;
		public event Action Completed;

		public PowerUpType LegacyType => settings.LegacyType;
		public bool IsAvailableDuringTurn => settings.AvailableDuringTurn;

		public bool IsReadyToInteract { get; protected set; }

		protected abstract IEnumerator<object> PowerUpRoutine(Cell[] cells);

		protected PowerUp(PowerUpSettings powerUpSettings, IPowerUpProvider powerUpProvider)
		{
			Provider = powerUpProvider;
			settings = powerUpSettings;
		}

		public IEnumerator<object> StartPowerUp(params Cell[] cells)
		{
			// The unlock at the end runs only if this enumerator is driven to its end, so
			// Completed handlers always run while the board is still locked.
			LockControl(true);
			yield return PowerUpRoutine(cells);
			Completed?.Invoke();
			LockControl(false);
		}

		public virtual void SelectCell(Cell cell)
		{
			IsReadyToInteract = true;
		}

		public virtual void Deactivate()
		{
			IsReadyToInteract = false;
		}

		public void Activate()
		{
			IsReadyToInteract = false;
			Activated?.Invoke();
		}

		private void LockControl(bool value)
		{
			if (settings.LockBoardControl)
			{
				Provider.LockBoard(value);
			}
		}
	}
}
