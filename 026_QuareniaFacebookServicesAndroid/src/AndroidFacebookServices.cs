/*
 * Wraps the Facebook Android SDK as a single process-wide instance that handles login, friends
 * lookup, friend picture URLs and analytics logging. Initialize builds the instance, and the
 * constructor reads the app id from manifest metadata, registers a login callback and restores any
 * cached session. Login and each Graph request give a nested callback a TaskCompletionSource and
 * await its task, then store the result and raise events. Activity results reach the login
 * callback only through OnActivityResult, which the constructor hooks to the native environment.
 * The analytics calls turn enum keys into SDK strings through the two name maps, build a Bundle
 * and pass it to the shared events logger.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Facebook;
using Xamarin.Facebook.AppEvents;
using Xamarin.Facebook.Login;
using ObjectsConverter = Quarenia.Native.Android.ObjectsConverter;
using Activity = Android.App.Activity;
using Application = Android.App.Application;
using Android.OS;
using Android.Runtime;

namespace Quarenia.FacebookServices.Android
{
	public class AndroidFacebookServices
	{
		#region Public Members

		/// <summary>
		/// An event missing from this map throws KeyNotFoundException in LogEvent.
		/// </summary>
		public static readonly Dictionary<FacebookAnalyticsEvent, string> EventNameMap =
			new Dictionary<FacebookAnalyticsEvent, string>
			{
				{FacebookAnalyticsEvent.AchievedLevel,"fb_mobile_level_achieved"},
				{FacebookAnalyticsEvent.Donate,"Donate"},
				{FacebookAnalyticsEvent.DeactivatedApp,"fb_mobile_deactivate_app"},
				{FacebookAnalyticsEvent.CustomizeProduct,"CustomizeProduct"},
				{FacebookAnalyticsEvent.Contact,"Contact"},
				{FacebookAnalyticsEvent.CompletedRegistration,"fb_mobile_complete_registration"},
				{FacebookAnalyticsEvent.AdImpression,"AdImpression"},
				{FacebookAnalyticsEvent.AdClick,"AdClick"},
				{FacebookAnalyticsEvent.AddedToWishlist,"fb_mobile_add_to_wishlist"},
				{FacebookAnalyticsEvent.AddedToCart,"fb_mobile_add_to_cart"},
				{FacebookAnalyticsEvent.AddedPaymentInfo,"fb_mobile_add_payment_info"},
				{FacebookAnalyticsEvent.ActivatedApp,"fb_mobile_activate_app"},
				{FacebookAnalyticsEvent.CompletedTutorial,"fb_mobile_tutorial_completion"},
				{FacebookAnalyticsEvent.UnlockedAchievement,"fb_mobile_achievement_unlocked"},
				{FacebookAnalyticsEvent.SubmitApplication,"SubmitApplication"},
				{FacebookAnalyticsEvent.StartTrial,"StartTrial"},
				{FacebookAnalyticsEvent.Subscribe,"Subscribe"},
				{FacebookAnalyticsEvent.Searched,"fb_mobile_search"},
				{FacebookAnalyticsEvent.Rated,"fb_mobile_rate"},
				{FacebookAnalyticsEvent.Purchased,"fb_mobile_purchase"},
				{FacebookAnalyticsEvent.SpentCredits,"fb_mobile_spent_credits"},
				{FacebookAnalyticsEvent.ViewedContent,"fb_mobile_content_view"}
			};

		/// <summary>
		/// Maps enum parameters to SDK parameter names. Price, TotalValue, TotalPrice and
		/// RatingGiven all map to "_valueToSum", so if more than one of them is passed they
		/// collapse into one key and only one value survives.
		/// </summary>
		public static readonly Dictionary<FacebookAnalyticsParam, string> ParamsNameMap =
			new Dictionary<FacebookAnalyticsParam, string>
			{
				{FacebookAnalyticsParam.AdType,"ad_type"},
				{FacebookAnalyticsParam.Content,"fb_content"},
				{FacebookAnalyticsParam.ContentId,"fb_content_id"},
				{FacebookAnalyticsParam.ContentType,"fb_content_type"},
				{FacebookAnalyticsParam.Currency,"fb_currency"},
				{FacebookAnalyticsParam.Description,"fb_description"},
				{FacebookAnalyticsParam.Level,"fb_level"},
				{FacebookAnalyticsParam.MaxRatingValue,"fb_max_rating_value"},
				{FacebookAnalyticsParam.NumItems,"fb_num_items"},
				{FacebookAnalyticsParam.OrderId,"fb_order_id"},
				{FacebookAnalyticsParam.TotalValue,"_valueToSum"},
				{FacebookAnalyticsParam.PaymentInfoAvailable,"fb_payment_info_available"},
				{FacebookAnalyticsParam.RegistrationMethod,"fb_registration_method"},
				{FacebookAnalyticsParam.Price,"_valueToSum"},
				{FacebookAnalyticsParam.SearchString,"fb_search_string"},
				{FacebookAnalyticsParam.Success,"fb_success"},
				{FacebookAnalyticsParam.RatingGiven,"_valueToSum"},
				{FacebookAnalyticsParam.TotalPrice,"_valueToSum"}
			};

		public static AndroidFacebookServices Instance { get; private set; }

		public event Action Logging;
		public event Action LoggedIn;
		public event Action LoggedOut;
		public event Action<Exception> LoggingError;
		public event Action LoggingCanceled;

		public event Action FriendsListRequestReceived;
		public event Action FriendsListRequestError;

		public FacebookLoginResult LoginResult { get; private set; }

		public List<FacebookProfile> Friends { get; private set; }

		/// <summary>
		/// This is true only after a successful Login or after SetSavedProfile has restored a
		/// cached session. Logout makes it false again by setting LoginResult to null.
		/// </summary>
		public bool IsUserLoggedIn => LoginResult?.LoginState == LoginState.Success;

		public void LogEvent(
			FacebookAnalyticsEvent eventType,
			Dictionary<FacebookAnalyticsParam, object> @params,
			double? valueToSum)
		{
			// GetNamedParamsDictionary silently drops any parameter that has no entry in
			// ParamsNameMap.
			LogEvent(EventNameMap[eventType], GetNamedParamsDictionary(@params), valueToSum);
		}

		public void LogEvent(
			FacebookAnalyticsEvent eventType,
			Dictionary<FacebookAnalyticsParam, object> @params,
			Dictionary<string, object> additionalParams,
			double? valueToSum)
		{
			// When a key appears in both dictionaries, the named parameter wins over
			// additionalParams (see MergeParams).
			LogEvent(EventNameMap[eventType], MergeParams(@params, additionalParams), valueToSum);
		}

		public void LogEvent(string eventName, Dictionary<string, object> @params, double? valueToSum = null)
		{
			var bundle = ObjectsConverter.DictionaryToBundle(@params);

			// A value selects the SDK overload that records a numeric amount with the event, while
			// null logs the event alone.
			if (valueToSum != null)
			{
				eventsLogger.LogEvent(eventName, valueToSum.Value, bundle);
			}
			else
			{
				eventsLogger.LogEvent(eventName, bundle);
			}
		}

		public void LogPurchase(
			Dictionary<FacebookAnalyticsParam, object> @params,
			Java.Math.BigDecimal purchaseAmount,
			Java.Util.Currency currency)
		{
			var bundle = ObjectsConverter.DictionaryToBundle(GetNamedParamsDictionary(@params));

			eventsLogger.LogPurchase(purchaseAmount, currency, bundle);
		}

		public void LogPurchase(
			Dictionary<FacebookAnalyticsParam, object> @params,
			Dictionary<string, object> additionalParams,
			Java.Math.BigDecimal purchaseAmount,
			Java.Util.Currency currency)
		{
			var bundle = ObjectsConverter.DictionaryToBundle(MergeParams(@params, additionalParams));

			eventsLogger.LogPurchase(purchaseAmount, currency, bundle);
		}

		#endregion

		#region Private members

		/// <summary>
		/// Receives the activity results forwarded by OnActivityResult. Once the constructor
		/// registers it with LoginManager, it routes login outcomes to loginCallback.
		/// </summary>
		private readonly ICallbackManager callbackManager = CallbackManagerFactory.Create();

		private readonly string[] permissions;

		private readonly Activity activity;

		private readonly LoginCallback loginCallback;

		/// <summary>
		/// Created in the constructor from the manifest app id. Every LogEvent and LogPurchase call
		/// goes through it.
		/// </summary>
		private AppEventsLogger eventsLogger;

		/// <summary>
		/// Set by ActivateApp. Until then, the Resumed handler does not report app activation.
		/// </summary>
		private bool isActivated;

		private Dictionary<string, object> MergeParams(
			Dictionary<FacebookAnalyticsParam, object> @params,
			Dictionary<string, object> additionalParams)
		{
			// additionalParams is copied first so that the named keys written below overwrite it.
			// For example, additional {"fb_level": 3} combined with {Level: 5} gives fb_level = 5.
			var merged = new Dictionary<string, object>(additionalParams);

			foreach (var (name, value) in GetNamedParamsDictionary(@params))
			{
				merged[name] = value;
			}

			return merged;
		}

		private Dictionary<string, object> GetNamedParamsDictionary(Dictionary<FacebookAnalyticsParam, object> @params)
		{
			var named = new Dictionary<string, object>();

			foreach (var (param, value) in @params)
			{
				if (ParamsNameMap.ContainsKey(param))
				{
					named[ParamsNameMap[param]] = value;
				}
			}

			return named;
		}

		/// <summary>
		/// Throws if the manifest lacks the app id. The app id is set on FacebookSdk before
		/// SdkInitialize, and the login callback is registered before any Login call can run.
		/// </summary>
		private AndroidFacebookServices()
		{
			if (!TryGetFacebookAppId(out var facebookAppId))
			{
				throw new Exception("Couldn't find facebook app id");
			}

			FacebookSdk.ApplicationId = facebookAppId;

			if (!TryGetFacebookPermissions(out permissions))
			{
				throw new Exception("Couldn't find facebook permissions");
			}

			loginCallback = new LoginCallback();

			FacebookSdk.SdkInitialize(Application.Context);

			LoginManager
				.Instance
				.RegisterCallback(callbackManager, loginCallback);

			eventsLogger = AppEventsLogger.NewLogger(Application.Context, facebookAppId);
			// This runs on a background task and is not awaited, so LoginResult can still be null
			// for a short time after Initialize returns.
			SetSavedProfile();

			// Reports app activation every time an activity resumes, but only after ActivateApp
			// has switched it on.
			Native.Android.NativeEnvironment.Instance.ActivityDelegate.Resumed += (activity) =>
			{
				if (isActivated)
				{
					AppEventsLogger.ActivateApp(activity.Application);
				}
			};

			// This forwarding is the only way login results reach callbackManager and, through it,
			// loginCallback.
			Native.Android.NativeEnvironment.Instance.ActivityDelegate.ActivityResult += OnActivityResult;
		}

		public void ActivateApp()
		{
			isActivated = true;

			AppEventsLogger.ActivateApp(Native.Android.NativeEnvironment.Instance.Activity.Application);
		}

		private bool TryGetFacebookAppId(out string key)
		{
			key = null;

			var appInfo = Native.Android.NativeEnvironment.Instance.Activity
				.PackageManager.GetApplicationInfo(
					Native.Android.NativeEnvironment.Instance.Activity.PackageName, global::Android.Content.PM.PackageInfoFlags.MetaData);

			var bundle = appInfo.MetaData;

			// Reads the application's manifest meta-data, which the constructor requires to
			// contain this key.
			if (bundle.ContainsKey("com.facebook.sdk.ApplicationId"))
			{
				key = bundle.GetString("com.facebook.sdk.ApplicationId");
				return true;
			}

			return false;
		}

		/// <summary>
		/// Always succeeds, returning the fixed read permissions that Login requests.
		/// </summary>
		private bool TryGetFacebookPermissions(out string[] permissions)
		{
			permissions = new[]
			{
				"public_profile",
				"email"
			};

			return true;
		}

		public void OnActivityResult(int requestCode, global::Android.App.Result resultCode, global::Android.Content.Intent data)
		{
			// The result code is cast to int to match the SDK's signature.
			callbackManager?.OnActivityResult(requestCode, (int) resultCode, data);
		}

		public async void Login()
		{
			if (IsUserLoggedIn)
			{
				return;
			}

			// A TaskCompletionSource completes only once, so each login attempt gets a fresh one
			// for loginCallback to complete.
			loginCallback.CompletionSource = new TaskCompletionSource<FacebookLoginResult>();

			LoginManager
				.Instance
				.LogInWithReadPermissions(
					Native.Android.NativeEnvironment
						.Instance
						.Activity,
					permissions);

			// This event is raised after the login UI has been requested, before the outcome is
			// known.
			Logging?.Invoke();

			// loginCallback completes this task from OnCancel, from OnError, or from the me
			// request's OnCompleted that follows OnSuccess.
			LoginResult = await loginCallback.CompletionSource.Task;

			switch (LoginResult.LoginState)
			{
				case LoginState.Success:
					LoggedIn?.Invoke();
					break;
				case LoginState.Canceled:
					LoggingCanceled?.Invoke();
					break;
				case LoginState.Failed:
					// ErrorString holds either the SDK exception message or the missing-data text
					// set by LoginCallback.
					LoggingError?.Invoke(new Exception(LoginResult.ErrorString));
					break;
			}
		}

		public void Logout()
		{
			if (!IsUserLoggedIn)
			{
				return;
			}

			LoginManager.Instance.LogOut();
			LoginResult = null;

			LoggedOut?.Invoke();
		}

		public async void RequestFriendsList()
		{
			// With no session, this returns without raising either event.
			if (!IsUserLoggedIn || AccessToken.CurrentAccessToken == null)
			{
				return;
			}
			
			var friendsRequestCallback = new FriendsRequestCallback();

			// The profile id comes from LoginResult, which both the login path and SetSavedProfile
			// fill from the access token's user id.
			var request = new GraphRequest(
				AccessToken.CurrentAccessToken,
				$"{LoginResult.CurrentProfile.Id}/friends",
				new Bundle(),
				HttpMethod.Get,
				friendsRequestCallback);

			request.ExecuteAsync();

			var friends = await friendsRequestCallback.CompletionSource.Task;

			// Null marks a missing response. A response without a data array gives an empty list,
			// which counts as success.
			if (friends == null)
			{
				FriendsListRequestError?.Invoke();
				return;
			}

			Friends = friends;
			FriendsListRequestReceived?.Invoke();
		}

		public async void RequestFriendPictureUrl(string friendId, int height, int width, Action<string> callback)
		{
			// With no session, the callback is never invoked.
			if (!IsUserLoggedIn || AccessToken.CurrentAccessToken == null)
			{
				return;
			}

			var parameters = new Bundle();
			parameters.PutString("type", "normal");
			// redirect=false makes the picture endpoint return JSON containing data.url instead of
			// the image itself, and FriendPictureUrlCallback parses that JSON.
			parameters.PutBoolean("redirect", false);
			parameters.PutInt("height", height);
			parameters.PutInt("width", width);

			var friendPictureUrlCallback = new FriendPictureUrlCallback();

			var request = new GraphRequest(
				AccessToken.CurrentAccessToken,
				$"{friendId}/picture",
				parameters,
				HttpMethod.Get,
				friendPictureUrlCallback);

			request.ExecuteAsync();

			var url = await friendPictureUrlCallback.CompletionSource.Task;

			// url is null when the response, its data object or its url field is missing.
			callback.Invoke(url);
		}

		/// <summary>
		/// Restores a session from the SDK's cached access token and profile, so IsUserLoggedIn can
		/// be true without calling Login.
		/// </summary>
		private async void SetSavedProfile()
		{
			await Task.Factory.StartNew(() =>
			{
				var accessToken = AccessToken.CurrentAccessToken;

				if (accessToken != null && Profile.CurrentProfile != null)
				{
					LoginResult = new FacebookLoginResult
					{
						CurrentProfile = new FacebookProfile
						{
							Name = Profile.CurrentProfile.FirstName + Profile.CurrentProfile.LastName,
							Id = AccessToken.CurrentAccessToken.UserId,
						},
						Token = AccessToken.CurrentAccessToken.Token,
						LoginState = LoginState.Success,
					};
				}
			});
		}

		/// <summary>
		/// Creates the singleton. A second call throws instead of registering the callbacks and
		/// handlers again.
		/// </summary>
		public static void Initialize()
		{
			if (Instance != null)
			{
				throw new InvalidOperationException($"{nameof(AndroidFacebookServices)} already initialized");
			}

			Instance = new AndroidFacebookServices();
		}

		private class FriendPictureUrlCallback
			: Java.Lang.Object, GraphRequest.ICallback
		{
			public TaskCompletionSource<string> CompletionSource { get; set; }

			public FriendPictureUrlCallback()
			{
				CompletionSource = new TaskCompletionSource<string>();
			}

			public void OnCompleted(GraphResponse response)
			{
				if (response?.JSONObject == null)
				{
					CompletionSource.TrySetResult(null);
					return;
				}

				// The `as` cast gives null when data is not a JSON object, and the result is then
				// null.
				var data = response.JSONObject.Has("data")
					? response.JSONObject.Get("data") as Org.Json.JSONObject
					: null;

				CompletionSource.TrySetResult(data != null && data.Has("url") ? data.GetString("url") : null);
			}
		}

		private class FriendsRequestCallback
			: Java.Lang.Object, GraphRequest.ICallback
		{
			public TaskCompletionSource<List<FacebookProfile>> CompletionSource { get; set; }

			public FriendsRequestCallback()
			{
				CompletionSource = new TaskCompletionSource<List<FacebookProfile>>();
			}

			public void OnCompleted(GraphResponse response)
			{
				if (response?.JSONObject == null)
				{
					CompletionSource.TrySetResult(null);
					return;
				}

				var dataArray = response.JSONObject.Has("data")
					? response.JSONObject.Get("data") as Org.Json.JSONArray
					: null;

				var friends = new List<FacebookProfile>();

				// size is 0 when data is missing or is not an array, so the loop is skipped and an
				// empty list is returned.
				for (int i = 0, size = dataArray?.Length() ?? 0; i < size; i++)
				{
					var profile = dataArray.GetJSONObject(i);
					// A missing name or id field becomes null on the profile instead of causing a
					// failure.
					var name = profile.Has("name") ? profile.GetString("name") : null;
					var id = profile.Has("id") ? profile.GetString("id") : null;
					friends.Add(new FacebookProfile
					{
						Name = name,
						Id = id
					});
				}

				CompletionSource.TrySetResult(friends);
			}
		}

		/// <summary>
		/// Acts both as the LoginManager callback and as the callback of the me request that
		/// OnSuccess issues, so one CompletionSource covers the whole login.
		/// </summary>
		private class LoginCallback
			: Java.Lang.Object,
				GraphRequest.ICallback,
				GraphRequest.IGraphJSONObjectCallback,
				IFacebookCallback
		{
			public TaskCompletionSource<FacebookLoginResult> CompletionSource { get; set; }

			public LoginCallback()
			{
				CompletionSource = new TaskCompletionSource<FacebookLoginResult>();
			}

			public void OnCancel()
			{
				CompletionSource?.TrySetResult(new FacebookLoginResult
				{
					LoginState = LoginState.Canceled
				});
			}

			public void OnError(FacebookException exception)
			{
				CompletionSource?.TrySetResult(new FacebookLoginResult
				{
					LoginState = LoginState.Failed,
					ErrorString = exception?.Message
				});
			}

			/// <summary>
			/// The me request calls this overload. The JSON is read from response, and the object
			/// argument is not used.
			/// </summary>
			public void OnCompleted(Org.Json.JSONObject @object, GraphResponse response)
			{
				OnCompleted(response);
			}

			public void OnCompleted(GraphResponse response)
			{
				if (response?.JSONObject == null)
				{
					CompletionSource?.TrySetResult(new FacebookLoginResult
					{
						LoginState = LoginState.Failed,
						ErrorString = "Unexpected invalidation of data"
					});
					return;
				}

				// Name uses the cached SDK profile's first name if present, then the response's
				// first_name, then an empty string. ImageUrl follows picture.data.url from the
				// large picture requested in OnSuccess.
				var result = new FacebookLoginResult
				{
					CurrentProfile = new FacebookProfile
					{
						Name = Profile.CurrentProfile?.FirstName ?? response.JSONObject.GetString("first_name") ?? "",
						Email = response.JSONObject.Has("email") ? response.JSONObject.GetString("email") : string.Empty,
						ImageUrl = response.JSONObject.GetJSONObject("picture")?.GetJSONObject("data")?.GetString("url"),
						Id = AccessToken.CurrentAccessToken.UserId
					},
					Token = AccessToken.CurrentAccessToken.Token,
					LoginState = LoginState.Success,
				};

				CompletionSource?.TrySetResult(result);
			}

			public void OnSuccess(Java.Lang.Object result)
			{
				var loginResult = result.JavaCast<Xamarin.Facebook.Login.LoginResult>();

				if (loginResult == null)
				{
					return;
				}

				var parameters = new Bundle();
				// Requests exactly the fields that OnCompleted reads: id, email, picture URL and
				// first_name.
				parameters.PutString("fields", "id,email,picture.type(large),first_name");

				// Passing this sends the Graph response back to OnCompleted, which completes the
				// login task.
				var request = GraphRequest.NewMeRequest(loginResult.AccessToken, this);
				request.Parameters = parameters;
				request.ExecuteAsync();
			}
		}

		#endregion
	}
}
