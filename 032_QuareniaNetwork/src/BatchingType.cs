/*
 * Batching modes for a request; BatchForceUpdate makes its batch schedule another run.
 */
namespace Quarenia.Network
{
    public enum BatchingType
    {
        NoBatch = 0,
        Batch,
        BatchForceUpdate,
        BatchLastOnly,
    }
}
