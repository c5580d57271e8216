/*
 * Installs a fake IInAppBilling store as CrossInAppBilling.Current and taps the side menu's
 * remove-ads item. For four store answers it checks the printed analytics event, the stored
 * purchase state, the popup, the menu and the ads flag. It then puts back the store that was
 * current before and runs UIEventHub's CheckPurchaseState, and checks that the purchase is no
 * longer stored and remove-ads is offered again. The earlier store, the stored state and Home are
 * restored in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Resources;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Messages;
using ScaleTrainer.Services;
using ScaleTrainer.Tests.Jobs;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// How the program takes the store's answers to buying remove-ads from the side menu, and the
    /// restore the start runs. Needs the started program (Forms, the event hub, the database).
    /// </summary>
    [Collection("App")]
    public class PurchaseTests
    {
        readonly StartedApp _app;

        public PurchaseTests(StartedApp app)
        {
            _app = app;
        }

        /// <summary>A store whose answers the test sets.</summary>
        class Store : IInAppBilling
        {
            /// <summary>
            /// Connects is what ConnectAsync returns, Owned lists the product ids GetPurchasesAsync
            /// reports as purchased, and Buy gives PurchaseAsync's answer or throws.
            /// </summary>
            public bool Connects = true;
            public string[] Owned = new string[0];
            /// <summary>
            /// The default Buy returns null; the "owned" and "offline" rows keep it.
            /// </summary>
            public Func<string, InAppBillingPurchase> Buy = sku => null;

            public Task<bool> ConnectAsync(ItemType itemType) => Task.FromResult(Connects);

            public Task DisconnectAsync() => Task.CompletedTask;

            public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase)
                => Task.FromResult(Owned.Select(p => new InAppBillingPurchase { ProductId = p, State = PurchaseState.Purchased }));

            public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase)
                => Task.FromResult(Buy(productId));
        }

        [Theory]
        [InlineData("paid", true, "[hockeyapp] event PurchaseSuccess( {0} )")]
        [InlineData("owned", true, "[hockeyapp] event PurchaseSuccess( {0} )")]
        [InlineData("cancelled", false, "[hockeyapp] event PurchaseFailed_{0}__Exception__Err_UserCancelled__cancelled")]
        [InlineData("offline", false, "[hockeyapp] event PurchaseFailed_{0}__ErrCantConnect")]
        public void RemoveAdsAsTheStoreAnswers_ThenTheRestoreWithTheUnpaidStoreUnlocksNothing(string answer, bool paid, string event_)
        {
            var sku = DependencyService.Get<IFeatures>().InAppAdsSku;
            var db = DatabaseService.Instance();
            var unpaid = CrossInAppBilling.Current;
            var store = new Store();
            // Each row changes one store answer: "paid" sells the sku, "owned" already holds it,
            // "cancelled" throws the user-cancelled error, and "offline" fails to connect.
            switch (answer)
            {
                case "paid": store.Buy = p => new InAppBillingPurchase { ProductId = p, State = PurchaseState.Purchased }; break;
                case "owned": store.Owned = new[] { sku }; break;
                case "cancelled": store.Buy = p => throw new InAppBillingPurchaseException(PurchaseError.UserCancelled, "cancelled"); break;
                case "offline": store.Connects = false; break;
            }
            try
            {
                var home = (BaseViewModel)_app.Home().BindingContext;
                // ShowAds is read before buying so the test can check that it turns off only when
                // paid and returns after the restore.
                var ads = home.ShowAds;
                CrossInAppBilling.Current = store;
                // Printed captures what the menu tap writes out; {0} in the expected event text is
                // filled with the sku.
                var printed = _app.Printed(() => _app.Menu(CoreStrings.BtnRemoveAds));
                Assert.Contains(string.Format(event_, sku), printed);
                Assert.Equal(paid, db.GetPurchasedState(sku));
                Assert.Equal((paid, paid ? CoreStrings.PurchaseSucceeded : null), (home.IsPopupVisible, home.PopupMessage));
                Assert.Equal(!paid, _app.MenuItems().Any(i => i.Title == CoreStrings.BtnRemoveAds));
                Assert.Equal(ads && !paid, home.ShowAds);
                if (paid)
                    _app.Tap(CoreStrings.BtnOk);
                Assert.False(home.IsPopupVisible);

                CrossInAppBilling.Current = unpaid;
                // Wait blocks until CheckPurchaseState ends, so the asserts below see its result.
                _app.Run(() => UIEventHub.Instance.CheckPurchaseState().Wait());
                Assert.False(db.GetPurchasedState(sku));
                Assert.Contains(CoreStrings.BtnRemoveAds, _app.MenuItems().Select(i => i.Title));
                Assert.Equal(ads, home.ShowAds);
            }
            finally
            {
                CrossInAppBilling.Current = unpaid;
                // Clears the stored purchase so the next test starts with ads not removed.
                _app.Run(() => db.SetPurchaseState(sku, false));
                _app.Home();
            }
        }
    }
}
