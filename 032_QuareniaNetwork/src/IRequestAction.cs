using System.Threading.Tasks;

namespace Quarenia.Network
{
    /// <summary>
    /// An action does the actual transfer; it returns either response bytes or an error in one
    /// tuple, so callers check the error before using the bytes.
    /// </summary>
    public interface IRequestAction
    {
        /// <summary>
        /// Request identifier
        /// </summary>
        string UniversalId { get; }

        /// <summary>
        /// Perform Request
        /// </summary>
        /// <param name="context">Request info and cancellation token</param>
        /// <returns>Yield Response </returns>
        Task<(byte[] rawResponse, INetworkError error)> PerformRequest(IRequestActionContext context);

        string ToString();
    }
}
