/*
 * Runs Google sign-in as a state machine held in StateHelper. ProcessState picks the next state
 * from the current one, the raised flags and the Google service's current account, and
 * OnStateChanged performs the side effects of each transition. Authorize and Deauthorize only
 * raise flags. Initialize runs the first pass, which moves from Initializing to Unavailable,
 * Unauthorized or Authorized. The Login callback raises AuthorizationCompleted, and the
 * Authorizing branch then ends in Authorized or Unauthorized depending on whether the service has
 * an account.
 */
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.Authorization;
using Quarenia.GoogleServices;

namespace CyvaNex.Common.Google.Authorization
{
	public class QuareniaGoogleAuthorizationService : IGoogleAuthorizationService
	{
		/// <summary>
		/// Requests for the state machine; each flag is consumed only in the branch of the state
		/// that handles it.
		/// </summary>
		private enum StateFlag
		{
			Authorize,
			Deauthorize,
			AuthorizationCompleted,
		}

		private readonly StateHelper<AuthorizationServiceState, StateFlag> stateHelper;
		private readonly IGoogleService googleService;
		private AuthAccount preferredAuthAccount;

		public AuthorizationServiceState State => stateHelper.Value;
		public AuthAccount UserAccount { get; private set; }
		public SubscriptionHelper Changed { get; }

		public QuareniaGoogleAuthorizationService(IGoogleService googleService)
		{
			this.googleService = googleService;
			Changed = new BasicSubscriptionHelper(nameof(IGoogleAuthorizationService));
			stateHelper = new StateHelper<AuthorizationServiceState, StateFlag>(AuthorizationServiceState.Initializing, ProcessState, OnStateChanged);
		}

		private void ProcessState()
		{
			switch (stateHelper.Value)
			{
				case AuthorizationServiceState.Unavailable:
					if (googleService != null)
					{
						stateHelper.Value = AuthorizationServiceState.Initializing;
					}
					break;
				case AuthorizationServiceState.Initializing:
					if (googleService == null)
					{
						stateHelper.Value = AuthorizationServiceState.Unavailable;
					}
					else if (googleService.CurrentAccount == null)
					{
						stateHelper.Value = AuthorizationServiceState.Unauthorized;
					}
					else
					{
						// Wraps a session the service already holds, using the Google user id as
						// account id, the email as user id and no validation data.
						UserAccount = new GoogleAccount(googleService.CurrentAccount.UserId, googleService.CurrentAccount.Email, null);
						stateHelper.Value = AuthorizationServiceState.Authorized;
					}
					break;
				case AuthorizationServiceState.Unauthorized:
					if (stateHelper.ConsumeFlag(StateFlag.Authorize))
					{
						if (preferredAuthAccount != null)
						{
							// A preferred account passed to Authorize is adopted directly, so no
							// Google login starts.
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
					if (stateHelper.ConsumeFlag(StateFlag.AuthorizationCompleted))
					{
						if (googleService.CurrentAccount != null)
						{
							UserAccount = new GoogleAccount(googleService.CurrentAccount.UserId, googleService.CurrentAccount.Email, null);
							stateHelper.Value = AuthorizationServiceState.Authorized;
						}
						else
						{
							stateHelper.Value = AuthorizationServiceState.Unauthorized;
						}
					}
					break;
				case AuthorizationServiceState.Authorized:
					if (stateHelper.ConsumeFlag(StateFlag.Deauthorize))
					{
						stateHelper.Value = AuthorizationServiceState.Unauthorized;
					}
					break;
			}
		}

		private void OnStateChanged(AuthorizationServiceState newState, AuthorizationServiceState oldState)
		{
			if (oldState == AuthorizationServiceState.Authorized)
			{
				UserAccount = null;
				// Leaving Authorized for any state clears the account and logs out of Google.
				googleService.Logout();
			}

			if (newState == AuthorizationServiceState.Authorizing)
			{
				// The callback only raises a flag; the Authorizing branch reads CurrentAccount to
				// decide the outcome.
				googleService.Login(() => {
					stateHelper.RiseFlag(StateFlag.AuthorizationCompleted);
				});
			}

			Changed?.Notify();
		}

		void IAuthorizationService.Authorize(AuthAccount account)
		{
			// Authorize is ignored outside Unauthorized, so calls made during a login raise no
			// second flag.
			if (stateHelper.Value != AuthorizationServiceState.Unauthorized)
			{
				return;
			}

			preferredAuthAccount = account;
			stateHelper.RiseFlag(StateFlag.Authorize);
			preferredAuthAccount = null;
		}

		void IAuthorizationService.Deauthorize()
		{
			stateHelper.RiseFlag(StateFlag.Deauthorize);
		}

		void IGoogleAuthorizationService.Initialize()
		{
			stateHelper.ProcessState();
		}
	}
}
