/*
 * Checks the side menu from Home: its four items in order, and that About and Settings each open
 * their page and close the menu. It also checks that Remove Ads, when no purchase is found, logs a
 * failed purchase and leaves the app as it was.
 */
using System.Linq;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Views;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class SideMenuTests
    {
        readonly StartedApp _app;

        public SideMenuTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void TheMenuListsItsItems_EachOpensItsPage_RemoveAdsEndsUnpaidAndShowsNothing()
        {
            _app.Home();
            var items = _app.MenuItems();
            Assert.Equal(new[] { CoreStrings.BtnAbout, CoreStrings.BtnSettings, ScaleTrainer.Resources.Strings.TrainingPlanTitle, CoreStrings.BtnRemoveAds }, items.Select(i => i.Title));
            Assert.Equal(CoreStrings.BtnRemoveAdsSub, items[3].SubTitle);

            _app.Menu(CoreStrings.BtnAbout);
            Assert.IsType<AboutPage>(_app.Page);
            _app.Menu(CoreStrings.BtnSettings);
            Assert.IsType<SettingsPage>(_app.Page);
            // IsPresented is read on the main thread; false means that opening a page closed the
            // menu.
            Assert.False(_app.Run(() => ((MasterDetailPage)Application.Current.MainPage).IsPresented));

            var vm = (BaseViewModel)_app.Home().BindingContext;
            var sku = DependencyService.Get<IFeatures>().InAppAdsSku;
            var printed = _app.Printed(() => _app.Menu(CoreStrings.BtnRemoveAds));
            // The failure event name carries the store sku, and both analytics lines have to be
            // printed.
            Assert.Contains("[hockeyapp] event PurchaseFailed_" + sku + "__PurchaseNotFound", printed);
            Assert.Contains("[firebase] event PurchaseFailed", printed);
            Assert.False(vm.IsPopupVisible);
            Assert.IsType<HomePage>(_app.Page);
            // No purchase is recorded, so Remove Ads is still offered in the menu.
            Assert.False(DatabaseService.Instance().GetPurchasedState(sku));
            Assert.Contains(CoreStrings.BtnRemoveAds, _app.MenuItems().Select(i => i.Title));
        }
    }
}
