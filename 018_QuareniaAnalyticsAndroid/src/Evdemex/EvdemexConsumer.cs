/*
 * Sends analytics events to the Evdemex SDK through BelviTor. Prepare keeps the next-frame
 * scheduler and creates the SDK instance in managed mode, with auto start of the last user turned
 * off. Tracking therefore begins only when Activate calls UpdateUserId, which starts BelviTor for
 * the current user. TrackEvent waits until BelviTor reports started, then routes special event
 * types to dedicated SDK calls or a generic Event, and flushes queued events after each one. When
 * the activity stops, the session ends. Deactivate unsubscribes and shuts the SDK down.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Util;
using Com.Evdemex.Sdk;
using Com.Evdemex.Sdk.Config;
using Quarenia.Analytics.Consumers;
using Quarenia.Native.Android;

namespace Quarenia.Analytics.Android.Evdemex
{
	/// <summary>
	/// Sends events to Evdemex, whose tracking is restarted whenever the user id changes.
	/// </summary>
	public class EvdemexConsumer : BaseEvdemexAnalyticsConsumer
	{
		private readonly Activity activity;
		private readonly int evdemexAppId;
		private readonly string evdemexApiKey;

		/// <summary>
		/// Set in Prepare; TrackEvent uses it to put an event off to the next frame while BelviTor
		/// is not started.
		/// </summary>
		private Action<Action> invokeOnNextFrameAction;
		/// <summary>
		/// Becomes true after the first Start and stays true, so each later id change stops the
		/// running tracking before starting again.
		/// </summary>
		private bool isStarted;

		public EvdemexConsumer(Activity activity, int evdemexAppId, string evdemexApiKey)
		{
			this.activity = activity;
			this.evdemexAppId = evdemexAppId;
			this.evdemexApiKey = evdemexApiKey;
		}

		public override void Prepare(Action<Action> invokeOnNextFrameAction)
		{
			base.Prepare(invokeOnNextFrameAction);

			this.invokeOnNextFrameAction = invokeOnNextFrameAction;

			// With AutoStartLastUser off, nothing is tracked until UpdateUserId calls Start.
			var evdemexConfig = new EvdemexConfig
			{
				InitMode = EvdemexInitMode.Managed, AutoStartLastUser = false, LoggingEnabled = true
			};
			// New session interval passed to Evdemex as 100.
			evdemexConfig.SetNewSessionInterval(100L);
			EvdemexLogger.LogLevel = (int)LogPriority.Debug;
			
			BelviTor.CreateInstance(activity.Application, evdemexAppId, evdemexApiKey, evdemexConfig);
		}

		public override void Activate()
		{
			base.Activate();

			// Runs UpdateUserId right away so that tracking starts on activation, not only on the
			// first id change.
			UpdateUserId();
			AnalyticsManager.Instance.UserIdChanged += UpdateUserId;

			// Ends the Evdemex session whenever the activity stops; the handler is removed in
			// Deactivate.
			NativeEnvironment.Instance.ActivityDelegate.Stopped += OnActivityStopped;
		}

		public override void Deactivate()
		{
			base.Deactivate();

			AnalyticsManager.Instance.UserIdChanged -= UpdateUserId;
			BelviTor.Shutdown();

			NativeEnvironment.Instance.ActivityDelegate.Stopped -= OnActivityStopped;
		}

		public override void TrackEvent(AnalyticsEvent @event)
		{
			base.TrackEvent(@event);

			if (!BelviTor.IsStarted)
			{
				// Retries every frame until Evdemex reports started; the event is held, not dropped.
				invokeOnNextFrameAction(() => TrackEvent(@event));
				return;
			}

			var eventInfo = new Dictionary<string, string>();
			if (@event is SpecialAnalyticsEvent specialEvent)
			{
				// Ignored types return before any SDK call, so nothing is flushed for them.
				if (IgnoredSpecialEventTypes.Contains(specialEvent.Type))
				{
					return;
				}

				switch (@event.Type)
				{
					case AnalyticsEventType.SessionStart:
						BelviTor.SessionStart();
						break;

					case AnalyticsEventType.SessionEnd:
						BelviTor.SessionEnd();
						break;

					case AnalyticsEventType.Purchase:
						// Price and Quantity are unboxed with (int) casts, so they must be stored
						// as boxed ints, or the cast throws InvalidCastException.
						BelviTor.Purchase(specialEvent.Features[AnalyticsEventParameterName.ItemId].ToString(), specialEvent.Features[AnalyticsEventParameterName.Currency].ToString(), (int)specialEvent.Features[AnalyticsEventParameterName.Price], (int)specialEvent.Features[AnalyticsEventParameterName.Quantity]);
						break;

					case AnalyticsEventType.CurrencyGiven:
						BelviTor.CurrencyGiven(specialEvent.Features[AnalyticsEventParameterName.Currency].ToString(), (int)specialEvent.Features[AnalyticsEventParameterName.Quantity]);
						break;

					case AnalyticsEventType.UserUpdate:
						// A user update sends only the additional features; the typed Features are
						// not included.
						foreach (var (key, value) in specialEvent.AdditionalFeatures)
						{
							eventInfo[key] = value.ToString();
						}

						BelviTor.UserUpdate(eventInfo);
						break;

					default:
						// Features are keyed by their enum member names, and additional features
						// written afterwards overwrite any same-named key.
						foreach (var (key, value) in specialEvent.Features)
						{
							eventInfo[key.ToString()] = value.ToString();
						}

						foreach (var (key, value) in specialEvent.AdditionalFeatures)
						{
							eventInfo[key] = value.ToString();
						}

						BelviTor.Event(specialEvent.Type.ToString(), eventInfo);
						break;
				}
			}
			else if (@event is CustomAnalyticsEvent customEvent)
			{
				foreach (var (key, value) in customEvent.Features)
				{
					eventInfo[key] = value.ToString();
				}

				BelviTor.Event(customEvent.EventName, eventInfo);
			}
			else
			{
				throw new ArgumentException($"Unsupported event type {@event.GetType()}");
			}

			// Flushing after every tracked event sends it at once instead of leaving it in the SDK
			// queue.
			BelviTor.SendQueuedEvents();
		}

		private void OnActivityStopped(Activity stoppedActivity)
		{
			BelviTor.SessionEnd();
		}

		private void UpdateUserId()
		{
			// If the started user already matches the current id, nothing changes. For example, a
			// change event that repeats the id already started does not restart tracking.
			if (BelviTor.UserId == AnalyticsManager.Instance.UserId && isStarted)
			{
				return;
			}

			if (isStarted)
			{
				// Queued events are flushed before StopTracking, so they are sent for the previous
				// user and not the next one.
				BelviTor.SendQueuedEvents();
				BelviTor.StopTracking();
			}

			if (AnalyticsManager.Instance.UserId == null)
			{
				// Without an id, Evdemex starts for its own default user.
				BelviTor.Start(activity);
			}
			else
			{
				BelviTor.Start(activity, AnalyticsManager.Instance.UserId);
			}

			isStarted = true;
		}
	}
}
