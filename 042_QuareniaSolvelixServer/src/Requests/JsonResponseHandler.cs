/*
 * Decodes response bytes to a string, then deserializes that string as JSON into TResponse; the
 * string step's error is dropped and the returned error is always null.
 */
using Quarenia.Network;
using Quarenia.Network.RequestActions;

namespace Quarenia.Solvelix.Server.Requests
{
	public class JsonResponseHandler<TResponse> : IResponseHandler<TResponse>
	{
		private readonly StringResponseHandler stringResponseHandler = new StringResponseHandler();

		public (TResponse value, INetworkError error) HandleResponse(byte[] data)
		{
			var (stringValue, _) = stringResponseHandler.HandleResponse(data);
			return (Utils.JsonDeserializer.FromString<TResponse>(stringValue), error: null);
		}
	}
}
