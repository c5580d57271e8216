/*
 * Provides an abstract Xamarin.Forms page base that applies a shared control template and manages
 * full-screen overlays driven by view-model flags: a general popup, a single picker, a multi
 * picker, a progress view, a spinner and a privacy popup. When the binding context changes, each
 * overlay's visibility property is bound two-way to a named flag on the view model. The first true
 * value of a flag creates its overlay and adds it over the page's first internal child layout;
 * after that, the flag only toggles IsVisible. Size changes push orientation and small-screen
 * flags to a view model implementing IOrientationListener. Appearing and disappearing are
 * forwarded to an ILifecycle view model, and a static handler announces each appearance.
 */
using System;
using ralnoVel.Core.Control;
using ralnoVel.Core.Control.PopupMultiPicker;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.ViewModels;
using Xamarin.Forms;

namespace ralnoVel.Core.Views
{
    /// <summary>
    /// Derived pages get the overlays without extra code, as long as their view model exposes the
    /// flag names used in OnBindingContextChanged. Each overlay is created lazily, so a page that
    /// never raises a flag never pays for that overlay.
    /// </summary>
    public abstract class BasePage : ContentPage
    {
        /// <summary>
        /// Event that is called when page becames active, I.E. appearing
        /// </summary>
        public static EventHandler OnPageBecomeActive;

        /// <summary>
        /// Backs CustomBackButtonCommand with a one-way default and a null default value. The
        /// change callback writes the new value back through the CLR setter, which calls SetValue
        /// with the value the property already holds.
        /// </summary>
        public static readonly BindableProperty CustomBackButtonCommandProperty = BindableProperty.Create(
                                                                                                          propertyName: "CustomBackButtonCommand",
                                                                                                          returnType: typeof(Command),
                                                                                                          declaringType: typeof(BasePage),
                                                                                                          defaultValue: null,
                                                                                                          defaultBindingMode: BindingMode.OneWay,
                                                                                                          propertyChanged: (bindable,
                                                                                                                            value,
                                                                                                                            newValue) => ((BasePage)bindable).CustomBackButtonCommand = (Command)newValue);

        /// <summary>
        /// Stores a flag that defaults to false. Its change callback is empty, so within this class
        /// setting it only records the value, readable through EnableBackButtonOverride.
        /// </summary>
        public static readonly BindableProperty EnableBackButtonOverrideProperty = BindableProperty.Create(
                                                                                                           propertyName: "EnableBackButtonOverride",
                                                                                                           returnType: typeof(bool),
                                                                                                           declaringType: typeof(BasePage),
                                                                                                           defaultValue: false,
                                                                                                           defaultBindingMode: BindingMode.OneWay,
                                                                                                           propertyChanged: (bindable,
                                                                                                                             value,
                                                                                                                             newValue) => {});

        /// <summary>
        /// Two-way so the page and the view model's IsPopupVisible flag stay in step in both
        /// directions. The binding itself is attached in OnBindingContextChanged, not here.
        /// </summary>
        public static readonly BindableProperty IsPopupVisibleProperty = BindableProperty.Create(
                                                                                        propertyName: "IsPopupVisible",
                                                                                        returnType: typeof(bool),
                                                                                        declaringType: typeof(BasePage),
                                                                                        defaultValue: null,
                                                                                        defaultBindingMode: BindingMode.TwoWay,
                                                                                        propertyChanged: (bindable,
                                                                                                          value,
                                                                                                          newValue) =>
                                                                                                         {
                                                                                                             // The callback is static and shared by every page,
                                                                                                             // so the owning instance is recovered from the
                                                                                                             // bindable argument.
                                                                                                             var basePage = (BasePage)bindable;
                                                                                                             var isPopupVisible = (bool)newValue;

                                                                                                             // Creation happens only on a true value. A false
                                                                                                             // arriving while no overlay exists does nothing, so
                                                                                                             // a page whose flag starts false never builds the
                                                                                                             // view.
                                                                                                             if (isPopupVisible &&
                                                                                                              basePage._popupView ==
                                                                                                              null)
                                                                                                                 basePage.CreatePopup();

                                                                                                             // Runs after the creation step, so an overlay
                                                                                                             // created just above is immediately made visible. An
                                                                                                             // existing overlay is only toggled, never removed,
                                                                                                             // so it keeps its place and state between showings.
                                                                                                             if (basePage._popupView !=
                                                                                                              null)
                                                                                                                 basePage._popupView
                                                                                                                  .IsVisible =
                                                                                                                     isPopupVisible;
                                                                                                         });

