/*
 * Supplies an entities list built from one list of collectable cards, with filtering and ordering
 * set from serialized settings. EnumerateEntities pulls the manager's owned items for ListId,
 * which arrive already sorted by Id, keeps those that pass Filter, and reverses them for Desc.
 * Changed is the manager's own event, so consumers rebuild the list whenever the manager rebuilds
 * its caches or notifies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.InGameCollectableCards
{
	[TangerineTooltip("Настраиваемый провайдер списка InGameCollectableCards.\n\nList provider of the InGameCollectableCards.")]
	public class InGameCollectableCardsListProvider : IEntitiesListProvider
	{
		/// <summary>
		/// All keeps every item except Unavailable ones. Owned and Opened each keep only items in
		/// that exact state.
		/// </summary>
		public enum FilterType
		{
			All,
			Owned,
			Opened,
		}

		/// <summary>
		/// Asc keeps the manager's ordinal Id order. Desc reverses it, so ids "a", "b", "c" come
		/// out as "c", "b", "a".
		/// </summary>
		public enum OrderType
		{
			Asc,
			Desc,
		}

		private string listId;
		private FilterType filter;
		private OrderType order;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Id списка InGameCollectableCards, который нужно отобразить.\n\nId of the list of InGameCollectableCards to display.")]
		public string ListId
		{
			[Obsolete("Yuzu Only")]
			set => listId = value;
			get => listId;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Тип ItGameCollectable карт, кторые нужно отобразить.\n\nType of the InGameCollectable cards to display")]
		public FilterType Filter
		{
			[Obsolete("Yuzu Only")]
			set => filter = value;
			get => filter;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Порядок отображения карт. Asc - прямой, Desc - обратный.\n\nOrder of the InGameCollectable cards.")]
		public OrderType Order
		{
			[Obsolete("Yuzu Only")]
			set => order = value;
			get => order;
		}

		SubscriptionHelper IEntitiesListProvider.Changed => InGameCollectableCardsManager.Instance.Changed;

		IEnumerable<IListEntity> IEntitiesListProvider.EnumerateEntities()
		{
			// With no ListId the result is an empty list, not null.
			if (ListId == null) { return new List<IListEntity>(); }
			var ownedInGameCollectableCards = InGameCollectableCardsManager.Instance.EnumerateSortedOwnedInGameCollectableCardItemsByListId(ListId);
			var enumeration = ownedInGameCollectableCards.Where(item =>
			{
				switch (Filter)
				{
					case FilterType.Owned: return item.State == InGameCollectableCardsManager.ItemState.Owned;
					case FilterType.Opened: return item.State == InGameCollectableCardsManager.ItemState.Opened;
					default: return item.State != InGameCollectableCardsManager.ItemState.Unavailable;
				}
			});
			// Reverse buffers the whole filtered sequence before it yields anything. Asc stays
			// lazy.
			if (Order == OrderType.Desc) { return enumeration.Reverse(); }
			return enumeration;
		}
	}
}
