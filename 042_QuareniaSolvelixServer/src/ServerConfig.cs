/*
 * Settings for the server module, read by Yuzu using property names.
 */
using System.Collections.Generic;
using Yuzu;

namespace Quarenia.Solvelix.Server
{
	public class ServerConfig
	{
		[YuzuMember]
		public string ServerUrl { get; set; }

		[YuzuMember]
		public string AuthHeaderName { get; set; }

		[YuzuMember]
		public string GameTokenHeaderName { get; set; }

		[YuzuMember]
		public Dictionary<int, AuthConfig> AuthConfigs { get; set; }

		/// <summary>
		/// Defaults to 3, matching the three-digit hex prefix that GetToken writes.
		/// </summary>
		[YuzuMember]
		public int AuthIndexLength { get; set; } = 3;
	}
}
