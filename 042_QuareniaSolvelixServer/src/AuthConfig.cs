using Yuzu;

namespace Quarenia.Solvelix.Server
{
	/// <summary>
	/// Permission level a request is signed at; each level uses its own auth config.
	/// </summary>
	public enum PermissionLevel
	{
		Prod,
	}

	public enum AlgorithmType
	{
		HMAC,
		HASH,
	}

	public enum TokenEncoding
	{
		Hex,
		Base64,
		ASCII,
		UTF8,
	}

	/// <summary>
	/// One signing config of ServerConfig.AuthConfigs, read through Yuzu; Algorithm names the hash,
	/// e.g. "sha256".
	/// </summary>
	public class AuthConfig
	{
		[YuzuMember]
		public bool Active { get; set; }

		[YuzuMember]
		public PermissionLevel PermissionLevel { get; set; }

		[YuzuMember]
		public AlgorithmType Type { get; set; }

		[YuzuMember]
		public string Algorithm { get; set; }

		[YuzuMember]
		public TokenEncoding Encoding { get; set; }

		[YuzuMember]
		public string Secret { get; set; }
	}
}
