/*
 * Inventory services: skin availability by id, and currency purchasing with a completion callback.
 */
using System;

namespace Robot.Layer3.Common.Player
{
	public interface IPlayerInventoryEnvironment
	{
		bool IsSkinAvailable(string skinId);

		void ShowCurrencyPurchasing(Action onDone);
	}
}
