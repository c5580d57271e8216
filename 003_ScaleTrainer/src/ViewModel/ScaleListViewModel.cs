/*
 * Backs the list of scales in a syllabus. The source is either the current user's scales or a
 * syllabus set through the Syllabus property, and setting that property also switches the page
 * into edit mode. RefreshContents fills ScaleList from whichever source applies. Deleting,
 * appearing and toggling the octave all go through the database and then refresh or redraw the
 * list. Navigation is sent as MessagingCenter messages. In design mode the list holds two sample
 * major scales and the database is not read.
 */
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Model;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Config;
using ScaleTrainer.Database;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Services.AudioPitchDetection;

namespace ScaleTrainer.ViewModel
{
    public class ScaleListViewModel : BaseViewModel
    {
        public override string PageName()
        {
            return FirebaseConstants.ScaleListPage;
        }
        public string BannerUnitId => ShowAds ? Device.OnPlatform(AdConfig.HomeBannerIdIOS, AdConfig.HomeBannerIdDroid, null) : "";


        private ObservableCollectionFast<SyllabusScale> _scaleList;
        public ObservableCollectionFast<SyllabusScale> ScaleList
        {
            get => _scaleList;
            set
            {
                _scaleList = value;
                RaisePropertyChanged("ScaleList");
            }
        }

        private bool _isEdit;
        public bool IsEdit
        {
            get => _isEdit;
            set
            {
                _isEdit = value;
                RaisePropertyChanged("IsEdit");
                // ScaleListPrompt depends on IsEdit, so its change is raised here too.
                RaisePropertyChanged("ScaleListPrompt");
            }
        }

        private Syllabus _syllabus;
        public Syllabus Syllabus
        {
            get => _syllabus;
            set
            {
                _syllabus = value;
                // The list is cleared first, so it holds only this syllabus's scales.
                if (value != null)
                {
                    ScaleList.Clear();
                    ScaleList.AddRange(value.Scales);
                }

                // Any non-null syllabus turns edit mode on; null turns it off and leaves the list
                // as it was.
                IsEdit = value != null;
                RaisePropertyChanged("Syllabus");
            }
        }

        /// <summary>
        /// DB Service
        /// </summary>
        private IDatabaseService DB => DatabaseService.Instance();

        /// <summary>
        /// New Scale Command
        /// </summary>
        public Command NewScale { get; private set; }

        /// <summary>
        /// Edit Command
        /// </summary>
        public Command EditCommand { get; private set; }

        public Command BackCommand { get; private set; }

        public Command<SyllabusScale> ItemDeletedCommand { get; set; }

        public Command<SyllabusScale> ToggleOctaveCommand { get; private set; }

        public ScaleListViewModel(bool designMode) : base(designMode)
        {
            NewScale = new Command(AddNewScale);
            EditCommand = new Command(OnEdit);
            BackCommand = new Command(OnBack);
            ItemDeletedCommand = new Command<SyllabusScale>((a) => OnDeleteItem(a));
            ToggleOctaveCommand = new Command<SyllabusScale>(UpdateOctave);
            // ScaleList is created before anything fills it; the Syllabus setter and
            // RefreshContents both assume it exists.
            ScaleList = new ObservableCollectionFast<SyllabusScale>();

            if (designMode)
            {
                ScaleList.Add(
                    new SyllabusScale
                    {
                        Type = ScaleType.MajorScale,
                        Tonic = NoteEnum.C
                    }
                    );

                ScaleList.Add(
                    new SyllabusScale
                    {
                        Type = ScaleType.MajorScale,
                        Tonic = NoteEnum.D
                    }
                    );
                // Returning here keeps design mode away from the database.
                return;
            }

            RefreshContents();
        }

        private void OnBack()
        {
            IsEdit = false;
        }

        private void OnEdit()
        {
            IsEdit = true;
        }

        /// <summary>
        /// Flips the starting octave on the item itself and stores it. ScaleList is then raised and
        /// ForceUpdate called, since an item changed in place while the list itself did not change.
        /// </summary>
        private void UpdateOctave(SyllabusScale syllabusScale)
        {
            if (syllabusScale.OctaveStart == OctaveStart.LowestTonic)
                syllabusScale.OctaveStart = OctaveStart.OneHigher;
            else
                syllabusScale.OctaveStart = OctaveStart.LowestTonic;
            DB.UpdateScale(syllabusScale);
            RaisePropertyChanged("ScaleList");
            ScaleList.ForceUpdate();
        }


        public void SetScale(SyllabusScale ss)
        {
            // The sender here is this view model.
            MessagingCenter.Send(this, "LearnScale", ss);
        }

        private void OnDeleteItem(SyllabusScale s)
        {
            DB.RemoveScale(s.SyllabusId, s);
            // A held syllabus is reloaded from the database so RefreshContents shows the list
            // without the removed scale; with none held, RefreshContents reads the current
            // syllabus's scales again. The field is set directly to avoid the setter, which would
            // switch to edit mode.
            if (_syllabus != null)
                _syllabus = DB.GetSyllabusById(s.SyllabusId);
            RefreshContents();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // The generic title stays unless both the current user and that user's current
            // syllabus are found.
            Title = Strings.ScaleListTitle;
            var dbService = DependencyService.Get<IDatabaseService>();
            var prefs = dbService.GetCurrentUser();
            if (prefs != null)
            {
                var syllabus = dbService.GetSyllabusById(prefs.CurrentSyllabusId);
                if (syllabus != null)
                    Title = syllabus.Name;
            }

            // A held syllabus is reloaded by id, so the list shows that syllabus's scales as the
            // database now holds them.
            if (_syllabus != null)
                _syllabus = DB.GetSyllabusById(_syllabus.Id);
            RefreshContents();
        }

        public string ScaleListPrompt
        {
            get
            {
                // In edit mode the prompt gets platform text: Android and iOS each have their own,
                // UWP gets an empty string, and any other platform gets null.
                if (IsEdit)
                {
                    var promptString = Strings.ScaleListEditPrompt + " ";
                    var platform = Device.RuntimePlatform;
                    switch (platform)
                    {
                        case Device.Android:
                            return promptString + Strings.ScaleListEditPromptAndroid;
                        case Device.iOS:
                            return promptString + Strings.ScaleListEditPromptIOS;
                        case Device.UWP:
                            return "";
                    }

                    return null;
                }
                else
                    return Strings.ScaleListPractice;
            }
        }


        private void AddNewScale()
        {
            // Only sends the message; no scale is created here.
            MessagingCenter.Send(this, "ShowScaleTypePage");
        }

        private void RefreshContents()
        {
            // With no syllabus held, the scales come from GetSyllabusScales; a null result leaves
            // the list as it was.
            if (_syllabus == null)
            {
                var list = DB.GetSyllabusScales();
                if (list != null)
                {
                    ScaleList.Clear();
                    ScaleList.AddRange(list);
                }
            }
            else
            {
                ScaleList.Clear();
                ScaleList.AddRange(_syllabus.Scales);
            }

            RaisePropertyChanged("ScaleList");
        }
    }
}
