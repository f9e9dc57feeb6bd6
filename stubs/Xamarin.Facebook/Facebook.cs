// Stand-in for the Facebook SDK: nobody is logged in, a login comes back canceled, Graph requests get no body and app events go nowhere.
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Facebook.Login;

namespace Xamarin.Facebook
{
	public static partial class FacebookSdk
	{
		public static string ApplicationId { get; set; }
		public static bool AutoLogAppEventsEnabled { get; set; }
		public static bool AutoInitEnabled { get; set; }

		/// <summary>
		/// Does nothing here; the real SDK initializes itself from the given context.
		/// </summary>
		public static void SdkInitialize (Context context)
		{
		}

		public static void FullyInitialize ()
		{
		}
	}

	public partial interface ICallbackManager
	{
		bool OnActivityResult (int requestCode, int resultCode, Intent data);
	}

	public static partial class CallbackManagerFactory
	{
		public static ICallbackManager Create () => new CallbackManager ();
	}

	partial class CallbackManager : Java.Lang.Object, ICallbackManager
	{
		/// <summary>
		/// Always false, so no result reaches any callback; the real manager routes Facebook
		/// activity results to the registered callback.
		/// </summary>
		public bool OnActivityResult (int requestCode, int resultCode, Intent data) => false;
	}

	public partial interface IFacebookCallback
	{
		void OnCancel ();
		void OnError (FacebookException error);
		void OnSuccess (Java.Lang.Object result);
	}

	public partial class FacebookException : Java.Lang.Exception
	{
	}

	public partial class AccessToken : Java.Lang.Object
	{
		public static AccessToken CurrentAccessToken => null;

		public string UserId { get; }
		public string Token { get; }
	}

	public partial class Profile : Java.Lang.Object
	{
		public static Profile CurrentProfile => null;

		public string FirstName { get; }
		public string LastName { get; }
	}

	public enum HttpMethod
	{
		Get,
	}

	public partial class GraphResponse : Java.Lang.Object
	{
		public Org.Json.JSONObject JSONObject { get; }
	}

	public partial class GraphRequest : Java.Lang.Object
	{
		readonly ICallback callback;
		readonly IGraphJSONObjectCallback jsonCallback;

		/// <summary>
		/// The token, graph path and HTTP method are ignored; no request is ever sent.
		/// </summary>
		public GraphRequest (AccessToken accessToken, string graphPath, Bundle parameters, HttpMethod httpMethod, ICallback callback)
		{
			Parameters = parameters;
			this.callback = callback;
		}

		GraphRequest (IGraphJSONObjectCallback callback)
		{
			jsonCallback = callback;
		}

		public Bundle Parameters { get; set; }

		public static GraphRequest NewMeRequest (AccessToken accessToken, IGraphJSONObjectCallback callback) => new GraphRequest (callback);

		// No Graph server answers, so the response carries no body.
		public void ExecuteAsync ()
		{
			var response = new GraphResponse ();
			// Callbacks run at once on the calling thread, before ExecuteAsync returns; the real
			// SDK runs the request in the background and calls back later.
			callback?.OnCompleted (response);
			jsonCallback?.OnCompleted (null, response);
		}

		public partial interface ICallback
		{
			void OnCompleted (GraphResponse response);
		}

		public partial interface IGraphJSONObjectCallback
		{
			void OnCompleted (Org.Json.JSONObject @object, GraphResponse response);
		}
	}
}

namespace Xamarin.Facebook.Login
{
	public partial class LoginManager : Java.Lang.Object
	{
		public static LoginManager Instance { get; } = new LoginManager ();

		IFacebookCallback callback;

		public void RegisterCallback (ICallbackManager callbackManager, IFacebookCallback callback)
		{
			this.callback = callback;
		}

		// No Facebook app is on the device to log in with, so the user comes back not logged in.
		public void LogInWithReadPermissions (Activity activity, System.Collections.Generic.ICollection<string> permissions)
		{
			callback?.OnCancel ();
		}

		/// <summary>
		/// Does nothing, unlike the real manager, which clears the current token and profile.
		/// </summary>
		public void LogOut ()
		{
		}
	}

	public partial class LoginResult : Java.Lang.Object
	{
		public AccessToken AccessToken { get; }
	}
}

namespace Xamarin.Facebook.AppEvents
{
	public partial class AppEventsLogger : Java.Lang.Object
	{
		public static string UserID { get; set; }

		public static AppEventsLogger NewLogger (Context context, string applicationId) => new AppEventsLogger ();

		public static void ActivateApp (Application application)
		{
		}

		public void LogEvent (string eventName, Bundle parameters)
		{
		}

		public void LogEvent (string eventName, double valueToSum, Bundle parameters)
		{
		}

		public void LogPurchase (Java.Math.BigDecimal purchaseAmount, Java.Util.Currency currency, Bundle parameters)
		{
		}
	}
}
