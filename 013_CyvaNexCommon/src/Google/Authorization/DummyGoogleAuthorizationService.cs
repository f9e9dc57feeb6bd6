/*
 * Simulates Google sign-in without a backend. Initialize makes the service Unauthorized if the
 * environment lists any testers, and Unavailable otherwise. From there, Authorize waits about a
 * second on a pool thread, then on the main thread switches to Authorized with the given account
 * or the default test account. Authorize and Deauthorize notify Changed on each transition they
 * make; Initialize does not.
 */
using System.Linq;
using System.Threading;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.Authorization;

namespace CyvaNex.Common.Google.Authorization
{
	public class DummyGoogleAuthorizationService: IGoogleAuthorizationService
	{
		public AuthorizationServiceState State { get; private set; }
		public AuthAccount UserAccount { get; private set; }
		public SubscriptionHelper Changed { get; }
		private IGoogleAuthorizationServiceEnvironment ServiceEnvironment { get; }

		public DummyGoogleAuthorizationService(IGoogleAuthorizationServiceEnvironment serviceEnvironment)
		{
			ServiceEnvironment = serviceEnvironment;
			Changed = new BasicSubscriptionHelper("IAppleAuthorizationService");
			// The service stays Unavailable until Initialize runs, so Authorize does nothing
			// before then.
			State = AuthorizationServiceState.Unavailable;
		}

		void IAuthorizationService.Authorize(AuthAccount preferredAccount)
		{
			if (State == AuthorizationServiceState.Unavailable)
			{
				return;
			}

			State = AuthorizationServiceState.Authorizing;
			Changed.Notify();
			ThreadPool.QueueUserWorkItem(_ => {
				Thread.Sleep(1000);
				ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() => {
					// Drops the delayed result unless the state is still Authorizing. A second
					// queued completion after two Authorize calls then finds Authorized and does
					// nothing.
					if (State != AuthorizationServiceState.Authorizing)
					{
						return;
					}

					UserAccount = preferredAccount ?? ServiceEnvironment.DefaultTestAccount;
					State = AuthorizationServiceState.Authorized;
					Changed.Notify();
				});
			});
		}

		void IAuthorizationService.Deauthorize()
		{
			if (State != AuthorizationServiceState.Authorized)
			{
				return;
			}

			State = AuthorizationServiceState.Unauthorized;
			UserAccount = null;
			Changed.Notify();
		}

		public void Initialize()
		{
			State = ServiceEnvironment.GetAllTesters().Any() ? AuthorizationServiceState.Unauthorized : AuthorizationServiceState.Unavailable;
		}
	}
}
