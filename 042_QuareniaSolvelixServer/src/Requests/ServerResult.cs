/*
 * Envelope for replies whose payload sits under the "result" key.
 */
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests
{
	public class ServerResult<T>
	{
		[YuzuMember("result")]
		public T Result { get; set; }
	}
}
