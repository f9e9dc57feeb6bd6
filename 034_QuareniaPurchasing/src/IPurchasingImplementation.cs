/*
 * Backend contract: asynchronous store initialization plus per-id lookup of IProduct instances.
 */
using System.Threading.Tasks;

namespace Quarenia.Purchasing
{
    public interface IPurchasingImplementation
    {
        Task<PurchaseManager.InitializationResultType> Initialize();

        IProduct GetProduct(string productId);
    }
}
