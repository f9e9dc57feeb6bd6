/*
 * Cache modes that RequestBatch reads when accruing a request and after a successful run.
 */
namespace Quarenia.Network
{
    public enum CachingType
    {
        NoCache = 0,
        CacheOnly,
        MissingUpdate,
        ForceUpdate
    }
}
