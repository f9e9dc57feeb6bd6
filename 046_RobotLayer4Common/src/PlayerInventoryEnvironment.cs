/*
 * Backs the player inventory: every skin counts as available. Currency purchasing runs the default
 * logic on the small shop scene and calls the caller's callback once, when that logic reports back
 * or when a newer request replaces it.
 */
using System;
using Cyvinix.Core1.Common.Utils;
using Robot.Layer3.Common.Player;

namespace Robot.Layer4.Common
{
	public class PlayerInventoryEnvironment : IPlayerInventoryEnvironment
	{
		private ValueHolderClass<ISubscription> subscriptionHolder;

		private Action subscribedOnDone;

		bool IPlayerInventoryEnvironment.IsSkinAvailable(string skinId)
		{
			return true;
		}

		void IPlayerInventoryEnvironment.ShowCurrencyPurchasing(Action onDone)
		{
			void TryNotifyAndConsume()
			{
				if (this.subscriptionHolder != null)
				{
					this.subscriptionHolder.Value.Unsubscribe();
					this.subscriptionHolder = null;
					Action action = this.subscribedOnDone;
					// Both fields are cleared before the callback runs, so a callback that starts
					// a new purchase sees no stale state.
					this.subscribedOnDone = null;
					action?.Invoke();
				}
			}

			TryNotifyAndConsume();
			this.subscriptionHolder = new ValueHolderClass<ISubscription>(null);
			this.subscribedOnDone = onDone;
			PlayerInventory.StartDefaultShowCurrencyPurchasingLogic(this.subscriptionHolder, "Group_Shop/Assets_Fragments/Scenes/FragmentSmallShop", new Action(TryNotifyAndConsume));
		}
	}
}
