/*
 * Supplies the bundles of the shop list named by ShopListId to an entity list, skipping bundles
 * whose state is Unavailable, Disabled or the enum default. Its Changed helper subscribes, through
 * OnSubscribe, to every bundle id in the list and signals on any bundle change; its unsubscribe
 * callback releases each subscription and clears the list.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
	public class ShopListEntitiesListProvider : IEntitiesListProvider
	{
		SubscriptionHelper IEntitiesListProvider.Changed => changed;
		readonly SubscriptionHelper changed;

		[YuzuMember, TangerineStaticProperty]
		public string ShopListId { get; [Obsolete("Yuzu Only")] set; }

		private class SubscriptionShopItem
		{
			public readonly string Id;
			public ISubscription Subscription;

			public SubscriptionShopItem(string id)
			{
				Id = id;
			}
		}

		public ShopListEntitiesListProvider()
		{
			changed = new UniversalSubscriptionHelper<List<SubscriptionShopItem>>("ShopListEntitiesListProvider", 64, OnSubscribe, list =>
			{
				foreach (var subscriptionShopItem in list)
					subscriptionShopItem.Subscription.Unsubscribe();
				list.Clear();
			}, null);
		}

		void OnSubscribe(out List<SubscriptionShopItem> byListBundleSubscriptionItems, Action changed)
		{
			// Callbacks raised while the loop is still subscribing are ignored; a single changed()
			// follows once every id is subscribed.
			var finished = false;
			byListBundleSubscriptionItems = new List<SubscriptionShopItem>();
			foreach (var shopItemId in ShopManager.Instance.EnumerateShopBundleIdsByListId(ShopListId))
			{
				var sbsi = new SubscriptionShopItem(shopItemId);
				byListBundleSubscriptionItems.Add(sbsi);
				ShopManager.Instance.BundleChanged.Subscribe(ref sbsi.Subscription, shopItemId,
					_ =>
					{
						if (!finished)
							return;
						changed();
					});
			}

			finished = true;
			changed();
		}

		IEnumerable<IListEntity> IEntitiesListProvider.EnumerateEntities()
		{
			var entitiesList = new List<IListEntity>();
			foreach (var shopItemId in ShopManager.Instance.EnumerateShopBundleIdsByListId(ShopListId))
			{
				var bundleItem = ShopManager.Instance.GetBundleItem(shopItemId);
				// The default enum value is excluded along with Unavailable and Disabled.
				if (bundleItem.State != ShopManager.ShopBundleState.Unavailable &&
				    bundleItem.State != default(ShopManager.ShopBundleState) &&
				    bundleItem.State != ShopManager.ShopBundleState.Disabled)
					entitiesList.Add(bundleItem);
			}

			return entitiesList;
		}
	}
}
