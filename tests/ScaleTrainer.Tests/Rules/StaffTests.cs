/*
 * Checks where four staff views put lines and notes. Each view is wrapped in a small subclass that
 * exposes its protected members through IStaff. Views that take an IGraphics get a DispatchProxy
 * of Lines, which records drawn lines as floats, so tests can assert on coordinates without a real
 * surface. Staves builds one of each view with the requested clef, so one theory case runs the
 * same assertion over all four. Views are created and drawn inside _app.Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ralnoVel.Core.Control.Music;
using ralnoVel.Core.Control.Music.Base;
using ralnoVel.Core.Control.Music.View;
using ralnoVel.Core.Enums;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Tests.Jobs;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// Where the staff views put lines and notes. BarView, SkiaBarView, NewBaseView and NewBarView
    /// each hold the same staff rules; the views are built on the started program's main thread.
    /// </summary>
    [Collection("App")]
    public class StaffTests
    {
        readonly StartedApp _app;

        public StaffTests(StartedApp app)
        {
            _app = app;
        }

        /// <summary>Graphics that keep each line drawn (x1, y1, x2, y2) and draw nothing.</summary>
        public class Lines : DispatchProxy
        {
            /// <summary>
            /// One array per DrawLine call, in call order; the tests index into it, so the drawing
            /// order matters.
            /// </summary>
            public readonly List<float[]> Drawn = new List<float[]>();

            /// <summary>
            /// The cast only succeeds for an object made by DispatchProxy.Create&lt;IGraphics,
            /// Lines&gt;; anything else throws InvalidCastException.
            /// </summary>
            public static List<float[]> Of(IGraphics g) => ((Lines)(object)g).Drawn;

            protected override object Invoke(MethodInfo m, object[] args)
            {
                // Only calls named DrawLine are kept, with each argument passed through
                // Convert.ToSingle in parameter order; every other call is dropped.
                if (m.Name == nameof(IGraphics.DrawLine))
                    Drawn.Add(args.Select(Convert.ToSingle).ToArray());
                // A value-type result comes back as its default (0, false), so the view never gets
                // null where a struct is expected; void and reference results get null.
                return m.ReturnType.IsValueType && m.ReturnType != typeof(void) ? Activator.CreateInstance(m.ReturnType) : null;
            }
        }

        /// <summary>
        /// Gives the theories one way to reach the same protected staff methods on four view types
        /// that share no public surface for them.
        /// </summary>
        public interface IStaff
        {
            ClefType BarType { get; set; }
            int OctaveOffset { get; set; }
            bool Needs(MusicNote n);
            float Height(SimpleNote n, bool forInstrument = false);
        }

        class Bar : BarView, IStaff
        {
            public bool Needs(MusicNote n) => NeedsLedgeLines(n);
            public float Height(SimpleNote n, bool forInstrument = false) => HeightForNote(n, forInstrument);
        }

        class Skia : SkiaBarView, IStaff
        {
            public bool Needs(MusicNote n) => NeedsLedgeLines(n);
            public float Height(SimpleNote n, bool forInstrument = false) => HeightForNote(n, forInstrument);
            public float Middle => MiddleLineY();
            public void Draw(SKCanvas canvas) => DrawStaff(canvas, 100);
        }

        class Base : NewBaseView, IStaff
        {
            /// <summary>
            /// The view draws into a recording proxy instead of a surface, so DrawStaff leaves its
            /// lines in Lines.Drawn.
            /// </summary>
            public Base() : base(DispatchProxy.Create<IGraphics, Lines>()) { }
            public bool Needs(MusicNote n) => NeedsLedgeLines(n);
            public float Height(SimpleNote n, bool forInstrument = false) => HeightForNote(n, forInstrument);
            public (float, float) TopAndBassTop => (TopStaffLineY, TopBassGrandStaffLineY);
            public void Draw(int width, int transX) => DrawStaff(width, transX);
        }

        class Notation : NewBarView, IStaff
        {
            public Notation() : base(DispatchProxy.Create<IGraphics, Lines>()) { }
            public bool Needs(MusicNote n) => NeedsLedgeLines(n);
            public float Height(SimpleNote n, bool forInstrument = false) => HeightForNote(n, forInstrument);
            public (float, float) TopAndBassTop => (TopStaffLineY, TopBassGrandStaffLineY);
            public void Draw(int width, int transX) => DrawStaff(width, transX);
        }

        /// <summary>
        /// The views are constructed and their clef is set inside _app.Run; the list is then
        /// returned to the calling test.
        /// </summary>
        List<IStaff> Staves(ClefType clef) => _app.Run(() =>
        {
            var staves = new List<IStaff> { new Bar(), new Skia(), new Base(), new Notation() };
            staves.ForEach(s => s.BarType = clef);
            return staves;
        });

        [Theory]
        [InlineData(ClefType.Bass, NoteEnum.D, 3, false)]
        [InlineData(ClefType.Bass, NoteEnum.B, 3, false)]
        [InlineData(ClefType.Bass, NoteEnum.E, 2, true)]
        [InlineData(ClefType.Tenor, NoteEnum.G, 3, false)]
        [InlineData(ClefType.Tenor, NoteEnum.B, 2, true)]
        [InlineData(ClefType.Alto, NoteEnum.B, 3, false)]
        public void LedgerLinesAreNeededOffTheStaffOnly(ClefType clef, NoteEnum note, int octave, bool needed)
        {
            // On the bass clef, D3 and B3 need no ledger line, B3 sitting just above the top line,
            // while E2 lies below the space under the bottom line and needs one.
            Assert.All(Staves(clef), s => Assert.Equal(needed, s.Needs(new MusicNote(note, octave))));
        }

        [Fact]
        public void OnAGrandStaff_ANoteGoesToTheStaffOfTheOctaveShown()
        {
            // A guitar is written an octave above its sound: its E3 is shown as E4, on the treble
            // staff.
            Assert.All(Staves(ClefType.Grand), s =>
            {
                // With OctaveOffset -1 and forInstrument true, E3 must get the same height as a
                // plain E4.
                s.OctaveOffset = -1;
                Assert.Equal(s.Height(new SimpleNote(NoteEnum.E, 4)), s.Height(new SimpleNote(NoteEnum.E, 3), true));
            });
        }

        [Fact]
        public void GrandStaff_LinesSpanTheWidthAskedFor_TheBassTopLineYSitsAsTheTrebleOne()
        {
            _app.Run(() =>
            {
                var notation = new Notation { BarType = ClefType.Grand };
                // Width 100 at transX 50, so every line must run in x from 50 to 150, from transX
                // to transX + width.
                notation.Draw(100, 50);
                var lines = Lines.Of(notation.GraphicsDelegate);
                // The test reads lines[0] as the treble top line and lines[5] as the bass top
                // line.
                Assert.Equal(10, lines.Count);
                Assert.All(lines, l => Assert.Equal((50f, 150f), (l[0], l[2])));
                var (top, bassTop) = notation.TopAndBassTop;
                // Each top line's drawn y minus its reported property must match, so both staves
                // are offset from their properties by the same amount.
                Assert.Equal(lines[0][1] - top, lines[5][1] - bassTop);

                // For NewBaseView only the offset rule is checked, not the line count or the x
                // range.
                var view = new Base { BarType = ClefType.Grand };
                view.Draw(100, 50);
                lines = Lines.Of(view.GraphicsDelegate);
                (top, bassTop) = view.TopAndBassTop;
                Assert.Equal(lines[0][1] - top, lines[5][1] - bassTop);
            });
        }

        [Fact]
        public void SkiaBarView_TheMiddleLineIsB4s_ABassStaffIsDrawnAtTheScaleOfTheTrebleStaff()
        {
            _app.Run(() =>
            {
                var skia = new Skia();
                Assert.Equal(skia.Height(new SimpleNote(NoteEnum.B, 4)), skia.Middle);

                skia.BarType = ClefType.Grand;
                // The bitmap is 100 by NativeHeight in view units, times Scale, matching the width
                // of 100 given to DrawStaff.
                using (var bmp = new SKBitmap((int)(100 * skia.Scale), (int)(skia.NativeHeight * skia.Scale)))
                using (var canvas = new SKCanvas(bmp))
                {
                    skia.Draw(canvas);
                    // The treble lines are at 60 to 108 and the bass lines at 216 to 264.
                    foreach (var y in new[] { 60, 108, 216, 264 })
                        Assert.True(bmp.GetPixel((int)(50 * skia.Scale), (int)(y * skia.Scale)).Alpha > 128, y.ToString());
                }
            });
        }

        [Fact]
        public void ConnectedQuaversEndingOnAnIncompleteBeat_EachHasAStem()
        {
            var graphics = DispatchProxy.Create<IGraphics, Lines>();
            var lines = Lines.Of(graphics);
            _app.Run(() =>
            {
                var view = new NewBarMusicView(graphics) { Key = new MusicKey(KeyType.Major, NoteEnum.C) };
                // Layout comes before binding the notes, and its lines are cleared next, so only
                // drawing that follows the binding is counted.
                view.Layout(new Rectangle(0, 0, 600, 200));
                lines.Clear();
                // Three quavers, G4, A4 and B4, in C major.
                view.BindingContext = new ObservableCollectionFast<MusicNote>(
                    new[] { NoteEnum.G, NoteEnum.A, NoteEnum.B }.Select(n => new MusicNote(n, 4, Length.Quaver)));
            });
            // Stems are the upright lines; the staff and the fins are not.
            Assert.Equal(3, lines.Count(l => l[0] == l[2]));
        }

        [Fact]
        public void AChartTakesRenderAll()
        {
            // A RenderAll of false, set in the initializer, must read back false.
            Assert.False(_app.Run(() => new NewTabChart { RenderAll = false }.RenderAll));
        }
    }
}
