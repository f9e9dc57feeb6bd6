/*
 * The native layer is initialized with a new Activity, and analytics is initialized with
 * nextFrame.Add as the sink for deferred work. Three consumers are registered, agreements are
 * accepted, and one custom event is tracked. The test then checks that nothing was deferred and
 * that an event of an unrecognized class throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Quarenia.Analytics;
using Quarenia.Analytics.Android.AppsFlyer;
using Quarenia.Analytics.Android.Evdemex;
using Quarenia.Analytics.Android.Firebase;
using Quarenia.Common.Initializer;
using Quarenia.Native.Android;
using Xunit;

namespace TelmeRia.Tests
{
	/// <summary>
	/// xUnit runs tests in one collection one after another, which keeps this class and the
	/// TelmeRia tests from sharing QuareniaInitializer.Instance at the same time.
	/// </summary>
	[Collection("QuareniaInitializer")]
	public class AnalyticsConsumersTests
	{
		/// <summary>
		/// The type is CustomEvent but the class is not CustomAnalyticsEvent, and the
		/// ArgumentException assertion shows that this mismatch is rejected.
		/// </summary>
		class UnknownEvent : AnalyticsEvent
		{
			public UnknownEvent() : base(AnalyticsEventType.CustomEvent, default) { }
			public override AnalyticsEvent Clone() => new UnknownEvent();
		}

		[Fact]
		public void ConsumersReceiveDispatchedEventsAndRejectUnknownKinds()
		{
			var activity = new Activity();
			var nextFrame = new List<Action>();
			QuareniaInitializer.Instance.Native(activity, new HostDelegate());
			// Deferred actions are stored in the list rather than run, so an empty list means
			// tracking happened at once.
			QuareniaInitializer.Instance.Analytics(nextFrame.Add, false);
			var manager = AnalyticsManager.Instance;
			manager.Register(new FirebaseConsumer());
			manager.Register(new AppsFlyerConsumer(activity, "dev", "link", "key"));
			manager.Register(new EvdemexConsumer(activity, 1, "key"));
			manager.LicenseAgreementsAccepted = true;

			manager.TrackEvent(new CustomAnalyticsEvent("level_won", default, ("level", 3)));

			// The Evdemex SDK started when its consumer was activated, so the event is tracked at once, not held for the next frame.
			Assert.Empty(nextFrame);
			Assert.Throws<ArgumentException>(() => manager.TrackEvent(new UnknownEvent()));
		}
	}
}
