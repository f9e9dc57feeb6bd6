/*
 * Simulates Facebook authorization for testing without contacting any service. Initialize sets the
 * state to Unauthorized when the environment lists any testers and otherwise leaves it
 * Unavailable, where Authorize does nothing. Authorize moves to Authorizing, waits three seconds
 * on a pool thread, then returns to the main thread to finish with the preferred or default test
 * account. Each state change raised by Authorize and Deauthorize is announced through Changed.
 */
using System.Linq;
using System.Threading;
using Lime;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.Authorization;

namespace CyvaNex.Common.Facebook.Authorization
{
	public class DummyFacebookAuthorizationService : IFacebookAuthorizationService
	{
		public AuthorizationServiceState State { get; private set; }

		public AuthAccount UserAccount { get; private set; }

		public SubscriptionHelper Changed { get; }

		private IFacebookAuthorizationServiceEnvironment ServiceEnvironment { get; }

		public DummyFacebookAuthorizationService(IFacebookAuthorizationServiceEnvironment serviceEnvironment)
		{
			ServiceEnvironment = serviceEnvironment;
			Changed = new BasicSubscriptionHelper(nameof(IFacebookAuthorizationService), 50);
			// Stays Unavailable until Initialize runs, so Authorize called before Initialize has
			// no effect.
			State = AuthorizationServiceState.Unavailable;
		}

		void IAuthorizationService.Authorize(AuthAccount preferredAccount)
		{
			if (State == AuthorizationServiceState.Unavailable) return;
			State = AuthorizationServiceState.Authorizing;
			Changed.Notify();
			ThreadPool.QueueUserWorkItem(_ =>
			{
				Thread.Sleep(3000);
				ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
				{
					// Drops a completion that is no longer expected. With two overlapping
					// Authorize calls, the first to finish sets Authorized and the second returns
					// here.
					if (State != AuthorizationServiceState.Authorizing) return;
					// A null preferred account falls back to the environment's default test
					// account.
					UserAccount = preferredAccount ?? ServiceEnvironment.DefaultTestAccount;
					State = AuthorizationServiceState.Authorized;
					Changed.Notify();
				});
			}
			);
		}

		void IAuthorizationService.Deauthorize()
		{
			if (State != AuthorizationServiceState.Authorized) return;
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
