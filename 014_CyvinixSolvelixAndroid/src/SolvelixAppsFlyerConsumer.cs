/*
 * Wraps the AppsFlyer consumer so that events gain an "ipv6" entry holding NetworkManager's value,
 * or "None" when that is null, before the shared marketing payloads are built. The entry goes into
 * AdditionalFeatures for special events and into Features for custom events. Other event kinds get
 * no ipv6 entry.
 */
using CyvaNex.Common.Network;
using Cyvinix.Solvelix.Common.Analytics;
using Quarenia.Analytics;
using Quarenia.Analytics.Consumers;
using Quarenia.Analytics.Android.AppsFlyer;

namespace Cyvinix.Solvelix.Android
{
    using Activity = global::Android.App.Activity;

    public sealed class SolvelixAppsFlyerConsumer : AppsFlyerConsumer
	{
		public SolvelixAppsFlyerConsumer(Activity activity, string devKey, string oneLinkId, string publicKey, AppsFlyerTrackerDelegate conversionListener = null)
			: base(activity, devKey, oneLinkId, publicKey, conversionListener)
		{
		}

		public override void TrackEvent(AnalyticsEvent @event)
		{
			var ipv6 = NetworkManager.Instance.IpV6Value ?? "None";
			if (@event is SpecialAnalyticsEvent specialEvent)
			{
                specialEvent.AdditionalFeatures.Add("ipv6", ipv6);

				// Purchases also need an order id, so Features must hold ItemId for these events.
				if (@event.Type == AnalyticsEventType.Purchase)
				{
                    // The purchase id is stored under the AppsFlyer parameter name for OrderId,
                    // overwriting any earlier value.
                    var orderIdKey = BaseAppsFlyerAnalyticsConsumer.EventParameterNameMap[AnalyticsEventParameterName.OrderId];
                    specialEvent.AdditionalFeatures[orderIdKey] = specialEvent.Features[AnalyticsEventParameterName.ItemId].ToString();
				}
			}
			else if (@event is CustomAnalyticsEvent customEvent)
			{
                customEvent.Features.Add("ipv6", ipv6);
            }

            // Runs after the ipv6 and order id entries are set, so both the payload builder and
            // the base consumer see them.
            SolvelixAnalytics.BuildCommonMarketingPayloads(@event);
            base.TrackEvent(@event);
		}
	}
}
