/*
 * Backs the page where the user adds a scale of a chosen type to the current syllabus by picking a
 * key and then an octave count. Setting ScaleType rebuilds KeyList with one entry per note up to
 * G_Sharp, each named for that type. AddNewScale starts a scale from the tapped key and opens an
 * octave picker. OnOctaveLength then completes the scale and stores it; once it is stored, it adds
 * display preferences copied from the current settings.
 */
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Config;
using ScaleTrainer.Database;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ralnoVel.Core.Interfaces;

namespace ScaleTrainer.ViewModel
{
    public class ScaleKeyViewModel : BaseViewModel
    {
        public override string PageName()
        {
            return FirebaseConstants.ScaleKeyPage;
        }
        public string BannerUnitId => ShowAds ? Device.OnPlatform(AdConfig.HomeBannerIdIOS, AdConfig.HomeBannerIdDroid, null) : "";

        private ObservableCollectionFast<KeyItem> _keyList;

        public ObservableCollectionFast<KeyItem> KeyList
        {
            get => _keyList;
            set
            {
                _keyList = value;
                RaisePropertyChanged("KeyList");
            }
        }

        public class KeyItem
        {
            public ScaleType ScaleType { get; set; }
            public NoteEnum Note { get; set; }

            public string Name { get; set; }
        }

        public ScaleKeyViewModel(bool designMode) : base(designMode)
        {
            // KeyList must exist before RefreshList runs, since RefreshList clears and fills it.
            KeyList = new ObservableCollectionFast<KeyItem>();
            NewScale = new SyllabusScale();
            RefreshList();
            // Three picker entries: one, two and three octaves. OnOctaveLength casts the picked
            // index straight to OctaveType, so this order has to match the enum's underlying
            // values.
            _octaveList.Add(ralnoVel.Core.Resources.CoreStrings.OneOctave);
            _octaveList.Add(string.Format(ralnoVel.Core.Resources.CoreStrings.MoreOctaves, "2"));
            _octaveList.Add(string.Format(ralnoVel.Core.Resources.CoreStrings.MoreOctaves, "3"));
        }


        /// <summary>
        /// DB Service
        /// </summary>
        private IDatabaseService DB => DatabaseService.Instance();

        private ScaleType _scaleType;
        public ScaleType ScaleType
        {
            get => _scaleType;
            set
            {
                _scaleType = value;
                RefreshList();
                RaisePropertyChanged("ScaleType");
            }
        }

        private void RefreshList()
        {
            // Rebuilt from scratch each time; every entry carries the current ScaleType along with
            // its note and spelt name.
            KeyList.Clear();
            foreach (NoteEnum note in Enum.GetValues(typeof(NoteEnum)))
            {
                KeyList.Add(new KeyItem
                {
                    Note = note,
                    Name = ScaleLogic.GetAdjustedKey(note, !ScaleType.IsMinor()).DisplayableString(),
                    ScaleType = ScaleType
                });
                if (note == NoteEnum.G_Sharp)
                    break;
            }

            KeyList.ForceUpdate();
        }

        public NoteEnum NoteEnum { get; set; }
        public OctaveType OctaveType { get; set; }

        public OctaveStart OctaveStart { get; set; }

        public SyllabusScale NewScale { get; set; }

        /// <summary>
        /// index is a position in KeyList. The picker opens with nothing preselected and an empty
        /// cancel action, so cancelling leaves NewScale partly built and unsaved.
        /// </summary>
        public void AddNewScale(int index)
        {
            var keyItem = KeyList[index];
            NoteEnum = keyItem.Note;

            NewScale = new SyllabusScale();
            NewScale.Tonic = keyItem.Note;
            NewScale.Type = ScaleType;
            ShowPopupPicker(ralnoVel.Core.Resources.CoreStrings.OctavePrompt, _octaveList, -1, OnOctaveLength, () => { });
        }

        private List<string> _octaveList = new List<string>();

        private void OnOctaveLength(int index)
        {
            OctaveType = (OctaveType)index;
            NewScale.NumOctaves = OctaveType;
            var user = DB.GetCurrentUser();
            // A negative current syllabus id means no scale is stored; a negative id returned by
            // AddNewScale means no preferences are stored.
            if (user.CurrentSyllabusId >= 0)
            {
                var syllscaleid = DB.AddNewScale(user.CurrentSyllabusId, NewScale);
                if (syllscaleid >= 0)
                {
                    var settings = DB.GetSettings();
                    // The preferences copy the current score, tab, keyboard and fingerboard
                    // settings for the new scale, under the current instrument and user.
                    var prefs = new UserInstrumentPrefs
                    {
                        InstrumentId = DB.GetCurrentUser().Instrument,
                        ScaleId = syllscaleid,
                        ShowScore = settings.ShowScore,
                        ShowTab = settings.ShowTab,
                        ShowKeyboard = settings.ShowKeyboard,
                        ShowFingerboard = settings.ShowFingerboard,
                        UserId = DB.GetCurrentUserId()
                    };
                    DB.AddUserInstrumentPrefs(prefs);
                }
            }

            // The refresh, the hiding of the picker and the toast run whether or not the scale was
            // stored.
            RefreshList();
            HidePopupPicker();
            DependencyService.Get<IToastService>()?.LongAlert(string.Format(Resources.Strings.ScaleAdded, NewScale.Summary));
        }

        /// <summary>
        /// The key names are rebuilt each time the page appears.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            RefreshList();
        }
    }
}
