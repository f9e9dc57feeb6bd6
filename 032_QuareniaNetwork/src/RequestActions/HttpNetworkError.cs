/*
 * HTTP error that keeps the status code; 502, 503 and 504 are marked non-final, every other code
 * final, and none is terminal.
 */
using System.Net;

namespace Quarenia.Network.RequestActions
{
    public class HttpNetworkError : CommonNetworkError
    {
        public HttpStatusCode ErrorCode { get; }

        public HttpNetworkError(string message, HttpStatusCode errorCode) : base(message, IsFinalCode(errorCode), isTerminal: false)
        {
            ErrorCode = errorCode;
        }

        private static bool IsFinalCode(HttpStatusCode code)
        {
            return code switch
            {
                HttpStatusCode.BadGateway or HttpStatusCode.ServiceUnavailable or HttpStatusCode.GatewayTimeout => false,
                _ => true
            };
        }
    }
}
