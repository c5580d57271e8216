/*
 * Backs the user selection page, which lists stored user profiles and lets the user add, rename,
 * delete or pick the active one. Each change is written through the database service and then
 * reloaded into the list by RefreshContents. The name for a new or renamed user is read from
 * PopupEditText when the edit popup's Done action runs.
 */
using System.Collections.Generic;
using ScaleTrainer.Services;
using ralnoVel.Core.ViewModels;
using ralnoVel.Core.Model;
using ScaleTrainer.Database;
using Xamarin.Forms;
using ScaleTrainer.Resources;
using ScaleTrainer.Config;
using ralnoVel.Core.Resources;

namespace ScaleTrainer.ViewModel
{
	public class UserViewModel : BaseViewModel
	{
		public override string PageName() { return FirebaseConstants.UserPage; }

		ObservableCollectionFast<UserPrefs> _userList;
		public ObservableCollectionFast<UserPrefs> UserList
		{
			get { return _userList; }
			set { _userList = value; RaisePropertyChanged("UserList"); }
		}

		Interfaces.IDatabaseService DB { get { return DatabaseService.Instance(); } }

		public Command NewUser { get; private set; }

		public UserViewModel(bool designMode)
			: base(designMode)
		{
			UserList = new ObservableCollectionFast<UserPrefs>();

			// In design mode two sample users are shown and the constructor returns early, so
			// NewUser stays unset and the database is never read.
			if (designMode)
			{
				UserList.Add(new UserPrefs { Username = "Test user 1" });
				UserList.Add(new UserPrefs { Username = "Test user 2" });
				return;
			}

			NewUser = new Command
			(
				() =>
				{
					ShowPopupEdit
					(
						Strings.UserNamePrompt,
						"",
						CoreStrings.BtnDone,
						OnAddUser,
						CoreStrings.BtnCancel,
						() => { }
					);
				}
			);

			RefreshContents();
		}

		public void SetActiveUser(UserPrefs up)
		{
			DB.SetCurrentUser(up);
			RefreshContents();
		}

		void OnAddUser()
		{
			// The new user is stored with -1 for Instrument and CurrentSyllabusId and becomes the
			// current user right away.
			UserPrefs up = new UserPrefs { Username = PopupEditText, Instrument = -1, CurrentSyllabusId = -1 };
			DB.AddNewUser(up);
			DB.SetCurrentUser(up);
			RefreshContents();
		}

		void RefreshContents()
		{
			List<UserPrefs> list = DB.GetAllUsers();
			// A null result leaves the previous list on screen rather than clearing it.
			if (list != null)
			{
				UserList.Clear();
				UserList.AddRange(list);
			}
		}

		public string BannerUnitId
		{
			get
			{
				if (!ShowAds)
					return "";
				// With ads shown, Device.OnPlatform picks the iOS id, the Android id, or null on
				// any other platform.
				return Device.OnPlatform<string>(
										   AdConfig.HomeBannerIdIOS,
										   AdConfig.HomeBannerIdDroid,
				                           null
             						  );
			}
		}

		public void OnEdit(UserPrefs user)
		{
			ShowPopupEdit
			(
				Strings.UserNamePrompt,
				user.Username,
				CoreStrings.BtnDone,
				() =>
				{
					user.Username = PopupEditText;
					DB.UpdateUser(user);
					RefreshContents();
				},
				CoreStrings.BtnCancel,
				() => { }
			);

		}

		public void OnDelete(UserPrefs user)
		{
			DB.DeleteUser(user.Id);
			RefreshContents();
		}
	}
}