        /// <summary>
        /// Same lazy create-then-toggle pattern as IsPopupVisibleProperty, for the single-choice
        /// picker overlay, bound to the view model's IsPopupPickerVisible.
        /// </summary>
        public static readonly BindableProperty IsPopupPickerVisibleProperty = BindableProperty.Create(
                                                                              propertyName: "IsPopupPickerVisible",
                                                                              returnType: typeof(bool),
                                                                              declaringType: typeof(BasePage),
                                                                              defaultValue: null,
                                                                              defaultBindingMode: BindingMode.TwoWay,
                                                                              propertyChanged: (bindable,
                                                                                                value,
                                                                                                newValue) =>
                                                                                               {
                                                                                                   var basePage = (BasePage)bindable;
                                                                                                   var isPopupVisible =
                                                                                                       (bool)newValue;

                                                                                                   // A true value with no picker yet builds and
                                                                                                   // attaches it. Later true/false changes reuse that
                                                                                                   // same instance.
                                                                                                   if (isPopupVisible &&
                                                                                                    basePage._popupPicker ==
                                                                                                    null)
                                                                                                       basePage.CreatePopupPicker();

                                                                                                   // Covers both the freshly created picker and one
                                                                                                   // that already existed.
                                                                                                   if (basePage._popupPicker !=
                                                                                                    null)
                                                                                                       basePage._popupPicker
                                                                                                        .IsVisible =
                                                                                                           isPopupVisible;
                                                                                               });

        /// <summary>
        /// Same lazy pattern for the multi-choice picker overlay, bound to the view model's
        /// IsPopupMultiPickerVisible.
        /// </summary>
        public static readonly BindableProperty IsPopupMultiPickerVisibleProperty = BindableProperty.Create(
                                                                                                            propertyName: "IsPopupMultiPickerVisible",
                                                                                                            returnType: typeof(bool),
                                                                                                            declaringType: typeof(BasePage),
                                                                                                            defaultValue: null,
                                                                                                            defaultBindingMode:
                                                                                                            BindingMode.TwoWay,
                                                                                                            propertyChanged:
                                                                                                            (bindable,
                                                                                                             value,
                                                                                                             newValue) =>
                                                                                                            {
                                                                                                                var basePage =
                                                                                                                 (BasePage)bindable;
                                                                                                                var isPopupVisible =
                                                                                                                 (bool)newValue;

                                                                                                                // The multi picker is built only the first time the
                                                                                                                // flag turns true.
                                                                                                                if (isPopupVisible &&
                                                                                                                 basePage.
                                                                                                                  _popupMultiPicker
                                                                                                                 ==
                                                                                                                 null)
                                                                                                                    basePage.
                                                                                                                     CreatePopupMultiPicker();

                                                                                                                // Applies the flag to the multi picker once one
                                                                                                                // exists, including one just created above.
                                                                                                                if (basePage.
                                                                                                                     _popupMultiPicker
                                                                                                                 !=
                                                                                                                 null)
                                                                                                                    basePage.
                                                                                                                     _popupMultiPicker.
                                                                                                                     IsVisible =
                                                                                                                  isPopupVisible;
                                                                                                            });

        /// <summary>
        /// Same lazy pattern for the progress overlay. Note that it is bound to the view model path
        /// IsProgressPopupVisible, whose word order differs from this property's name.
        /// </summary>
        public static readonly BindableProperty IsPopupProgressVisibleProperty = BindableProperty.Create(
                                                                              propertyName: "IsPopupProgressVisible",
                                                                              returnType: typeof(bool),
                                                                              declaringType: typeof(BasePage),
                                                                              defaultValue: null,
                                                                              defaultBindingMode: BindingMode.TwoWay,
                                                                              propertyChanged: (bindable,
                                                                                                value,
                                                                                                newValue) =>
                                                                                               {
                                                                                                   var basePage = (BasePage)bindable;
                                                                                                   var isPopupVisible =
                                                                                                       (bool)newValue;

                                                                                                   // The progress view is created only when the flag
                                                                                                   // first becomes true.
                                                                                                   if (isPopupVisible &&
                                                                                                    basePage.
                                                                                                     _popupProgressView ==
                                                                                                    null)
                                                                                                       basePage.
                                                                                                        CreatePopupProgressView();

                                                                                                   // Toggles the progress view's visibility once it
                                                                                                   // exists.
                                                                                                   if (basePage.
                                                                                                        _popupProgressView !=
                                                                                                    null)
                                                                                                       basePage.
                                                                                                        _popupProgressView.IsVisible =
                                                                                                           isPopupVisible;
                                                                                               });

