/*
 * Sends an identity registration under "RegisterAuth" at Prod permission; the reply parses into a
 * registration result.
 */
using Yuzu;
using Quarenia.Network.RequestActions;
using Quarenia.Network;

namespace Quarenia.Solvelix.Server.Requests
{
	public class RegisterAuthAction : ServerRequestAction
	{
		private readonly string id;

		public RegisterAuthAction(AuthRegistrationInfo auth) : base(Utils.JsonSerializer.ToString(auth), "RegisterAuth", PermissionLevel.Prod)
		{
			// Only the save id and the identity id enter the universal id; the id type, token and
			// replaceSaveId do not.
			id = base.UniversalId + ":" + auth.SaveId;
			id += "," + auth.Id;
		}

		public override string UniversalId
		{
			get
			{
				return id;
			}
		}

		public static ServerResponseHandler<AuthRegistrationResult> DefaultHandler { get; } = new ServerResponseHandler<AuthRegistrationResult>();
	}
}
