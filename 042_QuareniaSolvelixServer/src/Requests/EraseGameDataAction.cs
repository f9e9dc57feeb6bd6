/*
 * Asks the server to erase a save's game data for a device and platform, sent as "EraseGameData"
 * at Prod permission.
 */
using Quarenia.Network.RequestActions;
using System.Collections.Generic;

namespace Quarenia.Solvelix.Server.Requests
{
	public class EraseGameDataAction : ServerRequestAction
	{
		private readonly string id;

		public EraseGameDataAction(string saveId, string deviceId, string platform) : base(GetBody(saveId, deviceId, platform), "EraseGameData", PermissionLevel.Prod)
		{
			id = base.UniversalId + ":" + saveId;
			// The device id joins the universal id only when given; the platform never does, so
			// erases differing only by platform share an id.
			if(deviceId != null)
			{
				id += "," + deviceId;
			}
		}

		public override string UniversalId
		{
			get
			{
				return id;
			}
		}

		private static string GetBody(string saveId, string deviceId, string platform)
		{
			// A null device id is still placed in the body dictionary.
			var data = new Dictionary<string, string>()
			{
				{ "saveId", saveId },
				{ "deviceId", deviceId },
				{ "platform", platform },
			};
			return Utils.JsonSerializer.ToString(data);
		}
		public static ServerResponseHandler<object> DefaultHandler { get; } = new ServerResponseHandler<object>();
	}
}
