/*
 * Joins in-app store items with shop bundle definitions. It turns each store item's state,
 * together with the bundle's availability conditions, into a bundle state. It records completed
 * purchases and special-offer appearance history in shared async storage. It hands purchase
 * results and unwatched special offers to the reward system. Activate creates the single instance,
 * and lookups by bundle id or store id go through two maps. FillState, which is fillStateHelper's
 * fill callback, rebuilds the cached offer list and the pending-reward flag that ConsumeReward
 * reads; the storage change handlers compare storage with their last snapshots and notify
 * subscribers with the changed bundle ids.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.Fragments;
using CyvaNex.Common.InAppPurchase;
using Cyvinix.Core1.Common.Time;
using Yuzu;
using System.Linq;
using System.Runtime.CompilerServices;
using Cyvinix.Core1.Common.Extensions;

namespace CyvaNex.Common.ShopSystem
{
	public partial class ShopManager : IRewardsProvider
	{
		/// <summary>
		/// FillState maps InAppPurchaseManager.StateType one to one onto these values, and any
		/// unknown value becomes Unavailable.
		/// </summary>
		public enum StateType { Unavailable, Initializing, Available }
		/// <summary>
		/// Most values mirror InAppPurchaseManager.ItemState. Unavailable is also used when the
		/// store has no item for the bundle or its availability conditions fail.
		/// </summary>
		public enum ShopBundleState { Loading, Unavailable, Disabled, Available, Purchasing, Purchased, Error, Canceled, Consuming }
		/// <summary>
		/// Called from SpecialOfferInfoRewardImpl.CreatePresenter with the bundle id and the stored
		/// IsInfoWatchedByPlayer flag, or false if the bundle has no stored record.
		/// </summary>
		public interface IEventsConsumer { void OnInfoPresenting(string bundleId, bool byPlayer); }
		/// <summary>
		/// Notified at the end of every FillState, after State and both caches have been rebuilt.
		/// </summary>
		public readonly SubscriptionHelper Changed;
		public readonly SubscriptionHelper<string> BundleChanged;
		/// <summary>
		/// Receives the ids of bundles whose purchase history hash changed or disappeared, as
		/// computed in OnPurchasesStorageChanged.
		/// </summary>
		public readonly SubscriptionHelper<string> BundlePurchasingChanged;
		/// <summary>
		/// Receives the ids of bundles whose stored special-offer record was added, changed or
		/// removed, as computed in OnSpecialOfferStorageChanged.
		/// </summary>
		public readonly SubscriptionHelper<string> BundleSpecialOfferChanged;
		public static ShopManager Instance { get; private set; }
		public StateType State { get; private set; }
		/// <summary>
		/// FillState handles each group as a unit. Every bundle id listed here must be in
		/// bundleIdToTypeMap, because FillState reads the map with the indexer, which throws for a
		/// missing key.
		/// </summary>
		readonly List<RandomGroup> specialBundleGroups = new List<RandomGroup>();
		readonly IEventsConsumer eventsConsumer;
		readonly int rewardSystemPriority;
		/// <summary>
		/// Cleared and refilled by each FillState with available offers that are not watched.
		/// ConsumeReward returns only the first entry, so the order of insertion matters.
		/// </summary>
		readonly List<ShopBundleType> cachedAppearedSpecialOfferTypes = new List<ShopBundleType>();
		readonly FillStateHelper fillStateHelper;
		readonly IShopManagerEnvironment environment;
		readonly SubscriptionHelper<string> innerBundleVisibilityChanged;
		readonly ShopBundles shopBundles = new ShopBundles();
		/// <summary>
		/// Maps a bundle id to its type; most public lookups return null when the id is missing
		/// from this map.
		/// </summary>
		readonly Dictionary<string, ShopBundleType> bundleIdToTypeMap = new Dictionary<string, ShopBundleType>();
		/// <summary>
		/// Maps a store product id to its bundle type, for turning store items back into bundles.
		/// </summary>
		readonly Dictionary<string, ShopBundleType> storeIdToTypeMap = new Dictionary<string, ShopBundleType>();
		/// <summary>
		/// The special-offer records seen by the last OnSpecialOfferStorageChanged; it is replaced
		/// by a fresh copy each time.
		/// </summary>
		Dictionary<string, StorageSpecialOfferBundleData> lastUpdatedSpecialOfferBundleData = new Dictionary<string, StorageSpecialOfferBundleData>();
		/// <summary>
		/// Holds a per-bundle hash of the purchase records from the last OnPurchasesStorageChanged,
		/// used to detect which bundles changed.
		/// </summary>
		Dictionary<string, int> lastUpdatedShopPurchases = new Dictionary<string, int>();
		ISubscription inAppPurchasesSubscription;
		ISubscription purchasesStorageSubscription;
		ISubscription specialOfferStorageSubscription;
		/// <summary>
		/// Set by FillState, and lets ConsumeReward skip scanning store items when nothing is ready
		/// to consume.
		/// </summary>
		bool cachedHasReward;

		/// <summary>
		/// The constructor is private, so the only way to create an instance is through Activate.
		/// </summary>
		ShopManager(IShopManagerEnvironment environment,
			IEventsConsumer eventsConsumer, int rewardSystemPriority)
		{
			this.environment = environment;
			this.eventsConsumer = eventsConsumer;
			this.rewardSystemPriority = rewardSystemPriority;
			Changed = new BasicSubscriptionHelper(nameof(Changed) + "@" + nameof(ShopManager));
			BundleSpecialOfferChanged = new BasicSubscriptionHelper<string>(nameof(BundleSpecialOfferChanged) + "@" + nameof(ShopManager), 200);
			BundlePurchasingChanged = new BasicSubscriptionHelper<string>(nameof(BundlePurchasingChanged) + "@" + nameof(ShopManager));
			innerBundleVisibilityChanged = new BasicSubscriptionHelper<string>(nameof(innerBundleVisibilityChanged) + "@" + nameof(ShopManager));
			// Merges three sources into one per-bundle-id stream: changes to the bundle's
			// availability conditions, changes to its store item, and
			// innerBundleVisibilityChanged. A bundle id that is not in the map gets no
			// subscription.
			BundleChanged = new CompoundSubscriptionHelper<string>(
				nameof(BundleChanged) + "@" + nameof(ShopManager),
				new UniversalSubscriptionHelper<string, IConditionsSubscription, object>("1@" + nameof(BundleChanged) + "@" + nameof(ShopManager),
					50,
					(out IConditionsSubscription result, string key, Action<string> changed) =>
					{
						// The subscription is cleared first, so an unknown key leaves null behind;
						// the unsubscribe lambda below accepts null.
						result = null;
						if (!bundleIdToTypeMap.TryGetValue(key, out var shop))
							return;
						shop.AvailabilityConditions.Subscribe(out result, () => changed(key));
					},
					(key, result) => result?.Unsubscribe(),
					null,
					(out object result, Action<IEnumerable<string>> changed) =>
					{
						// The whole-set hook creates no subscription and immediately invokes its
						// callback with null.
						result = null;
						changed(null);
					},
					null,
					null
				),
				new UniversalSubscriptionHelper<string, ISubscription, object>("2@" + nameof(BundleChanged) + "@" + nameof(ShopManager),
					50,
					(out ISubscription result, string key, Action<string> changed) =>
					{
						result = null;
						if (!bundleIdToTypeMap.TryGetValue(key, out var shop))
							return;
						// The store item is looked up by the bundle's StoreId, not by its bundle
						// id.
						InAppPurchaseManager.Instance.ItemChanged.Subscribe(ref result, null, shop.StoreId, changed);
					},
					(key, result) => result?.Unsubscribe(),
					null,
					(out object result, Action<IEnumerable<string>> changed) =>
					{
						result = null;
						changed(null);
					},
					null,
					null
				),
				innerBundleVisibilityChanged
			);
			// FillState is the callback that fillStateHelper invokes.
			fillStateHelper = new FillStateHelper(false, true, false, FillState);
		}

		public IEnumerable<ShopBundleType> EnumerateShopBundleTypes()
		{
			return shopBundles.Types;
		}

		public int GetShopFragmentLayer()
		{
			return environment.GetShopFragmentLayer();
		}

		/// <summary>
		/// Builds a fresh bundle item and starts a store purchase only when its state is Available.
		/// In every other state, or if the store item has vanished, the call does nothing.
		/// </summary>
		public void Purchase(ShopBundleType type)
		{
			var bundleItem = GetBundleItem(type);
			if (bundleItem.State == ShopBundleState.Available)
				InAppPurchaseManager.Instance.GetItem(bundleItem.Type.StoreId)?.Purchase();
		}

		/// <summary>
		/// Returns null for a null, empty or unknown store id instead of throwing.
		/// </summary>
		public ShopBundleItem GetBundleItemByStoreId(string storeId, ShopBundleItem reusableInstance = null)
		{
			if (string.IsNullOrEmpty(storeId))
				return null;
			if (!storeIdToTypeMap.TryGetValue(storeId, out var shop))
				return null;
			return GetBundleItem(shop, reusableInstance);
		}

		/// <summary>
		/// Returns null for a null, empty or unknown bundle id instead of throwing.
		/// </summary>
		public ShopBundleItem GetBundleItem(string bundleId, ShopBundleItem reusableInstance = null)
		{
			if (string.IsNullOrEmpty(bundleId))
				return null;
			if (!bundleIdToTypeMap.TryGetValue(bundleId, out var shop))
				return null;
			return GetBundleItem(shop, reusableInstance);
		}

		/// <summary>
		/// Checks in order: if the store has no item, the result is Unavailable with no time. If
		/// the availability conditions fail, the result is Unavailable with the time the conditions
		/// report. Otherwise the store item's state is mapped across. When a reusableInstance is
		/// given it is refilled with Resetup and returned, so no new object is allocated.
		/// </summary>
		public ShopBundleItem GetBundleItem(ShopBundleType type, ShopBundleItem reusableInstance = null)
		{
			var productItem = InAppPurchaseManager.Instance.GetItem(type.StoreId);
			if (productItem == null)
			{
				if (reusableInstance == null)
					return new ShopBundleItem(type, ShopBundleState.Unavailable, null, null);

				reusableInstance.Resetup(type, ShopBundleState.Unavailable, null, null);
				return reusableInstance;
			}
			TimeSpan? actualTime = null;
			// A bundle with no availability conditions counts as available, and actualTime stays
			// null.
			var isAvailableByConditions = type.AvailabilityConditions?.CheckImmediately(out actualTime) ?? true;
			if (!isAvailableByConditions)
			{
				if (reusableInstance == null)
					return new ShopBundleItem(type, ShopBundleState.Unavailable, null, actualTime);

				reusableInstance.Resetup(type, ShopBundleState.Unavailable, null, actualTime);
				return reusableInstance;
			}
			ShopBundleState state;
			switch (productItem.State)
			{
				case InAppPurchaseManager.ItemState.Loading:
					state = ShopBundleState.Loading;
					break;
				case InAppPurchaseManager.ItemState.Unavailable:
					state = ShopBundleState.Unavailable;
					break;
				case InAppPurchaseManager.ItemState.Disabled:
					state = ShopBundleState.Disabled;
					break;
				case InAppPurchaseManager.ItemState.Available:
					state = ShopBundleState.Available;
					break;
				case InAppPurchaseManager.ItemState.Purchasing:
					state = ShopBundleState.Purchasing;
					break;
				case InAppPurchaseManager.ItemState.Purchased:
					state = ShopBundleState.Purchased;
					break;
				case InAppPurchaseManager.ItemState.Error:
					state = ShopBundleState.Error;
					break;
				case InAppPurchaseManager.ItemState.Canceled:
					state = ShopBundleState.Canceled;
					break;
				case InAppPurchaseManager.ItemState.Consuming:
					state = ShopBundleState.Consuming;
					break;
				// Any item state this switch does not list falls back to Unavailable.
				default:
					state = ShopBundleState.Unavailable;
					break;
			}
			if (reusableInstance == null)
				return new ShopBundleItem(type, state, productItem.ErrorMessage, actualTime);
			reusableInstance.Resetup(type, state, productItem.ErrorMessage, actualTime);
			return reusableInstance;
		}

		public ShopBundlePurchasingItem GetBundlePurchasingItem(string bundleId)
		{
			if (string.IsNullOrEmpty(bundleId))
				return null;
			if (!bundleIdToTypeMap.TryGetValue(bundleId, out var shop))
				return null;
			return GetBundlePurchasingItem(shop);
		}

		/// <summary>
		/// Collects the dates of every stored purchase of this bundle and sorts them in ascending
		/// order. A bundle with no purchases gets an empty list, not null.
		/// </summary>
		public ShopBundlePurchasingItem GetBundlePurchasingItem(ShopBundleType type)
		{
			var purchases = AsyncStorage2<SharedStorage>.Instance.Get<PurchasesStorage>().ShopPurchases
				.Where(purchase => purchase.BundleId == type.Id).Select(purchase => purchase.Date).ToList();
			purchases.Sort();
			return new ShopBundlePurchasingItem(type, purchases);
		}

		public ShopBundleSpecialOfferItem GetBundleSpecialOfferItem(string bundleId)
		{
			if (string.IsNullOrEmpty(bundleId))
				return null;
			if (!bundleIdToTypeMap.TryGetValue(bundleId, out var shop))
				return null;
			return GetBundleSpecialOfferItem(shop);
		}

		public ShopBundleSpecialOfferItem GetBundleSpecialOfferItem(ShopBundleType type)
		{
			// A bundle with no stored record gets a default item: MinValue dates, not watched, not
			// active, and an appearance count of 0.
			if (AsyncStorage2<SharedStorage>.Instance.Get<SpecialOfferStorage>().SpecialOfferBundleDataRaw.TryGetValue(type.Id, out var data))
				return new ShopBundleSpecialOfferItem(type, data.LastAppearanceDate, data.LastDisappearanceDate, data.IsWatched, data.AsActiveMarked, data.AppearanceCount);
			return new ShopBundleSpecialOfferItem(type, DateTimeOffset.MinValue, DateTimeOffset.MinValue, false, false, 0);
		}

		/// <summary>
		/// Walks the stored records in dictionary order and skips ids with no known type. For each
		/// record the predicate gets that bundle's appearance date, its disappearance date, the
		/// appearance and disappearance dates of the last accepted record (null until one is
		/// accepted) and its active flag; the last record accepted wins. For example, a predicate
		/// that accepts when otherLastAppearance is null or Available is later than it yields the
		/// most recently appeared offer.
		/// </summary>
		public ShopBundleSpecialOfferItem GetLastBundleSpecialOfferItem(Func<(DateTimeOffset Available, DateTimeOffset? Dismissed, DateTimeOffset? otherLastAppearance, DateTimeOffset? Repeated, bool asActiveMarked), bool> predicate)
		{
			ShopBundleType lastBundleType = null;
			StorageSpecialOfferBundleData? lastBundleData = null;
			foreach (var (bundleId, bundleData) in AsyncStorage2<SharedStorage>.Instance.Get<SpecialOfferStorage>().SpecialOfferBundleDataRaw)
			{
				if (!bundleIdToTypeMap.TryGetValue(bundleId, out var bundleType))
					continue;
				if (!predicate.Invoke(
					(
						bundleData.LastAppearanceDate,
						bundleData.LastDisappearanceDate,
						lastBundleData?.LastAppearanceDate,
						lastBundleData?.LastDisappearanceDate,
						bundleData.AsActiveMarked
					)
				)) continue;
				
				lastBundleType = bundleType;
				lastBundleData = bundleData;
			}
			// Returns null when no stored record passes the predicate.
			if (lastBundleData == null)
				return null;
			return new ShopBundleSpecialOfferItem(
				lastBundleType,
				lastBundleData.Value.LastAppearanceDate,
				lastBundleData.Value.LastDisappearanceDate,
				lastBundleData.Value.IsWatched,
				lastBundleData.Value.AsActiveMarked,
				lastBundleData.Value.AppearanceCount
			);
		}

		/// <summary>
		/// Scans every known bundle type on each call, lazily. A null or empty list id yields
		/// nothing.
		/// </summary>
		public IEnumerable<string> EnumerateShopBundleIdsByListId(string shopListId)
		{
			if (string.IsNullOrEmpty(shopListId))
				yield break;
			foreach (var type in bundleIdToTypeMap.Values)
			{
				if (type.ListIds.Contains(shopListId))
					yield return type.Id;
			}
		}

		public static readonly SubscriptionHelper BundleTypesChanged = new BasicSubscriptionHelper(nameof(BundleTypesChanged) + "@" + nameof(ShopManager));
		/// <summary>
		/// Clears the watched flag and marks the info as seen by the player. On the next FillState
		/// the offer can go into cachedAppearedSpecialOfferTypes again.
		/// </summary>
		public void ShowSpecialOffer(string bundleId)
		{
			ResetSpecialOfferBundleWatched(bundleId);
		}

		/// <summary>
		/// Rebuilds State and the two reward caches, and records special-offer appearances and
		/// disappearances in storage as a side effect.
		/// </summary>
		void FillState(bool animated)
		{
			switch (InAppPurchaseManager.Instance.State)
			{
				case InAppPurchaseManager.StateType.Unavailable:
					State = StateType.Unavailable;
					break;
				case InAppPurchaseManager.StateType.Initializing:
					State = StateType.Initializing;
					break;
				case InAppPurchaseManager.StateType.Available:
					State = StateType.Available;
					break;
				default:
					State = StateType.Unavailable;
					break;
			}
			cachedAppearedSpecialOfferTypes.Clear();
			var bundleItems = new List<ShopBundleItem>();
			// For each group, the first pass drops Unavailable bundles and marks them disappeared.
			// One survivor is then picked at random and handled first, so it lands first in
			// cachedAppearedSpecialOfferTypes and is the offer ConsumeReward prefers.
			foreach (var group in specialBundleGroups)
			{
				bundleItems.Clear();
				if (group.Bundles == null || group.Bundles.Count < 1)
					continue;
				foreach (var (bundleId, _) in group.Bundles)
				{
					// Throws KeyNotFoundException if a group lists a bundle id that is not in the
					// map.
					var bundleType = bundleIdToTypeMap[bundleId];
					var bundleItem = GetBundleItem(bundleType);
					if (bundleItem.State == ShopBundleState.Unavailable)
					{
						OnSpecialOfferBundleDisappeared(bundleItem);
						continue;
					}
					bundleItems.Add(bundleItem);
				}
				// A group whose bundles are all unavailable adds nothing to the cache.
				if (bundleItems.Count < 1)
					continue;
				// The index is drawn between 0 and Count - 1.
				var randomIndex = Lime.Mathf.RandomInt(0, bundleItems.Count - 1);
				var selectedItem = bundleItems[randomIndex];
				HandleItemState(selectedItem);
				for (var j = 0; j < bundleItems.Count; j++)
				{
					if (j == randomIndex)
						continue;
					// The other survivors are fetched again through GetBundleItem rather than
					// reusing the items from the first pass.
					HandleItemState(GetBundleItem(bundleItems[j].Type));
				}
			}
			// True when some ready-to-consume store item maps to a bundle that is Purchased, in
			// Error or Canceled, the same states ConsumeReward turns into rewards. Store ids with
			// no bundle give null and do not count.
			cachedHasReward = InAppPurchaseManager.Instance.GetReadyToConsumeItems().Any(item =>
			{
				var getItemState = GetBundleItemByStoreId(item.Type.Id);
				switch (getItemState?.State)
				{
					case ShopBundleState.Purchased:
					case ShopBundleState.Error:
					case ShopBundleState.Canceled:
						return true;
					default:
						return false;
				}
			});
			// An available item is recorded as appeared, and it is queued for presentation only
			// while its stored record is not watched.
			void HandleItemState(ShopBundleItem item)
			{
				if (item.State == ShopBundleState.Unavailable)
				{
					OnSpecialOfferBundleDisappeared(item);
					return;
				}
				OnSpecialOfferBundleAppeared(item);
				var bundleSpecialOfferItem = GetBundleSpecialOfferItem(item.Type);
				if (bundleSpecialOfferItem != null && !bundleSpecialOfferItem.IsWatched)
					cachedAppearedSpecialOfferTypes.Add(item.Type);
			}
			Changed?.Notify();
		}

		/// <summary>
		/// Inside one storage change, it adds a purchase record stamped with the current time and
		/// then consumes the store item.
		/// </summary>
		void ApplyReward(ShopBundleType bundleType)
		{
			AsyncStorage2<SharedStorage>.Change<PurchasesStorage>((ref PurchasesStorage storage) =>
			{
				storage.ShopPurchases.Add(new StorageRawShopPurchase(bundleType.Id, TimeManager.Instance.Now));
				InAppPurchaseItemConsume(bundleType);
			});
		}
		/// <summary>
		/// Consumes the store item without adding a purchase record, so failed and canceled
		/// purchases leave no history.
		/// </summary>
		void ApplyError(ShopBundleType bundleType)
		{
			InAppPurchaseItemConsume(bundleType);
		}

		static void InAppPurchaseItemConsume(ShopBundleType rewardType)
		{
			InAppPurchaseManager.Instance.GetItem(rewardType.StoreId)?.Consume();
		}

		/// <summary>
		/// bundleData is a struct copy, so every change reaches storage only through the assignment
		/// back into the dictionary. There are three cases: an active record only has its end date
		/// kept in step, an inactive record is reactivated, and a missing record is created with a
		/// count of 1.
		/// </summary>
		void OnSpecialOfferBundleAppeared(ShopBundleItem item)
		{
			if (AsyncStorage2<SharedStorage>.Instance.Get<SpecialOfferStorage>().SpecialOfferBundleDataRaw.TryGetValue(item.Type.Id, out var bundleData))
			{
				if (bundleData.AsActiveMarked)
				{
					var now = TimeManager.Instance.Now;
					// An offer with no time limit should have no stored end date, so a leftover
					// one is cleared.
					if (!item.AvailabilityTime.HasValue && bundleData.LastDisappearanceDate.HasValue)
						AsyncStorage2<SharedStorage>.Change<SpecialOfferStorage>((ref SpecialOfferStorage storage) =>
						{
							bundleData.LastDisappearanceDate = null;
							storage.SpecialOfferBundleDataRaw[item.Type.Id] = bundleData;
						});
					else if (item.AvailabilityTime.HasValue)
					{
						var expectSeconds = item.AvailabilityTime.Value.TotalSeconds;
						// The end date is rewritten only when it differs from now plus the
						// remaining time. For example, with 3600 s left and a stored end of now +
						// 3600 s, nothing is written; if the conditions then report 1800 s, the
						// end becomes now + 1800 s.
						if (!bundleData.LastDisappearanceDate.HasValue || !expectSeconds.EqualsApproximate((bundleData.LastDisappearanceDate.Value - now).TotalSeconds))
							AsyncStorage2<SharedStorage>.Change<SpecialOfferStorage>((ref SpecialOfferStorage storage) =>
							{
								bundleData.LastDisappearanceDate = now.Add(item.AvailabilityTime.Value);
								storage.SpecialOfferBundleDataRaw[item.Type.Id] = bundleData;
							});
					}
				}
				else
					AsyncStorage2<SharedStorage>.Change<SpecialOfferStorage>((ref SpecialOfferStorage storage) =>
					{
						// Reactivating stamps a new appearance date, sets the end from the
						// remaining time (null if there is none) and increases AppearanceCount by
						// one.
						var now = TimeManager.Instance.Now;
						bundleData.AsActiveMarked = true;
						bundleData.LastAppearanceDate = now;
						bundleData.LastDisappearanceDate = item.AvailabilityTime.HasValue ? now.Add(item.AvailabilityTime.Value) : (DateTimeOffset?)null;
						bundleData.AppearanceCount++;
						storage.SpecialOfferBundleDataRaw[item.Type.Id] = bundleData;
					});
			}
			else
				AsyncStorage2<SharedStorage>.Change<SpecialOfferStorage>((ref SpecialOfferStorage storage) =>
				{
					var now = TimeManager.Instance.Now;
					storage.SpecialOfferBundleDataRaw[item.Type.Id] = new StorageSpecialOfferBundleData(
						now,
						item.AvailabilityTime.HasValue ? now.Add(item.AvailabilityTime.Value) : (DateTimeOffset?)null,
						asActiveMarked: true,
						isWatched: false,
						isInfoWatchedByPlayer: false,
						appearanceCount: 1
					);
				});
		}
		/// <summary>
		/// Acts only on an active record. It clears the active and watched flags and stamps the
		/// disappearance time. A bundle with no record is left alone.
		/// </summary>
		void OnSpecialOfferBundleDisappeared(ShopBundleItem item)
		{
			if (!AsyncStorage2<SharedStorage>.Instance.Get<SpecialOfferStorage>().SpecialOfferBundleDataRaw.TryGetValue(item.Type.Id, out var bundleData))
				return;
			if (bundleData.AsActiveMarked)
				AsyncStorage2<SharedStorage>.Change<SpecialOfferStorage>((ref SpecialOfferStorage storage) =>
				{
					bundleData.AsActiveMarked = false;
					bundleData.IsWatched = false;
					bundleData.IsInfoWatchedByPlayer = false;
					bundleData.LastDisappearanceDate = TimeManager.Instance.Now;
					storage.SpecialOfferBundleDataRaw[item.Type.Id] = bundleData;
				});
		}

		/// <summary>
		/// Only a watched record changes. The watched flag is cleared and IsInfoWatchedByPlayer is
		/// set.
		/// </summary>
		void ResetSpecialOfferBundleWatched(string bundleId)
		{
			if (!AsyncStorage2<SharedStorage>.Instance.Get<SpecialOfferStorage>().SpecialOfferBundleDataRaw.TryGetValue(bundleId, out var bundleData))
				return;
			if (bundleData.IsWatched)
				AsyncStorage2<SharedStorage>.Change<SpecialOfferStorage>((ref SpecialOfferStorage storage) =>
				{
					bundleData.IsWatched = false;
					bundleData.IsInfoWatchedByPlayer = true;
					storage.SpecialOfferBundleDataRaw[bundleId] = bundleData;
				});
		}

		/// <summary>
		/// Marks the offer watched so the next FillState leaves it out of the cache. If the bundle
		/// has no record yet, one is created with MinValue dates and a count of 0.
		/// </summary>
		void OnSpecialOfferBundleWatched(string bundleId)
		{
			if (AsyncStorage2<SharedStorage>.Instance.Get<SpecialOfferStorage>().SpecialOfferBundleDataRaw.TryGetValue(bundleId, out var bundleData))
			{
				if (!bundleData.IsWatched)
					AsyncStorage2<SharedStorage>.Change<SpecialOfferStorage>((ref SpecialOfferStorage storage) =>
					{
						bundleData.IsWatched = true;
						bundleData.IsInfoWatchedByPlayer = false;
						storage.SpecialOfferBundleDataRaw[bundleId] = bundleData;
					});
			}
			else
				AsyncStorage2<SharedStorage>.Change<SpecialOfferStorage>((ref SpecialOfferStorage storage) =>
				{
					storage.SpecialOfferBundleDataRaw[bundleId] = new StorageSpecialOfferBundleData(
						DateTimeOffset.MinValue,
						DateTimeOffset.MinValue,
						asActiveMarked: false,
						isWatched: true,
						isInfoWatchedByPlayer: false,
						appearanceCount: 0
					);
				});
		}

		/// <summary>
		/// The bundle id is ignored; any change to any bundle is passed to fillStateHelper as a
		/// model change.
		/// </summary>
		void OnBundleChanged(string bundleId)
		{
			fillStateHelper.ModelChanged(null, false);
		}

		/// <summary>
		/// Folds the purchase hashes of each bundle in storage order; two purchases with hashes h1
		/// and h2 give (h1 * 397) ^ h2. A bundle counts as changed when its hash is new or differs
		/// from the snapshot, or when it was in the old snapshot but now has no purchases.
		/// </summary>
		void OnPurchasesStorageChanged(Type memberType)
		{
			var purchaseHashes = new Dictionary<string, int>();
			foreach (var purchase in AsyncStorage2<SharedStorage>.Instance.Get<PurchasesStorage>().ShopPurchases)
			{
				purchaseHashes[purchase.BundleId] = purchaseHashes.TryGetValue(purchase.BundleId, out var hashCode)
					? (hashCode * 397) ^ purchase.CalculateHashCode()
					: purchase.CalculateHashCode();
			}
			var changedBundleIds = new List<string>();
			foreach (var (bundleId, hashCode) in purchaseHashes)
			{
				if (!lastUpdatedShopPurchases.TryGetValue(bundleId, out var lastHashCode) || lastHashCode != hashCode)
					changedBundleIds.Add(bundleId);
			}
			// Removing the ids still present leaves only the ids whose purchases are gone, and
			// these are reported as changed too.
			foreach (var bundleId in purchaseHashes.Keys)
				lastUpdatedShopPurchases.Remove(bundleId);
			changedBundleIds.AddRange(lastUpdatedShopPurchases.Keys);
			lastUpdatedShopPurchases = purchaseHashes;
			// Subscribers are notified inside a fillStateHelper transaction.
			using (fillStateHelper.BeginTransaction())
				BundlePurchasingChanged?.Notify(changedBundleIds);
		}

		void OnSpecialOfferStorageChanged(Type memberType)
		{
			var changedBundleIds = new List<string>();
			// The storage dictionary is copied so the snapshot does not alias the stored
			// dictionary.
			var specialOfferBundleData = new Dictionary<string, StorageSpecialOfferBundleData>(
				AsyncStorage2<SharedStorage>.Instance.Get<SpecialOfferStorage>().SpecialOfferBundleDataRaw);
			foreach (var (bundleId, bundleData) in specialOfferBundleData)
			{
				// A record is changed when it is new or when EqualsTo finds any of its six fields
				// differing.
				if (!lastUpdatedSpecialOfferBundleData.TryGetValue(bundleId, out var lastBundleData) || !lastBundleData.EqualsTo(bundleData))
					changedBundleIds.Add(bundleId);
			}
			foreach (var bundleId in specialOfferBundleData.Keys)
				lastUpdatedSpecialOfferBundleData.Remove(bundleId);
			changedBundleIds.AddRange(lastUpdatedSpecialOfferBundleData.Keys);
			lastUpdatedSpecialOfferBundleData = specialOfferBundleData;
			// The notification and ModelChangedForSubscription run inside one fillStateHelper
			// transaction.
			using (fillStateHelper.BeginTransaction())
			{
				BundleSpecialOfferChanged?.Notify(changedBundleIds);
				fillStateHelper.ModelChangedForSubscription();
			}
		}

		/// <summary>
		/// Reward consumers identified by this type receive only purchase results, never
		/// special-offer info.
		/// </summary>
		public class ShopPurchaseConsumerId : IRewardConsumerId { }

		/// <summary>
		/// The purchase branch runs only when cachedHasReward is set. It can be limited to one
		/// bundle by matching store ids, and it returns a reward for the first ready item that is
		/// Purchased, in Error or Canceled. Otherwise it may return the first cached unwatched
		/// offer, or null.
		/// </summary>
		Reward ConsumeReward(bool analyzePurchases, bool analyzeSpecialOffers, ShopBundleType type)
		{
			if (analyzePurchases && cachedHasReward)
			{
				foreach (var item in InAppPurchaseManager.Instance.GetReadyToConsumeItems())
				{
					if (type != null && type.StoreId != item.Type.Id)
						continue;
					var getItemState = GetBundleItemByStoreId(item.Type.Id);
					switch (getItemState?.State)
					{
						case ShopBundleState.Purchased:
							return new PurchaseRewardImpl(this, getItemState.Type);
						case ShopBundleState.Error:
							return new ErrorRewardImpl(this, getItemState.Type);
						case ShopBundleState.Canceled:
							return new CancelRewardImpl(this, getItemState.Type);
					}
				}
			}
			if (analyzeSpecialOffers)
			{
				// The loop returns on its first pass, so only the first cached offer type is ever
				// used.
				foreach (var offerType in cachedAppearedSpecialOfferTypes)
				{
					return new SpecialOfferInfoRewardImpl(this, GetBundleItem(offerType));
				}
			}
			return null;
		}

		/// <summary>
		/// ShopPurchaseConsumerId gets purchase results only, a null type gets purchase results or
		/// special offers, and any other type gets null.
		/// </summary>
		Reward IRewardsProvider.ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
		{
			if (rewardConsumerIdType == typeof(ShopPurchaseConsumerId))
				return ConsumeReward(true, false, null);
			if (rewardConsumerIdType == null)
				return ConsumeReward(true, true, null);
			return null;
		}
		
		/// <summary>
		/// Only while a special-offer info reward is active does it look for a purchase result, and
		/// only for that same bundle.
		/// </summary>
		Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward)
		{
			var specialOfeerRewardItem = activeReward as SpecialOfferInfoRewardImpl;
			if (specialOfeerRewardItem == null)
				return null;
			return ConsumeReward(true, false, specialOfeerRewardItem.ShopBundleItem.Type);
		}

		/// <summary>
		/// Carries the bundle's Reward payload; applying it records the purchase and consumes the
		/// store item.
		/// </summary>
		class PurchaseRewardImpl : Reward
		{
			readonly ShopManager manager;
			readonly ShopBundleType shopBundleType;

			public PurchaseRewardImpl(ShopManager manager, ShopBundleType shopBundleType)
				: base(shopBundleType.Reward)
			{
				this.manager = manager;
				this.shopBundleType = shopBundleType;
			}

			protected override void OnApplied()
			{
				manager.ApplyReward(shopBundleType);
			}

			/// <summary>
			/// Loads the fragment at the environment's purchase path, or builds an
			/// InteractivePhasedFragment on the purchase layer instead. It passes the bundle id to
			/// the fragment's ShopItemComponent if there is one.
			/// </summary>
			public override Fragment CreatePresenter()
			{
				var purchaseFragment = Instance.environment.GetPurchaseFragmentPath().LoadOrDefault<Fragment>(
					() => new InteractivePhasedFragment(Instance.environment.GetPurchaseFragmentLayer())
				);
				var shopItem = purchaseFragment?.Components.Get<ShopItemComponent>();
				if (shopItem != null)
					shopItem.ShopBundleId = shopBundleType.Id;
				return purchaseFragment;
			}
		}

		/// <summary>
		/// Carries no reward payload. Applying it consumes the canceled store item without
		/// recording a purchase.
		/// </summary>
		public class CancelRewardImpl : Reward
		{
			readonly ShopManager manager;
			readonly ShopBundleType shopBundleType;
			string errorMessage;

			public CancelRewardImpl(ShopManager manager, ShopBundleType shopBundleType)
				: base(null)
			{
				this.manager = manager;
				this.shopBundleType = shopBundleType;
			}

			protected override void OnApplied()
			{
				// The error message is read before ApplyError consumes the store item.
				errorMessage = ShopManager.Instance.GetBundleItem(shopBundleType).ErrorMessage;
				manager.ApplyError(shopBundleType);
			}

			public override Fragment CreatePresenter()
			{
				// Uses the environment's cancel fragment path and layer, the same way
				// PurchaseRewardImpl builds its presenter.
				var cancelFragment = Instance.environment.GetCancelFragmentPath().LoadOrDefault<Fragment>(
					() => new InteractivePhasedFragment(Instance.environment.GetCancelFragmentLayer())
				);
				var shopItem = cancelFragment?.Components.Get<ShopItemComponent>();
				if (shopItem != null)
					shopItem.ShopBundleId = shopBundleType.Id;
				return cancelFragment;
			}
		}

		/// <summary>
		/// Carries no reward payload; applying it consumes the failed store item and adds no
		/// purchase record.
		/// </summary>
		class ErrorRewardImpl : Reward
		{
			readonly ShopManager manager;
			readonly ShopBundleType shopBundleType;

			public ErrorRewardImpl(ShopManager manager, ShopBundleType shopBundleType)
				: base(null)
			{
				this.manager = manager;
				this.shopBundleType = shopBundleType;
			}

			protected override void OnApplied()
			{
				manager.ApplyError(shopBundleType);
			}

			public override Fragment CreatePresenter()
			{
				// Uses the environment's error fragment path and layer, the same way
				// PurchaseRewardImpl builds its presenter.
				var errorFragment = Instance.environment.GetErrorFragmentPath().LoadOrDefault<Fragment>(
					() => new InteractivePhasedFragment(Instance.environment.GetErrorFragmentLayer())
				);
				var shopItem = errorFragment?.Components.Get<ShopItemComponent>();
				if (shopItem != null)
					shopItem.ShopBundleId = shopBundleType.Id;
				return errorFragment;
			}
		}
		
		/// <summary>
		/// Applying it does nothing. Its side effects happen in CreatePresenter.
		/// </summary>
		class SpecialOfferInfoRewardImpl : Reward
		{
			readonly ShopManager manager;
			internal readonly ShopBundleItem ShopBundleItem;

			public SpecialOfferInfoRewardImpl(ShopManager manager, ShopBundleItem shopBundleItem)
				: base(null)
			{
				this.manager = manager;
				ShopBundleItem = shopBundleItem;
			}

			protected override void OnApplied()
			{
			}

			public override Fragment CreatePresenter()
			{
				// The events consumer is told first, while IsInfoWatchedByPlayer still holds its
				// old value; OnSpecialOfferBundleWatched then resets that flag to false.
				var specialOfferStorageExist = AsyncStorage2<SharedStorage>.Instance.Get<SpecialOfferStorage>().SpecialOfferBundleDataRaw
					.TryGetValue(ShopBundleItem.Type.Id, out var specialOfferStorage);
				manager.eventsConsumer.OnInfoPresenting(
					ShopBundleItem.Type.Id,
					specialOfferStorageExist ? specialOfferStorage.IsInfoWatchedByPlayer : false
				);
				manager.OnSpecialOfferBundleWatched(ShopBundleItem.Type.Id);
				var specialOfferFragment = Instance.environment.GetSpecialOfferFragmentPath().LoadOrDefault<Fragment>(
					() => new InteractivePhasedFragment(Instance.environment.GetSpecialOfferFragmentLayer())
				);
				var shopItem = specialOfferFragment?.Components.Get<ShopItemComponent>();
				if (shopItem != null)
					shopItem.ShopBundleId = ShopBundleItem.Type.Id;
				return specialOfferFragment;
			}
		}

		/// <summary>
		/// RandomGroup holds the bundles of one group id, each with a holder for a subscription.
		/// </summary>
		class RandomGroup
		{
			public readonly List<(string bundleId, ValueHolderClass<ISubscription> subscription)> Bundles;
			public readonly string GroupId;

			public RandomGroup(string groupId, string bundleId, ValueHolderClass<ISubscription> subscription)
			{
				GroupId = groupId;
				Bundles = new List<(string bundleId, ValueHolderClass<ISubscription> subscription)>
				{
					(bundleId, subscription)
				};
			}

			/// <summary>
			/// Throws Lime.Exception when the group id differs, so a group never mixes ids.
			/// </summary>
			public void AddBundleId(string groupId, string bundleId, ValueHolderClass<ISubscription> subscription)
			{
				if (GroupId != groupId)
					throw new Lime.Exception($"In RandomGroup {GroupId} != {groupId}");
				Bundles.Add((bundleId, subscription));
			}
		}

		/// <summary>
		/// Serialized through Yuzu. Being a struct, Clone returns a copy of itself.
		/// </summary>
		struct StorageRawShopPurchase
		{
			[YuzuMember]
			public string BundleId;
			[YuzuMember]
			public DateTimeOffset Date;

			public StorageRawShopPurchase(string bundleId, DateTimeOffset date)
			{
				BundleId = bundleId;
				Date = date;
			}

			public StorageRawShopPurchase Clone() => this;

			/// <summary>
			/// Combines the bundle id hash (0 for a null id) with the date hash using the same 397
			/// multiply and xor used in OnPurchasesStorageChanged.
			/// </summary>
			public int CalculateHashCode()
			{
				var hashCode = BundleId?.GetHashCode() ?? 0;
				hashCode = (hashCode * 397) ^ Date.GetHashCode();
				return hashCode;
			}
		}

		/// <summary>
		/// Stores the purchase history. Clone builds a new list so that changes to the copy do not
		/// touch the original list.
		/// </summary>
		class PurchasesStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public List<StorageRawShopPurchase> ShopPurchases = new List<StorageRawShopPurchase>();

			void IAsyncStorage2Member.OnChanged()
			{
			}
			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				var clone = (PurchasesStorage)MemberwiseClone();
				clone.ShopPurchases = new List<StorageRawShopPurchase>();
				foreach (var purchase in ShopPurchases)
					clone.ShopPurchases.Add(purchase.Clone());
				return clone;
			}
		}

		/// <summary>
		/// The per-bundle special-offer record. LastDisappearanceDate also holds the future end of
		/// an active time-limited offer.
		/// </summary>
		struct StorageSpecialOfferBundleData
		{
			[YuzuMember]
			public DateTimeOffset LastAppearanceDate;
			[YuzuMember]
			public DateTimeOffset? LastDisappearanceDate;
			[YuzuMember]
			public bool AsActiveMarked;
			[YuzuMember]
			public bool IsWatched;
			[YuzuMember]
			public bool IsInfoWatchedByPlayer;
			[YuzuMember]
			public int AppearanceCount;

			public StorageSpecialOfferBundleData(DateTimeOffset lastAppearanceDate, DateTimeOffset? lastDisappearanceDate, bool asActiveMarked, bool isWatched, bool isInfoWatchedByPlayer, int appearanceCount)
			{
				LastAppearanceDate = lastAppearanceDate;
				LastDisappearanceDate = lastDisappearanceDate;
				AsActiveMarked = asActiveMarked;
				IsWatched = isWatched;
				IsInfoWatchedByPlayer = isInfoWatchedByPlayer;
				AppearanceCount = appearanceCount;
			}

            public StorageSpecialOfferBundleData Clone() => this;

			/// <summary>
			/// Compares all six serialized fields; it is used to detect changed records.
			/// </summary>
			public bool EqualsTo(StorageSpecialOfferBundleData another)
			{
				return LastAppearanceDate == another.LastAppearanceDate
					&& LastDisappearanceDate == another.LastDisappearanceDate
					&& AsActiveMarked == another.AsActiveMarked
					&& IsInfoWatchedByPlayer == another.IsInfoWatchedByPlayer
					&& AppearanceCount == another.AppearanceCount
					&& IsWatched == another.IsWatched;
			}
		}

		/// <summary>
		/// Stores the special-offer records by bundle id. Clone copies them into a new dictionary
		/// so the copy and the original do not share it.
		/// </summary>
		class SpecialOfferStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public Dictionary<string, StorageSpecialOfferBundleData> SpecialOfferBundleDataRaw = new Dictionary<string, StorageSpecialOfferBundleData>();

			public void OnChanged()
			{
			}

			public IAsyncStorage2Member Clone()
			{
				var clone = (SpecialOfferStorage)MemberwiseClone();
				clone.SpecialOfferBundleDataRaw = new Dictionary<string, StorageSpecialOfferBundleData>();
				foreach (var pair in SpecialOfferBundleDataRaw)
					clone.SpecialOfferBundleDataRaw[pair.Key] = pair.Value.Clone();
				return clone;
			}
		}

		/// <summary>
		/// Throws if called twice. Instance is assigned before Initialize runs and stays set even
		/// if Initialize throws.
		/// </summary>
		public static void Activate(string shopBundlesPath,
			IShopManagerEnvironment environment,
			IEventsConsumer eventsConsumer,
			int rewardSystemPriority)
		{
			if (Instance != null)
				throw new InvalidOperationException($"{nameof(ShopManager)} already activated");
			Instance = new ShopManager(environment, eventsConsumer, rewardSystemPriority);
			Instance.Initialize(shopBundlesPath);
		}
	}
}
