/*
 * Facebook sign-in service: the shared authorization contract plus an Initialize method.
 */
using CyvaNex.Common.Authorization;

namespace CyvaNex.Common.Facebook.Authorization
{
	public interface IFacebookAuthorizationService : IAuthorizationService
	{
		void Initialize ();
	}
}
