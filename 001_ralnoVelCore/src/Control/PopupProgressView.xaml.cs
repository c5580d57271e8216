using ralnoVel.Core.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// The view model's progress dialog: title, message, progress bar and one button.
    /// </summary>
    [Preserve]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupProgressView : ContentView
    {
        public PopupProgressView()
        {
            InitializeComponent();
        }
    }
}
