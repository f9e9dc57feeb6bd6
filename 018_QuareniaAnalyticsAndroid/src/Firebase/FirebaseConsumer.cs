/*
 * Logs analytics events to Firebase Analytics. Activate initializes the Firebase app and the
 * analytics instance from the current activity's application context once. It then sets the user
 * id, follows id changes and turns collection on. Deactivate unsubscribes and turns collection off
 * but keeps the instance for the next Activate. TrackEvent maps special event types to Firebase
 * event names and feature keys to Firebase parameter names, lays additional features on top and
 * logs the result as a Bundle. Custom events go through under their own name.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Firebase;
using Firebase.Analytics;
using Quarenia.Analytics.Consumers;
using Quarenia.Native.Android;

namespace Quarenia.Analytics.Android.Firebase
{
	public class FirebaseConsumer : BaseFirebaseAnalyticsConsumer
	{
		/// <summary>
		/// Special types missing here are dropped. Names mix SDK constants with snake_case strings;
		/// for example, SessionEnd is logged as "app_closed".
		/// </summary>
		private static readonly Dictionary<AnalyticsEventType, string> AcceptableSpecialEventTypesMap = new Dictionary<AnalyticsEventType, string>
		{
			{AnalyticsEventType.AchievementUnlocked, FirebaseAnalytics.Event.UnlockAchievement},
			{AnalyticsEventType.AddPaymentInfo, FirebaseAnalytics.Event.AddPaymentInfo},
			{AnalyticsEventType.AddToCart, FirebaseAnalytics.Event.AddToCart},
			{AnalyticsEventType.CompleteRegistration, "complete_registration"},
			{AnalyticsEventType.ContentView, "content_view"},
			{AnalyticsEventType.InitiatedCheckout, FirebaseAnalytics.Event.BeginCheckout},
			{AnalyticsEventType.Invite, "invite"},
			{AnalyticsEventType.LevelAchieved, FirebaseAnalytics.Event.LevelUp},
			{AnalyticsEventType.ListView, FirebaseAnalytics.Event.ViewItemList},
			{AnalyticsEventType.Login, FirebaseAnalytics.Event.Login},
			{AnalyticsEventType.OpenedFromPushNotification, "opened_from_push_notification"},
			{AnalyticsEventType.Purchase, "purchase"},
			{AnalyticsEventType.Rate, "rate"},
			{AnalyticsEventType.Search, FirebaseAnalytics.Event.Search},
			{AnalyticsEventType.Share, FirebaseAnalytics.Event.Share},
			{AnalyticsEventType.SpentCredits, FirebaseAnalytics.Event.SpendVirtualCurrency},
			{AnalyticsEventType.StartTrial, "start_trial"},
			{AnalyticsEventType.Subscription, "subscription"},
			{AnalyticsEventType.TutorialCompletion, FirebaseAnalytics.Event.TutorialComplete},
			{AnalyticsEventType.SessionStart, FirebaseAnalytics.Event.AppOpen},
			{AnalyticsEventType.SessionEnd, "app_closed"}
		};

		/// <summary>
		/// Several keys share one target: Price and Value both give price, RegistrationMethod and
		/// RewardType both give method. When both are present, the one met later while iterating
		/// Features overwrites the other.
		/// </summary>
		private static readonly Dictionary<AnalyticsEventParameterName, string> EventParameterNameMap = new Dictionary<AnalyticsEventParameterName, string>
		{
			{AnalyticsEventParameterName.AchievementId, FirebaseAnalytics.Param.AchievementId},
			{AnalyticsEventParameterName.Campaign, FirebaseAnalytics.Param.Campaign},
			{AnalyticsEventParameterName.ContentId, "content"},
			{AnalyticsEventParameterName.ContentType, FirebaseAnalytics.Param.ContentType},
			{AnalyticsEventParameterName.Currency, FirebaseAnalytics.Param.Currency},
			{AnalyticsEventParameterName.GroupId, FirebaseAnalytics.Param.GroupId},
			{AnalyticsEventParameterName.Items, "items"},
			{AnalyticsEventParameterName.ItemId, FirebaseAnalytics.Param.ItemId},
			{AnalyticsEventParameterName.Level, FirebaseAnalytics.Param.Level},
			{AnalyticsEventParameterName.LevelId, "level_name"},
			{AnalyticsEventParameterName.RegistrationMethod, FirebaseAnalytics.Param.Method},
			{AnalyticsEventParameterName.Medium, FirebaseAnalytics.Param.Medium},
			{AnalyticsEventParameterName.Price, FirebaseAnalytics.Param.Price},
			{AnalyticsEventParameterName.Quantity, FirebaseAnalytics.Param.Quantity},
			{AnalyticsEventParameterName.Value, FirebaseAnalytics.Param.Price},
			{AnalyticsEventParameterName.LoginMethod, FirebaseAnalytics.Param.SignUpMethod},
			{AnalyticsEventParameterName.LevelScore, FirebaseAnalytics.Param.Score},
			{AnalyticsEventParameterName.SearchString, FirebaseAnalytics.Param.SearchTerm},
			{AnalyticsEventParameterName.RewardType, FirebaseAnalytics.Param.Method},
			{AnalyticsEventParameterName.Source, FirebaseAnalytics.Param.Source},
			{AnalyticsEventParameterName.Success, FirebaseAnalytics.Param.Success},
			{AnalyticsEventParameterName.Revenue, FirebaseAnalytics.Param.Value},
			{AnalyticsEventParameterName.VirtualCurrencyName, FirebaseAnalytics.Param.VirtualCurrencyName}
		};

		/// <summary>
		/// Null until the first Activate; UpdateUserId, Deactivate and TrackEvent all call it
		/// directly.
		/// </summary>
		private FirebaseAnalytics firebaseAnalytics;

		public override void Prepare(Action<Action> invokeOnNextFrameAction)
		{
			base.Prepare(invokeOnNextFrameAction);
		}

		public override void Activate()
		{
			base.Activate();

			// The null check makes the Firebase setup happen once, however many times Activate
			// runs.
			if (firebaseAnalytics == null)
			{
				FirebaseApp.InitializeApp(NativeEnvironment.Instance.Activity.ApplicationContext);
				firebaseAnalytics = FirebaseAnalytics.GetInstance(NativeEnvironment.Instance.Activity.ApplicationContext);
			}

			UpdateUserId();
			// Subscribed on every Activate and removed in Deactivate.
			AnalyticsManager.Instance.UserIdChanged += UpdateUserId;

			// Collection is turned back on at each Activate, after Deactivate turned it off.
			firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
		}

		public override void Deactivate()
		{
			base.Deactivate();

			AnalyticsManager.Instance.UserIdChanged -= UpdateUserId;
			firebaseAnalytics.SetAnalyticsCollectionEnabled(false);
		}

		public override void TrackEvent(AnalyticsEvent @event)
		{
			base.TrackEvent(@event);

			var eventInfo = new Dictionary<string, object>();

			if (@event is SpecialAnalyticsEvent specialEvent)
			{
				if (!AcceptableSpecialEventTypesMap.TryGetValue(specialEvent.Type, out var eventName))
				{
					return;
				}

				foreach (var (key, value) in specialEvent.Features)
				{
					// Unmapped feature keys are still sent, under their enum member name.
					if (EventParameterNameMap.TryGetValue(key, out var stringName))
					{
						eventInfo[stringName] = value.ConvertToJavaObject();
					}
					else
					{
						eventInfo[key.ToString()] = value.ConvertToJavaObject();
					}
				}

				// Additional features are written after features, so one with the same string key
				// replaces the mapped value.
				foreach (var (key, value) in specialEvent.AdditionalFeatures)
				{
					eventInfo[key] = value.ConvertToJavaObject();
				}
				
				// DictionaryToBundle turns the name-to-object map into the Bundle that LogEvent
				// takes.
				firebaseAnalytics.LogEvent(eventName, eventInfo.DictionaryToBundle());
			}
			else if (@event is CustomAnalyticsEvent customEvent)
			{
				foreach (var (key, value) in customEvent.Features)
				{
					// Custom features are added without ConvertToJavaObject, and Add throws if a
					// key appears twice.
					eventInfo.Add(key, value);
				}

				firebaseAnalytics.LogEvent(customEvent.EventName, eventInfo.DictionaryToBundle());
			}
			else
			{
				throw new ArgumentException($"Unsupported event type {@event.GetType()}");
			}
		}

		private void UpdateUserId()
		{
			// A null id is skipped, so Firebase keeps the last id that was set.
			if (AnalyticsManager.Instance.UserId != null)
			{
				firebaseAnalytics.SetUserId(AnalyticsManager.Instance.UserId);
			}
		}
	}
}
