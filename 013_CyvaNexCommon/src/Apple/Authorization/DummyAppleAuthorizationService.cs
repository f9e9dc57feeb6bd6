/*
 * Simulates Apple sign-in for testing. The service is usable only when the environment lists at
 * least one tester; Authorize then moves to Authorizing and, after a three-second sleep on a pool
 * thread, switches to Authorized on the main thread with the given or default test account.
 * Authorize and Deauthorize notify Changed after each state change they make.
 */
using System.Linq;
using System.Threading;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.Authorization;


namespace CyvaNex.Common.Apple.Authorization
{
	public class DummyAppleAuthorizationService : IAppleAuthorizationService
	{
		public				AuthorizationServiceState		State		{ get; private set; }
		public				AuthAccount						UserAccount	{ get; private set; }
		public				SubscriptionHelper				Changed		{ get; }

		private				IAuthorizationServiceEnvironment ServiceEnvironment { get; }


		public DummyAppleAuthorizationService(IAuthorizationServiceEnvironment serviceEnvironment)
		{
			ServiceEnvironment	= serviceEnvironment;
			Changed				= new BasicSubscriptionHelper("IAppleAuthorizationService");

			// Stays Unavailable until Initialize runs, so Authorize calls before then are ignored.
			State		= AuthorizationServiceState.Unavailable;
		}


		void IAuthorizationService.Authorize(AuthAccount preferredAccount)
		{
			if (State == AuthorizationServiceState.Unavailable)
				return;

			State = AuthorizationServiceState.Authorizing;
			Changed.Notify();

			// NOTICE : Эмуляция и задержка получения "аккаунта"
			ThreadPool.QueueUserWorkItem(_ =>
			{
				Thread.Sleep(3000);

				ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
				{
					// The delayed result is applied only if the state is still Authorizing when
					// the main-thread callback runs.
					if (State != AuthorizationServiceState.Authorizing)
						return;

					UserAccount	= preferredAccount ?? ServiceEnvironment.DefaultTestAccount;
					State		= AuthorizationServiceState.Authorized;

					Changed.Notify();
				});
			});
		}

		void IAuthorizationService.Deauthorize()
		{
			if (State != AuthorizationServiceState.Authorized)
				return;

			State = AuthorizationServiceState.Unauthorized;
			UserAccount	= null;

			Changed.Notify();
		}

		public void Initialize()
		{
			// Initialize sets the state without notifying Changed, so subscribers see it only on
			// their next read.
			State = ServiceEnvironment.GetAllTesters().Any() ? AuthorizationServiceState.Unauthorized : AuthorizationServiceState.Unavailable;
		}
	}
}
