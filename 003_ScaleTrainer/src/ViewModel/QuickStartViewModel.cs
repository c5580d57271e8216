/*
 * Backs the quick-start page, where the user picks a tonic, a scale type, an octave count and a
 * starting octave, then learns or tests that scale. Each of the four choice setters writes a new
 * quick-start record through SaveToDb. The constructor restores the last record through those same
 * setters. The picker commands fill paired lists of display strings and enum values, so the index
 * the popup returns selects the value at the same position. Scale() builds the chosen scale and
 * takes its id from a matching scale in the current syllabus, and CheckAddToSyllVisibility shows
 * the add button only when no such match exists.
 */
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Services;
using ScaleTrainer.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using ralnoVel.Core.Model.Music;
using ScaleTrainer.Resources;
using ScaleTrainer.Interfaces;

namespace ScaleTrainer.ViewModel
{
    public class QuickStartViewModel : BaseViewModel
    {
        public override string PageName()
        {
            return FirebaseConstants.QuickStartPage;
        }
        /// <summary>
        /// Device.OnPlatform picks the iOS id, the Android id, or null on any other platform; with
        /// ads off the id is an empty string.
        /// </summary>
        public string BannerUnitId => ShowAds ? Device.OnPlatform(AdConfig.HistoryBannerIdIOS, AdConfig.HistoryBannerIdDroid, null) : "";
        private string _topMessage;
        public string TopMessage
        {
            get
            {
                return _topMessage;
            }
            set
            {
                _topMessage = value;
                RaisePropertyChanged("TopMessage");
            }
        }

        /// <summary>
        /// The page shows TopMessage while this holds items and its summary text while it is empty.
        /// Nothing on this page adds items, as TopMessage is never set either.
        /// </summary>
        public List<string> Summaries { get; } = new List<string>();

        private NoteEnum _note;
        public NoteEnum Note
        {
            get { return _note; }
            set
            {
                _note = value;
                RaisePropertyChanged("Note");
                // Every assignment, including those in the constructor, saves all four choices as
                // a new record, so the record holds whatever the other three fields are at that
                // moment.
                SaveToDb();
            }
        }

        private ScaleType _scaleType;
        public ScaleType ScaleType
        {
            get { return _scaleType; }
            set
            {
                _scaleType = value;
                RaisePropertyChanged("ScaleType");
                SaveToDb();
            }
        }


        private OctaveType _octaveType;
        public OctaveType OctaveType
        {
            get { return _octaveType; }
            set
            {
                _octaveType = value;
                RaisePropertyChanged("OctaveType");
                SaveToDb();
            }
        }
        private OctaveStart _octaveStart;
        public OctaveStart OctaveStart
        {
            get { return _octaveStart; }
            set
            {
                _octaveStart = value;
                RaisePropertyChanged("OctaveStart");
                SaveToDb();
            }
        }

        /// <summary>
        /// Writes the four current choices together with the current user's instrument, current
        /// syllabus id and user id; Id is 0 on every record.
        /// </summary>
        private void SaveToDb()
        {
            var record = new QuickStartRecord
            {
                Id = 0,
                OctaveType = OctaveType,
                ScaleType = ScaleType,
                OctaveStart = OctaveStart,
                Note = Note,
                InstrumentId = DB.GetCurrentUser().Instrument,
                ScaleId = DB.GetCurrentUser().CurrentSyllabusId,
                UserId = DB.GetCurrentUser().Id
            };
            DB.InsertQuickStartRecord(record);
        }

        private string _addToSyllabusLabel;
        public string AddToSyllabusLabel
        {
            get { return _addToSyllabusLabel; }
            set
            {
                _addToSyllabusLabel = value;
                RaisePropertyChanged("AddToSyllabusLabel");
            }
        }

        private Command _addToSyllabusCommand;
        public Command AddToSyllabusCommand => _addToSyllabusCommand ?? new Command(AddToSyllabus);

        /// <summary>
        /// Adds the chosen scale to the current syllabus and hides the add button.
        /// </summary>
        private void AddToSyllabus()
        {
            var scale = Scale();
            // Scale() gives -1 to a scale not in the syllabus; 0 lets the database give the new
            // row its id, as for a scale added from the key page.
            scale.Id = 0;
            DB.AddNewScale(DB.GetCurrentSyllabus().Id, scale);
            AddToSyllabusVisible = false;
        }

