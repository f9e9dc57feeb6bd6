/*
 * Passes the raw response bytes through unchanged as the value and never reports an error.
 */
namespace Quarenia.Network
{
	public class ByteArrayCacheProxy : IResponseHandler<byte[]>
	{
		public virtual (byte[] value, INetworkError error) HandleResponse(byte[] data)
		{
			return (data, null);
		}
	}
}
