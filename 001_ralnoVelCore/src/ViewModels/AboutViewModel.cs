using ralnoVel.Core.Attributes;
using ralnoVel.Core.Constants;
using ralnoVel.Core.Control.PopupMultiPicker;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Services;
using Xamarin.Forms;

namespace ralnoVel.Core.ViewModels {
	[Preserve (AllMembers = true, Conditional = true)]
	public class AboutViewModel : BaseViewModel {
		string _appName;
		string _mainDescription;
		string _twitterLink;
		string _copyright;
		Command _clearConsentCommand;
		public override string PageName() {
			return BaseFirebaseConstants.AboutPage;
		}

		public string AppName {
			get { return _appName; }
			set { _appName = value; RaisePropertyChanged(); }
		}
		public string MainDescription {
			get { return _mainDescription; }
			set { _mainDescription = value; RaisePropertyChanged(); }
		}
		public string TwitterLink {
			get { return _twitterLink; }
			set { _twitterLink = value; RaisePropertyChanged(); }
		}
		public string CopyRight {
			get { return _copyright; }
			set { _copyright = value; RaisePropertyChanged(); }
		}
		public Command ContactUsCommand { get; }
		public Command ClearConsentCommand => _clearConsentCommand ?? (_clearConsentCommand = new Command(ClearConsent));
		bool _showConsentButton;
		public bool ShowConsentButton => !DependencyService.Get<IGdprService>().IsOutsideEu() && !isPurchased;

		IDatabaseServiceBase db => DependencyService.Get<IIoCGateway>().Resolve<IDatabaseServiceBase>();

		bool isPurchased {
			get {
				var features = DependencyService.Get<IFeatures>();
				if (features.InAppPurchases) {
					var unlockAll = features.InAppUnlockAllSku;
					var ads = features.InAppAdsSku;
					// && binds tighter than ||, so owning the ads SKU is enough on its own;
					// otherwise the unlock-all SKU counts if it is set. A null ads SKU gives false
					// even when unlock-all is owned.
					if (ads != null) return db.GetPurchasedState(ads) || unlockAll != null && db.GetPurchasedState(unlockAll);
				}
				return false;
			}
		}

		/// <summary>
		/// The stored ad style is cleared before RunGdprCheck, so the check runs after the stored
		/// choice is gone.
		/// </summary>
		void ClearConsent() {
			db.SetAdStyle(AdStyle.Unknown);
			RunGdprCheck();
		}

		public AboutViewModel (bool designMode) : base(designMode) {
			ContactUsCommand = new Command(OnAboutClick);
			var aboutSettings = DependencyService.Get<IAboutSettings>();
			MainDescription = aboutSettings.MainDescription();
			AppName = aboutSettings.AppName();
			TwitterLink = aboutSettings.TwitterLink();
			CopyRight = aboutSettings.Copyright();
		}

		void OnAboutClick () {
			Device.OpenUri (new System.Uri (TwitterLink));
		}

		public override void OnAppearing () {
			base.OnAppearing ();
			RaisePropertyChanged(nameof(ShowConsentButton));
		}
	}
}
