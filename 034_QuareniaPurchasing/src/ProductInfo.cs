using Plugin.InAppBilling;

namespace Quarenia.Purchasing
{
    /// <summary>
    /// The module's own copy of a plugin product listing.
    /// </summary>
    public class ProductInfo
    {
        public ProductInfo()
        {
        }

        /// <summary>
        /// Each field is copied one to one from the plugin product.
        /// </summary>
        public ProductInfo(InAppBillingProduct product)
        {
            this.Name = product.Name;
            this.Description = product.Description;
            this.ProductId = product.ProductId;
            this.LocalizedPrice = product.LocalizedPrice;
            this.CurrencyCode = product.CurrencyCode;
            // Micros are millionths of a currency unit: 100000 is 0.10.
            this.MicrosPrice = product.MicrosPrice;
            this.LocalizedIntroductoryPrice = product.LocalizedIntroductoryPrice;
            this.MicrosIntroductoryPrice = product.MicrosIntroductoryPrice;
            // HasIntroductoryPrice has no setter, so only this constructor can set it. The
            // parameterless constructor leaves it false.
            this.HasIntroductoryPrice = product.HasIntroductoryPrice;
        }

        /// <summary>
        /// Name of the item
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description of the item
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Id of the product
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// Localized price of the item
        /// </summary>
        public string LocalizedPrice { get; set; }

       /// <summary>
       /// Get the currency code of the current locale
       /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Return value in micros.
        /// This is to avoid floating point errors.
        /// </summary>
        public long MicrosPrice { get; set; }

        /// <summary>
        /// Get the localized price of the current locale
        /// </summary>
        public string LocalizedIntroductoryPrice { get; set; }

        /// <summary>
        /// Get the introductory price in micros
        /// </summary>
        public long MicrosIntroductoryPrice { get; set; }

        /// <summary>
        /// Indicates if the product has an introductory price
        /// </summary>
        public bool HasIntroductoryPrice { get; }
    }
}
