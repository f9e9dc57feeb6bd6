/*
 * Supplies in-app purchase configuration: known purchase type ids with their maximum purchase
 * counts, a subscription for changes to those ids, and availability conditions.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using System.Collections.Generic;

namespace CyvaNex.Common.InAppPurchase
{
	public interface IInAppPurchaseEnvironment
	{
		IEnumerable<(string TypeId, int MaxPurchaseCount)> GetKnownInAppPurchaseTypes ();
		SubscriptionHelper KnownInAppPurchaseTypeIdsChanged { get; }
		AvailabilityConditions InAppPurchaseAvailabilityConditions { get; }
	}
}
