/*
 * Forwards analytics events to the Facebook SDK through AndroidFacebookServices. Activate sets the
 * app-events user id, follows id changes, turns on SDK auto logging and auto initialization, fully
 * initializes the SDK and activates the app. Deactivate unsubscribes and turns both flags off
 * again. TrackEvent builds Facebook parameters from a special event's Features through
 * EventParamMap and takes TotalValue out as the value to sum. Purchases then go to LogPurchase,
 * other mapped types to LogEvent, and custom events pass through by name.
 */
using System;
using System.Collections.Generic;
using Java.Math;
using Quarenia.Analytics.Consumers;
using Quarenia.FacebookServices;
using Quarenia.FacebookServices.Android;
using Xamarin.Facebook;
using Xamarin.Facebook.AppEvents;
using Currency = Java.Util.Currency;

namespace Quarenia.Analytics.Android.Facebook
{
	public class FacebookConsumer : BaseFacebookAnalyticsConsumer
	{
		/// <summary>
		/// Both CompleteRegistration and Login are logged as CompletedRegistration; types
		/// missing from this map are dropped, except Purchase, which has its own path.
		/// </summary>
		private static readonly Dictionary<AnalyticsEventType, FacebookAnalyticsEvent> AcceptableSpecialEventTypesMap = new Dictionary<AnalyticsEventType, FacebookAnalyticsEvent>
		{
			{AnalyticsEventType.SpentCredits, FacebookAnalyticsEvent.SpentCredits},
			{AnalyticsEventType.Purchase, FacebookAnalyticsEvent.Purchased},
			{AnalyticsEventType.Rate, FacebookAnalyticsEvent.Rated},
			{AnalyticsEventType.TutorialCompletion, FacebookAnalyticsEvent.CompletedTutorial},
			{AnalyticsEventType.StartTrial, FacebookAnalyticsEvent.StartTrial},
			{AnalyticsEventType.Subscription, FacebookAnalyticsEvent.Subscribe},
			{AnalyticsEventType.LevelAchieved, FacebookAnalyticsEvent.AchievedLevel},
			{AnalyticsEventType.AchievementUnlocked, FacebookAnalyticsEvent.UnlockedAchievement},
			{AnalyticsEventType.ContentView, FacebookAnalyticsEvent.ViewedContent},
			{AnalyticsEventType.Search, FacebookAnalyticsEvent.Searched},
			{AnalyticsEventType.AddToCart, FacebookAnalyticsEvent.AddedToCart},
			{AnalyticsEventType.InitiatedCheckout, FacebookAnalyticsEvent.InitiatedCheckout},
			{AnalyticsEventType.AddPaymentInfo, FacebookAnalyticsEvent.AddedPaymentInfo},
			{AnalyticsEventType.AdClick, FacebookAnalyticsEvent.AdClick},
			{AnalyticsEventType.AdView, FacebookAnalyticsEvent.AdImpression},
			{AnalyticsEventType.CompleteRegistration, FacebookAnalyticsEvent.CompletedRegistration},
			{AnalyticsEventType.Login, FacebookAnalyticsEvent.CompletedRegistration},
		};

		/// <summary>
		/// Several source names share one target (Price and Value become Price, Level and
		/// LevelId become Level), so when both are present the later one in Features overwrites
		/// the earlier.
		/// </summary>
		private static readonly Dictionary<AnalyticsEventParameterName, FacebookAnalyticsParam> EventParamMap = new Dictionary<AnalyticsEventParameterName, FacebookAnalyticsParam>
		{
			{AnalyticsEventParameterName.Location, FacebookAnalyticsParam.LocationId},
			{AnalyticsEventParameterName.ItemId, FacebookAnalyticsParam.ContentId},
			{AnalyticsEventParameterName.ContentId, FacebookAnalyticsParam.ContentId},
			{AnalyticsEventParameterName.ContentType, FacebookAnalyticsParam.ContentType},
			{AnalyticsEventParameterName.TotalValue, FacebookAnalyticsParam.TotalValue},
			{AnalyticsEventParameterName.Price, FacebookAnalyticsParam.Price},
			{AnalyticsEventParameterName.Value, FacebookAnalyticsParam.Price},
			{AnalyticsEventParameterName.Currency, FacebookAnalyticsParam.Currency},
			{AnalyticsEventParameterName.RewardQuantity, FacebookAnalyticsParam.EarnCreditAmount},
			{AnalyticsEventParameterName.Subscription, FacebookAnalyticsParam.Subscription},
			{AnalyticsEventParameterName.CurrentLevel, FacebookAnalyticsParam.CurrentLevel},
			{AnalyticsEventParameterName.Level, FacebookAnalyticsParam.Level},
			{AnalyticsEventParameterName.LevelId, FacebookAnalyticsParam.Level},
			{AnalyticsEventParameterName.MaxRatingValue, FacebookAnalyticsParam.MaxRatingValue},
			{AnalyticsEventParameterName.NumItems, FacebookAnalyticsParam.NumItems},
			{AnalyticsEventParameterName.OrderId, FacebookAnalyticsParam.OrderId},
			{AnalyticsEventParameterName.PaymentInfoAvailable, FacebookAnalyticsParam.PaymentInfoAvailable},
			{AnalyticsEventParameterName.SearchString, FacebookAnalyticsParam.SearchString},
			{AnalyticsEventParameterName.Success, FacebookAnalyticsParam.Success},
			{AnalyticsEventParameterName.LoginMethod, FacebookAnalyticsParam.RegistrationMethod}
		};

