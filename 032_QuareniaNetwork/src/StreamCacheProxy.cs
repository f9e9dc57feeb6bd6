/*
 * Wraps the response bytes in a new in-memory stream positioned at the start and never reports an
 * error.
 */
using System.IO;

namespace Quarenia.Network
{
	public class StreamCacheProxy : IResponseHandler<Stream>
	{
		public virtual (Stream value, INetworkError error) HandleResponse(byte[] data)
		{
			return (new MemoryStream(data), null);
		}
	}
}
