/*
 * Auth account fixed to the "Apple" type id; both constructors pass it, so packed data starts with
 * "Apple;".
 */
using CyvaNex.Common.Authorization;
using Yuzu;


namespace CyvaNex.Common.Apple.Authorization
{
	public class AppleAccount : AuthAccount
	{
		private const string			LocalTypeId	= "Apple";


		[System.Obsolete("Yuzu Only")]
		public AppleAccount() : base(LocalTypeId)
		{

		}

		public AppleAccount(string accountId, string userId, string validationData) : base(LocalTypeId, accountId, userId, validationData)
		{

		}
	}
}
