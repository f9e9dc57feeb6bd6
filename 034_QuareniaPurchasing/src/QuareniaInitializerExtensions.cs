/*
 * Registers purchasing with the application initializer under PurchaseManager's tag, passing
 * NetworkManager's tag alongside.
 */
using Quarenia.Common.Initializer;
using Quarenia.Network;
using Quarenia.Purchasing;

namespace Quarenia.Purchasing
{
    public static class QuareniaInitializerExtensions
    {
        public static void Purchasing(this QuareniaInitializer quareniaInitializer, IPurchasingImplementation implementation, IPurchaseValidation purchaseValidation = null)
        {
            // Initialization is deferred: the lambda calls PurchaseManager.Initialize with the
            // captured implementation and validator only when the initializer runs it.
            quareniaInitializer.RegisterModule(PurchaseManager.QuareniaInitializerTag, () => PurchaseManager.Initialize(implementation, purchaseValidation), NetworkManager.QuareniaInitializerTag);
        }
    }
}
