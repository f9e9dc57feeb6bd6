/*
 * Forwards purchase notifications to a list of listeners: each OnPurchasing or OnPurchased call is
 * passed on, in list order, to every entry in List with the same purchase type.
 */
using System.Collections.Generic;
using Lime;
using Yuzu;

namespace CyvaNex.Common.InGamePurchaseSystem
{
	public class CompoundInGamePurchaseEvents : IInGamePurchaseEvents
	{
		/// <summary>
		/// Notification order follows this list's order, and an empty list makes both events do
		/// nothing.
		/// </summary>
		[YuzuMember] [TangerineStaticProperty] public List<IInGamePurchaseEvents> List { get; private set; } = new List<IInGamePurchaseEvents>();
		
		void IInGamePurchaseEvents.OnPurchasing(IInGamePurchaseType purchaseType)
		{
			foreach (IInGamePurchaseEvents inGamePurchaseEvents in List)
			{
				inGamePurchaseEvents.OnPurchasing(purchaseType);
			}
		}

		void IInGamePurchaseEvents.OnPurchased(IInGamePurchaseType purchaseType)
		{
			foreach (IInGamePurchaseEvents inGamePurchaseEvents in List)
			{
				inGamePurchaseEvents.OnPurchased(purchaseType);
			}
		}
	}
}
