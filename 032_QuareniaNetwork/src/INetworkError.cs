/*
 * Network error with a message and two flags, IsFinal and IsTerminal.
 */
namespace Quarenia.Network
{
    public interface INetworkError
    {
        bool IsFinal { get; }
        bool IsTerminal { get; }

        string Message { get; }
    }
}
