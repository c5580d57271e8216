/*
 * Drives an intro walkthrough. Pages holds image-and-text entries, and NextCommand moves
 * MyPosition forward by one. DoneCommand records in the database that the intro was shown, then
 * sends a "ShowRoot" message with this view model as sender.
 */
using System.Collections.Generic;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Services;
using Xamarin.Forms;

namespace ralnoVel.Core.ViewModels {
	public class IntroViewModel : BaseViewModel {
		Command _nextCommand;
		Command _doneCommand;
		int _myPosition;

		public List<IntroPageEntry> Pages { get; set; }

		IDatabaseServiceBase DB => DependencyService.Get<IIoCGateway>().Resolve<IDatabaseServiceBase>();
		public Command NextCommand => _nextCommand ?? (_nextCommand = new Command(OnNext));
		public Command DoneCommand => _doneCommand ?? (_doneCommand = new Command(OnDone));

		public string LastPageText { get; private set; }

		void OnNext() {
			MyPosition += 1;
		}
		void OnDone() {
			DB.SetIntroShown();
			// Subscribers must register for sender type IntroViewModel to receive this; the
			// database write happens first.
			MessagingCenter.Send(this, "ShowRoot");
		}

		public int MyPosition { get { return _myPosition; } set { _myPosition = value; RaisePropertyChanged(); } }

		public class IntroPageEntry {
			public string ImageName {
				get; set;
			}
			public string Text {
				get; set;
			}
		}


		public IntroViewModel(bool designMode) : base(designMode) {
		}

        public override string PageName()
        {
            return nameof(IntroViewModel);
        }
	}
}
