namespace Quarenia.Network.RequestActions
{
    /// <summary>
    /// HTTP-request type values
    /// </summary>
    public enum HttpRequestType
    {
        /// <summary>
        /// Get is the default value when no request type is set.
        /// </summary>
        Get,
        Post,
        Delete,
        Put,
        Head,
    }
}
