/*
 * Holds one bundle's current shop entry, keyed as a list entity by the bundle type's Id. The entry
 * is its type, state, error message and optional availability time. Code in the same assembly can
 * overwrite all four values through Resetup, which the constructor also uses.
 */
using System;
using Cyvinix.Core1.Common.EntitiesLists;

namespace CyvaNex.Common.ShopSystem
{
	public class ShopBundleItem : IListEntity
	{
		public ShopBundleType Type{ get; private set; }
		public ShopManager.ShopBundleState State{ get; private set; }
		public string ErrorMessage{ get; private set; }
		public TimeSpan? AvailabilityTime{ get; private set; }

		string IListEntity.EntityId => Type.Id;

		public ShopBundleItem(ShopBundleType type, ShopManager.ShopBundleState state, string errorMessage, TimeSpan? availabilityTime)
		{
			Resetup(type, state, errorMessage, availabilityTime);
		}

		internal void Resetup(ShopBundleType type, ShopManager.ShopBundleState state, string errorMessage, TimeSpan? availabilityTime)
		{
			Type = type;
			State = state;
			ErrorMessage = errorMessage;
			AvailabilityTime = availabilityTime;
		}

		IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
		{
			// Returns None for any other entity, whatever updatePreferred is.
			return IListEntity.AfterType.None;
		}
	}
}
