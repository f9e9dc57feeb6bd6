/*
 * Simulates store purchasing without a real store. Products are created on demand and cached per
 * id, and each one moves through ProductState changes after random delays. A product starts in
 * Initializing, the default ProductState, and becomes Available after 0.1 to 1.1 seconds. From
 * there, Purchase and Consume drive it through Purchasing, then Purchased or Error, then
 * Consuming, and back to Available. Every state change raises Changed, so callers can only follow
 * progress through that event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Quarenia.Purchasing;

namespace Quarenia.Purchasing
{
    public class DummyPurchasingImplementation : IPurchasingImplementation
    {
        public Task<PurchaseManager.InitializationResultType> Initialize()
        {
            return Task.FromResult(PurchaseManager.InitializationResultType.Success);
        }

        /// <summary>
        /// Returns the cached product for this id. Only the first request creates the product,
        /// which starts its simulated info load; a null id makes the dictionary throw.
        /// </summary>
        public IProduct GetProduct(string productId)
        {
            if(!products.TryGetValue(productId, out DummyProduct p))
            {
                p = new DummyProduct(productId);
                products[productId] = p;
            }
            return p;
        }

        private Dictionary<string, DummyProduct> products = new Dictionary<string, DummyProduct>();
        class DummyProduct : IProduct
        {
            public string Id { get; }

            private ProductState state;
            public ProductState State
            {
                // Changed is raised only when the value actually differs, so assigning the same
                // state again stays silent.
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
            public PurchaseInfo PurchaseInfo { get; private set; }

            public Exception Error { get; private set; }

            /// <inheritdoc />
            public event Action Changed;

            System.Random random = new System.Random();
            public DummyProduct(string productId)
            {
                this.Id = productId;
                GetProductInfo();
            }

            private async void GetProductInfo()
            {
                // The delay is 0.1 plus a value in [0, 1), so between 0.1 and 1.1 seconds pass
                // before the product becomes Available.
                await Task.Delay(TimeSpan.FromSeconds(0.1 + random.NextDouble() * 1));
                this.Info = new ProductInfo { ProductId = Id, Description = "", MicrosPrice = 100000, LocalizedPrice = "0.1$", Name = "Test (" + Id + ")" };
                State = ProductState.Available;
            }

            /// <inheritdoc />
            public void Consume()
            {
                // Recovering from Error first lets a product whose purchase did complete go back
                // to Purchased and be consumed in the same call.
                ConsumeError();
                if (State == ProductState.Purchased)
                {
                    State = ProductState.Consuming;
                    ConsumePurchaseAsync();
                }
            }

            private async void ConsumePurchaseAsync()
            {
                // The simulated consume takes 0.1 to 2.1 seconds. PurchaseInfo is kept afterwards,
                // and the next Purchase replaces it.
                await Task.Delay(TimeSpan.FromSeconds(0.1 + random.NextDouble() * 2));
                State = ProductState.Available;
            }

            /// <inheritdoc />
            public void ConsumeError()
            {
                if (State != ProductState.Error)
                {
                    return;
                }

                Error = null;
                // A completed purchase survives the error; anything else is discarded so the
                // product can be bought again.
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

            /// <inheritdoc />
            public void Purchase()
            {
                ConsumeError();
                if (State == ProductState.Available)
                {
                    State = ProductState.Purchasing;
                    PurchaseAsync();
                }
            }

            private async void PurchaseAsync()
            {
                // PurchaseInfo is set before the delay, so it can be seen while the state is still
                // Purchasing.
                PurchaseInfo = new PurchaseInfo
                {
                    ProductId = Id,
                    Id = "Test " + Id,
                    PurchaseToken = this.random.Next().ToString(),
                    State = PurchaseState.Purchasing,
                    TransactionDateUtc = DateTimeOffset.UtcNow,
                };

                await Task.Delay(TimeSpan.FromSeconds(0.1 + random.NextDouble() * 2));
                // Next(10) returns 0 to 9, so only 3 to 9 pass: a 70% chance of reaching a store
                // result, and within that another 70% for Purchased, about 49% overall. A Failed
                // result leads to the Error state with Error left null.
                if (random.Next(10) > 2)
                {
                    PurchaseInfo.State = random.Next(10) > 2 ? PurchaseState.Purchased : PurchaseState.Failed;
                    State = PurchaseInfo.State == PurchaseState.Purchased ? ProductState.Purchased : ProductState.Error;
                }
                else
                {
                    // The other 30% stands for a thrown failure and carries an exception.
                    Error = new Exception("Purchase failed");
                    State = ProductState.Error;
                }
            }
        }
    }
}
