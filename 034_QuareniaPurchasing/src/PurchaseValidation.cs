/*
 * Callback-based purchase validation, with a default that reports every purchase valid
 * immediately.
 */
using System;

namespace Quarenia.Purchasing
{
    public class ValidationResult
    {
        public bool IsValid { get; set; }

        public string ErrorMessage { get; set; }
    }
    
    /// <summary>
    /// Validate Purchase.
    /// </summary>
    public interface IPurchaseValidation
    {
        void Validate(PurchaseInfo purchaseInfo, Action<ValidationResult> callback);
    }


    public class DummyPurchaseValidation : IPurchaseValidation
    {
        public void Validate(PurchaseInfo purchaseInfo, Action<ValidationResult> callback)
        {
            // Runs the callback synchronously before returning; a null callback is ignored.
            callback?.Invoke(new ValidationResult { IsValid = true });
        }
    }
}
