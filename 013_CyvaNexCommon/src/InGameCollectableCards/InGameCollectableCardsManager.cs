/*
 * Tracks which collectable card types the player owns and which of those have been opened.
 * FillStateInner rebuilds three caches from the environment's available types: a set, a map by id,
 * and per-list lists sorted by ordinal Id. It also removes stale opened ids from shared storage
 * and raises Changed. An item's state is worked out on each request: Unavailable if the type is
 * not in the owned cache, Opened if its id is in storage, and Owned otherwise. MarkAsOpened writes
 * to storage. Only one instance exists, created by Activate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Yuzu;

namespace CyvaNex.Common.InGameCollectableCards
{
	public partial class InGameCollectableCardsManager
	{
		public enum ItemState
		{
			Unavailable,
			Owned,
			Opened,
		}

		/// <summary>
		/// A value snapshot of one card type and its state when it was made. It does not update
		/// after MarkAsOpened, so callers must ask the manager for a fresh item.
		/// </summary>
		public class Item : IListEntity
		{
			public readonly InGameCollectableCardType Type;

			public readonly ItemState State;

			private readonly InGameCollectableCardsManager manager;

			/// <summary>
			/// The card type's Id is the entity id used by list consumers.
			/// </summary>
			string IListEntity.EntityId => Type.Id;

			internal Item(InGameCollectableCardsManager manager, InGameCollectableCardType type, ItemState state)
			{
				this.manager = manager;
				Type = type;
				State = state;
			}

			public void MarkAsOpened()
			{
				manager.MarkAsOpened(Type);
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred) { return default; }
		}

		/// <summary>
		/// Persisted part of shared storage. It holds the ids of cards that have been opened.
		/// </summary>
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public List<string> OpenedInGameCollectableCardIds = new List<string>();

			void IAsyncStorage2Member.OnChanged() { }

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				// MemberwiseClone copies the list reference only, so the list is copied again here
				// to keep the clone's edits apart from the original.
				var member = (Storage)MemberwiseClone();
				member.OpenedInGameCollectableCardIds = new List<string>(OpenedInGameCollectableCardIds);
				return member;
			}
		}

		public readonly SubscriptionHelper Changed;

		public static InGameCollectableCardsManager Instance { get; private set; }

		private readonly FillStateHelper cacheFillStateHelper;
		private readonly IInGameCollectableCardsManagerEnvironment environment;
		/// <summary>
		/// These three caches are filled together by FillStateInner and always describe the same
		/// set of available types.
		/// </summary>
		private readonly HashSet<InGameCollectableCardType> cachedOwnedCollectableCardTypes;
		private readonly Dictionary<string,InGameCollectableCardType> cachedOwnedCollectableCardTypeByTypeId;
		private readonly Dictionary<string,List<InGameCollectableCardType>> cachedSortedOwnedTypesByListId;

		private ISubscription storageSubscription;
		private ISubscription environmentSubscription;

		private InGameCollectableCardsManager(IInGameCollectableCardsManagerEnvironment environment)
		{
			cachedOwnedCollectableCardTypes = new HashSet<InGameCollectableCardType>();
			cachedOwnedCollectableCardTypeByTypeId = new Dictionary<string, InGameCollectableCardType>();
			cachedSortedOwnedTypesByListId = new Dictionary<string, List<InGameCollectableCardType>>();
			Changed = new BasicSubscriptionHelper("InGameCollectableCardsManager", 128);
			cacheFillStateHelper = new FillStateHelper(
				false,
				true,
				false,
				FillStateInner);

			this.environment = environment;
		}

		public IEnumerable<Item> EnumerateSortedOwnedInGameCollectableCardItemsByListId(string listId)
		{
			if (listId == null) { yield break; }
			// A list id that no available type lists yields nothing.
			if (cachedSortedOwnedTypesByListId.TryGetValue(listId, out var loc))
			{
				foreach (var inGameCollectableCardType in loc) { yield return GetItemInner(inGameCollectableCardType); }
			}
		}

		/// <summary>
		/// Returns null for a null or uncached id. A type found here is always cached, so the item
		/// is Owned or Opened, never Unavailable.
		/// </summary>
		public Item GetItem(string cardTypeId)
		{
			if (cardTypeId == null) { return null; }
			if (cachedOwnedCollectableCardTypeByTypeId.TryGetValue(cardTypeId, out var inGameCollectableCardType))
			{
				return GetItem(inGameCollectableCardType);
			}
			return null;
		}

		/// <summary>
		/// Unlike the string overload, an unknown type still returns an item, marked Unavailable.
		/// </summary>
		public Item GetItem(InGameCollectableCardType inGameCollectableCardType)
		{
			if (!cachedOwnedCollectableCardTypes.Contains(inGameCollectableCardType))
			{
				return new Item(this, inGameCollectableCardType, ItemState.Unavailable);
			}

			return GetItemInner(inGameCollectableCardType);
		}

		private Item GetItemInner(InGameCollectableCardType inGameCollectableCardType)
		{
			// Opened means the type id is in the persisted opened list. Otherwise an owned type
			// counts as Owned.
			return new Item(this, inGameCollectableCardType,
				AsyncStorage2<SharedStorage>.Instance.Get<Storage>().OpenedInGameCollectableCardIds.Contains(inGameCollectableCardType.Id)
					? ItemState.Opened
					: ItemState.Owned);
		}
		
		private void MarkAsOpened(InGameCollectableCardType type)
		{
			var item = GetItemInner(type);
			// Only an Owned card is recorded, so an already Opened card is never added to storage
			// twice.
			if (item.State != ItemState.Owned) { return; }

			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => { storage.OpenedInGameCollectableCardIds.Add(type.Id); }, true);
		}

		private void FillStateInner(bool animated)
		{
			cachedOwnedCollectableCardTypes.Clear();
			cachedOwnedCollectableCardTypeByTypeId.Clear();
			cachedSortedOwnedTypesByListId.Clear();
			foreach (var inGameCollectableCardType in environment.GetAvailableInGameCollectableCardTypes())
			{
				// Add throws if two available types share an Id.
				cachedOwnedCollectableCardTypeByTypeId.Add(inGameCollectableCardType.Id, inGameCollectableCardType);
				cachedOwnedCollectableCardTypes.Add(inGameCollectableCardType);
				foreach (var listId in inGameCollectableCardType.ListIds)
				{
					if (cachedSortedOwnedTypesByListId.TryGetValue(listId, out var list))
					{ list.Add(inGameCollectableCardType); }
					else { cachedSortedOwnedTypesByListId.Add(listId, new List<InGameCollectableCardType> { inGameCollectableCardType }); }
				}
			}

			foreach (var list in cachedSortedOwnedTypesByListId.Values)
			{
				// Ordinal comparison gives a fixed order independent of culture. For example, "B"
				// sorts before "a".
				list.Sort(((lhs, rhs) => string.Compare(lhs.Id, rhs.Id, StringComparison.Ordinal)));
			}

			// First every opened id that is still available is dropped from the set, which leaves
			// only stale ids. With opened {a, b, x} and available {a, b}, only x is then removed
			// from storage.
			var openedIdsSet = new HashSet<string>(AsyncStorage2<SharedStorage>.Instance.Get<Storage>().OpenedInGameCollectableCardIds);
			var thingTypesIdsSet = new HashSet<string>(cachedOwnedCollectableCardTypeByTypeId.Values.Select(thingType => thingType.Id));
			openedIdsSet.RemoveWhere(thingTypesIdsSet.Contains);
			if (openedIdsSet.Count > 0)
			{
				AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => { storage.OpenedInGameCollectableCardIds.RemoveAll(openedIdsSet.Contains); }, true);
			}

			// Notifies after the caches and storage are consistent, so subscribers read the
			// rebuilt state.
			Changed.Notify();
		}

		public static void Activate(
			IInGameCollectableCardsManagerEnvironment environment)
		{
			// A second activation throws, and the first instance stays in place.
			if (Instance != null) { throw new InvalidOperationException("InGameCollectableCardsManager already activated"); }

			// Instance is assigned before Initialize runs.
			Instance = new InGameCollectableCardsManager(environment);
			Instance.Initialize();
		}
		
		/// <summary>
		/// Any model change only passes through to the fill-state helper. The changed type is not
		/// examined.
		/// </summary>
		private void OnModelChanged(Type changedType)
		{
			cacheFillStateHelper.ModelChangedForSubscription();
		}
	}
}
