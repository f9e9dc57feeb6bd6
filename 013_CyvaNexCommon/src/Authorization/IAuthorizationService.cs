/*
 * Common sign-in contract: current state and account, a Changed subscription, and calls to
 * authorize or deauthorize.
 */
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.Authorization
{
	public interface IAuthorizationService
	{
		AuthorizationServiceState State { get; }
		AuthAccount UserAccount { get; }
		SubscriptionHelper Changed { get; }
		void Authorize (AuthAccount preferredAccount);
		void Deauthorize ();
	}
}
