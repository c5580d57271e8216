/*
 * Backs a page that lists training plan records, filled from the database at construction and
 * refilled each time the page appears. Adding a session is handed off as a "ShowSessionPage"
 * message. Deleting a plan, once the user confirms, clears its notification and pending reminders
 * before removing the record, then reloads the list.
 */
using System.Collections.Generic;
using System.Linq;
using ralnoVel.Core.ViewModels;
using GalaSoft.MvvmLight;
using ralnoVel.Core.Model;
using ScaleTrainer.Database;
using Xamarin.Forms;
using ScaleTrainer.Config;
using ScaleTrainer.Resources;
using ralnoVel.Core.Resources;

namespace ScaleTrainer.ViewModel
{
	public class TrainingPlanViewModel : BaseViewModel
	{
		public override string PageName() { return FirebaseConstants.TrainingPlanPage; }

		ObservableCollectionFast<TrainingPlanRecord> _trainingPlanRecord;
		public ObservableCollectionFast<TrainingPlanRecord> PlanRecord
		{
			get { return _trainingPlanRecord; }
			set { _trainingPlanRecord = value; RaisePropertyChanged("PlanRecord"); }
		}

		public Command AddSessionCommand { get; set; }

		/// <summary>
		/// Looked up through DatabaseService.Instance() on every access rather than kept in a
		/// field.
		/// </summary>
		Interfaces.IDatabaseService DB { get { return Services.DatabaseService.Instance(); } }

		public TrainingPlanViewModel(bool designMode)
			: base(designMode)
		{
			PlanRecord = new ObservableCollectionFast<TrainingPlanRecord>();
			// Design mode skips the database, which is not available to the designer.
			if (!designMode)
			{
				PlanRecord.AddRange(DB.GetTestingPlanRecords());
			}
			RaisePropertyChanged("PlanRecord");

			AddSessionCommand = new Command(OnAddSession);
		}

		void OnAddSession()
		{
			// Only broadcasts the message; a subscriber listening for "ShowSessionPage" from this
			// sender type has to open the page.
			MessagingCenter.Send<TrainingPlanViewModel>(this, "ShowSessionPage");
		}

		public void SwitchToggled(TrainingPlanRecord r)
		{
		}

		public void ConfirmDelete(MenuItem mi)
		{
			if (mi != null)
			{
				// The menu item carries the record to delete as its CommandParameter.
				TrainingPlanRecord r = mi.CommandParameter as TrainingPlanRecord;

				ShowPopup
				(
					Strings.Confirm,
					string.Format(Strings.TrainingDelete, r.Summary),
					CoreStrings.BtnYes,
					() =>
					{
						Services.NotificationHelper.CancelNotification(r.Id);
						// Pending reminders are filtered to the current user and this plan's Id,
						// so reminders of other plans or users are kept.
						List<PendingNotification> prList = DB.GetPendingNotificationsForUser(DB.GetCurrentUserId())
						                                     .Where(n => n.PlanId == r.Id)
						                                     .ToList();
						foreach (PendingNotification pr in prList)
							DB.DeletePendingNotification(pr);
						DB.DeletePlanRecord(r.Id);
						// The one reminder slot goes to the next plan still due.
						Services.NotificationHelper.QueueNextNotification();
						Update();
					},
					CoreStrings.BtnNo,
					() => { }
				);
			}
		}

		public override void OnAppearing()
		{
			base.OnAppearing();
			Update();
		}

		void Update()
		{
			// Clears before reloading so repeated calls, from OnAppearing and after a delete,
			// replace the rows instead of appending duplicates.
			PlanRecord.Clear();
			PlanRecord.AddRange(DB.GetTestingPlanRecords());
			RaisePropertyChanged("PlanRecord");
			PlanRecord.ForceUpdate();
		}
	}
}
