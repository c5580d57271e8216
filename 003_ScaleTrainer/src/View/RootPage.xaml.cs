/*
 * Builds the app shell: a side menu as master and a navigation stack starting at the home page as
 * detail, wrapped in a navigation service registered with the IoC gateway.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScaleTrainer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : MasterDetailPage
    {
        public RootPage()
        {

            var ioc = DependencyService.Get<ralnoVel.Core.Interfaces.IIoCGateway>();

            SideMenuPage sidePage = new SideMenuPage();
            sidePage.OnSelection = new System.Action(() =>
            {
                // Hides the side menu once an item is selected.
                this.IsPresented = false;
            });

            sidePage.Title = " ";



            this.Master = sidePage;

            
            var navPage = new NavigationPage(new HomePage());


            // The single action fills the iOS argument, so this styling runs only on iOS.
            Device.OnPlatform(() =>
            {
                navPage.BarBackgroundColor = (Color)Application.Current.Resources["PrimaryLight"];
                navPage.BarTextColor = Color.Black;


                this.Master.Icon = "menu";
            });

            ioc.Register(new ralnoVel.Core.Services.NavigationService(navPage));

            this.Detail = navPage;

            // In landscape, the menu and the detail show side by side.
            this.MasterBehavior = MasterBehavior.SplitOnLandscape;

            
        }
    }
}
