/*
 * One friend's save id and identities.
 */
using Yuzu;
using System.Collections.Generic;
using System.Linq;

namespace Quarenia.Solvelix.Server.Requests
{
	public class FriendIds
	{
		[YuzuMember("saveId")]
		public string SaveId { get; set; }

		/// <summary>
		/// Setting this unpacks each one-entry JSON object into an Ids tuple, keeping only its
		/// first key and value; reading returns null.
		/// </summary>
		[YuzuMember("ids")]
		public List<Dictionary<string, string>> InternalIds
		{
			get
			{
				return null;
			}
			set
			{
				foreach (var idInfo in value)
				{
					Ids.Add((idInfo.First().Key, idInfo.First().Value));
				}
			}
		}

		public List<(string idType, string id)> Ids { get; } = new List<(string type, string id)>();
	}
}
