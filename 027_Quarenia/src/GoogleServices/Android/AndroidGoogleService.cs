/*
 * Keeps one Google One Tap sign-in session on Android, restores it from secure storage at startup
 * and writes it back whenever it changes. Initialize creates the single instance, and Activate
 * builds the sign-in client before reading stored values, so a saved account is back in
 * CurrentAccount at once. Login starts BeginSignIn. GoogleSignInListener then either launches the
 * returned intent tagged with ActivityRequestCode, or calls back at once on failure or cancel. The
 * activity-result handler turns the returned credential into a GoogleAccount. Listener and
 * activity-result work is run through the injected main-thread action before it touches any state.
 */
#region

using System;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.Identity;
using Android.Gms.Tasks;
using Java.Lang;
using Quarenia.GoogleServices;
using Quarenia.Native.Android;
using Plugin.SecureStorage;
using static Android.Gms.Auth.Api.Identity.BeginSignInRequest;
using Exception = System.Exception;

#endregion

namespace Quarenia.GoogleServices.Android
{
    public class AndroidGoogleService : IGoogleService
    {
        /// <summary>
        /// Request code put on the sign-in intent; the activity-result handler ignores results
        /// carrying any other code.
        /// </summary>
        internal const int ActivityRequestCode = 666;
        /// <summary>
        /// Secure storage keys for the three GoogleAccount fields; only the user id key decides
        /// whether a saved session is restored.
        /// </summary>
        private const string googleUserIdKey = "quareniaGoogleUserId";
        private const string googleUserNameKey = "quareniaGoogleUserName";
        private const string googleEmailKey = "quareniaGoogleUserEmail";
        
        private readonly string serverClientId;
        /// <summary>
        /// Runs the given action on the UI thread; each listener and activity-result callback goes
        /// through it.
        /// </summary>
        private readonly Action<Action> invokeOnMainThreadAction;
        

        public static AndroidGoogleService Instance { get; private set; }

        private static Activity Activity => NativeEnvironment.Instance.Activity;

        public GoogleAccount CurrentAccount { get; private set; }

        private bool IsUserLoggedIn => CurrentAccount != null;

        private ISignInClient oneTapSignInClient;

        private AndroidGoogleService(string serverClientId, Action<Action> invokeOnMainThreadAction)
        {
            this.serverClientId = serverClientId;
            this.invokeOnMainThreadAction = invokeOnMainThreadAction;
        }

        private void Activate()
        {
            // Login and Logout both use this client, so Activate has to run before either of them.
            oneTapSignInClient = Identity.GetSignInClient(Activity);
            CheckAuthorization();
        }

        private void CheckAuthorization()
        {
            // With no saved id, CurrentAccount stays null; name and email are read only when the
            // id key exists.
            if (!CrossSecureStorage.Current.HasKey(googleUserIdKey))
                return;
            
            
            CurrentAccount = new GoogleAccount(CrossSecureStorage.Current.GetValue(googleUserIdKey), 
                CrossSecureStorage.Current.GetValue(googleUserNameKey),
                CrossSecureStorage.Current.GetValue(googleEmailKey));
        }

        private void UpdateStorage()
        {
            // A null account deletes all three keys, so the next start restores no session.
            if (CurrentAccount == null)
            {
                CrossSecureStorage.Current.DeleteKey(googleUserIdKey);
                CrossSecureStorage.Current.DeleteKey(googleUserNameKey);
                CrossSecureStorage.Current.DeleteKey(googleEmailKey);
                return;
            }
            
            CrossSecureStorage.Current.SetValue(googleUserIdKey, CurrentAccount.UserId);
            CrossSecureStorage.Current.SetValue(googleUserNameKey, CurrentAccount.Name);
            CrossSecureStorage.Current.SetValue(googleEmailKey, CurrentAccount.Email);
        }

