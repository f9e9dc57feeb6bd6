/*
 * Google sign-in service: the shared authorization contract plus an Initialize method.
 */
using CyvaNex.Common.Authorization;

namespace CyvaNex.Common.Google.Authorization
{
	public interface IGoogleAuthorizationService : IAuthorizationService
	{
		void Initialize ();
	}
}
