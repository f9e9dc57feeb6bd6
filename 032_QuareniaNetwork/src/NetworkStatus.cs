namespace Quarenia.Network
{
    /// <summary>
    /// Network connection status
    /// </summary>
    public enum NetworkStatus
    {
        /// <summary>
        /// Undefined is the default value, meaning the status has not been determined yet.
        /// </summary>
        Undefined,
        Available,
        Unavailable,
    }
}
