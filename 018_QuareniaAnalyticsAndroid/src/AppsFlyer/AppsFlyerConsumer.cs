/*
 * Forwards analytics events to the AppsFlyer SDK on Android. Prepare sets verbose logging and the
 * invite OneLink and runs Init with the dev key and conversion listener. Activate then pushes the
 * current user id, follows later id changes, starts tracking and logs a session. Deactivate drops
 * the id subscription and stops the SDK. TrackEvent turns a special event into an AppsFlyer event
 * name plus a map of Java objects, or sends a purchase through receipt validation instead. Custom
 * events pass through under their own name.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Com.Appsflyer;
using Java.Lang;
using Quarenia.Analytics.Consumers;
using Quarenia.Native.Android;
using Object = Java.Lang.Object;

namespace Quarenia.Analytics.Android.AppsFlyer
{
	public class AppsFlyerConsumer : BaseAppsFlyerAnalyticsConsumer
	{
		private readonly Activity activity;
		private readonly string devKey;
		private readonly string oneLinkId;
		private readonly string publicKey;
		private readonly AppsFlyerTrackerDelegate conversionListener;

		public AppsFlyerConsumer(Activity activity, string devKey, string oneLinkId, string publicKey, AppsFlyerTrackerDelegate conversionListener = null)
		{
			this.activity = activity;
			this.devKey = devKey;
			this.oneLinkId = oneLinkId;
			this.publicKey = publicKey;

			// With no listener given, the console-logging AppsFlyerConversionListener is used, so
			// Init always gets a non-null listener.
			this.conversionListener = conversionListener ?? new AppsFlyerConversionListener();
		}

		public override void Prepare(Action<Action> invokeOnNextFrameAction)
		{
			base.Prepare(invokeOnNextFrameAction);

			AppsFlyerLib.Instance.SetLogLevel(AFLogger.LogLevel.Verbose);
			AppsFlyerLib.Instance.SetAppInviteOneLink(oneLinkId);
			AppsFlyerLib.Instance.SetDebugLog(true);
			AppsFlyerLib.Instance.Init(devKey, this.conversionListener, activity.Application);
		}

		public override void Activate()
		{
			base.Activate();

			// The current id is pushed before subscribing, so an id set before activation still
			// reaches AppsFlyer.
			UpdateUserId();
			// Each Activate adds the handler and each Deactivate removes it, so paired calls leave
			// exactly one subscription.
			AnalyticsManager.Instance.UserIdChanged += UpdateUserId;

			AppsFlyerLib.Instance.Start(activity.Application, devKey);
			AppsFlyerLib.Instance.LogSession(activity.Application);
		}

		public override void Deactivate()
		{
			base.Deactivate();

			AnalyticsManager.Instance.UserIdChanged -= UpdateUserId;
			AppsFlyerLib.Instance.Stop(true, activity.Application);
		}

		public override void TrackEvent(AnalyticsEvent @event)
		{
			base.TrackEvent(@event);

			var eventInfo = new Dictionary<string, Object>();
			if (@event is SpecialAnalyticsEvent specialEvent)
			{
				// Types missing from the base class's AcceptableSpecialEventTypesMap are dropped
				// without logging anything.
				if (!AcceptableSpecialEventTypesMap.TryGetValue(specialEvent.Type, out var eventName))
				{
					return;
				}

				if (specialEvent.Type == AnalyticsEventType.AppOpened)
				{
					// The AppOpened entry in the map is a format string; Revenue fills its {0},
					// and a missing key throws.
					eventName = string.Format(eventName, specialEvent.Features[AnalyticsEventParameterName.Revenue]);
				}

				if (specialEvent.Type == AnalyticsEventType.Purchase)
				{
					// Receipt validation takes string extras, so additional features are turned
					// into strings with ToString rather than into Java objects.
					var additions = new Dictionary<string, string>();

					foreach (var (key, value) in specialEvent.AdditionalFeatures)
					{
						additions[key] = value.ToString();
					}

					// Arguments are taken by position: Currency goes in as contentId, Value as
					// quantity and Receipt as originalPurchaseDate, in the order
					// ValidateAndLogInAppPurchase expects.
					var contentId = specialEvent.Features[AnalyticsEventParameterName.Currency].ToString();
					var quantity = specialEvent.Features[AnalyticsEventParameterName.Value].ToString();
					var originalPurchaseDate = specialEvent.Features[AnalyticsEventParameterName.Receipt].ToString();
					var transactionId = specialEvent.Features[AnalyticsEventParameterName.Transaction].ToString();
					// A purchase is logged only through validation; the return skips the generic
					// LogEvent below.
					AppsFlyerLib.Instance.ValidateAndLogInAppPurchase(activity.BaseContext, publicKey, transactionId, originalPurchaseDate, quantity, contentId, additions);
					return;
				}

				// Mapped feature names use the base class's EventParameterNameMap, and unmapped
				// ones fall back to the enum member name.
				foreach (var (key, value) in specialEvent.Features)
				{
					if (EventParameterNameMap.TryGetValue(key, out var stringName))
					{
						eventInfo[stringName] = value.ConvertToJavaObject();
					}
					else
					{
						eventInfo[key.ToString()] = value.ConvertToJavaObject();
					}
				}

				// Additional features are written last, so one whose key matches a feature name
				// already set overwrites it.
				foreach (var (key, value) in specialEvent.AdditionalFeatures)
				{
					eventInfo[key] = value.ConvertToJavaObject();
				}

				AppsFlyerLib.Instance.LogEvent(activity.BaseContext, eventName, eventInfo);
			}
			else if (@event is CustomAnalyticsEvent customEvent)
			{
				foreach (var (key, value) in customEvent.Features)
				{
					eventInfo.Add(key, value.ConvertToJavaObject());
				}

				AppsFlyerLib.Instance.LogEvent(activity.BaseContext, customEvent.EventName, eventInfo);
			}
			else
			{
				// Only the special and custom event subclasses are supported; any other subclass
				// throws.
				throw new ArgumentException($"Unsupported event type {@event.GetType()}");
			}
		}

		private void UpdateUserId()
		{
			// A null id is skipped, so AppsFlyer keeps whatever customer id it was given last.
			if (AnalyticsManager.Instance.UserId != null)
			{
				AppsFlyerLib.Instance.SetCustomerUserId(AnalyticsManager.Instance.UserId);
			}
		}
	}
}
