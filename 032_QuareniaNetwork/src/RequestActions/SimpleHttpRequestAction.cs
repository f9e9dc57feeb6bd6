/*
 * Plain HTTP action that sends the built message once, buffers the full response, and returns
 * either the body bytes or the error from CheckResponseError. The constructors only forward to the
 * base, so content, headers and the media type default behave as in HttpRequestAction.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Quarenia.Network.RequestActions
{
    public class SimpleHttpRequestAction : HttpRequestAction
    {
        public SimpleHttpRequestAction(System.Uri url, HttpRequestType requestType, HttpContent? content, Dictionary<string, string>? headers = null)
            : base(url, requestType, content, headers)
        {
        }

        public SimpleHttpRequestAction(System.Uri url, HttpRequestType requestType, byte[] content, Dictionary<string, string>? headers = null)
            : base(url, requestType, content, headers)
        {
        }

        public SimpleHttpRequestAction(System.Uri url, HttpRequestType requestType, string? content, string mediaType = "text/plain", Dictionary<string, string>? headers = null)
            : base(url, requestType, content, mediaType, headers)
        {
        }

        /// <summary>
        /// The send uses the batch's cancellation token; the response is disposed on every path
        /// once the method finishes.
        /// </summary>
        public override async Task<(byte[]? rawResponse, INetworkError? error)> PerformRequest(IRequestActionContext context)
        {
            var requestMessage = GetRequestMessage();

            using var response = await HttpClient.SendAsync(requestMessage, context.CancellationTokenSource.Token);

            var answerError = await CheckResponseError(response);
            if (answerError == null)
            {
                var responseRawContent = await HandleRawResponse(response);

                return (responseRawContent, null);
            }

            return (null, answerError);
        }

        /// <summary>
        /// Override point for transforming the successful body; the default returns the raw bytes
        /// unchanged.
        /// </summary>
        protected virtual async Task<byte[]> HandleRawResponse(HttpResponseMessage httpResponse)
        {
            return await httpResponse.Content.ReadAsByteArrayAsync();
        }
    }
}
