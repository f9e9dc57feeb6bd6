/*
 * Reports whether a network is available and which connection type it is.
 */
namespace Quarenia.Network
{
    public interface INetworkConnectionChecker
    {
        bool GetIsNetworkAvailable();
        NetworkConnectionType GetConnectionType();
    }
}
