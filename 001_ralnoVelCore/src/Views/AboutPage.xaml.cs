using Xamarin.Forms.Xaml;

namespace ralnoVel.Core.Views
{
    /// <summary>
    /// App name, description and copyright from IAboutSettings, the contact link, and the button
    /// that asks for ad consent again.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : BasePage
    {
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
