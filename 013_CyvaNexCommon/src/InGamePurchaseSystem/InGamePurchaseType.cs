/*
 * Describes one in-game purchase as serialized data: its id, display texts, icon paths, reward
 * presenter fragment, availability and purchase conditions, reward type, a legacy purchase count
 * and an events consumer. All properties are serialized members with plain getters and setters and
 * no validation. The condition sets and the reward type start as fresh empty objects, so they are
 * non-null unless loaded data replaces them with null. The editor shows an instance by its Id
 * through GetIdForTangerine.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.InGamePurchaseSystem
{
	[TangerineToStringUsingMethod("GetIdForTangerine")]
	public class InGamePurchaseType : IInGamePurchaseType
	{
		private string id;
		private string name;
		private string description;
		private string iconNormalPath;
		private string iconDisabledPath;
		private string rewardPresenterFragmentPath;
		/// <summary>
		/// AvailableConditions and PurchaseConditions are separate sets, kept as two fields that
		/// are configured independently.
		/// </summary>
		private AvailabilityConditions availableConditions = new AvailabilityConditions();
		private AvailabilityConditions purchaseConditions = new AvailabilityConditions();
		private RewardType rewardType = new RewardType();
		private int legacyPurchaseCount;
		private IInGamePurchaseEvents eventsConsumer;


		[YuzuMember]
		public string Id
		{
			get => id;
			[Obsolete("Yuzu Only")]
			set => id = value;
		}

		[YuzuMember]
		public string Name
		{
			get => name;
			[Obsolete("Yuzu Only")]
			set => name = value;
		}

		[YuzuMember]
		public string Description
		{
			get => description;
			[Obsolete("Yuzu Only")]
			set => description = value;
		}

		[YuzuMember]
		public string IconNormalPath
		{
			get => iconNormalPath;
			[Obsolete("Yuzu Only")]
			set => iconNormalPath = value;
		}

		[YuzuMember]
		public string IconDisabledPath
		{
			get => iconDisabledPath;
			[Obsolete("Yuzu Only")]
			set => iconDisabledPath = value;
		}

		[YuzuMember]
		public string RewardPresenterFragmentPath
		{
			get => rewardPresenterFragmentPath;
			[System.Obsolete("Yuzu Only")]
			set => rewardPresenterFragmentPath = value;
		}

		[YuzuMember]
		public AvailabilityConditions AvailableConditions
		{
			get => availableConditions;
			[Obsolete("Yuzu Only")]
			set => availableConditions = value;
		}

		[YuzuMember]
		public AvailabilityConditions PurchaseConditions
		{
			get => purchaseConditions;
			[Obsolete("Yuzu Only")]
			set => purchaseConditions = value;
		}

		[YuzuMember]
		public RewardType RewardType
		{
			get => rewardType;
			[Obsolete("Yuzu Only")]
			set => rewardType = value;
		}

		[YuzuMember]
		public int LegacyPurchaseCount
		{
			get => legacyPurchaseCount;
			[Obsolete("Yuzu Only")]
			set => legacyPurchaseCount = value;
		}

		[YuzuMember]
		public IInGamePurchaseEvents EventsConsumer
		{
			get => eventsConsumer;
			[Obsolete("Yuzu Only")]
			set => eventsConsumer = value;
		}

		/// <summary>
		/// Called by name through the TangerineToStringUsingMethod attribute. A null source throws.
		/// </summary>
		[System.Obsolete("Tangerine Only")]
		public static string GetIdForTangerine(InGamePurchaseType source) => source.Id;
	}
}