        /// <summary>
        /// Same lazy pattern for the spinner overlay. It is bound to the view model's IsBusy, so
        /// any busy state the view model raises shows the spinner.
        /// </summary>
        public static readonly BindableProperty IsPopupSpinnerVisibleProperty = BindableProperty.Create(
                                                                              propertyName: "IsPopupSpinnerVisible",
                                                                              returnType: typeof(bool),
                                                                              declaringType: typeof(BasePage),
                                                                              defaultValue: null,
                                                                              defaultBindingMode: BindingMode.TwoWay,
                                                                              propertyChanged: (bindable,
                                                                                                value,
                                                                                                newValue) =>
                                                                                               {
                                                                                                   var basePage = (BasePage)bindable;
                                                                                                   var isPopupVisible =
                                                                                                       (bool)newValue;

                                                                                                   // The spinner is created the first time IsBusy is
                                                                                                   // true.
                                                                                                   if (isPopupVisible &&
                                                                                                    basePage._popupSpinner ==
                                                                                                    null)
                                                                                                       basePage.CreatePopupSpinner();

                                                                                                   // Afterwards every change of IsBusy only shows or
                                                                                                   // hides the same spinner.
                                                                                                   if (basePage._popupSpinner !=
                                                                                                    null)
                                                                                                       basePage._popupSpinner
                                                                                                        .IsVisible =
                                                                                                           isPopupVisible;
                                                                                               });

        /// <summary>
        /// Same lazy pattern for the privacy overlay, bound to the view model's ShowGdprPopup flag.
        /// </summary>
        public static readonly BindableProperty IsPrivacyPopupVisibleProperty = BindableProperty.Create(
                                                                              propertyName: "IsPrivacyPopupVisible",
                                                                              returnType: typeof(bool),
                                                                              declaringType: typeof(BasePage),
                                                                              defaultValue: null,
                                                                              defaultBindingMode: BindingMode.TwoWay,
                                                                              propertyChanged: (bindable,
                                                                                                value,
                                                                                                newValue) =>
                                                                                               {
                                                                                                   var basePage = (BasePage)bindable;

                                                                                                   var isPopupVisible =
                                                                                                       (bool)newValue;

                                                                                                   // The privacy overlay is built on the first true
                                                                                                   // value of ShowGdprPopup.
                                                                                                   if (isPopupVisible &&
                                                                                                    basePage._privacyPopup ==
                                                                                                    null)
                                                                                                       basePage.CreatePrivacyPopup();

                                                                                                   // Applies the flag to the privacy overlay once it
                                                                                                   // exists.
                                                                                                   if (basePage._privacyPopup !=
                                                                                                    null)
                                                                                                       basePage._privacyPopup
                                                                                                        .IsVisible =
                                                                                                           isPopupVisible;
                                                                                               });

        /// <summary>
        /// Each overlay field stays null until its flag first turns true. Once set, it is never
        /// cleared in this class, so each page holds at most one instance of each overlay.
        /// </summary>
        private PopupView _popupView;
        private PopupPicker _popupPicker;

        private PopupMultiPicker _popupMultiPicker;

        private PopupProgressView _popupProgressView;

        private PopupSpinner _popupSpinner;

        private PrivacyPopup _privacyPopup;

        /// <summary>
        /// CLR wrapper over CustomBackButtonCommandProperty, so bindings and code read and write
        /// the same stored value.
        /// </summary>
        public Command CustomBackButtonCommand
        {
            get => (Command)GetValue(CustomBackButtonCommandProperty);
            set => SetValue(CustomBackButtonCommandProperty, value);
        }

        /// <summary>
        /// CLR wrapper over EnableBackButtonOverrideProperty.
        /// </summary>
        public bool EnableBackButtonOverride
        {
            get => (bool)GetValue(EnableBackButtonOverrideProperty);
            set => SetValue(EnableBackButtonOverrideProperty, value);
        }

