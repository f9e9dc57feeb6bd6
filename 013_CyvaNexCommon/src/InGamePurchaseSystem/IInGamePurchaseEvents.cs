/*
 * Callbacks for an in-game purchase while it happens and once done.
 */
namespace CyvaNex.Common.InGamePurchaseSystem
{
	public interface IInGamePurchaseEvents
	{
		void OnPurchasing (IInGamePurchaseType purchaseType);
		void OnPurchased (IInGamePurchaseType purchaseType);
	}
}
