/*
 * Reply of a fetch-save request: the save data as a string, set by Yuzu while parsing.
 */
using Yuzu;
using Yuzu.Json;
using System;

namespace Quarenia.Solvelix.Server.Requests
{
	public class FeatchSaveResult
	{
		private string data;
		[YuzuMember("data")]
		public string Data
		{
			get
			{
				return data;
			}
			[Obsolete("Yuzu only")]
			set
			{
				data = value;
			}
		}
	}
}
