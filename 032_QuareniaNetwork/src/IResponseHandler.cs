/*
 * Converts raw response bytes into a TResult, returned as a tuple alongside an INetworkError.
 */
namespace Quarenia.Network
{
    public interface IResponseHandler<TResult>
    {
        (TResult value, INetworkError error) HandleResponse(byte[] data);
    }
}
