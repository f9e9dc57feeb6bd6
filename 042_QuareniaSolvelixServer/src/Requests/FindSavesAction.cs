/*
 * Searches saves by save id, device ids and identity ids, with the criteria object serialized as
 * the body; the reply is a list of found saves.
 */
using Quarenia.Network.RequestActions;
using System.Collections.Generic;
using System.Linq;
using Quarenia.Network;

namespace Quarenia.Solvelix.Server.Requests
{
	public class FindSavesAction : ServerRequestAction
	{
		private readonly string id;

		public FindSavesAction(FindSavesInfo findSavesInfo) : base(Utils.JsonSerializer.ToString(findSavesInfo), "FindSaves", PermissionLevel.Prod)
		{
			// Each criterion present adds a ";" segment: save s1 with devices d1 and d2 gives
			// "<base>;s1;d1,d2". Identities contribute only their Id values.
			id = base.UniversalId;
			if(findSavesInfo.SaveId != null)
			{
				id += ";" + findSavesInfo.SaveId;
			}
			if (findSavesInfo.DeviceIds != null && findSavesInfo.DeviceIds.Any())
			{
				id += ";" + string.Join(",", findSavesInfo.DeviceIds);
			}
			if (findSavesInfo.Ids != null && findSavesInfo.Ids.Any())
			{
				id += ";" + string.Join(",", findSavesInfo.Ids.Select(i => i.Id));
			}
		}

		public override string UniversalId
		{
			get
			{
				return id;
			}
		}
		public static ServerResponseHandler<List<FindSavesResult>> DefaultHandler { get; } = new ServerResponseHandler<List<FindSavesResult>>();
	}
}
