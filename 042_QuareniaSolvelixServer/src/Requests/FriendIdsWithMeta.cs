/*
 * Friend ids plus a metadata object of type T read from "info".
 */
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests
{
	public class FriendIdsWithMeta<T> : FriendIds
	where T : class
	{
		[YuzuMember("info")]
		public T Meta { get; set; }
	}
}
