/*
 * Builds library test views and controls on the started program's main thread, pushes each onto
 * the app's navigation through Show, and checks what they paint by counting dark pixels in
 * snapshots or in PNGs taken from the native graphics. The scale test view is expected to make two
 * bar views per note value, while the ABRSM view writes each of its bars as a file into
 * AbrsmFolder, which the test deletes afterwards. Gesture controllers are driven directly to check
 * pan limits and pinch zoom, and MessagingCenter subscriptions, removed in a finally block, catch
 * the bottom bar's button messages. Every test starts from Home, because the tests share one
 * running program through the App collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ralnoVel.Core.Control;
using ralnoVel.Core.Control.Music;
using ralnoVel.Core.Control.Music.View;
using ralnoVel.Core.Control.XLabs;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Services;
using ralnoVel.Core.Services.AudioPitchDetection;
using ralnoVel.Core.Views;
using ScaleTrainer.Resources;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    /// <summary>
    /// The library's test views and controls that no page of the app shows are built here as
    /// their code expects, on the main thread of the started program, and shown on a page of
    /// their own.
    /// </summary>
    [Collection("App")]
    public class LibraryViewTests
    {
        /// <summary>
        /// The ABRSM view is expected to write its images into this folder; the first test compares
        /// the folder's whole listing with the views' save paths, then deletes it recursively.
        /// </summary>
        const string AbrsmFolder = "/mnt/sdcard/android/data/scaletrainer_tests/";
        /// <summary>
        /// The program shared by every test in the App collection; each test calls Home first so it
        /// doesn't start on a page another test left open.
        /// </summary>
        readonly StartedApp _app;

        public LibraryViewTests(StartedApp app)
        {
            _app = app;
        }

        /// <summary>
        /// Pushes the page through the navigation service resolved from the IoC gateway, wrapped in
        /// _app.Run as all main-thread work in these tests is.
        /// </summary>
        void Show(Page page) => _app.Run(() => DependencyService.Get<IIoCGateway>().Resolve<NavigationService>().PushAsync(page));

        /// <summary>
        /// Counts pixels that are mostly opaque (alpha above 128) and dark (red, green and blue
        /// summing under 200). Opaque black counts; opaque white (sum 765) and anything transparent
        /// do not. Tests compare the count with a threshold to tell a painted view from a blank
        /// one.
        /// </summary>
        internal static int DarkPixels(SKBitmap b)
        {
            var n = 0;
            foreach (var c in b.Pixels)
                if (c.Alpha > 128 && c.Red + c.Green + c.Blue < 200)
                    n++;
            return n;
        }

        /// <summary>
        /// Turns native graphics into a Skia bitmap by compressing its Android bitmap to PNG at
        /// quality 100 in memory and decoding the bytes again. Callers wrap it in _app.Run, and it
        /// only works where GetBitmap returns an Android bitmap.
        /// </summary>
        static SKBitmap Drawn(IGraphics graphics)
        {
            var stream = new MemoryStream();
            ((Android.Graphics.Bitmap)graphics.GetBitmap()).Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
            return SKBitmap.Decode(stream.ToArray());
        }

        [Fact]
        public void TheScaleTestViewsDrawEveryScale_TheAbrsmOneSavesEachAsAnImageFile()
        {
            _app.Home();
            Show(new ScaleRendererTestView());
            var keys = _app.Shown<NewBarMusicView>();
            // With n NoteEnum values, exactly 2n bar views must be shown.
            Assert.Equal(2 * Enum.GetValues(typeof(NoteEnum)).Length, keys.Count);
            Assert.Contains("A# Major -> Bb Major", _app.Shown<Label>().Select(l => l.Text));
            // Every key's drawing needs more than 1000 dark pixels; the key is the failure
            // message, so a blank scale can be found by name.
            Assert.All(keys, k => Assert.True(DarkPixels(_app.Run(() => Drawn(k.GraphicsDelegate))) > 1000, k.Key.ToString()));

            // The folder is removed in finally, so a failing assertion leaves no files behind for
            // the next run.
            try
            {
                Show(new AbrsmScaleTestView());
                var scales = _app.Shown<NewBarMusicView>();
                // Guitar grades 2 to 5 and violin grades 3 and 4, one row each.
                Assert.Equal(9 + 9 + 10 + 10 + 15 + 18, scales.Count);
                var files = Directory.GetFiles(AbrsmFolder);
                // Both sides are sorted, so this checks for the same set of paths: one file per
                // bar and nothing else in the folder.
                Assert.Equal(scales.Select(s => s.SaveBmpPath).OrderBy(p => p), files.OrderBy(p => p));
                Assert.Contains(AbrsmFolder + "Grade 2__Guitar_1__D Major_D major .jpg", files);
                Assert.All(scales, s =>
                {
                    var image = SKBitmap.Decode(s.SaveBmpPath);
                    // Each saved image must match the size the view reports through BmpWidth and
                    // BmpHeight and have enough dark pixels.
                    Assert.Equal((s.BmpWidth(), s.BmpHeight()), (image.Width, image.Height));
                    Assert.True(DarkPixels(image) > 1000, s.SaveBmpPath);
                });
            }
            finally
            {
                if (Directory.Exists(AbrsmFolder))
                    Directory.Delete(AbrsmFolder, true);
            }
        }

        [Fact]
        public void FilePermissionsRunTheActionOnce_AskedOrAlreadyHeld()
        {
            _app.Home();
            var runs = 0;
            var platform = DependencyService.Get<IPlatformService>();
            // The first request must run the action exactly once by the time Run returns. The
            // second request, with permission now held, must run it once more, which makes runs
            // equal 2.
            _app.Run(() => platform.RunWhenHaveFilePermissions(() => runs++));
            Assert.Equal(1, runs);
            _app.Run(() => platform.RunWhenHaveFilePermissions(() => runs++));
            Assert.Equal(2, runs);
        }

        [Fact]
        public void TheBarViewsAndChartsPaint_APanDragsAChart_APinchZoomsWhatIsBoundToIt_TheBottomBarsButtonsAreSent()
        {
            _app.Home();
            // Open strings from E2 up to E4, lowest first, used as both charts' StringNotes.
            var guitar = new List<SimpleNote> { new SimpleNote(NoteEnum.E, 2), new SimpleNote(NoteEnum.A, 2), new SimpleNote(NoteEnum.D, 3), new SimpleNote(NoteEnum.G, 3), new SimpleNote(NoteEnum.B, 3), new SimpleNote(NoteEnum.E, 4) };
            // Thirty notes stepped from G2 by Inc with i from 0 to 29, all black, bound to both
            // charts as their BindingContext.
            var notes = Enumerable.Range(0, 30).Select(i => new SimpleNote(NoteEnum.G, 2).Inc(i)).Select(n => new ColoredNote(new MusicNote(n.NoteValue, n.Octave), Color.Black)).ToList();
            // Holds the latest snapshot of each Skia view; the handlers overwrite it on every
            // paint, so later reads see the newest frame.
            var painted = new Dictionary<Xamarin.Forms.View, SKBitmap>();
            SkiaBarView skiaBar = null, zoomed = null;
            TabChart tab = null;
            FingerboardChart fingerboard = null;
            BarView bar = null;
            PanContainer pan = null;
            PinchZoomContainer pinch = null;
            BottomBar bottom = null;
            _app.Run(() =>
            {
                skiaBar = new SkiaBarView { BackgroundColor = Color.White, Key = new MusicKey(KeyType.Major, NoteEnum.G) };
                tab = new TabChart { BackgroundColor = Color.White, MaxTabFret = 12, StringNotes = guitar, BindingContext = notes };
                fingerboard = new FingerboardChart { BackgroundColor = Color.White, MaxTabFret = 12, StringNotes = guitar, BindingContext = notes };
                pan = new PanContainer { Content = tab };
                zoomed = new SkiaBarView { BackgroundColor = Color.White };
                pinch = new PinchZoomContainer { Content = zoomed };
                // Binds zoomed's scaling to the pinch container's CustomScale; the pinch checks
                // below observe this binding through HeightRequest.
                zoomed.SetBinding(BaseSkiaView.ViewScalingProperty, new Binding(nameof(PinchZoomContainer.CustomScale), source: pinch));
                // BarView draws through the platform's native graphics, which are sized 360 wide
                // and NativeHeight high before the page is shown.
                bar = new BarView { GraphicsDelegate = DependencyService.Get<IPlatformService>().NativeGraphics() };
                bar.GraphicsDelegate.BackgroundColor = Color.White;
                bar.GraphicsDelegate.SetSize(360, (int)bar.NativeHeight);
                bottom = new BottomBar();
                // Each of these views is a ContentView wrapping an SKGLView; hooking PaintSurface
                // captures every frame it draws.
                foreach (var view in new Xamarin.Forms.View[] { skiaBar, tab, fingerboard })
                    ((SKGLView)((ContentView)view).Content).PaintSurface += (s, e) => painted[view] = SKBitmap.FromImage(e.Surface.Snapshot());
                Show(new ContentPage { Content = new ScrollView { Content = new StackLayout { Children = { skiaBar, pan, fingerboard, bar, pinch, bottom } } } });
            });

            // These lookups need each view to have painted while shown; a view that never painted
            // has no entry, and the dictionary lookup throws.
            foreach (var view in new Xamarin.Forms.View[] { skiaBar, tab, fingerboard })
                Assert.True(DarkPixels(painted[view]) > 5000, view.GetType().Name);
            Assert.True(DarkPixels(_app.Run(() => Drawn(bar.GraphicsDelegate))) > 5000);

            // A drag moves the chart's content, no further than its end, and the next drag goes on
            // from where the last one stopped.
            var dragged = painted[tab];
            // end is the lowest translation the pan allows: the view's width minus the chart's
            // full width, which is negative when the chart is wider than the view.
            var end = _app.Run(() => tab.Width - tab.InfWidth);
            Assert.True(end < 0);
            var panning = (IPanGestureController)pan.GestureRecognizers.Single();
            // A pan id ties its started, moved and completed events together; a move of -100 lies
            // inside the range and is applied as is.
            _app.Run(() => { panning.SendPanStarted(pan, 1); panning.SendPan(pan, -100, 0, 1); });
            Assert.Equal(-100, tab.InfTranslationX);
            Assert.NotEqual(dragged.Pixels, painted[tab].Pixels);
            // A move far past the end is clamped to end.
            _app.Run(() => { panning.SendPan(pan, -10000, 0, 1); panning.SendPanCompleted(pan, 1); });
            Assert.Equal(end, tab.InfTranslationX);
            // A new pan starts from the stored translation, so +50 lands at end + 50.
            _app.Run(() => { panning.SendPanStarted(pan, 2); panning.SendPan(pan, 50, 0, 2); panning.SendPanCompleted(pan, 2); });
            Assert.Equal(end + 50, tab.InfTranslationX);
            // Zoomed to 2, a drag moves the content half as far in its own units, and it stops
            // where its end meets the view's.
            _app.Run(() => tab.ViewScaling = pan.CustomScale = 2);
            _app.Run(() => { panning.SendPanStarted(pan, 3); panning.SendPan(pan, -10000, 0, 3); panning.SendPanCompleted(pan, 3); });
            // At scale 2 the clamp is (Width − 2·InfWidth) / 2 in the chart's own units; for
            // example, Width 400 and InfWidth 1000 give (400 − 2000) / 2 = −800.
            var zoomedEnd = _app.Run(() => (tab.Width - 2 * tab.InfWidth) / 2);
            Assert.Equal(zoomedEnd, tab.InfTranslationX);
            _app.Run(() => { panning.SendPanStarted(pan, 4); panning.SendPan(pan, 50, 0, 4); panning.SendPanCompleted(pan, 4); });
            // A drag of 50 at scale 2 moves the content 25 units.
            Assert.Equal(zoomedEnd + 25, tab.InfTranslationX);

            // A pinch grows the zoom from where it stands; what is bound to it grows with it.
            var height = _app.Run(() => zoomed.Height);
            var pinching = (IPinchGestureController)pinch.GestureRecognizers.Single();
            // From scale 1, a pinch of 1.5 must set CustomScale to 1.5 and zoomed's HeightRequest
            // to 1.5 times the height read before.
            _app.Run(() => { pinching.SendPinchStarted(pinch, Point.Zero); pinching.SendPinch(pinch, 1.5, Point.Zero); });
            Assert.True(pinch.IsScaling);
            Assert.Equal(1.5, pinch.CustomScale, 3);
            Assert.Equal(height * 1.5, _app.Run(() => zoomed.HeightRequest), 3);
            // The next step of 1.2 is expected to add its growth: 1.5 + (1.2 − 1) = 1.7, not 1.5 ×
            // 1.2 = 1.8.
            _app.Run(() => { pinching.SendPinch(pinch, 1.2, Point.Zero); pinching.SendPinchEnded(pinch); });
            Assert.False(pinch.IsScaling);
            Assert.Equal(1.7, pinch.CustomScale, 3);

            var sent = new List<string>();
            // One subscription per button message; the recorded text is changed when the sender
            // isn't this bottom bar, so the equality check below fails.
            foreach (var name in new[] { "Btn1", "Btn2", "Btn3", "Btn4" })
                MessagingCenter.Subscribe<BottomBar>(this, name, b => sent.Add(name + (b == bottom ? "" : " from another bar")));
            try
            {
                var buttons = _app.Run(() => StartedApp.Descendants(bottom).OfType<Button>().ToList());
                // The test expects the third button found in the tree to send Btn3 and the first
                // to send Btn1, recorded in the order they are pressed.
                _app.Run(() => { buttons[2].Command.Execute(null); buttons[0].Command.Execute(null); });
                Assert.Equal(new[] { "Btn3", "Btn1" }, sent);
            }
            finally
            {
                // Unsubscribed in finally; otherwise MessagingCenter would keep calling this
                // object's handlers in later tests.
                foreach (var name in new[] { "Btn1", "Btn2", "Btn3", "Btn4" })
                    MessagingCenter.Unsubscribe<BottomBar>(this, name);
            }
        }

        [Fact]
        public void AChartCentresTheNoteAskedFor_WhenSomeHaveNoString_AndShrinksToFitAShortView()
        {
            _app.Home();
            var guitar = new List<SimpleNote> { new SimpleNote(NoteEnum.E, 2), new SimpleNote(NoteEnum.A, 2), new SimpleNote(NoteEnum.D, 3), new SimpleNote(NoteEnum.G, 3), new SimpleNote(NoteEnum.B, 3), new SimpleNote(NoteEnum.E, 4) };
            // C2 up to E5: the first four lie below the lowest string.
            var notes = Enumerable.Range(0, 41).Select(i => new SimpleNote(NoteEnum.C, 2).Inc(i)).Select(n => new ColoredNote(new MusicNote(n.NoteValue, n.Octave), Color.Black)).ToList();
            TabChart tab = null;
            FingerboardChart fingerboard = null;
            SKBitmap painted = null;
            _app.Run(() =>
            {
                tab = new TabChart { BackgroundColor = Color.White, MaxTabFret = 12, StringNotes = guitar, BindingContext = notes };
                // Half its natural height, so the chart has to shrink its strings to fit.
                tab.HeightRequest = tab.NativeHeight / 2;
                // The 1.25 zoom is used below to check the end clamp in the chart's own units.
                fingerboard = new FingerboardChart { BackgroundColor = Color.White, MaxTabFret = 12, StringNotes = guitar, BindingContext = notes, ViewScaling = 1.25 };
                ((SKGLView)tab.Content).PaintSurface += (s, e) => painted = SKBitmap.FromImage(e.Surface.Snapshot());
                Show(new ContentPage { Content = new StackLayout { Children = { tab, fingerboard } } });
            });

            // The short tab draws all six strings, shrunk to its height.
            bool Line(int y) => y >= 0 && Enumerable.Range(0, painted.Width).Count(x => painted.GetPixel(x, y).Red < 100) > painted.Width / 2;
            Assert.Equal(6, Enumerable.Range(0, painted.Height).Count(y => Line(y) && !Line(y - 1)));

            // A note near the end brings the end of the chart to the view's right edge, at any zoom.
            _app.Run(() => { tab.CenterItem = 38; fingerboard.CenterItem = 40; });
            // Item 38 of 41 can't be centred without going past the end, so the translation stops
            // at Width − InfWidth.
            Assert.Equal(_app.Run(() => tab.Width - tab.InfWidth), tab.InfTranslationX);
            // The fingerboard clamps in its own units at scale 1.25: (Width − 1.25·InfWidth) /
            // 1.25.
            Assert.Equal(_app.Run(() => (fingerboard.Width - 1.25 * fingerboard.InfWidth) / 1.25), fingerboard.InfTranslationX);
        }

        [Fact]
        public void ThePopupPickerSharesItsViewModelWithWhatItHolds()
        {
            _app.Home();
            _app.TapTile(Strings.QuickStart);
            var vm = _app.Page.BindingContext;
            _app.Tap(((QuickStartViewModel)vm).NoteString);
            // The picker is opened by tapping the note button of the Quick Start page.
            var picker = _app.Shown<PopupPicker>().Single();
            // The picker's content must use the page's own view model, not one of its own.
            Assert.Same(vm, _app.Run(() => picker.Content.BindingContext));
            // Cancel closes the picker, so later tests don't find it still shown.
            _app.Tap(CoreStrings.BtnCancel);
        }
    }
}
