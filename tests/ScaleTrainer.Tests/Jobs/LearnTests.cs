using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Support.Design.Widget;
using ralnoVel.Core.Control;
using ralnoVel.Core.Control.Music;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Control.PopupMultiPicker;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class LearnTests
    {
        const string DMajorArpeggio = "D3 F#3 A3 D4 A3 F#3 D3";
        readonly StartedApp _app;

        public LearnTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void LearnDrawsTheScale_ShowsTabAndFingerboard_MovesTheFretRange_PlaysIt_AndHearsItPlayedInTune()
        {
            _app.WithSyllabus(syllabus =>
            {
                var vm = _app.OpenLearn("D major arpeggio, 1 oct.");
                Assert.Equal(DMajorArpeggio, Practice.Spelled(vm.Notes));
                var score = _app.Shown<NewBarMusicView>().Single();
                var png = Path.Combine(_app.HomeFolder, "learn-score.png");
                _app.Run(() => { score.SaveBmpPath = png; score.SaveBmpOnNextDraw = true; });

                _app.Toolbar(Strings.BtnOptions);
                foreach (var box in _app.Shown<CheckBox>().Where(b => ((PickerOption)b.BindingContext).Name != Strings.BtnNotes))
                    _app.Run(() => box.IsChecked = true);
                _app.Tap(CoreStrings.BtnOk);
                Assert.Single(_app.Shown<NewTabChart>());
                Assert.Single(_app.Shown<NewFingerboardChart>());

                _app.TapImage("add");
                Assert.Equal(string.Format(Strings.TabMinFret, 1), vm.MinFretString);
                var db = DatabaseService.Instance();
                var user = db.GetCurrentUser();
                var scale = syllabus.Scales.Single();
                Assert.Equal(1, db.GetScaleUpdate(user.Id, scale.Id, user.Instrument).MinFret);
                Assert.True(db.GetUserInstrumentPrefs(user.Id, user.Instrument, scale.Id).ShowTab);
                _app.TapImage("remove");
                Assert.Equal(Strings.TabMinFretAll, vm.MinFretString);

                using (var bitmap = SKBitmap.Decode(png))
                {
                    Assert.Equal(score.BmpWidth(), bitmap.Width);
                    Assert.True(LibraryViewTests.DarkPixels(bitmap) > bitmap.Width * bitmap.Height / 100, "the saved score is blank");
                }

                var seen = _app.Printed(() => _app.Run(() => vm.PreviewCommand.Execute(null)));
                Assert.Equal(Strings.PreviewStop, vm.PreviewBtnText);
                var midi = Regex.Match(seen, @"\[media\] playing (\S+\.mid) ").Groups[1].Value;
                Assert.StartsWith(Path.Combine(_app.HomeFolder, "Documents"), midi);
                Assert.Equal(DMajorArpeggio.Split(' ').Select(Practice.Midi), Practice.NotesOn(File.ReadAllBytes(midi)));
                Assert.True(_app.WaitFor(() => vm.PreviewBtnText == Strings.PreviewStart, 10));
                Assert.False(File.Exists(midi));

                Practice.Hears("learn-d-major-arpeggio", Practice.Spelled(vm.Notes));
                _app.Run(() => vm.RecordCommand.Execute(null));
                Assert.True(_app.WaitFor(() => vm.NoteComment == Strings.LearnComplete, Practice.Seconds(7) + 5), vm.NoteComment);
                Assert.False(vm.IsRecording);
            }, new SyllabusScale { Tonic = NoteEnum.D, Type = ScaleType.MajorArpeggio, NumOctaves = OctaveType.Octave1 });
        }

        [Fact]
        public void RecordWithTheMicrophoneRefused_SaysWhyAndHearsNothing_ThenAsksAgainWithTheReason_AndHears()
        {
            _app.WithSyllabus(syllabus =>
            {
                var vm = _app.OpenLearn("A natural minor, 1 oct.");
                Practice.Hears("learn-refused", Practice.Spelled(vm.Notes));
                string seen;
                Environment.SetEnvironmentVariable("ANDROID_DENY_PERMISSIONS", "RECORD_AUDIO");
                try
                {
                    seen = _app.Printed(() => _app.Run(() => vm.RecordCommand.Execute(null)));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("ANDROID_DENY_PERMISSIONS", null);
                }
                Assert.Contains("[snackbar] " + CoreStrings.RecordingPermissionFailure, seen);
                Thread.Sleep(500);
                Assert.False(vm.IsRecording);
                Assert.Equal(Strings.RecordStart, vm.RecordText);
                Assert.Empty(vm.Digests);

                seen = _app.Printed(() => _app.Run(() => vm.RecordCommand.Execute(null)));
                Assert.Contains("[snackbar] " + CoreStrings.RecordingPermissionRationale + " [OK]", seen);
                Assert.False(vm.IsRecording);
                _app.Run(() => Snackbar.Shown.PerformAction());
                Assert.True(vm.IsRecording);
                Assert.True(_app.WaitFor(() => vm.NoteComment == Strings.LearnRight, 5));
                _app.Run(() => vm.RecordCommand.Execute(null));
                Assert.False(vm.IsRecording);
            }, new SyllabusScale { Tonic = NoteEnum.A, Type = ScaleType.MinorNaturalScale, NumOctaves = OctaveType.Octave1 });
        }
    }
}
