/*
 * Supplies the shared state that every screen's view model binds to. This covers a message popup
 * with up to three buttons and an optional edit field, a single-choice picker popup, a
 * multi-choice picker popup and a progress popup. It also covers busy and orientation flags and
 * the ad and GDPR visibility flags. Each Show method first calls its Hide method to clear old
 * state, fills the bindable properties and sets the visibility flag last. OnAppearing marks the
 * screen visible and subscribes to app-wide MessagingCenter messages; OnDisappearing clears the
 * flag and removes those subscriptions, and message popups are only shown while the flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using GalaSoft.MvvmLight;
using ralnoVel.Core.Constants;
using ralnoVel.Core.Control.PopupMultiPicker;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Services;
using ralnoVel.Core.Model;

namespace ralnoVel.Core.ViewModels {
	/// <summary>
	/// Subclasses supply PageName, which is logged as the analytics page name on each appearance
	/// and skipped when null or empty.
	/// </summary>
	public abstract class BaseViewModel : ViewModelBase, ILifecycle, IOrientationListener {
		public abstract string PageName();
		public bool DesignMode { get; set; }
		/// <summary>
		/// Set in OnAppearing and cleared in OnDisappearing. ShowPopup and ShowPopupEdit return
		/// without doing anything while it is false, so a popup requested by a screen that is not
		/// on display is dropped.
		/// </summary>
		bool isVisible = false;
		public BaseViewModel(bool designMode) {
			DesignMode = designMode;
			// Each button clears the popup and then runs its action, so an action that opens a new
			// popup has it shown.
			PopupBtn1Command = new Command(() => {
				// The action is read before HidePopup because HidePopup sets PopupBtn1Action to
				// null; read afterwards, it would always be null.
				var action = PopupBtn1Action;
				HidePopup();
				action?.Invoke();
			});
			PopupBtn2Command = new Command(() => {
				var action = PopupBtn2Action;
				HidePopup();
				action?.Invoke();
			});
			PopupBtn3Command = new Command(() => {
				var action = PopupBtn3Action;
				HidePopup();
				action?.Invoke();
			});
			// Outside design mode, ShowAds starts as the inverse of the stored purchase state of
			// the InAppAdsSku product; OnAppearing recomputes it through AdStateChanged.
			if (!designMode) {
				var features = DependencyService.Get<IFeatures>();
				if (features != null && features.InAppPurchases) {
					var ads = features.InAppAdsSku;
					ShowAds = !DB.GetPurchasedState(ads);
				}
			}
		}

		public virtual void OnAppearing() {
			isVisible = true;
			// In design mode no messages are subscribed and no analytics or ad state is touched.
			// Every popup flag ends up false, and change notifications are raised for all four.
			if (DesignMode) {
				IsPopupVisible = true;
				IsPopupVisible = false;
				IsPopupPickerVisible = true;
				IsPopupPickerVisible = false;
				IsProgressPopupVisible = true;
				IsProgressPopupVisible = false;
				IsPopupMultiPickerVisible = true;
				IsPopupMultiPickerVisible = false;

				RaisePropertyChanged(nameof(IsPopupVisible));
				RaisePropertyChanged(nameof(IsPopupPickerVisible));
				RaisePropertyChanged(nameof(IsProgressPopupVisible));
				RaisePropertyChanged(nameof(IsPopupMultiPickerVisible));
			} else {
				// Subscribed with this as the subscriber and removed again in OnDisappearing, so
				// these broadcasts reach only screens on display.
				MessagingCenter.Subscribe<Application, String>(this, CoreConstants.ShowPopup, (a, message) => {
					// The broadcast text becomes the message of a popup with an empty title, one
					// OK button and a no-op action.
					ShowPopup("", message, CoreStrings.BtnOk, () => { });
				});
				MessagingCenter.Subscribe<Application>(this, CoreConstants.HidePopup, (a) => {
					// HidePopup itself sends this message to every subscriber, including this one.
					// It sets IsPopupVisible to false before sending, so the sender's own handler
					// skips. Any other visible screen with an open popup hides it once, and that
					// screen's resend then finds every flag already false, which ends the chain.
					if (IsPopupVisible) {
						HidePopup();
					}
				});
				if (!DesignMode) {
					var features = DependencyService.Get<IFeatures>();
					if (features != null && features.InAppPurchases) {
						var ads = features.InAppAdsSku;
						if (ads != null) {
							// A change in purchase state while the screen is shown recomputes the
							// ad and GDPR flags.
							MessagingCenter.Subscribe<Application, DatabaseServiceBase.PurchaseStateEvent>(this, "PurchaseStateChanged", (a, p) => {
								AdStateChanged();
							});
							ShowAds = !DatabaseServiceBase.Instance().GetPurchasedState(ads);
						}
					}
				}
				if (!string.IsNullOrEmpty(PageName())) {
					// A page view is logged on every appearance, not once per view model. If no
					// analytics service is registered, the null-conditional call skips logging.
					DependencyService.Get<IAnalytics>()?.LogPageView(PageName());
				}

				MessagingCenter.Subscribe<Application, AdStyle>(this, "GdprStateChanged", (a, p) => {
					AdStateChanged();
				});
				// Run once directly so the flags match the current state even if no message
				// arrives while the screen is shown.
				AdStateChanged();
			}
		}

		/// <summary>
		/// Worked cases: if the InAppAdsSku product is purchased, both flags become false whatever
		/// the GDPR service says. If it is not, or purchases are disabled, or the SKU is null,
		/// ShowGdprPopup follows NeedsToShowPopup and ShowAds follows CanShowAds.
		/// </summary>
		void AdStateChanged() {
			var hasPurchasedAds = false;
			var features = DependencyService.Get<IFeatures>();

			if (features.InAppPurchases) {
				var ads = features.InAppAdsSku;
				if (ads != null) {
					hasPurchasedAds = DB.GetPurchasedState(ads);
				}
			}
			var gdprService = DependencyService.Get<IGdprService>();
			ShowGdprPopup = !hasPurchasedAds && gdprService.NeedsToShowPopup();
			ShowAds = !hasPurchasedAds && gdprService.CanShowAds();
		}

		/// <summary>
		/// Each Unsubscribe must use the same sender type, argument type and message name as its
		/// Subscribe call in OnAppearing. Otherwise the subscription stays and keeps reaching this
		/// view model.
		/// </summary>
		public virtual void OnDisappearing() {
			isVisible = false;
			MessagingCenter.Unsubscribe<Application, DatabaseServiceBase.PurchaseStateEvent>(this, "PurchaseStateChanged");
			MessagingCenter.Unsubscribe<Application, AdStyle>(this, "GdprStateChanged");
			MessagingCenter.Unsubscribe<Application, String>(this, CoreConstants.ShowPopup);
			MessagingCenter.Unsubscribe<Application>(this, CoreConstants.HidePopup);
		}

		bool _showAds;

		public bool ShowAds { get { return _showAds; } set { _showAds = value; RaisePropertyChanged(); } }

		/// <summary>
		/// Resolved through the IoC gateway on every access rather than cached.
		/// </summary>
		IDatabaseServiceBase DB => DependencyService.Get<IIoCGateway>().Resolve<IDatabaseServiceBase>();

		bool _isBusy;
		string _busyMessage;

		public bool IsBusy { get { return _isBusy; } set { _isBusy = value; RaisePropertyChanged(); } }
		public string BusyMessage { get { return _busyMessage; } set { _busyMessage = value; RaisePropertyChanged(); } }

		/// <summary>
		/// The selection callback is stored as given and not wrapped, so the picker stays open
		/// after a choice unless posAction hides it. The cancel callback is wrapped so the picker
		/// is always hidden, after negAction runs when one is given.
		/// </summary>
		protected void ShowPopupPicker(string title, IEnumerable items, int selectedItem, Action<int> posAction, Action negAction = null) {
			HidePopupPicker();
			PopupPickerTitle = title;
			PopupPickerItemSource = items;
			PopupPickerSelectedItem = selectedItem;
			PopupPickerOnSelection = posAction;
			if (negAction == null) {
				PopupPickerOnCancel = () => {
					HidePopupPicker();
				};
			} else {
				PopupPickerOnCancel = () => {
					negAction();
					HidePopupPicker();
				};
			}
			IsPopupPickerVisible = true;
		}

		protected void HidePopupPicker() {
			IsPopupPickerVisible = false;
			PopupPickerTitle = null;
			PopupPickerItemSource = null;
			// -1 marks no selection while the picker is hidden.
			PopupPickerSelectedItem = -1;
			PopupPickerOnSelection = null;
			PopupPickerOnCancel = null;
		}

		bool _isPopupPickerVisible;

		public bool IsPopupPickerVisible {
			get { return _isPopupPickerVisible; }
			set { _isPopupPickerVisible = value; RaisePropertyChanged(); }
		}

		string _popupPickerTitle;

		public string PopupPickerTitle {
			get { return _popupPickerTitle; }
			set { _popupPickerTitle = value; RaisePropertyChanged(); }
		}

		IEnumerable _popupPickerItemSource;

		public IEnumerable PopupPickerItemSource {
			get { return _popupPickerItemSource; }
			set { _popupPickerItemSource = value; RaisePropertyChanged(); }
		}

		int _popupPickerSelectedItem;

		public int PopupPickerSelectedItem {
			get { return _popupPickerSelectedItem; }
			set { _popupPickerSelectedItem = value; RaisePropertyChanged(); }
		}
		Action<int> _popupPickerOnSelection;
		public Action<int> PopupPickerOnSelection {
			get { return _popupPickerOnSelection; }
			set { _popupPickerOnSelection = value; RaisePropertyChanged(); }
		}

		Action _popupPickerOnCancel;
		public Action PopupPickerOnCancel {
			get { return _popupPickerOnCancel; }
			set { _popupPickerOnCancel = value; RaisePropertyChanged(); }
		}

		/// <summary>
		/// The negative label and action go to button 1 and the positive ones to button 2. A null
		/// negLabel leaves button 1 without a label.
		/// </summary>
		protected void ShowPopupMultiPicker(string title, string message, IList<Control.PopupMultiPicker.PickerOption> items, string posLabel, Action posAction, string negLabel = null, Action negAction = null) {
			HidePopupMultiPicker();
			PopupMultiPickerTitle = title;
			PopupMultiPickerMessage = message;
			PopupMultiPickerItemSource = items;
			PopupMultiBtn1Label = negLabel;
			PopupMultiBtn1Action = negAction;
			PopupMultiBtn2Label = posLabel;
			PopupMultiBtn2Action = posAction;
			RaisePropertyChanged(nameof(PopupMultiPickerMessage));
			IsPopupMultiPickerVisible = true;
		}

		/// <summary>
		/// Only the flag, title, items and the selection and cancel callbacks are cleared. The
		/// message and both button labels and actions stay until the next ShowPopupMultiPicker
		/// overwrites them.
		/// </summary>
		protected void HidePopupMultiPicker() {
			IsPopupMultiPickerVisible = false;
			PopupMultiPickerTitle = null;
			PopupMultiPickerItemSource = null;
			PopupMultiPickerOnSelection = null;
			PopupMultiPickerOnCancel = null;
		}
		bool _isPopupMultiPickerVisible;

		public bool IsPopupMultiPickerVisible {
			get { return _isPopupMultiPickerVisible; }
			set { _isPopupMultiPickerVisible = value; RaisePropertyChanged(); }
		}

		string _popupMultiPickerTitle;

		public string PopupMultiPickerTitle {
			get { return _popupMultiPickerTitle; }
			set { _popupMultiPickerTitle = value; RaisePropertyChanged(); }
		}
		string _popupMultiPickerMessage;
		public string PopupMultiPickerMessage {
			get { return _popupMultiPickerMessage; }
			set { _popupMultiPickerMessage = value; RaisePropertyChanged(); }
		}

		IEnumerable _popupMultiPickerItemSource;

		public IEnumerable PopupMultiPickerItemSource {
			get { return _popupMultiPickerItemSource; }
			set { _popupMultiPickerItemSource = value; RaisePropertyChanged(); }
		}
		Action _popupMultiPickerOnSelection;
		public Action PopupMultiPickerOnSelection {
			get { return _popupMultiPickerOnSelection; }
			set { _popupMultiPickerOnSelection = value; RaisePropertyChanged(); }
		}

		Action _popupMultiPickerOnCancel;
		public Action PopupMultiPickerOnCancel {
			get { return _popupMultiPickerOnCancel; }
			set { _popupMultiPickerOnCancel = value; RaisePropertyChanged(); }
		}

		string _popupMultiBtn1Label;

		public string PopupMultiBtn1Label {
			get { return _popupMultiBtn1Label; }
			set { SetProperty(ref _popupMultiBtn1Label, value); }
		}
		Action _popupMultiBtn1Action;
		public Action PopupMultiBtn1Action {
			get { return _popupMultiBtn1Action; }
			set { SetProperty(ref _popupMultiBtn1Action, value); }
		}
		string _popupMultiBtn2Label;

		public string PopupMultiBtn2Label {
			get { return _popupMultiBtn2Label; }
			set { SetProperty(ref _popupMultiBtn2Label, value); }
		}
		Action _popupMultiBtn2Action;
		public Action PopupMultiBtn2Action {
			get { return _popupMultiBtn2Action; }
			set { SetProperty(ref _popupMultiBtn2Action, value); }
		}

		/// <summary>
		/// Pops through the NavigationService resolved from the IoC gateway, not through a page
		/// reference held here.
		/// </summary>
		protected async Task PopAsync() {
			await DependencyService.Get<IIoCGateway>().Resolve<NavigationService>().PopAsync();
		}

		/// <summary>
		/// Shorthand for a single-button popup. It passes "" as the negative label and null as the
		/// neutral label, which ToggleEmpty turns into null and "" respectively.
		/// </summary>
		protected void ShowPopup(string title, string message, string posLabel, Action posAction) {
			if (!isVisible) return;
			ShowPopup(title, message, posLabel, posAction, "", null, null);
		}
		bool _popupShowEdit;
		public bool PopupShowEdit {
			get { return _popupShowEdit; }
			set { _popupShowEdit = value; RaisePropertyChanged(); }
		}
		string _popupEditText;
		public string PopupEditText {
			get { return _popupEditText; }
			set { _popupEditText = value; RaisePropertyChanged(); }
		}
		string _title;
		public string Title {
			get { return _title; }
			set { _title = value; RaisePropertyChanged(); }
		}

		/// <summary>
		/// Calling HidePopup first resets every field and also broadcasts the HidePopup message,
		/// which closes an open popup on any other visible screen. IsPopupVisible is set last so
		/// the content is in place when the flag turns on. Labels pass through ToggleEmpty, but
		/// actions do not.
		/// </summary>
		protected void ShowPopup(string title, string message, string posLabel, Action posAction, string negLabel, Action negAction, string neutLabel = null, Action neutAction = null) {
			if (!isVisible) return;
			HidePopup();
			PopupTitle = title;
			PopupMessage = message;
			PopupBtn1Label = ToggleEmpty(negLabel);
			PopupBtn1Action = negAction;
			PopupBtn2Label = ToggleEmpty(posLabel);
			PopupBtn2Action = posAction;
			PopupBtn3Label = ToggleEmpty(neutLabel);
			PopupBtn3Action = neutAction;
			PopupShowEdit = false;
			PopupEditText = null;
			RaisePropertyChanged(nameof(PopupBtn3Label));
			RaisePropertyChanged(nameof(PopupBtn3Action));
			IsPopupVisible = true;
		}
		/// <summary>
		/// Swaps null and the empty string and returns any other text unchanged: null gives "", ""
		/// gives null, and "OK" gives "OK".
		/// </summary>
		protected string ToggleEmpty(string s) {
			if (s == null) return "";
			if (s == "") return null;
			return s;
		}
		protected void ShowPopupEdit(string title, string editText, string posLabel, Action posAction, string negLabel, Action negAction) {
			if (!isVisible) return;
			HidePopup();
			PopupTitle = title;
			PopupMessage = null;
			PopupBtn1Label = negLabel;
			PopupBtn1Action = negAction;
			PopupBtn2Label = posLabel;
			PopupBtn2Action = posAction;
			// HidePopup has just set PopupBtn3Label to null, so this always stores "" here. Unlike
			// in ShowPopup, the other labels are stored without ToggleEmpty.
			PopupBtn3Label = PopupBtn3Label == null ? "" : null;
			PopupShowEdit = true;
			PopupEditText = editText;

			IsPopupVisible = true;
		}

		/// <summary>
		/// Changes the positive button of a popup already on screen without hiding it or touching
		/// the other buttons.
		/// </summary>
		protected void UpdatePopupPositiveBtn(string posLabel, Action posAction) {
			PopupBtn2Label = posLabel;
			PopupBtn2Action = posAction;
		}
		public Command PopupBtn1Command { get; }
		public Command PopupBtn2Command { get; }
		public Command PopupBtn3Command { get; }
		/// <summary>
		/// Clears every label and action to null, so the button commands must read their action
		/// before calling this. It runs from those commands, from ShowPopup and ShowPopupEdit, and
		/// from the HidePopup message handler.
		/// </summary>
		protected void HidePopup() {
			IsPopupVisible = false;
			PopupTitle = null;
			PopupMessage = null;
			PopupBtn3Label = PopupBtn2Label = PopupBtn1Label = null;
			PopupBtn3Action = PopupBtn2Action = PopupBtn1Action = null;
			MessagingCenter.Send(Application.Current, CoreConstants.HidePopup);
		}
		bool _isPopupVisible;

		public bool IsPopupVisible {
			get { return _isPopupVisible; }
			set { SetProperty(ref _isPopupVisible, value); }
		}
		string _popupTitle;

		public string PopupTitle {
			get { return _popupTitle; }
			set { SetProperty(ref _popupTitle, value); }
		}
		string _popupMessage;

		public string PopupMessage {
			get { return _popupMessage; }
			set { SetProperty(ref _popupMessage, value); }
		}
		string _popupBtn1Label;

		public string PopupBtn1Label {
			get { return _popupBtn1Label; }
			set { SetProperty(ref _popupBtn1Label, value); }
		}
		Action _popupBtn1Action;
		public Action PopupBtn1Action {
			get { return _popupBtn1Action; }
			set { SetProperty(ref _popupBtn1Action, value); }
		}
		string _popupBtn2Label;

		public string PopupBtn2Label {
			get { return _popupBtn2Label; }
			set { SetProperty(ref _popupBtn2Label, value); }
		}
		Action _popupBtn2Action;
		public Action PopupBtn2Action {
			get { return _popupBtn2Action; }
			set { SetProperty(ref _popupBtn2Action, value); }
		}
		string _popupBtn3Label;

		public string PopupBtn3Label {
			get { return _popupBtn3Label; }
			set { SetProperty(ref _popupBtn3Label, value); }
		}
		Action _popupBtn3Action;
		public Action PopupBtn3Action {
			get { return _popupBtn3Action; }
			set { SetProperty(ref _popupBtn3Action, value); }
		}

		/// <summary>
		/// The button uses the given Command directly, so pressing it does not hide the popup as
		/// the message popup buttons do; HideProgressPopup has to be called separately.
		/// </summary>
		protected void ShowProgressPopup(string title, string message, string posLabel, Command posAction, float progress) {
			HideProgressPopup();
			ProgressPopupTitle = title;
			ProgressPopupMessage = message;
			ProgressBtn1Label = posLabel;
			ProgressBtn1Command = posAction;
			ProgressValue = progress;
			IsProgressPopupVisible = true;
		}

		protected void HideProgressPopup() {
			IsProgressPopupVisible = false;
			ProgressPopupTitle = null;
			ProgressPopupMessage = null;
			ProgressBtn1Label = null;
			ProgressBtn1Command = null;
			ProgressValue = 0;
		}

		float _progressValue;
		public float ProgressValue {
			get { return _progressValue; }
			set { SetProperty(ref _progressValue, value); }
		}

		bool _isProgressPopupVisible;
		public bool IsProgressPopupVisible {
			get { return _isProgressPopupVisible; }
			set { SetProperty(ref _isProgressPopupVisible, value); }
		}
		string _popupProgressTitle;

		public string ProgressPopupTitle {
			get { return _popupProgressTitle; }
			set { SetProperty(ref _popupProgressTitle, value); }
		}
		string _progressPopupMessage;

		public string ProgressPopupMessage {
			get { return _progressPopupMessage; }
			set { SetProperty(ref _progressPopupMessage, value); }
		}
		string _progressBtn1Label;

		public string ProgressBtn1Label {
			get { return _progressBtn1Label; }
			set { SetProperty(ref _progressBtn1Label, value); }
		}
		Command _progressBtn1Command;
		public Command ProgressBtn1Command {
			get { return _progressBtn1Command; }
			set { SetProperty(ref _progressBtn1Command, value); }
		}

		bool _isPortrait;

		/// <summary>
		/// Besides storing the value, this pushes it to the IDeviceService resolved from the IoC
		/// gateway, so the orientation is also held outside this view model.
		/// </summary>
		public virtual bool IsPortrait {
			get { return _isPortrait; }
			set {
				_isPortrait = value;
				DependencyService.Get<IIoCGateway>().Resolve<IDeviceService>().IsPortrait = value;
				RaisePropertyChanged();
			}
		}

		bool _isLandscape;

		/// <summary>
		/// IsSmallLandscape is notified only from this setter, not from IsSmallScreen's setter.
		/// IsSmallScreen should therefore be set before IsLandscape for bindings to see the
		/// combined value.
		/// </summary>
		public virtual bool IsLandscape {
			get { return _isLandscape; }
			set {
				_isLandscape = value;
				RaisePropertyChanged();
				RaisePropertyChanged(nameof(IsSmallLandscape));
			}
		}

		public bool IsSmallLandscape => IsSmallScreen && IsLandscape;

		bool _isSmallScreen;

		public bool IsSmallScreen {
			get { return _isSmallScreen; }
			set { _isSmallScreen = value; RaisePropertyChanged(); }
		}

		/// <summary>
		/// Compares with object.Equals and returns false without raising PropertyChanged when the
		/// value is unchanged. For example, setting IsPopupVisible to false while it is already
		/// false raises nothing, whereas plain setters such as IsPopupPickerVisible raise on every
		/// assignment.
		/// </summary>
		protected bool SetProperty<T> (ref T storage, T value, [CallerMemberName] string propertyName = null) {
			if (object.Equals (storage, value))
				return false;
			storage = value;
			RaisePropertyChanged (propertyName);
			return true;
		}

		bool _showGdprPopup;
		public bool ShowGdprPopup {
			get { return _showGdprPopup; }
			set { _showGdprPopup = value; RaisePropertyChanged(); }
		}

		/// <summary>
		/// Only ever turns ShowGdprPopup on; in this class only AdStateChanged sets it back to
		/// false.
		/// </summary>
		protected void RunGdprCheck() {
			var gdpr = DependencyService.Get<IGdprService>();
			if (gdpr.NeedsToShowPopup()) {
				ShowGdprPopup = true;
			}
		}
	}
}
