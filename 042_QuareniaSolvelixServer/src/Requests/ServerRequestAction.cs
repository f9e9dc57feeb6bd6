/*
 * Sends a JSON POST to the configured server URL joined with a method name, and lets the auth
 * manager process each outgoing request and each incoming response. ServerRequestAction fixes the
 * error type to ServerError. The generic class parses error bodies as StandartServerError of the
 * given type.
 */
using Quarenia.Network;
using Quarenia.Network.RequestActions;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Quarenia.Solvelix.Server.Requests
{
	public class ServerRequestAction : ServerRequestActionWithCustomError<ServerError>
	{
		public ServerRequestAction(string body, string method, PermissionLevel permissionLevel)
			: base(body, method, permissionLevel) { }
	}

	public class ServerRequestActionWithCustomError<TError> : SimpleHttpRequestAction
		where TError : ServerError
	{
		protected readonly string body;
		protected readonly string method;
		protected readonly PermissionLevel permissionLevel;

		public ServerRequestActionWithCustomError(string body, string method, PermissionLevel permissionLevel)
			: base(new Uri(Path.Combine(SolvelixServer.Instance.Config.ServerUrl, method)), HttpRequestType.Post, new StringContent(body, System.Text.Encoding.UTF8, "application/json"), null)
		{
			this.body = body;
			this.method = method;
			this.permissionLevel = permissionLevel;
		}

		public override async Task<(byte[] rawResponse, INetworkError error)> PerformRequest(IRequestActionContext context)
		{
			// Content is rebuilt on every call, so each send, including a repeat of the same
			// action, gets fresh content for the auth manager to process; if processing fails, no
			// request is sent.
			Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json");
			if (await SolvelixServer.Instance.AuthManager.ProcessRequest(Content, permissionLevel))
				return await base.PerformRequest(context);
			return (null, new CommonNetworkError("Failed to sign server request", true, false));
		}

		protected override INetworkError ResponseErrorHandle(string responseStringContent, HttpResponseMessage response)
		{
			// A parse exception or a null result falls back to the base error handling.
			try
			{
				var companyError = Utils.JsonDeserializer.FromString<StandartServerError<TError>>(responseStringContent);
				if (companyError != null)
					return companyError;
			}
			catch (Exception) { }
			return base.ResponseErrorHandle(responseStringContent, response);
		}

		protected override async Task<byte[]> HandleRawResponse(HttpResponseMessage httpResponse)
		{
			// A response the auth manager rejects yields null bytes instead of the body.
			if (await SolvelixServer.Instance.AuthManager.ProcessResponse(httpResponse))
				return await httpResponse.Content.ReadAsByteArrayAsync();
			return null;
		}
	}
}
