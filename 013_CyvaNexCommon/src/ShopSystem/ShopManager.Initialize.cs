using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.InAppPurchase;
using Lime;

namespace CyvaNex.Common.ShopSystem
{
	public partial class ShopManager
	{
		/// <summary>
		/// Registers the configured bundles by id and store id, groups the special offers by their
		/// random group, and refills on any bundle, store or storage change. BundleTypesChanged
		/// tells the purchase system that the store ids are known.
		/// </summary>
		void Initialize(string shopBundlesPath)
		{
			Node.Load(shopBundlesPath, shopBundles);
			foreach (var type in shopBundles.Types)
			{
				bundleIdToTypeMap.Add(type.Id, type);
				storeIdToTypeMap.Add(type.StoreId, type);
				var subscription = new ValueHolderClass<ISubscription>();
				BundleChanged.Subscribe(ref subscription.Value, null, type.Id, OnBundleChanged);
				if (string.IsNullOrEmpty(type.RandomGroupId))
					continue;
				var group = specialBundleGroups.Find(g => g.GroupId == type.RandomGroupId);
				if (group == null)
					specialBundleGroups.Add(new RandomGroup(type.RandomGroupId, type.Id, subscription));
				else
					group.AddBundleId(type.RandomGroupId, type.Id, subscription);
			}
			BundleTypesChanged.Notify();
			InAppPurchaseManager.Instance.Changed.Subscribe(ref inAppPurchasesSubscription, null, fillStateHelper.ModelChangedForSubscription);
			AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref purchasesStorageSubscription, null, typeof(PurchasesStorage), OnPurchasesStorageChanged);
			AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref specialOfferStorageSubscription, null, typeof(SpecialOfferStorage), OnSpecialOfferStorageChanged);
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
			fillStateHelper.Start();
		}
	}
}
