/*
 * Decodes response bytes into text with the chosen encoding, UTF-8 by default, and never reports
 * an error; invalid byte sequences are handled by the encoding itself.
 */
using System.Text;

namespace Quarenia.Network
{
	public class StringResponseHandler : IResponseHandler<string>
	{
		private readonly Encoding encoding;

		public StringResponseHandler() : this(Encoding.UTF8) { }
		
		public StringResponseHandler(Encoding encoding)
		{
			this.encoding = encoding;
		}
		
		public virtual (string value, INetworkError error) HandleResponse(byte[] data)
		{
			return (encoding.GetString(data), null);
		}
	}
}
