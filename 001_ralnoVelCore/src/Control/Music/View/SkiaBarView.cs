/*
 * Draws a music staff with SkiaSharp inside a Xamarin.Forms view and converts notes to vertical
 * canvas positions on it. The layout is built from a 12-unit line spacing plus ledger margins
 * above and below each staff, and the same sums appear in DrawStaff, NativeHeight and the Y
 * properties, so they must change together. BarType picks the clef, and only Grand adds a second
 * staff, which is why only a switch into or out of Grand re-measures the view. HeightForNote is
 * the core mapping: GetKeySigHeight and GetLedgerLines pass reference notes through it and compare
 * the results. OctaveOffset shifts notes only when a caller asks for instrument adjustment.
 */
using ralnoVel.Core.Enums;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services;
using ralnoVel.Core.Services.AudioPitchDetection;
using SkiaSharp;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;

namespace ralnoVel.Core.Control.Music.View
{
    /// <summary>
    /// Exposes protected layout values and note-positioning helpers; on its own it paints only the
    /// empty staff lines when drawn.
    /// </summary>
    public class SkiaBarView : BaseSkiaView
    {
        public static readonly BindableProperty BarTypeProperty = BindableProperty.Create("BarType", typeof(ClefType), typeof(SkiaBarView), ClefType.Treble, propertyChanged: (bindable, value, newValue) =>
        {
            SkiaBarView skiaMusic = (SkiaBarView)bindable;
            ClefType oldType = (ClefType)value;
            ClefType newType = (ClefType)newValue;
            // recalc is true only when one side of the change is Grand, because NativeHeight grows
            // from 156 to 312 units only for Grand; a switch such as Treble to Bass keeps the
            // height, so no re-measure is requested.
            bool recalc = (oldType == ClefType.Grand && newType != ClefType.Grand) || (oldType != ClefType.Grand && newType == ClefType.Grand);
            skiaMusic.BarType = newType;

            if (recalc)
            {
                skiaMusic.InvalidateMeasure();
            }


        });

        public ClefType BarType
        {
            get
            {
                return (ClefType)GetValue(BarTypeProperty);
            }
            set
            {
                SetValue(BarTypeProperty, value);
            }
        }

        public static readonly BindableProperty KeyProperty = BindableProperty.Create("Key", typeof(MusicKey), typeof(SkiaBarView), null, propertyChanged: (bindable, value, newValue) =>
        {
            SkiaBarView skiaMusic = (SkiaBarView)bindable;
            skiaMusic.Key = (MusicKey)newValue;
        });

        public MusicKey Key
        {
            get
            {
                return (MusicKey)GetValue(KeyProperty);
            }
            set
            {
                SetValue(KeyProperty, value);
            }
        }

        public static readonly BindableProperty OctaveOffsetProperty = BindableProperty.Create("OctaveOffset", typeof(int), typeof(SkiaBarView), 0, propertyChanged: (bindable, value, newValue) =>
        {
            SkiaBarView skiaMusic = (SkiaBarView)bindable;
            skiaMusic.OctaveOffset = (int)newValue;
        });

        /// <summary>
        /// Used only when HeightForNote is called with adjustForInstrument: each unit moves the
        /// note seven diatonic steps (42 units) lower, so with OctaveOffset 1 a note in octave 5 is
        /// drawn where octave 4 would be.
        /// </summary>
        public int OctaveOffset
        {
            get
            {
                return (int)GetValue(OctaveOffsetProperty);
            }
            set
            {
                SetValue(OctaveOffsetProperty, value);
            }
        }

        /// <summary>
        /// Spacing between adjacent staff lines. It is static, so a change affects every instance,
        /// and half of it (6) is the height of one diatonic step in HeightForNote.
        /// </summary>
        protected static float INTER_LINE_DISTANCE = 12;
        /// <summary>
        /// The four ledger counts are margins measured in spacings: 4 above the upper staff, 4
        /// below it, and for Grand 4 above and 4 below the bass staff.
        /// </summary>
        protected int TOP_TRB_LEDGER = 4;
        protected int BOT_TREB_LEDGER = 4;
        protected int TOP_BASS_LEDGER = 4;
        protected int BOT_BASS_LEDGER = 4;
        /// <summary>
        /// Computed once at construction from the static spacing, so a later change to
        /// INTER_LINE_DISTANCE does not update it.
        /// </summary>
        protected float BLOB_HEIGHT = INTER_LINE_DISTANCE * 0.5f;
        public SkiaBarView()
        {
        }

