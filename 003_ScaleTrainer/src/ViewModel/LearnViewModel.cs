/*
 * Runs the scale-learning screen: it builds the notes of the chosen syllabus scale in an octave
 * that fits the current instrument's tuning and fret range, listens to the microphone, and turns
 * each note green when the player hits it in tune. SetScale must run before the fret, options and
 * recording paths, since they all read _ss and the Notes it fills. SetScale also restores and
 * saves per-user display preferences and a stored octave/minimum-fret adjustment. Recording goes
 * OnRecordCommand, then DoStartRecord, which wires an audio source to a pitch-detection sink with
 * this view model as listener; NewPitches feeds a NotesFilter whose DigestsUpdated handler matches
 * digests against Notes. The options picker writes display choices through Update to both
 * per-scale prefs and global settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralnoVel.Core;
using ralnoVel.Core.Audio;
using ralnoVel.Core.Audio.Interfaces;
using ralnoVel.Core.Audio.Sink;
using ralnoVel.Core.Control.PopupMultiPicker;
using ralnoVel.Core.Extensions;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Services.AudioPitchDetection;
using ralnoVel.Core.Enums.Music;
using ScaleTrainer.Config;
using ScaleTrainer.Database;
using ScaleTrainer.Database.Extensions;
using ScaleTrainer.Extensions;
using Xamarin.Forms;

namespace ScaleTrainer.ViewModel
{
    /// <summary>
    /// Acts as the pitch-detection listener, because DoStartRecord sets sink.Listener to this
    /// instance, so NewPitches receives detected pitches while recording.
    /// </summary>
    public class LearnViewModel : BasePlayerViewModel
    {
        #region Members

        /// <summary>
        /// Notes currently on the score
        /// </summary>
        private ralnoVel.Core.Model.ObservableCollectionFast<ColoredNote> _notes;

        /// <summary>
        /// Simple notes representing the tuning.
        /// </summary>
        private ObservableCollectionFast<SimpleNote> _stringNotes;

        /// <summary>
        /// Strings to ignore in the fingerboard, stored as simple notes.
        /// </summary>
        private ObservableCollectionFast<SimpleNote> _ignoreStrings;

        /// <summary>
        /// The time signature to use for the player.
        /// </summary>
        private TimeSig _timeSig;

        /// <summary>
        /// The text on the record button.
        /// </summary>
        private string _recordText;

        /// <summary>
        /// Text for the restart button, set once in the constructor.
        /// </summary>
        private string _restartNextText;

        /// <summary>
        /// Starts at 1, but the constructor replaces it straight away with the stored scale factor
        /// for the current orientation.
        /// </summary>
        private double _customScale = 1;

        #endregion

        #region Public Events

        /// <summary>
        /// Event raised when the options picker has been updated.
        /// </summary>
        public EventHandler FingerboardChanged;

        #endregion


        /// <summary>
        /// Temporary list of picker options for the learn control.
        /// </summary>
        private readonly List<PickerOption> _initialParams = new List<PickerOption>();

        /// <summary>
        /// Temporary list of picker options for the learn control.
        /// </summary>
        private readonly List<PickerOption> _opts = new List<PickerOption>();


        /// <summary>
        /// Gets the name of the current page, for analytics.
        /// </summary>
        public override string PageName()
        {
            return FirebaseConstants.LearnPage;
        }

        /// <summary>
        /// Device.OnPlatform picks the iOS id, the Android id, or null on any other platform; with
        /// ads off the id is an empty string.
        /// </summary>
        public string BannerUnitId => ShowAds ? Device.OnPlatform(AdConfig.LearnBannerIdIOS, AdConfig.LearnBannerIdDroid, null) : "";

        /// <summary>
        /// Notes currently on the score
        /// </summary>
        public ObservableCollectionFast<ColoredNote> Notes
        {
            get => _notes;
            set
            {
                _notes = value;
                RaisePropertyChanged(() => Notes);
            }
        }

        /// <summary>
        /// Simple notes representing the tuning.
        /// </summary>
        public ObservableCollectionFast<SimpleNote> StringNotes
        {
            get => _stringNotes;
            set
            {
                _stringNotes = value;
                RaisePropertyChanged(() => StringNotes);
            }
        }

        /// <summary>
        /// Strings to ignore in the fingerboard, stored as simple notes.
        /// </summary>
        public ObservableCollectionFast<SimpleNote> IgnoreStrings
        {
            get => _ignoreStrings;
            set
            {
                _ignoreStrings = value;
                RaisePropertyChanged(() => IgnoreStrings);
            }
        }


        /// <summary>
        /// The time signature to use for the player.
        /// </summary>
        public TimeSig TimeSig
        {
            get => _timeSig;
            // Unlike the other properties, this setter raises no change notification.
            set => _timeSig = value;
        }

        /// <summary>
        /// The text on the record button.
        /// </summary>
        public string RecordText
        {
            get => _recordText;
            set
            {
                _recordText = value;
                RaisePropertyChanged(()=>RecordText);
            }
        }

        public double CustomScale
        {
            get => _customScale;
            set
            {
                _customScale = value;
                RaisePropertyChanged(()=>CustomScale);
                // Each set also stores the factor for the current orientation, so a value loaded
                // by the IsPortrait setter is written straight back.
                DB.SetScaleFactor(IsPortrait, true, (float)CustomScale);
            }
        }

        public string RestartNextText
        {
            get => _restartNextText;
            set
            {
                _restartNextText = value;
                RaisePropertyChanged(()=>RestartNextText);
            }
        }

        public int MinTabFret
        {
            get=>_minTabFret;
            set
            {
                _minTabFret = value;
                RaisePropertyChanged(()=>MinTabFret);
                // At fret 0 the decrement button is dimmed, because OnDecMinFret will not go below 0.
                // The increment button is dimmed once MaxTabFret is reached.
                if (MinTabFret == 0)
                {
                    // At fret 0 the label shows the "all frets" text instead of a fret number.
                    MinFretString = Resources.Strings.TabMinFretAll;
                    DecOpacity = 0.5f;
                    // IncOpacity compares against MaxTabFret, which must already be set; with
                    // MinTabFret 0 and MaxTabFret 12 it is 1, and with MaxTabFret 0 it is 0.5.
                    IncOpacity = MinTabFret < MaxTabFret ? 1f : 0.5f;
                }
                else
                {
                    // For example, MinTabFret 3 fills the TabMinFret format with 3.
                    MinFretString = string.Format(Resources.Strings.TabMinFret, MinTabFret);
                    DecOpacity = 1;
                    IncOpacity = MinTabFret < MaxTabFret ? 1f : 0.5f;
                }
            }
        }

        public int MaxTabFret
        {
            get=>_maxTabFret;
            set
            {
                _maxTabFret = value;
                // Does not recompute IncOpacity. That happens in the MinTabFret setter, which is
                // why the constructor assigns MaxTabFret first.
                RaisePropertyChanged(()=>MaxTabFret);
            }
        }

        /// <summary>
        /// Is -1 when no note is targeted, 0 when recording starts, and moves to i + 1 as note i is
        /// matched in tune.
        /// </summary>
        public int NextNoteIndex
        {
            get=>_nextNoteIndex;
            set
            {
              _nextNoteIndex = value;
              RaisePropertyChanged(()=>NextNoteIndex);
            }
        }

        public bool ShowScore
        {
            get=>_showScore;
            set
            {
                _showScore = value;
                RaisePropertyChanged(()=>ShowScore);
            }
        }

        public bool ShowTab
        {
            get=>_showTab;
            set
            {
                _showTab = value; 
                RaisePropertyChanged(()=>ShowTab);
                // ShowAnyFingerboard is derived from this flag and ShowFingerboard, so both
                // setters raise it.
                RaisePropertyChanged(()=>ShowAnyFingerboard);
            }
        }

        public bool ShowFingerboard
        {
            get=>_showFingerboard;
            set
            {
                _showFingerboard = value;
                RaisePropertyChanged(()=>ShowFingerboard);
                RaisePropertyChanged(()=>ShowAnyFingerboard);
            }
        }


        public bool ShowKeyboard
        {
            get=>_showKeyboard;
            set
            {
                _showKeyboard = value;
                RaisePropertyChanged(()=>ShowKeyboard);
            }
        }



        public float IncOpacity
        {
            get => _incOpacity;
            set
            {
                _incOpacity = value;
                RaisePropertyChanged(()=>IncOpacity);
            }
        }

        public float DecOpacity
        {
            get => _decOpacity;
            set
            {
                _decOpacity = value;
                RaisePropertyChanged(()=>DecOpacity);
            }
        }

        /// <summary>
        /// Computed on each read and has no backing field.
        /// </summary>
        public bool ShowAnyFingerboard => ShowFingerboard || ShowTab;

        public string MinFretString
        {
            get => _minFretString;
            set
            {
                _minFretString = value;
                RaisePropertyChanged(()=>MinFretString);
            }
        }



        /// <summary>
        /// Both commands are created only outside design mode.
        /// </summary>
        public Command IncMinFret { get; private set; }
        public Command DecMinFret { get; private set; }


        /// <summary>
        /// Gets the command to run when the user wants to change which play area to display(options menu). 
        /// </summary>
        public Command OptionsCommand { get; private set; }

        public override bool IsPortrait
        {
            get => base.IsPortrait;
            set
            {
                base.IsPortrait = value;
                // On each orientation change, reloads the stored scale factor for the new
                // orientation through CustomScale, so bindings are notified.
                CustomScale = DB.GetScaleFactor(IsPortrait, true);
            }
        }




        #region Constructor

        /// <summary>
        /// In design mode, only the scale factor, CenterItem and button texts are set. Collections,
        /// commands and Key stay unset.
        /// </summary>
        public LearnViewModel(bool designMode) : base(designMode)
        {

            // Used in DoStartRecord to size the sink's buffer per digest tick.
            samplerate = 44100;
            CustomScale = DB.GetScaleFactor(IsPortrait, true);
            // -1 means no note is centred in the score view.
            CenterItem = -1;
            if (!designMode)
            {
                Notes = new ObservableCollectionFast<ColoredNote>();
                // G major is a placeholder key until SetScale replaces it with the scale's own
                // key.
                Key = new MusicKey {Note = NoteEnum.G, Type = KeyType.Major};
                OptionsCommand = new Command(OnOptionsCommand);
                PreviewCommand = new Command(OnPreviewCommand);
                // The lambda adapts the Task-returning OnRecordCommand to Command's action; the
                // returned Task is ignored.
                RecordCommand = new Command(()=>OnRecordCommand());
                NoteComment = Resources.Strings.LearnPrompt;
                StringNotes = new ObservableCollectionFast<SimpleNote>();
                // The current user's instrument supplies the tuning, maximum fret and ignored
                // strings that FindBestOctaveOffset uses in SetScale.
                var inst = DB.InstrumentById(DB.GetCurrentUser().Instrument);
                StringNotes.AddRange(inst.Tuning);
                MaxTabFret = inst.MaxFret;
                IgnoreStrings = new ObservableCollectionFast<SimpleNote>();
                IgnoreStrings.AddRange(inst.IgnoreStrings);
                // Assigned after MaxTabFret so the setter computes the label and button opacities
                // against the real maximum.
                MinTabFret = 0;
                NextNoteIndex = -1;
                IncMinFret = new Command(OnIncMinFret);
                DecMinFret = new Command(OnDecMinFret);
            }
            PreviewBtnText = Resources.Strings.PreviewStart;
            RecordText = Resources.Strings.RecordStart;
            RestartNextText = CoreStrings.BtnRestart;
        }

        /// <summary>
        /// Returns true unconditionally. OnOptionsCommand and SetScale branch on it.
        /// </summary>
        private bool HasUnlockedTabs()
        {
            return true;
        }

        #endregion


        /// <summary>
        /// Called when the user wants to change which panel to display, i.e. play area
        /// </summary>
        private void OnOptionsCommand()
        {
            // When no IFeatures service is registered, the picker opens directly.
            if (DependencyService.Get<IFeatures>() == null)
            {
                ShowFingerPicker();   // testing mode allows all
                return;
            }
            // get current prefs

            var s = _ss;
            var sku = DependencyService.Get<IFeatures>().InAppFingerboardSku;
            if (HasUnlockedTabs())
            {
                ShowFingerPicker();
            }
            else // see if the user wants to use 1 free tab/fing play area before needing to purchase
            {
                var userId = DB.GetCurrentUser().Id;
                var instId = DB.GetCurrentUser().Instrument;
                var prefs = DB.GetUserInstrumentPrefs(userId, instId, s.Id);
                if (prefs == null) // if we havent created for this data, see if the user has any other free data to use
                {
                    var inuse = DB.GetUserInstrumentPrefs(userId);
                    if (inuse.Count >= 1)
                    {
                        // show popup that they have used the 1st free time
                        ShowPopup(Resources.Strings.LearnPopupTitle, Resources.Strings.LearnPopupUsed, CoreStrings.BtnBuy, () =>
                        {
                            MessagingCenter.Send(Application.Current, "PurchaseTabs");
                        }, CoreStrings.BtnBack, () =>
                        {
                        });
                    }
                    else
                    {
                        ShowPopup(Resources.Strings.LearnPopupTitle, Resources.Strings.LearnPopupToBuy, CoreStrings.BtnTry, () =>
                        {
                            var newPrefs = new UserInstrumentPrefs {InstrumentId = instId, ScaleId = _ss.Id, ShowScore = true, UserId = userId};
                            // add the free one, then try the options command again
                            DB.AddUserInstrumentPrefs(newPrefs);
                            // recurse, this time, we should go to the option of buying
                            OnOptionsCommand();
                        }, CoreStrings.BtnBuy, () =>
                        {
                            MessagingCenter.Send(Application.Current, "PurchaseTabs");
                        },
                            CoreStrings.BtnBack, () =>
                            {
                            });
                    }
                }
                else // if this was already 1 of the 2 used
                {
                    if (prefs.ScaleId == _ss.Id && prefs.UserId == userId && prefs.InstrumentId == instId)
                    {
                        ShowFingerboard = prefs.ShowFingerboard;
                        ShowKeyboard = prefs.ShowKeyboard;
                        ShowScore = prefs.ShowScore;
                        ShowTab = prefs.ShowTab;
                        ShowFingerPicker();
                    }
                    else
                    {
                        // fallback for some strange behaviours creeping in, just reset to minimal
                        ShowScore = true;
                        ShowFingerboard = ShowTab = ShowKeyboard = false;
                    }
                }
            }
        }


        /// <summary>
        /// Makes sure a prefs row exists for user, instrument and scale, because Update later reads
        /// it without a null check. It then offers Notes plus only the display areas the instrument
        /// supports, and snapshots their states so Cancel can restore them.
        /// </summary>
        private void ShowFingerPicker()
        {
            var user = DB.GetCurrentUser();
            var prefs = DB.GetUserInstrumentPrefs(user.Id, user.Instrument, _ss.Id);
            if (prefs == null)
            {
                prefs = new UserInstrumentPrefs {ShowScore = true, ScaleId = _ss.Id, InstrumentId = user.Instrument, UserId = user.Id};
                DB.AddUserInstrumentPrefs(prefs);
            }

            var instr = DB.GetAllInstruments().FirstOrDefault(t => t.Id == DB.GetCurrentUser().Instrument);
            // Both lists are reused fields, cleared so options from an earlier opening or another
            // instrument don't carry over.
            _opts.Clear();
            _initialParams.Clear();
            _opts.Add(new PickerOption(Resources.Strings.BtnNotes, prefs.ShowScore));
            if (instr.SupportsTab) _opts.Add(new PickerOption(Resources.Strings.BtnTabulature, prefs.ShowTab));
            if (instr.SupportsFingerboard) _opts.Add(new PickerOption(Resources.Strings.BtnFingerboard, prefs.ShowFingerboard));
            if (instr.SupportsKeyboard) _opts.Add(new PickerOption(Resources.Strings.BtnKeyboard, prefs.ShowKeyboard));
            foreach (PickerOption opt in _opts)
            {
                // Copy snapshots each option's initial Checked state into _initialParams; the
                // picker itself is handed _opts.
                _initialParams.Add(opt.Copy());
            }

            ShowPopupMultiPicker(Resources.Strings.LearnPopupTitle, Resources.Strings.LearnPopupShortMsg, _opts, CoreStrings.BtnOk, () =>
            {
                // An area counts as chosen only if its option was offered and is checked. For an
                // instrument without keyboard support, no Keyboard option exists, so keyboard is
                // passed as false.
                Update(
                        _opts.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnNotes)) != null &&
                            _opts.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnNotes)).Checked,
                        _opts.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnTabulature)) != null &&
                            _opts.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnTabulature)).Checked,
                        _opts.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnFingerboard)) != null &&
                            _opts.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnFingerboard)).Checked,
                        _opts.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnKeyboard)) != null &&
                            _opts.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnKeyboard)).Checked);
                HidePopupMultiPicker();
                // FingerboardChanged is raised only on OK, not on Cancel.
                FingerboardChanged?.Invoke(this, null);
            }, CoreStrings.BtnCancel, () =>
            {
                // Cancel writes the snapshot values back through Update, so the database also ends
                // up with the original choices.
                Update(
                        _initialParams.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnNotes)) != null &&
                            _initialParams.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnNotes)).Checked,
                        _initialParams.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnTabulature)) != null &&
                            _initialParams.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnTabulature)).Checked,
                        _initialParams.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnFingerboard)) != null &&
                            _initialParams.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnFingerboard)).Checked,
                        _initialParams.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnKeyboard)) != null &&
                            _initialParams.FirstOrDefault(t => t.Name.Equals(Resources.Strings.BtnKeyboard)).Checked);
                HidePopupMultiPicker();
            });


        }


        /// <summary>
        /// Saves the chosen display areas to the per-scale prefs row and to global settings, and
        /// mirrors them in the Show* properties. If tab, fingerboard and keyboard are all off,
        /// score is forced on: Update(false, false, false, false) shows the score. A prefs row for
        /// the current user, instrument and scale must already exist.
        /// </summary>
        private void Update(bool score, bool tab, bool finger, bool keyboard)
        {
            if (!tab && !finger && !keyboard) score = true;
            var user = DB.GetCurrentUser();
            var prefs = DB.GetUserInstrumentPrefs(user.Id, user.Instrument, _ss.Id);
            ShowScore = prefs.ShowScore = score;
            ShowTab = prefs.ShowTab = tab;
            ShowFingerboard = prefs.ShowFingerboard = finger;
            ShowKeyboard = prefs.ShowKeyboard = keyboard;
            DB.UpdateUserInstrumentPrefs(prefs);
            var current_options = DB.GetSettings();
            current_options.ShowScore = score;
            current_options.ShowFingerboard = finger;
            current_options.ShowKeyboard = keyboard;
            current_options.ShowTab = tab;
            DB.UpdateSettings(current_options);
        }

        /// <summary>
        /// Has no upper bound here. SetScale(_ss, true) recomputes the octave, and if no fit exists
        /// at the new fret it steps MinTabFret back by one and dims the increment button. For
        /// example, at 5 with no fit at 6, it ends at 5 again.
        /// </summary>
        private void OnIncMinFret()
        {
            MinTabFret++;
            // buttonPress true keeps the value just changed instead of reloading the stored
            // MinFret, and skips raising FingerboardChanged.
            SetScale(_ss, true);
        }

        private void OnDecMinFret()
        {
            // Clamps at 0, but SetScale still runs so the notes and stored adjustment are
            // refreshed.
            if (MinTabFret > 0)
            {
                MinTabFret--;
            }
            SetScale(_ss, true);
        }

        #region Private Methods

        /// <summary>
        /// Toggles recording. Stopping halts the source and clears matching state. Starting sets
        /// NextNoteIndex to 0 and returns early, with IsRecording unchanged, if DoStartRecord
        /// fails. It always returns a completed Task of false.
        /// </summary>
        protected override Task OnRecordCommand()
        {
            if (IsRecording)
            {
                _src.Stop();
                ResetRecordingState();
            }
            else
            {
                NextNoteIndex = 0;
                if (!DoStartRecord())
                {
                   	// Puts the index back to "none" because no recording began.
                   	NextNoteIndex = -1;
                    return Task.FromResult(false);
                }
 
            }
            // Flipped only after a successful start or after a stop, so the button text below
            // follows the real state.
            IsRecording = !IsRecording;
            RecordText = IsRecording ? Resources.Strings.RecordStop : Resources.Strings.RecordStart;
            return Task.FromResult(false);
        }

        /// <summary>
        /// Clears the digests and filter, turns every note back to black and re-raises Notes so the
        /// score redraws, and clears the target index.
        /// </summary>
        private void ResetRecordingState()
        {
            Digests.Clear();
            _filter.Reset();
            foreach (ColoredNote cn in Notes)
            {
                cn.NoteColor = Color.Black;
            }
            RaisePropertyChanged(()=>Notes);
            NextNoteIndex = -1;
        }


        /// <summary>
        /// Builds the recording pipeline: the audio source, a pitch-detection sink that reports to
        /// this instance, and a fresh NotesFilter whose DigestsUpdated handler grades the notes.
        /// The sink is attached to the source before the source starts. Returns false without
        /// starting when microphone permission is missing.
        /// </summary>
        private bool DoStartRecord()
        {
            _src = DependencyService.Get<IAudioRecordSource>();
            _src.Config = AudioConfig;
            if (!_src.CheckHasPermission())
            {
                // The request's callback calls OnRecordCommand again, so granting permission
                // re-enters the start path.
                _src.RequestPermission(()=>OnRecordCommand(), null);
                return false;
            }
            var sink = DependencyService.Get<AudioPitchDetectionSink>();
            sink.Config = AudioConfig;
            sink.Listener = this;
            // For example, with 40 digest ticks per second, 44100 / 40 gives 1102 samples after
            // integer division.
            sink.RequiredBufferSize = samplerate / (int)DigestTicksPerSecond; // this nearly the size of 1 40th of a second
            sink.RequiredMinVolume = MinVolume;
            // A new filter is created for each recording and is given _digests by reference.
            _filter = new NotesFilter(DigestTicksPerSecond, ref _digests, true);
            _filter.TicksDivider = 40; // 1 second divided into this many 'ticks', i.e. 40 will be 25mS per tick
            _filter.MinimumVolume = MinVolume;
            _filter.NoiseFilter = MinNoise; // tighten up the notes perhaps
            _filter.DropUntunedPc = TUNING_PC;
            // Runs each time the filter updates its digests and grades the notes against them.
            _filter.DigestsUpdated += (sender, args) =>
            {
                RaisePropertyChanged(()=>Digests);
                var needsUpdate = false;
                List<Digest> ds = new List<Digest>();
                // Works on a copy, so removing entries while matching leaves Digests untouched.
                ds.AddRange(Digests);
                int nextCenter = -1;
                // Walks the notes in order. Each note consumes digests from the front until one
                // matches in tune, and consumed digests are not offered to later notes. With notes
                // G, A, B and digests [G in tune, B in tune], G turns green, A consumes B and
                // shows the "expecting" message, and B gets no digest, so it stays black.
                for (int i = 0; i < Notes.Count; i++)
                {
                    ColoredNote cn = Notes[i];
                    while (ds.Count > 0)
                    {
                        var lastOne = ds.Count == 1;
                        Digest d = ds[0];
                        ds.RemoveAt(0);
                        if (d.MatchesNote(cn))
                        {
                            // Values from 100 − TUNING_PC to 100 + TUNING_PC count as in tune. If
                            // TUNING_PC were 10, 92 passes, while 85 is flat and 115 is sharp.
                            double centitones_sharp = d.AvgCloseness;
                            if (centitones_sharp >= 100f - TUNING_PC && centitones_sharp <= 100f + TUNING_PC)
                            {
                                // success
                                needsUpdate =  needsUpdate || cn.NoteColor != Color.LimeGreen;
                                // The final note has no following index, so a match there leaves
                                // nextCenter unchanged.
                                if (needsUpdate && i<Notes.Count-1)
                                {
                                    nextCenter = i + 1;
                                    NextNoteIndex = nextCenter;
                                }
                                
                                cn.NoteColor = Color.LimeGreen;
                                // Praise is shown only when the match came from the last remaining
                                // digest.
                                if (lastOne) NoteComment = Resources.Strings.LearnRight;
                                if (Notes.All(n => n.NoteColor == Color.LimeGreen)) 
                                {
                                    // Called as soon as every note is green; it sets the
                                    // completion message after stopping.
                                    FinishedPlaying();
                                }
                                break;
                            }
                            else if (lastOne)
                            {
                                // inside the matcher, but not tuned
                                if (centitones_sharp < 100f - TUNING_PC)
                                {
                                    // Flat and sharp hints are given only when the last remaining
                                    // digest had the right pitch but was out of tune.
                                    NoteComment = Resources.Strings.LearnFlat;
                                }
                                else if (centitones_sharp > 100f + TUNING_PC)
                                {
                                    NoteComment = Resources.Strings.LearnSharp;
                                }
                            }
                        }
                        else if (lastOne)
                        {
                            // expecting a note, but not found?
                            if (cn.NoteValue.HasValue)
                            {
                                if (d.Note.NoteValue.HasValue)
                                {
                                    var n1 = cn.NoteValue.Value.DisplayableString();
                                    var n2 = d.Note.NoteValue.Value.DisplayableString();
                                    // Octave numbers are appended to both names only when the
                                    // octaves differ, so two notes with the same name can still be
                                    // told apart.
                                    if (cn.Octave != d.Note.Octave)
                                    {
                                        n1 = n1 + cn.Octave;
                                        n2 = n2 + d.Note.Octave;
                                    }
                                    NoteComment = string.Format(Resources.Strings.LearnExpecting, n1, n2);
                                }
                            }
                        }
                    }
                }
                // Only when a note newly turned green does this re-raise Notes and move
                // CenterItem. CenterItem can become -1 if the only new match was the final note.
                if (needsUpdate)
                {
                    RaisePropertyChanged(()=>Notes);
                    CenterItem = nextCenter;
                }
            };
            sink.SetSource(_src);
            // Starting the source is the last step, after the sink and filter are fully
            // configured.
            _src.Start();
            return true;
        }

        private void FinishedPlaying()
        {
            StopRecordingAndReset();
            NoteComment = Resources.Strings.LearnComplete;
        }

        /// <summary>
        /// Logs each detected pitch through the platform debug service, then hands the list to the
        /// filter, which may raise DigestsUpdated.
        /// </summary>
        public override void NewPitches(List<DetectedNote> pitches)
        {
            DependencyService.Get<IPlatformDebug>().Error("PITCHES ----------------------");
            foreach (DetectedNote detected_note in pitches)
            {
                DependencyService.Get<IPlatformDebug>().Error("PITCHES " + detected_note.NoteValue + " " + detected_note.Octave + " " + detected_note.Closeness);
            }
            _filter.AddNotes(pitches);
        }

        /// <summary>
        /// Sets the current scale up, NB wont do anything unless the view model is initialised
        /// </summary>
        /// <param name="ss">SyllabusScale.</param>
        public void SetScale(SyllabusScale ss, bool buttonPress = false)
        {
            // NB this method is group and central to so many things, it needs double checking if refactoring anything
            _ss = ss;

            // The time signature comes from the scale type and the key from the scale itself.
            TimeSig = _timeSig = _ss.Type.TimeSigForScaleType();
            Key = _ss.GetKey();


            // The stored minimum fret is restored only for non-button calls; button presses keep
            // the value just changed.
            if (!buttonPress)
            {
                var update = DB.GetScaleUpdate(DB.GetCurrentUserId(), _ss.Id, DB.GetCurrentUser().Instrument);
                if (update != null)
                {
                    MinTabFret = update.MinFret;
                }
            }
            var user = DB.GetCurrentUser();
            var prefs = DB.GetUserInstrumentPrefs(user.Id, user.Instrument, _ss.Id);
            // Since HasUnlockedTabs returns true, a missing prefs row is created with only the
            // score shown.
            if (prefs == null && HasUnlockedTabs())
            {
                prefs = new UserInstrumentPrefs { ShowScore = true, ScaleId = _ss.Id, InstrumentId = user.Instrument, UserId = user.Id };
                DB.AddUserInstrumentPrefs(prefs);
            }
            if (prefs != null)
            {
                ShowScore = prefs.ShowScore;
                ShowTab = prefs.ShowTab;
                ShowFingerboard = prefs.ShowFingerboard;
                ShowKeyboard = prefs.ShowKeyboard;
                if (!buttonPress)
                {
                    // Hosts are notified of a display change only when the scale is loaded, not on
                    // fret button presses.
                    FingerboardChanged?.Invoke(this, null);
                }
            }
            else ShowScore = true;


            // add the octave differences here, this will mean that all the rest of the methods will see this as a normal set of notes
            if (user != null)
            {
                var instr = DB.InstrumentById(user.Instrument);
                if (instr != null)
                {
                    var scalesettings = DB.GetSettings();
                    // The notes depend on the instrument and on the LongTonic setting.
                    List<MusicNote> notes = _ss.NotesForScale(instr, scalesettings.LongTonic);
                    // Finds an octave shift that lets the notes fit the tuning, ignored strings
                    // and fret range; int.MaxValue means no fit.
                    var octaveOffset = notes.FindBestOctaveOffset( StringNotes, IgnoreStrings, MinTabFret, MaxTabFret);
                    if(octaveOffset == int.MaxValue)
                    {
                        // Steps MinTabFret back through its setter, which also resets the label
                        // and button opacities.
                        if (MinTabFret > 0) MinTabFret--;
                        // cant find sufficient fit in the restricted options
                        if (Notes.Count > 0)
                        {
                            octaveOffset = Notes[0].Octave - notes[0].Octave; // if we are on a default scale, make sure we stay in the same octave as the core scale (because we havent been able to run the finder yet)
                            // Set after the MinTabFret setter, which would otherwise have restored
                            // the increment button's opacity.
                            IncOpacity = 0.5f;
                        }
                        else octaveOffset = 0;

                    }
                    var newNotes = new List<ColoredNote>();
                    foreach (MusicNote n in notes)
                    {
                        // The MusicNote objects returned by NotesForScale are shifted in place.
                        // For example, an offset of -1 moves a note from octave 4 to octave 3.
                        n.Octave += octaveOffset;
                        newNotes.Add(new ColoredNote(n, Color.Black));
                    }
                    // A ScaleUpdate row exists only while the offset or minimum fret is non-zero.
                    // It is removed when both are zero, rewritten only when a value changed, and
                    // added otherwise. For example, offset -1 with MinTabFret 0 and no row adds
                    // one.
                    var update = DB.GetScaleUpdate(DB.GetCurrentUserId(), _ss.Id, DB.GetCurrentUser().Instrument);
                    if (octaveOffset == 0 && MinTabFret == 0)
                    {
                        if (update != null) DB.RemoveScaleUpdate(update);
                    }
                    else if (update != null)
                    {
                        if (update.OctaveOffset != octaveOffset || update.MinFret != MinTabFret)
                        {
                            update.OctaveOffset = octaveOffset;
                            update.MinFret = MinTabFret;
                            DB.ReplaceScaleUpdate(update);
                        }
                    }
                    else
                    {
                        update = new ScaleUpdate { InstrumentId = DB.GetCurrentUser().Instrument, OctaveOffset = octaveOffset, ScaleId = _ss.Id, UserId = DB.GetCurrentUserId(), MinFret = MinTabFret};
                        DB.AddScaleUpdate(update);
                    }
                    // The same collection instance is cleared and refilled, so existing bindings
                    // to Notes keep working.
                    Notes.Clear();
                    Notes.AddRange(newNotes);
                    RaisePropertyChanged(()=>Notes);
                    // Refreshes the displayed scale name from the new scale's summary.
                    ScaleName = _ss.Summary();
                }
            }
        }


        #endregion



        #region Memebers
        #pragma warning disable 414
        /// <summary>
        /// Warning 414 (field assigned but its value never used) is suppressed for these backing
        /// fields.
        /// </summary>
        private int _minTabFret;
        private int _maxTabFret;
        private int _nextNoteIndex;
        private bool _showScore;
        private bool _showTab;
        private bool _showFingerboard;
        private bool _showKeyboard;
        private float _incOpacity;
        private float _decOpacity;
        private string _minFretString;

        #pragma warning restore 414
        #endregion
    }
}
