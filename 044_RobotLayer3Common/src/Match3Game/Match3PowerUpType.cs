/*
 * Describes one power-up kind as a purchasable type, filled from settings data by the Yuzu
 * serializer, whose setters are meant only for that serializer.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.InGamePurchaseSystem;
using System;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3PowerUpType : IInGamePurchaseType
	{
		/// <summary>
		/// Used as a dictionary key by Match3PowerUpTypesManager, so it must be unique and non-null
		/// across the loaded list.
		/// </summary>
		[YuzuMember]
		public string Id { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public string Name { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public string IconNormalPath { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public string IconDisabledPath { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public string RewardPresenterFragmentPath { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public AvailabilityConditions PurchaseConditions { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public int LegacyPurchaseCount { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public string Description { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public int StartCount { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Optional; only types with a value are indexed for GetPowerUpTypeByLegacy, and two types
		/// sharing a value make activation throw.
		/// </summary>
		[YuzuMember]
		public Match3.Game.PowerUpType? LegacyType { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public AvailabilityConditions AvailableConditions { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public AvailabilityConditions IsFreeConditions { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public RewardType RewardType { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public IInGamePurchaseEvents EventsConsumer { get; [Obsolete("Yuzu Only")] set; }
	}
}
