/*
 * Binds two buttons of a privacy consent popup to the GDPR service resolved through
 * DependencyService: the consent button calls OnConsent and the purchase button calls OnPurchase.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Services;
using ralnoVel.Core;

namespace ralnoVel.Core.Control
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrivacyPopup : ContentView
	{
		private Command _btn1Command;
		private Command _btn2Command;
		private Command _btn3Command;
		public Command Btn1Command
		{
			get
			{
				return _btn1Command ?? new Command(
									() =>
									{
										DependencyService.Get<IGdprService>().OnConsent();
										
									}
									);
			}
		}
		public Command Btn3Command
		{
			get
			{
				return _btn3Command ?? new Command(
					() =>
					{
						DependencyService.Get<IGdprService>().OnPurchase();

					}
					);
			}
		}

		public PrivacyPopup()
		{
			InitializeComponent();
			// GdprYes and GdprBuy exist only after InitializeComponent has loaded the XAML.
			GdprYes.Command = Btn1Command;
			GdprBuy.Command = Btn3Command;
		}
	}
}
