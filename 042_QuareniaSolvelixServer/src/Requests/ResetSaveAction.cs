/*
 * Builds the "ResetSave" request for a save, optionally tied to one device; the reply's result is
 * read only as a plain object.
 */
using System.Collections.Generic;

namespace Quarenia.Solvelix.Server.Requests
{
	public class ResetSaveAction : ServerRequestAction
	{
		private readonly string id;

		/// <summary>
		/// A null deviceId is left out of both the body and the id, so "s1" alone gives "B:s1" and
		/// adding "d1" gives "B:s1,d1".
		/// </summary>
		public ResetSaveAction(string saveId, string deviceId = null)
			: base(GetBody(saveId, deviceId), "ResetSave", PermissionLevel.Prod)
		{
			id = base.UniversalId + ":" + saveId;
			if (deviceId != null)
				id = id + "," + deviceId;
		}

		public override string UniversalId => id;

		private static string GetBody(string saveId, string deviceId)
		{
			var payload = new Dictionary<string, string>
			{
				["saveId"] = saveId,
			};
			if (deviceId != null)
				payload["deviceId"] = deviceId;
			return Utils.JsonSerializer.ToString(payload);
		}

		public static ServerResponseHandler<object> DefaultHandler { get; } = new ServerResponseHandler<object>();
	}
}