		public override void Activate()
		{
			base.Activate();

			UpdateUserId();
			// The handler is removed again in Deactivate.
			AnalyticsManager.Instance.UserIdChanged += UpdateUserId;

			// Both flags are set before FullyInitialize, so the SDK comes up with auto logging and
			// auto init enabled.
			FacebookSdk.AutoLogAppEventsEnabled = true;
			FacebookSdk.AutoInitEnabled = true;
			// FullyInitialize runs on every Activate, not only the first one.
			FacebookSdk.FullyInitialize();
			AndroidFacebookServices.Instance.ActivateApp();
		}

		public override void Deactivate()
		{
			base.Deactivate();

			AnalyticsManager.Instance.UserIdChanged -= UpdateUserId;
			FacebookSdk.AutoLogAppEventsEnabled = false;
			FacebookSdk.AutoInitEnabled = false;
		}

		public override void TrackEvent(AnalyticsEvent @event)
		{
			base.TrackEvent(@event);

			if (@event is SpecialAnalyticsEvent specialEvent)
			{
				var attributes = new Dictionary<FacebookAnalyticsParam, object>();
				// Stays null when there is no TotalValue feature, so LogEvent gets no value to
				// sum.
				double? valueToSum = null;
				foreach (var (key, value) in specialEvent.Features)
				{
					// Features with no entry in EventParamMap are dropped; they are never sent
					// under a fallback name.
					if (EventParamMap.TryGetValue(key, out var paramName))
					{
						// TotalValue becomes the event's summed value and is kept out of the
						// attribute dictionary.
						if (paramName == FacebookAnalyticsParam.TotalValue)
						{
							// Any boxed numeric value (int, float, double) is converted to double.
							valueToSum = Convert.ToDouble(value);
						}
						else
						{
							attributes[paramName] = value;
						}
					}
				}

				// Purchase is checked before the map lookup, so its Purchased entry in the map is
				// not used here, and valueToSum is not passed on this path.
				if (specialEvent.Type == AnalyticsEventType.Purchase)
				{
					// Value is unboxed as float and widened to double for BigDecimal, so it must
					// be a boxed float. Currency must be a code that Java's Currency.GetInstance
					// accepts, such as "USD"; an unknown code throws.
					AndroidFacebookServices.Instance?.LogPurchase(attributes, specialEvent.AdditionalFeatures, new BigDecimal((double)(float)specialEvent.Features[AnalyticsEventParameterName.Value]), Currency.GetInstance(specialEvent.Features[AnalyticsEventParameterName.Currency].ToString()));
					return;
				}

				if (!AcceptableSpecialEventTypesMap.TryGetValue(specialEvent.Type, out var eventName))
				{
					return;
				}

				// The null-conditional call skips logging when AndroidFacebookServices has no
				// instance.
				AndroidFacebookServices.Instance?.LogEvent(eventName, attributes, specialEvent.AdditionalFeatures, valueToSum);
			}
			else if (@event is CustomAnalyticsEvent customEvent)
			{
				// Custom event features are passed as they are, with no name mapping.
				AndroidFacebookServices.Instance?.LogEvent(customEvent.EventName, customEvent.Features);
			}
			else
			{
				throw new ArgumentException($"Unsupported event type {@event.GetType()}");
			}
		}

		private void UpdateUserId()
		{
			if (AnalyticsManager.Instance.UserId != null)
			{
				// AppEventsLogger.UserID is static, so it applies to every later Facebook app
				// event. A null id leaves the previous one in place.
				AppEventsLogger.UserID = AnalyticsManager.Instance.UserId;
			}
		}
	}
}
