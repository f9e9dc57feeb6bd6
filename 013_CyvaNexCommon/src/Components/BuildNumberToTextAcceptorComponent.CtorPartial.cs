using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.Components
{
    public partial class BuildNumberToTextAcceptorComponent
    {
        /// <summary>
        /// Acceptors found later are filled as they appear.
        /// </summary>
        private void CtorPartial()
        {
            fillStateHelper = new FillStateHelper(FillState);
            textAcceptorReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
        }
    }
}
