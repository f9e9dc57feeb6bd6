/*
 * Carries a stack trace given as a string, which the overridden StackTrace returns instead of the
 * runtime's. This lets an error be reported with a trace captured elsewhere, without throwing.
 */
namespace Cyvinix.Core1.Common.Utils;

using System;
using System.Runtime.Serialization;

public class NotThrowableException : Exception
{
	public override string StackTrace { get; } 

	public NotThrowableException(string message, string stackTrace)
		: base(message)
	{
		StackTrace = stackTrace;
	}

	protected NotThrowableException(SerializationInfo info, StreamingContext context, string stackTrace)
		: base(info, context)
	{
		StackTrace = stackTrace;
	}

	public NotThrowableException(string message, Exception? innerException, string stackTrace)
		: base(message, innerException)
	{
		StackTrace = stackTrace;
	}
}
