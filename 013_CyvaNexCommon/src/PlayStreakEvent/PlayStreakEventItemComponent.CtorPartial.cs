/*
 * Builds the fill helper and wires the info button so the item reacts to the play streak event
 * manager only while started.
 */
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.PlayStreakEvent
{
	public partial class PlayStreakEventItemComponent
	{
		/// <summary>
		/// Filling follows PlayStreakEventManager.Changed while started; the info button opens the
		/// event information.
		/// </summary>
		private void CtorPartial()
		{
			// The start lambda reads fillStateHelper only when invoked, after this assignment, so
			// the field is set by then.
			fillStateHelper = new FillStateHelper(
				FillState,
				onStartState: () => PlayStreakEventManager.Instance.Changed.Subscribe(ref playStreakEventSubscription, null, fillStateHelper.ModelChangedForSubscription),
				onCleanState: OnCleanState
			);
			// The removal matches the added handler because both delegates name the same method on
			// the same Instance object.
			showInfoOnClickReferenceHelper.Resetup(
				widget => widget.Clicked += PlayStreakEventManager.Instance.ShowEventInfo,
				widget => widget.Clicked -= PlayStreakEventManager.Instance.ShowEventInfo
			);
		}
	}
}
