/*
 * Fetches friends of a save together with metadata of type T; the reply parses into a list of
 * friend ids, each carrying that metadata.
 */
using Quarenia.Network.RequestActions;
using System.Collections.Generic;
using Quarenia.Network;
using Yuzu.Metadata;
using Yuzu;
using System.Linq;

namespace Quarenia.Solvelix.Server.Requests
{
	public class FetchFriendsAction<T> : ServerRequestAction
		where T : class
	{
		public FetchFriendsAction(string saveId, List<(string, string)> ids) : base(GetBody(saveId, ids), "FetchFriends", PermissionLevel.Prod)
		{
		}

		private static string GetBody(string saveId, List<(string, string)> ids)
		{
			// Each (type, id) pair becomes a one-entry object, and projAttr joins the Yuzu aliases
			// of T's members with commas, e.g. "name,level".
			return Utils.JsonSerializer.ToString(new Dictionary<string, object>()
			{
				{ "saveId", saveId },
				{ "ids", ids.Select(kv => new Dictionary<string, string> { { kv.Item1, kv.Item2 } }).ToArray() },
				{ "projAttr", string.Join(",", Meta.Get(typeof(T), Utils.JsonDeserializer.Options).Items.Select(i => i.Alias) ) },
			});
		}
		public static ServerResponseHandler<List<FriendIdsWithMeta<T>>> DefaultHandler { get; } = new ServerResponseHandler<List<FriendIdsWithMeta<T>>>();
	}
}
