// Stand-in for Google sign-in and Play Games (Android.Gms.Auth.Api.SignIn, Android.Gms.Games): no account is signed in.
using Android.App;
using Android.Content;
using Android.Views;
using Android.Gms.Auth.Api.SignIn;

namespace Android.Gms.Auth.Api.SignIn
{
	public static partial class GoogleSignIn
	{
		public static GoogleSignInClient GetClient (Activity activity, GoogleSignInOptions options) => new GoogleSignInClient ();

		/// <summary>
		/// Completes with null here, while Google sign-in fails the task with an ApiException when
		/// the intent carries no account.
		/// </summary>
		public static System.Threading.Tasks.Task<GoogleSignInAccount> GetSignedInAccountFromIntentAsync (Intent data) => System.Threading.Tasks.Task.FromResult<GoogleSignInAccount> (null);
	}

	public partial class GoogleSignInClient : Java.Lang.Object
	{
		public Intent SignInIntent => new Intent ();

		/// <summary>
		/// Null here too, where Google sign-in would fail with an ApiException saying sign-in is
		/// required.
		/// </summary>
		public System.Threading.Tasks.Task<GoogleSignInAccount> SilentSignInAsync () => System.Threading.Tasks.Task.FromResult<GoogleSignInAccount> (null);

		public System.Threading.Tasks.Task SignOutAsync () => System.Threading.Tasks.Task.CompletedTask;
	}

	public partial class GoogleSignInAccount : Java.Lang.Object
	{
		public string Id { get; }
		public string Email { get; }
		public string ServerAuthCode { get; }
	}

	public partial class GoogleSignInOptions : Java.Lang.Object
	{
		public static GoogleSignInOptions DefaultGamesSignIn { get; } = new GoogleSignInOptions ();

		public partial class Builder : Java.Lang.Object
		{
			public Builder (GoogleSignInOptions options)
			{
			}

			public Builder RequestServerAuthCode (string serverClientId) => this;
			public GoogleSignInOptions Build () => new GoogleSignInOptions ();
		}
	}
}

namespace Android.Gms.Games
{
	public static partial class GamesClass
	{
		public static IAchievementsClient GetAchievementsClient (Activity activity, GoogleSignInAccount account) => new AchievementsClient ();

		public static IGamesClient GetGamesClient (Activity activity, GoogleSignInAccount account) => new GamesClient ();
	}

	public partial interface IAchievementsClient : System.IDisposable
	{
		Android.Gms.Tasks.Task GetAchievementsIntent ();
		void Unlock (string id);
		void Increment (string id, int numSteps);
	}

	public partial interface IGamesClient : System.IDisposable
	{
		void SetGravityForPopups (int gravity);
		void SetViewForPopups (View view);
	}

	partial class AchievementsClient : Java.Lang.Object, IAchievementsClient
	{
		public Android.Gms.Tasks.Task GetAchievementsIntent () => new Android.Gms.Tasks.Task (new Intent ());
		public void Unlock (string id) { }
		public void Increment (string id, int numSteps) { }
	}

	partial class GamesClient : Java.Lang.Object, IGamesClient
	{
		public void SetGravityForPopups (int gravity) { }
		public void SetViewForPopups (View view) { }
	}
}
