/*
 * Builds the component's fill helper from FillState and the OnStartState and OnCleanState hooks.
 */
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.WinStreakEvent
{
	public partial class WinStreakConsumptionRewardComponent
	{
		void CtorPartial()
		{
			fillStateHelper = new FillStateHelper(FillState, onStartState: OnStartState, onCleanState: OnCleanState);
		}
	}
}
