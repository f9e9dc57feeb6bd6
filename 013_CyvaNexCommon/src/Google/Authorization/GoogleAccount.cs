/*
 * Account type tagged "Google" for the shared AuthAccount base; the parameterless constructor is
 * reserved for Yuzu by its Obsolete message.
 */
using CyvaNex.Common.Authorization;

namespace CyvaNex.Common.Google.Authorization
{
	public class GoogleAccount: AuthAccount
	{
		private const string LocalTypeId = "Google";

		[System.Obsolete("Yuzu Only")]
		public GoogleAccount(): base(LocalTypeId)
		{
		}

		public GoogleAccount(string accountId, string userId, string validationData): base(LocalTypeId, accountId, userId, validationData)
		{
		}
	}
}
