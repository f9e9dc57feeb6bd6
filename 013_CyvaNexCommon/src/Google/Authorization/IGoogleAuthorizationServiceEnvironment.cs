/*
 * Supplies Google sign-in with a default test account and the Google tester accounts.
 */
using CyvaNex.Common.Authorization;
using System.Collections.Generic;

namespace CyvaNex.Common.Google.Authorization
{
	public interface IGoogleAuthorizationServiceEnvironment
	{
		AuthAccount DefaultTestAccount { get; }
		IEnumerable<GoogleAccount> GetAllTesters ();
	}
}
