using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.GDPR
{
	public partial class GdprAcceptButtonComponent
	{
		/// <summary>
		/// Availability is filled again whenever the age input is found or its input finishes.
		/// </summary>
		void CtorPartial()
		{
			fillStateHelper = new FillStateHelper(false, true, false, FillStateInner);
			ageNodeReferenceHelper.Resetup(
				inputText => inputText.InputFinished += fillStateHelper.ModelChangedForSubscription,
				inputText => inputText.InputFinished -= fillStateHelper.ModelChangedForSubscription,
				fillStateHelper.ModelChangedForSubscription);
		}
	}
}
