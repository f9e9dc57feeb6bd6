/*
 * Wires the item's refilling: one FillStateHelper drives FillState, OnStartState and OnCleanState,
 * and every reference helper reports into its ModelChangedForSubscription.
 */
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.CascadeEvent
{
	public partial class CascadeEventItemComponent
	{
		/// <summary>
		/// The manager's changes and newly found references fill again.
		/// </summary>
		private void CtorPartial()
		{
			fillStateHelper = new FillStateHelper(false, true, false, FillState, OnStartState, OnCleanState);
			timerReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			scoreReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			targetScoreReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			currentStageRewardReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			sequenceRewardReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
		}

		private void OnStartState()
		{
			// Runs as the helper's start callback, so the manager's Instance is read when the
			// state starts, not in CtorPartial; the subscription is kept in managerSubscription.
			CascadeEventManager.Instance.Changed.Subscribe(ref managerSubscription, null, fillStateHelper.ModelChangedForSubscription);
		}
	}
}
