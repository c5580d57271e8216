/*
 * Renders a single-line music staff with its notes onto a graphics delegate, and supports
 * horizontal scrolling. The bound context is a list of plain, colored or timed notes. A change to
 * that collection, the size, the time signature or the scroll offset sets HasChanged, then calls
 * OnDraw and BlitRendering. OnDraw takes a lock and draws the next-note highlight. It then calls
 * DrawNotes, which lays out the clef, key signature, time signature and each note left to right by
 * advancing RenderX. Beamed notes are buffered in groupedStems and flushed by RenderGroup at each
 * beat boundary and after the last note.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ralnoVel.Core.Enums;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Control.Music.Base;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Maths;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using Xamarin.Forms;
using Math = System.Math;
using Point = ralnoVel.Core.Maths.Point;

namespace ralnoVel.Core.Control.Music
{
    public class NewBarMusicView : NewBarView
    {
        /// <summary>
        /// Bindable time signature, defaulting to TimeSig.Undefined. The change callback only flags
        /// the view as dirty and stores the value; it does not draw, so the new signature appears
        /// on the next OnDraw.
        /// </summary>
        public static readonly BindableProperty TimeSigProperty =
            BindableProperty.Create("TimeSig", typeof(TimeSig), typeof(NewBarMusicView), TimeSig.Undefined, BindingMode.OneWay, null,
                (bindable, oldValue, newValue) =>
                {
                    var control = (NewBarMusicView)bindable;
                    control.HasChanged = true;
                    control.TimeSig = (TimeSig)newValue;
                });

        /// <summary>
        /// Last allocated size truncated to int, with -1 meaning no allocation has happened yet.
        /// OnSizeAllocated uses these to ignore repeat calls with the same whole-pixel size.
        /// </summary>
        private int _lastSizeChangedH = -1;
        private int _lastSizeChangedW = -1;
        /// <summary>
        /// Serializes OnDraw so two redraws triggered from different callbacks cannot interleave
        /// translate and draw calls on the shared graphics delegate.
        /// </summary>
        private object _lock = new object();
        private bool _needToRerun;
        /// <summary>
        /// Count of note heads drawn in the current pass. It is only incremented when
        /// CustomNoteDrawer is true. OnDrawComplete reads it to decide whether to forward
        /// completion to the base class.
        /// </summary>
        private int _notesDrawn;
        /// <summary>
        /// Horizontal scroll offset applied as a translation around each draw. It is normally zero
        /// or negative, because the setter clamps it so the content's right edge cannot move left
        /// of the view's right edge.
        /// </summary>
        private double _infTranslationX;
        /// <summary>
        /// Total laid-out content width from the last DrawNotes pass; zero means unknown, so
        /// InfWidth falls back to Width.
        /// </summary>
        private double _infWidth;
        protected bool CustomNoteDrawer = true;
        /// <summary>
        /// Note head size in pixels. The stem, ledger, beam and spacing offsets throughout this
        /// class are computed from these values.
        /// </summary>
        protected int HEAD_HEIGHT = 12;
        protected int HEAD_WIDTH = 15;
        protected int INCIDENTAL_WIDTH = 10;

        /// <summary>
        /// Pitch per letter index (0 to 6) as given by the key. It is reset by SetNotes at the
        /// start of each draw and after every bar line.
        /// </summary>
        protected NoteEnum[] _notes = new NoteEnum[7];
        /// <summary>
        /// Same per-letter pitches as _notes, but updated by SetBarIncidental whenever an
        /// accidental is drawn. Later notes in the same bar therefore only get an accidental if
        /// they differ from the bar's current state.
        /// </summary>
        protected NoteEnum[] _barNotes = new NoteEnum[7];
        private bool hasExactDims;
        /// <summary>
        /// Collection whose CollectionChanged handler is currently attached, kept so the handler
        /// can be detached when the binding context is replaced.
        /// </summary>
        private INotifyCollectionChanged _boundNotes;
        /// <summary>
        /// Time signature numerator and denominator. These are fields, so a TimeSig value not
        /// matched in DrawTimeSignature keeps whatever the previous draw set (initially 0).
        /// </summary>
        protected int top;
        protected int bottom;

        /// <summary>
        /// A note waiting to be beamed. X is the head's left edge, and Y is the head's top (already
        /// shifted up by half a head height, as in the private DrawNote). AboveMiddleLine is true
        /// when the head's y exceeds MiddleLineY.
        /// </summary>
        private class GroupedStem
        {
            public GroupedStem(MusicNote n, float x, float y, bool aboveMiddleLine)
            {
                Note = n;
                X = x;
                Y = y;
                AboveMiddleLine = aboveMiddleLine;
            }

            public MusicNote Note { get; set; }

            public float X { get; set; }

            public float Y { get; set; }

            public bool AboveMiddleLine { get; set; }
        }

        /// <summary>
        /// Pending beam group, filled by AddGroupedNote while ConnectNotes is set and emptied every
        /// time RenderGroup runs.
        /// </summary>
        private List<GroupedStem> groupedStems = new List<GroupedStem>();

        public double InfTranslationX
        {
            get
            {
                return _infTranslationX;
            }
            set
            {
                // The redraw is posted to the main thread, so the stored value changes immediately
                // but drawing happens later. Example: Width 400, InfWidth 1000, CustomScale 1
                // gives maxWidth 1000, so the lowest allowed offset is -600. Setting -800
                // re-enters this setter with -600, which posts one more redraw; -600 is not below
                // the limit, so the clamping stops there.
                _infTranslationX = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    double maxWidth = InfWidth * CustomScale;

                    if (maxWidth > Width)
                        if (InfTranslationX < Width - maxWidth)
                            InfTranslationX = Width - maxWidth;

                    HasChanged = true;
                    DependencyService.Get<IPlatformDebug>().Error("OnDraw NewBarMusicView.InfTranslationX");
                    OnDraw();
                    BlitRendering();
                });
            }
        }


        public TimeSig TimeSig
        {
            get => (TimeSig)GetValue(TimeSigProperty);
            set => SetValue(TimeSigProperty, value);
        }

        /// <summary>
        /// Vertical scrolling is not supported: reads always return 0 and writes are discarded.
        /// </summary>
        public double InfTranslationY
        {
            get
            {
                return 0; 
            }
            set
            {
            }
        }

        public double InfWidth
        {
            // Falls back to the view width until DrawNotes has stored a measured content width.
            get => _infWidth == 0 ? Width : _infWidth;
            set => _infWidth = value;
        }

        public double InfHeight
        {
            get
            {
                return Height;
            }
        }

        public NewBarMusicView()
        {
            // Only the parameterless constructor sets the vertical origin to TOP_MARGIN; the
            // graphics-delegate constructor leaves RenderY as the base class sets it.
            RenderY = (int) TOP_MARGIN;
        }

        public NewBarMusicView(IGraphics graphics) : base(graphics)
        {
        }

        protected Color NoteColor { get; set; }


        public override void OnDraw()
        {
            // Skips all work unless a change has been flagged; the flag is cleared at the end of a
            // successful draw.
            if (!HasChanged)
                return;

            lock (_lock)
            {
                // The translation is undone after DrawNotes, so everything between these two calls
                // is drawn in scrolled content coordinates.
                GraphicsDelegate?.Translate((int)InfTranslationX, 0);
                GraphicsDelegate?.Clear(BackgroundColor);

                // XPositions is rebuilt later by DrawNotes, so this highlight uses the head
                // centers recorded by the previous pass. On the very first draw the list is empty
                // or too short and no highlight is drawn.
                if (XPositions != null && XPositions.Count > NextNoteIndex && NextNoteIndex >= 0)
                {
                    _needToRerun = false;
                    var currentNotePointer = 0f;
                    var notes = BindingContext as ObservableCollectionFast<MusicNote>;

                    // At most one of the three casts succeeds, so the x position is added once. An
                    // unsupported context type leaves the pointer at 0.
                    if (notes != null)
                        currentNotePointer += XPositions[NextNoteIndex];

                    var colorNotes = BindingContext as ObservableCollectionFast<ColoredNote>;

                    if (colorNotes != null)
                        currentNotePointer += XPositions[NextNoteIndex];

                    var timedNotes = BindingContext as ObservableCollectionFast<TimedNote>;

                    if (timedNotes != null)
                        currentNotePointer += XPositions[NextNoteIndex];

                    GraphicsDelegate?.SetColor(Color.Gold);
                    // Highlight column spanning from one head width left of the recorded center to
                    // 15 pixels right of that left edge. Example: with a recorded center of 207
                    // the rect covers x 192 to 222 over the full height.
                    GraphicsDelegate?.DrawRect(currentNotePointer - HEAD_WIDTH, 0,
                        new Size(HEAD_WIDTH + 15, Height));
                    GraphicsDelegate?.SetColor( Color.Black);
                }


                DrawNotes();

                GraphicsDelegate?.Translate((int)-InfTranslationX, 0);

                // RenderX now holds the right edge of everything laid out, which is published as
                // the furthest drawn x.
                MaxRenderX = RenderX;
                OnDrawComplete();
                HasChanged = false;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            CheckInitialScale();

            // The old subscription is detached first, so swapping contexts never leaves a stale
            // collection driving redraws of this view.
            if (_boundNotes != null)
                _boundNotes.CollectionChanged -= DigestsOnCollectionChanged;
            _boundNotes = BindingContext as INotifyCollectionChanged;

            var notes = BindingContext as ObservableCollectionFast<MusicNote>;

            if (notes != null)
            {
                // Detaching before attaching keeps the handler from being registered twice on the
                // same collection.
                notes.CollectionChanged -= DigestsOnCollectionChanged;
                notes.CollectionChanged += DigestsOnCollectionChanged;
                // Draws immediately for the new collection instead of waiting for its first
                // change.
                HandleCollectionChanged();
            }

            var colorNotes = BindingContext as ObservableCollectionFast<ColoredNote>;

            if (colorNotes != null)
            {
                colorNotes.CollectionChanged -= DigestsOnCollectionChanged;
                colorNotes.CollectionChanged += DigestsOnCollectionChanged;
                HandleCollectionChanged();
            }

            var timedNotes = BindingContext as ObservableCollectionFast<TimedNote>;

            if (timedNotes != null)
            {
                timedNotes.CollectionChanged -= DigestsOnCollectionChanged;
                timedNotes.CollectionChanged += DigestsOnCollectionChanged;
                HandleCollectionChanged();
            }
        }

        private void DigestsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            HandleCollectionChanged();
        }

        /// <summary>
        /// Forces a full redraw and blit on every collection change. Derived views can override
        /// this to react differently.
        /// </summary>
        protected virtual void HandleCollectionChanged()
        {
            DependencyService.Get<IPlatformDebug>().Error("OnDraw NewBarMusicView.HandleCollectionChanged+");
            HasChanged = true;
            OnDraw();
            BlitRendering();
            DependencyService.Get<IPlatformDebug>().Error("OnDraw NewBarMusicView.HandleCollectionChanged-");
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Compares whole-pixel sizes, so sub-pixel changes in width or height do not cause a
            // redraw.
            if (_lastSizeChangedW == (int)width && _lastSizeChangedH == (int)height)
                return;
            // Only the first allocation marks the view dirty. A later size change still calls
            // OnDraw, but OnDraw returns early unless something else has already set HasChanged.
            if (_lastSizeChangedW == -1 || _lastSizeChangedH == -1)
                HasChanged = true;
            _lastSizeChangedW = (int)width;
            _lastSizeChangedH = (int)height;
            DependencyService.Get<IPlatformDebug>().Error("OnDraw NewBarMusicView.OnSizeAllocated+ " + width + " " + height + "    " + Width + ", " + Height);
            base.OnSizeAllocated(width, height);
            OnDraw();
            BlitRendering();
            DependencyService.Get<IPlatformDebug>().Error("OnDraw NewBarMusicView.OnSizeAllocated- " + width + " " + height + "    " + Width + ", " + Height);
        }

        /// <summary>
        /// Draws a stem and 0 to 2 flags for a head whose top is at y. When y exceeds MiddleLineY,
        /// the stem runs at the head's right edge from y+7 to y-35, with flags angled back down.
        /// Otherwise it runs at the left edge from y+7 to y+42.5, with flags angled back up.
        /// RenderGroup shifts its beam by the same 35 and 42.5 so beamed stems end where unbeamed
        /// ones would.
        /// </summary>
        private void DrawStem(int x, int y, int fins)
        {
            if (y > MiddleLineY())
            {
                GraphicsDelegate?.DrawLine(x + HEAD_WIDTH, y + 7, x + HEAD_WIDTH, y - 35);
                if (fins >= 1)
                    GraphicsDelegate?.DrawLine(x + HEAD_WIDTH, y - 35, x + HEAD_WIDTH + 7, y - 27);
                if (fins >= 2)
                    GraphicsDelegate?.DrawLine(x + HEAD_WIDTH, y - 30, x + HEAD_WIDTH + 7, y - 22);
            }
            else
            {
                GraphicsDelegate?.DrawLine(x, y + 7, x, y + 42.5f);
                if (fins >= 1)
                    GraphicsDelegate?.DrawLine(x, y + 42.5f, x + 7, y + 35.5f);
                if (fins >= 2)
                    GraphicsDelegate?.DrawLine(x, y + 37.5f, x + 7, y + 29.5f);
            }
        }

        private void DrawNote(int x, int y, MusicNote n)
        {
            // Converts the centre height into the oval's top edge. Example: HEAD_HEIGHT 12 moves y
            // up by 6.
            y -= (int)(HEAD_HEIGHT / 2f);

            if (CustomNoteDrawer)
            {
                if (n.NoteValue != null)
                {
                    var nE = n.NoteValue.Value;
                    // If the note matches both the key's pitch and the bar's current pitch for its
                    // letter, no accidental is drawn. Otherwise, after a sharp has been drawn in
                    // the bar, a later natural on the same letter still gets its sign.
                    if (_notes[nE.NoteToIndex()].MatchesIncidental(nE) &&
                        _barNotes[nE.NoteToIndex()].MatchesIncidental(nE))
                    {
                    }
                    else
                    {
                        if (n.IsSharp())
                        {
                            // Each accidental records itself for the rest of the bar and shifts
                            // this head right by INCIDENTAL_WIDTH. Its drawing method also
                            // advances RenderX by the same amount, so the caller's recorded
                            // position stays on the head.
                            SetBarIncidental(nE.NoteToIndex(), 1);
                            DrawSharp(n, true);
                            x += INCIDENTAL_WIDTH;
                        }

                        if (n.IsFlat())
                        {
                            SetBarIncidental(nE.NoteToIndex(), -1);
                            DrawFlat(n, true);
                            x += INCIDENTAL_WIDTH;
                        }

                        if (n.IsNatural())
                        {
                            SetBarIncidental(nE.NoteToIndex(), 0);
                            DrawNatural(n, true);
                            x += INCIDENTAL_WIDTH;
                        }
                    }
                }

                GraphicsDelegate?.SetStyle(FillStyle.FillAndStroke);
                GraphicsDelegate?.SetColor(NoteColor);

                if (n.Length == Length.Semibreve)
                {
                    // Hollow heads are made by drawing a filled oval and then a smaller white oval
                    // inset by 2 pixels horizontally and 3 vertically.
                    GraphicsDelegate?.DrawOval(x, y, new Size(HEAD_WIDTH, HEAD_HEIGHT));
                    GraphicsDelegate?.SetColor(Color.White);
                    GraphicsDelegate?.DrawOval(x + 2, y + 3, new Size(HEAD_WIDTH - 4, HEAD_HEIGHT - 6));
                    GraphicsDelegate?.SetColor(NoteColor);

                    if (n.IsDotted)
                        GraphicsDelegate?.DrawOval(x + HEAD_WIDTH + 5, y + HEAD_HEIGHT / 2, new Size(3, 3));
                }
                else if (n.Length == Length.Minim)
                {
                    GraphicsDelegate?.DrawOval(x, y, new Size(HEAD_WIDTH, HEAD_HEIGHT));
                    GraphicsDelegate?.SetColor(Color.White);
                    GraphicsDelegate?.DrawOval(x + 2, y + 3, new Size(HEAD_WIDTH - 4, HEAD_HEIGHT - 6));
                    GraphicsDelegate?.SetColor(NoteColor);
                    GraphicsDelegate?.SetStrokeWidth(2);
                    DrawStem(x, y, 0);

                    if (n.IsDotted)
                        GraphicsDelegate?.DrawOval(x + HEAD_WIDTH + 5, y + HEAD_HEIGHT / 2, new Size(3, 3));
                }
                else if (n.Length == Length.Crotchet)
                {
                    GraphicsDelegate?.DrawOval(x, y, new Size(HEAD_WIDTH, HEAD_HEIGHT));
                    GraphicsDelegate?.SetStrokeWidth(2);
                    DrawStem(x, y, 0);

                    if (n.IsDotted)
                        GraphicsDelegate?.DrawOval(x + HEAD_WIDTH + 5, y + HEAD_HEIGHT / 2, new Size(3, 3));
                }
                else if (n.Length == Length.Quaver)
                {
                    GraphicsDelegate?.DrawOval(x, y, new Size(HEAD_WIDTH, HEAD_HEIGHT));
                    GraphicsDelegate?.SetStrokeWidth(2);

                    // When notes are beamed, the stem is drawn later by RenderGroup from the
                    // grouped position, so only the head is drawn here.
                    if (!ConnectNotes)
                        DrawStem(x, y, 1);

                    if (n.IsDotted)
                        GraphicsDelegate?.DrawOval(x + HEAD_WIDTH + 5, y + HEAD_HEIGHT / 2, new Size(3, 3));
                }
                else if (n.Length == Length.SemiQuaver)
                {
                    GraphicsDelegate?.DrawOval(x, y, new Size(HEAD_WIDTH, HEAD_HEIGHT));
                    GraphicsDelegate?.SetStrokeWidth(2);

                    if (!ConnectNotes)
                        DrawStem(x, y, 2);

                    if (n.IsDotted)
                        GraphicsDelegate?.DrawOval(x + HEAD_WIDTH + 5, y + HEAD_HEIGHT / 2, new Size(3, 3));
                }

                // Incremented for every note handled by the custom drawer, including notes whose
                // Length matches none of the branches above and so draws no head.
                _notesDrawn++;
            }
        }

        private void DrawKeySignature()
        {
            var initialRenderX = RenderX;
            // A grand staff gets the key signature twice. RenderX is rewound after the treble pass
            // so the bass accidentals line up under the treble ones, and only the bass pass's
            // advance remains.
            DrawKeySignature(BarType == ClefType.Grand ? ClefType.Treble : BarType);
            if (BarType == ClefType.Grand)
            {
                RenderX = initialRenderX;
                DrawKeySignature(ClefType.Bass);
            }
        }

        private void DrawKeySignature(ClefType clef)
        {
            // Only sharps or only flats are drawn, taken in order from the start of
            // MusicKey.Sharps or MusicKey.Flats. If the key reports both counts, the sharps win.
            var key = Key.GetNonTheoreticalKey();
            var sc = key.SharpCount();
            var fc = key.FlatCount();
            if (sc > 0)
            {
                for (var i = 0; i < sc; i++)
                    DrawSharp(MusicKey.Sharps[i], clef);
            }
            else if (fc > 0)
            {
                for (var i = 0; i < fc; i++)
                    DrawFlat(MusicKey.Flats[i], clef);
            }
        }

        private void DrawSharp(NoteEnum n, ClefType clef)
        {
            var y = GetKeySigHeight(n, true, clef);
            var fontSize = INTER_LINE_DISTANCE * 2;
            // Draw the symbol
            GraphicsDelegate?.SetFont(FontName.MusicSymbol, FontSize.Large);
            // Key-signature accidentals advance by a fixed 10 pixels rather than INCIDENTAL_WIDTH.
            // They also take their height from the clef rather than from a note.
            GraphicsDelegate?.DrawString("d", RenderX, (int)y, fontSize);
            RenderX += 10;
        }

        private void DrawFlat(NoteEnum n, ClefType clef)
        {
            var y = GetKeySigHeight(n, false, clef);
            var fontSize = INTER_LINE_DISTANCE * 2;
            // Draw the symbol
            GraphicsDelegate?.SetFont(FontName.MusicSymbol, FontSize.Large);
            GraphicsDelegate?.DrawString("f", RenderX, (int)y, fontSize);
            RenderX += 10;
        }

        /// <summary>
        /// Accidental for an individual note, placed at the note's own height (optionally adjusted
        /// for the instrument) at the current RenderX. It advances RenderX by INCIDENTAL_WIDTH.
        /// </summary>
        private void DrawSharp(MusicNote n, bool adjustForInstrument = false)
        {
            var y = HeightForNote(n, adjustForInstrument);
            var fontSize = INTER_LINE_DISTANCE * 2;

            // Draw the symbol

            GraphicsDelegate?.SetFont(FontName.MusicSymbol, FontSize.Large);
            GraphicsDelegate?.DrawString("d", RenderX, (int)y, fontSize);
            RenderX += INCIDENTAL_WIDTH;
        }

        private void DrawFlat(MusicNote n, bool adjustForInstrument = false)
        {
            var y = HeightForNote(n, adjustForInstrument);
            var fontSize = INTER_LINE_DISTANCE * 2;

            // Draw the symbol

            GraphicsDelegate?.SetFont(FontName.MusicSymbol, FontSize.Large);
            GraphicsDelegate?.DrawString("f", RenderX, (int)y, fontSize);
            RenderX += INCIDENTAL_WIDTH;
        }

        private void DrawNatural(MusicNote n, bool adjustForInstrument = false)
        {
            var y = HeightForNote(n, adjustForInstrument);
            var fontSize = INTER_LINE_DISTANCE * 2;

            // Draw the symbol

            GraphicsDelegate?.SetFont(FontName.MusicSymbol, FontSize.Large);
            GraphicsDelegate?.DrawString("e", RenderX, (int)y, fontSize);
            RenderX += INCIDENTAL_WIDTH;
        }

        protected void DrawStaffGlyph()
        {
            // short.MaxValue is passed as the x limit for the staff lines, so they are drawn
            // across the whole available width.
            short multiDrawX = short.MaxValue;
            DrawStaff(multiDrawX);

            GraphicsDelegate?.SetFont(FontName.MusicSymbol, FontSize.Large);
            GraphicsDelegate?.SetStyle(FillStyle.FillAndStroke);

            // Each clef symbol is drawn at x=10, with a vertical anchor and size tuned per clef in
            // multiples of INTER_LINE_DISTANCE. Alto and tenor use the same glyph one line apart.
            if (BarType == ClefType.Treble || BarType == ClefType.Grand)
                GraphicsDelegate?.DrawString("a", 10, TopStaffLineY + INTER_LINE_DISTANCE * 5, StaffHeight + 3 * INTER_LINE_DISTANCE); //x10 magic number for x pos
            else if (BarType == ClefType.Bass) 
                GraphicsDelegate?.DrawString("b", 10, (float)(TopStaffLineY + INTER_LINE_DISTANCE * 4.5), StaffHeight - INTER_LINE_DISTANCE * 1);
            else if (BarType == ClefType.Alto)
                GraphicsDelegate?.DrawString("c", 10, TopStaffLineY + INTER_LINE_DISTANCE * 5, StaffHeight);
            else if (BarType == ClefType.Tenor) 
                GraphicsDelegate?.DrawString("c", 10, TopStaffLineY + INTER_LINE_DISTANCE * 4, StaffHeight);

            // A grand staff adds a second clef anchored on the lower staff's top line.
            if (BarType == ClefType.Grand)
            {
                GraphicsDelegate?.DrawString("b", 10, (float)(TopBassStaffLineY + INTER_LINE_DISTANCE * 4.5),
                    StaffHeight - INTER_LINE_DISTANCE * 1);
            }

            // Reserves a fixed 60 pixels for the clef before the key signature starts.
            RenderX += 60;
        }

        /// <summary>
        /// Lets derived views force the first note to start no further left than a given x, after
        /// clef, key and time signature.
        /// </summary>
        protected virtual int GetInitialRenderOffsetX()
        {
            return 0;
        }


        /// <summary>
        /// Called at the start of a draw and after each bar line, so accidentals recorded in
        /// _barNotes only carry through one bar.
        /// </summary>
        protected void SetNotes(MusicKey key)
        {
            _notes = key.GetNotes();
            _barNotes = key.GetNotes();
        }

        /// <summary>
        /// mod 1 sharpens, 0 naturalizes and -1 flattens the bar's pitch for that letter; any other
        /// value leaves it unchanged.
        /// </summary>
        protected void SetBarIncidental(int index, int mod)
        {
            if (mod == 1)
            {
                _barNotes[index] = _barNotes[index].MakeNoteSharp();
            }

            if (mod == 0)
            {
                _barNotes[index] = _barNotes[index].MakeNoteNatural();
            }

            if (mod == -1)
            {
                _barNotes[index] = _barNotes[index].MakeNoteFlat();
            }
        }

        protected virtual void DrawNotes()
        {
            var notes = BindingContext as IList<MusicNote>;
            var colorNotes = BindingContext as IList<ColoredNote>;
            var timedNotes = BindingContext as IList<TimedNote>;


            // Positions are rebuilt from scratch on each pass, in note order, and OnDraw uses them
            // for the highlight on the next pass.
            XPositions?.Clear();
            RenderX = 0;

            DrawStaffGlyph();

            DrawKeySignature();

            // keyIsSharps is also true when the key has no accidentals at all. So a key with
            // neither sharps nor flats gives keyIsSharps true and keyIsFlats false.
            bool keyIsFlats = Key.FlatCount() > 0;
            bool keyIsSharps = Key.SharpCount() > 0 || (Key.SharpCount() == 0 && !keyIsFlats);

            DrawTimeSignature();

            var ledgerList = new List<float>();

            // The initial offset only ever pushes RenderX right; the width used by the glyphs is
            // never reduced.
            if (RenderX < GetInitialRenderOffsetX())
                RenderX = GetInitialRenderOffsetX();

            SetNotes(Key);
            CumulativeBarCount = 0;
            _notesDrawn = 0;

            // The clef, key and time signature are drawn even at zero size, but notes are only
            // laid out once the view has a real area.
            if (Width > 0 && Height > 0)
            {
                if (notes != null)
                    lock (notes)
                    {
                        // The collection is locked and copied to an array, so a concurrent change
                        // cannot alter the list during enumeration. Notes without a NoteValue are
                        // skipped and take no horizontal space.
                        foreach (var v in notes.ToArray())
                        {
                            if (v.NoteValue != null)
                                DrawNote(v, ledgerList, keyIsSharps, keyIsFlats, Color.Black,  notes.IndexOf(v) == NextNoteIndex);
                        }

                        // Stores the content width for InfTranslationX clamping. InfWidth is only
                        // updated when one of the three list types is bound and the view has a
                        // size.
                        InfWidth = RenderX;
                    }
                else if (colorNotes != null)
                {
                    lock (colorNotes)
                    {
                        var arr = colorNotes.ToArray();
                        var i = 0;
                        foreach (var v in arr)
                        {
                            if (v.NoteValue != null)
                            {
                                DrawNote(v, ledgerList, keyIsSharps, keyIsFlats, v.NoteColor, colorNotes.IndexOf(v) == NextNoteIndex);
                                i++;
                            }
                        }

                        InfWidth = RenderX;
                    }
                }
                else if (timedNotes != null)
                {
                    lock (timedNotes)
                    {
                        {
                            foreach (var v in timedNotes.ToArray())
                            {
                                if (v.NoteValue != null)
                                    DrawNote(v, ledgerList, keyIsSharps, keyIsFlats, v.NoteColor, timedNotes.IndexOf(v) == NextNoteIndex);
                            }

                            InfWidth = RenderX;
                        }
                    }
                }

                // Flushes whatever beam group is still pending after the last note. The counters
                // are then reset so the next pass starts at the start of a bar.
                RenderGroup();

                CumulativeBarCount = 0;
                CumulativeBeatCount = 0;
            }
        }

        private void DrawTimeSignature()
        {
            // Adds 20 pixels of extra space when a key signature was drawn.
            if (!(Key.SharpCount() == 0 && Key.FlatCount() == 0))
                RenderX += 20;

            // The default enum value is treated as 4/4. The checks run in sequence, so a later
            // match overrides an earlier one.
            if (TimeSig == default(TimeSig))
            {
                top = 4;
                bottom = 4;
            }

            if (TimeSig == TimeSig.Sig22)
            {
                top = 2;
                bottom = 2;
            }


            if (TimeSig == TimeSig.Sig34)
            {
                top = 3;
                bottom = 4;
            }

            if (TimeSig == TimeSig.Sig44)
            {
                top = 4;
                bottom = 4;
            }

            if (TimeSig == TimeSig.Sig68)
            {
                top = 6;
                bottom = 8;
            }

            if (TimeSig == TimeSig.Sig32)
            {
                top = 3;
                bottom = 2;
            }

            if (TimeSig == TimeSig.Sig24)
            {
                top = 2;
                bottom = 4;
            }

            // Numerator and denominator are drawn three and five line spacings below the top staff
            // line, each in a font half the staff height.
            GraphicsDelegate?.DrawString(top + "", RenderX, TopStaffLineY + INTER_LINE_DISTANCE * 3, StaffHeight / 2f);
            GraphicsDelegate?.DrawString(bottom + "", RenderX, TopStaffLineY + INTER_LINE_DISTANCE * 5, StaffHeight / 2f);

            // Publishes the time signature to the base class, which is expected to derive
            // TicksPerBar and TicksPerBeat from these values.
            BarBotVal = bottom;
            BarTopVal = top;
            RenderX += 40;
        }

        private void AddGroupedNote(MusicNote n, float x, float y, bool aboveMiddleLine)
        {
            // Applies the same half-head upward shift as the private DrawNote, so the stored Y is
            // the head's top edge.
            groupedStems.Add(new GroupedStem(n, x, y - (int)(HEAD_HEIGHT / 2f), aboveMiddleLine));
        }

        private void RenderGroup()
        {
            // A beam needs at least two notes; a single pending note falls through to a normal
            // flagged stem.
            if (groupedStems.Count > 1)
            {
                var tot = 0;

                // Majority vote on stem direction. Example: three notes with two flagged
                // AboveMiddleLine gives tot = 1, so all stems go on the right side toward smaller
                // y. A tie (tot = 0) uses the left-side direction.
                foreach (var gs in groupedStems)
                {
                    if (gs.AboveMiddleLine) tot++;
                    else tot--;
                }

                var tweakY = 0f;

                // When the first and last heads sit at the same whole-pixel height but differ in
                // MIDI pitch, the beam ends are pulled apart by HEAD_HEIGHT / 4. With a head
                // height of 12 that is 3 pixels, so the beam slopes even though the heads do not.
                if ((int)groupedStems[0].Y == (int)groupedStems[groupedStems.Count - 1].Y)
                {
                    if (groupedStems[0].Note.ToMidiNote() <
                        groupedStems[groupedStems.Count - 1].Note.ToMidiNote())
                    {
                        tweakY = -(HEAD_HEIGHT / 4);
                    }
                    else if (groupedStems[0].Note.ToMidiNote() >
                             groupedStems[groupedStems.Count - 1].Note.ToMidiNote())
                    {
                        tweakY = (HEAD_HEIGHT / 4);
                    }
                }

                var beam = new Line(new Point(groupedStems[0].X, groupedStems[0].Y - tweakY),
                    new Point(groupedStems[groupedStems.Count - 1].X,
                        groupedStems[groupedStems.Count - 1].Y + tweakY));

                // The beam is moved by the same 35 or 42.5 pixel offset used by DrawStem, so
                // beamed stems are as long as single ones.
                if (tot > 0)
                    beam.Y -= 35;
                else
                    beam.Y += 42.5f;

                // Each stem runs from the head's vertical centre to the beam's y at that stem's x,
                // so stems under a sloped beam have different lengths.
                foreach (var gs in groupedStems)
                {
                    if (tot > 0)
                    {
                        var x = gs.X + HEAD_WIDTH;
                        var y = gs.Y + HEAD_HEIGHT / 2;
                        GraphicsDelegate?.DrawLine(x, y, x, beam.GetYForX(x));
                    }
                    else
                    {
                        var x = gs.X;
                        var y = gs.Y + HEAD_HEIGHT / 2;
                        GraphicsDelegate?.DrawLine(x, y, x, beam.GetYForX(x));
                    }

                    GraphicsDelegate?.SetColor(Color.Black);
                }

                //Draw blob
                GraphicsDelegate?.SetStrokeWidth(1);
                var blob = new List<Xamarin.Forms.Point>();
                var stemsUp = tot > 0;
                Point leftPoint;
                Point rightPoint;

                if (tot > 0)
                {
                    leftPoint = new Point(groupedStems[0].X + HEAD_WIDTH - 1,
                        beam.GetYForX(groupedStems[0].X + HEAD_WIDTH));
                    rightPoint = new Point(groupedStems[groupedStems.Count - 1].X + HEAD_WIDTH + 1,
                        beam.GetYForX(groupedStems[groupedStems.Count - 1].X + HEAD_WIDTH));
                }
                else
                {
                    leftPoint = new Point(groupedStems[0].X - 1, beam.GetYForX(groupedStems[0].X));
                    rightPoint = new Point(groupedStems[groupedStems.Count - 1].X + 1,
                        beam.GetYForX(groupedStems[groupedStems.Count - 1].X));
                }


                // Four corners of a 6-pixel-thick band around the beam between the outer stems.
                // The sign flip only reorders corners so the polygon stays wound the same way for
                // either stem direction.
                blob.Add(new Xamarin.Forms.Point(leftPoint.X, leftPoint.Y - (stemsUp ? 3 : -3)));
                blob.Add(new Xamarin.Forms.Point(leftPoint.X, leftPoint.Y + (stemsUp ? 3 : -3)));
                blob.Add(new Xamarin.Forms.Point(rightPoint.X, rightPoint.Y + (stemsUp ? 3 : -3)));
                blob.Add(new Xamarin.Forms.Point(rightPoint.X, rightPoint.Y - (stemsUp ? 3 : -3)));

                if (tot > 0)
                    GraphicsDelegate?.DrawFilledPoly(blob.ToArray(), Color.Black);
                else
                    GraphicsDelegate?.DrawFilledPoly(blob.ToArray(), Color.Black);

                GraphicsDelegate?.SetStrokeWidth(1);
            }
            else if (groupedStems.Count == 1)
            {
                // One pending note gets its normal flags from Fins(), drawn at its stored head-top
                // position.
                DrawStem((int)groupedStems[0].X, (int)groupedStems[0].Y, groupedStems[0].Note.Fins());
            }

            groupedStems.Clear();
        }

        protected void DrawNote(MusicNote v, List<float> ledgerList, bool keyIsSharps, bool keyIsFlats, Color color, bool isNext)
        {
            NoteColor = color;
            // The head height already includes the instrument adjustment and is shared by the
            // ledger lines, the head and the beam entry below.
            var targetHeight = (int)HeightForNote(v, true);
            
            GraphicsDelegate?.SetColor(Color.Black);
            // Draw the ledger lines
            GetLedgerLines(v, ledgerList);
            // Ledger lines are short lines a third of a head width in from RenderX and half a head
            // wide, drawn before the head so the head paints over them.
            foreach (var l in ledgerList)
                DrawLedgerLine(RenderX + HEAD_WIDTH / 3, (int)l, HEAD_WIDTH / 2);

            // Draw the note
            DrawNote(RenderX, targetHeight, v);
            GraphicsDelegate?.SetColor(Color.Black);

            // Store the position
            if (XPositions != null)
                XPositions.Add(RenderX + HEAD_WIDTH / 2);

            if (ConnectNotes)
            {
                var h = HeightForNote(v, true);
                AddGroupedNote(v, RenderX, h, h > MiddleLineY());
            }

            // Increment render position
            RenderX += HEAD_WIDTH * 2;

            // Draw bar line
            if (UseBarLines)
            {
                if (v.Length != null)
                {
                    // Note length is cast to its numeric tick value. The bar and beat counters
                    // both accumulate it, and a note without a length adds nothing.
                    CumulativeBarCount += (int)v.Length;
                    CumulativeBeatCount += (int)v.Length;
                }

                // At a beat boundary the pending beam group is closed, so beams never cross beats.
                if (CumulativeBeatCount >= TicksPerBeat)
                {
                    RenderGroup();
                    CumulativeBeatCount = 0;
                }

                if (CumulativeBarCount >= TicksPerBar)
                {
                    // The bar line starts one pixel above the top staff line and spans four line
                    // spacings plus two pixels. The bar is then followed by a head width of space,
                    // and the bar's accidentals are reset to the key.
                    var y = RenderY + INTER_LINE_DISTANCE * (TOP_TRB_LEDGER + 1);
                    GraphicsDelegate?.DrawLine(RenderX, y - 1, RenderX, y + 1 + 4 * INTER_LINE_DISTANCE);
                    RenderX += HEAD_WIDTH;
                    CumulativeBarCount = 0;
                    SetNotes(Key);
                }
            }
        }

        private void CheckInitialScale()
        {
            // A negative CustomScale means no scale has been chosen yet. Only in portrait is it
            // set, to the smaller screen dimension divided by the view height. Example: a 360 by
            // 640 screen with a view height of 180 gives a scale of 2.
            if (CustomScale < 0)
            {
                var deviceService = ServiceLocator.Current.Resolve<IDeviceService>();

                if (deviceService.IsPortrait)
                {
                    var s = deviceService.ScreenDimsDp;
                    var min = Math.Min(s.X, s.Y);

                    CustomScale = min / Height;
                }
            }
        }

        protected override void OnDrawComplete()
        {
            // Completion is only forwarded when the bound list has items and at least one note
            // head was actually drawn in this pass.
            if (BindingContext is IList list && list.Count > 0 && _notesDrawn > 0)
                base.OnDrawComplete();
        }
    }
}