        /// <summary>
        /// The callback runs once the flow ends, whether or not a credential was obtained, so
        /// callers read CurrentAccount to learn the outcome; an already restored account skips the
        /// flow entirely.
        /// </summary>
        void IGoogleService.Login(Action callback)
        {   
            if (IsUserLoggedIn)
            {
                callback?.Invoke();
            }
            else
            {
                // Shared end of the flow, reached from the activity result and from the listener's
                // failure and cancel paths.
                void OnLoginSuccess()
                {
                    // Unlisten.
                    NativeEnvironment.Instance.ActivityDelegate.ActivityResult -= OnActivityResult;
                    callback?.Invoke();
                }
                
                void OnActivityResult(int code, Result resultCode, Intent data)
                {
                    invokeOnMainThreadAction.Invoke(() =>
                    {
                        // Results of other activities also arrive here; they are ignored and the
                        // handler stays subscribed.
                        if (code != ActivityRequestCode)
                            return;

                        switch (resultCode)
                        {
                            // FirstUser is treated like Ok; both read the credential from the
                            // returned intent.
                            case Result.FirstUser:
                            case Result.Ok:
                                var credentials = oneTapSignInClient.GetSignInCredentialFromIntent(data);
                                
                                if (credentials != null)
                                {
                                    CurrentAccount = new GoogleAccount(credentials.Id, credentials.DisplayName, credentials.Id);
                                    // Persisting right away lets CheckAuthorization restore this
                                    // account on the next start.
                                    UpdateStorage();
                                }
                                
                                break;
                            // CurrentAccount is left unchanged, but the flow still reaches
                            // OnLoginSuccess below.
                            case Result.Canceled:
                                break; // Do nothing.
                            default:
                                // An unexpected result code throws inside the main-thread action
                                // before OnLoginSuccess, so the handler stays subscribed and the
                                // callback is not called.
                                throw new ArgumentOutOfRangeException(nameof(resultCode), resultCode, null);
                        }
                        
                        OnLoginSuccess();
                    });
                }

                // Subscribed before the request starts, so the handler is in place before the
                // listener can launch the sign-in intent.
                IActivityDelegate.ActivityResultDelegate delegateReference = OnActivityResult;
                NativeEnvironment.Instance.ActivityDelegate.ActivityResult += delegateReference;

                // OnLoginSuccess is passed as the failure action, so a failed or canceled
                // BeginSignIn ends the flow without any activity result.
                GoogleSignInListener listener = new GoogleSignInListener(OnLoginSuccess, invokeOnMainThreadAction);

                // Asks for a Google ID token for the server client id; with
                // FilterByAuthorizedAccounts false, accounts not yet used with the app are offered
                // too.
                BeginSignInRequest signInRequest = BeginSignInRequest.InvokeBuilder()
                    .SetGoogleIdTokenRequestOptions(GoogleIdTokenRequestOptions.InvokeBuilder()
                        .SetSupported(true)
                        .SetServerClientId(serverClientId)
                        .SetFilterByAuthorizedAccounts(false)
                        .Build())
                    .Build();
                
                // One listener object handles success, cancel and failure, each registered against
                // the current Activity.
                oneTapSignInClient.BeginSignIn(signInRequest)
                    .AddOnSuccessListener(Activity, listener)
                    .AddOnCanceledListener(Activity, listener)
                    .AddOnFailureListener(Activity, listener);
            }
        }

        void IGoogleService.Logout()
        {
            // Logout user from device.
            oneTapSignInClient.SignOut();
            // Make local CurrentAccount to be null
            CurrentAccount = null;
            // Deleting the stored keys keeps CheckAuthorization from restoring the account after a
            // restart.
            UpdateStorage();
        }

        /// <summary>
        /// Call once, after NativeEnvironment has an Activity, because Activate reads it; a second
        /// call throws.
        /// </summary>
        public static void Initialize(string serverClientId, Action<Action> invokeOnMainThreadAction)
        {
            if (Instance != null)
            {
                throw new InvalidOperationException("AndroidGoogleService already initialized");
            }

            Instance = new AndroidGoogleService(serverClientId, invokeOnMainThreadAction);
            Instance.Activate();
        }
    }
    
    /// <summary>
    /// Listener for events during BeginSignIn() call.
    /// </summary>
    public class GoogleSignInListener : Java.Lang.Object, IOnSuccessListener, IOnFailureListener, IOnCanceledListener
    {
        /// <summary>
        /// Called when BeginSignIn fails or is canceled; success launches the pending intent
        /// instead.
        /// </summary>
        private readonly Action failedCallback;
        private readonly Action<Action> invokeOnMainThreadAction;

        public GoogleSignInListener(Action failedCallback, Action<Action> invokeOnMainThreadAction)
        {
            this.failedCallback = failedCallback;
            this.invokeOnMainThreadAction = invokeOnMainThreadAction;
        }

        void IOnSuccessListener.OnSuccess(Java.Lang.Object result)
        {
            invokeOnMainThreadAction(() =>
            {
                // A result of any other type throws on the UI thread and nothing is launched.
                if (!(result is BeginSignInResult r))
                    throw new Exception("Can't cast OnSuccess() result to BeginSignInResult at AndroidGoogleService");

                // The intent's result comes back through the activity delegate with
                // ActivityRequestCode, where AndroidGoogleService's handler finishes the login.
                NativeEnvironment.Instance.Activity.StartIntentSenderForResult(r.PendingIntent.IntentSender, AndroidGoogleService.ActivityRequestCode, null, ActivityFlags.None, ActivityFlags.None, 0);
            });
        }

        void IOnFailureListener.OnFailure(Java.Lang.Exception e)
        {
            invokeOnMainThreadAction(() =>
            {
                failedCallback?.Invoke();
            });
        }

        void IOnCanceledListener.OnCanceled()
        {
            invokeOnMainThreadAction(() =>
            {
                failedCallback?.Invoke();
            });
        }
    }
}
