/*
 * Fetches the save named by fetchSaveId on behalf of saveId at Prod permission, with a reply
 * holding the save data string.
 */
using Quarenia.Network.RequestActions;
using System.Collections.Generic;
using Quarenia.Network;
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests
{
	public class FetchSaveAction : ServerRequestAction
	{
		private readonly string id;

		public FetchSaveAction(string saveId, string fetchSaveId, string dkey = null) : base(GetBody(saveId, fetchSaveId, dkey), "FetchSave", PermissionLevel.Prod)
		{
			// Only the fetched save id enters the universal id, so fetches of one save by
			// different callers share it.
			id = base.UniversalId + ":" + fetchSaveId;
		}

		public override string UniversalId
		{
			get
			{
				return id;
			}
		}

		private static string GetBody(string saveId, string fetchSaveId, string dkey)
		{
			var data = new Dictionary<string, string>()
			{
				{ "saveId", saveId },
				{ "fetchSaveId", fetchSaveId },
			};
			// dKey is left out of the body entirely when it is not given.
			if(dkey != null)
			{
				data["dKey"] = dkey;
			}
			return Utils.JsonSerializer.ToString(data);
		}
		public static ServerResponseHandler<FeatchSaveResult> DefaultHandler { get; } = new ServerResponseHandler<FeatchSaveResult>();
	}
}
