/*
 * Byte cache keyed by an optional context id and a request action's universal id.
 */
namespace Quarenia.Network
{
    public interface ICachingStrategy
    {
        byte[]? FindData(string? contextId, string universalId);

        void PutData(string? contextId, string universalId, byte[] data);

        bool DropCacheFor(string? contextId, string universalId);
    }
}
