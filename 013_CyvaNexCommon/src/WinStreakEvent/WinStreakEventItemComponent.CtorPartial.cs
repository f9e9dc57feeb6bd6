/*
 * Builds the component's fill helper. Its start-hook lambda refers to fillStateHelper and reads
 * that field when the lambda is called, not when the helper is constructed.
 */
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.WinStreakEvent
{
	public partial class WinStreakEventItemComponent
	{
		/// <summary>
		/// Filling follows WinStreakEventManager.Changed while started.
		/// </summary>
		void CtorPartial()
		{
			fillStateHelper = new FillStateHelper(
				FillState,
				onStartState: () => WinStreakEventManager.Instance.Changed.Subscribe(ref playStreakEventSubscription, null, fillStateHelper.ModelChangedForSubscription),
				onCleanState: OnCleanState
			);
		}
	}
}
