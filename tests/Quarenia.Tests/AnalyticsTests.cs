/*
 * Initializes analytics with an invoker that runs each action at once and registers a recorder
 * under the "Marketing" tag. Events tracked before the license agreements are accepted are held.
 * Accepting them delivers to the recorder only the event tagged "Marketing", with its features
 * intact.
 */
using System;
using System.Collections.Generic;
using Quarenia.Analytics;
using Quarenia.Analytics.Consumers;
using Quarenia.Common.Initializer;
using Xunit;

namespace Quarenia.Tests
{
	public class AnalyticsTests
	{
		private class Recorder : BaseAnalyticsConsumer
		{
			public readonly List<AnalyticsEvent> Events = new List<AnalyticsEvent>();

			public override void TrackEvent(AnalyticsEvent @event)
			{
				// The base implementation runs first, then the event is kept for the assertions.
				base.TrackEvent(@event);
				Events.Add(@event);
			}
		}

		[Fact]
		public void EventsWaitForAgreementThenReachConsumersByTag()
		{
			QuareniaInitializer.Instance.Analytics(action => action(), false);
			var marketing = new Recorder();
			AnalyticsManager.Instance.Register(marketing, "Marketing");

			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Level.Won", PrivacyRegulationsSeverity.NonViolating, ("level", 3)), "Marketing");
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent("Debug", PrivacyRegulationsSeverity.NonViolating), "Common");
			Assert.Empty(marketing.Events);

			AnalyticsManager.Instance.LicenseAgreementsAccepted = true;

			var tracked = Assert.IsType<CustomAnalyticsEvent>(Assert.Single(marketing.Events));
			Assert.Equal(3, tracked.Features["level"]);
			// Registering a consumer that is already registered throws.
			Assert.Throws<InvalidOperationException>(() => AnalyticsManager.Instance.Register(marketing));
		}
	}
}
