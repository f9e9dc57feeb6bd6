/*
 * Wraps Google Play Games sign-in and achievements on Android behind one static instance whose
 * Status raises Changed on each transition. Construction tries a silent sign-in and subscribes to
 * activity results. SignIn launches the interactive sign-in intent, whose result comes back
 * through OnActivityResult to HandleSignIntent. Both paths pass the account to
 * HandleSignInAccount, which builds the account record and the achievements and games clients,
 * then set Status to Connected or Disconnected. Achievement calls do nothing unless connected, and
 * SignOut disposes the clients.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Games;
using Android.Gms.Tasks;
using Android.OS;
using Android.Views;
using Quarenia.GoogleServices;
using Quarenia.Native.Android;

namespace Quarenia.Native.Android.PlayGamesServices
{
    public class PlayGamesServices
    {
        //RequestCode for PlayGames sign in intent
        private const int RC_SIGN_IN = 9001;

        //RequestCode for PlayGames achievement request
        private const int RC_ACHIEVEMENT_UI = 9002;

        private readonly string serverClientId;
        /// <summary>
        /// Starts at Initializing, the enum's default value, until the silent sign-in finishes.
        /// </summary>
        private ServicesStatus status;

        public static PlayGamesServices Instance { get; private set; }
        private static Activity Activity => NativeEnvironment.Instance.Activity;
        /// <summary>
        /// When null, popups attach to the window's content view.
        /// </summary>
        public int? ViewForPopupId { get; set; } = null;
        public GravityFlags GravityForPopups { get; set; } = GravityFlags.Top | GravityFlags.CenterHorizontal;

        public enum ServicesStatus
        {
            Initializing,
            Disconnected,
            SigningIn,
            Connected
        }

        public event Action Changed;
        
        public ServicesStatus Status
        {
            get => status;
            set
            {
                // Assigning the current value again raises no Changed event.
                if (status != value)
                {
                    status = value;
                    Changed?.Invoke();
                }
            }
        }

        public bool IsConnected => Status == ServicesStatus.Connected;
        private QuareniaPlayGamesAccount userAccount;
        public QuareniaPlayGamesAccount UserAccount => userAccount;
        private GoogleSignInOptions signInOptions;
        private IAchievementsClient achievementsClient;
        private IGamesClient gamesClient;

        protected PlayGamesServices(string serverClientId)
        {
            this.serverClientId = serverClientId;
            //GetServerAuthCode() is *absolutely necessary* internaly by GoogleSignInAccount.
            signInOptions = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultGamesSignIn)
                .RequestServerAuthCode(serverClientId)
                .Build();
            // Runs after signInOptions is built because it uses them; being async void, it lets
            // the constructor return while Status is still Initializing.
            SignInSilently();
            // Stays subscribed for the instance's lifetime; only RC_SIGN_IN results are acted on.
            NativeEnvironment.Instance.ActivityDelegate.ActivityResult += OnActivityResult;
        }

        //Initiate Sign-In Flow.
        public void SignIn()
        {
            if (Status != ServicesStatus.Disconnected) return; //PlayGamesServices is already Connected or SigningIn
            // Setting SigningIn first makes repeated calls return early until HandleSignIntent
            // settles the status; calls made while Initializing are dropped the same way.
            Status = ServicesStatus.SigningIn;
            GoogleSignInClient signInClient = GoogleSignIn.GetClient(Activity, signInOptions);
            Intent intent = signInClient.SignInIntent;
            Activity.StartActivityForResult(intent, RC_SIGN_IN);
        }

        /// <summary>
        /// async void: the account and clients are cleared only after the Google sign-out
        /// completes, and Changed fires last.
        /// </summary>
        public async void SignOut()
        {
            if (!IsConnected) return;
            GoogleSignInClient signInClient = GoogleSignIn.GetClient(Activity, signInOptions);            
            await signInClient.SignOutAsync();
            userAccount = null;
            achievementsClient?.Dispose();
            achievementsClient = null;
            gamesClient?.Dispose();
            gamesClient = null;
            Status = ServicesStatus.Disconnected;
        }

        public void DisplayAchievements()
        {
            // Calls made while not connected are dropped, not queued.
            if (!IsConnected) return;
            achievementsClient.GetAchievementsIntent().AddOnSuccessListener(new GetAchievmentsListener());
        }

        public void UnlockAchievement(string achievementId)
        {
            if (!IsConnected) return;
            achievementsClient.Unlock(achievementId);
        }

        public void IncrementAchievement(string achievementId, int progress)
        {
            if (!IsConnected) return;
            // progress is passed to the Play Games client as the number of steps to add.
            achievementsClient.Increment(achievementId, progress);            
        }
      
        private void SetupGamesClient(IGamesClient client)
        {
            client.SetGravityForPopups((int)GravityForPopups);
            // Without a ViewForPopupId, the root content view is used as the popup anchor.
            client.SetViewForPopups(Activity.FindViewById<View>(ViewForPopupId ?? Window.IdAndroidContent));
        }

        private async void SignInSilently()
        {
            if (IsConnected) return;                      
            GoogleSignInAccount signedInAccount = null;
            GoogleSignInClient signInClient = GoogleSignIn.GetClient(Activity, signInOptions);
            try
            {
                // Throws when there is no earlier sign-in; the account then stays null and Status
                // becomes Disconnected.
                signedInAccount = await signInClient.SilentSignInAsync();
            }
            catch
            {
                //Silently failed (User hasn't SignIn with the app yet)
            }
            HandleSignInAccount(signedInAccount);
            Status = signedInAccount != null ? ServicesStatus.Connected : ServicesStatus.Disconnected;
        }

        private async void HandleSignIntent(Intent data)
        {
            GoogleSignInAccount signedInAccount = null;
            try
            {
                signedInAccount = await GoogleSignIn.GetSignedInAccountFromIntentAsync(data);
                HandleSignInAccount(signedInAccount);
            }
            catch
            {
                //Will throw if user declines authentication, see OnActivityResult
            }
            // Reached both on success and after a declined sign-in, so Status leaves SigningIn
            // here.
            Status = signedInAccount != null ? ServicesStatus.Connected : ServicesStatus.Disconnected;
        }

        /// <summary>
        /// A null account changes nothing here, so clients set up earlier stay in place; callers
        /// set Status themselves.
        /// </summary>
        public void HandleSignInAccount(GoogleSignInAccount signedInAccount)
        {
            if (signedInAccount != null)
            {
                userAccount = new QuareniaPlayGamesAccount(signedInAccount.Id, signedInAccount.Email, signedInAccount.ServerAuthCode);
                achievementsClient = GamesClass.GetAchievementsClient(Activity, signedInAccount);
                gamesClient = GamesClass.GetGamesClient(Activity, signedInAccount);
                SetupGamesClient(gamesClient);
            }
        }

        private void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // RC_ACHIEVEMENT_UI and any other request codes fall through with no action.
            switch (requestCode)
            {
                case RC_SIGN_IN:
                    HandleSignIntent(data);
                    break;
            }
        }

        class GetAchievmentsListener : Java.Lang.Object, IOnSuccessListener
        {
            public void OnSuccess(Java.Lang.Object result)
            {
                // The RC_ACHIEVEMENT_UI tag keeps this result apart from sign-in results in
                // OnActivityResult.
                Activity.StartActivityForResult(result as Intent, RC_ACHIEVEMENT_UI);
            }
        }

        /// <summary>
        /// Needs NativeEnvironment ready, since the constructor reads its Activity and activity
        /// delegate; a second call throws.
        /// </summary>
        public static void Initialize(string serverClientId)
        {
            if (Instance != null)
            {
                throw new InvalidOperationException("PlayGamesServices already initialized");
            }

            Instance = new PlayGamesServices(serverClientId);
        }
    }
}
