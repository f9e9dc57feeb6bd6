/*
 * Data types for save-related server data: metadata with version, revision, a string-to-string box
 * map and Unix timestamps, single boxes, and the result returned for a save.
 */
using System;
using System.Collections.Generic;
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests
{
	public class SaveMetadata
	{
		[YuzuRequired("ver")]
		public int Version { get; [Obsolete("Yuzu only")] set; }

		[YuzuRequired("fver")]
		public int Revision { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("boxes")]
		public Dictionary<string, string> Boxes { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("crtAt")]
		public long UnixCreateTime { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("updAt")]
		public long UnixUpdateTime { get; [Obsolete("Yuzu only")] set; }

		/// <summary>
		/// Timestamps are Unix seconds converted on each read; 60 becomes 1970-01-01 00:01:00
		/// +00:00, and a value outside DateTimeOffset's range throws ArgumentOutOfRangeException
		/// when the property is read.
		/// </summary>
		public DateTimeOffset CreateTime => DateTimeOffset.FromUnixTimeSeconds(UnixCreateTime);

		public DateTimeOffset UpdateTime => DateTimeOffset.FromUnixTimeSeconds(UnixUpdateTime);
	}

	public class ServerBox
	{
		[YuzuMember("id")]
		public string Id { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("bt")]
		public ServerBoxType Type { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("sd")]
		public string SenderId { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("dv")]
		public string DeviceId { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("cn")]
		public string Content { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("am")]
		public int Amount { get; [Obsolete("Yuzu only")] set; }

		/// <summary>
		/// Joins type, content, amount and id with semicolons; Content "gems", Amount 5 and Id "b1"
		/// give "&lt;type&gt;;gems;5;b1".
		/// </summary>
		public override string ToString() => $"{Type};{Content};{Amount};{Id}";
	}

	public class SaveGameResult
	{
		[YuzuMember("saveId")]
		public string SaveId { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("ver")]
		public int Version { get; [Obsolete("Yuzu only")] set; }

		/// <summary>
		/// Optional in the reply, so it stays null when the server sends no token.
		/// </summary>
		[YuzuOptional("token")]
		public string Token { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("updAt")]
		public long UnixUpdateTime { get; [Obsolete("Yuzu only")] set; }

		/// <summary>
		/// Converted from UnixUpdateTime on every read, the same way as the metadata times.
		/// </summary>
		public DateTimeOffset UpdateTime => DateTimeOffset.FromUnixTimeSeconds(UnixUpdateTime);
	}
}