        public BasePage()
        {
            // The template has to be in place before any overlay is created, because the Create
            // methods look for the layout in InternalChildren[0].
            ControlTemplate = new CoreBasePageTemplate();
            // Subscribes the virtual handler, so derived pages that override OnSizeChanged still
            // receive every size change through this subscription.
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// Derives orientation flags from the current page size and pushes them to the view model.
        /// Example: Width 400 and Height 800 give IsPortrait true, IsLandscape false, and
        /// IsSmallScreen false, because min(400, 800) = 400 &gt; 360. Width 640 and Height 360 give
        /// landscape and IsSmallScreen true, because 360 &lt;= 360.
        /// </summary>
        protected virtual void OnSizeChanged(object sender,
                                             EventArgs e)
        {
            // Skips sizes that are not yet positive, such as before the first layout pass, so the
            // view model never receives flags computed from an unmeasured page.
            if (Height > 0 && Width > 0)
            {
                // A view model that does not implement IOrientationListener simply gets no
                // orientation updates.
                var listener = BindingContext as IOrientationListener;

                if (listener != null)
                {
                    // A square page (Height equal to Width) counts as landscape, because the
                    // comparison is strict.
                    listener.IsPortrait = Height > Width;
                    listener.IsLandscape = !listener.IsPortrait;
                    // Uses the shorter side, so the small-screen flag stays the same when the
                    // device rotates.
                    listener.IsSmallScreen = Math.Min(Width,
                                                Height) <= 360;
                }
            }
        }

        /// <summary>
        /// Rebinds the six overlay flags to the new view model each time the context changes. Each
        /// SetBinding replaces the earlier binding on that property, so switching view models moves
        /// the overlays to the new model's flags.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // The base call runs first, so the page's own context handling is complete before the
            // overlay bindings are attached.
            base.OnBindingContextChanged();

            // When the context becomes null, no new bindings are set, and the bindings pointing at
            // the previous view model remain.
            if (BindingContext != null)
            {
                // The bindings use this cast result as an explicit source, and the paths name
                // BaseViewModel flags.
                var vm = BindingContext as BaseViewModel;

                // Binding the page property, rather than the overlay, lets the change callback
                // decide when to create the overlay.
                SetBinding(IsPopupVisibleProperty,
                           new Binding(path: "IsPopupVisible",
                                       source: vm));
                // Picker overlay flag, same path name as the page property.
                SetBinding(IsPopupPickerVisibleProperty,
                           new Binding(path: "IsPopupPickerVisible",
                                       source: vm));
                // Multi-picker overlay flag, same path name as the page property.
                SetBinding(IsPopupMultiPickerVisibleProperty,
                           new Binding(path: "IsPopupMultiPickerVisible",
                                       source: vm));
                // The source path is IsProgressPopupVisible while the target is
                // IsPopupProgressVisible. Renaming either side independently breaks the binding
                // silently.
                SetBinding(IsPopupProgressVisibleProperty,
                           new Binding(path: "IsProgressPopupVisible",
                                       source: vm));
                // The spinner follows the view model's general busy state, not a dedicated spinner
                // flag.
                SetBinding(IsPopupSpinnerVisibleProperty,
                           new Binding(path: "IsBusy",
                                       source: vm));
                // The privacy overlay follows ShowGdprPopup.
                SetBinding(IsPrivacyPopupVisibleProperty,
                           new Binding(path: "ShowGdprPopup",
                                       source: vm));
            }
        }

        /// <summary>
        /// Forwards appearing in a fixed order: the platform base call, then the view model's
        /// OnAppearing if it implements ILifecycle, then the static OnPageBecomeActive handler.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            (BindingContext as ILifecycle)?.OnAppearing();

            // The handler is static, so it fires for every BasePage instance that appears, with
            // that page as sender. Subscribers tell pages apart by the sender.
            OnPageBecomeActive?.Invoke(this,
                                       EventArgs.Empty);
        }