        /// <summary>
        /// Sits one spacing above the first drawn staff line: RenderY + 48, while DrawStaff draws
        /// its first line at RenderY + 60. UpperLedger stacks ledger positions upward from this
        /// value.
        /// </summary>
        protected float TopStaffLineY
        {
            get
            {
                return TOP_TRB_LEDGER * (INTER_LINE_DISTANCE) + RenderY;
            }
        }

        /// <summary>
        /// RenderY + 96 with the default counts.
        /// </summary>
        protected float TrebLowerLedgerY
        {
            get
            {
                return TopStaffLineY + (INTER_LINE_DISTANCE) * BOT_TREB_LEDGER;
            }
        }

        /// <summary>
        /// A height rather than a Y position, so it excludes RenderY: 4 × 12 = 48.
        /// </summary>
        protected float BassUpperLedgerHeight
        {
            get
            {
                return (INTER_LINE_DISTANCE) * TOP_BASS_LEDGER;
            }
        }

        /// <summary>
        /// Four spacings between five lines: 48.
        /// </summary>
        protected float StaffHeight
        {
            get
            {
                return INTER_LINE_DISTANCE * 4;
            }
        }

        /// <summary>
        /// RenderY + 96 + 60 + 48 = RenderY + 204, one spacing above the first bass line that
        /// DrawStaff draws at RenderY + 216.
        /// </summary>
        protected float TopBassGrandStaffLineY
        {
            get
            {
                return TrebLowerLedgerY + 5 * INTER_LINE_DISTANCE + BassUpperLedgerHeight;
            }
        }

        /// <summary>
        /// Sums the upper margin, the five-line block and the lower treble margin (48 + 60 + 48 =
        /// 156); for Grand it adds the bass top margin to reach RenderY + 204, matching
        /// TopBassGrandStaffLineY, and for other clefs it gives RenderY + 156, the bottom of the
        /// view.
        /// </summary>
        protected float TopBassStaffLineY
        {
            get
            {
                float res = 0;
                res += TOP_TRB_LEDGER * INTER_LINE_DISTANCE + (5) * (INTER_LINE_DISTANCE) + BOT_TREB_LEDGER * (INTER_LINE_DISTANCE);

                if (BarType == ClefType.Grand)
                {
                    res += TOP_BASS_LEDGER * (INTER_LINE_DISTANCE);
                }
                return res + RenderY;
            }
        }

        /// <summary>
        /// The middle line of the upper staff, three spacings below the top ledger space, as
        /// DrawStaff draws its first line one spacing below that space.
        /// </summary>
        protected float MiddleLineY()
        {
            return RenderY + INTER_LINE_DISTANCE * TOP_TRB_LEDGER + 3 * INTER_LINE_DISTANCE;
        }

        /// <summary>
        /// Draws five lines at RenderY + 60 to RenderY + 108 and, for Grand, five more at RenderY +
        /// 216 to RenderY + 264. A width of 0 or less means the view's Width, and int.MinValue for
        /// transX means no horizontal shift.
        /// </summary>
        protected void DrawStaff(SKCanvas canvas, int width = -1, int transX = int.MinValue)
        {
            float y = RenderY;
            var xOffset = 0;

            SetColor(Color.Black);
            SetStrokeWidth(1);

            if (transX != int.MinValue)
            {
                xOffset = transX;
            }
            double w = width > 0 ?  width : Width;

            y += INTER_LINE_DISTANCE * TOP_TRB_LEDGER;

            for (int i = 0; i < 5; i++)
            {
                y += INTER_LINE_DISTANCE;
                DrawLine(canvas, xOffset, y, (float)(xOffset + w), y);

            }

            // Skipping the lower treble margin here, and the bass top margin below, makes the bass
            // block start at RenderY + 204.
            y += INTER_LINE_DISTANCE * BOT_TREB_LEDGER;

            if (BarType == ClefType.Grand)
            {
                y += INTER_LINE_DISTANCE * TOP_BASS_LEDGER;

                for (int i = 0; i < 5; i++)
                {
                    y += INTER_LINE_DISTANCE;

                    // The bass staff lines are drawn from xOffset across w, with coordinates
                    // truncated to whole units and scaled like the treble lines.
                    DrawLine(canvas, xOffset, (int)y, (int)(xOffset + w), (int)y);
                }
                y += INTER_LINE_DISTANCE * BOT_BASS_LEDGER;
            }
        }

