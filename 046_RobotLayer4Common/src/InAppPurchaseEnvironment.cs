/*
 * Supplies the in-app purchase system with its availability conditions, a change signal and the
 * list of purchasable types. The conditions are read from settings once, at construction. The
 * change helper merges the shop's bundle-type event with the safe event store-data event, so
 * listeners can query the known types again when either source changes.
 */
using CyvaNex.Common.InAppPurchase;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.SafeEventSystem;
using CyvaNex.Common.ShopSystem;

namespace Robot.Layer4.Common
{
    public class InAppPurchaseEnvironment : IInAppPurchaseEnvironment
    {
        public SubscriptionHelper KnownInAppPurchaseTypeIdsChanged { get; }
        public AvailabilityConditions InAppPurchaseAvailabilityConditions { get; }

        public InAppPurchaseEnvironment(SettingsProvider<Settings> settingsProvider)
        {
            InAppPurchaseAvailabilityConditions = settingsProvider.GetValue<AvailabilityConditions>(Settings.InAppPurchaseAvailabilityConditions);

            KnownInAppPurchaseTypeIdsChanged = new CompoundSubscriptionHelper(
                $"{nameof(InAppPurchaseEnvironment)}",
                ShopManager.BundleTypesChanged,
                SafeEventManager.StoreDataChanged );
        }

        /// <summary>
        /// This is a lazy iterator, so the Instance checks run each time the result is enumerated,
        /// not when the method is called. A manager created later is still picked up. Shop bundles
        /// come first, then at most one store-data entry.
        /// </summary>
        IEnumerable<(string TypeId, int MaxPurchaseCount)> IInAppPurchaseEnvironment.GetKnownInAppPurchaseTypes()
        {
            if ( ShopManager.Instance != null )
                foreach ( var storeBundleType in ShopManager.Instance.EnumerateShopBundleTypes() )
                    yield return ( storeBundleType.StoreId, storeBundleType.Valueness );

            if ( SafeEventManager.Instance != null )
            {
                var storeData = SafeEventManager.GetInAppStoreData();

                // The store-data tuple is dropped only when its id is null and its count is zero
                // at the same time.
                if ( storeData.Item1 != null || storeData.Item2 != 0 )
                    yield return storeData;
            }
        }

        public enum Settings
        {
            InAppPurchaseAvailabilityConditions
        }
    }
}
