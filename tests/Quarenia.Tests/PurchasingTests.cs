/*
 * Seeds the billing plugin with an owned, unconsumed purchase before the purchasing module starts.
 * It registers the network module under its tag and then initializes purchasing. The tests run
 * against process-wide singletons and poll with Until, because product states change
 * asynchronously. One test drives a purchase that ends in a user-cancelled error. The other sees
 * the seeded purchase restored, consumes it, and checks that the store no longer holds it.
 */
using System;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Quarenia.Common.Initializer;
using Quarenia.Network;
using Quarenia.Purchasing;
using Xunit;

// The managers under test are process-wide singletons started through one shared initializer.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quarenia.Tests
{
	public class PurchasingTests
	{
		static PurchasingTests()
		{
			// An unconsumed purchase the store already holds when the game starts.
			InAppBillingImplementation.AddOwnedPurchaseForTest(new InAppBillingPurchase { Id = "order1", ProductId = "restored", PurchaseToken = "token1" });
			// The network module is registered under its tag before Purchasing is initialized.
			QuareniaInitializer.Instance.RegisterModule(NetworkManager.QuareniaInitializerTag, () => NetworkManager.Initialize(new NetworkEnvironment(), new CommonNetworkConnectionChecker(), new SimpleRuntimeCacheStrategy()));
			QuareniaInitializer.Instance.Purchasing(new InAppPurchasingPluginImplementation());
		}

		/// <summary>
		/// Polls up to 100 times, 50 ms apart (about five seconds), then asserts the condition once
		/// more, so a timeout fails the test.
		/// </summary>
		internal static async Task Until(Func<bool> condition)
		{
			for (var i = 0; i < 100 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition());
		}

		[Fact]
		public async Task PurchaseIsNeverPaid()
		{
			Assert.True(PurchaseManager.Instance.IsAvailable);
			var product = PurchaseManager.Instance.GetProduct("coins");
			await Until(() => product.State == ProductState.Available);

			product.Purchase();

			// The purchase ends in Error, with no purchase info and a UserCancelled billing error.
			await Until(() => product.State == ProductState.Error);
			Assert.Null(product.PurchaseInfo);
			Assert.Equal(PurchaseError.UserCancelled, Assert.IsType<InAppBillingPurchaseException>(product.Error).PurchaseError);
		}

		[Fact]
		public async Task OwnedPurchaseIsRestoredThenConsumed()
		{
			var product = PurchaseManager.Instance.GetProduct("restored");
			await Until(() => product.State == ProductState.Purchased);
			Assert.Equal("token1", product.PurchaseInfo.PurchaseToken);

			product.Consume();

			// After Consume the product is available again, and the store lists no in-app
			// purchases.
			await Until(() => product.State == ProductState.Available);
			Assert.Empty(await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase));
		}
	}
}
