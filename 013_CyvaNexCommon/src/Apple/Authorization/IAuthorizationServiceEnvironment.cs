/*
 * Supplies Apple sign-in with a default test account and the Apple tester accounts.
 */
using CyvaNex.Common.Authorization;
using System.Collections.Generic;

namespace CyvaNex.Common.Apple.Authorization
{
	public interface IAuthorizationServiceEnvironment
	{
		AuthAccount DefaultTestAccount { get; }
		IEnumerable<AppleAccount> GetAllTesters ();
	}
}
