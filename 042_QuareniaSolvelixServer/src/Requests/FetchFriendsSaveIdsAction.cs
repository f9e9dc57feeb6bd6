/*
 * Uses the same "FetchFriends" name but sets onlySaveIds, so the reply parses into save ids with
 * friend ids and no metadata.
 */
using Quarenia.Network.RequestActions;
using System.Collections.Generic;
using Yuzu;
using Quarenia.Network;
using System.Linq;

namespace Quarenia.Solvelix.Server.Requests
{
	public class FetchFriendsSaveIdsAction : ServerRequestAction
	{
		private readonly string id;

		public FetchFriendsSaveIdsAction(string saveId, List<(string, string)> ids) : base(GetBody(saveId, ids), "FetchFriends", PermissionLevel.Prod)
		{
			// Each pair is appended with its position; ValueTuple prints as "(t1, a)", so two
			// pairs give ";((t1, a):0),((t2, b):1)".
			id += ";" + string.Join(",", ids.Select((type, i) => $"({type}:{i})"));
		}

		public override string UniversalId
		{
			get
			{
				return id;
			}
		}

		private static string GetBody(string saveId, List<(string, string)> ids)
		{
			return Utils.JsonSerializer.ToString(new Dictionary<string, object>()
			{
				{ "saveId", saveId },
				{ "ids", ids.Select(kv => new Dictionary<string, string> { { kv.Item1, kv.Item2 } }).ToArray() },
				{ "onlySaveIds", true },
			});
		}
		public static ServerResponseHandler<List<FriendIds>> DefaultHandler { get; } = new ServerResponseHandler<List<FriendIds>>();
	}
}
