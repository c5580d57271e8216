/*
 * Backs the settings page by loading the stored settings once in the constructor and exposing each
 * one as a bindable property. After loading, any property change writes the whole settings record
 * back to the database. The plus and minus commands step the test-scale count by five. Every save
 * also rebuilds the count label shown to the user.
 */
using GalaSoft.MvvmLight;
using ScaleTrainer.Config;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using Xamarin.Forms;
using ralnoVel.Core.Services;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Database;

namespace ScaleTrainer.ViewModel
{
    /// <summary>
    /// ViewModel class for the Settings page
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        public override string PageName() { return FirebaseConstants.SettingsPage; }

        #region private
        private bool _isMinorHarmonic;
        private bool _isMinorMelodic;
        private bool _isMinorNatural;
        private int  _numTestScales;
        /// <summary>
        /// Stays true while the constructor copies stored values into the properties, so their
        /// setters skip UpdateDb. In design mode it is never cleared, so nothing is ever saved.
        /// </summary>
        private bool _bInit = true;
        private string _testMeString;
        private bool _isScaleLongTonic;

        #endregion

        public SettingsViewModel(bool designMode) : base(designMode)
        {
            if (!designMode)
            {
                TestPlusCommand  = new Command(OnPlus);
                TestMinusCommand = new Command(OnMinus);

                // Each property setter normally saves, but UpdateDb reads every property at once.
                // Saving partway through this load would write the fields not yet loaded back as
                // false or zero.
                var settings       = DB.GetSettings();
                IsScaleLongTonic   = settings.LongTonic;
                NumTestScales      = settings.NumTestScales;
                // Set directly because UpdateDb, which normally refreshes this label, returns
                // early during loading.
                TestMeString       = string.Format(Strings.SettingsTestCount, NumTestScales);
                IsMinorHarmonic    = settings.UseMinorHarmonic;
                IsMinorMelodic     = settings.UseMinorMelodic;
                IsMinorNatural     = settings.UseMinorNatural;
                _bInit = false;
            }
        }

        public Command TestPlusCommand { get;}
        public Command TestMinusCommand { get; }
        public bool IsMinorHarmonic
        {
            get { return _isMinorHarmonic; }
            set
            {
                _isMinorHarmonic = value;
                RaisePropertyChanged("IsMinorHarmonic");
                UpdateDb();
            }
        }
        public bool IsMinorMelodic
        {
            get { return _isMinorMelodic; }
            set
            {
                _isMinorMelodic = value;
                RaisePropertyChanged("IsMinorMelodic");
                UpdateDb();
            }
        }
        public bool IsMinorNatural
        {
            get { return _isMinorNatural; }
            set
            {
                _isMinorNatural = value;
                RaisePropertyChanged("IsMinorNatural");
                UpdateDb();
            }
        }
        public int NumTestScales
        {
            get { return _numTestScales; }
            set
            {
                _numTestScales = value; 
                RaisePropertyChanged("NumTestScales");
                UpdateDb();
            }
        }
        public string TestMeString
        {
            get { return _testMeString; }
            set { _testMeString = value; RaisePropertyChanged("TestMeString"); }
        }
        /// <summary>
        /// Resolved through DatabaseService.Instance() on every access rather than kept in a field.
        /// </summary>
        IDatabaseService DB => DatabaseService.Instance();
        public bool IsScaleLongTonic
        {
            get { return _isScaleLongTonic; }
            set
            {
                _isScaleLongTonic = value;
                RaisePropertyChanged("IsScaleLongTonic");
                UpdateDb();
            }
        }

        
        /// <summary>
        /// Fetches the current record, overwrites all five stored fields from the properties and
        /// saves it. A change to one property therefore also persists the current values of the
        /// other four. The count label is refreshed after each save.
        /// </summary>
        void UpdateDb ()
        {
            if (_bInit)
            {
                return;
            }
            var set = DB.GetSettings();
            set.LongTonic = IsScaleLongTonic;
            set.NumTestScales = NumTestScales;
            set.UseMinorHarmonic = IsMinorHarmonic;
            set.UseMinorMelodic  = IsMinorMelodic;
            set.UseMinorNatural  = IsMinorNatural;
            DB.UpdateSettings(set);
            TestMeString = string.Format(Strings.SettingsTestCount, NumTestScales);
        }

        void OnMinus ()
        {
            // Steps down by five only while the count is above five. For example, 10 becomes 5,
            // and at 5 a press does nothing.
            if (NumTestScales > 5) { NumTestScales -= 5; }
        }
        void OnPlus ()
        {
            // Steps up by five only while the count is below 100. For example, 95 becomes 100, and
            // at 100 a press does nothing.
            if(NumTestScales < 100) { NumTestScales += 5; }
        }
    }
}
