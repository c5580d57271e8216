/*
 * Lists all syllabuses from the database and lets the user create, delete, edit or select one.
 * Every change goes straight to the database and is followed by RefreshContents, which reloads the
 * full list rather than editing it in place. Creating or selecting a syllabus makes it the current
 * user's current syllabus. Editing opens the scale page for whichever syllabus is current.
 */
using GalaSoft.MvvmLight;
using ScaleTrainer.Database;
using ScaleTrainer.Config;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Resources;
using System.Collections.Generic;
using Xamarin.Forms;
using ScaleTrainer.Services;
using ralnoVel.Core.Services;
using ralnoVel.Core.Model;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Resources;
using ralnoVel.Core.ViewModels;

namespace ScaleTrainer.ViewModel
{
    /// <summary>
    /// ViewModel class for the Syllabus page
    /// </summary>
    public class SyllabusViewModel : BaseViewModel
    {
        public override string PageName() { return FirebaseConstants.SyllabusPage; }
        #region private
        ObservableCollectionFast<Syllabus> _syllabusList;


        #endregion

        public SyllabusViewModel(bool designMode) : base(designMode)
        {
            SyllabusList = new ObservableCollectionFast<Syllabus>();
            // Design mode shows one example entry and creates no commands or database access.
            if (designMode)
            {
                SyllabusList.Add(new Syllabus() { Name = Strings.SyllabusExample });
            }
            else
            {
                NewSyllabus = new Command(OnNewSyllabus);
                EditSyllabus = new Command(OnEditSyllabus);
                // The item to delete arrives as the command parameter.
                ItemDeletedCommand = new Command<Syllabus>((s) => OnDeleteItem(s));
                RefreshContents();
            }
        }

        public ObservableCollectionFast<Syllabus> SyllabusList
        {
            get { return _syllabusList; }
            set
            {
                _syllabusList = value;
                RaisePropertyChanged("SyllabusList");
            }
        }
        public Command NewSyllabus { get; set; }
        public Command EditSyllabus { get; set; }
        public Command<Syllabus> ItemDeletedCommand { get; set; }
        /// <summary>
        /// Empty when ads are off. Otherwise it is the home banner id for iOS or Android, and null
        /// on any other platform.
        /// </summary>
        public string BannerUnitId
        {
            get
            {
                if (ShowAds == false)
                {
                    return "";
                }
                else
                {
                    return Device.OnPlatform<string>(AdConfig.HomeBannerIdIOS, AdConfig.HomeBannerIdDroid, null);
                }
            }
        }
        IDatabaseService DB => DatabaseService.Instance();

        #region private methods

        void OnDeleteItem(Syllabus s)
        {
            // Nothing is deleted until the user confirms; the No button does nothing. After a
            // deletion, the list is reloaded.
            ShowPopup(CoreStrings.Confirm,
                string.Format(Strings.SyllabusDeletePrompt, s.Name),
                CoreStrings.BtnYes, () =>
                {
                    DB.DeleteSyllabus(s.Id);
                    RefreshContents();
                },
                CoreStrings.BtnNo, () => { },
                null, null);
        }

        void OnEditSyllabus()
        {
            // Does nothing when no syllabus is current. Otherwise it asks for the scale page by
            // sending the current syllabus id.
            var cs = DB.GetCurrentSyllabus();
            if (cs != null)
            {
                MessagingCenter.Send(this, "ShowScalePage", cs.Id);
            }
        }


        void OnNewSyllabus()
        {
            // The name prompt starts empty, and Cancel does nothing.
            ShowPopupEdit(Strings.SyllabusNamePrompt, "",
                CoreStrings.BtnDone, () =>
                {
                    var newSyllabus = new Syllabus();
                    newSyllabus.Name = PopupEditText;
                    // The id returned by the insert becomes the current user's current syllabus,
                    // so a new syllabus is selected as soon as it is created.
                    var id = DB.AddNewSyllabus(newSyllabus);
                    var up = DB.GetCurrentUser();
                    up.CurrentSyllabusId = id;
                    DB.UpdateUser(up);
                    RefreshContents();
                },
                CoreStrings.BtnCancel, () => { });
        }

        /// <summary>
        /// A null result from the database leaves the existing list untouched. Otherwise the list
        /// is cleared and refilled with every stored syllabus.
        /// </summary>
        void RefreshContents()
        {
            var syllabuses = DB.GetAllSyllabus();
            if (syllabuses != null)
            {
                SyllabusList.Clear();
                SyllabusList.AddRange(syllabuses);
            }
        }

        #endregion
        #region public methods

        /// <summary>
        /// Saves the chosen syllabus id on the current user, then reloads the list so bound views
        /// can reflect the new current syllabus.
        /// </summary>
        public void SetActiveSyllabus(Syllabus s)
        {
            var up = DB.GetCurrentUser();
            up.CurrentSyllabusId = s.Id;
            DB.UpdateUser(up);
            RefreshContents();
        }


        #endregion
    }
}
