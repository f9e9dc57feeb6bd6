/*
 * Turns a caller-supplied delegate into a response handler, so any conversion from raw bytes to a
 * value-or-error pair can be plugged into a request.
 */
using System;

namespace Quarenia.Network
{
	public class CustomResponseHandler<T> : IResponseHandler<T>
	{
		private readonly Func<byte[], (T value, INetworkError error)> convertToData;

		public CustomResponseHandler(Func<byte[], (T value, INetworkError error)> convertToData)
		{
			this.convertToData = convertToData;
		}

		public virtual (T value, INetworkError error) HandleResponse(byte[] data)
		{
			// An exception thrown by the delegate propagates; NetworkRequest.HandleResponse
			// catches it and wraps it in a NetworkExceptionError.
			return convertToData.Invoke(data);
		}
	}
}
