/*
 * Defines the analytics event model. Every event carries a type and a privacy severity. Its two
 * concrete forms add parameter dictionaries, keyed either by the AnalyticsEventParameterName enum
 * or by free strings. Callers build an event through a params constructor that fills the
 * dictionary. Clone produces an event of the same class with new dictionaries that hold the same
 * value references.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Quarenia.Analytics
{
    /// <summary>
    /// Members take implicit values in declaration order, from 0 for AchievementUnlocked up to 30
    /// for CustomEvent, so inserting or reordering members changes the number of every later one.
    /// </summary>
    public enum AnalyticsEventType
    {
        AchievementUnlocked,
        AdClick,
        AdView,
        AddPaymentInfo,
        AddToCart,
        AppOpened,
        CompleteRegistration,
        ContentView,
        InitiatedCheckout,
        Invite,
        LevelAchieved,
        ListView,
        Login,
        OpenedFromPushNotification,
        Purchase,
        Rate,
        ReEngage,
        Search,
        SessionStart,
        SessionEnd,
        Share,
        SpentCredits,
        StartTrial,
        Subscription,
        TutorialCompletion,
        
        CurrencyGiven,
        UserUpdate,
        Marketing,
        ProgressEvent,
        IndicatorEvent,

        CustomEvent
    }
    
    public enum AnalyticsEventParameterName
    {
        AchievementId,
        AdRevAdType,
        Campaign,
        Content,
        ContentId,
        ContentList,
        ContentType,
        CurrentLevel,
        Currency,
        Description,
        GroupId,
        Items,
        ItemId,
        Level,
        LevelId,
        LevelScore,
        Location,
        LoginMethod,
        MaxRatingValue,
        NumItems,
        Medium,
        OrderId,
        PaymentInfoAvailable,
        Price,
        Progress01,
        Progress02,
        Progress03,
        Progress04,
        Quantity,
        RatingValue,
        RegistrationMethod,
        Receipt,
        ReceiptSignature,
        Revenue,
        RewardQuantity,
        RewardType,
        SearchString,
        ShareMethod,
        Source,
        Subscription,
        Success,
        TotalPrice,
        TotalValue,
        Transaction,
        Validated,
        Value,
        VirtualCurrencyName,
    }
    
    public enum PrivacyRegulationsSeverity
    {
        Violating,
        NonViolating,
    }
    
    /// <summary>
    /// Type and Severity are readonly and set once by the constructor; subclasses supply Clone so a
    /// holder can copy an event without knowing its concrete class.
    /// </summary>
    public abstract class AnalyticsEvent
    {
        public readonly AnalyticsEventType Type;
        public readonly PrivacyRegulationsSeverity Severity;
        
        public AnalyticsEvent(AnalyticsEventType type, PrivacyRegulationsSeverity severity)
        {
            Type = type;
            Severity = severity;
        }

        public abstract AnalyticsEvent Clone();
    }

    public class SpecialAnalyticsEvent : AnalyticsEvent
    {
        public readonly Dictionary<AnalyticsEventParameterName, object> Features = new Dictionary<AnalyticsEventParameterName, object>();
        public readonly Dictionary<string, object> AdditionalFeatures = new Dictionary<string, object>();

        /// <summary>
        /// Each tuple is added with Dictionary.Add, so passing the same parameter name twice throws
        /// ArgumentException instead of overwriting.
        /// </summary>
        public SpecialAnalyticsEvent(AnalyticsEventType type, PrivacyRegulationsSeverity severity, params (AnalyticsEventParameterName, object)[] features) : base(type, severity)
        {
            foreach (var (name, value) in features)
            {
                Features.Add(name, value);
            }
        }

        /// <summary>
        /// Builds the copy with no features, then copies both dictionaries entry by entry; the
        /// dictionaries are new, but each value object is shared with the source, so mutating a
        /// stored object shows in both events.
        /// </summary>
        public override AnalyticsEvent Clone()
        {
            var evt = new SpecialAnalyticsEvent(Type, Severity);
            foreach (var pair in Features)
            {
                evt.Features.Add(pair.Key, pair.Value);
            }
            foreach (var pair in AdditionalFeatures)
            {
                evt.AdditionalFeatures.Add(pair.Key, pair.Value);
            }
            return evt;
        }
    }
    
    public class CustomAnalyticsEvent : AnalyticsEvent
    {
        public readonly string EventName;
        public readonly Dictionary<string, object> Features = new Dictionary<string, object>();

        /// <summary>
        /// Type is always CustomEvent for this class, so the event is told apart by EventName;
        /// duplicate feature names throw as in the special event.
        /// </summary>
        public CustomAnalyticsEvent(string eventName, PrivacyRegulationsSeverity severity, params (string, object)[] features) : base(AnalyticsEventType.CustomEvent, severity)
        {
            EventName = eventName;
            foreach (var (name, value) in features)
            {
                Features.Add(name, value);
            }
        }

        public override AnalyticsEvent Clone()
        {
            var evt = new CustomAnalyticsEvent(EventName, Severity);
            foreach (var pair in Features)
            {
                evt.Features.Add(pair.Key, pair.Value);
            }
            return evt;
        }
    }
}
