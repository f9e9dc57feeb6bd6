/*
 * Describes one pre-level booster kind as a purchasable type, read from settings by the Yuzu
 * serializer; setters are meant only for that serializer.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.InGamePurchaseSystem;
using System;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3PrelevelBoosterType : IInGamePurchaseType
	{
		/// <summary>
		/// Used as the dictionary key in Match3PrelevelBoosterTypesManager, so it must be unique
		/// and non-null in the asset.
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
		public AvailabilityConditions PurchaseConditions { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public int LegacyPurchaseCount { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public string Description { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public int StartCount { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public Match3.Game.BoostersSpawnDescription BoostersSpawnDescription { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public AvailabilityConditions AvailableConditions { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public RewardType RewardType { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public string RewardPresenterFragmentPath { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public IInGamePurchaseEvents EventsConsumer { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public int SpawnPriority { get; [Obsolete("Yuzu Only")] set; }
	}
}
