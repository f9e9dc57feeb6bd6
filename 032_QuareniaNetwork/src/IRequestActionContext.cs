/*
 * Given to IRequestAction.PerformRequest, it supplies a cancellation source and write-only setters
 * for reporting download progress and sizes.
 */
using System.Threading;

namespace Quarenia.Network
{
    public interface IRequestActionContext
    {
        CancellationTokenSource CancellationTokenSource { get; }

        float Progress { set; }
        long AvailableSize { set; }
        long TotalSize { set; }
    }
}
