namespace Quarenia.Network
{
    /// <summary>
    /// Network connection type
    /// </summary>
    public enum NetworkConnectionType
    {
        /// <summary>
        /// None is the first member and so the default value of an uninitialized field.
        /// </summary>
        None,
        Wifi,
        Mobile,
        Other,
    }
}
