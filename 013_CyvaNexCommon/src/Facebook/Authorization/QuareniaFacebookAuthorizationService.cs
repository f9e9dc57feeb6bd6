/*
 * Tracks Facebook authorization as a state machine built on StateHelper. ProcessState reads the
 * current state plus flags raised by the public calls and by social-network callbacks. It moves
 * between Initializing, Unavailable, Unauthorized, Authorizing and Authorized. OnStateChanged
 * carries out login and logout and notifies subscribers. Initialize has to run first: it fetches
 * the Facebook manager, hooks its callbacks onto the main thread, and makes the first pass.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.Authorization;
using Quarenia.Social;
using Log = Cyvinix.Core1.Common.Log;

namespace CyvaNex.Common.Facebook.Authorization
{
	public class QuareniaFacebookAuthorizationService : IFacebookAuthorizationService
	{
		/// <summary>
		/// Flags are requests that ProcessState consumes only in the state that handles each one;
		/// raised elsewhere, they wait.
		/// </summary>
		private enum StateFlag
		{
			Authorize,
			Deauthorize,
			AuthorizationCompleted
		}

		private readonly StateHelper<AuthorizationServiceState, StateFlag> stateHelper;
		/// <summary>
		/// Holds the preferred account only for the span of an Authorize call.
		/// </summary>
		private AuthAccount preferredAuthAccount;
		private ISocialNetworkManager socialManager;


		public AuthorizationServiceState State => stateHelper.Value;

		public AuthAccount UserAccount { get; private set; }

		public SubscriptionHelper Changed { get; }


		public QuareniaFacebookAuthorizationService()
		{
			Changed = new BasicSubscriptionHelper("IFacebookAuthorizationService");
			stateHelper = new StateHelper<AuthorizationServiceState, StateFlag>(AuthorizationServiceState.Initializing,
				ProcessState, OnStateChanged);
		}

		private void ProcessState()
		{
			switch (stateHelper.Value)
			{
				// Unavailable moves back to Initializing only once a social manager exists.
				case AuthorizationServiceState.Unavailable:
					if (socialManager != null)
						stateHelper.Value = AuthorizationServiceState.Initializing;
					break;

				case AuthorizationServiceState.Initializing:
					if (socialManager == null)
					{
						stateHelper.Value = AuthorizationServiceState.Unavailable;
						break;
					}

					if (socialManager.IsUserLogged)
					{
						// The user id fills both identifier fields of the account.
						UserAccount = new FacebookAccount(socialManager.CurrentUser.Id, socialManager.CurrentUser.Id, null);
						stateHelper.Value = AuthorizationServiceState.Authorized;
					}
					else
					{
						stateHelper.Value = AuthorizationServiceState.Unauthorized;
					}

					break;

				case AuthorizationServiceState.Unauthorized:
					// An Authorize request with a preferred account goes straight to Authorized
					// without a Facebook login.
					if (stateHelper.ConsumeFlag(StateFlag.Authorize, true))
					{
						if (preferredAuthAccount != null)
						{
							UserAccount = preferredAuthAccount;
							stateHelper.Value = AuthorizationServiceState.Authorized;
						}
						else
						{
							stateHelper.Value = AuthorizationServiceState.Authorizing;
						}
					}

					break;

				case AuthorizationServiceState.Authorizing:
					// Error, cancel and login callbacks all raise the same completion flag. The
					// outcome is then decided by IsUserLogged, so a cancelled login ends
					// Unauthorized.
					if (stateHelper.ConsumeFlag(StateFlag.AuthorizationCompleted, true))
					{
						if (socialManager.IsUserLogged)
						{
							UserAccount = new FacebookAccount(socialManager.CurrentUser.Id, socialManager.CurrentUser.Id, null);
							stateHelper.Value = AuthorizationServiceState.Authorized;
						}
						else
						{
							stateHelper.Value = AuthorizationServiceState.Unauthorized;
						}
					}

					break;

				case AuthorizationServiceState.Authorized:
					if (stateHelper.ConsumeFlag(StateFlag.Deauthorize, true))
						stateHelper.Value = AuthorizationServiceState.Unauthorized;
					break;
			}
		}

		void OnStateChanged(AuthorizationServiceState newState, AuthorizationServiceState oldState)
		{
			// Any exit from Authorized, such as a consumed Deauthorize, clears the account and
			// logs out of Facebook.
			if (oldState == AuthorizationServiceState.Authorized)
			{
				UserAccount = null;
				socialManager.Logout();
			}

			// Entering Authorizing starts the login, and its result comes back through the
			// callbacks hooked in Initialize.
			if (newState == AuthorizationServiceState.Authorizing)
			{
				socialManager.Login();
			}

			Changed?.Notify();
		}

		void IFacebookAuthorizationService.Initialize()
		{
			socialManager = SocialManager.Instance?.GetSocialNetworkManager(SocialNetwork.Facebook);

			if (socialManager != null)
			{
				socialManager.LoggingError +=
					error => ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
					{
						if (error != null)
						{
							Log.Instance.Warning("QuareniaFacebookAuthorizationService error: " + error.Message);
						}

						if (stateHelper.Value == AuthorizationServiceState.Authorizing)
							stateHelper.RiseFlag(StateFlag.AuthorizationCompleted);
					});
				socialManager.LoggingCanceled +=
					() => ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
					{
						// Outside Authorizing, the callback only re-evaluates the current state.
						if (stateHelper.Value == AuthorizationServiceState.Authorizing)
							stateHelper.RiseFlag(StateFlag.AuthorizationCompleted);
						else
							stateHelper.ProcessState();
					});
				socialManager.LoggedIn +=
					() => ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
					{
						if (stateHelper.Value == AuthorizationServiceState.Authorizing)
							stateHelper.RiseFlag(StateFlag.AuthorizationCompleted);
						else
							stateHelper.ProcessState();
					});
			}

			// The first pass leaves Initializing for Unavailable, Authorized or Unauthorized.
			stateHelper.ProcessState();
		}

		void IAuthorizationService.Authorize(AuthAccount preferredAccount)
		{
			// Requests are ignored unless currently Unauthorized.
			if (stateHelper.Value != AuthorizationServiceState.Unauthorized)
				return;

			preferredAuthAccount = preferredAccount;
			stateHelper.RiseFlag(StateFlag.Authorize);
			// Clearing right after RiseFlag means ProcessState sees the preferred account only if
			// it runs within that call.
			preferredAuthAccount = null;
		}

		void IAuthorizationService.Deauthorize()
		{
			stateHelper.RiseFlag(StateFlag.Deauthorize);
		}
	}
}