        protected void DrawLedgerLine(SKCanvas canvas, int x, int y, int width)
        {
            SetStrokeWidth(1);
            DrawLine(canvas, x - 8, y, x + width + 8, y);
        }

        /// <summary>
        /// Finds the Y position for a key-signature accidental on note n. It starts at a fixed note
        /// (A for sharps, F for flats, in octave 4 for Treble, 2 for Bass, 3 for Alto) and advances
        /// it with Inc until it is enharmonic with n. t defaults to BarType; Tenor always starts at
        /// F3 whatever sharp is, and Grand or any other clef returns 0.
        /// </summary>
        protected float GetKeySigHeight(NoteEnum n, bool sharp, ClefType? t = null)
        {
            if(!t.HasValue)
            {
                t = BarType;
            }
            // n is reduced to its pure note before matching, so the comparison ignores its own
            // spelling.
            n = n.PureNoteFromNote();
            if (t == ClefType.Treble)
            {
                // import tab of lowest note
                SimpleNote tnote = sharp ? new SimpleNote(NoteEnum.A, 4) : new SimpleNote(NoteEnum.F, 4);
                while (!tnote.NoteValue.Value.EnharmonicMatch(n))
                {
                    tnote = tnote.Inc();
                }

                SimpleNote foundtNote = tnote.Copy();
                // The found note is also reduced to its pure form before measuring, keeping the
                // octave it was found in. The position comes from HeightForNote, which lays out by
                // BarType rather than by t.
                foundtNote.NoteValue = foundtNote.NoteValue.Value.PureNoteFromNote();

                return HeightForNote(foundtNote);
                //sharp or flat, get note value octave 4 - this will be the pure note value of the lowest hightest tab
            }
            if (t == ClefType.Bass)
            {
                SimpleNote bnote = sharp ? new SimpleNote(NoteEnum.A, 2) : new SimpleNote(NoteEnum.F, 2);
                while (!bnote.NoteValue.Value.EnharmonicMatch(n))
                {
                    bnote = bnote.Inc();
                }

                SimpleNote foundbNote = bnote.Copy();
                foundbNote.NoteValue = foundbNote.NoteValue.Value.PureNoteFromNote();

                return HeightForNote(foundbNote);
            }
            if (t == ClefType.Alto)
            {
                SimpleNote anote = sharp ? new SimpleNote(NoteEnum.A, 3) : new SimpleNote(NoteEnum.F, 3);
                while (!anote.NoteValue.Value.EnharmonicMatch(n))
                {
                    anote = anote.Inc();
                }

                SimpleNote found = anote.Copy();
                found.NoteValue = found.NoteValue.Value.PureNoteFromNote();


                return HeightForNote(found);
            }
            if (t == ClefType.Tenor)
            {

                SimpleNote anote = new SimpleNote(NoteEnum.F, 3);
                while (!anote.NoteValue.Value.EnharmonicMatch(n))
                {
                    anote = anote.Inc();
                }

                SimpleNote found = anote.Copy();
                found.NoteValue = found.NoteValue.Value.PureNoteFromNote();

                return HeightForNote(found);
            }

            return 0;
        }


