/*
 * Queues in-app purchase items and validates them on the server under the current save id.
 * Validate puts an item in readyItems and signals FillStateHelper. Its OnFillState callback moves
 * ready items into inProgressItems and starts one request per item. Authorization changes,
 * subscribed in OnStart, run the same callback again. Each item leaves inProgressItems once it
 * gets a result through OnResult.
 */
namespace Cyvinix.Solvelix.Common.InAppPurchase
{
    using Cyvinix.Core1.Common.Utils;
    using CyvaNex.Common.InAppPurchase;
    using Cyvinix.Solvelix.Common.Authorization;
    using Cyvinix.Solvelix.Common.Native;
    using Quarenia.Network;
    using Quarenia.Solvelix.Server.Requests.Iap;
    using System;
    using System.Collections.Generic;

    public class SolvelixInAppPurchaseValidation : InAppPurchaseManager.IValidator
    {
        private readonly List<InAppPurchaseManager.IValidatableItem> readyItems = new List<InAppPurchaseManager.IValidatableItem>();
        private readonly List<InAppPurchaseManager.IValidatableItem> inProgressItems = new List<InAppPurchaseManager.IValidatableItem>();
        private string inProgressItemsForSaveId;
        private readonly FillStateHelper fillStateHelper;
        private ISubscription authorizationSubscription;

        public SolvelixInAppPurchaseValidation()
        {
            this.fillStateHelper = new FillStateHelper(false, true, false, new FillStateHelper.OnFillState(this.OnFillState));
        }

        private void OnFillState(bool animated)
        {
            // Example: item A is sent while the save id is X, and the id then becomes Y. A returns
            // to readyItems here, and the loop below sends it again under Y.
            if (this.inProgressItemsForSaveId != SolvelixAuthorization.Instance.SaveId)
            {
                this.readyItems.AddRange(this.inProgressItems);
                this.inProgressItems.Clear();
            }
            this.inProgressItemsForSaveId = SolvelixAuthorization.Instance.SaveId;
            // With no save id, items stay in readyItems until an authorization change supplies
            // one.
            if (SolvelixAuthorization.Instance.SaveId == null)
                return;
            // Items are copied before the loop and readyItems is cleared after it. Each item is
            // then tracked only as in progress, and the loop never modifies the list it iterates.
            this.inProgressItems.AddRange(this.readyItems);
            foreach (InAppPurchaseManager.IValidatableItem readyItem in this.readyItems)
            {
                BaseValidateIapInfo validateIapInfo = NativeEnvironment.Instance.BuildValidateIapInfo(readyItem, this.inProgressItemsForSaveId);
                // A null info from the native environment means the item is accepted as valid at
                // once, with no server call.
                if (validateIapInfo == null)
                {
                    this.inProgressItems.Remove(readyItem);
                    readyItem.OnResult(true, null);
                }
                else
                {
                    // Validation requests are batched, not cached, and retried with exponential
                    // backoff from a five-second base.
                    NetworkManager.Instance.ExecuteRequest(new ValidateIapAction(validateIapInfo), ValidateIapAction.DefaultHandler, new RequestParams(BatchingType.Batch, CachingType.NoCache, () => SolvelixAuthorization.Instance.SaveId, ClearMethod.GCAfterComplete, RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(5.0), 2, -1))).Changed += networkRequest =>
                    {
                        // An unsuccessful completion leaves the item in inProgressItems, so it is
                        // re-sent only after a save-id change.
                        if (!networkRequest.IsCompeteSuccessful)
                            return;
                        this.inProgressItems.Remove(readyItem);
                        readyItem.OnResult(networkRequest.Response.IsValid, networkRequest.Response.Message);
                    };
                }
            }
            this.readyItems.Clear();
        }

        /// <summary>
        /// Every change of the save id sends the waiting items again.
        /// </summary>
        void InAppPurchaseManager.IValidator.OnStart()
        {
            SolvelixAuthorization.Instance.Changed.Subscribe(ref this.authorizationSubscription, null, this.fillStateHelper.ModelChangedForSubscription);
            this.fillStateHelper.Start();
        }

        void InAppPurchaseManager.IValidator.Validate(InAppPurchaseManager.IValidatableItem item)
        {
            this.readyItems.Add(item);
            // The helper is expected to call OnFillState, which sends the newly queued item.
            this.fillStateHelper.ModelChanged(null, false);
        }
    }
}
