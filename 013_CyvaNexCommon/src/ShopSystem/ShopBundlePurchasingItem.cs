/*
 * Pairs a bundle type with its purchase dates; the list passed in is stored as given, not copied.
 */
using System;
using System.Collections.Generic;

namespace CyvaNex.Common.ShopSystem
{
	public class ShopBundlePurchasingItem
	{
		public readonly ShopBundleType Type;
		public readonly List<DateTimeOffset> PurchaseDates;

		public ShopBundlePurchasingItem(ShopBundleType type, List<DateTimeOffset> purchaseDates)
		{
			Type = type;
			PurchaseDates = purchaseDates;
		}
	}
}
