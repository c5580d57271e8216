using ralnoVel.Core.Attributes;
using ralnoVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralnoVel.Core.Control.PopupMultiPicker
{
    /// <summary>
    /// Overlay with a ticked list of the view model's PopupMultiPickerItemSource options; the
    /// ticks are written into the options, and each button runs its action from the view model.
    /// </summary>
    [Preserve]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupMultiPicker : ContentView
    {
        public PopupMultiPicker()
        {
            InitializeComponent();

            btn1.Command = new Command(() => (BindingContext as BaseViewModel)?.PopupMultiBtn1Action?.Invoke());
            btn2.Command = new Command(() => (BindingContext as BaseViewModel)?.PopupMultiBtn2Action?.Invoke());
        }
    }
}
