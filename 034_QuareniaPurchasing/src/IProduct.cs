/*
 * Contract for one purchasable product: it exposes state and data, starts a purchase or consume,
 * clears errors, and reports changes through Changed.
 */
using System;

namespace Quarenia.Purchasing
{
    public interface IProduct
    {
        string Id { get; }

        ProductState State { get; }
        
        ProductInfo Info { get; }
        
        PurchaseInfo PurchaseInfo { get; }

        Exception Error { get; }

        event Action Changed;


        void Purchase();

        void Consume();

        void ConsumeError();
    }
}
