/*
 * Registration body linking an identity to a save; save id, id type and id are required by Yuzu,
 * while the auth token and replacement save id are optional.
 */
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests
{
	public class AuthRegistrationInfo
    {
		[YuzuRequired("saveId")]
        public string SaveId { get; set; }

        [YuzuRequired("idType")]
        public string IdType { get; set; }

        [YuzuRequired("id")]
        public string Id { get; set; }

        [YuzuMember("authToken")]
        public string AuthToken { get; set; }

        [YuzuMember("replaceSaveId")]
        public string ReplaceSaveId { get; set; }
    }
}
