// Stand-in for Plugin.InAppBilling's InAppBillingPurchaseException and PurchaseError: a store error
// and its reason. The stand-in store raises none.
using System;

namespace Plugin.InAppBilling.Abstractions
{
    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public enum PurchaseError
    {
        AlreadyOwned,
        AppStoreUnavailable,
        BillingUnavailable,
        DeveloperError,
        GeneralError,
        InvalidProduct,
        ItemUnavailable,
        NotOwned,
        PaymentInvalid,
        PaymentNotAllowed,
        ProductRequestFailed,
        RestoreFailed,
        ServiceUnavailable,
        UserCancelled
    }
}
