// Stand-in for Plugin.InAppBilling's InAppBillingImplementation: instead of the store it answers
// unpaid: it connects, owns nothing, and every purchase ends without one (null, as when the buyer
// cancels). InAppBillingSecurity decodes no key and verifies no purchase. HandleActivityResult
// finds no purchase waiting for the store's answer, as every purchase has already ended.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    public class InAppBillingImplementation : IInAppBilling
    {
        public Task<bool> ConnectAsync(ItemType itemType)
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase)
        {
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(new List<InAppBillingPurchase>());
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase)
        {
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        public static void HandleActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
        }

        public static class InAppBillingSecurity
        {
            /// <summary>
            /// Decodes nothing: returns the key as given.
            /// </summary>
            public static string TransformString(string key, int i)
            {
                return key;
            }

            /// <summary>
            /// Always refuses: no signature is taken as valid.
            /// </summary>
            public static bool VerifyPurchase(string publicKey, string signedData, string signature)
            {
                return false;
            }
        }
    }
}
