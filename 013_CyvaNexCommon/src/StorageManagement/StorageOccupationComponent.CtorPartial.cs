/*
 * Creates the fill helper with OnFillStateInner as its only callback, with no start or clean
 * hooks.
 */
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.StorageManagement
{
    public partial class StorageOccupationComponent
    {
        private void CtorPartial()
        {
            fillStateHelper = new FillStateHelper(OnFillStateInner);
        }
    }
}
