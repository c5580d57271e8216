using ralnoVel.Core.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// The busy overlay: a spinner and the view model's BusyMessage.
    /// </summary>
    [Preserve]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSpinner : ContentView
    {
        public PopupSpinner()
        {
            InitializeComponent();
        }
    }
}
