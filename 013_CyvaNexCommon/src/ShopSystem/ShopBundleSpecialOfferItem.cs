/*
 * Records a bundle's special-offer history: last appearance, last disappearance (null when none),
 * watch and active flags, and an appearance count.
 */
using System;

namespace CyvaNex.Common.ShopSystem
{
	public class ShopBundleSpecialOfferItem
	{
		public readonly ShopBundleType Type;

		public readonly DateTimeOffset LastAppearanceDate;
		public readonly DateTimeOffset? LastDisappearanceDate;

		public readonly bool IsWatched;
		public readonly bool AsActiveMarked;

		/// <summary>
		/// The only field that stays writable after construction; all the others are readonly.
		/// </summary>
		public int AppearanceCount;

		public ShopBundleSpecialOfferItem(ShopBundleType type,
			DateTimeOffset lastAppearanceDate, DateTimeOffset? lastDisappearanceDate,
			bool isWatched, bool asActiveMarked, int appearenceCount)
		{
			Type = type;

			LastAppearanceDate = lastAppearanceDate;
			LastDisappearanceDate = lastDisappearanceDate;

			IsWatched = isWatched;
			AsActiveMarked = asActiveMarked;

			AppearanceCount = appearenceCount;
		}
	}
}
