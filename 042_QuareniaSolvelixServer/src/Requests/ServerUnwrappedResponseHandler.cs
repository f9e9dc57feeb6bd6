/*
 * Parses the whole reply body as TResponse, with no "result" envelope, by delegating to
 * JsonResponseHandler and returning its tuple unchanged.
 */
using Quarenia.Network;
using Quarenia.Network.RequestActions;

namespace Quarenia.Solvelix.Server.Requests
{
	public class ServerUnwrappedResponseHandler<TResponse> : IResponseHandler<TResponse>
	{
		private readonly JsonResponseHandler<TResponse> jsonResponseHandler = new JsonResponseHandler<TResponse>();

		public virtual (TResponse value, INetworkError error) HandleResponse(byte[] data)
		{
			// Any parse error is passed through to the caller.
			return jsonResponseHandler.HandleResponse(data);
		}
	}
}
