/*
 * Exposes Execute to start a batch and IsActive to query its state.
 */
namespace Quarenia.Network
{
    public interface IRequestBatch
    {
        void Execute();

        bool IsActive { get; }
    }
}
