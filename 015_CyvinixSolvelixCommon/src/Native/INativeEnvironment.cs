/*
 * Abstracts platform-specific services: an initialization hook, two platform id strings, purchase
 * validation info built from an item and save id, and analytics consumers with their tags.
 */
namespace Cyvinix.Solvelix.Common.Native
{
	using Quarenia.Analytics;
	using Quarenia.Solvelix.Server.Requests.Iap;
	using CyvaNex.Common.InAppPurchase;
	using System.Collections.Generic;

	public interface INativeEnvironment
	{
		void OnInitializing();

		string GetSolvelixCommonPlatformId();

		string GetSolvelixGdprPlatformId();

		BaseValidateIapInfo BuildValidateIapInfo(InAppPurchaseManager.IValidatableItem item, string saveId);

		IEnumerable<(IAnalyticsConsumer consumer, string[] tags)> GetAnalyticConsumers();
	}
}
