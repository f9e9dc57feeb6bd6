/*
 * Satisfies the in-game purchase manager's environment interface; its body holds only an empty
 * constructor.
 */
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.ShopSystem;
using CyvaNex.Common.SafeEventSystem;
using CyvaNex.Common.InGamePurchaseSystem;

namespace Robot.Layer4.Common
{
	public class InGamePurchaseManagerEnvironment : InGamePurchaseManager.IEnvironment
	{
		public InGamePurchaseManagerEnvironment()
		{
		}
	}
}
