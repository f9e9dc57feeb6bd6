/*
 * Parses replies wrapped as {"result": ...} and returns only the inner result with a null error;
 * bodies without that wrapper go through ServerUnwrappedResponseHandler.
 */
using Quarenia.Network;
using Quarenia.Network.RequestActions;

namespace Quarenia.Solvelix.Server.Requests
{
	public class ServerResponseHandler<TResponse> : IResponseHandler<TResponse>
	{
		private readonly JsonResponseHandler<ServerResult<TResponse>> jsonResponseHandler = new JsonResponseHandler<ServerResult<TResponse>>();

		public virtual (TResponse value, INetworkError error) HandleResponse(byte[] data)
		{
			var (response, _) = jsonResponseHandler.HandleResponse(data);
			return (response.Result, null);
		}
	}
}
