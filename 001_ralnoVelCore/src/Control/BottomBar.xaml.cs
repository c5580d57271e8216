/*
 * Turns taps on four bottom-bar buttons into MessagingCenter broadcasts. The constructor binds
 * each button to a lazily created RelayCommand that sends a message named "Btn1" to "Btn4" with
 * this view as sender. Pages then subscribe by message name instead of holding references to the
 * buttons.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralnoVel.Core.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ralnoVel.Core.Extensions;
using ralnoVel.Core.Services;

namespace ralnoVel.Core.Control
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BottomBar : ContentView
	{
		ICrossmoService Crossmo;
		private RelayCommand _btn1Command;
		private RelayCommand _btn2Command;
		private RelayCommand _btn3Command;
		private RelayCommand _btn4Command;

		public RelayCommand Btn1Command
		{
			// Created on first read and cached in the backing field, so every later read returns
			// the same command instance.
			get { return _btn1Command ?? (_btn1Command = new RelayCommand(
								() =>
								{
									MessagingCenter.Send(this, "Btn1");                                   

								}
								)); }
		}
		public RelayCommand Btn2Command
		{
			get
			{
				return _btn2Command ?? (_btn2Command = new RelayCommand(
									() =>
									{
										MessagingCenter.Send(this, "Btn2");

		}
		));}
	}
		public RelayCommand Btn3Command
		{
			get {
				return _btn3Command ?? (_btn3Command = new RelayCommand(
					() =>
					{
						MessagingCenter.Send(this, "Btn3");
					}
					));
			}
		}
		public RelayCommand Btn4Command
		{
			get
			{
				return _btn4Command ?? (_btn4Command = new RelayCommand(
									() =>
									{
										MessagingCenter.Send(this, "Btn4");
									}
									));
			}
		}

		public BottomBar ()
		{
            InitializeComponent();
            
            Crossmo = CrossmoService.Instance;
			// Btn1 to Btn4 come from the XAML, so this wiring must follow InitializeComponent.
			Btn1.Command = Btn1Command;
			Btn2.Command = Btn2Command;
			Btn3.Command = Btn3Command;
			Btn4.Command = Btn4Command;
		}
	}
}
