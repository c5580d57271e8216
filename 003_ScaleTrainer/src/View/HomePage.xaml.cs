/*
 * Home screen page built from compiled XAML, with its title taken from the localized app-name
 * string.
 */
using ralnoVel.Core;
using ralnoVel.Core.Views;

using ScaleTrainer.ViewModel;
using ScaleTrainer.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScaleTrainer.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : BasePage
	{
		public HomePage()
		{
			InitializeComponent ();

			this.Title = Strings.AppName;
			// The icon is given as a file name, which each platform resolves to its own image.
			this.Icon = "icon";
		}
	}
}
