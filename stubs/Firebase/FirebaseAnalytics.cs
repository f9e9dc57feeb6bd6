// Stand-in for the Firebase Analytics service (Firebase.Analytics): events and settings are accepted and go nowhere.
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
	public partial class FirebaseAnalytics
	{
		/// <summary>
		/// Gives a new object on each call in this stub, unlike Firebase, which returns one shared
		/// instance.
		/// </summary>
		public static FirebaseAnalytics GetInstance(Context context)
		{
			return new FirebaseAnalytics();
		}

		public void SetAnalyticsCollectionEnabled(bool enabled)
		{
		}

		/// <summary>
		/// Drops the event in this stub, while Firebase queues it and uploads it to the Analytics
		/// service.
		/// </summary>
		public void LogEvent(string name, Bundle parameters)
		{
		}

		public void SetUserId(string id)
		{
		}

		/// <summary>
		/// Predefined event names, in the service's snake_case form.
		/// </summary>
		public static partial class Event
		{
			public const string AddPaymentInfo = "add_payment_info";
			public const string AddToCart = "add_to_cart";
			public const string AppOpen = "app_open";
			public const string BeginCheckout = "begin_checkout";
			public const string LevelUp = "level_up";
			public const string Login = "login";
			public const string Search = "search";
			public const string Share = "share";
			public const string SpendVirtualCurrency = "spend_virtual_currency";
			public const string TutorialComplete = "tutorial_complete";
			public const string UnlockAchievement = "unlock_achievement";
			public const string ViewItemList = "view_item_list";
		}

		/// <summary>
		/// Predefined parameter names, in the service's snake_case form.
		/// </summary>
		public static partial class Param
		{
			public const string AchievementId = "achievement_id";
			public const string Campaign = "campaign";
			public const string ContentType = "content_type";
			public const string Currency = "currency";
			public const string GroupId = "group_id";
			public const string ItemId = "item_id";
			public const string Level = "level";
			public const string Medium = "medium";
			public const string Method = "method";
			public const string Price = "price";
			public const string Quantity = "quantity";
			public const string Score = "score";
			public const string SearchTerm = "search_term";
			public const string SignUpMethod = "sign_up_method";
			public const string Source = "source";
			public const string Success = "success";
			public const string Value = "value";
			public const string VirtualCurrencyName = "virtual_currency_name";
		}
	}
}
