/*
 * Provides the shared consumer base, whose activation flag guards TrackEvent, plus abstract
 * per-destination bases that carry static lookup tables. AnalyticsManager calls Prepare first,
 * then Activate or Deactivate as its state changes. An override that calls base.TrackEvent first
 * inherits the check that throws for an inactive consumer. The tables translate the event and
 * parameter enums into destination keys, and the ignored-type set is empty.
 */
using System;
using System.Collections.Generic;

namespace Quarenia.Analytics.Consumers
{
    public class BaseAnalyticsConsumer : IAnalyticsConsumer
    {
        /// <summary>
        /// Starts false, so TrackEvent throws until Activate has been called.
        /// </summary>
        private bool activated;
        
        public virtual void Prepare(Action<Action> invokeOnNextFrameAction)
        {
        }

        public virtual void Activate()
        {
            activated = true;
        }

        public virtual void Deactivate()
        {
            activated = false;
        }

        /// <summary>
        /// Performs no tracking itself; it only throws when the consumer is inactive, so an
        /// override that skips the base call loses this guard.
        /// </summary>
        public virtual void TrackEvent(AnalyticsEvent @event)
        {
            if (!activated)
            {
                throw new Exception("Can not track event on inactive AnalyticsConsumer");
            }
        }
    }

    public abstract class BaseAppsFlyerAnalyticsConsumer : BaseAnalyticsConsumer
    {
        /// <summary>
        /// Parameter names absent from this table, such as AchievementId or Campaign, have no
        /// entry, and LevelId and Level both map to "af_level", so both translate to one key.
        /// </summary>
        protected static readonly Dictionary<AnalyticsEventParameterName, string> EventParameterNameMap = new Dictionary<AnalyticsEventParameterName, string>
        {
            [AnalyticsEventParameterName.AdRevAdType] = "af_adrev_ad_type",
            [AnalyticsEventParameterName.Content] = "af_content",
            [AnalyticsEventParameterName.ContentId] = "af_content_Id",
            [AnalyticsEventParameterName.ContentList] = "af_content_list",
            [AnalyticsEventParameterName.ContentType] = "af_content_type",
            [AnalyticsEventParameterName.Currency] = "af_currency",
            [AnalyticsEventParameterName.Description] = "af_description",
            [AnalyticsEventParameterName.LevelId] = "af_level",
            [AnalyticsEventParameterName.Level] = "af_level",
            [AnalyticsEventParameterName.LevelScore] = "af_score",
            [AnalyticsEventParameterName.MaxRatingValue] = "af_max_rating_value",
            [AnalyticsEventParameterName.OrderId] = "af_order_id",
            [AnalyticsEventParameterName.PaymentInfoAvailable] = "af_payment_info_available",
            [AnalyticsEventParameterName.Price] = "af_price",
            [AnalyticsEventParameterName.Quantity] = "af_quantity",
            [AnalyticsEventParameterName.RatingValue] = "af_rating_value",
            [AnalyticsEventParameterName.RegistrationMethod] = "af_registration_method",
            [AnalyticsEventParameterName.Revenue] = "af_revenue",
            [AnalyticsEventParameterName.SearchString] = "af_search_string",
            [AnalyticsEventParameterName.Success] = "af_success",
            [AnalyticsEventParameterName.Validated] = "af_validated",
            [AnalyticsEventParameterName.Receipt] = "af_receipt_id",
            [AnalyticsEventParameterName.Transaction] = "af_transaction_id",
        };
        /// <summary>
        /// Types such as SessionStart, SessionEnd and those from CurrencyGiven to IndicatorEvent
        /// have no entry, and CustomEvent maps to the literal "custom". The AppOpened value holds a
        /// {0} placeholder, so it is a composite format string that needs one argument through
        /// string.Format before use.
        /// </summary>
        protected static readonly Dictionary<AnalyticsEventType, string> AcceptableSpecialEventTypesMap = new Dictionary<AnalyticsEventType, string>
        {
            [AnalyticsEventType.AchievementUnlocked] = "af_achievement_unlocked",
            [AnalyticsEventType.AdClick] = "af_ad_click",
            [AnalyticsEventType.AdView] = "af_ad_view",
            [AnalyticsEventType.AddPaymentInfo] = "af_add_payment_info",
            [AnalyticsEventType.AddToCart] = "af_add_to_cart",
            [AnalyticsEventType.AppOpened] = "af_app_opened_{0}d",
            [AnalyticsEventType.CompleteRegistration] = "af_complete_registration",
            [AnalyticsEventType.ContentView] = "af_content_view",
            [AnalyticsEventType.InitiatedCheckout] = "af_initiated_checkout",
            [AnalyticsEventType.Invite] = "af_invite",
            [AnalyticsEventType.LevelAchieved] = "af_level_achieved",
            [AnalyticsEventType.ListView] = "af_list_view",
            [AnalyticsEventType.Login] = "af_login",
            [AnalyticsEventType.OpenedFromPushNotification] = "af_opened_from_push_notification",
            [AnalyticsEventType.Purchase] = "af_purchase",
            [AnalyticsEventType.Rate] = "af_rate",
            [AnalyticsEventType.ReEngage] = "af_re_engage",
            [AnalyticsEventType.Search] = "af_search",
            [AnalyticsEventType.Share] = "af_share",
            [AnalyticsEventType.SpentCredits] = "af_spent_credits",
            [AnalyticsEventType.StartTrial] = "af_start_trial",
            [AnalyticsEventType.Subscription] = "af_subscription",
            [AnalyticsEventType.TutorialCompletion] = "af_tutorial_completion",
            
            [AnalyticsEventType.CustomEvent] = "custom",
        };
    }

    /// <summary>
    /// Adds nothing to BaseAnalyticsConsumer; like the next class, it only gives
    /// destination-specific consumers a common abstract base.
    /// </summary>
    public abstract class BaseFacebookAnalyticsConsumer : BaseAnalyticsConsumer
    {
    }

    public abstract class BaseFirebaseAnalyticsConsumer : BaseAnalyticsConsumer
    {
    }

    public abstract class BaseEvdemexAnalyticsConsumer : BaseAnalyticsConsumer
    {
        /// <summary>
        /// Declared empty, so a Contains check on it is false for every event type.
        /// </summary>
        protected static readonly HashSet<AnalyticsEventType> IgnoredSpecialEventTypes = new HashSet<AnalyticsEventType>
        {
        };
    }
}