        private bool _addToSyllabusVisible;
        public bool AddToSyllabusVisible
        {
            get { return _addToSyllabusVisible; }
            set
            {
                _addToSyllabusVisible = value;
                RaisePropertyChanged("AddToSyllabusVisible");
            }
        }


        private Command _learnCommand;
        public Command LearnCommand => _learnCommand ?? new Command(() =>
        {
            // Sends the chosen scale with the application as sender; its Id is -1 when the current
            // syllabus holds no matching scale.
            MessagingCenter.Send(Application.Current, "LearnScale", Scale());
        });

        private Command _testCommand;
        public Command TestCommand => _testCommand ?? new Command(() =>
        {
            MessagingCenter.Send(Application.Current, "ShowTestMe", Scale());
        });

        private Command _noteCommand;
        public Command NoteCommand => _noteCommand ?? new Command(OnShowNotePicker);
        /// <summary>
        /// _noteList and _noteTypeList run in parallel: entry i of the display list names entry i
        /// of the value list, which is how OnShowNotePickerDone turns the picked index back into a
        /// note.
        /// </summary>
        private List<string> _noteList = new List<string>();
        private List<NoteEnum> _noteTypeList = new List<NoteEnum>();

        private Command _scaleCommand;
        public Command ScaleCommand => _scaleCommand ?? new Command(OnScalePicker);
        private List<string> _scaleList = new List<string>();
        private List<ScaleType> _scaleTypeList = new List<ScaleType>();

        private Command _octaveCommand;
        public Command OctaveCommand => _octaveCommand ?? new Command(OnOctavePicker);
        private List<string> _octaveList = new List<string>();
        private List<OctaveType> _octaveListType = new List<OctaveType>();

        private Command _octaveStartCommand;
        public Command OctaveStartCommand => _octaveStartCommand ?? new Command(OnOctaveStart);

        /// <summary>
        /// Toggles between the two starting octaves; any value other than LowestTonic becomes
        /// LowestTonic. OctaveStart is not part of the syllabus match, so the add button needs no
        /// recheck here.
        /// </summary>
        private void OnOctaveStart()
        {
            OctaveStart = OctaveStart == OctaveStart.LowestTonic ? OctaveStart.OneHigher : OctaveStart.LowestTonic;
        }

        private void OnShowNotePicker()
        {
            _noteList.Clear();
            _noteTypeList.Clear();
            // Enum values are taken in declaration order up to and including G_Sharp; any declared
            // after it are not offered.
            foreach (NoteEnum note in Enum.GetValues(typeof(NoteEnum)))
            {
                _noteTypeList.Add(note);
                // The second argument is true for non-minor scales, so one note can be spelt
                // differently for a major and a minor scale.
                _noteList.Add(ScaleLogic.GetAdjustedKey(note, !ScaleType.IsMinor()).DisplayableString());
                if (note == NoteEnum.G_Sharp)
                    break;
            }

            // The current note's position preselects the picker; IndexOf gives -1 if it is not in
            // the list.
            ShowPopupPicker(Strings.QuickStartNoteTitle, _noteList, _noteTypeList.IndexOf(Note), OnShowNotePickerDone);
        }

        private void OnShowNotePickerDone(int index)
        {
            Note = _noteTypeList[index];
            HidePopupPicker();
            // NoteString has no backing field, so changes that affect it are announced by hand;
            // the scale picker does the same because the spelling depends on the scale type.
            RaisePropertyChanged("NoteString");
            CheckAddToSyllVisibility();
        }

        /// <summary>
        /// Read-only text for the chosen note, spelt for the chosen scale type.
        /// </summary>
        public string NoteString
        {
            get { return ScaleLogic.GetAdjustedKey(Note, !ScaleType.IsMinor()).DisplayableString(); }
        }

