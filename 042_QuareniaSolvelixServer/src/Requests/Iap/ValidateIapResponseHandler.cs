using System;
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests.Iap
{
	/// <summary>
	/// Reads the server's verdict on a purchase from the "result" envelope.
	/// </summary>
	public class ValidateIapResponseHandler : ServerResponseHandler<ValidateIapResult>
	{
	}

	public class ValidateIapResult
	{
		[YuzuRequired("valid")]
		public bool IsValid { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("message")]
		public string Message { get; [Obsolete("Yuzu only")] set; }
	}
}