        /// <summary>
        /// Returns true only for the listed letter and octave pairs of the clef, matched by
        /// FullNote so a note with an accidental counts with its letter. Grand checks both the
        /// Treble and the Bass sets, and a note without a value returns false.
        /// </summary>
        protected bool NeedsLedgeLines(MusicNote n)
        {
            if(!n.NoteValue.HasValue)
            {
                return false;
            }
            if (BarType == ClefType.Treble || BarType == ClefType.Grand)
            {
                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 3)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 4)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 5)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 6)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.E && n.Octave == 6)
                {
                    return true;
                }
            }

            if (BarType == ClefType.Bass || BarType == ClefType.Grand)
            {
                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 4)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 4)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.E && n.Octave == 2)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 2)
                {
                    return true;
                }
            }

            if (BarType == ClefType.Alto)
            {
                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 5)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 5)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 2)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.D && n.Octave == 3)
                {
                    return true;
                }
            }

            if (BarType == ClefType.Tenor)
            {
                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.G && n.Octave == 4)
                {
                    return true;
                }
                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 4)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 2)
                {
                    return true;
                }

                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.G && n.Octave == 2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears ledgerList and fills it with Y positions of ledger lines for n, so callers can
        /// reuse one list. The note is placed with the instrument octave offset, but each clef's
        /// top and bottom limits are placed without it; with no value the list stays empty.
        /// </summary>
        protected void GetLedgerLines(MusicNote n, List<float> ledgerList)
        {
            ledgerList.Clear();
            if (!n.NoteValue.HasValue)
            {
                return;
            }
            float newNote = HeightForNote(n, true);

            if (BarType == ClefType.Treble)
            {
                float topNote = HeightForNote(new MusicNote(NoteEnum.A, 5));
                float botNote = HeightForNote(new MusicNote(NoteEnum.C, 4));
                UpperLedger(newNote, topNote, ledgerList);
                LowerLedger(newNote, botNote, ledgerList);
            }

            if (BarType == ClefType.Bass)
            {
                float topNote = HeightForNote(new MusicNote(NoteEnum.C, 4));
                float botNote = HeightForNote(new MusicNote(NoteEnum.E, 2));
                UpperLedger(newNote, topNote, ledgerList);
                LowerLedger(newNote, botNote, ledgerList);
            }

            if (BarType == ClefType.Alto)
            {
                float topNote = HeightForNote(new MusicNote(NoteEnum.B, 4));
                float botNote = HeightForNote(new MusicNote(NoteEnum.D, 3));
                UpperLedger(newNote, topNote, ledgerList);
                LowerLedger(newNote, botNote, ledgerList);
            }

            if (BarType == ClefType.Tenor)
            {
                float topNote = HeightForNote(new MusicNote(NoteEnum.G, 4));
                float botNote = HeightForNote(new MusicNote(NoteEnum.B, 2));
                UpperLedger(newNote, topNote, ledgerList);
                LowerLedger(newNote, botNote, ledgerList);
            }

            if (BarType == ClefType.Grand)
            {
                // On Grand, a note at or above middle C's height (equal or smaller Y) is checked
                // against the upper staff's A5 and C4 limits; anything lower uses only the bass
                // bottom limit E2, which HeightForNote already pushes down by 84 because its
                // octave is below 4.
                float doubleTopNote = HeightForNote(new MusicNote(NoteEnum.C, 4));
                // bottom note of first staff and top note of second
                if (newNote <= doubleTopNote)
                {
                    float topNote = HeightForNote(new MusicNote(NoteEnum.A, 5));
                    float botNote = HeightForNote(new MusicNote(NoteEnum.C, 4));
                    UpperLedger(newNote, topNote, ledgerList);
                    LowerLedger(newNote, botNote, ledgerList);

                }
                else
                {
                    float botNote = HeightForNote(new MusicNote(NoteEnum.E, 2));
                    int offset = 0;
                    LowerLedger(newNote, botNote, ledgerList, offset);
                }

            }
        }

        /// <summary>
        /// Y grows downward, so newNote &lt;= topNote means the note is at or above the limit.
        /// lines is the whole number of spacings between them, and lines + 1 positions are added,
        /// counted upward from TopStaffLineY rather than from topNote; a note 18 units above the
        /// limit gives lines = 1 and positions TopStaffLineY and TopStaffLineY - 12.
        /// </summary>
        private void UpperLedger(float newNote, float topNote, List<float> ledgerList, float offset = 0)
        {
            if (newNote <= topNote)
            {
                var lines = (int)((topNote - newNote) / (INTER_LINE_DISTANCE));
                for (int i = 0; i <= lines; i++)
                {
                    ledgerList.Add(TopStaffLineY - i * (INTER_LINE_DISTANCE) + offset);
                }
            }
        }

        /// <summary>
        /// Mirrors UpperLedger for notes at or below botNote, but its positions start at botNote
        /// itself and go down one spacing at a time; a note 24 units below gives lines = 2 and
        /// positions botNote, botNote + 12 and botNote + 24.
        /// </summary>
        private void LowerLedger(float newNote, float botNote, List<float> ledgerList, float offset = 0)
        {
            if (botNote <= newNote)
            {
                var lines = (int)((newNote - botNote) / (INTER_LINE_DISTANCE));
                for (int i = 0; i <= lines; i++)
                {
                    ledgerList.Add(botNote + i * (INTER_LINE_DISTANCE) + offset);
                }
            }
        }

        /// <summary>
        /// Returns true for the five sharp values listed and false for every other value or when
        /// there is no value.
        /// </summary>
        protected bool IsFlat(MusicNote n)
        {
            if (!n.NoteValue.HasValue)
            {
                return false;
            }
            if (n.NoteValue.Value == NoteEnum.A_Sharp
                    || n.NoteValue.Value == NoteEnum.C_Sharp
                    || n.NoteValue.Value == NoteEnum.D_Sharp
                    || n.NoteValue.Value == NoteEnum.F_Sharp
                    || n.NoteValue.Value == NoteEnum.G_Sharp)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a note to a canvas Y position. Each diatonic step is half a spacing (6 units) and
        /// each octave is seven steps (42 units), and lower octaves get larger Y. startPointY is
        /// the clef's reference relative to RenderY: 120 for Treble and Grand, 84 for Alto, 72 for
        /// Tenor and 48 for Bass. A note without a value returns -1, which is not offset by
        /// RenderY.
        /// </summary>
        protected float HeightForNote(SimpleNote n, bool adjustForInstrument = false)
        {
            if (!n.NoteValue.HasValue)
            {
                return -1;
            }
            var lineDist = (INTER_LINE_DISTANCE / 2);
            int offset = 0;
            float startPointY = 0;
            if (BarType == ClefType.Treble)
            {
                startPointY = (TOP_TRB_LEDGER + 6) * INTER_LINE_DISTANCE;

            } else if (BarType == ClefType.Alto)
            {
                startPointY = (TOP_TRB_LEDGER + 3) * INTER_LINE_DISTANCE;
            }
            else if (BarType == ClefType.Tenor)
            {
                startPointY = (TOP_TRB_LEDGER + 2) * INTER_LINE_DISTANCE;
            }
            else if (BarType == ClefType.Bass)
            {
                startPointY = TOP_TRB_LEDGER * INTER_LINE_DISTANCE;
            }
            else if (BarType == ClefType.Grand)
            {
                startPointY = (TOP_TRB_LEDGER + 6) * INTER_LINE_DISTANCE;

                // On a grand staff, notes shown below octave 4 are pushed down past the gap between
                // the staves: (4 + 4 - 1) * 12 = 84 px.
                if (n.Octave - (adjustForInstrument ? OctaveOffset : 0) < 4)
                {
                    offset = (int)((BOT_TREB_LEDGER + TOP_BASS_LEDGER - 1) * INTER_LINE_DISTANCE);
                }
            }

            // The letter's enum value minus 2, wrapped by adding 7 when negative, counts steps
            // within the octave; a larger value moves the note up, giving a smaller Y.
            var intValOfNote = (int)n.NoteValue.Value.FullNoteFromNote() - 2;
            intValOfNote = intValOfNote < 0 ? intValOfNote + 7 : intValOfNote;
            // Octave 5 without adjustment gives (4 - 5) × 7 = -7 steps, which is 42 units above
            // the octave 4 position of the same letter; with adjustForInstrument, OctaveOffset is
            // added and lowers the note by 7 steps per unit.
            var octOffset = (4 - n.Octave + (adjustForInstrument ? OctaveOffset : 0)) * 7;
            float interval = (-intValOfNote + octOffset) * lineDist;

            return startPointY + interval + offset + RenderY;
        }

        /// <summary>
        /// Adds the same margins and line blocks that DrawStaff walks: 48 + 60 + 48 = 156 for one
        /// staff and 156 + 48 + 60 + 48 = 312 for Grand. It excludes RenderY.
        /// </summary>
        public override float NativeHeight
        {
            get
            {
                float res = 0;
                res += INTER_LINE_DISTANCE * TOP_TRB_LEDGER;

                for (int i = 0; i < 5; i++)
                {
                    res += INTER_LINE_DISTANCE;
                }

                res += INTER_LINE_DISTANCE * BOT_TREB_LEDGER;

                if (BarType == ClefType.Grand)
                {
                    res += INTER_LINE_DISTANCE * TOP_BASS_LEDGER;

                    for (int i = 0; i < 5; i++)
                    {
                        res += INTER_LINE_DISTANCE;
                    }


                    res += INTER_LINE_DISTANCE * BOT_BASS_LEDGER;
                }
                return res;
            }

        }


        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        { // sometimes measure was called before ondraw during the greater drawing process
            // The base result is discarded; the request keeps the given width constraint and asks
            // for NativeHeight, so a BarType change into or out of Grand takes effect only after
            // InvalidateMeasure.
            base.OnMeasure(widthConstraint, heightConstraint);
            var height = NativeHeight;
            return new SizeRequest(new Xamarin.Forms.Size(widthConstraint, height));
        }

        protected override void OnSkDraw(SKCanvas canvas, bool clearOnStart = true)
        {
            // Base drawing runs first with clearOnStart passed on, then the staff is drawn across
            // the view's full Width from x = 0.
            base.OnSkDraw(canvas, clearOnStart);
            DrawStaff(canvas);
            return;
        }
    }
}
