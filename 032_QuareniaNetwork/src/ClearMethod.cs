/*
 * How a batch holds a request: weakly, weakly once complete, or strongly.
 */
namespace Quarenia.Network
{
    public enum ClearMethod
    {
        GC,
        GCAfterComplete,
        Manual
    }
}
