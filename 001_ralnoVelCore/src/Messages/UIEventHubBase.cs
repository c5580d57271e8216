using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ralnoVel.Core.Interfaces;
using static ralnoVel.Core.Services.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Xamarin.Forms;
using ralnoVel.Core.Services;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Constants;
using ralnoVel.Core.ViewModels;

namespace ralnoVel.Core.Messages
{
    /// <summary>
    /// This is the shared base for UI event hubs. It wires app messages to purchase checks, ad
    /// removal and showing the root view, which subclasses implement.
    /// </summary>
    public abstract class UIEventHubBase
    {
        protected static string InAppAdsSku;
        protected IIoCGateway _gateway;
        
        protected abstract Task OnShowRoot();

        public UIEventHubBase(IIoCGateway gateway)
        {
            _gateway = gateway;
        }

        public virtual void Initialise()
        {
            // The SKU is static, so it is shared by every hub instance and the last Initialise
            // wins. It stays null when no IFeatures implementation is registered.
            InAppAdsSku = DependencyService.Get<IFeatures>()?.InAppAdsSku;
            // The async handlers are started without being awaited, so MessagingCenter does not
            // wait for them.
            MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, "StartAdRemoval", (a) => OnStartAdRemoval());
            MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, "CheckPurchases", (a) => OnCheckPurchases());
            MessagingCenter.Subscribe<IntroViewModel>(this, "ShowRoot", async a => await OnShowRoot());
        }

        // In case of App start, we should call this. Check for all items if we have purchased.
        protected async Task OnCheckPurchases()
        {
            // StartNew with an async lambda returns a nested task, and awaiting it only waits
            // until the lambda reaches its first await. Callers therefore continue while the
            // purchase checks are still running.
            await Task.Factory.StartNew(async () =>
            {
                await CheckPurchaseState();
            });
        }

        public virtual async Task<bool> CheckPurchaseState()
        {
            var skus = DependencyService.Get<IFeatures>().InAppSkus();
            foreach (var item in skus)
            {
                // SKUs are checked one after another, and each result is ignored here.
                await CheckPurchaseState(item);
            }

            // This always returns true, whatever the individual checks found.
            return true;
        }

        public static async Task<bool> CheckPurchaseState(string sku)
        {
            var ret = false;

            try
            {
                // The database is written only for conclusive results. Aborted, connection,
                // unsupported, default and exception results keep the previously stored state, so
                // an offline start does not revoke a stored purchase.
                var db = DatabaseServiceBase.Instance();

                // Check for purchases
                var res = await InAppBilling.CheckForPurchases(sku);

                // What data to keep we need to know. ErrNotSupported is as well not working, as CantConnect is.
                // Seems like that it wasn't hadled successfully, as we do not know. Let it as it is.
                if (res != null && res.PurchaseStatus != Status.Aborted && res.PurchaseStatus != Status.ErrCantConnect &&
                                   res.PurchaseStatus != Status.ErrNotSupported && res.PurchaseStatus != default(Status) && res.PurchaseStatus != Status.Exception)
                    db.SetPurchaseState(sku, res.PurchaseStatus == Status.Purchased);

                // This is true only for Purchased. A null result compares unequal and yields
                // false.
                ret = res?.PurchaseStatus == Status.Purchased;
            }
            catch (Exception)
            {
            }

            // Any exception yields false, and the stored state is left as it was unless the write
            // had already happened.
            return ret;
        }

        // Execute this, if the reklame message dialog is displayed and the function for removing ads is chosen.
        protected async Task OnStartAdRemoval()
        {
            await StartPurchase(InAppAdsSku);
        }

        // Start a reklame removal process.
        protected async Task StartPurchase(string sku)
        {
            PurchaseContainer purchase = null;
            purchase = await InAppBilling.PurchaseProduct(sku, "");

            switch (purchase.PurchaseStatus)
            {
                case Status.PurchaseNotFound:
                    // Sadly, the item doesn't gets purchased, if you try it a second time. But nevertheless, you have the stuff.
                    purchase = await InAppBilling.CheckForPurchases(sku);
                    break;
                case Status.Undefined:
                case Status.ErrNotSupported:
                case Status.ErrCantConnect:
                case Status.Purchased:
                case Status.Aborted:
                default:
                    // Fine. Nothing to crash.
                    break;
            }

            // If the purchase was successful, load the next view. Pay attention, that Status.Purchased is return, when the item has been bought within
            // the last three days. In this case, the purchase is registered with 0.0€ and PurchaseState = 0. The user only can recognize this, by reading 
            // the notification on the store's purchases page.

            if (purchase.PurchaseStatus == Status.Purchased)
            {
                // Activate item, so message will not appear again.
                OnPurhaseSuccess(sku);
                // The popup is sent before the purchase state is stored.
                MessagingCenter.Send(Application.Current, "ShowPopup", CoreStrings.PurchaseSucceeded);
                DatabaseServiceBase.Instance().SetPurchaseState(sku, true);
                return;
            }

            // Every result other than Purchased is reported here, including the result of the
            // re-check after PurchaseNotFound.
            OnPurchaseFailed(sku, purchase);
        }

        protected virtual void OnPurhaseSuccess(string id)
        {
            // Tracking is queued on the main thread and runs after this method returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<IHockeyApp>()?.TrackEvent("PurchaseSuccess( " + id + " )");

                Dictionary<string, string> customParams = new Dictionary<string, string>();
                customParams.Add(BaseFirebaseConstants.EventPurchaseId, id);
                DependencyService.Get<IAnalytics>()?.LogEvent(BaseFirebaseConstants.EventPurchaseSucceeded, customParams);
            });
        }

        protected virtual void OnPurchaseFailed(string id, PurchaseContainer reason, string extra = null)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var hockey = DependencyService.Get<IHockeyApp>();
                var analytics = DependencyService.Get<IAnalytics>();

                // For Hockey App
                var trackId = "PurchaseFailed_" + id + "__" + StatusToString(reason.PurchaseStatus);

                // For example, SKU "sku1" with status Aborted, error UserCancelled and extra "x"
                // gives "PurchaseFailed_sku1__Aborted__Err_UserCancelled__x".
                if(reason.PurchaseError.HasValue)
                    trackId += "__Err_" + ErrToString(reason.PurchaseError.Value);

                    if (extra != null)
                    trackId += "__" + extra;

                if (reason.Extra != null)
                    trackId += "__" + reason.Extra;

                if (hockey != null)
                    hockey.TrackEvent(trackId);

                // For Firebase
                Dictionary<string, string> customParams = new Dictionary<string, string>
                {
                    { BaseFirebaseConstants.EventPurchaseId, id }
                };

                if (reason.PurchaseError.HasValue)
                    customParams.Add(BaseFirebaseConstants.EventPurchaseFailedErr, ErrToString(reason.PurchaseError.Value));

                if (extra != null)
                    customParams.Add(BaseFirebaseConstants.EventPurchaseFailedExtra, extra);

                if (reason.Extra != null)
                    customParams.Add(BaseFirebaseConstants.EventPurchaseFailedReasonExtra, reason.Extra);

                analytics?.LogEvent(BaseFirebaseConstants.EventPurchaseFailed, customParams);
            });
        }

        /// <summary>
        /// The fixed names keep tracking strings stable. Values not listed fall back to the enum's
        /// ToString.
        /// </summary>
        protected object StatusToString(Status reasonPurchaseStatus)
        {
            switch (reasonPurchaseStatus)
            {
                case Status.Aborted: return "Aborted";
                case Status.ErrCantConnect: return "ErrCantConnect";
                case Status.ErrNotSupported: return "ErrNotSupported";
                case Status.Exception: return "Exception";
                case Status.PurchaseNotFound: return "PurchaseNotFound";
                case Status.Purchased: return "Purchased";
                case Status.Undefined: return "Undefined";
            }

            return reasonPurchaseStatus.ToString();
        }

        /// <summary>
        /// The same applies to error names. Unlisted values fall back to ToString.
        /// </summary>
        protected string ErrToString(PurchaseError er)
        {
            switch (er)
            {
                case PurchaseError.AlreadyOwned: return "AlreadyOwned";
                case PurchaseError.AppStoreUnavailable: return "AppStoreUnavailable";
                case PurchaseError.BillingUnavailable: return "BillingUnavailable";
                case PurchaseError.DeveloperError: return "DeveloperError";
                case PurchaseError.GeneralError: return "GeneralError";
                case PurchaseError.InvalidProduct: return "InvalidProduct";
                case PurchaseError.ItemUnavailable: return "ItemUnavailable";
                case PurchaseError.NotOwned: return "NotOwned";
                case PurchaseError.PaymentInvalid: return "PaymentInvalid";
                case PurchaseError.PaymentNotAllowed: return "PaymentNotAllowed";
                case PurchaseError.ProductRequestFailed: return "ProductRequestFailed";
                case PurchaseError.RestoreFailed: return "RestoreFailed";
                case PurchaseError.ServiceUnavailable: return "ServiceUnavailable";
                case PurchaseError.UserCancelled: return "UserCancelled";
            }

            return er.ToString();
        }
    }
}
