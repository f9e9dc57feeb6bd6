/*
 * Asks the server to delete boxes of a save under the "DeleteBoxes" name at Prod permission, with
 * a JSON body of the save id and an array of box ids.
 */
using System.Collections.Generic;
using Quarenia.Network.RequestActions;

namespace Quarenia.Solvelix.Server.Requests
{
	public class DeleteBoxesAction : ServerRequestAction
	{
		private readonly string id;

		public override string UniversalId
		{
			get
			{
				return id;
			}
		}

		public DeleteBoxesAction(string saveId, params string[] boxesIds) : base(GetBody(saveId, boxesIds), "DeleteBoxes", PermissionLevel.Prod)
        {
            // Save s1 with boxes b1 and b2 gives "<base>:s1,b1,b2", so deletes of different boxes
            // get different ids.
            id = base.UniversalId + ":" + saveId;
            foreach(var boxesId in boxesIds)
            {
                id += "," + boxesId;
            }
		}

		private static string GetBody(string saveId, string[] boxesIds)
		{
			return Utils.JsonSerializer.ToString(new Dictionary<string, object>() {
                { "saveId", saveId },
				{ "boxesIds", boxesIds },
			});
		}
		public static ServerResponseHandler<object> DefaultHandler { get; } = new ServerResponseHandler<object>();
	}
}
