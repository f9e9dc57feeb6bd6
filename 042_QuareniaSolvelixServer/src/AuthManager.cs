/*
 * Signs outgoing request bodies and checks incoming response bodies using per-index secrets, and
 * keeps a game token handed out by the server. The constructor picks one config index per
 * permission level. ProcessRequest hashes the body through GetToken and puts the index-prefixed
 * token in a header. ProcessResponse recomputes that token for a signed response; otherwise it
 * looks for a resync error and a new game token in the body. The stored save id and game token are
 * shared state: responses set or clear them, and requests that get no signing token send the game
 * token instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;
using System.Threading.Tasks;
using Quarenia.Network;
using Quarenia.Solvelix.Server.Requests;
using Yuzu;

namespace Quarenia.Solvelix.Server
{
	public class AuthManager
	{
		/// <summary>
		/// Body that hands out a game token; TryGetGameToken reads it alone or as a list.
		/// </summary>
		private class GameTokenContainer
		{
			[YuzuRequired("saveId")]
			public string SaveId { get; set; }

			[YuzuRequired("token")]
			public string GameToken { get; set; }
		}

		private class TokenErrorContent
		{
			[YuzuRequired("payload")]
			public string Payload { get; set; }
		}

		/// <summary>
		/// Number of leading characters of a response token that are parsed as the hexadecimal
		/// config index.
		/// </summary>
		private readonly int indexLength;
		/// <summary>
		/// Maps each permission level to the highest active config index for that level; filled
		/// once in the constructor.
		/// </summary>
		private readonly Dictionary<PermissionLevel, int> authIndexes = new Dictionary<PermissionLevel, int>();
		private readonly Dictionary<int, AuthConfig> configs;
		private readonly string tokenHeaderName;
		private readonly string gameTokenHeaderName;
		/// <summary>
		/// Both parts are null until a response supplies a token, and again after a resync.
		/// </summary>
		private (string saveId, string gameToken) gameToken = (null, null);

		public AuthManager(Dictionary<int, AuthConfig> configs, string tokenHeaderName, string gameTokenHeaderName, int indexLength = 3)
		{
			this.configs = configs;
			this.indexLength = indexLength;
			this.tokenHeaderName = tokenHeaderName;
			this.gameTokenHeaderName = gameTokenHeaderName;
			foreach(var kv in configs)
			{
				var auth = kv.Value;
				var index = kv.Key;
				if (auth.Active)
				{
					// Keeps the larger index, so with active configs 1 and 5 at one level,
					// requests are signed with 5.
					if(!authIndexes.ContainsKey(auth.PermissionLevel) || authIndexes[auth.PermissionLevel] < index)
					{
						authIndexes[auth.PermissionLevel] = index;
					}
				}
			}
		}

		public async Task<bool> ProcessRequest(HttpContent content, PermissionLevel permissionLevel)
		{
			// A level with no active config yields false without reading the body or adding any
			// header.
			return authIndexes.TryGetValue(permissionLevel, out var index) && await ProcessRequest(content, index);
		}

		private async Task<bool> ProcessRequest(HttpContent content, int index)
		{
			if (configs.TryGetValue(index, out _))
			{
				var token = GetToken(await content.ReadAsByteArrayAsync(), index);
				if (token != null)
				{
					content.Headers.Add(tokenHeaderName, token);
					return true;
				}
			}
			// Reached only when no signing token was added, so a request never carries both
			// headers.
			if(!string.IsNullOrEmpty(gameToken.gameToken))
			{
				content.Headers.Add(gameTokenHeaderName, gameToken.gameToken);
			}
			return false;
		}

		public async Task<bool> ProcessResponse(HttpResponseMessage response)
		{
			// A signed response must match a token recomputed over its own body with the index
			// named by its prefix.
			if(response.Headers.TryGetValues(tokenHeaderName, out var values) && values.FirstOrDefault() is string token)
			{
				// With indexLength 3, a header starting "00A" gives index 10; a non-hex prefix
				// makes int.Parse throw.
				var index = int.Parse(token.Substring(0, indexLength), NumberStyles.HexNumber);
				return token == GetToken(await response.Content.ReadAsByteArrayAsync(), index);
			}
			// CheckTokenError returns false on every path, so an unsigned response is always
			// scanned for a game token and always counts as valid.
			if (!await CheckTokenError(response))
			{
				await TryGetGameToken(response);
			}
			return true;
		}

		private async Task<bool> CheckTokenError(HttpResponseMessage response)
		{
			var saveId = gameToken.saveId;
			if (!string.IsNullOrEmpty(saveId))
			{
				try
				{
					var content = await response.Content.ReadAsStringAsync();
					var errorContent = Utils.JsonDeserializer.FromString<TokenErrorContent>(content);
					if(errorContent.Payload == "resync")
					{
						gameToken = (null, null);
						// Fired without awaiting; the resync search uses the held save id with
						// empty device and id lists.
						NetworkManager.Instance.ExecuteRequest(new ResyncTokenAction(new FindSavesInfo(saveId, Enumerable.Empty<string>(), Enumerable.Empty<FindSavesInfo.IdInfo>())), ResyncTokenAction.DefaultHandler, RequestParams.Default);
					}
				}
				catch
				{
				}
			}
			return false;
		}

		private async Task TryGetGameToken(HttpResponseMessage response)
		{
			if (!response.IsSuccessStatusCode)
			{
				return;
			}
			var content = await response.Content.ReadAsStringAsync();
			try
			{
				// First form is a single object; it is adopted whenever its token is non-empty.
				var gameTokenContainer = Utils.JsonDeserializer.FromString<GameTokenContainer>(content);
				if (!string.IsNullOrEmpty(gameTokenContainer.GameToken))
				{
					this.gameToken = (gameTokenContainer.SaveId, gameTokenContainer.GameToken);
					return;
				}
			}
			catch
			{
			}
			try
			{
				var pairs = Utils.JsonDeserializer.FromString<List<GameTokenContainer>>(content).Select(c => (c.SaveId, c.GameToken)).Where(t => !string.IsNullOrEmpty(t.SaveId) && !string.IsNullOrEmpty(t.GameToken)).Distinct();
				// Adopted only when exactly one distinct complete pair remains, e.g. two identical
				// entries; two different pairs leave the stored token unchanged.
				if(pairs.Count() == 1)
				{
					this.gameToken = pairs.First();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns null for an unknown index, or for an algorithm type or encoding the switches do
		/// not handle.
		/// </summary>
		public string GetToken(byte[] data, int index, bool excludeIndex = false)
		{
			if(!configs.TryGetValue(index, out var config))
			{
				return null;
			}
			string token = null;
			var secret = Encoding.UTF8.GetBytes(config.Secret);
			byte[] hash = null;
			switch(config.Type)
			{
				case AlgorithmType.HMAC:
					// Keyed with the UTF-8 secret; an Algorithm of "sha256" selects "HMACSHA256".
					using (var hmac = HMAC.Create("HMAC" + config.Algorithm.ToUpper()))
					{
						hmac.Key = secret;
						hash = hmac.ComputeHash(data);
					}
					break;

				case AlgorithmType.HASH:
					using (var algorithm = HashAlgorithm.Create(config.Algorithm))
					{
						// The secret bytes are appended after the data before hashing.
						var buffer = data.Concat(secret).ToArray();
						hash = algorithm.ComputeHash(buffer);
					}
					break;
			}
			if (hash == null)
			{
				return null;
			}
			switch (config.Encoding)
			{
				case TokenEncoding.Hex:
					token = BitConverter.ToString(hash).Replace("-", "").ToLower();
					break;
				case TokenEncoding.Base64:
					token = Convert.ToBase64String(hash);
					break;
				case TokenEncoding.ASCII:
					token = Encoding.ASCII.GetString(hash);
					break;
				case TokenEncoding.UTF8:
					token = Encoding.UTF8.GetString(hash);
					break;
			}
			if(!excludeIndex && token != null)
			{
				// Index 10 becomes "00A" followed by the token.
				return string.Format("{0:X3}{1}", index, token);
			}
			return token;
		}
	}
}
