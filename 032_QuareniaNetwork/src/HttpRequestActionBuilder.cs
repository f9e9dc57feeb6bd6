/*
 * Fluent builder that collects a URL, request type, headers and a body, then creates a
 * SimpleHttpRequestAction. Setters can be called in any order, each returns the same builder, and
 * the last call for a field wins. Build chooses between a byte-array body and a string body with
 * its media type.
 */
using System;
using System.Collections.Generic;
using Quarenia.Network.RequestActions;

namespace Quarenia.Network
{

	public class HttpRequestActionBuilder
	{
		private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		/// <summary>
		/// Default media type, replaced by SetJsonContent or SetMediaType; it reaches only the
		/// string-body constructor.
		/// </summary>
		private string mediaType = "text/plain";
		private Uri url;
		private HttpRequestType requestType;

		private byte[] byteArrayContent;
		private string stringContent;

		public static HttpRequestActionBuilder Create()
		{
			return new HttpRequestActionBuilder();
		}

		public HttpRequestActionBuilder SetJsonContent(string json)
		{
			stringContent = json;
			// Because this overwrites the media type, an earlier SetMediaType call is lost, while
			// a later one still overrides JSON.
			mediaType = "application/json";
			return this;
		}

		public HttpRequestActionBuilder SetMediaType(string type)
		{
			mediaType = type;
			return this;
		}

		public HttpRequestActionBuilder SetContent(string content)
		{
			stringContent = content;
			return this;
		}

		public HttpRequestActionBuilder SetContent(byte[] content)
		{
			byteArrayContent = content;
			return this;
		}

		public HttpRequestActionBuilder SetUrl(string url)
		{
			// The string is parsed at once, so a malformed URL throws here rather than in Build.
			this.url = new Uri(url);
			return this;
		}

		public HttpRequestActionBuilder SetRequestType(HttpRequestType type)
		{
			requestType = type;
			return this;
		}

		public HttpRequestActionBuilder SetHeader(string name, string value)
		{
			// Indexer assignment replaces an existing header with the same name instead of
			// throwing.
			headers[name] = value;
			return this;
		}

		public HttpRequestAction Build()
		{
			// Byte content takes precedence: if both kinds of content are set, the string content
			// and the media type are ignored.
			if (byteArrayContent == null)
				return new SimpleHttpRequestAction(url, requestType, stringContent, mediaType, headers);
			return new SimpleHttpRequestAction(url, requestType, byteArrayContent, headers);
		}
	}
}
