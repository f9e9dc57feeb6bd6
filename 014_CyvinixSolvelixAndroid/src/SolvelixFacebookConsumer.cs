/*
 * Builds the shared marketing payloads for every event, then passes it to the base Facebook
 * consumer.
 */
using Cyvinix.Solvelix.Common.Analytics;
using Quarenia.Analytics;
using Quarenia.Analytics.Android.Facebook;

namespace Cyvinix.Solvelix.Android
{
    public sealed class SolvelixFacebookConsumer : FacebookConsumer
	{
		public override void TrackEvent(AnalyticsEvent @event)
		{
            SolvelixAnalytics.BuildCommonMarketingPayloads(@event);
            base.TrackEvent(@event);
		}
	}
}
