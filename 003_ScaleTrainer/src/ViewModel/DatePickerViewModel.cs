/*
 * Backs the page that adds or edits a training-plan reminder. A record holds the chosen weekdays
 * and time, and the day properties write straight into it and re-check whether the add command may
 * run. Adding copies the picked time back into the record, saves it as an update or insert, queues
 * the next notification and returns to the previous page.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using ralnoVel.Core;
using ralnoVel.Core.Resources;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Config;
using ScaleTrainer.Database;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Services;
using Xamarin.Forms;
using ScaleTrainer.Resources;
using GalaSoft.MvvmLight;
using ralnoVel.Core.Interfaces;

namespace ScaleTrainer.ViewModel
{
    public class DatePickerViewModel : BaseViewModel
    {
        public override string PageName()
        {
            return FirebaseConstants.DatePickerPage;
        }    

        private TrainingPlanRecord _trainingPlanRecord;
        private bool _isEdit;
        private string _editString;

        /// <summary>
        /// Assigning a record copies its hour and minute into Time (Hour 7 and Min 30 give 07:30).
        /// It also raises notifications for every day and for Time, since Time's own auto setter
        /// raises none.
        /// </summary>
        public TrainingPlanRecord PlanRecord
        {
            get { return _trainingPlanRecord ;  }
            set
            {
                _trainingPlanRecord  = value;
                if (_trainingPlanRecord != null)
                {
                    Time = new TimeSpan(0, _trainingPlanRecord.Hour, _trainingPlanRecord.Min, 0);
                }
                RaisePropertyChanged(() => PlanRecord);
                RaisePropertyChanged(() => Mon);
                RaisePropertyChanged(() => Tue);
                RaisePropertyChanged(() => Wed);
                RaisePropertyChanged(() => Thu);
                RaisePropertyChanged(() => Fri);
                RaisePropertyChanged(() => Sat);
                RaisePropertyChanged(() => Sun);
                RaisePropertyChanged(() => Time);
            }
        }

        /// <summary>
        /// Also switches the button text between the core edit and add labels.
        /// </summary>
        public bool IsEdit
        {
            get { return _isEdit; }
            set
            {
                _isEdit = value;
                Editstring = IsEdit ? CoreStrings.BtnEdit : CoreStrings.BtnAdd;
                RaisePropertyChanged(() => IsEdit);
            }
        }

        public string Editstring
        {
            get { return _editString; }
            set
            {
                _editString = value;
                RaisePropertyChanged(() => Editstring);
            }
        }

        /// <summary>
        /// Reads and writes through PlanRecord, so PlanRecord must not be null; the constructor
        /// sets one. Each day setter asks the add command to re-query CanExecute.
        /// </summary>
        public bool Mon
        {
            get { return PlanRecord.Mon; }
            set
            {
                PlanRecord.Mon = value;
                OnAddCommand.ChangeCanExecute();
            }
        }

        public bool Tue
        {
            get { return PlanRecord.Tue; }
            set
            {
                PlanRecord.Tue = value;
                OnAddCommand.ChangeCanExecute();
            }
        }

        public bool Wed
        {
            get { return PlanRecord.Wed; }
            set
            {
                PlanRecord.Wed = value;
                OnAddCommand.ChangeCanExecute();
            }
        }

        public bool Thu
        {
            get { return PlanRecord.Thu; }
            set
            {
                PlanRecord.Thu = value;
                OnAddCommand.ChangeCanExecute();
            }
        }

        public bool Fri
        {
            get { return PlanRecord.Fri; }
            set
            {
                PlanRecord.Fri = value;
                OnAddCommand.ChangeCanExecute();
            }
        }

        public bool Sat
        {
            get { return PlanRecord.Sat; }
            set
            {
                PlanRecord.Sat = value;
                OnAddCommand.ChangeCanExecute();
            }
        }

        public bool Sun
        {
            get { return PlanRecord.Sun; }
            set
            {
                PlanRecord.Sun = value;
                OnAddCommand.ChangeCanExecute();
            }
        }

        private IDatabaseService DB { get => DatabaseService.Instance(); }

        public Command OnAddCommand { get; set; }
        public Command OnClearAllCommand { get; set; }
        public Command OnSetAllCommand { get; set; }

        public TimeSpan Time { get; set; }

        public DatePickerViewModel(bool designMode) : base(designMode)
        {
            // OnAddCommand is created before anything else because every day setter calls
            // ChangeCanExecute on it.
            OnAddCommand = new Command(OnAdd, CanExecute);
            OnClearAllCommand = new Command(() => SetAllDays(false));
            OnSetAllCommand = new Command(() => SetAllDays(true));
            PlanRecord = new TrainingPlanRecord();
            Editstring = CoreStrings.BtnAdd;
        }

        /// <summary>
        /// Turns every day on or off; each day setter re-evaluates the add command, and the empty
        /// name makes the bindings read every day again.
        /// </summary>
        private void SetAllDays(bool on)
        {
            // The chained assignment sets each day in turn, so the add command is re-checked seven
            // times.
            Mon = Tue = Wed = Thu = Fri = Sat = Sun = on;
            RaisePropertyChanged(string.Empty);
        }

        private bool CanExecute()
        {
            // The add button is enabled only when the record reports itself valid; that rule lives
            // in TrainingPlanRecord.
            return PlanRecord.IsValid;
        }

        private void OnAdd()
        {
            // Time stays apart from the record until now, so the picked hour and minute are
            // written back before saving, and every saved record is marked enabled.
            PlanRecord.Hour = Time.Hours;
            PlanRecord.Min = Time.Minutes;
            PlanRecord.Enabled = true;
            
            // IsEdit chooses update over insert; the constructor leaves it false, so it must be
            // set from outside for an edit.
            if (IsEdit)
            {
                DB.UpdatePlanRecord(PlanRecord);
            }
            else
            {
                DB.InsertTestingPlanRecord(PlanRecord);
            }

            // The notification queue is refreshed after the save, then the page is popped through
            // the navigation service resolved from the IoC gateway.
            NotificationHelper.QueueNextNotification();
            DependencyService.Get<IIoCGateway>().Resolve<ralnoVel.Core.Services.NavigationService>().PopAsync();
        }
    }
}
