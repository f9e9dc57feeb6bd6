namespace Quarenia.FacebookServices
{
#region Library Documentation
// @library FacebookServices

// @doc:define FacebookAnalyticsParam enum
/// <summary>
/// Facebook analytics parameters.
/// A.k.a "parameters" as of Facebook App Events 2018-01-08.
/// See Facebook docs for
/// <see href="https://developers.facebook.com/docs/app-events/marketing-insights">more information</see>.
/// </summary>
#endregion
public enum FacebookAnalyticsParam
{
    /// <summary> 
    /// Records the ad type that is being clicked or viewed.
    /// For <see cref="FacebookAnalyticsEvent.AdClick"/> and <see cref="FacebookAnalyticsEvent.AdImpression"/>.
    /// </summary>
    AdType,

    /// <summary>
    /// Records what content within the app was relevant to the event.
    /// </summary>
    Content,

    /// <summary>
    /// Records the ID of a product, item or media that is relevant to the event.
    /// </summary>
    ContentId,

    /// <summary>
    /// Records the category of content (e.g. "product", "music", "video", etc.).
    /// </summary>
    ContentType,

    /// <summary>
    /// Records what currency was used in a purchase event,
    /// using <see href="https://developers.facebook.com/docs/marketing-api/currencies">ISO 4217 codes</see>.
    /// </summary>
    Currency,

    /// <summary>
    /// Records a string describing the event relevant in your app context.
    /// </summary>
    Description,

    /// <summary>
    /// Records how far the player had progressed in a game.
    /// </summary>
    Level,

    /// <summary>
    /// Records the maximum rating available, such as with <see cref="FacebookAnalyticsEvent.Rated"/>.
    /// </summary>
    MaxRatingValue,

    /// <summary>
    /// Records how many items are being transacted.
    /// </summary>
    NumItems,

    /// <summary>
    /// Records a unique reference key that links multiple events with a single order.
    /// </summary>
    OrderId,

    /// <summary>
    /// Records the price of item(s) in the event.
    /// </summary>
    Price,

    /// <summary>
    /// Records whether payment info availability for <see cref="FacebookAnalyticsEvent.AddedPaymentInfo"/> event.
    /// Send nonzero for true.
    /// </summary>
    PaymentInfoAvailable,

    /// <summary>
    /// Records the rating a user provided when using <see cref="FacebookAnalyticsEvent.Rated"/>.
    /// </summary>
    RatingGiven,

    /// <summary>
    /// Records what method a user used to register for the app, e.g., Facebook, email, Twitter, etc.
    /// </summary>
    RegistrationMethod,

    /// <summary>
    /// Records the term used when a user searches for something.
    /// </summary>
    SearchString,

    /// <summary>
    /// Records whether event was successful or unsuccessful. Send nonzero for true.
    /// </summary>
    Success,

    /// <summary>
    /// Of an order, records the final amount after tax, shopping and other fees.
    /// </summary>
    TotalPrice,

    /// <summary>
    /// Records the cumulative value of an order or event, e.g., when aggregating over several purchases.
    /// </summary>
    TotalValue,

    LocationId,

    EarnCreditAmount,

    Subscription,

    CurrentLevel,


    /// <summary>
    /// Records any additional information that may be important for app analytics.
    /// </summary>
    Custom,
}
}
