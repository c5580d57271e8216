/*
 * Turns MessagingCenter messages from view models and the application into navigation. Each
 * subscription either pushes a new page or starts an in-app purchase for a SKU read from
 * IFeatures. The constructor stores the hub in a static property for access from anywhere.
 * Initialise must run before messages arrive; it registers these subscriptions and then calls the
 * base Initialise. Each handler resolves the NavigationService from the gateway at the moment it
 * runs.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services;
using ScaleTrainer.Resources;
using ralnoVel.Core.Messages;
using ScaleTrainer.Database;
using ScaleTrainer.View;

namespace ScaleTrainer.Messages
{
    public class UIEventHub : UIEventHubBase
    {
        /// <summary>
        /// Overwritten by every constructor call, so the most recently created hub wins; null until
        /// one is created.
        /// </summary>
        public static UIEventHub Instance { get; private set; }

        public UIEventHub(IIoCGateway gateway) : base(gateway)
        { 
            Instance = this;
        }

        /// <summary>
        /// Subscriptions are matched by message name together with sender type, and by argument
        /// type where one is given. The same name from different senders can therefore reach
        /// different handlers.
        /// </summary>
        public override void Initialise()
        {
            // Show syllabus page
            MessagingCenter.Subscribe<ViewModel.HomeViewModel>(this, UIEvents.ShowSyllabusPage,
                async a => { await OnShowSyllabusPage(); });

            // Show user page
            MessagingCenter.Subscribe<ViewModel.HomeViewModel>(this, UIEvents.ShowUserPage,
                async a => { await OnShowUserPage(); });

            // Show scale list
            MessagingCenter.Subscribe<ViewModel.HomeViewModel>(this, UIEvents.ShowScalePage,
                async a => { await OnShowScalePage(); });

            // Show test me
            MessagingCenter.Subscribe<ViewModel.HomeViewModel>(this, UIEvents.ShowTestMe,
                async a => { await OnTestMe(); });

            // Quick start page
            MessagingCenter.Subscribe<ViewModel.HomeViewModel>(this, UIEvents.QuickStartPage,
                async a => { await OnQuickStartPage(); });

            // Show history
            MessagingCenter.Subscribe<ViewModel.HomeViewModel>(this, UIEvents.ShowTrainingPlan,
                async a => { await OnShowHistory(); });

            // Show instrument page
            MessagingCenter.Subscribe<ViewModel.HomeViewModel>(this, UIEvents.ShowInstrumentListPage,
                async a => { await OnShowInstrumentPage(); });
            
            // Show About page
            MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, UIEvents.ShowAboutPage,
                async a => { await OnShowAboutPage(); });
            
            // Show Settings page
            MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, UIEvents.ShowSettingsPage,
                async a => { await OnShowSettingsPage(); });

            // From the Application, ShowTrainingPlan opens the training plan page; the same
            // message from HomeViewModel opens the history page.
            MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, UIEvents.ShowTrainingPlan,
                async a => { await OnShowTrainingPlan(); });

            // SyllabusViewModel sends a syllabus id with ShowScalePage; the other senders of that
            // message fall back to the default id of -1.
            MessagingCenter.Subscribe<ViewModel.SyllabusViewModel, int>(this, UIEvents.ShowScalePage,
                async (a, id) => { await OnShowScalePage(id); });

            // Scale selection is a chain: the scale list opens the type page, the type page opens
            // the key page, and the list starts learning.
            MessagingCenter.Subscribe<ViewModel.ScaleListViewModel>(this, UIEvents.ShowScaleTypePage,
                async a => { await OnShowScaleTypePage(); });

            // The chosen scale type travels as the message argument and is handed to the key page.
            MessagingCenter.Subscribe<ViewModel.ScaleTypeViewModel, ScaleType>(this, UIEvents.ShowScaleKeyPage,
                async (a, b) => { await OnShowScaleKeyPage(b); });

            // From TestMeViewModel the scale list opens without a syllabus id, so -1 is used.
            MessagingCenter.Subscribe<ViewModel.TestMeViewModel>(this, UIEvents.ShowScalePage,
                async a => { await OnShowScalePage(); });

            MessagingCenter.Subscribe<ViewModel.ScaleListViewModel, SyllabusScale>(this, UIEvents.LearnScale,
                async (a, s) => { await OnPractice(s); });

            // ShowSessionPage has two subscriptions. Without an argument, the date picker opens
            // with a null record; with a TrainingPlanRecord, it opens for that record.
            MessagingCenter.Subscribe<ViewModel.TrainingPlanViewModel>(this, UIEvents.ShowSessionPage,
                async a => await OnShowSessionPage(a));

            MessagingCenter.Subscribe<ViewModel.TrainingPlanViewModel, TrainingPlanRecord>(this, UIEvents.ShowSessionPage,
                async (a,b) => await OnShowSessionPage(a, b));

            // Purchases
            MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, UIEvents.PurchaseTabs,
                async (a) => await OnPurchaseTabs());
            // Each purchase message maps to its own SKU, and all of them go through the inherited
            // StartPurchase.
            MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, UIEvents.PurchaseAll,
                async (a) => await OnPurchaseAll());
            MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, UIEvents.PurchaseNewAdRemoval,
                async (a) => await OnStartNewAdRemoval());

            // The Application can also open the learn or test page directly for a given
            // SyllabusScale, without going through the list view models.
            MessagingCenter.Subscribe<Xamarin.Forms.Application, SyllabusScale>(this, UIEvents.LearnScale,
                async (a, s) => { await OnPractice(s); });

            MessagingCenter.Subscribe<Xamarin.Forms.Application, SyllabusScale>(this, UIEvents.ShowTestMe,
                async (a, s) => { await OnTestMe(s); });

            // Base initialisation runs only after the app's own subscriptions are in place.
            base.Initialise();
        }

        /// <summary>
        /// Makes a new RootPage the app's main page, which replaces the whole navigation stack.
        /// Nothing is awaited, so the method finishes synchronously.
        /// </summary>
        protected override async Task OnShowRoot()
        {
            Application.Current.MainPage = new RootPage();
        }

        async Task OnQuickStartPage()
        {
            // Every page handler creates a fresh page on each message and pushes it through the
            // NavigationService resolved from the gateway.
            await _gateway.Resolve<NavigationService>().PushAsync(new View.QuickStartPage());
        }

        private async Task OnPurchaseTabs()
        {
            // The SKU is read from the platform IFeatures implementation each time a purchase
            // starts.
            var f = DependencyService.Get<IFeatures>();
            await StartPurchase(f.InAppFingerboardSku);
        }

        private async Task OnPurchaseAll()
        {
            var f = DependencyService.Get<IFeatures>();
            await StartPurchase(f.InAppUnlockAllSku);
        }

        private async Task OnStartNewAdRemoval()
        {
            var f = DependencyService.Get<IFeatures>();
            await StartPurchase(f.InAppAdsSku);
        }

        private async Task OnShowInstrumentPage()
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new InstrumentListPage());
        }

        private async Task OnShowSettingsPage()
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new View.SettingsPage());
        }

        private async Task OnShowAboutPage()
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new ralnoVel.Core.Views.AboutPage());
        }

        private async Task OnShowSessionPage(ViewModel.TrainingPlanViewModel trainingPlanViewModel, TrainingPlanRecord record)
        {
            // The date picker is given the existing plan to show.
            await _gateway.Resolve<NavigationService>().PushAsync(new View.DatePickerPage(record));
        }

        private async Task OnShowSessionPage(ViewModel.TrainingPlanViewModel trainingPlanViewModel)
        {
            // The date picker is opened with no record.
            await _gateway.Resolve<NavigationService>().PushAsync(new View.DatePickerPage(null));
        }

        private async Task OnShowTrainingPlan()
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new View.TrainingPlanPage());
        }

        /// <summary>
        /// Reached through HomeViewModel's ShowTrainingPlan message.
        /// </summary>
        private async Task OnShowHistory()
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new View.HistoryPage());
        }

        async Task OnTestMe()
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new View.TestMePage());
        }

        async Task OnTestMe(SyllabusScale musicScale)
        {
            // The overload that takes a scale passes it to the test page; the other overload opens
            // the page with no scale.
            await _gateway.Resolve<NavigationService>().PushAsync(new View.TestMePage(musicScale));
        }

        async Task OnShowScaleKeyPage(ScaleType st)
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new View.ScaleKeyPage(st));
        }

        async Task OnShowScaleTypePage()
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new View.ScaleTypePage());
        }
        
        async Task OnPractice(SyllabusScale musicScale)
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new View.LearnPage(musicScale));
        }

        /// <summary>
        /// -1 is the id used when a sender gives no syllabus.
        /// </summary>
        async Task OnShowScalePage(int syllabusId = -1)
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new View.ScaleListPage(syllabusId));
        }

        async Task OnShowSyllabusPage()
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new View.SyllabusPage());
        }

        async Task OnShowUserPage()
        {
            await _gateway.Resolve<NavigationService>().PushAsync(new UserPage());
        }

        /// <summary>
        /// Ignores the gateway and only builds a RootPage; it neither creates nor initialises the
        /// hub.
        /// </summary>
        public static Page Setup(IIoCGateway gateway)
        {
            return new RootPage();
        }

        private void LogAnalytics(string pageName)
        {
            // Looks up IAnalytics and logs the page view only when a platform implementation is
            // registered.
            if (DependencyService.Get<IAnalytics>() != null)
            {
                DependencyService.Get<IAnalytics>().LogPageView(pageName);
            }
        }
    }
}
