/*
 * Settings page code-behind: a BasePage whose XAML is compiled at build time and loaded on
 * construction.
 */
using ralnoVel.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScaleTrainer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BasePage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }
    }
}
