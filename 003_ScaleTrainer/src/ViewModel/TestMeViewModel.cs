/*
 * Runs a scale test in which the user plays syllabus scales one at a time while the microphone is
 * recorded and each recording is assessed. SetNormalTest or SetSingleTest builds the list of
 * scales and calls SetScale for the current one. DoStartRecord then wires an audio source to a
 * pitch-detection sink, which reports back through NewPitches into a NotesFilter that fills the
 * shared Digests list. When recording stops, OnRecordCommand fits the best scale to those digests,
 * compares it with the expected one, and scores and stores the attempt. ResetRecordingState then
 * either repeats the scale or moves currentScale on, with _restartIsNext letting a rejected
 * attempt advance too.
 */
using GalaSoft.MvvmLight;
using ralnoVel.Core.Audio;
using ralnoVel.Core.Audio.Interfaces;
using ralnoVel.Core.Audio.Sink;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Services;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Config;
using ScaleTrainer.Database;
using ScaleTrainer.Database.Extensions;
using ScaleTrainer.Extensions;
using ScaleTrainer.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ScaleTrainer.ViewModel
{
	public class TestMeViewModel : BasePlayerViewModel
	{
		/// <summary>
		/// Supplies the random scale selection and analyses each finished recording into a
		/// TestMeRecord.
		/// </summary>
		private TestOrganiser _testOrganiser;
		private List<SyllabusScale> _testScales;
		/// <summary>
		/// Zero-based index into _testScales. ResetRecordingState advances it and sets it back to 0
		/// after the last scale.
		/// </summary>
		private int currentScale;

		/// <summary>
		/// When true, DoStartRecord reads audio from FILE instead of the microphone.
		/// </summary>
		private bool USE_FILE_AS_SOURCE = false;
		/// <summary>
		/// When true, microphone audio is also written to FILE, and OnPlaybackCommand can play it
		/// back. Otherwise playback returns at once.
		/// </summary>
		private bool RECORD_TO_FILE = false;
		/// <summary>
		/// One path shared by the file sink, the file source and the player.
		/// </summary>
		private string FILE = ScaleTrainer.Config.CoreConfig.TempPath + "testme.wav";

		public override string PageName()
		{
			return FirebaseConstants.TestMePage;
		}

		private bool _hasRecording;
		public bool HasRecording
		{
			get { return _hasRecording; }
			set { _hasRecording = value; RaisePropertyChanged(nameof(HasRecording)); }
		}

		private bool _isAnalysedWithScore;
		public bool IsAnalysedWithScore
		{
			get { return _isAnalysedWithScore; }
			set { _isAnalysedWithScore = value; RaisePropertyChanged(nameof(IsAnalysedWithScore)); }
		}

		private bool _isAnalysedWithBar;
		public bool IsAnalysedWithBar
		{
			get { return _isAnalysedWithBar; }
			set { _isAnalysedWithBar = value; RaisePropertyChanged(nameof(IsAnalysedWithBar)); }
		}

		private bool _isStarted;
		public bool IsStarted
		{
			get { return _isStarted; }
			set { _isStarted = value; RaisePropertyChanged(nameof(IsStarted));
			}
		}

		private TestMeRecord _testRecord;
		public TestMeRecord TestRecord
		{
			get { return _testRecord; }
			set
			{
				_testRecord = value;
				RaisePropertyChanged(nameof(TestRecord));
			}
		}

		private bool _enableBackButtonOverride;
		public bool EnableBackButtonOverride
		{
			get { return _enableBackButtonOverride; }
			set { _enableBackButtonOverride = value; RaisePropertyChanged(nameof(EnableBackButtonOverride));; }
		}

		private Command _customBackButtonCommand;
		public Command CustomBackButtonCommand
		{
			get { return _customBackButtonCommand; }
			set { _customBackButtonCommand = value;RaisePropertyChanged(nameof(CustomBackButtonCommand));; }
		}

		public string BannerUnitId
		{
			get
			{
				// Without ads the id is empty. On a platform other than iOS or Android, OnPlatform
				// gives null.
				if (!ShowAds)
					return "";

				return Device.OnPlatform<String>(AdConfig.TestMeBannerIdIOS, AdConfig.TestMeBannerIdDroid, null);
			}
		}

		private string _scaleXofY;
		public string ScaleXofY
		{
			get { return _scaleXofY; }
			set { _scaleXofY = value; RaisePropertyChanged(nameof(ScaleXofY)); }
		}

		private string _syllabusName;
		public string SyllabusName
		{
			get { return _syllabusName; }
			set { _syllabusName = value; RaisePropertyChanged(nameof(SyllabusName)); }
		}

		private bool _hasScales;
		public bool HasScales
		{
			get { return _hasScales; }
			set { _hasScales = value; RaisePropertyChanged(nameof(HasScales)); }
		}

		private ObservableCollectionFast<TimedNote> _notes;
		public ObservableCollectionFast<TimedNote> Notes
		{
			get { return _notes; }
			set { _notes = value; RaisePropertyChanged(nameof(Notes)); }
		}

		private string _leftButtonText;
		public string LeftButtonText
		{
			get { return _leftButtonText; }
			set { _leftButtonText = value; RaisePropertyChanged(nameof(LeftButtonText)); }
		}

		private string _playBtnText;
		public string PlayBtnText
		{
			get { return _playBtnText; }
			set { _playBtnText = value; RaisePropertyChanged(nameof(PlayBtnText)); }
		}

		private string _midButtonText;
		public string MidButtonText
		{
			get { return _midButtonText; }
			set { _midButtonText = value; RaisePropertyChanged(nameof(MidButtonText)); }
		}

		private bool _disableNextButton;
		public bool DisableNextButton
		{
			get { return _disableNextButton; }
			set { _disableNextButton = value; RaisePropertyChanged(nameof(DisableNextButton)); }
		}

		private bool _disableStartButton;
		public bool DisableStartButton
		{
			get { return _disableStartButton; }
			set { _disableStartButton = value; RaisePropertyChanged(nameof(DisableStartButton)); }
		}

		private bool _isBpmVisible;
		public bool IsBpmVisible
		{
			get { return _isBpmVisible; }
			set { _isBpmVisible = value; RaisePropertyChanged(nameof(IsBpmVisible)); }
		}

		public Command RestartCommand { get; }

		public Command PlaybackCommand { get; }

		public Command ShowDetails { get; }

		public Command ShowScores { get; }


		public Command OnAddScaleCommand { get; }

		private bool _resultsPopupVisible;
		public bool ResultsPopupVisible
		{
			get { return _resultsPopupVisible; }
			set
			{
				_resultsPopupVisible = value;
				RaisePropertyChanged(nameof(ResultsPopupVisible));
			}
		}

		public Command ResultLeftCommand { get; set; }

		public Command ResultRightCommand { get; set; }

		public TestMeViewModel(bool designMode) : base(designMode)
		{
			// Reading the factor through the CustomScale setter also writes the same value
			// straight back to the database.
			CustomScale = DB.GetScaleFactor(IsPortrait, false);

			Notes = new ObservableCollectionFast<TimedNote>();
			Key = new MusicKey() { Note = ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.C, Type = ralnoVel.Core.Enums.Music.KeyType.Major };
			PreviewCommand = new Command(OnPreviewCommand);
			// The task from OnRecordCommand is not awaited here, so the command returns before the
			// assessment finishes.
			RecordCommand = new Command(async () => OnRecordCommand());
			RestartCommand = new Command(OnRestartCommand);
			PlaybackCommand = new Command(OnPlaybackCommand);
			ShowScores = new Command(OnShowScores);
			ShowDetails = new Command(OnShowDetails);
			OnAddScaleCommand = new Command(OnAddScale);
			CustomBackButtonCommand = new Command(() =>
			{
				BackButtonAction();
			});
			ResultLeftCommand = new Command(() => 
			{
				ResultsPopupVisible = false;
			});
			// After an assessment the analysis flags are set, so ResetRecordingState moves on to
			// the next scale or shows the completion popup.
			ResultRightCommand = new Command(() =>
			{
				ResetRecordingState();
				ResultsPopupVisible = false;
			});

			ResultsPopupVisible = false;
			PlayBtnText = Resources.Strings.BtnPlayRecording;
			PreviewBtnText = Resources.Strings.PreviewStart;
			LeftButtonText = Resources.Strings.RecordStart;
			// Both analysis flags are still false here, so this always gives the Restart text.
			MidButtonText = IsAnalysedWithBar || IsAnalysedWithScore ? CoreStrings.BtnNext : CoreStrings.BtnRestart;

			// Design mode skips the database-backed scale selection, leaving _testScales null and
			// HasScales false.
			if (!designMode)
			{
				SetNormalTest();
			}
		}

		/// <summary>
		/// Picks NumTestScales scales from the settings. If none come back, HasScales stays false
		/// and OnAppearing tries the selection again.
		/// </summary>
		private void SetNormalTest()
		{
			ScaleSettings settings = DB.GetSettings();
			_testOrganiser = new TestOrganiser() { TestCount = settings.NumTestScales };

			_testScales = _testOrganiser.RandomSelectionWithNoRepeats();
			if (_testScales.Count > 0)
			{
				SetScale(_testScales[currentScale]);
				SetState(TestState.ReadyToStart);
				HasScales = true;
			}
			else
			{
				HasScales = false;
				RaisePropertyChanged(nameof(HasScales));
			}
		}

		/// <summary>
		/// Wraps one scale in a one-item list, so finishing that scale ends the test. The
		/// organiser's TestCount is 1 to match.
		/// </summary>
		private void SetSingleTest(SyllabusScale ss)
		{
			ScaleSettings settings = DB.GetSettings();
			_testOrganiser = new TestOrganiser() { TestCount = 1 };

			_testScales = new List<SyllabusScale>();
			_testScales.Add(ss);
			if (_testScales.Count > 0)
			{
				SetScale(_testScales[currentScale]);
				SetState(TestState.ReadyToStart);
				HasScales = true;
			}
		}

		/// <summary>
		/// Asks for confirmation before leaving mid-test. Yes pops the page and Back only hides the
		/// popup.
		/// </summary>
		private void BackButtonAction()
		{
			IIoCGateway iocGateway = DependencyService.Get<IIoCGateway>();
			NavigationService navigation = iocGateway.Resolve<NavigationService>();
			ShowPopup(Resources.Strings.TitleConfirm, Resources.Strings.TestMeBackConfirm,
				CoreStrings.BtnYes, async () => 
				{
					await navigation.PopAsync();
				},
				CoreStrings.BtnBack, () => HidePopup());
		}

		public override void OnAppearing()
		{
			base.OnAppearing();
			// Retries the selection made in SetNormalTest when it found no scales, using the same
			// organiser.
			if (!HasScales)
			{
				_testScales = _testOrganiser.RandomSelectionWithNoRepeats();
				if (_testScales.Count > 0)
				{
					SetScale(_testScales[currentScale]);
					SetState(TestState.ReadyToStart);
					HasScales = true;
				}
			}
		}


		private void OnAddScale()
		{
			// Only sends the message. Any page change is left to whoever subscribes to it.
			MessagingCenter.Send<TestMeViewModel>(this, "ShowScalePage");
		}

		enum TestState
		{
			ReadyToStart,
			ShowResults,
			ShowBar
		}
		/// <summary>
		/// Sets the button and flag state for one phase. ShowBar and ShowResults differ only in
		/// which analysis flag is set. The BPM label shows only for a rate strictly between 0 and
		/// 200. For example, 0 or 200 hides it, and 120 shows it.
		/// </summary>
		private void SetState(TestState state)
		{
			if (state == TestState.ReadyToStart)
			{
				DisableNextButton = true;
				HasRecording = false;
				IsStarted = true;
				IsAnalysedWithScore = false;
				IsAnalysedWithBar = false;
				TestRecord = null;

				IsRecording = false;
				DisableStartButton = false;

				RaisePropertyChanged(nameof(IsRecording));
			}
			else if (state == TestState.ShowBar)
			{
				DisableNextButton = false;
				IsAnalysedWithBar = true;
				IsAnalysedWithScore = false;
				DisableStartButton = true;
				IsStarted = false;
				HasRecording = true;
				IsBpmVisible = TestRecord != null && TestRecord.BeatsPerMin > 0 && TestRecord.BeatsPerMin < 200;
			}
			else if (state == TestState.ShowResults)
			{
				DisableNextButton = false;
				IsAnalysedWithScore = true;
				IsAnalysedWithBar = false;
				DisableStartButton = true;
				IsStarted = false;
				HasRecording = true;
				IsBpmVisible = TestRecord != null && TestRecord.BeatsPerMin > 0 && TestRecord.BeatsPerMin < 200;
			}

			LeftButtonText = IsRecording ? CoreStrings.BtnAssess : Resources.Strings.RecordStart;
			// The position shown is one-based. For example, currentScale 2 out of 5 scales formats
			// as 3 and 5.
			ScaleXofY = string.Format(Resources.Strings.TestMeXofY, currentScale + 1, _testScales.Count);
		}

		private void OnShowDetails()
		{
			SetState(TestState.ShowBar);
		}

		private void OnShowScores()
		{
			SetState(TestState.ShowResults);
		}

		/// <summary>
		/// Set when an attempt is rejected (too few digests or the wrong scale). It lets
		/// ResetRecordingState advance even though no analysis flag is set. It also stops the final
		/// button-text update in OnRecordCommand.
		/// </summary>
		private bool _restartIsNext = false;
		private void OnRestartCommand()
		{
			ResetRecordingState();
		}

		private double _customScale;
		/// <summary>
		/// Each assignment is persisted per orientation under the non-landscape-specific key used
		/// with false.
		/// </summary>
		public double CustomScale
		{
			get { return _customScale; }
			set { _customScale = value; RaisePropertyChanged(nameof(CustomScale));
				DB.SetScaleFactor(IsPortrait, false, (float)CustomScale);
			}
		}

		public override bool IsPortrait
		{
			get => base.IsPortrait;
			set
			{
				base.IsPortrait = value;
				// Loads the factor stored for the new orientation, and the CustomScale setter
				// saves it back unchanged.
				CustomScale = DB.GetScaleFactor(IsPortrait, false);
			}
		}
		/// <summary>
		/// Analyses the digests against the expected notes, which are passed by ref so the
		/// organiser can update them. It then stamps the record with user, syllabus, scale,
		/// instrument and the current time in ticks. Finally it shows the bar view and the results
		/// popup.
		/// </summary>
		private void CalculateScore()
		{
			TestMeRecord test = _testOrganiser.AnalyseTest(Digests, ref _notes, TUNING_PC, DigestTicksPerSecond);
			test.UserId = DB.GetCurrentUserId();
			test.SyllabusId = DB.GetCurrentSyllabus().Id;
			test.ScaleId = _ss.Id;
			test.InstrumentId = DB.GetCurrentUser().Instrument;
			test.Date = System.DateTime.Now.Ticks;
			TestRecord = test;
			SetState(TestState.ShowBar);
			ResultsPopupVisible = true;
			// Alternates between 0 and -1 so CenterItem gets a different value on every call.
			CenterItem = CenterItem == 0 ? -1 : 0;
			Notes.ForceUpdate();
		}

		/// <summary>
		/// Acts as a toggle. While recording, it stops and assesses the take. Otherwise it starts a
		/// new recording for the current scale.
		/// </summary>
		protected override async Task OnRecordCommand()
		{
			_restartIsNext = false;

			if (IsRecording)
			{
				_src.Stop();
				// Re-filters all collected notes with the current thresholds before they are
				// assessed.
				UpdateModel();


				UserPrefs user = DB.GetCurrentUser();
				Instrument instrument = null;
				if (user != null)
				{
					instrument = DB.InstrumentById(user.Instrument);
				}
				// Expected starting octave is the lowest octave of the tonic the instrument can
				// play, raised by one when the scale starts one octave higher. Example: lowest tonic
				// octave 3 with OctaveStart.OneHigher gives 4. With no user or instrument it is the
				// scale's own StartOctave, which SetScale leaves unchanged then.
				int oct = instrument != null ? instrument.LowestNote.Lowest(_ss.Tonic).Octave : _ss.StartOctave;
				if (instrument != null && _ss.OctaveStart == ralnoVel.Core.Enums.Music.OctaveStart.OneHigher)
					oct++;

				ScaleName = Resources.Strings.Processing;
				// StartNew with an async lambda yields a task of a task. Result unwraps the outer
				// one, and the inner one is awaited, so the fit runs off the calling context.
				MusicScale ms = await Task.Factory.StartNew(async () =>
				{
					await Task.Delay(1);
					return ScaleLogic.FindBestFitScale(Digests, new MusicNote(_ss.Tonic, _ss.StartOctave));
				}).Result;
				// Accepted only when the fitted scale matches type, octave count, the expected
				// start octave and the tonic up to enharmonic spelling.
				bool result = ms != null && ms.Type == _ss.Type &&
					   ms.NumOctaves == _ss.NumOctaves &&
					   ms.StartOctave == oct
					   && ms.Tonic.EnharmonicMatch(_ss.Tonic);

				// Fewer than 4 digests counts as not heard. ResetRecordingState runs while
				// IsRecording is still true, so it stops the source and stays on this scale.
				// _restartIsNext then lets the Next button move on instead.
				if (Digests.Count < 4)
				{
					ScaleName = Resources.Strings.ScaleUnheard;
					ResetRecordingState();
					_restartIsNext = true;
					HasRecording = true;
					LeftButtonText = CoreStrings.BtnTryAgain;
					MidButtonText = CoreStrings.BtnNext;
				}
				else if (ms == null || result)
				{
					ScaleName = _ss.DetailString();
					IsRecording = !IsRecording;

					if (_ss.Id >= 0 && _ss.SyllabusId >= 0)
					{
						CalculateScore();
						DB.AddTestRecord(TestRecord);
					}
				}
				else
				{
					// Respells the detected tonic as flat when the expected one is flat, so the
					// message shows both scales in the same spelling.
					if (_ss.Tonic.IsFlat())
						ms.Tonic = ms.Tonic.MakeFlat();
					ScaleName = string.Format(Resources.Strings.ScaleUnexpected, _ss.DetailString(), ms.DetailString());
					ResetRecordingState();
					_restartIsNext = true;
					HasRecording = true;
					LeftButtonText = CoreStrings.BtnTryAgain;
					MidButtonText = CoreStrings.BtnNext;
				}
			}
			else
			{
				// Returns false when a permission request was made. That request's callback runs
				// OnRecordCommand again.
				if (!DoStartRecord())
					return;

				_restartIsNext = false;

				HasRecording = false;
				IsRecording = !IsRecording;
				EnableBackButtonOverride = true;
				// Reloads the expected notes, which also resets their colours to black for the new
				// take.
				SetScale(_ss);
			}
			DisableNextButton = false;

			// Skipped after a rejected attempt, so the Try Again and Next texts set above stay.
			if (!_restartIsNext)
			{
				LeftButtonText = IsRecording ? CoreStrings.BtnAssess : Resources.Strings.RecordStart;
				MidButtonText = IsAnalysedWithBar || IsAnalysedWithScore ? CoreStrings.BtnNext : CoreStrings.BtnRestart;
			}
		}

		/// <summary>
		/// Has three cases. While recording, it stops and stays on the same scale. After an
		/// analysis or a rejected attempt, it moves to the next scale or finishes the test.
		/// Otherwise it only clears the take. In every case the digests and filter are cleared and
		/// the expected notes are recoloured black.
		/// </summary>
		private void ResetRecordingState()
		{
			if (IsRecording) // stop recording if it's still on
			{
				_src.Stop();
				SetState(TestState.ReadyToStart);
			}
			else if (IsAnalysedWithBar || IsAnalysedWithScore || _restartIsNext)
			{
				if (currentScale < _testScales.Count - 1)
				{
					IsAnalysedWithBar = false;

					currentScale++;
					SetScale(_testScales[currentScale]);
					SetState(TestState.ReadyToStart);
				}
				else
				{
					// After the last scale the index goes back to 0, the back-button override is
					// dropped, and the popup's Done button pops the page.
					currentScale = 0;
					EnableBackButtonOverride = false;
					ShowPopup(
						Resources.Strings.TestMeComplete, 
						Resources.Strings.TestCompleteMessage,
						CoreStrings.BtnDone,
						() =>
						{
							PopAsync();
						}
						);
				}
			}
			Digests.Clear();
			_filter.Reset();
			foreach (TimedNote item in Notes)
			{
				item.NoteColor = Color.Black;
			}
			RaisePropertyChanged(nameof(Notes));
		}

		/// <summary>
		/// Pushes the current noise and volume thresholds into the filter and reapplies them to
		/// every note collected so far.
		/// </summary>
		protected override void UpdateModel()
		{
			if (_filter != null)
			{
				_filter.NoiseFilter = MinNoise;
				_filter.MinimumVolume = MinVolume;
				_filter.FilterAll();
			}
		}

		/// <summary>
		/// Builds the audio chain for one take: a source, an optional file sink, a pitch-detection
		/// sink that reports to this view model, and a new NotesFilter writing into Digests. It
		/// returns false only after asking for a permission.
		/// </summary>
		private bool DoStartRecord()
		{
			IAudioFileSink recFile = null;

			if (USE_FILE_AS_SOURCE)
			{
				_src = DependencyService.Get<IAudioFileSource>();
				((IAudioFileSource)_src).OpenFile(FILE);
			}
			else
			{
				_src = DependencyService.Get<IAudioRecordSource>();
				_src.Config = AudioConfig;


				if (RECORD_TO_FILE)
				{
					recFile = DependencyService.Get<IAudioFileSink>();
					recFile.SampleRate = samplerate;
					recFile.BytesPerSample = bytesPerChannel;
					recFile.Channels = channels;
					recFile.SetPath(FILE);

					if (!recFile.CheckHasPermission())
					{
						// Returns before the microphone permission is checked. The recording
						// starts only once the callback reruns OnRecordCommand.
						recFile.RequestPermission(() => OnRecordCommand(), null);
						return false;
					}
				}

				if (!_src.CheckHasPermission())
				{
					_src.RequestPermission(() => OnRecordCommand(), null);
					return false;
				}

				// The file sink is attached only after both permission checks pass.
				if (recFile != null)
					recFile.SetSource(_src);
			}

			AudioPitchDetectionSink sink = DependencyService.Get<AudioPitchDetectionSink>();

			sink.Config = AudioConfig;
			sink.Listener = this;
			// Sizes each buffer as one digest tick of samples. For example, a rate of 44100 at 20
			// ticks per second gives 2205 samples.
			sink.RequiredBufferSize = samplerate / (int)DigestTicksPerSecond;
			sink.RequiredMinVolume = MinVolume;

			// Passing _digests by ref makes the filter fill the same list that Digests exposes and
			// that ResetRecordingState clears.
			_filter = new NotesFilter(DigestTicksPerSecond, ref _digests, true);

			_filter.TicksDivider = 40;
			_filter.MinimumVolume = MinVolume;
			_filter.NoiseFilter = MinNoise;
			_filter.DigestsUpdated += (sender, args) =>
			{
				RaisePropertyChanged(nameof(Digests));

				List<Digest> digests = new List<Digest>();
				digests.AddRange(Digests);
			};
			// The sink is attached before the source starts, so no early audio goes unobserved.
			sink.SetSource(_src);
			_src.Start();

			return true;
		}


		/// <summary>
		/// Called by the pitch-detection sink for each batch of detected pitches, because
		/// DoStartRecord set this view model as its Listener.
		/// </summary>
		public override void NewPitches(List<DetectedNote> pitches)
		{
			_filter.AddNotes(pitches);
		}



		private void OnPlaybackCommand()
		{
			if (!RECORD_TO_FILE)
				return;

			// Starts playback only when no player exists. Calling it again while playing stops and
			// releases the player.
			if (IsPlaying == false)
			{
				if (_player != null)
					return;
				IsPlaying = true;
				_player = DependencyService.Get<ISimpleAudioPlayer>();
				_player.Start(FILE, OnPlaybackCompleted, OnPlaybackError, OnPlaybackPrepared);

				PlayBtnText = Resources.Strings.PreviewStop;
			}
			else
			{
				_player.Stop();
				_player = null;
				PlayBtnText = Resources.Strings.BtnPlayRecording;
			}
		}

		/// <summary>
		/// Completion and error reset the same state, so a later press can start playback again.
		/// </summary>
		void OnPlaybackCompleted()
		{
			_player = null;
			IsPlaying = false;
			PlayBtnText = Resources.Strings.BtnPlayRecording;
		}

		void OnPlaybackError()
		{
			_player = null;
			IsPlaying = false;
			PlayBtnText = Resources.Strings.BtnPlayRecording;
		}

		void OnPlaybackPrepared()
		{
		}

		public void SetSingleScale(SyllabusScale ss)
		{
			SetSingleTest(ss);
		}

		/// <summary>
		/// Makes ss the current scale and sets its syllabus name, or the quick-start name when no
		/// syllabus is found, and its key. With a user and a known instrument, it also rebuilds the
		/// expected notes and sets the start octave. Otherwise both keep their previous values.
		/// </summary>
		public void SetScale(SyllabusScale ss)
		{
			_ss = ss;

			Syllabus syll = DB.GetSyllabusById(ss.SyllabusId);
			if (syll != null)
				SyllabusName = syll.Name;
			else
				SyllabusName = Resources.Strings.QuickStartTest;

			Key = ss.GetKey();

			// The user's stored scale update, if any, supplies an octave offset for the expected
			// notes. The instrument id falls back to -1 when there is no user.
			ScaleUpdate su = DB.GetScaleUpdate(DB.GetCurrentUserId(), _ss.Id, DB.GetCurrentUser()?.Instrument ?? -1);


            UserPrefs user = DB.GetCurrentUser();
            if (user != null)
            {
                Instrument instrument = DB.InstrumentById(user.Instrument);
                if (instrument != null)
                {
                    List<MusicNote> notes = _ss.NotesForScale(instrument, DB.GetSettings().LongTonic);
                    List<TimedNote> tNotesData = new List<TimedNote>();
                    foreach (MusicNote note in notes)
                    {
                        // Shifts every note by the stored offset. For example, an offset of -1
                        // lowers each note by one octave.
                        if (su != null)
                            note.Octave += su.OctaveOffset;
                        TimedNote data = new TimedNote(note, Color.Black);
                        tNotesData.Add(data);
                    }
                    Notes.Clear();
                    Notes.AddRange(tNotesData);
                    RaisePropertyChanged(nameof(Notes));

                    int oct = instrument.LowestNote.Lowest(ss.Tonic).Octave;
                    // _ss and ss are the same object here, so this writes the start octave into
                    // the passed scale. FindBestFitScale and the octave check in OnRecordCommand
                    // later rely on that value.
                    _ss.StartOctave = ss.OctaveStart == ralnoVel.Core.Enums.Music.OctaveStart.OneHigher ? oct + 1 : oct;
                    ScaleName = ss.DetailString();
                }
            }



        }
    }
}
