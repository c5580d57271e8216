/*
 * Base class for Xamarin.Forms views that draw music staves through an IGraphics delegate.
 * Bindable properties (next note, centred item, clef, key, octave offset, render-all mode) mark
 * the view as changed in their change callbacks. Some of those callbacks ask the delegate to clear
 * and refresh; others move PositionX to an entry of XPositions. Every vertical coordinate comes
 * from the ledger counts, the margins and INTER_LINE_DISTANCE plus RenderY, so staff lines, note
 * heights and the measured height stay consistent. The constructor registers OnDraw as the
 * delegate's redraw action, BlitRendering posts kickDraw to the main thread, and Dispose releases
 * the delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using ralnoVel.Core.Enums;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Interfaces;

namespace ralnoVel.Core.Control.Music.Base
{
    /// <summary>
    /// Subclasses supply the drawing by overriding OnDraw, ClearAndRefresh and NativeHeight; this
    /// class keeps the geometry, the size requests and the scroll position.
    /// </summary>
    public abstract class NewBaseView : ContentView, IBaseMusicRenderer, IDisposable
    {
        /// <summary>
        /// Raised by TryCenterItem with a null EventArgs after PositionX may have moved, whether or
        /// not the index was valid.
        /// </summary>
        public EventHandler Refresh;
        /// <summary>
        /// Run on the main thread by BlitRendering; a null value makes the blit a no-op.
        /// </summary>
        public Action kickDraw;

        /// <summary>
        /// Two-way, default -1. The callback marks the view changed, then NextNoteIndexUpdated
        /// recentres, draws and blits.
        /// </summary>
        public static readonly BindableProperty NextNoteIndexProperty = BindableProperty.Create(nameof(NextNoteIndex), typeof(int),
                typeof(NewBaseView), -1, BindingMode.TwoWay, null, (bindable, value, newValue) =>
            {
                NewBaseView b = (NewBaseView)bindable;

                b.HasChanged = true;
                b.NextNoteIndexUpdated((int)newValue);
            });
        /// <summary>
        /// Default -1; the callback only marks the view changed and stores the value.
        /// </summary>
        public static readonly BindableProperty PositionXProperty = BindableProperty.Create(nameof(PositionX), typeof(int), typeof(NewBaseView), -1,
            BindingMode.OneWay, null, (bindable, value, newValue) =>
            {
                NewBaseView b = (NewBaseView)bindable;

                b.HasChanged = true;
                b.PositionX = (int)newValue;
            });


        /// <summary>
        /// In RenderAll mode an in-range index sets PositionX from XPositions and sets
        /// NextNoteIndex, which recentres and redraws; e.g. XPositions [10, 40, 75.6] and index 2
        /// give PositionX 75 and NextNoteIndex 2. An out-of-range index only marks the view
        /// changed. Outside RenderAll mode the value goes to TryCenterItem.
        /// </summary>
        public static readonly BindableProperty CenterItemProperty = BindableProperty.Create(nameof(CenterItem), typeof(int),
            typeof(NewBaseView), -1, BindingMode.OneWay, null, (bindable, value, newValue) =>
            {
                NewBaseView b = (NewBaseView)bindable;
                int index = (int)newValue;

                b.HasChanged = true;
                if (b.RenderAll)
                {
                    if (index >= 0 && b.XPositions != null && b.XPositions.Count > 0 && index < b.XPositions.Count)
                    {
                        b.PositionX = (int)b.XPositions[index];                        
                        b.NextNoteIndex = index;
                    }
                }
                else
                {
                    b.CenterItem = (int)newValue;
                    b.TryCenterItem((int)newValue);
                }
            });

        /// <summary>
        /// Only Grand adds a second staff, so measure is invalidated only on a switch into or out
        /// of Grand (Treble to Grand yes, Treble to Bass no). The delegate is cleared and refreshed
        /// on every change.
        /// </summary>
        public static readonly BindableProperty BarTypeProperty = BindableProperty.Create(nameof(BarType), typeof(ClefType),
            typeof(NewBaseView), ClefType.Treble, BindingMode.OneWay, null,  (bindable, value, newValue) =>
            {
                NewBaseView b = (NewBaseView)bindable;
                ClefType oldBarType = (ClefType)value;
                ClefType newBarType = (ClefType)newValue;

                // True exactly when one side is Grand and the other is not.
                bool heightChanged = ((oldBarType == ClefType.Grand && newBarType != ClefType.Grand) ||
                    (oldBarType != ClefType.Grand && newBarType == ClefType.Grand));

                b.BarType = newBarType;                
                b.HasChanged = true;
                if (heightChanged)
                    b.GraphicsDelegate?.InvalidateMeasure();
                b.GraphicsDelegate?.ClearAndRefresh();
            });
        /// <summary>
        /// Default is null; any change clears and refreshes the delegate.
        /// </summary>
        public static readonly BindableProperty KeyProperty = BindableProperty.Create(nameof(Key), typeof(MusicKey),
            typeof(NewBaseView), null, BindingMode.OneWay, null, (bindable, value, newValue) =>
            {
                NewBaseView b = (NewBaseView)bindable;
                b.Key = (MusicKey)newValue;
                b.HasChanged = true;
                b.GraphicsDelegate?.ClearAndRefresh();
            });

        /// <summary>
        /// Read by HeightForNote only when adjustForInstrument is true, where it shifts notes down
        /// by whole octaves.
        /// </summary>
        public static readonly BindableProperty OctaveOffsetProperty = BindableProperty.Create(nameof(OctaveOffset), typeof(int),
            typeof(NewBaseView), 0, BindingMode.OneWay, null, (bindable, value, newValue) =>
            {
                NewBaseView b = (NewBaseView)bindable;
                b.OctaveOffset = (int)newValue;
                b.HasChanged = true;
                b.GraphicsDelegate?.ClearAndRefresh();
            });

        /// <summary>
        /// Written by NextNoteIndexUpdated with the index it is given.
        /// </summary>
        int _nextNote = -1;
        public int NextNoteIndex
        {
            get { return (int)GetValue(NextNoteIndexProperty); }
            set { SetValue(NextNoteIndexProperty, value); }
        }

        public int PositionX
        {
            get { return (int)GetValue(PositionXProperty); }
            set { SetValue(PositionXProperty, value); }
        }

        public int CenterItem
        {
            get { return (int)GetValue(CenterItemProperty); }
            set { SetValue(CenterItemProperty, value); }
        }

        public ClefType BarType
        {
            get { return (ClefType)GetValue(BarTypeProperty); }
            set { SetValue(BarTypeProperty, value); }
        }

        public MusicKey Key
        {
            get { return (MusicKey)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        /// <summary>
        /// Dirty flag, set by every property callback and by MaxRenderX; it starts true, so the
        /// first state counts as changed.
        /// </summary>
        protected bool HasChanged { get; set; } = true;

        public int OctaveOffset
        {
            get { return (int)GetValue(OctaveOffsetProperty); }
            set { SetValue(OctaveOffsetProperty, value); }
        }

        /// <summary>
        /// Target path for the one-shot save in OnDrawComplete; only read while SaveBmpOnNextDraw
        /// is true.
        /// </summary>
        public string SaveBmpPath { get; set; }
        public bool SaveBmpOnNextDraw { get; set; }

        double _customScale = 1.0;
        /// <summary>
        /// The setter pushes the new scale to the delegate. The same factor multiplies the
        /// requested size in MaxRenderX and CheckRightSize.
        /// </summary>
        public double CustomScale
        {
            get => _customScale;
            set
            {
                _customScale = value;
                GraphicsDelegate?.SetDrawingScale((float)CustomScale);
            }
        }
        
		/// <summary>
		/// Default true. It decides how CenterItem moves the view and whether MaxRenderX resizes
		/// the bitmap.
		/// </summary>
		public static readonly BindableProperty RenderAllProperty = BindableProperty.Create(nameof(RenderAll), typeof(bool),
            typeof(NewBaseView), true, BindingMode.TwoWay, null, (bindable, value, newValue) =>
            {
                NewBaseView b = (NewBaseView)bindable;
                b.HasChanged = true;
                b.RenderAll = (bool)newValue;
            });
        public bool RenderAll
        {
            get { return (bool)GetValue(RenderAllProperty); }
            set { SetValue(RenderAllProperty, value); }
        }

        int _maxRenderX = -1;
        /// <summary>
        /// Acts only in RenderAll mode and only when the value really changes. A positive width
        /// resizes the bitmap to MaxRenderX by NativeHeight. The size request is rewritten only
        /// when unset (negative) or when the width grew, so shrinking keeps the larger request.
        /// E.g. Treble, CustomScale 1.5, MaxRenderX 800 gives a request of 1200 by 309. A blit
        /// follows even for a non-positive width.
        /// </summary>
        public int MaxRenderX
        {
            get => _maxRenderX;
            set
            {
                bool isChanged = _maxRenderX != value;
                // Compared against the old value, so it must be computed before the assignment
                // below.
                bool isIncreased = value > _maxRenderX;
                _maxRenderX = value;
                if (RenderAll && isChanged)
                {
                    DependencyService.Get<IPlatformDebug>().Error("MaxRenderX BMP maxRenderX " + MaxRenderX + " x " + NativeHeight + " changed:" + isChanged 
                        + "  increased:" + isIncreased);
                    if (MaxRenderX > 0)
                    {
                        GraphicsDelegate?.SetSize(MaxRenderX, (int)NativeHeight);
                        HasChanged = true;
                        if (WidthRequest < 0 || HeightRequest < 0 || isIncreased)
                        {
                            WidthRequest = MaxRenderX * CustomScale;
                            HeightRequest = NativeHeight * CustomScale;
                            DependencyService.Get<IPlatformDebug>().Error("MaxRenderX  " + WidthRequest + ", " + HeightRequest);
                            ForceLayout();
                        }
                    }
                    BlitRendering();
                }
            }
        }

        /// <summary>
        /// X coordinate per item index, created empty by the constructor. CenterItem and
        /// TryCenterItem read it and truncate entries to int.
        /// </summary>
        protected List<float> XPositions { get; set; }

        private double originalWidth = -1, originalHeight = -1;
        /// <summary>
        /// Starts at the screen multiplier; only the DrawingScale setter rewrites it.
        /// </summary>
        private float _scale = BaseApp.ScreenMultiplier;
        private double initialHeight = -1;

        /// <summary>
        /// Ignores its argument and returns the bitmap width divided by the screen multiplier. It
        /// needs GraphicsDelegate set, or reading Value on the null result throws.
        /// </summary>
        private double FindWidth(double d)
        {
            return (GraphicsDelegate?.BmpWidth).Value / BaseApp.ScreenMultiplier;
        }

        /// <summary>
        /// -1 stands for "no delegate" here and in BmpWidth and BmpHeight; CheckRightSize treats a
        /// non-positive size as nothing to match.
        /// </summary>
        public float Aspect()
        {
            if (GraphicsDelegate != null)
                return GraphicsDelegate.AspectRatio;

            return -1;
        }

        public int BmpWidth()
        {
            if (GraphicsDelegate != null)
                return GraphicsDelegate.BmpWidth;

            return -1;
        }

        public int BmpHeight()
        {
            if (GraphicsDelegate != null)
                return GraphicsDelegate.BmpHeight;

            return -1;
        }

        /// <summary>
        /// Returns early without a bitmap size. Otherwise, when the truncated request differs from
        /// bitmap times CustomScale, it requests bitmap times CustomScale divided by the screen
        /// multiplier and forces layout. E.g. bitmap 800 by 206, scale 1 and multiplier 2 request
        /// 400 by 103.
        /// </summary>
        protected void CheckRightSize()
        {
            if (BmpWidth() <= 0 || BmpHeight() <= 0) return;

            var w = (int)(BmpWidth() * CustomScale);
            var h = (int)(BmpHeight() * CustomScale);
            if ((int)WidthRequest != w || (int)HeightRequest != h)
            {
                WidthRequest = BmpWidth() * CustomScale / BaseApp.ScreenMultiplier;
                HeightRequest = BmpHeight() * CustomScale / BaseApp.ScreenMultiplier;
                DependencyService.Get<IPlatformDebug>().Error("CheckRightSize  desired " + WidthRequest + ", " + HeightRequest 
                    + "   Bmp " + BmpWidth() + ", " + BmpHeight() + "  desired " + w + ", " + h);
                ForceLayout();
            }
        }

        /// <summary>
        /// Width and Height changes come through here, so every size allocation re-checks the
        /// request against the bitmap.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals(WidthProperty.PropertyName) || propertyName.Equals(HeightProperty.PropertyName))
                CheckRightSize();
        }

        /// <summary>
        /// The getter reports CustomScale as a float. The setter ignores the assigned value and
        /// stores screen multiplier divided by CustomScale in _scale.
        /// </summary>
        public float DrawingScale
        {
            get
            {
                return (float)CustomScale;
            }
            set
            {
                _scale = (float)(BaseApp.ScreenMultiplier / CustomScale);
            }
        }

        /// <summary>
        /// Target of all drawing; most calls use ?. so they do nothing once Dispose has set it to
        /// null.
        /// </summary>
        public IGraphics GraphicsDelegate { get; set; }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }
        /// <summary>
        /// With the defaults this is RenderY + 48, four spacings of 12.
        /// </summary>
        protected float TopStaffLineY
        {
            get
            {
                return TOP_TRB_LEDGER * INTER_LINE_DISTANCE + RenderY;
            }
        }

        /// <summary>
        /// Four more spacings below TopStaffLineY, so RenderY + 96 by default.
        /// </summary>
        protected float TrebLowerLedgerY
        {
            get
            {
                return TopStaffLineY + INTER_LINE_DISTANCE * BOT_TREB_LEDGER;
            }
        }

        /// <summary>
        /// A height, not a coordinate: 48 with the defaults.
        /// </summary>
        protected float BassUpperLedgerHeight
        {
            get
            {
                return INTER_LINE_DISTANCE * TOP_BASS_LEDGER;
            }
        }

        /// <summary>
        /// Four gaps between five lines, 48 with the defaults.
        /// </summary>
        protected float StaffHeight
        {
            get
            {
                return INTER_LINE_DISTANCE * 4;
            }
        }

        /// <summary>
        /// RenderY + 96 + 60 + 48 = RenderY + 204 with the defaults.
        /// </summary>
        protected float TopBassGrandStaffLineY
        {
            get
            {
                return TrebLowerLedgerY + 5 * INTER_LINE_DISTANCE + BassUpperLedgerHeight;
            }
        }

        /// <summary>
        /// Unlike the other staff properties this one includes TOP_MARGIN: 25 + 48 + 60 + 48 = 181,
        /// plus 48 for Grand = 229, plus RenderY.
        /// </summary>
        protected float TopBassStaffLineY
        {
            get
            {
                float topBassStaffLine = 0;
                topBassStaffLine += TOP_MARGIN + TOP_TRB_LEDGER * INTER_LINE_DISTANCE + 5 * INTER_LINE_DISTANCE + BOT_TREB_LEDGER * INTER_LINE_DISTANCE;
                if (BarType == ClefType.Grand)
                    topBassStaffLine += TOP_BASS_LEDGER * INTER_LINE_DISTANCE;
                return topBassStaffLine + RenderY;
            }
        }

        /// <summary>
        /// RenderY is added to every vertical coordinate computed in this class.
        /// </summary>
        protected int RenderX { get; set; }
        protected int RenderY { get; set; }

        /// <summary>
        /// Both margins enter NativeHeight; only TOP_MARGIN enters TopBassStaffLineY.
        /// </summary>
        protected float TOP_MARGIN = 25;
        protected float BOTTOM_MARGIN = 25;


        /// <summary>
        /// Empty hook; the property callbacks call the delegate's ClearAndRefresh, not this method.
        /// </summary>
        protected virtual void ClearAndRefresh()
        {
        }

        /// <summary>
        /// A width of 0 or less means the view's Width, and int.MinValue means no horizontal shift.
        /// With RenderY 0 the treble lines fall at y 60, 72, 84, 96 and 108; in Grand the bass
        /// lines follow at 216 to 264.
        /// </summary>
        protected void DrawStaff(int width = -1, int transX = int.MinValue)
        {
            float y = RenderY;
            int transXAmount = 0;

            GraphicsDelegate?.SetColor(Color.Black);
            GraphicsDelegate?.SetStrokeWidth(1);

            if (transX != int.MinValue)
                transXAmount = transX;

            double w = width > 0 ? width : Width;
            y += INTER_LINE_DISTANCE * TOP_TRB_LEDGER;
            for (int j = 0; j < 5; j++)
            {
                y += INTER_LINE_DISTANCE;
                GraphicsDelegate?.DrawLine(transXAmount, (int)y, (int)(transXAmount + w), (int)y);
            }
            if (BarType == ClefType.Grand)
            {
                // In Grand, the bass staff starts a gap of (BOT_TREB_LEDGER + TOP_BASS_LEDGER)
                // spacings below the last treble line. With the defaults that is 96, so its first
                // line is 108 below the last treble line.
                y += INTER_LINE_DISTANCE * (BOT_TREB_LEDGER) + INTER_LINE_DISTANCE * (TOP_BASS_LEDGER);
                for (int j = 0; j < 5; j++)
                {
                    y += INTER_LINE_DISTANCE;
                    GraphicsDelegate?.DrawLine(transXAmount, (int)y, (int)(transXAmount + w), (int)y);
                }
            }
        }


        /// <summary>
        /// The line overhangs the note by 8 on each side, from x-8 to x+width+8.
        /// </summary>
        protected void DrawLedgerLine(int x, int y, int width)
        {
            GraphicsDelegate?.SetStrokeWidth(1);
            GraphicsDelegate?.DrawLine(x - 8, y, x + width + 8, y);
        }

        /// <summary>
        /// Finds where a key-signature accidental sits. It starts on A for sharps or F for flats in
        /// a clef-dependent octave and steps up with Inc until the note enharmonically matches n.
        /// It then strips the accidental and asks HeightForNote. Tenor always starts on F3. A clef
        /// outside the four cases returns 0.
        /// </summary>
        protected float GetKeySigHeight(NoteEnum n, bool sharp, ClefType? t = null)
        {
            if (!t.HasValue)
                t = BarType;

            n = n.PureNoteFromNote();
            switch (t)
            {
                case ClefType.Treble:
                    var starting = sharp ? new SimpleNote(NoteEnum.A, 4) : new MusicNote(NoteEnum.F, 4);
                    while (!starting.NoteValue.Value.EnharmonicMatch(n))
                        starting = starting.Inc();
                    var test = starting.Copy();
                    test.NoteValue = test.NoteValue.Value.PureNoteFromNote();

                    return HeightForNote(test);
                case ClefType.Bass:
                    var startingBass = sharp ? new SimpleNote(NoteEnum.A, 2) : new MusicNote(NoteEnum.F, 2);
                    while (!startingBass.NoteValue.Value.EnharmonicMatch(n))
                        startingBass = startingBass.Inc();
                    var testBass = startingBass.Copy();
                    testBass.NoteValue = testBass.NoteValue.Value.PureNoteFromNote();

                    return HeightForNote(testBass);
                case ClefType.Alto:
                    var startingAlto = sharp ? new SimpleNote(NoteEnum.A, 3) : new MusicNote(NoteEnum.F, 3);
                    while (!startingAlto.NoteValue.Value.EnharmonicMatch(n))
                        startingAlto = startingAlto.Inc();
                    var testAlto = startingAlto.Copy();
                    testAlto.NoteValue = testAlto.NoteValue.Value.PureNoteFromNote();

                    return HeightForNote(testAlto);
                case ClefType.Tenor:
                    var startingTenor = new SimpleNote(NoteEnum.F, 3);
                    while (!startingTenor.NoteValue.Value.EnharmonicMatch(n))
                        startingTenor = startingTenor.Inc();
                    var testTenor = startingTenor.Copy();
                    testTenor.NoteValue = testTenor.NoteValue.Value.PureNoteFromNote();

                    return HeightForNote(testTenor);
                default:
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Matches only the listed letter and octave pairs per clef; Grand checks both the treble
        /// and bass lists. E.g. C4 in Treble is true, D3 in Treble is false, and a note without a
        /// value is false.
        /// </summary>
        protected bool NeedsLedgeLines(MusicNote n)
        {
            if (!n.NoteValue.HasValue)
                return false;

            if ((BarType == ClefType.Treble || BarType == ClefType.Grand) && (n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 3 ||
               n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 4 || n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 5 ||
               n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 6 || n.NoteValue.Value.FullNoteFromNote() == FullNote.E && n.Octave == 6))
                return (true);

            if ((BarType == ClefType.Bass || BarType == ClefType.Grand) && (n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 4 ||
               n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 4 || n.NoteValue.Value.FullNoteFromNote() == FullNote.E && n.Octave == 2 ||
               n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 2))
                return (true);

            if ((BarType == ClefType.Alto) && (n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 5 ||
               n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 5 || n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 2 ||
               n.NoteValue.Value.FullNoteFromNote() == FullNote.D && n.Octave == 3))
                return (true);

            if ((BarType == ClefType.Tenor) && (n.NoteValue.Value.FullNoteFromNote() == FullNote.G && n.Octave == 4 ||
               n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 4 || n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 2 ||
               n.NoteValue.Value.FullNoteFromNote() == FullNote.G && n.Octave == 2))
                return (true);

            return (false);
        }

        /// <summary>
        /// True only for the five sharp enum values listed; a note without a value gives false.
        /// </summary>
        protected bool IsFlat(MusicNote n)
        {
            if (!n.NoteValue.HasValue)
                return false;

            if (n.NoteValue == NoteEnum.A_Sharp || n.NoteValue == NoteEnum.C_Sharp || n.NoteValue == NoteEnum.D_Sharp || n.NoteValue == NoteEnum.F_Sharp ||
                n.NoteValue == NoteEnum.G_Sharp)
                return true;

            return false;
        }

        /// <summary>
        /// Returns -1 when the note has no value. Otherwise each step of the letter index moves
        /// half a spacing (6) up, and each octave below 4 adds 42. E.g. Treble has middleCY 120,
        /// and a note with letter index 0 in octave 5 lands at 120 - 42 = 78 plus RenderY.
        /// OctaveOffset counts only when adjustForInstrument is true.
        /// </summary>
        protected float HeightForNote(SimpleNote n, bool adjustForInstrument = false)
        {
            if (!n.NoteValue.HasValue)
                return -1;

            float halfInterval = INTER_LINE_DISTANCE / 2;
            int bottomAddition = 0;
            float middleCY = 0;

            if (BarType == ClefType.Treble)
                middleCY = (TOP_TRB_LEDGER + 6) * INTER_LINE_DISTANCE;
            else if (BarType == ClefType.Alto)
                middleCY = (TOP_TRB_LEDGER + 3) * INTER_LINE_DISTANCE;
            else if (BarType == ClefType.Tenor)
                middleCY = (TOP_TRB_LEDGER + 2) * INTER_LINE_DISTANCE;
            else if (BarType == ClefType.Bass)
                middleCY = (TOP_TRB_LEDGER + 0) * INTER_LINE_DISTANCE;
            else if (BarType == ClefType.Grand)
            {
                middleCY = (TOP_TRB_LEDGER + 6) * INTER_LINE_DISTANCE;
                // In Grand, notes shown below octave 4 drop onto the lower staff by
                // (BOT_TREB_LEDGER + TOP_BASS_LEDGER - 1) spacings, 84 with the defaults.
                if (n.Octave - (adjustForInstrument ? OctaveOffset : 0) < 4)
                    bottomAddition = (int)((BOT_TREB_LEDGER + TOP_BASS_LEDGER - 1) * INTER_LINE_DISTANCE);
            }

            // Shifts the letter index down by two, then wraps negatives by adding 7, keeping it in
            // 0 to 6.
            var f = (int)n.NoteValue.Value.FullNoteFromNote() - 2;
            f = (f < 0 ? f + 7 : f);
            int octaveDelta = (4 - n.Octave + (adjustForInstrument ? OctaveOffset : 0)) * 7;
            float height = ((-f + octaveDelta) * halfInterval);
            return middleCY + height + bottomAddition + RenderY;
        }

        /// <summary>
        /// With the defaults a single staff is 25 + 48 + 60 + 48 + 25 = 206. Grand adds 48 + 60 +
        /// 48 for 362. Bass, Alto and Tenor measure the same as Treble.
        /// </summary>
        public virtual float NativeHeight
        {
            get
            {
                float height = 0;
                height += TOP_MARGIN;
                height += INTER_LINE_DISTANCE * TOP_TRB_LEDGER;
                for (int i = 0; i < 5; i++)
                {
                    height += INTER_LINE_DISTANCE;
                }
                height += INTER_LINE_DISTANCE * BOT_TREB_LEDGER;

                if (BarType == ClefType.Grand)
                {
                    height += INTER_LINE_DISTANCE * TOP_BASS_LEDGER;
                    for (int i = 0; i < 5; i++)
                    {
                        height += INTER_LINE_DISTANCE;
                    }
                    height += INTER_LINE_DISTANCE * BOT_BASS_LEDGER;
                }
                height += BOTTOM_MARGIN;
                return height;
            }
        }

        /// <summary>
        /// Counts of spacings reserved above and below each staff for ledger lines; all the
        /// geometry above scales with them.
        /// </summary>
        protected int TOP_TRB_LEDGER = 4;
        protected int BOT_TREB_LEDGER = 4;
        protected int TOP_BASS_LEDGER = 4;
        protected int BOT_BASS_LEDGER = 4;
        /// <summary>
        /// Instance initializer reading the static spacing, so 6 with the default of 12.
        /// </summary>
        protected float BLOB_HEIGHT = INTER_LINE_DISTANCE * 0.5f;
        /// <summary>
        /// Static and writable, so a change affects every view of this type.
        /// </summary>
        static protected float INTER_LINE_DISTANCE = 12;

        /// <summary>
        /// Takes the whole width constraint, ignores the height constraint and asks for
        /// NativeHeight.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            base.OnMeasure(widthConstraint, heightConstraint);
            float height = NativeHeight;
            return new SizeRequest(new Size(widthConstraint, height));
        }

        /// <summary>
        /// Registered as the delegate's redraw action in the constructor and called directly by
        /// NextNoteIndexUpdated.
        /// </summary>
        public virtual void OnDraw()
        {
        }

        public IGraphics Graphics()
        {
            return GraphicsDelegate;
        }


        /// <summary>
        /// Returns before kickDraw runs; the call is queued on the UI thread.
        /// </summary>
        protected void BlitRendering()
        {
            Device.BeginInvokeOnMainThread(delegate 
            {
                kickDraw?.Invoke();

            });
        }

        /// <summary>
        /// One-shot: the flag is cleared before saving, so a later draw does not save again.
        /// </summary>
        protected virtual void OnDrawComplete()
        {
            if (SaveBmpOnNextDraw)
            {
                SaveBmpOnNextDraw = false;
                GraphicsDelegate?.Save(SaveBmpPath);
            }
        }

        /// <summary>
        /// Setting the delegate to null makes later ?. calls no-ops and a second Dispose harmless.
        /// </summary>
        public void Dispose()
        {
            if (GraphicsDelegate != null)
            {
                GraphicsDelegate?.Dispose();
                GraphicsDelegate = null;
            }
        }

        /// <summary>
        /// Gets the graphics from the platform service registered with DependencyService.
        /// </summary>
        public NewBaseView() : this(DependencyService.Get<IPlatformService>().NativeGraphics())
        {
        }

        /// <summary>
        /// The graphics must be non-null, since the redraw registration dereferences it directly.
        /// </summary>
        public NewBaseView(IGraphics graphics)
        {
            GraphicsDelegate = graphics;
            GraphicsDelegate.OnRedrawAction(OnDraw);
            XPositions = new List<float>();
        }

        /// <summary>
        /// The order matters: store the index, move PositionX, draw, then post the blit so the
        /// screen shows the new position.
        /// </summary>
        protected void NextNoteIndexUpdated(int i)
        {
            _nextNote = i;
            TryCenterItem(_nextNote);
            OnDraw();
            BlitRendering();
        }

        /// <summary>
        /// A valid index moves PositionX to its entry and -1 resets it to 0. Any other index leaves
        /// it unchanged, e.g. 5 with two entries. Refresh is raised in every case.
        /// </summary>
        protected void TryCenterItem(int newValue)
        {
            if (newValue >= 0 && XPositions != null && XPositions.Count > 0 && newValue < XPositions.Count)
            {
                PositionX = (int)XPositions[newValue];
            }
            else if (newValue == -1)
            {
                PositionX = 0;
            }
            Refresh?.Invoke(this, null);
        }
    }
}
