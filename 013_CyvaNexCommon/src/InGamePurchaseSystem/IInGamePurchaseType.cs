/*
 * Describes an in-game purchase: id, display text, normal and disabled icon paths, a reward
 * presenter path, availability and purchase conditions, reward type, a legacy purchase count and
 * its events consumer.
 */
using Cyvinix.Core1.Common.Conditions;

namespace CyvaNex.Common.InGamePurchaseSystem
{
	public interface IInGamePurchaseType
	{
		string Id { get; }
		string Name { get; }
		string Description { get; }
		string IconNormalPath { get; }
		string IconDisabledPath { get; }
		string RewardPresenterFragmentPath { get; }
		AvailabilityConditions AvailableConditions { get; }
		AvailabilityConditions PurchaseConditions { get; }
		Cyvinix.Core2.Common.RewardSystem.RewardType RewardType { get; }
		int LegacyPurchaseCount { get; }
		IInGamePurchaseEvents EventsConsumer { get; }
	}
}
