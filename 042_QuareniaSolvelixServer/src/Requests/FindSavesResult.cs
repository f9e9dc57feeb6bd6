/*
 * One save found by a search; it adds a revision, a boxes map and a creation time to
 * SaveGameResult.
 */
using Yuzu;
using Yuzu.Json;
using System;
using System.Collections.Generic;

namespace Quarenia.Solvelix.Server.Requests
{
	public class FindSavesResult : SaveGameResult
	{
		private int revision;
		[YuzuMember("fver")]
		public int Revision
		{
			get
			{
				return revision;
			}
			[Obsolete("Yuzu only")]
			set
			{
				revision = value;
			}
		}

		private Dictionary<string, string> boxes;
		[YuzuMember("boxes")]
		public Dictionary<string, string> Boxes
		{
			get
			{
				return boxes;
			}
			[Obsolete("Yuzu only")]
			set
			{
				boxes = value;
			}
		}

		private long createTime;
		/// <summary>
		/// Read from "crtAt" as Unix seconds; CreateTime converts it, so 60 gives one minute after
		/// the Unix epoch in UTC.
		/// </summary>
		[YuzuMember("crtAt")]
		public long UnixCreateTime
		{ 
			get
			{
				return createTime;
			}
			[Obsolete("Yuzu only")]
			set
			{
				createTime = value;
			}
		}

		public DateTimeOffset CreateTime 
		{
			get
			{
				return DateTimeOffset.FromUnixTimeSeconds(UnixCreateTime);
			}
		}
	}
}
