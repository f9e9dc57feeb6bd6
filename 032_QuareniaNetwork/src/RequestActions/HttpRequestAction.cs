/*
 * Base for HTTP request actions: it stores the URL, method, optional content and a copy of the
 * headers, and builds a fresh HttpRequestMessage from them on demand. Subclasses implement
 * PerformRequest and use GetRequestMessage, the shared HttpClient and CheckResponseError, which
 * turns a non-success response into an error through the overridable ResponseErrorHandle.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Quarenia.Network.RequestActions
{
    public abstract class HttpRequestAction : IRequestAction
    {
        public Uri Url { get; protected set; }
        public HttpRequestType Type { get; protected set; }
        public HttpContent Content { get; protected set; }

        /// <summary>
        /// Copied entry by entry in the constructor, so later changes to the caller's dictionary do
        /// not reach this action.
        /// </summary>
        protected readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        /// <summary>
        /// One client instance shared by every HTTP action and subclass.
        /// </summary>
        public static readonly HttpClient HttpClient = new HttpClient();

        /// <summary>
        /// Depends only on the URL, so GET and POST to the same URL, or different bodies, share one
        /// cache key.
        /// </summary>
        public virtual string UniversalId => $"{nameof(HttpRequestAction)}:{Url}";

        public HttpRequestAction(Uri url, HttpRequestType requestType, HttpContent? content = null, Dictionary<string, string>? headers = null)
        {
            Url = url;
            Type = requestType;
            Content = content;

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    this.headers[header.Key] = header.Value;
                }
            }
        }

        public HttpRequestAction(Uri url, HttpRequestType requestType, byte[] content, Dictionary<string, string>? headers = null)
            : this(url, requestType, content != null ? new ByteArrayContent(content) : null, headers)
        {
        }

        /// <summary>
        /// A null or empty string produces no content at all.
        /// </summary>
        public HttpRequestAction(Uri url, HttpRequestType requestType, string? content, string mediaType = "text/plain", Dictionary<string, string>? headers = null)
            : this(url, requestType, !string.IsNullOrEmpty(content) ? new StringContent(content, Encoding.UTF8, mediaType) : null, headers)
        {
        }

        /// <summary>
        /// Each call builds a new message, but the same Content instance is attached to every
        /// message built.
        /// </summary>
        protected HttpRequestMessage GetRequestMessage()
        {
            var httpMethod = GetHttpMethod(Type);

            var requestMessage = new HttpRequestMessage(httpMethod, Url);
            if (Content != null)
            {
                requestMessage.Content = Content;
            }

            if (headers.Count > 0)
            {
                foreach (var item in headers)
                {
                    requestMessage.Headers.Add(item.Key, item.Value);
                }
            }

            return requestMessage;
        }

        public abstract Task<(byte[]? rawResponse, INetworkError? error)> PerformRequest(IRequestActionContext context);

        /// <summary>
        /// Null for a success status; otherwise the body text becomes the error message, falling
        /// back to fixed text when the body cannot be read.
        /// </summary>
        protected async Task<INetworkError?> CheckResponseError(HttpResponseMessage httpResponse)
        {
            if (!httpResponse.IsSuccessStatusCode)
            {
                string responseStringContent;
                try
                {
                    responseStringContent = await httpResponse.Content.ReadAsStringAsync();
                }
                catch
                {
                    responseStringContent = "Unreadable error message";
                }
                return ResponseErrorHandle(responseStringContent, httpResponse);
            }

            return null;
        }

        /// <summary>
        /// Override point for turning an error body and response into a different INetworkError.
        /// </summary>
        protected virtual INetworkError ResponseErrorHandle(string responseStringContent, HttpResponseMessage response)
        {
            return new HttpNetworkError(responseStringContent, response.StatusCode);
        }

        /// <summary>
        /// Any request type not listed throws ArgumentOutOfRangeException.
        /// </summary>
        private static HttpMethod GetHttpMethod(HttpRequestType requestType) =>
            requestType switch
            {
                HttpRequestType.Get => HttpMethod.Get,
                HttpRequestType.Post => HttpMethod.Post,
                HttpRequestType.Delete => HttpMethod.Delete,
                HttpRequestType.Put => HttpMethod.Put,
                HttpRequestType.Head => HttpMethod.Head,
                _ => throw new ArgumentOutOfRangeException(nameof(requestType))
            };

        /// <summary>
        /// Blocks on reading the content to include it; the content line is added only if the read
        /// completed successfully.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Http request action:");
            sb.AppendLine($"\tUrl: {Url}");
            sb.AppendLine($"\tAction: {Type}");
            if (Content != null)
            {
                var contentTask = Content.ReadAsStringAsync();
                contentTask.Wait();
                if (contentTask.IsCompletedSuccessfully)
                {
                    sb.AppendLine("\tContent: " + contentTask.Result);
                }
            }

            return sb.ToString();
        }
    }
}