        private void OnScalePicker()
        {
            _scaleList.Clear();
            _scaleTypeList.Clear();
            var settings = DB.GetSettings();
            foreach (ScaleType scaleType in Enum.GetValues(typeof(ScaleType)))
            {
                // Each minor form is offered only when its setting is on; every other type is
                // always listed.
                if (scaleType == ScaleType.MinorMelodicScale && !settings.UseMinorMelodic)
                    continue;

                if (scaleType == ScaleType.MinorHarmonicScale && !settings.UseMinorHarmonic)
                    continue;

                if (scaleType == ScaleType.MinorNaturalScale && !settings.UseMinorNatural)
                    continue;
                _scaleTypeList.Add(scaleType);
                _scaleList.Add(scaleType.DisplayableString());
            }

            ShowPopupPicker(Strings.QuickStartScaleTitle, _scaleList, _scaleTypeList.IndexOf(ScaleType), OnShowScalePickerDone);
        }

        private void OnShowScalePickerDone(int index)
        {
            ScaleType = _scaleTypeList[index];
            HidePopupPicker();
            RaisePropertyChanged("NoteString");
            CheckAddToSyllVisibility();
        }

        private void OnOctavePicker()
        {
            _octaveList.Clear();
            var octaves = Enum.GetValues(typeof(OctaveType));
            var octaveConvert = new ralnoVel.Core.Converter.OctaveTypeToStringConverter();
            foreach (OctaveType octave in octaves)
            {
                _octaveListType.Add(octave);
                // Each octave count is turned into text with the core converter under the current
                // UI culture, in enum order.
                _octaveList.Add((string)octaveConvert.Convert(octave, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture));
            }

            ShowPopupPicker(Strings.QuickStartOctaveTitle, _octaveList, _octaveListType.IndexOf(OctaveType), OnShowOctaveDone);
        }

        private void OnShowOctaveDone(int index)
        {
            OctaveType = _octaveListType[index];
            HidePopupPicker();
            CheckAddToSyllVisibility();
        }


        /// <summary>
        /// Searches the current syllabus for a scale with the same tonic, octave count and type;
        /// OctaveStart is not compared. If one is found, its id and syllabus id are reused. If none
        /// is found, both are -1: for example, G major over one octave in a syllabus without it
        /// gives Id -1. Slurred is always false, and the time signature follows the scale type.
        /// </summary>
        private SyllabusScale Scale()
        {
            var ssList = DB.GetCurrentSyllabus().Scales.Where(x => x.Tonic == Note && x.NumOctaves == OctaveType && x.Type == ScaleType);
            var id = ssList.Count() == 0 ? -1 : ssList.First().Id;
            var syllabusid = ssList.Count() == 0 ? -1 : ssList.First().SyllabusId;
            return new SyllabusScale
            {
                Id = id,
                NumOctaves = OctaveType,
                Tonic = Note,
                Type = ScaleType,
                TimeSig = ScaleType.TimeSigForScaleType(),
                SyllabusId = syllabusid,
                OctaveStart = OctaveStart,
                Slurred = false
            };
        }


        public QuickStartViewModel(bool designMode) : base(designMode)
        {
            // The label is built once, from the syllabus that is current at construction.
            AddToSyllabusLabel = string.Format(Strings.QuickStartAddToSyllabus, DB.GetCurrentSyllabus().Name);

            // Note, ScaleType, OctaveType and OctaveStart are restored from the saved record.
            var quickStart = DB.GetQuickStartRecord();
            // A saved record restores all four choices. Without one, G major over one octave is
            // used and OctaveStart keeps its default value.
            if (quickStart != null)
            {
                Note = quickStart.Note;
                ScaleType = quickStart.ScaleType;
                OctaveType = quickStart.OctaveType;
                OctaveStart = quickStart.OctaveStart;
            }
            else
            {
                Note = NoteEnum.G;
                ScaleType = ScaleType.MajorScale;
                OctaveType = OctaveType.Octave1;
            }
            CheckAddToSyllVisibility();
        }

        /// <summary>
        /// Resolved on every use rather than held.
        /// </summary>
        private IDatabaseService DB => DatabaseService.Instance();

        private void CheckAddToSyllVisibility()
        {
            // Same match as Scale(): tonic, octave count and type.
            var allScales = DB.GetCurrentSyllabus().Scales.Where(x => x.Tonic == Note && x.NumOctaves == OctaveType && x.Type == ScaleType);
            var numScales = allScales.Count();
            AddToSyllabusVisible = numScales == 0;
        }
    }
}
