// Stand-in for the app store's billing: nothing is ever paid; an owned purchase exists only when a test adds one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
	public static partial class CrossInAppBilling
	{
		public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
	}

	public partial class InAppBillingImplementation
	{
		private readonly List<InAppBillingPurchase> ownedPurchases = new List<InAppBillingPurchase>();

		/// <summary>
		/// For tests only: makes the store report the purchase as owned and not yet consumed.
		/// </summary>
		public static void AddOwnedPurchaseForTest(InAppBillingPurchase purchase)
		{
			lock (CrossInAppBilling.Current.ownedPurchases)
				CrossInAppBilling.Current.ownedPurchases.Add(purchase);
		}

		/// <summary>
		/// Always reports a connection without reaching any store, whereas the real plugin connects
		/// to the platform's billing service and can report failure.
		/// </summary>
		public Task<bool> ConnectAsync(bool enablePendingPurchases) => Task.FromResult(true);

		/// <summary>
		/// Lists every asked product, with no price.
		/// </summary>
		public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
			Task.FromResult(productIds.Select(id => new InAppBillingProduct { ProductId = id, Name = id }));

		/// <summary>
		/// The item type is ignored, and only purchases added by AddOwnedPurchaseForTest are
		/// listed; the real plugin asks the store for purchases of that type.
		/// </summary>
		public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
		{
			lock (ownedPurchases)
				return Task.FromResult<IEnumerable<InAppBillingPurchase>>(ownedPurchases.ToList());
		}

		/// <summary>
		/// No payment can be made here: every purchase attempt ends as cancelled by the user.
		/// </summary>
		public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType) =>
			Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(PurchaseError.UserCancelled));

		/// <summary>
		/// Only the test list changes here: an entry goes away when both product id and token
		/// match, while the real plugin asks the store to consume it.
		/// </summary>
		public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken)
		{
			lock (ownedPurchases)
			{
				if (ownedPurchases.RemoveAll(p => p.ProductId == productId && p.PurchaseToken == purchaseToken) == 0)
					return Task.FromException<bool>(new InAppBillingPurchaseException(PurchaseError.NotOwned));
			}
			return Task.FromResult(true);
		}
	}

	public partial interface IInAppBillingVerifyPurchase
	{
		Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
	}

	public enum ItemType
	{
		InAppPurchase
	}

	public enum PurchaseError
	{
		NotOwned,
		UserCancelled
	}

	public partial class InAppBillingPurchaseException : Exception
	{
		public PurchaseError PurchaseError { get; }

		public InAppBillingPurchaseException(PurchaseError error) : base("Purchase error: " + error)
		{
			PurchaseError = error;
		}
	}

	public enum PurchaseState
	{
		Purchased
	}

	public enum ConsumptionState
	{
		NoYetConsumed
	}

	public partial class InAppBillingPurchase
	{
		public string Id { get; set; }
		public DateTime TransactionDateUtc { get; set; }
		public string ProductId { get; set; }
		public bool AutoRenewing { get; set; }
		public string PurchaseToken { get; set; }
		public PurchaseState State { get; set; }
		public ConsumptionState ConsumptionState { get; set; }
		public string OriginalJson { get; set; }
		public string Signature { get; set; }
	}

	public partial class InAppBillingProduct
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public string ProductId { get; set; }
		public string LocalizedPrice { get; set; }
		public string CurrencyCode { get; set; }
		public long MicrosPrice { get; set; }
		public string LocalizedIntroductoryPrice { get; set; }
		public long MicrosIntroductoryPrice { get; set; }
		public bool HasIntroductoryPrice { get; set; }
	}
}
