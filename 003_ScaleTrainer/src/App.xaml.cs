/**
 * Class entry point
 * 
 * Class to initiate the application. Sets up the starting page, injection and events.
 */

using ScaleTrainer.Config;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ralnoVel.Core;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.ViewModels;
using ralnoVel.Core.Views;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ScaleTrainer.Messages;
using GalaSoft.MvvmLight.Views;

namespace ScaleTrainer {

	public partial class App : ralnoVel.Core.BaseApp {
		/// <summary>
		/// Static, so the core init runs at most once per process even if App is constructed again.
		/// </summary>
		static bool _initialised;

		/// <summary>
		/// Constructor for Shared Asset Mode
		/// </summary>
		public App() : this(null) {
			// this(null) has already run by here and skipped core init because the bootstrap is
			// null. The HomePage set next replaces whatever page that constructor chose.
			InitializeComponent();
			MainPage = new NavigationPage(new HomePage());
		}
		/// <summary>
		/// Constructor for invoking directly from the platforms
		/// </summary>
		/// <param name="platformBs">Platform specific IBootstrap object</param>
		public App(IBootstrap platformBs) {

			InitializeComponent();

			// Go through Core init
			if (platformBs != null && !_initialised) {
				SetServiceLocator();
				var ioc = ServiceLocator.Current;
				platformBs?.Start();

				//Setup the custom application bootstrap
				var bootstrap = new Bootstrap(ioc);
				bootstrap.Start();

				var uiHub = new UIEventHub(ioc);
				ioc.Register(uiHub);
				uiHub.Initialise();

				_initialised = true;
			}

			// Set the main page.
			if (!ViewModelLocator.DesignTime) {
				// Ensure the temp directory exists and is empty (to keep it clean)
				Directory.CreateDirectory(CoreConfig.TempPath);

				// Clear out temp folder
				foreach (var f in Directory.GetFiles(CoreConfig.TempPath)) {
					// GetFiles is not recursive, so only top-level files are removed and
					// subfolders remain.
					File.Delete(f);
				}

				// If the intro page hasn't been shown, navigate to that, and have it chain to the main page upon close.
				if (!DatabaseService.Instance().HasIntroShown()) {
					// The intro shows these four screens in list order.
					ralnoVel.Core.ViewModelLocator.IntroViewModel.Pages = new List<IntroViewModel.IntroPageEntry>() {
						new IntroViewModel.IntroPageEntry() {
							ImageName = "IntroEnQuickStart",
							Text = Strings.IntroQuick
						},
						new IntroViewModel.IntroPageEntry(){
							ImageName = "IntroEnLearn",
							Text = Strings.IntroLearn
						},
						new IntroViewModel.IntroPageEntry(){
							ImageName = "IntroEnHistory",
							Text = Strings.IntroHistory
						},
						new IntroViewModel.IntroPageEntry(){
							ImageName = "IntroEnTestMe",
							Text = Strings.IntroTest
						}
					};
					MainPage = new IntroPage();
				} else {
					MainPage = UIEventHub.Setup(ServiceLocator.Current);
				}
			}

			// Runs last, after MainPage is assigned, and also in design time.
			BaseInit();
		}

		protected override void OnStart() {
		}

		protected override void OnSleep() {
		}

		protected override void OnResume() {
		}
	}
}
