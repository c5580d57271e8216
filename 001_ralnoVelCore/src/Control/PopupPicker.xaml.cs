/*
 * Shows a popup with a title, a radio group of choices and a cancel button, and ties it to the
 * page's view model. When the binding context is a BaseViewModel, it binds the title, items,
 * selected index and the selection and cancel delegates to that view model's popup properties.
 * Selection syncs both ways: SelectedIndex pushes into the radio group, and user picks write back
 * to SelectedIndex and invoke OnSelection. The _internal flag stops each direction from
 * re-triggering the other. Size changes recompute the scroll view height so the list fits between
 * the title, cancel button and dividers.
 */
using System;
using System.Collections;
using System.Windows.Input;
using ralnoVel.Core.Attributes;
using ralnoVel.Core.Control.XLabs;
using ralnoVel.Core.Extensions;
using ralnoVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralnoVel.Core.Control
{
    [Preserve]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupPicker : ContentView
    {
        /// <summary>
        /// Plain backing field; CancelCommand has no registered BindableProperty, so bindings
        /// cannot target it.
        /// </summary>
        private ICommand _cancelCommand;
        /// <summary>
        /// True while one side of the selection sync is writing, so the echoed change from the
        /// other side is ignored.
        /// </summary>
        private bool _internal;

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
            set { _cancelCommand = value; }
        }

        public int SelectedIndex
        {
            get { return (int) GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Reads and writes the same VisualElement.IsVisibleProperty as the inherited member, so
        /// both views of visibility stay in step.
        /// </summary>
        public bool IsVisible
        {
            get { return (bool) GetValue(VisualElement.IsVisibleProperty); }
            set { SetValue(VisualElement.IsVisibleProperty, value); }
        }

        public Action<int> OnSelection
        {
            get { return (Action<int>) GetValue(OnSelectionProperty); }
            set { SetValue(OnSelectionProperty, value); }
        }

        public Action OnCancel
        {
            get { return (Action) GetValue(OnCancelProperty); }
            set { SetValue(OnCancelProperty, value); }
        }

        public PopupPicker()
        {
            InitializeComponent();

            popupPickerRadioGroup.CheckedChanged += RadioGroup_OnCheckedChanged;
            
            // The tap reads OnCancel at tap time, so a delegate bound later still runs; with no
            // delegate the tap does nothing.
            cancel.Command = new Command(() =>
            {
                OnCancel?.Invoke();
            });

            // Only iOS gets a medium label-sized font; other platforms keep the radio group's
            // default size.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    popupPickerRadioGroup.FontSize =
                        Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    break;
            }

            // Both the view's own size and the stack's size feed the scroll height, so a change in
            // either triggers a recompute.
            SizeChanged += (sender, args) =>
            {
                UpdateScrollViewSize();
            };
            
            stack.SizeChanged += (sender, args) =>
            {
                UpdateScrollViewSize();
            };
        }

        /// <summary>
        /// A null or empty title hides the title label instead of showing a blank line.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(PopupPicker), default(string),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = ((PopupPicker) bindable);
                var text = (string) newValue;
                view.popupPickerTitle.Text = text;
                view.popupPickerTitle.IsVisible = !string.IsNullOrEmpty(text);
            });
        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create("ItemSource", typeof(IEnumerable), typeof(PopupPicker), default(IEnumerable),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = ((PopupPicker) bindable);
                var source = (IEnumerable) newValue;
                view.popupPickerRadioGroup.ItemsSource = source;
            });
        /// <summary>
        /// TwoWay lets user picks, written back through SelectedIndex, reach the view model. The
        /// flag makes a CheckedChanged raised by this push skip the handler, so programmatic
        /// changes never invoke OnSelection.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(PopupPicker), default(int), BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = ((PopupPicker) bindable);
                view._internal = true;
                var selected = (int) newValue;
                view.popupPickerRadioGroup.SelectedIndex = selected;
                view._internal = false;
            });
        public static readonly BindableProperty IsVisibleIndexProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(PopupPicker), default(bool),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = ((PopupPicker) bindable);
                var isVisible = (bool) newValue;
                view.IsVisible = isVisible;
            });
        /// <summary>
        /// The delegates are read through their getters when invoked, so these handlers only cast
        /// the new value.
        /// </summary>
        public static readonly BindableProperty OnSelectionProperty = BindableProperty.Create("OnSelection", typeof(Action<int>), typeof(PopupPicker), default(Action<int>),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = ((PopupPicker) bindable);
                var onSelection = (Action<int>) newValue;
            });
        public static readonly BindableProperty OnCancelProperty = BindableProperty.Create("OnCancel", typeof(Action), typeof(PopupPicker), default(Action),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = ((PopupPicker) bindable);
                var onCancel = (Action) newValue;
            });

        /// <summary>
        /// Example: with SelectedIndex 2, picking 3 sets SelectedIndex to 3, which flows to the
        /// view model, then calls OnSelection(3). Picking 2 again changes nothing and calls no
        /// callback.
        /// </summary>
        private void RadioGroup_OnCheckedChanged(object sender, int e)
        {
            if (_internal == false)
            {
                _internal = true;
                if (e != SelectedIndex)
                {
                    SelectedIndex = e;
                    OnSelection?.Invoke(e);
                }

                _internal = false;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Bindings are added only for BaseViewModel contexts; any other context leaves earlier
            // bindings in place.
            if (BindingContext != null && BindingContext is BaseViewModel)
            {
                BaseViewModel viewModel = (BaseViewModel) BindingContext;
                SetBinding(TitleProperty, new Binding(nameof(ViewModels.BaseViewModel.PopupPickerTitle), source: viewModel));
                SetBinding(SelectedIndexProperty, new Binding(nameof(ViewModels.BaseViewModel.PopupPickerSelectedItem), source: viewModel));
                SetBinding(OnSelectionProperty, new Binding(nameof(ViewModels.BaseViewModel.PopupPickerOnSelection), source: viewModel));
                SetBinding(OnCancelProperty, new Binding(nameof(ViewModels.BaseViewModel.PopupPickerOnCancel), source: viewModel));
                SetBinding(ItemSourceProperty,
                    new Binding(nameof(ViewModels.BaseViewModel.PopupPickerItemSource), source: viewModel));
            }
        }

        private void UpdateScrollViewSize()
        {
            // Example: layout 600, title 50, cancel 50 and each divider 1 give 498 for the list.
            double availableSpace = popupPickerAbsLayout.HeightAndMargin() - popupPickerTitle.HeightAndMargin() - cancel.HeightAndMargin() - 2 * divider.HeightAndMargin();
            // Skips the work before layout has measured the views, when heights are still zero or
            // negative.
            if (availableSpace <= 0 ||
                popupPickerRadioGroup.Height <= 0)
            {
                return;
            }

            // With the 498 example, a 700-high group gets a 448-high scroll view and scrolls. A
            // 300-high group gets exactly 300, so there is no empty space.
            if (popupPickerRadioGroup.Height > availableSpace)
            {
                popupPickerScrollView.HeightRequest = availableSpace - 50;
            }
            else
            {
                popupPickerScrollView.HeightRequest = popupPickerRadioGroup.Height;
            }
        }
    }
}
