using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.CloudSave
{
	public abstract partial class BaseSaveConflictResolveComponent<C>
	{
		/// <summary>
		/// The cloud save manager's changes refill the date; the resolve button gets the click
		/// handler while it is referenced.
		/// </summary>
		private void CtorPartial()
		{
			FillStateHelper = new FillStateHelper(false, true, false, FillState, StartState, CleanState);
			changeDateReferenceHelper.Resetup(null, null, FillStateHelper.ModelChangedForSubscription);
			resolveButtonReferenceHelper.Resetup(SubscribeWidget, UnsubscribeFromWidget, null);
		}

		private void StartState()
		{
			CloudSaveManager.Instance.Changed.Subscribe(ref subscription, null, FillStateHelper.ModelChangedForSubscription);
		}
	}
}
