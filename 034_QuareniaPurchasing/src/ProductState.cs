namespace Quarenia.Purchasing
{
    /// <summary>
    /// Description of the state of the product
    /// </summary>
    public enum ProductState
    {
        /// <summary>
        /// Initialization
        /// </summary>
        Initializing,

        /// <summary>
        /// No purchase has been made
        /// </summary>
        Available,

        /// <summary>
        /// Product is unavailable
        /// </summary>
        Unavailable,

        /// <summary>
        /// Waiting to finish purchasing
        /// </summary>
        Purchasing,
        
        /// <summary>
        /// Waiting to consume purchase
        /// </summary>
        Purchased,

        /// <summary>
        /// In process of consuming purchase
        /// </summary>
        Consuming,

        /// <summary>
        /// An error occurred
        /// </summary>
        Error
    }

    /// <summary>
    /// The state of the current purchase.
    /// </summary>
    public enum PurchaseState
    {
        /// <summary>
        /// Values are produced by casting the plugin's purchase state numerically, so the order
        /// must line up with it.
        /// </summary>
        Purchased,

        Canceled,

        Refunded,

        Purchasing,

        Failed,

        Restored,

        Deferred,

        FreeTrial,

        PaymentPending,

        Unknown
    }

    /// <summary>
    /// Consumption state of the current purchase.
    /// </summary>
    public enum ConsumptionState
    {
        /// <summary>
        /// Numbered so the numeric cast from the plugin's consumption state lands on the matching
        /// value.
        /// </summary>
        NoYetConsumed = 0,

        Consumed = 1
    }
}
