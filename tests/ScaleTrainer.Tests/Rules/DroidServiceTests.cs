/*
 * Exercises Android-side services on the started program. The tests cover the permission callback
 * after one activity replaces another, the pinch zoom of the learn screen's scroll view after its
 * scale is set from code, and the microphone source's start, stop and failure to open. Each test
 * changes shared state (the activity context, a view model's scale, an environment variable) and
 * restores it in finally, because every test in the "App" collection uses the same StartedApp.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Plugin.CurrentActivity;
using ralnoVel.Core.Audio;
using ralnoVel.Core.Control;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Services.AudioPitchDetection;
using ralnoVel.Droid.Audio.Source;
using ralnoVel.Droid.HockeyApp;
using ScaleTrainer.Database;
using ScaleTrainer.Tests.Jobs;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// The Android side's activity, zoom and microphone services, on the started program.
    /// </summary>
    [Collection("App")]
    public class DroidServiceTests
    {
        readonly StartedApp _app;

        public DroidServiceTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void AnActivityDestroyedAfterTheNextIsCreated_LeavesPermissionsToTheNext()
        {
            // Brings the program to its home page before activities are created by hand.
            _app.Home();
            var a = new BaseHockeyFormsActivity();
            var b = new BaseHockeyFormsActivity();
            var android = new Instrumentation();
            try
            {
                // A reminder opens the app's screen again; the old one goes after the new one is made.
                _app.Run(() => { android.CallActivityOnCreate(a, null); android.CallActivityOnCreate(b, null); android.CallActivityOnDestroy(a); });
                var runs = 0;
                // The callback must run once even though the first activity, created earlier, was
                // destroyed after the second was created.
                _app.Run(() => DependencyService.Get<IPlatformService>().RunWhenHaveFilePermissions(() => runs++));
                Assert.Equal(1, runs);
            }
            finally
            {
                // Points the static activity context and CrossCurrentActivity back at the
                // fixture's own activity, so later tests see the started program's activity again.
                BaseHockeyFormsActivity.ActivityContext = (BaseHockeyFormsActivity)_app.Activity;
                CrossCurrentActivity.Current.Activity = _app.Activity;
            }
        }

        [Fact]
        public void AZoomSetFromCodeAfterTwoPinches_TheNextTwoPinchesStillZoomToFourTimes()
        {
            // The body runs with the one-octave D major arpeggio, given as the last argument, as
            // the syllabus scale.
            _app.WithSyllabus(_ =>
            {
                var vm = _app.OpenLearn("D major arpeggio, 1 oct.");
                var zoom = _app.Shown<CustomScrollView>().Single(v => v.AllowPinchZoom);
                var was = vm.CustomScale;
                try
                {
                    foreach (var round in new[] { 1, 2 })
                    {
                        // Setting the view model's scale from code brings the zoom back to 1
                        // before each pair of pinches. The second round checks that this reset
                        // does not stop pinching from working again.
                        _app.Run(() => vm.CustomScale = 1);
                        LearnTests.Pinch(_app, zoom, 200, 300);
                        LearnTests.Pinch(_app, zoom, 200, 300);
                        // After two pinches from 200 to 300, the scroll view's own scale is
                        // expected to be 4 in both rounds.
                        Assert.Equal(4, _app.Run(() => zoom.CustomScale));
                    }
                }
                finally
                {
                    _app.Run(() => vm.CustomScale = was);
                }
            }, new SyllabusScale { Tonic = NoteEnum.D, Type = ScaleType.MajorArpeggio, NumOctaves = OctaveType.Octave1 });
        }

        [Fact]
        public async Task ARecordingStoppedRightAfterItsStartEnds_OneWhoseMicrophoneCannotOpenFails()
        {
            _app.Home();
            var source = new AudioRecordSource { Config = new AudioConfig { SampleRate = 22050, Channels = 1, BytesPerChannel = 2, BufferSizeSamples = 1024 } };
            Task recording = null;
            // Start and Stop run back to back on the app's thread. The task that Start returned
            // must then finish within five seconds.
            _app.Run(() => { recording = source.Start(); source.Stop(); });
            Assert.True(recording.Wait(TimeSpan.FromSeconds(5)), "the microphone is still recording");

            // The test points ANDROID_MIC_WAV at a file in the home folder that does not exist and
            // expects Start to throw FileNotFoundException. The earlier value is restored in
            // finally.
            var mic = Environment.GetEnvironmentVariable("ANDROID_MIC_WAV");
            Environment.SetEnvironmentVariable("ANDROID_MIC_WAV", Path.Combine(_app.HomeFolder, "no-microphone.wav"));
            try
            {
                await Assert.ThrowsAsync<FileNotFoundException>(() => _app.Run(() => source.Start()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ANDROID_MIC_WAV", mic);
            }
        }
    }
}
