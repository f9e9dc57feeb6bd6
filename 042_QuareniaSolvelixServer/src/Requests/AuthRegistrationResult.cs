/*
 * Holds a registration reply: an optional registered item and an optional conflict item, each
 * needing both idType and id.
 */
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests
{
	public class AuthRegistrationResult
	{
		[YuzuMember("registered")]
		public Item Registered { get; set; }

		[YuzuMember("conflict")]
		public Item Conflict { get; set; }

		public class Item
		{
			[YuzuRequired("idType")]
			public string IdType { get; set; }

			[YuzuRequired("id")]
			public string Id { get; set; }
		}
	}
}
