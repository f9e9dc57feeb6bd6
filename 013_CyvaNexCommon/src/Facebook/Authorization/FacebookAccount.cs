/*
 * An AuthAccount whose type id is fixed to "Facebook". The parameterless constructor is kept for
 * Yuzu deserialization, and the other constructor requires the account id, user id and validation
 * data.
 */
using System;
using Yuzu;
using CyvaNex.Common.Authorization;

namespace CyvaNex.Common.Facebook.Authorization
{
	public class FacebookAccount : AuthAccount
	{
		private const string LocalTypeId = "Facebook";

		[Obsolete("Yuzu Only")]
		// ReSharper disable once UnusedMember.Global
		public FacebookAccount() : base(LocalTypeId) { }

		public FacebookAccount([YuzuRequired] string accountId, [YuzuRequired] string userId, [YuzuRequired] string validationData) 
			: base(LocalTypeId, accountId, userId, validationData) { }
	}
}
