namespace Quarenia.FacebookServices
{
#region Library Documentation
// @library FacebookServices

// @doc:define FacebookAnalyticsEvent enum
/// <summary>
/// Facebook analytics events. A.k.a Facebook App Events as of 2018-01-08.
/// See Facebook docs for <see href="https://developers.facebook.com/docs/app-events/marketing-insights">more information</see>.
/// </summary>
#endregion
public enum FacebookAnalyticsEvent
{
    /// <summary>
    /// Records the achievement of a game level.
    /// For <see cref="FacebookAnalyticsParam.Level"/>, use a numeric string.
    /// </summary>
    AchievedLevel,

    /// <summary>
    /// Records when the app is activated/opened by the user.
    /// </summary>
    ActivatedApp,

    /// <summary>
    /// Records a user clicking a particular advertisement.
    /// </summary>
    AdClick,

    /// <summary>
    /// Records a particular advertisement being shown to a user.
    /// </summary>
    AdImpression,

    /// <summary>
    /// Records when a user adds payment information.
    /// For <see cref="FacebookAnalyticsParam.PaymentInfoAvailable"/>, send a nonzero indicate availability.
    /// </summary>
    AddedPaymentInfo,

    /// <summary>
    /// Records the event of a user adding a product to a shopping cart.
    /// </summary>
    AddedToCart,

    /// <summary>
    /// Records the event of a user adding a product to a wishlist.
    /// </summary>
    AddedToWishlist,

    /// <summary>
    /// Records when a user completes a registration process.
    /// </summary>
    CompletedRegistration,

    /// <summary>
    /// Records the event of a user completing a tutorial.
    /// </summary>
    CompletedTutorial,

    /// <summary>
    /// Records the event of a user contacting the app owner.
    /// </summary>
    Contact,

    /// <summary>
    /// Records a user's customization of a product.
    /// </summary>
    CustomizeProduct,

    /// <summary>
    /// Records when the app is deactivated/closed by the user.
    /// </summary>
    DeactivatedApp,

    /// <summary>
    /// Records when a user makes a donation.
    /// </summary>
    Donate,

    /// <summary>
    /// Records the event of a user initiating a checkout flow.
    /// </summary>
    InitiatedCheckout,

    /// <summary>
    /// Records when a user completes a purchase.
    /// For <see cref="FacebookAnalyticsParam.Currency"/>, see
    /// <see href="https://developers.facebook.com/docs/marketing-api/currencies">supporting currency codes</see>.
    /// </summary>
    Purchased,

    /// <summary>
    /// Records when a user rates an item.
    /// </summary>
    Rated,

    /// <summary>
    /// Records the event of a user performing a search.
    /// </summary>
    Searched,

    /// <summary>
    /// Records a user spending "hard" (real-life-currency-purchased) credits in the app.
    /// </summary>
    SpentCredits,

    /// <summary>
    /// Records when a user starts a free trial.
    /// </summary>
    StartTrial,

    /// <summary>
    /// Records the event of a user submitting an application (such as through job posting).
    /// </summary>
    SubmitApplication,

    /// <summary>
    /// Records when a user subscribes (e.g. for paid service).
    /// </summary>
    Subscribe,

    /// <summary>
    /// Records the achievement of an in-app achievement.
    /// </summary>
    UnlockedAchievement,

    /// <summary>
    /// Records a user viewing a particular content piece of the app,
    /// e.g. a product page or a videos.
    /// </summary>
    ViewedContent,


    /// <summary>
    /// Records any event not explicitly defined as a FacebookAnalyticsEvent.
    /// The event name should be specified using the
    /// parameter named <see cref="FacebookAnalyticsParam.Custom"/>.
    /// </summary>
    Custom,
}
}
