/*
 * Tracks Play Games sign-in as a StateHelper state machine, like the Google service, but also
 * follows the services' Changed event. Each Changed reruns ProcessState, so a sign-in or sign-out
 * made outside this class moves the state to Authorized or Unauthorized. OnStateChanged signs out
 * when leaving Authorized, calls SignIn on entering Authorizing and notifies Changed. The
 * constructor runs the first pass itself.
 */
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.Authorization;

namespace CyvaNex.Common.Google.PlayGames
{
	public class QuareniaPlayGamesAuthorizationService: IPlayGamesAuthorizationService
	{
		private enum StateFlag
		{
			Authorize,
			Deauthorize,
			AuthorizationCompleted,
		}

		private readonly StateHelper<AuthorizationServiceState, StateFlag> stateHelper;
		private IPlayGamesServices playGamesServices;
		private AuthAccount preferredAuthAccount;

		public AuthorizationServiceState State => stateHelper.Value;
		public AuthAccount UserAccount { get; private set; }
		public SubscriptionHelper Changed { get; }

		public QuareniaPlayGamesAuthorizationService(IPlayGamesServices playGamesServices)
		{
			this.playGamesServices = playGamesServices;
			Changed = new BasicSubscriptionHelper(nameof(IPlayGamesAuthorizationService));
			stateHelper = new StateHelper<AuthorizationServiceState, StateFlag>(AuthorizationServiceState.Initializing, ProcessState, OnStateChanged);
			playGamesServices.Changed += stateHelper.ProcessState;
			stateHelper.ProcessState();
		}

		private void ProcessState()
		{
			switch (stateHelper.Value)
			{
				case AuthorizationServiceState.Unavailable:
					if (playGamesServices != null)
					{
						stateHelper.Value = AuthorizationServiceState.Initializing;
					}
					break;
				case AuthorizationServiceState.Initializing:
					if (playGamesServices == null)
					{
						stateHelper.Value = AuthorizationServiceState.Unavailable;
					}
					else if (playGamesServices.CurrentAccount == null)
					{
						stateHelper.Value = AuthorizationServiceState.Unauthorized;
					}
					else
					{
						// Packs the player as user id, email and auth code; the auth code becomes
						// the validation data.
						UserAccount = new PlayGamesAccount(playGamesServices.CurrentAccount.UserId, playGamesServices.CurrentAccount.Email, playGamesServices.CurrentAccount.AuthCode);
						stateHelper.Value = AuthorizationServiceState.Authorized;
					}
					break;
				case AuthorizationServiceState.Unauthorized:
					// An account reported while Unauthorized is adopted without any Authorize
					// request, and it takes priority over a pending Authorize flag, which stays
					// unconsumed.
					if (playGamesServices.CurrentAccount != null)
					{
						UserAccount = new PlayGamesAccount(playGamesServices.CurrentAccount.UserId, playGamesServices.CurrentAccount.Email, playGamesServices.CurrentAccount.AuthCode);
						stateHelper.Value = AuthorizationServiceState.Authorized;
					}
					else if (stateHelper.ConsumeFlag(StateFlag.Authorize))
					{
						if (preferredAuthAccount != null)
						{
							UserAccount = preferredAuthAccount;
							stateHelper.Value = AuthorizationServiceState.Authorized;
						}
						else
						{
							// With no preferred account, entering Authorizing makes OnStateChanged
							// call SignIn.
							stateHelper.Value = AuthorizationServiceState.Authorizing;
						}
					}
					break;
				case AuthorizationServiceState.Authorizing:
					// Leaves Authorizing on this flag, or when a Changed re-check finds that
					// the services now hold a signed-in account.
					if (stateHelper.ConsumeFlag(StateFlag.AuthorizationCompleted) || playGamesServices.CurrentAccount != null)
					{
						if (playGamesServices.CurrentAccount != null)
						{
							UserAccount = new PlayGamesAccount(playGamesServices.CurrentAccount.UserId, playGamesServices.CurrentAccount.Email, playGamesServices.CurrentAccount.AuthCode);
							stateHelper.Value = AuthorizationServiceState.Authorized;
						}
						else
						{
							stateHelper.Value = AuthorizationServiceState.Unauthorized;
						}
					}
					break;
				case AuthorizationServiceState.Authorized:
					// Also drops to Unauthorized when the services lose the account, so a sign-out
					// made elsewhere shows up here.
					if (stateHelper.ConsumeFlag(StateFlag.Deauthorize) || playGamesServices.CurrentAccount == null)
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
				// Runs on every exit from Authorized, including when the services have already
				// lost the account.
				playGamesServices.SignOut();
			}

			if (newState == AuthorizationServiceState.Authorizing)
			{
				// The outcome of SignIn arrives through the services' Changed event, which reruns
				// the Authorizing branch.
				playGamesServices.SignIn();
			}

			Changed?.Notify();
		}

		void IAuthorizationService.Authorize(AuthAccount account)
		{
			// Only Unauthorized accepts Authorize; in any other state the call is dropped, not
			// queued.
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
			// The flag is raised in any state, but only the Authorized branch consumes it.
			stateHelper.RiseFlag(StateFlag.Deauthorize);
		}
	}
}
