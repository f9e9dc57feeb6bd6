/*
 * Backs products with the CrossInAppBilling plugin. Initialize connects to the store and fetches
 * existing purchases. Whenever NetworkManager reports the network available again, it re-fetches
 * those purchases and every product's info. GetProduct creates and caches products per id, and
 * each product loads its own info when constructed. Purchases for a product that is still
 * Initializing, or not yet requested, wait in the static unconsumedPurchases map until
 * UpdateProductInfo claims them; purchases for ready products go straight to HandlePurchaseInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quarenia.Network;
using Plugin.InAppBilling;

namespace Quarenia.Purchasing
{
    public class InAppPurchasingPluginImplementation : IPurchasingImplementation
    {
        /// <summary>
        /// Runs without being awaited. A null plugin result counts as no purchases, and any
        /// exception is swallowed, so callers never learn that a fetch failed.
        /// </summary>
        private async void GetAllPurchasesAsync()
        {
            try
            {
                var purchases = (await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase))?.Select(p => new PurchaseInfo(p)) ?? Enumerable.Empty<PurchaseInfo>();
                // The map is rebuilt from this fetch alone, which drops any entries not yet
                // claimed from earlier fetches.
                unconsumedPurchases.Clear();
                foreach (var purchase in purchases)
                {
                    // Products in Unavailable also take this branch. HandlePurchaseInfo then
                    // ignores the purchase unless the product is Available or Purchasing.
                    if (products.TryGetValue(purchase.ProductId, out var product) && product.State != ProductState.Initializing)
                    {
                        product.HandlePurchaseInfo(purchase);
                    }
                    else
                    {
                        // When several purchases share one product id, the last one seen is kept.
                        unconsumedPurchases[purchase.ProductId] = purchase;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <inheritdoc />
        public virtual async Task<PurchaseManager.InitializationResultType> Initialize()
        {
            // If the connection fails, no network handler is registered and no purchases are
            // fetched.
            if (!await CrossInAppBilling.Current.ConnectAsync(true)) return PurchaseManager.InitializationResultType.Failed;

            // Each call to Initialize adds another handler. Together with each product's own
            // handler, an Initializing product may get two info requests for one network change.
            NetworkManager.Instance.Changed += networkManager =>
            {
                if (!networkManager.NetworkAvailable) return;

                GetAllPurchasesAsync();
                foreach (var product in products.Values)
                {
                    product.UpdateProductInfo();
                }
            };

            // This call is not awaited, so Success is returned before existing purchases have been
            // delivered.
            GetAllPurchasesAsync();

            return PurchaseManager.InitializationResultType.Success;
        }

        /// <summary>
        /// Get product by product Id
        /// </summary>
        /// <returns>product</returns>
        /// <inheritdoc />
        public IProduct GetProduct(string productId)
        {
            // Only the first request for an id constructs the Product, which immediately starts
            // loading its info.
            if (!products.TryGetValue(productId, out var product))
            {
                product = new Product(productId);
                products[productId] = product;
            }

            return product;
        }

        private readonly Dictionary<string, Product> products = new Dictionary<string, Product>();
        /// <summary>
        /// Static, so all instances of this class share it.
        /// </summary>
        private static readonly Dictionary<string, PurchaseInfo> unconsumedPurchases = new Dictionary<string, PurchaseInfo>();

        private class Product : IProduct
        {
            public string Id { get; }

            private ProductState state;

            public ProductState State
            {
                get => state; private set
                {
                    if (state != value)
                    {
                        state = value;
                        Changed?.Invoke();
                    }
                }
            }

            public ProductInfo Info { get; private set; }
            public PurchaseInfo PurchaseInfo { get; set; }
            public Exception Error { get; private set; }

            /// <inheritdoc />
            public event Action Changed;

            public Product(string productId)
            {
                Id = productId;
                // Retries the info load on network return only while the product is still
                // Initializing, for example after its first request threw.
                NetworkManager.Instance.Changed += networkManager =>
                {
                    if (State == ProductState.Initializing && networkManager.NetworkAvailable)
                    {
                        UpdateProductInfo();
                    }
                };

                UpdateProductInfo();
            }

            /// <summary>
            /// Info is refreshed on every successful call, but the state only moves when the
            /// product is Initializing or Unavailable: a stashed purchase makes it Purchased,
            /// otherwise it becomes Available. An empty result makes it Unavailable from any state.
            /// An exception is only logged and leaves the state as it was, so an Initializing
            /// product waits for the next network change.
            /// </summary>
            internal async void UpdateProductInfo()
            {
                try
                {
                    var products = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.InAppPurchase, Id);
                    if (products.Any())
                    {
                        Info = new ProductInfo(products.First());
                        if (State == ProductState.Initializing ||
                            State == ProductState.Unavailable)
                        {
                            if (unconsumedPurchases.TryGetValue(Id, out var purchase))
                            {
                                // The purchase is removed before handling so it is not applied
                                // twice.
                                unconsumedPurchases.Remove(Id);
                                HandlePurchaseInfo(purchase, true);
                            }
                            else
                            {
                                State = ProductState.Available;
                            }
                        }
                    }
                    else
                    {
                        State = ProductState.Unavailable;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Faild to get product info for " + Id + ": " + e.Message);
                }
            }

            /// <summary>
            /// Normally purchases are accepted only in Available or Purchasing. forced skips that
            /// check and is used when a stashed purchase is claimed during initialization. The
            /// state becomes Purchased whatever State the PurchaseInfo itself carries.
            /// </summary>
            internal void HandlePurchaseInfo(PurchaseInfo purchaseInfo, bool forced = false)
            {
                if (forced || State == ProductState.Available || State == ProductState.Purchasing)
                {
                    this.PurchaseInfo = purchaseInfo;
                    this.State = ProductState.Purchased;
                }
            }

            /// <inheritdoc />
            public void Consume()
            {
                ConsumeError();
                if (State == ProductState.Purchased)
                {
                    State = ProductState.Consuming;
                    ConsumePurchaseAsync();
                }
            }

            private async void ConsumePurchaseAsync()
            {
                try
                {
                    // Uses the token of the stored PurchaseInfo; PurchaseInfo is not cleared after
                    // a successful consume.
                    await CrossInAppBilling.Current.ConsumePurchaseAsync(Id, PurchaseInfo.PurchaseToken);
                    State = ProductState.Available;
                }
                catch (Exception e)
                {
                    // NotOwned means the store holds no such purchase, so it is treated like a
                    // finished consume.
                    if (e is InAppBillingPurchaseException exception && exception.PurchaseError == PurchaseError.NotOwned)
                    {
                        State = ProductState.Available;
                        return;
                    }

                    Console.WriteLine("Failed to consume product " + Id + ": " + e.Message);
                    Error = e;
                    State = ProductState.Error;
                }
            }

            private async void PurchaseAsync()
            {
                try
                {
                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(Id, ItemType.InAppPurchase);
                    if (purchase != null)
                    {
                        // The product is Purchasing here, so HandlePurchaseInfo stores the
                        // purchase and sets Purchased.
                        HandlePurchaseInfo(new PurchaseInfo(purchase));
                    }
                    // The outcome depends only on whether PurchaseInfo is set at this point. If
                    // the purchase was null and no PurchaseInfo is stored, the state becomes Error
                    // without Error being set.
                    State = this.PurchaseInfo != null ? ProductState.Purchased : ProductState.Error;
                }
                catch (Exception e)
                {
                    Error = e;
                    State = ProductState.Error;
                }
            }

            /// <inheritdoc />
            public void Purchase()
            {
                // Clearing an error first lets a failed attempt be retried: with no completed
                // purchase, ConsumeError returns the product to Available.
                ConsumeError();
                if (State == ProductState.Available)
                {
                    State = ProductState.Purchasing;
                    PurchaseAsync();
                }
            }

            /// <inheritdoc />
            public void ConsumeError()
            {
                if (State != ProductState.Error)
                {
                    return;
                }

                Error = null;
                // A purchase the store reports as Purchased is kept so it can still be consumed;
                // otherwise it is dropped so the product can be bought again.
                if (this.PurchaseInfo != null && this.PurchaseInfo.State == PurchaseState.Purchased)
                {
                    State = ProductState.Purchased;
                }
                else
                {
                    this.PurchaseInfo = null;
                    State = ProductState.Available;
                }
            }
        }

        /// <summary>
        /// Accepts every purchase as verified and records the signed data and signature from the
        /// most recent call.
        /// </summary>
        class PurchaseValidation : IInAppBillingVerifyPurchase
        {
            public string Signature { get; private set; }

            public string SignedData { get; private set; }
            public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
            {
                this.SignedData = signedData;
                this.Signature = signature;
                return Task.FromResult(true);
            }
        }
    }
}
