/*
 * Network error that wraps an exception, so a failure can be both thrown and reported through
 * INetworkError. It is never terminal and is final by default.
 */
using System;
using System.Text;

namespace Quarenia.Network
{
	public class NetworkExceptionError : AggregateException, INetworkError
	{
		/// <summary>
		/// Explicit implementation, so IsTerminal is visible only through INetworkError; it is
		/// false, so a request keeps any earlier response when this error is set.
		/// </summary>
		bool INetworkError.IsTerminal => false;

		public bool IsFinal { get; }

		public NetworkExceptionError(string message, bool isFinal = true) : this(message, null, isFinal)
		{
		}

		public NetworkExceptionError(string message, Exception innerException, bool isFinal = true) : base(message, innerException)
		{
			IsFinal = isFinal;
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder(Message ?? "Missing Message");
			
			if (InnerException != null) {
				// After the message, a header line is appended and then the inner exception's full
				// text.
				builder.AppendLine("\nException:");
				builder.Append(InnerException);
			}

			return builder.ToString();
		}
	}
}
