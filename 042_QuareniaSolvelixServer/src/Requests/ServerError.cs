/*
 * Models the server's error body: a required code and optionally a typed payload, nested under
 * "error" inside a network error.
 */
using Quarenia.Network;
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests
{
	public class ServerError
	{
		[YuzuRequired("code")]
		public string Code { get; set; }

		public override string ToString() => "Code:" + Code;
	}

	public class ServerErrorWithCustomPayload<T> : ServerError
	{
		[YuzuMember("payload")]
		public T Payload { get; set; }

		public override string ToString() => $"Code:{Code}\n Payload:{Payload}";
	}

	public class StandartServerError<T> : CommonNetworkError
		where T : ServerError
	{
		[YuzuRequired("error")]
		public T Error { get; set; }

		public StandartServerError()
			: base("StandartServerError", true, false) { }

		/// <summary>
		/// Appends the nested error's text below the base description; code E1 adds "Server
		/// error:Code:E1".
		/// </summary>
		public override string ToString() => base.ToString() + $"\nServer error:{Error}";
	}
}
