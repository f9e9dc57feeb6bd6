/*
 * Builds a simulated in-app purchase item. It stores the item's id, its valueness and the owning
 * manager, then gives its state to a StateHelper that begins in Loading and reports through two
 * callbacks.
 */
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.InAppPurchase
{
    public partial class InAppPurchaseManager
    {
        private partial class DummyInnerItem
        {
            /// <summary>
            /// Starts in Loading; Activate ends the simulated loading.
            /// </summary>
            public DummyInnerItem(string id, int valueness, InAppPurchaseManager manager)
            {
                Id = id;
                this.valueness = valueness;
                this.manager = manager;

                stateHelper = new StateHelper<ItemState, StateFlag>(ItemState.Loading, ProcessStateInner, OnStateChangedInner);
            }
        }
    }
}
