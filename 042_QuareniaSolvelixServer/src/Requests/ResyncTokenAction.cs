/*
 * Builds the "ResyncToken" request from a FindSavesInfo serialized as the body, and reads a token
 * from the reply's result.
 */
using System.Linq;
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests
{
	public class ResyncTokenAction : ServerRequestAction
	{
		private readonly string id;

		/// <summary>
		/// DeviceIds and Ids must be non-null because Any() is called on them; for example base B,
		/// SaveId "s", DeviceIds d1 and d2, and no Ids give "B;s;d1,d2".
		/// </summary>
		public ResyncTokenAction(FindSavesInfo findSavesInfo)
			: base(Utils.JsonSerializer.ToString(findSavesInfo), "ResyncToken", PermissionLevel.Prod)
		{
			id = base.UniversalId;
			if (findSavesInfo.SaveId != null)
				id = id + ";" + findSavesInfo.SaveId;
			if (findSavesInfo.DeviceIds.Any())
				id = id + ";" + string.Join(",", findSavesInfo.DeviceIds);
			if (findSavesInfo.Ids.Any())
				id = id + ";" + string.Join(",", findSavesInfo.Ids.Select(i => i.Id));
		}

		public override string UniversalId => id;

		public static ServerResponseHandler<ResyncTokenResult> DefaultHandler { get; } = new ServerResponseHandler<ResyncTokenResult>();
	}

	public class ResyncTokenResult
	{
		[YuzuMember("token")]
		public string Token { get; set; }
	}
}
