/*
 * Plain model of one store purchase, filled from the plugin's InAppBillingPurchase or set by hand.
 * Equality and hashing both use the same six fields: Id, TransactionDateUtc, ProductId,
 * AutoRenewing, PurchaseToken and State. Two copies of one purchase therefore compare equal, and
 * PurchaseInfoComparer can key hash sets on that identity. ConsumptionState, Receipt and
 * ReceiptSignature play no part in equality.
 */
using System;
using System.Collections.Generic;
using Plugin.InAppBilling;

namespace Quarenia.Purchasing
{
    public class PurchaseInfo : IEquatable<PurchaseInfo>
    {
        public PurchaseInfo()
        {
        }

        public PurchaseInfo(InAppBillingPurchase purchase)
        {
            this.Id = purchase.Id;
            // The resulting offset follows the DateTime's Kind: zero for Utc, the local offset
            // otherwise.
            this.TransactionDateUtc = new DateTimeOffset(purchase.TransactionDateUtc);
            this.ProductId = purchase.ProductId;
            this.AutoRenewing = purchase.AutoRenewing;
            this.PurchaseToken = purchase.PurchaseToken;
            // Enum casts go by underlying number, so the mapping is correct only while the member
            // values of PurchaseState and ConsumptionState line up with the plugin's enums.
            this.State = (PurchaseState)purchase.State;
            this.ConsumptionState = (ConsumptionState)purchase.ConsumptionState;
            this.Receipt = purchase.OriginalJson;
            this.ReceiptSignature = purchase.Signature;
        }

        public string Id { get; set; }

        /// <summary>
        /// TransactionDateUtc of purchase.
        /// </summary>
        public DateTimeOffset TransactionDateUtc { get; set; }

        /// <summary>
        /// ProductId of purchase.
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// AutoRenewing flag.
        /// </summary>
        public bool AutoRenewing { get; set; }

        /// <summary>
        /// PurchaseToken.
        /// </summary>
        public string PurchaseToken { get; set; }

        public PurchaseState State { get; set; }

        public ConsumptionState ConsumptionState { get; set; }

        /// <summary>
        /// Original Json raw receipt data
        /// </summary>
        public object Receipt { get; set; }

        /// <summary>
        /// Obfuscated Signature of the purchase.
        /// </summary>
        public string ReceiptSignature { get; set; }

        #region Equitable members
        /// <summary>
        /// object.Equals settles null cases first: two nulls are equal, one null is not, and only
        /// then is the virtual Equals called.
        /// </summary>
        public static bool operator ==(PurchaseInfo left, PurchaseInfo right) { return object.Equals(left, right); }

        public static bool operator !=(PurchaseInfo left, PurchaseInfo right) { return !object.Equals(left, right); }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is PurchaseInfo other && Equals(other);
        }

        /// <inheritdoc />
        public bool Equals(PurchaseInfo other)
        {
            // DateTimeOffset equality compares the UTC instant, so the same moment recorded with
            // different offsets still matches.
            return Id == other.Id &&
                   TransactionDateUtc == other.TransactionDateUtc &&
                   ProductId == other.ProductId &&
                   AutoRenewing == other.AutoRenewing &&
                   PurchaseToken == other.PurchaseToken &&
                   State == other.State;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashes the same six fields as Equals through a value tuple, so equal objects always
            // get equal hash codes.
            return (Id, TransactionDateUtc, ProductId, AutoRenewing, PurchaseToken, State).GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // The token and receipt are left out of the text.
            return $"ProductId:{ProductId} | AutoRenewing:{AutoRenewing} | State:{State} | Id:{Id}";
        }
        #endregion
    }

    /// <summary>
    /// Compares the hash code of two in-app purchases.
    /// Used for storing in-app products in a HashSet.
    /// </summary>
    public class PurchaseInfoComparer : IEqualityComparer<PurchaseInfo>
    {
        /// <inheritdoc />
        public bool Equals(PurchaseInfo x, PurchaseInfo y)
        {
            // Delegates to PurchaseInfo's own equality, so sets use the same six-field identity.
            return x.Equals(y);
        }

        /// <inheritdoc />
        public int GetHashCode(PurchaseInfo x)
        {
            return x.GetHashCode();
        }
    }
}
