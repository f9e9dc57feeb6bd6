/*
 * Process-wide entry point for purchasing. Initialize builds the single instance once, using
 * DummyPurchaseValidation when no validator is given, and starts the backend's asynchronous
 * initialization without waiting for it. Until that finishes, InitializationResult is null and
 * IsAvailable is false. The outcome is then stored and broadcast once through the static
 * Initialized event. Product lookup is forwarded to the backend and purchase validation to the
 * validator.
 */
using System;
using Quarenia.Network;
using Quarenia.Purchasing;

namespace Quarenia.Purchasing
{
    public class PurchaseManager
    {
        public enum InitializationResultType
        {
            Success,
            Failed
        }

        public static event Action<InitializationResultType> Initialized;

        /// <summary>
        /// The type itself serves as the module key used with the initializer.
        /// </summary>
        public static object QuareniaInitializerTag => typeof(PurchaseManager);

        public static PurchaseManager Instance { get; private set; }

        /// <summary>
        /// Get the initialization result.
        /// </summary>
        public InitializationResultType? InitializationResult { get; private set; }

        /// <summary>
        /// Get true if the purchasing is available.
        /// </summary>
        public bool IsAvailable => InitializationResult == InitializationResultType.Success;

        private PurchaseManager(IPurchasingImplementation purchasingImplementation, IPurchaseValidation purchaseValidation)
        {
            this.purchasingImplementation = purchasingImplementation;
            this.purchaseValidation = purchaseValidation;
        }

        private async void InitializeAsync()
        {
            try
            {
                // A null backend counts as Failed, as does any exception thrown by its Initialize.
                InitializationResult = purchasingImplementation != null
                    ? await purchasingImplementation?.Initialize()
                    : InitializationResultType.Failed;
            }
            catch (Exception)
            {
                InitializationResult = InitializationResultType.Failed;
            }
            // Fires only once; handlers added later must read InitializationResult instead.
            Initialized?.Invoke(InitializationResult.Value);
        }

        public IProduct GetProduct(string productId)
        {
            // Requires Initialize to have run with a non-null backend.
            return purchasingImplementation.GetProduct(productId);
        }

        public void ValidatePurchase(PurchaseInfo purchaseInfo, Action<ValidationResult> callback)
        {
            purchaseValidation?.Validate(purchaseInfo, callback);
        }

        private readonly IPurchasingImplementation purchasingImplementation;
        private readonly IPurchaseValidation purchaseValidation;

        public static void Initialize(IPurchasingImplementation purchasingImplementation = null, IPurchaseValidation purchaseValidation = null)
        {
            // Only one initialization per process is allowed; a second call throws rather than
            // replacing the instance.
            if (Instance != null)
            {
                throw new InvalidOperationException("PurchaseManager already initialized");
            }

            Instance = new PurchaseManager(purchasingImplementation,
                purchaseValidation ?? new DummyPurchaseValidation());

            Instance.InitializeAsync();
        }
    }
}
