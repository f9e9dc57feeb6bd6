/*
 * Builds the shared marketing payloads and forwards events to Firebase, except purchase-type
 * special events.
 */
using Cyvinix.Solvelix.Common.Analytics;
using Quarenia.Analytics;
using Quarenia.Analytics.Android.Firebase;

namespace Cyvinix.Solvelix.Android
{
    public sealed class SolvelixFirebaseConsumer : FirebaseConsumer
	{
		public override void TrackEvent(AnalyticsEvent @event)
		{
			if (@event is SpecialAnalyticsEvent specialEvent){

				if(specialEvent.Type == AnalyticsEventType.Purchase){
					// Returning here skips payload building, so these purchases never reach
					// Firebase.
					return;
				}
			}

            SolvelixAnalytics.BuildCommonMarketingPayloads(@event);
            base.TrackEvent(@event);
		}
	}
}
