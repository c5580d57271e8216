/*
 * End-to-end tests of the Learn page for a one-scale syllabus. The first test checks that the
 * score is drawn, that a pinch doubles the zoom, that options turn on the tab and fingerboard
 * charts, and that the fret range is stored. It also checks the saved score bitmap, plays a MIDI
 * preview that is deleted afterwards, and records the scale played in tune. The second test denies
 * the microphone through an environment variable. It expects a failure snackbar, then a rationale
 * snackbar whose action retries and starts recording. Shown turns a view's last drawn bitmap into
 * an SKBitmap; Pinch sends a two-finger touch sequence.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Support.Design.Widget;
using Android.Views;
using ralnoVel.Core.Control;
using ralnoVel.Core.Control.Music;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Control.PopupMultiPicker;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Services.AudioPitchDetection;
using ralnoVel.Droid.Renderers;
using ScaleTrainer.Database;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class LearnTests
    {
        /// <summary>
        /// The one-octave D major arpeggio up and back down, spelled as Practice.Spelled writes it.
        /// </summary>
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
                // The score on the screen, then a two-finger pinch on the page's zoomable view.
                var screen = Assert.IsType<NewBaseViewRenderer>(_app.Run(() => Platform.GetRenderer(score))).Control;
                // "Not blank" means more than 1% of the bitmap's pixels are dark, e.g. over 4000
                // of a 1000×400 bitmap.
                Assert.True(_app.WaitFor(() => screen.Drawn != null && LibraryViewTests.DarkPixels(Shown(screen)) > score.BmpWidth() * score.BmpHeight() / 100, 5), "the score's screen is blank");
                var zoom = _app.Shown<CustomScrollView>().Single(v => v.AllowPinchZoom);
                // The expected scale after one pinch is double the current one, capped at 4, e.g.
                // 1.5 becomes 3 and 2.5 becomes 4.
                var zoomed = Math.Min(4, 2 * _app.Run(() => zoom.CustomScale));
                Pinch(_app, zoom, 200, 300);
                Assert.Equal(zoomed, _app.Run(() => zoom.CustomScale));
                // The view model's copy must agree to three decimal places.
                Assert.Equal(zoomed, _app.Run(() => vm.CustomScale), 3);
                // The Forms width is bitmap pixels × zoom ÷ ScreenMultiplier (within 1); the drawn
                // bitmap must be bitmap width × zoom pixels (within 3).
                Assert.True(_app.WaitFor(() => Math.Abs(score.Width - score.BmpWidth() * zoomed / ralnoVel.Core.BaseApp.ScreenMultiplier) < 1
                    && Math.Abs(screen.Drawn.Width - score.BmpWidth() * zoomed) < 3, 5), "the score did not grow");
                var png = Path.Combine(_app.HomeFolder, "learn-score.png");
                // Set on the app thread; the score writes its next drawn bitmap to png, which is
                // decoded further down.
                _app.Run(() => { score.SaveBmpPath = png; score.SaveBmpOnNextDraw = true; });

                _app.Toolbar(Strings.BtnOptions);
                // Every option except Notes is ticked; after OK, exactly one tab chart and one
                // fingerboard chart must show.
                foreach (var box in _app.Shown<CheckBox>().Where(b => ((PickerOption)b.BindingContext).Name != Strings.BtnNotes))
                    _app.Run(() => box.IsChecked = true);
                _app.Tap(CoreStrings.BtnOk);
                Assert.Single(_app.Shown<NewTabChart>());
                Assert.Single(_app.Shown<NewFingerboardChart>());

                // "add" raises the minimum fret to 1 and stores it per user, scale and instrument;
                // "remove" brings it back to all frets.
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
                // The path is taken from the "[media] playing" line, up to the first space after
                // ".mid".
                var midi = Regex.Match(seen, @"\[media\] playing (\S+\.mid) ").Groups[1].Value;
                Assert.StartsWith(Path.Combine(_app.HomeFolder, "Documents"), midi);
                // The note-on events in the MIDI file must be exactly the arpeggio's notes, in
                // order.
                Assert.Equal(DMajorArpeggio.Split(' ').Select(Practice.Midi), Practice.NotesOn(File.ReadAllBytes(midi)));
                // When playback ends, the button text returns to start and the temporary MIDI file
                // is removed.
                Assert.True(_app.WaitFor(() => vm.PreviewBtnText == Strings.PreviewStart, 10));
                Assert.False(File.Exists(midi));

                // Given the scale's own spelled notes, so the recording should hear it played in
                // tune.
                Practice.Hears("learn-d-major-arpeggio", Practice.Spelled(vm.Notes));
                _app.Run(() => vm.RecordCommand.Execute(null));
                // While the microphone listens, the screen marks the note awaited.
                Assert.True(_app.WaitFor(() => Shown(screen).Pixels.Contains(SKColors.Gold), 2), "no note marked on the screen");
                // The timeout allows seven notes' worth of playing time plus five; on failure, the
                // last comment is reported.
                Assert.True(_app.WaitFor(() => vm.NoteComment == Strings.LearnComplete, Practice.Seconds(7) + 5), vm.NoteComment);
                Assert.False(vm.IsRecording);
            }, new SyllabusScale { Tonic = NoteEnum.D, Type = ScaleType.MajorArpeggio, NumOctaves = OctaveType.Octave1 });
        }

        /// <summary>What the screen shows of the view.</summary>
        static SKBitmap Shown(Android.Views.View view)
        {
            var stream = new MemoryStream();
            // PNG is lossless, so the quality argument does not change the pixels; the bytes are
            // decoded back for pixel checks.
            view.Drawn.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
            return SKBitmap.Decode(stream.ToArray());
        }

        /// <summary>Two fingers on the view move from one spread to another (in pixels), as a person pinches.</summary>
        internal static void Pinch(StartedApp app, Xamarin.Forms.View view, float from, float to)
        {
            // Touches go to the renderer's native view, fetched on the app thread.
            var touched = app.Run(() => Platform.GetRenderer(view).View);
            app.Run(() =>
            {
                // Fingers sit at x = 500 ± spread/2 on y = 300: a spread of 200 gives 400 and 600,
                // a spread of 300 gives 350 and 650. Down, PointerDown, Move, PointerUp and Up
                // make one full gesture.
                touched.DispatchTouchEvent(MotionEvent.Obtain(MotionEventActions.Down, (500 - from / 2, 300)));
                touched.DispatchTouchEvent(MotionEvent.Obtain(MotionEventActions.PointerDown, (500 - from / 2, 300), (500 + from / 2, 300)));
                touched.DispatchTouchEvent(MotionEvent.Obtain(MotionEventActions.Move, (500 - to / 2, 300), (500 + to / 2, 300)));
                touched.DispatchTouchEvent(MotionEvent.Obtain(MotionEventActions.PointerUp, (500 - to / 2, 300), (500 + to / 2, 300)));
                touched.DispatchTouchEvent(MotionEvent.Obtain(MotionEventActions.Up, (500 - to / 2, 300)));
            });
        }

        [Fact]
        public void RecordWithTheMicrophoneRefused_SaysWhyAndHearsNothing_ThenAsksAgainWithTheReason_AndHears()
        {
            _app.WithSyllabus(syllabus =>
            {
                var vm = _app.OpenLearn("A natural minor, 1 oct.");
                Practice.Hears("learn-refused", Practice.Spelled(vm.Notes));
                string seen;
                // The variable makes the platform refuse RECORD_AUDIO; it is cleared in finally,
                // before the second attempt, so that attempt can be granted.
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
                // Gives a recording time to start if it wrongly did, before checking that none
                // did.
                Thread.Sleep(500);
                Assert.False(vm.IsRecording);
                Assert.Equal(Strings.RecordStart, vm.RecordText);
                // No digests means nothing was heard.
                Assert.Empty(vm.Digests);

                // After one refusal, pressing record shows the rationale with an OK action instead
                // of recording at once.
                seen = _app.Printed(() => _app.Run(() => vm.RecordCommand.Execute(null)));
                Assert.Contains("[snackbar] " + CoreStrings.RecordingPermissionRationale + " [OK]", seen);
                Assert.False(vm.IsRecording);
                // Snackbar.Shown is the snackbar on screen; performing its action asks again, and
                // with the denial cleared, recording starts.
                _app.Run(() => Snackbar.Shown.PerformAction());
                Assert.True(vm.IsRecording);
                Assert.True(_app.WaitFor(() => vm.NoteComment == Strings.LearnRight, 5));
                // Pressing record while recording stops it.
                _app.Run(() => vm.RecordCommand.Execute(null));
                Assert.False(vm.IsRecording);
            }, new SyllabusScale { Tonic = NoteEnum.A, Type = ScaleType.MinorNaturalScale, NumOctaves = OctaveType.Octave1 });
        }
    }
}
