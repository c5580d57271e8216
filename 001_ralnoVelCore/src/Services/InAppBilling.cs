/*
 * Runs single in-app product requests through Plugin.InAppBilling and turns every outcome into a
 * PurchaseContainer carrying a Status. Both methods follow the same order: check that billing is
 * supported, connect, make one request with the purchase verifier from DependencyService, and
 * disconnect in finally. An InAppBillingPurchaseException becomes Status.Exception with the
 * plugin's error and message. Any other exception becomes Aborted, so callers get a result instead
 * of an exception from the request itself.
 */
using Xamarin.Forms;

using System;
using System.Linq;
using System.Threading.Tasks;

using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

using ralnoVel.Core.Interfaces;

namespace ralnoVel.Core.Services
{
    public class InAppBilling
    {
        /// <summary>
        /// Undefined is the starting result, and it stays in place when no branch chooses another
        /// status.
        /// </summary>
        public enum Status
        {
            Undefined = 0,
            ErrNotSupported,
            ErrCantConnect,
            Purchased,
            PurchaseNotFound,
            Aborted,
            Exception
        }

        public class PurchaseContainer
        {
            public PurchaseContainer(Status status)
            {
                PurchaseStatus = status;
            }
            
            /// <summary>
            /// Used for plugin errors; with the one-argument constructor the nullable PurchaseError
            /// stays null.
            /// </summary>
            public PurchaseContainer(Status status, PurchaseError err, string extra = null)
            {
                PurchaseStatus = status;
                PurchaseError = err;
                Extra = extra;
            }

            public Status PurchaseStatus {get; set;}
            public PurchaseError? PurchaseError { get; set; }
            public string Extra { get; set; }
        }

        public static async Task<PurchaseContainer> CheckForPurchases(string productId)
        {
            PurchaseContainer ret = new PurchaseContainer(Status.Undefined);

            // Returns before connecting, so no disconnect is attempted when billing is
            // unsupported.
            if (!CrossInAppBilling.IsSupported)
            {
                return new PurchaseContainer(Status.ErrNotSupported);
            }

            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(ItemType.InAppPurchase);

                // This early return is inside try, so finally still disconnects.
                if (!connected)
                {
                    return new PurchaseContainer(Status.ErrCantConnect);
                }

                var payloadVer = DependencyService.Get<IInAppBillingVerifyPurchase>();

                //check for null 
                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase, payloadVer);

                // A null purchase list leaves the result Undefined.
                if (purchases != null)
                {
                    var items = purchases.Where((p) => p.ProductId.Equals(productId)).ToList();
                    // If the matching items are all in a state other than Purchased, the result
                    // stays Undefined rather than PurchaseNotFound. One Purchased entry among them
                    // is enough to return Purchased.
                    if (items != null && items.Count > 0)
                    {
                        foreach (var purchase in items)
                        {
                            if (purchase.State == PurchaseState.Purchased)
                            {
                                ret = new PurchaseContainer(Status.Purchased);
                            }
                        }
                    }
                    else
                    {
                        ret = new PurchaseContainer(Status.PurchaseNotFound);
                    }
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                ret = new PurchaseContainer(Status.Exception, purchaseEx.PurchaseError, purchaseEx.Message);
            }
            catch (Exception ex)
            {
                //Something has gone wrong
                ret = new PurchaseContainer(Status.Aborted);
            }
            finally
            {
                // Runs on every path after the support check, including the early returns and the
                // caught exceptions.
                await billing.DisconnectAsync();
            }

            return ret;
        }

        /// <summary>
        /// The payload is passed to PurchaseAsync together with the verifier.
        /// </summary>
        public static async Task<PurchaseContainer> PurchaseProduct(string productId, string payload)
        {
            PurchaseContainer ret = new PurchaseContainer(Status.Undefined);

            if (!CrossInAppBilling.IsSupported)
            {
                return new PurchaseContainer(Status.ErrNotSupported);
            }

            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(ItemType.InAppPurchase);

                if (!connected)
                {
                    return new PurchaseContainer(Status.ErrCantConnect);
                }

                var payloadVer = DependencyService.Get<IInAppBillingVerifyPurchase>();

                //try to purchase 
                var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase, payload, payloadVer);

                //Check purchase for null
                if (purchase == null)
                {
                    ret = new PurchaseContainer(Status.PurchaseNotFound);
                    return ret;
                }

                // Any non-null purchase is reported as Purchased without its state being checked.
                ret = new PurchaseContainer(Status.Purchased);
            }

            catch (InAppBillingPurchaseException purchaseEx)
            {
                ret = new PurchaseContainer(Status.Exception, purchaseEx.PurchaseError, purchaseEx.Message);
            }
            catch (Exception ex)
            {
                //Something has gone wrong
                ret = new PurchaseContainer(Status.Aborted);
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return ret;
        }

    }
}