        /// <summary>
        /// Calls the base first, then lets an ILifecycle view model react. Unlike appearing, no
        /// static notification is raised here.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            (BindingContext as ILifecycle)?.OnDisappearing();
        }

        /// <summary>
        /// The overlay fills the whole layout: proportional bounds (0,0,1,1) with all flags set.
        /// Its context is bound to the page's because the overlay is added after the page's
        /// context is set.
        /// </summary>
        private void CreatePopup()
        {
            // The guard makes repeated calls harmless. The property callback already checks for
            // null, so this protects direct calls as well.
            if (_popupView == null)
            {
                // The field is assigned before the overlay is attached. If the first internal
                // child is not an AbsoluteLayout, the Add is skipped by the null-conditional, yet
                // the field stays set, so later flag changes only toggle a view that is not on
                // screen.
                _popupView = new PopupView();

                (InternalChildren[0] as AbsoluteLayout)?.Children.Add(_popupView,
                                                                      new Rectangle(0, 0, 1, 1),
                                                                      AbsoluteLayoutFlags.All);

                // The context is bound to the page's, so an overlay follows the view model if the
                // page's BindingContext changes later.
                _popupView.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: this));
            }
        }

        /// <summary>
        /// Builds the single picker overlay once, full-size over the template's layout, with its
        /// context tied to the page's context.
        /// </summary>
        private void CreatePopupPicker()
        {
            if (_popupPicker == null)
            {
                // Overlays added later sit above earlier ones in the AbsoluteLayout, so stacking
                // depends on which flag first turned true, not on the order of these methods.
                _popupPicker = new PopupPicker();

                (InternalChildren[0] as AbsoluteLayout)?.Children.Add(_popupPicker,
                                                                      new Rectangle(0, 0, 1, 1),
                                                                      AbsoluteLayoutFlags.All);

                // Follows the page's BindingContext, like the general popup.
                _popupPicker.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: this));
            }
        }

        /// <summary>
        /// Builds the multi picker overlay once, spanning the whole layout, with its context bound
        /// to the page's.
        /// </summary>
        private void CreatePopupMultiPicker()
        {
            if (_popupMultiPicker == null)
            {
                // Created and attached only on the multi picker flag's first true value.
                _popupMultiPicker = new PopupMultiPicker();

                (InternalChildren[0] as AbsoluteLayout)?.Children
                 .Add(_popupMultiPicker,
                      new Rectangle(0, 0, 1, 1),
                      AbsoluteLayoutFlags.All);

                // Keeps the multi picker's context in step with the page's.
                _popupMultiPicker.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: this));
            }
        }

        /// <summary>
        /// Builds the progress overlay once, full-size, with its context bound to the page's.
        /// </summary>
        private void CreatePopupProgressView()
        {
            if (_popupProgressView == null)
            {
                // Its stacking position is fixed by when it is first shown, relative to the other
                // overlays.
                _popupProgressView = new PopupProgressView();

                (InternalChildren[0] as AbsoluteLayout)?.Children.Add(_popupProgressView,
                                                                      new Rectangle(0, 0, 1, 1),
                                                                      AbsoluteLayoutFlags.All);

                // Keeps the progress overlay's context in step with the page's.
                _popupProgressView.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: this));
            }
        }

        /// <summary>
        /// Builds the spinner overlay once, full-size, with its context bound to the page's.
        /// Because it follows IsBusy, this is often the first overlay created.
        /// </summary>
        private void CreatePopupSpinner()
        {
            if (_popupSpinner == null)
            {
                // Once attached, the spinner stays in the layout and is only hidden or shown
                // afterwards.
                _popupSpinner = new PopupSpinner();

                (InternalChildren[0] as AbsoluteLayout)?.Children.Add(_popupSpinner,
                                                                      new Rectangle(0, 0, 1, 1),
                                                                      AbsoluteLayoutFlags.All);

                // Keeps the spinner's context in step with the page's.
                _popupSpinner.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: this));
            }
        }

        /// <summary>
        /// Builds the privacy overlay once, full-size, with its context bound to the page's.
        /// </summary>
        private void CreatePrivacyPopup()
        {
            if (_privacyPopup == null)
            {
                // Created only when ShowGdprPopup first becomes true.
                _privacyPopup = new PrivacyPopup();

                (InternalChildren[0] as AbsoluteLayout)?.Children.Add(_privacyPopup,
                                                                      new Rectangle(0, 0, 1, 1),
                                                                      AbsoluteLayoutFlags.All);

                // Keeps the privacy overlay's context in step with the page's.
                _privacyPopup.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: this));
            }
        }
    }
}
