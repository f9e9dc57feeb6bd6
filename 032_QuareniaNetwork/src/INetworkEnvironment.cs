/*
 * Callback that is handed a network request when an error is reported.
 */
namespace Quarenia.Network
{
    public interface INetworkEnvironment
    {
        void OnError(INetworkRequest error);
    }
}
