/*
 * Supplies Facebook sign-in with a default test account and the Facebook tester accounts.
 */
using CyvaNex.Common.Authorization;
using System.Collections.Generic;

namespace CyvaNex.Common.Facebook.Authorization
{
	public interface IFacebookAuthorizationServiceEnvironment
	{
		AuthAccount DefaultTestAccount { get; }
		IEnumerable<FacebookAccount> GetAllTesters ();
	}
}
