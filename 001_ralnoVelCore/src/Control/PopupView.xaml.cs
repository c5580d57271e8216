/*
 * Shows a dialog whose five texts come from the BaseViewModel in BindingContext. Each bindable
 * property's change callback pushes the new text into its XAML element through ShowText, which
 * also hides the element when the text is null or empty. The constructor hides all five elements
 * before any binding exists. OnBindingContextChanged then binds the properties to the view model's
 * Popup properties, so the dialog shows only the texts the view model sets.
 */
using ralnoVel.Core.Attributes;
using ralnoVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// The view model's dialog: title, message or edit box, and up to three buttons (neutral,
    /// negative, positive). A text that is null or empty hides its label or button.
    /// </summary>
    [Preserve]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupView : ContentView
    {
        /// <summary>
        /// Each callback casts the bindable back to PopupView to reach its named element; it runs
        /// on every change, so clearing a text later hides its element again.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(PopupView),
            propertyChanged: (bindable, oldValue, newValue) => ShowText(((PopupView)bindable).title, (string)newValue));
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(PopupView),
            propertyChanged: (bindable, oldValue, newValue) => ShowText(((PopupView)bindable).message, (string)newValue));
        public static readonly BindableProperty Btn1LabelProperty = BindableProperty.Create(nameof(Btn1Label), typeof(string), typeof(PopupView),
            propertyChanged: (bindable, oldValue, newValue) => ShowText(((PopupView)bindable).btn1, (string)newValue));
        public static readonly BindableProperty Btn2LabelProperty = BindableProperty.Create(nameof(Btn2Label), typeof(string), typeof(PopupView),
            propertyChanged: (bindable, oldValue, newValue) => ShowText(((PopupView)bindable).btn2, (string)newValue));
        public static readonly BindableProperty Btn3LabelProperty = BindableProperty.Create(nameof(Btn3Label), typeof(string), typeof(PopupView),
            propertyChanged: (bindable, oldValue, newValue) => ShowText(((PopupView)bindable).btn3, (string)newValue));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public string Btn1Label
        {
            get { return (string)GetValue(Btn1LabelProperty); }
            set { SetValue(Btn1LabelProperty, value); }
        }

        public string Btn2Label
        {
            get { return (string)GetValue(Btn2LabelProperty); }
            set { SetValue(Btn2LabelProperty, value); }
        }

        public string Btn3Label
        {
            get { return (string)GetValue(Btn3LabelProperty); }
            set { SetValue(Btn3LabelProperty, value); }
        }

        public PopupView()
        {
            InitializeComponent();

            // These calls are needed because the properties start at a null default, so no change
            // callback runs until a non-null text arrives and the elements would otherwise keep
            // their XAML state.
            ShowText(title, null);
            ShowText(message, null);
            ShowText(btn1, null);
            ShowText(btn2, null);
            ShowText(btn3, null);
        }

        /// <summary>
        /// Sets Text on a Label or a Button; any other view only has its visibility changed. For
        /// example, null and "" both give IsVisible false, while a single space shows the element.
        /// </summary>
        static void ShowText(View view, string text)
        {
            if (view is Label label)
                label.Text = text;
            else if (view is Button button)
                button.Text = text;
            view.IsVisible = !string.IsNullOrEmpty(text);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context that is not a BaseViewModel sets no bindings, and any bindings set earlier
            // stay attached to their earlier view model because their source was given explicitly.
            if (BindingContext is BaseViewModel viewModel)
            {
                SetBinding(TitleProperty, new Binding(nameof(BaseViewModel.PopupTitle), source: viewModel));
                SetBinding(MessageProperty, new Binding(nameof(BaseViewModel.PopupMessage), source: viewModel));
                SetBinding(Btn1LabelProperty, new Binding(nameof(BaseViewModel.PopupBtn1Label), source: viewModel));
                SetBinding(Btn2LabelProperty, new Binding(nameof(BaseViewModel.PopupBtn2Label), source: viewModel));
                SetBinding(Btn3LabelProperty, new Binding(nameof(BaseViewModel.PopupBtn3Label), source: viewModel));
            }
        }
    }
}
