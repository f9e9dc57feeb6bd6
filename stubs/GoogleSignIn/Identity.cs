// Stand-in for Google One Tap sign-in (Android.Gms.Auth.Api.Identity): no account is signed in, so every sign-in fails.
using Android.App;
using Android.Content;
using Android.Gms.Tasks;

namespace Android.Gms.Auth.Api.Identity
{
	public static partial class Identity
	{
		public static ISignInClient GetSignInClient (Activity activity) => new SignInClient ();
	}

	public partial interface ISignInClient
	{
		Task BeginSignIn (BeginSignInRequest request);
		SignInCredential GetSignInCredentialFromIntent (Intent data);
		Task SignOut ();
	}

	partial class SignInClient : Java.Lang.Object, ISignInClient
	{
		/// <summary>
		/// Fails for every request in this stub, while Google Play services succeeds with a sign-in
		/// intent when an account is available.
		/// </summary>
		public Task BeginSignIn (BeginSignInRequest request) => new Task (null, new Java.Lang.Exception ("Not signed in"));

		/// <summary>
		/// Null here, where Google Play services throws instead.
		/// </summary>
		public SignInCredential GetSignInCredentialFromIntent (Intent data) => null;

		public Task SignOut () => new Task (null);
	}

	public partial class SignInCredential : Java.Lang.Object
	{
		public string Id { get; }
		public string DisplayName { get; }
	}

	public partial class BeginSignInResult : Java.Lang.Object
	{
		public PendingIntent PendingIntent { get; }
	}

	public partial class BeginSignInRequest : Java.Lang.Object
	{
		public static Builder InvokeBuilder () => new Builder ();

		public partial class Builder : Java.Lang.Object
		{
			public Builder SetGoogleIdTokenRequestOptions (GoogleIdTokenRequestOptions options) => this;
			public BeginSignInRequest Build () => new BeginSignInRequest ();
		}

		public partial class GoogleIdTokenRequestOptions : Java.Lang.Object
		{
			public static Builder InvokeBuilder () => new Builder ();

			public partial class Builder : Java.Lang.Object
			{
				public Builder SetSupported (bool supported) => this;
				public Builder SetServerClientId (string serverClientId) => this;
				public Builder SetFilterByAuthorizedAccounts (bool filterByAuthorizedAccounts) => this;
				public GoogleIdTokenRequestOptions Build () => new GoogleIdTokenRequestOptions ();
			}
		}
	}
}
