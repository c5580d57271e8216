/*
 * Shared view-model base for pages that record audio and show detected pitches. In the constructor
 * it loads the current user's instrument to set clef, octave offset, background image and tick
 * rate, then builds 16-bit mono 22050 Hz audio settings. Derived classes supply recording through
 * OnRecordCommand and receive pitch lists through NewPitches. Changes to the noise and volume
 * thresholds call the UpdateModel hook. Preview playback writes the scale to a temporary MIDI file
 * and plays it; one completion callback deletes the file and resets the playing state.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using ralnoVel.Core;
using ralnoVel.Core.Audio;
using ralnoVel.Core.Audio.Interfaces;
using ralnoVel.Core.Audio.Sink;
using ralnoVel.Core.Enums;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services;
using ralnoVel.Core.Services.AudioPitchDetection;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Config;
using ScaleTrainer.Database;
using ScaleTrainer.Enums;
using ScaleTrainer.Extensions;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using Xamarin.Forms;

namespace ScaleTrainer.ViewModel
{
    public abstract class BasePlayerViewModel : BaseViewModel, IAudioPitchListener
    {
        /// <summary>
        /// Capture format: 22050 samples per second, 2 bytes (16-bit) per sample, one channel; the
        /// constructor copies these into AudioConfig, and MinDtpsForInstrument uses the sample
        /// rate.
        /// </summary>
        protected int samplerate = 22050;
        protected int bytesPerChannel = 2;
        protected int channels = 1;

        protected float TUNING_PC = 2.0f;
        protected SyllabusScale _ss;
        protected NotesFilter _filter;
        protected IAudioSource _src;
        private ClefType _barType;
        private bool _isRecording;
        private int _centerItem;
        private MusicKey _musicKey;
        private float _digestTicksPerSecond;
        private int _instrumentOctaveOffset = 0;
        private int _minNoise;
        private double _minVolume;
        protected ObservableCollectionFast<Digest> _digests;
        private string _scaleName;
        private string _noteComment;
        private string _backgroundImage;
        private string _previewBtnText;
        protected ISimpleAudioPlayer _player;
        private bool _isPlaying;
        private string _midiFilename;

        /// <summary>
        /// Receives detected pitches as the audio pitch listener; each derived page decides how to
        /// show or score them.
        /// </summary>
        public abstract void NewPitches(List<DetectedNote> pitches);

        public ClefType BarType
        {
            get { return _barType; }
            set
            {
                if (_barType != value)
                {
                    _barType = value;
                    RaisePropertyChanged(() => BarType);
                }
            }
        }

        /// <summary>
        /// The setter does not compare with the old value, so every assignment clears NoteComment
        /// and raises a change notification, even when the state is unchanged.
        /// </summary>
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                _isRecording = value;
                RecordingStateChanged();
                RaisePropertyChanged(() => IsRecording);
            }
        }

        public int CenterItem
        {
            get { return _centerItem; }
            set
            {
                _centerItem = value;
                RaisePropertyChanged(() => CenterItem);
            }
        }

        public MusicKey Key
        {
            get { return _musicKey; }
            set
            {
                _musicKey = value;
                RaisePropertyChanged(() => Key);
            }
        }

        public float DigestTicksPerSecond
        {
            get { return _digestTicksPerSecond; }
            set
            {
                _digestTicksPerSecond = value;
                RaisePropertyChanged(() => DigestTicksPerSecond);
            }
        }

        public int InstrumentOctaveOffset
        {
            get { return _instrumentOctaveOffset; }
            set
            {
                _instrumentOctaveOffset = value;
                RaisePropertyChanged(() => InstrumentOctaveOffset);
            }
        }

        /// <summary>
        /// Unlike MinVolume, assigning the current value returns early, so UpdateModel runs only on
        /// a real change.
        /// </summary>
        public int MinNoise
        {
            get { return _minNoise; }
            set
            {
                if (_minNoise == value)
                {
                    return;
                }
                _minNoise = value;
                RaisePropertyChanged(() => MinNoise);
                UpdateModel();
            }
        }

        public double MinVolume
        {
            get { return _minVolume; }
            set
            {
                _minVolume = value;
                RaisePropertyChanged(() => MinVolume);
                UpdateModel();
            }
        }

        public ObservableCollectionFast<Digest> Digests
        {
            get { return _digests; }
            set
            {
                _digests = value;
                RaisePropertyChanged(() => Digests);
            }
        }

        public string ScaleName
        {
            get { return _scaleName; }
            set
            {
                _scaleName = value;
                RaisePropertyChanged(() => ScaleName);
            }
        }

        public string NoteComment
        {
            get { return _noteComment; }
            set
            {
                _noteComment = value;
                RaisePropertyChanged(() => NoteComment);
            }
        }

        public string BackgroundImage
        {
            get { return _backgroundImage; }
            set
            {
                _backgroundImage = value;
                RaisePropertyChanged(() => BackgroundImage);
            }
        }

        public string PreviewBtnText
        {
            get { return _previewBtnText; }
            set
            {
                _previewBtnText = value;
                RaisePropertyChanged(() => PreviewBtnText);
            }
        }

        public Command RecordCommand { get; set; }
        public Command PreviewCommand { get; set; }

        protected AudioConfig AudioConfig { get; set; }
        /// <summary>
        /// Fetches the database service from DatabaseService.Instance() on every access rather than
        /// holding it in a field.
        /// </summary>
        protected IDatabaseService DB { get => DatabaseService.Instance(); }

        protected virtual void UpdateModel()
        {

        }

        /// <summary>
        /// Derives the digest tick rate from the instrument's lowest note. The window is 1.5
        /// periods of that note's pitch value, measured in samples, and the rate is how many such
        /// windows fit in one second; this works out to the pitch value divided by 1.5. For a pitch
        /// value of 110: 22050 / 110 is about 200 samples, times 1.5 is about 300, and 22050 / 300
        /// truncates to 73.
        /// </summary>
        public int MinDtpsForInstrument(Instrument i)
        {
            var lowest = NotePitchMap.PitchForNote(i.LowestNote.ToCBasedIndex(), i.LowestNote.Octave); //get minimum dtps
            var dtpsWavelength = samplerate / lowest * 1.5f; // only get dtps for the wavelength ie. how many dtps per 1.5 wavelengths
            int dtps = (int)((float)samplerate / dtpsWavelength);
            return dtps;
        }

        protected abstract Task OnRecordCommand();

        /// <summary>
        /// Both branches clear the note comment, so starting or stopping a recording always empties
        /// it.
        /// </summary>
        private void RecordingStateChanged()
        {
            if (IsRecording)
            {
                NoteComment = "";
            }
            else
            {
                NoteComment = "";
            }
        }

        /// <summary>
        /// In design mode nothing is loaded. Otherwise a found instrument sets the octave offset,
        /// clef and tick rate, and without one the rate falls back to 50. The background image name
        /// is built from the user's instrument id even when no instrument record matches it.
        /// </summary>
        protected BasePlayerViewModel(bool designMode) : base(designMode)
        {
            if (!designMode)
            {
                Instrument instrument = null;
                UserPrefs u = DB.GetCurrentUser();
                if (u != null)
                {
                    instrument = DB.InstrumentById(u.Instrument);
                    if(instrument != null)
                    {
                        InstrumentOctaveOffset = instrument.C4Offset;
                        BarType = instrument.ClefType;
                    }

                    BackgroundImage = "Assets." + AssetHelper.InstrumentToAsset((InstrumentEnum)u.Instrument) + ".svg";
                }

                DigestTicksPerSecond = instrument == null ? 50 : MinDtpsForInstrument(instrument);

                Digests = new ObservableCollectionFast<Digest>();

                // These setters call the virtual UpdateModel, so a derived override runs here
                // before the derived constructor body has run; MinNoise starts at 0, so setting 8
                // counts as a change and triggers it.
                MinVolume = 0.03f;
                MinNoise = 8;
                // Each buffer holds a tenth of a second: 22050 / 10 = 2205 samples, which is 4410
                // bytes at 2 bytes per sample.
                AudioConfig = new AudioConfig()
                {
                    SampleRate = samplerate,
                    BufferSizeSamples = samplerate / 10,
                    BytesPerChannel = bytesPerChannel,
                    Channels = channels
                };
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving the page stops an active recording through StopRecordingAndReset.
            StopRecordingAndReset();
        }

        protected void StopRecordingAndReset()
        {
            // Only acts while recording, handing off to the derived OnRecordCommand.
            if (IsRecording)
            {
                OnRecordCommand();
                // CenterItem's setter does not compare, so these three assignments raise three
                // notifications and leave the value at -1 after passing through 0. Bound views
                // therefore react even when the value was already -1.
                CenterItem = -1;
                CenterItem = 0;
                CenterItem = -1;
            }
        }

        protected bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                // The preview button text follows the playing state, switching between the
                // localised stop and start strings.
                PreviewBtnText = value ? Strings.PreviewStop : Strings.PreviewStart;
                RaisePropertyChanged(() => IsPlaying);
            }
        }

        /// <summary>
        /// Toggles preview playback. Starting marks the state as playing and picks a temp path.
        /// When the user and instrument are found, it writes the scale's notes, built with the
        /// LongTonic setting, into a MIDI file. _ss must already be set by the derived class. The
        /// same OnPlayCompleted is passed for both player callbacks. Stopping only calls Stop on
        /// the player.
        /// </summary>
        protected void OnPreviewCommand()
        {
            if (!IsPlaying)
            {
                IsPlaying = true;
                var temp = Xamarin.Forms.DependencyService
                    .Get<IPlatformService>()
                    .CreateTempFilePath(CoreConfig.TempPath);
                _midiFilename = temp + ".mid";
                var userPrefs = DB.GetCurrentUser();
                if (userPrefs != null)
                {
                    var instrument = DB.InstrumentById(userPrefs.Instrument);
                    if (instrument != null)
                    {
                        var notes = _ss.NotesForScale(instrument, DB.GetSettings().LongTonic);
                        MidiWriter.GenerateMidiFile(notes, _midiFilename, 256);
                    }
                }
                _player = DependencyService.Get<ISimpleAudioPlayer>();
                _player.Start(_midiFilename, OnPlayCompleted, OnPlayCompleted);
            }
            else
            {
                _player.Stop();
            }
        }

        /// <summary>
        /// Deletes the temporary MIDI file, drops the player and resets the playing state, which
        /// restores the start text; File.Delete does not fail when no file was written.
        /// </summary>
        private void OnPlayCompleted()
        {
            File.Delete(_midiFilename);
            _player = null;
            IsPlaying = false;
            _midiFilename = null;
        }
    }
}
