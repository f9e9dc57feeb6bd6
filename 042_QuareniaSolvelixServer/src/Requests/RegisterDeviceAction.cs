/*
 * Builds the "RegisterDevice" request, whose JSON body holds saveId and deviceId and whose reply's
 * result carries a device id.
 */
using System.Collections.Generic;
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests
{
	public class RegisterDeviceAction : ServerRequestAction
	{
		private readonly string id;

		/// <summary>
		/// UniversalId becomes the base id followed by ":saveId,deviceId"; for example B, "s1" and
		/// "d1" give "B:s1,d1".
		/// </summary>
		public RegisterDeviceAction(string saveId, string deviceId)
			: base(GetBody(saveId, deviceId), "RegisterDevice", PermissionLevel.Prod)
		{
			id = base.UniversalId + ":" + saveId;
			id = id + "," + deviceId;
		}

		public override string UniversalId => id;

		private static string GetBody(string saveId, string deviceId)
		{
			var payload = new Dictionary<string, string>
			{
				["saveId"] = saveId,
				["deviceId"] = deviceId,
			};
			return Utils.JsonSerializer.ToString(payload);
		}

		public static ServerResponseHandler<RegisterDeviceResult> DefaultHandler { get; } = new ServerResponseHandler<RegisterDeviceResult>();
	}

	public class RegisterDeviceResult
	{
		[YuzuRequired("deviceId")]
		public string DeviceId { get; set; }
	}
}
