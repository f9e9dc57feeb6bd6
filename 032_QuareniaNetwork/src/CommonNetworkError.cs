/*
 * Holds a fixed message and two flags, and by default an error is final and not terminal. A
 * non-final error lets until-success retry strategies repeat, and a terminal error makes a request
 * discard its stored response.
 */
namespace Quarenia.Network
{
	public class CommonNetworkError : INetworkError
	{
		public bool IsFinal { get; }
		public bool IsTerminal { get; }
		public string Message { get; }

		public CommonNetworkError(string message, bool isFinal = true, bool isTerminal = false)
		{
			this.Message = message;
			this.IsFinal = isFinal;
			this.IsTerminal = isTerminal;
		}

		public override string ToString()
		{
			// A null message prints as a fixed placeholder instead of an empty result.
			return Message ?? "Missing Message";
		}
	}
}
