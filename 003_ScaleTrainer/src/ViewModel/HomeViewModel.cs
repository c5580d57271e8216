/*
 * Drives the home screen: it copies the current user's name, instrument and syllabus from the
 * database service into bindable text and flags, and turns button taps into MessagingCenter
 * messages that other code answers by showing pages. The constructor fills default texts, the
 * commands and the instrument and user pick lists, and OnAppearing reloads the real names each
 * time the page shows. Each write to User, Instrument or Syllabus re-runs UpdateValidity, which
 * queries the database again. As a result, the Has flags follow the stored user rather than the
 * displayed text.
 */
using System.Collections.Generic;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Database;
using ScaleTrainer.Interfaces;
using Xamarin.Forms;
using ScaleTrainer.Services;
using ScaleTrainer.Config;
using ScaleTrainer.Resources;

namespace ScaleTrainer.ViewModel
{
    /// <summary>
    /// The home view model.
    /// </summary>
    /// <seealso cref="ralnoVel.Core.ViewModels.BaseViewModel" />
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// The three strings hold display text, either a stored name or a resource string, not
        /// database ids.
        /// </summary>
        private string _user;
        private string _instrument;
        private string _syllabus;
        private bool _isLoggedIn;
        private bool _hasUser;
        private bool _hasInstrument;
        private bool _hasSyllabusScales;

        public override string PageName() => FirebaseConstants.HomePage;

        public string User
        {
            get { return _user; }
            // Setting any of the three text properties also recomputes the Has flags from the
            // database, so each assignment costs database queries.
            set { _user = value; RaisePropertyChanged(); UpdateValidity(); }
        }

        public string Instrument
        {
            get { return _instrument; }
            set { _instrument = value; RaisePropertyChanged(); UpdateValidity(); }
        }

        public string Syllabus
        {
            get { return _syllabus; }
            set { _syllabus = value; RaisePropertyChanged(); UpdateValidity(); }
        }

        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set { _isLoggedIn = value; RaisePropertyChanged(); }
        }

        public bool HasUser
        {
            get { return _hasUser; }
            set { _hasUser = value; RaisePropertyChanged(); }
        }

        public bool HasInstrument
        {
            get { return _hasInstrument; }
            set { _hasInstrument = value; RaisePropertyChanged(); }
        }

        public bool HasSyllabusScales
        {
            get { return _hasSyllabusScales; }
            set { _hasSyllabusScales = value; RaisePropertyChanged(); }
        }

        public Command UserCommand { get; private set; }

        public Command InstrumentCommand { get; private set; }

        public Command SyllabusCommand { get; private set; }

        public Command FreePlayCommand { get; private set; }

        public Command SettingsCommand { get; private set; }

        public Command SelectScaleCommand { get; private set; }

        public Command HistoryCommand { get; private set; }

        public Command TestMeCommand { get; private set; }

        /// <summary>
        /// Not stored: each use calls DatabaseService.Instance() again.
        /// </summary>
        private IDatabaseService DB => DatabaseService.Instance();

        public List<string> InstrumentList { get; private set; } = new List<string>();
        public List<string> UsersList { get; private set; } = new List<string>();

        public HomeViewModel(bool designMode) : base(designMode)
        {
            // In design mode the database is never touched. The texts and commands stay null and
            // both lists stay empty.
            if (!designMode)
            {
                User = Resources.Strings.UserDefault;
                Instrument = Resources.Strings.InstrumentNone;
                Syllabus = Resources.Strings.SyllabusNone;
                UserCommand = new Command(OnUserClick);
                InstrumentCommand = new Command(OnInstrumentClick);
                SyllabusCommand = new Command(OnSyllabusClick);
                TestMeCommand = new Command(OnTestMeClick);

                FreePlayCommand = new Command(() =>
                {
                    return;
                });

                SelectScaleCommand = new Command(OnPractice);
                HistoryCommand = new Command(OnTrainingPlan);
                SettingsCommand = new Command(OnSettings);

                // The instrument picker holds names only, in the order the database returns them.
                foreach (var instrument in DB.GetAllInstruments())
                {
                    InstrumentList.Add(instrument.Name);
                }

                // The user picker starts with just the default user and the entry for creating a
                // new one.
                UsersList.Add(Resources.Strings.UserDefault);
                UsersList.Add(Resources.Strings.PickUserNew);

                UpdateValidity();
            }
        }

        private void OnSettings()
        {
            // Settings answers with the QuickStartPage message; the receiver decides what opens.
            MessagingCenter.Instance.Send(this, "QuickStartPage");
        }

        private void UpdateValidity()
        {
            var currentuser = DB.GetCurrentUser();
            HasUser = currentuser != null;
            // An instrument counts as chosen only when the stored id is zero or more. For example,
            // a user with Instrument -1 gives HasUser true and HasInstrument false.
            HasInstrument = currentuser != null && currentuser.Instrument >= 0;
            // Checked through the database's current syllabus, separately from the user fetched
            // above.
            HasSyllabusScales = DB.GetCurrentSyllabus() != null;
        }

        private void OnTrainingPlan()
        {
            MessagingCenter.Send(this, "ShowTrainingPlan");
        }

        private void OnTestMeClick()
        {
            MessagingCenter.Send(this, "ShowTestMe");
        }

        private void OnPractice()
        {
            MessagingCenter.Send(this, "ShowScalePage");
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            if (DesignMode)
                return;

            var currentuser = DB.GetCurrentUser();

            // Without a current user, the user, instrument and syllabus texts all show the prompt
            // to select a user.
            User = currentuser != null ? currentuser.Username : Resources.Strings.CurrentUserSelect;

            if (currentuser != null)
            {
                var instrument = DB.InstrumentById(currentuser.Instrument);
                Instrument = instrument != null ? instrument.Name : Resources.Strings.InstrumentNone;

                var syllabus = DB.SyllabusById(currentuser.CurrentSyllabusId);
                Syllabus = syllabus != null ? syllabus.Name : Resources.Strings.SyllabusNone;

                // Both lookups must resolve. For example, a user whose instrument id finds a row
                // but whose syllabus id finds none shows the instrument name, the no-syllabus text
                // and IsLoggedIn false.
                IsLoggedIn = instrument != null && syllabus != null;
            }
            else
            {
                Instrument = Resources.Strings.CurrentUserSelect;
                Syllabus = Resources.Strings.CurrentUserSelect;
                IsLoggedIn = false;
            }
        }

        private void OnSyllabusClick()
        {
            // if no user, show user page first
            if (DB.GetCurrentUser() == null)
            {
                MessagingCenter.Send(this, "ShowUserPage");
            }

            // Sent whether or not the user page was requested above, so with no current user both
            // messages go out, user page first.
            MessagingCenter.Send(this, "ShowSyllabusPage");
        }

        private void OnUserClick()
        {
            MessagingCenter.Send(this, "ShowUserPage");
        }

        private void OnInstrumentClick(object obj)
        {
            // if no user, show user page first
            if (DB.GetCurrentUser() == null)
            {
                // Sent before the instrument list message below, which goes out in either case.
                MessagingCenter.Send(this, "ShowUserPage");

            }
            // send the signal to show the instrument list page
            MessagingCenter.Send(this, "ShowInstrumentListPage");
        }

        public string BannerUnitId
        {
            get
            {
                // With ads off the id is an empty string. Otherwise Device.OnPlatform picks the
                // iOS or Android id and gives null on any other platform.
                if (ShowAds == false)
                {
                    return "";
                }
                return Device.OnPlatform<string>(AdConfig.HomeBannerIdIOS, AdConfig.HomeBannerIdDroid, null);
            }
        }
    }
}
