/*
 * Apple sign-in service: the shared authorization contract plus an Initialize method.
 */
using CyvaNex.Common.Authorization;

namespace CyvaNex.Common.Apple.Authorization
{
	public interface IAppleAuthorizationService : IAuthorizationService
	{
		void Initialize ();
	}
}
