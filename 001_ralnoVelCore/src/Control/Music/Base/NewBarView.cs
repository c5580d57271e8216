/*
 * Lays out a five-line staff, or a grand staff with a second five lines below it, at a fixed
 * spacing under RenderY, and turns notes into vertical positions on it. The ledger counts set
 * blank room above and below each staff. DrawStaff, NativeHeight and the Y properties all add up
 * the same ledger and line spacings, so they agree on where each staff sits. HeightForNote maps
 * pitch and octave to Y according to BarType, and GetKeySigHeight and GetLedgerLines are both
 * built on it. BarTopVal and BarBotVal hold the time signature, from which the tick counts per bar
 * and per beat are derived.
 */
using System.Collections.Generic;
using ralnoVel.Core.Enums;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Services.AudioPitchDetection;
using Xamarin.Forms;

namespace ralnoVel.Core.Control.Music.Base
{
    /// <summary>
    /// Subclasses supply BarType, RenderY, Width and the graphics delegate through the base class.
    /// Every Y here already includes RenderY, except BassUpperLedgerHeight and StaffHeight, which
    /// are lengths.
    /// </summary>
    public abstract class NewBarView : NewBaseView
    {
        protected int CumulativeBarCount;
        protected int CumulativeBeatCount;
        /// <summary>
        /// Each ledger count is a number of line spacings of blank room kept above or below a
        /// five-line staff. At the default of 4 with spacing 12, that is 48 units. Changing one
        /// count moves every staff position computed below, because they all read these fields.
        /// </summary>
        protected int TOP_TRB_LEDGER = 4;
        protected int BOT_TREB_LEDGER = 4;
        protected int TOP_BASS_LEDGER = 4;
        protected int BOT_BASS_LEDGER = 4;
        /// <summary>
        /// Set once per instance from the static spacing, which is initialised before any instance
        /// field, so it starts at 6. A later change to INTER_LINE_DISTANCE does not update it.
        /// </summary>
        protected float BLOB_HEIGHT = INTER_LINE_DISTANCE * 0.5f;
        protected bool UseBarLines = true;
        protected bool ConnectNotes = true;
        /// <summary>
        /// Time signature numerator and denominator, 4/4 by default. TicksBottomVal, TicksPerBar
        /// and TicksPerBeat all derive from these two values.
        /// </summary>
        protected int BarTopVal = 4;
        protected int BarBotVal = 4;

        /// <summary>
        /// Static and writable, so one assignment changes the spacing for every bar view at once.
        /// </summary>
        protected static float INTER_LINE_DISTANCE = 12;

        public NewBarView()
        {
        }

        public NewBarView(IGraphics graphics) : base(graphics)
        {
        }

        /// <summary>
        /// At default settings this is RenderY + 48, one spacing above the top line that DrawStaff
        /// draws at RenderY + 60. UpperLedger places the first upper ledger line at this Y and
        /// counts further lines upward from it.
        /// </summary>
        protected float TopStaffLineY
        {
            get
            {
                return TOP_TRB_LEDGER * INTER_LINE_DISTANCE + RenderY;
            }
        }

        /// <summary>
        /// TopStaffLineY plus the lower treble room, giving RenderY + 96 at default settings.
        /// </summary>
        protected float TrebLowerLedgerY
        {
            get
            {
                return TopStaffLineY + INTER_LINE_DISTANCE * BOT_TREB_LEDGER;
            }
        }

        protected float BassUpperLedgerHeight
        {
            get
            {
                return INTER_LINE_DISTANCE * TOP_BASS_LEDGER;
            }
        }

        /// <summary>
        /// Distance from the top line to the bottom line of one staff: four spacings (48), not
        /// five.
        /// </summary>
        protected float StaffHeight
        {
            get
            {
                return INTER_LINE_DISTANCE * 4;
            }
        }

        /// <summary>
        /// At default settings: (RenderY + 96) + 60 + 48 = RenderY + 204. This equals
        /// TopBassStaffLineY on a grand staff and is one spacing above the first bass line, which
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
        /// Adds the top treble room, five spacings for the treble lines and the lower treble room
        /// (48 + 60 + 48 = 156). Only a grand staff adds the upper bass room on top, giving 204,
        /// and RenderY is added last.
        /// </summary>
        protected float TopBassStaffLineY
        {
            get
            {
                var y = 0f;
                y += TOP_TRB_LEDGER * INTER_LINE_DISTANCE +
                                    5 * INTER_LINE_DISTANCE +
                    BOT_TREB_LEDGER * INTER_LINE_DISTANCE;
                
                if ( BarType == ClefType.Grand )
                {
                    y += TOP_BASS_LEDGER * INTER_LINE_DISTANCE; 
                }

                return y + RenderY;
            }
        }

        /// <summary>
        /// Ticks per denominator note times the numerator. For example, 4/4 gives 8 × 4 = 32, 3/4
        /// gives 24, 6/8 gives 4 × 6 = 24 and 2/2 gives 16 × 2 = 32. A numerator of 0 gives 0.
        /// </summary>
        protected int TicksPerBar
        {
            get
            {
                var ticksInBar = TicksBottomVal();
                ticksInBar *= BarTopVal;
                return ticksInBar;
            }
        }

        /// <summary>
        /// Ticks for one denominator note, with a quarter worth 8, so a half is 16 and an eighth is
        /// 4. The first test reads BarTopVal, so a zero numerator returns 8 whatever the
        /// denominator. Any denominator not listed also falls back to 8.
        /// </summary>
        protected int TicksBottomVal()
        {
            if (BarTopVal == 0)
            {
                return 8;
            }
            if (BarBotVal == 2)
            {
                return 16;
            }
            if (BarBotVal == 3)
            {
                return 8;
            }
            if (BarBotVal == 4)
            {
                return 8;
            }
            if (BarBotVal == 6)
            {
                return 4;
            }

            if (BarBotVal == 8)
            {
                return 4;
            }

            return 8;
        }

        /// <summary>
        /// Length of one counted beat in ticks.
        /// </summary>
        protected int TicksPerBeat
        {
            get
            {
                // 6/8 is counted in beats of three eighths: 3 × 4 = 12 ticks, rather than the 4
                // the general rule below would give.
                if (BarTopVal == 6 && BarBotVal == 8)
                {
                    return 12;
                }

                // Keeps the division below from running with a zero divisor.
                if (BarTopVal == 0)
                {
                    return 4;
                }

                // This equals TicksBottomVal, for example 8 for 4/4 and 16 for 2/2.
                return TicksPerBar / BarTopVal;
            }
        }

        /// <summary>
        /// At default settings this is RenderY + 72, the Y at which DrawStaff draws the second of
        /// the five lines.
        /// </summary>
        protected float MiddleLineY()
        {
            return RenderY + INTER_LINE_DISTANCE * TOP_TRB_LEDGER + 2 * INTER_LINE_DISTANCE;
        }

        /// <summary>
        /// Draws the five treble-position lines, and for a grand staff five more below them. Each
        /// line spans width units (Width when width is not positive) starting at x = transX. The
        /// default int.MinValue means no translation, so x starts at 0.
        /// </summary>
        protected void DrawStaff(int width = -1, int transX = int.MinValue)
        {
            float y = RenderY;

            var transValue = 0;
            GraphicsDelegate?.SetColor(Color.Black);
            GraphicsDelegate?.SetStrokeWidth(1);
            // X Translation is required for VexFlowNotes system
            if (transX != int.MinValue)
            {
                transValue = transX;
            }

            var actualWidth = width > 0 ? width : Width;
            // y is advanced before each line is drawn. With default settings the lines therefore
            // fall at RenderY + 60, 72, 84, 96 and 108.
            y += INTER_LINE_DISTANCE * TOP_TRB_LEDGER;
            for (var line = 0; line < 5; line++)
            {
                y += INTER_LINE_DISTANCE;
                GraphicsDelegate?.DrawLine(transValue, (int)y, (int)(transValue + actualWidth), (int)y);
            }

            y += INTER_LINE_DISTANCE * BOT_TREB_LEDGER;

            // The bass lines follow the lower treble room and the upper bass room, so they land at
            // RenderY + 216 through 264 with default settings.
            if (BarType == ClefType.Grand)
            {
                y += INTER_LINE_DISTANCE * TOP_BASS_LEDGER;
                for( var line = 0; line < 5; line++)
                {
                    y += INTER_LINE_DISTANCE;

                    GraphicsDelegate?.DrawLine(
                        transValue,
                        (int)y,
                        (int)(transValue + actualWidth),
                        (int)y);
                }
                y += INTER_LINE_DISTANCE * BOT_BASS_LEDGER;
            }
        }

        /// <summary>
        /// The line overhangs the note by 8 units on each side, spanning width + 16 from x - 8.
        /// </summary>
        protected void DrawLedgerLine( int x, int y, int width )
        {
            GraphicsDelegate?.SetStrokeWidth(1);
            GraphicsDelegate?.DrawLine(x - 8, y, x - 8  + width + 16 , y);
        }

        /// <summary>
        /// Finds the Y for an accidental of key note n. It searches upward from a clef-specific
        /// start note for the first note that is enharmonically equal to n, then takes that note's
        /// height. Only treble, bass, alto and tenor have a search; any other clef, grand included,
        /// returns 0.
        /// </summary>
        protected float GetKeySigHeight(NoteEnum n, bool sharp, ClefType? t = null)
        {
            // Without an explicit clef the bar's own clef picks the search. The final height still
            // comes from HeightForNote, which places notes by BarType.
            if (!t.HasValue)
            {
                t = BarType;
            }

           

            n = n.PureNoteFromNote();
            
            // Key is G#.  BOTTOM Treble Line is E4
            // A    G    F♯   E    D    C   B   A    G    F♯   E    D    C   B
            // 5    4    4    4    4    4   4   3    3    3    3    3    3   3

            // Key is Eb.  BOTTOM Treble Line is E4
            // A    G    F♯   E    D    C   B   A    G♯   F♯   E    D    C   B
            // 5    4    4    4    4    4   4   3    3    3    3    3    3   3

            if (t == ClefType.Treble)
            {
                // Sharps start the upward search at A and flats at F. The accidental is then
                // placed on the first matching note at or above this start, which keeps each
                // signature inside its own band of the staff.
                var topLineStartNote = sharp
                    ? new SimpleNote(NoteEnum.A, 4)
                    : new SimpleNote(NoteEnum.F, 4);

                // EnharmonicMatch compares note values only, so the octave of n plays no part. Its
                // pitch class alone decides which candidate at or above the start is chosen.
                while (!topLineStartNote.NoteValue.Value.EnharmonicMatch(n))
                {
                    topLineStartNote = topLineStartNote.Inc();
                }

                // The match is copied and reduced with PureNoteFromNote. This way the reduced
                // value is positioned, not the spelling that Inc happened to reach.
                var normalizedNote = topLineStartNote.Copy();
                normalizedNote.NoteValue = normalizedNote.NoteValue.Value.PureNoteFromNote();
                return HeightForNote(normalizedNote);
            }
            else if (t == ClefType.Bass)
            {
                // Bass runs the same search two octaves lower, starting from A2 for sharps or F2
                // for flats.
                var topLineStartNote = sharp
                    ? new SimpleNote(NoteEnum.A, 2)
                    : new SimpleNote(NoteEnum.F, 2);

                while (!topLineStartNote.NoteValue.Value.EnharmonicMatch(n))
                {
                    topLineStartNote = topLineStartNote.Inc();
                }

                var normalizedNote = topLineStartNote.Copy();
                normalizedNote.NoteValue = normalizedNote.NoteValue.Value.PureNoteFromNote();
                return HeightForNote(normalizedNote);
            }
            else if (t == ClefType.Alto)
            {
                // Alto starts one octave below treble, at A3 or F3.
                var topLineStartNote = sharp
                    ? new SimpleNote(NoteEnum.A, 3)
                    : new SimpleNote(NoteEnum.F, 3);

                while (!topLineStartNote.NoteValue.Value.EnharmonicMatch(n))
                {
                    topLineStartNote = topLineStartNote.Inc();
                }

                var normalizedNote = topLineStartNote.Copy();
                normalizedNote.NoteValue = normalizedNote.NoteValue.Value.PureNoteFromNote();
                return HeightForNote(normalizedNote);
            }

            // A4*
            // G4   Tenor
            // F♯   F4
            // E4   E4*
            // D4   D4
            // C4   C4*
            // B3   B3
            // A3   A3*
            // G3   G3

            else if (t == ClefType.Tenor)
            {
                // Tenor starts at F3 for sharps and flats alike; the sharp flag is not read in
                // this branch.
                var topLineStartNote = new SimpleNote(NoteEnum.F, 3);

                while (!topLineStartNote.NoteValue.Value.EnharmonicMatch(n))
                {
                    topLineStartNote = topLineStartNote.Inc();
                }

                var normalizedNote = topLineStartNote.Copy();
                normalizedNote.NoteValue = normalizedNote.NoteValue.Value.PureNoteFromNote();
                return HeightForNote(normalizedNote);
            }

            return 0;
        }

        /// <summary>
        /// True only for the notes listed for the bar's clef, matched by letter through
        /// FullNoteFromNote and by octave. A grand staff tests both the treble and the bass lists.
        /// A rest returns false.
        /// </summary>
        protected bool NeedsLedgeLines(MusicNote n)
        {
            if (!n.NoteValue.HasValue)
            {
                return false;
            }

            if (BarType == ClefType.Treble || BarType == ClefType.Grand)
            {
                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 3 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 4 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 5 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 6 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.E && n.Octave == 6)
                {
                    return true;
                }
            }

            if (BarType == ClefType.Bass || BarType == ClefType.Grand)
            {
                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 4 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 4 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.E && n.Octave == 2 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 2)
                {
                    return true;
                } 
            }

            if (BarType == ClefType.Alto)
            {
                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 5 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 5 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 2 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.D && n.Octave == 3)
                {
                    return true;
                }
            }

            if (BarType == ClefType.Tenor)
            {
                if (n.NoteValue.Value.FullNoteFromNote() == FullNote.G && n.Octave == 4 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 4 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 2 ||
                    n.NoteValue.Value.FullNoteFromNote() == FullNote.G && n.Octave == 2)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fills ledgerList with the Y of every ledger line note n needs. The list is cleared
        /// first, so a caller can reuse one list per note. Y grows downward, so a smaller Y means a
        /// higher note, and each clef's boundaries are the heights of notes just outside its staff.
        /// </summary>
        protected void GetLedgerLines(MusicNote n, List<float> ledgerList)
        {
            ledgerList.Clear();
            if (!n.NoteValue.HasValue)
            {
                return;
            }

            // Only the note's own height applies the instrument octave offset; the boundary notes
            // below are placed without it.
            var newNote = HeightForNote(n, true);
            if (BarType == ClefType.Treble)
            {
                // At RenderY 0, C4 sits at 120, one spacing below the bottom treble line drawn at
                // 108.
                var A5 = new MusicNote(NoteEnum.A, 5);
                var C4 = new MusicNote(NoteEnum.C, 4);
                var highTrebLedger = HeightForNote(A5);
                var lowTrebLedger = HeightForNote(C4);

                UpperLedger(newNote, highTrebLedger, ledgerList);
                LowerLedger(newNote, lowTrebLedger, ledgerList);
            }

            if (BarType == ClefType.Bass)
            {
                var C4 = new MusicNote(NoteEnum.C, 4);
                var E2 = new MusicNote(NoteEnum.E, 2);
                var topBassLedger = HeightForNote(C4);
                var bottBassLedger = HeightForNote(E2);

                UpperLedger(newNote, topBassLedger, ledgerList);
                LowerLedger(newNote, bottBassLedger, ledgerList);
            }

            if (BarType == ClefType.Alto)
            {
                var B4 = new MusicNote(NoteEnum.B, 4);
                var D3 = new MusicNote(NoteEnum.D, 3);
                var topAltoLedger = HeightForNote(B4);
                var lowAltoLedger = HeightForNote(D3);

                UpperLedger(newNote, topAltoLedger, ledgerList);
                LowerLedger(newNote, lowAltoLedger, ledgerList);
            }

            if (BarType == ClefType.Tenor)
            {
                var G4 = new MusicNote(NoteEnum.G, 4);
                var B2 = new MusicNote(NoteEnum.B, 2);
                var topTenorLedger = HeightForNote(G4);
                var botTenorLedger = HeightForNote(B2);

                UpperLedger(newNote, topTenorLedger, ledgerList);
                LowerLedger(newNote, botTenorLedger, ledgerList);
            }

            // Middle C is at Y 120 at RenderY 0, and notes at or above it use the treble side:
            // upper ledgers counted from A5, lower ones from middle C. Only a note exactly at
            // middle C satisfies LowerLedger's test, so it gets a single ledger at 120.
            if (BarType == ClefType.Grand)
            {
                var middleC = HeightForNote(new MusicNote(NoteEnum.C, 4));
                float outerLedger; 
                if (newNote <= middleC)
                {
                    outerLedger = HeightForNote(new MusicNote(NoteEnum.A, 5));
                    UpperLedger(newNote, outerLedger, ledgerList);
                    LowerLedger(newNote, middleC, ledgerList);
                }
                else
                {
                    // Lower notes carry the 84-unit grand offset from HeightForNote, and only
                    // lower ledgers counted from E2 are considered for them.
                    outerLedger = HeightForNote(new MusicNote(NoteEnum.E, 2));
                    var offset = 0;
                    LowerLedger(newNote, outerLedger, ledgerList, offset);
                }
            }
        }

        /// <summary>
        /// While the note is at or above topNote, adds one line per spacing going upward from
        /// TopStaffLineY. Example for treble at RenderY 0: D6 sits at 30 and topNote is 48, so (48
        /// - 30) / 12 = 1.5 truncates to 1, giving lines at 48 and 36. The lines start at
        /// TopStaffLineY rather than at topNote, so the two must coincide for the lines to reach
        /// the note.
        /// </summary>
        private void UpperLedger(float newNote, float topNote, List<float> ledgerList, float offset = 0)
        {
            if (newNote <= topNote)
            {
                var numLedgers = (int) ((topNote - newNote) / (INTER_LINE_DISTANCE));
                for (var i = 0; i <= numLedgers; i++)
                {
                    ledgerList.Add(TopStaffLineY - i * (INTER_LINE_DISTANCE) + offset);
                }
            }
        }

        /// <summary>
        /// Mirrors UpperLedger, but the lines start at botNote itself and step downward. Example
        /// for treble at RenderY 0: C3 sits at 162, and (162 - 120) / 12 = 3.5 truncates to 3,
        /// giving lines at 120, 132, 144 and 156.
        /// </summary>
        private void LowerLedger(float newNote, float botNote, List<float> ledgerList, float offset = 0)
        {
            if (botNote <= newNote)
            {
                var numLedgers = (int) ((newNote - botNote) / INTER_LINE_DISTANCE);
                for (var i = 0; i <= numLedgers; i++)
                {
                    ledgerList.Add(botNote + i * INTER_LINE_DISTANCE + offset);
                }
            }
        }

        /// <summary>
        /// True only when the value is one of the five sharp members A_Sharp, C_Sharp, D_Sharp,
        /// F_Sharp or G_Sharp. Any other value, and a rest, returns false.
        /// </summary>
        protected bool IsFlat( MusicNote n)
        {
            if (!n.NoteValue.HasValue)
            {
                return false;
            }

            if (n.NoteValue.Value == NoteEnum.A_Sharp
                || n.NoteValue.Value == NoteEnum.C_Sharp
                || n.NoteValue.Value == NoteEnum.D_Sharp
                || n.NoteValue.Value == NoteEnum.F_Sharp
                || n.NoteValue.Value == NoteEnum.G_Sharp
                )
            {
                return true;
            }

            return false;
        }

        

        /// <summary>
        /// Maps a note to Y. It starts at middle C's Y for the clef, moves half a spacing (6) per
        /// diatonic step, adds the grand-staff bass offset when needed, then adds RenderY. A rest
        /// returns -1 before RenderY is added.
        /// </summary>
        protected float HeightForNote(SimpleNote n, bool adjustForInstrument = false )
        {
            if ( !n.NoteValue.HasValue )
            {
                return -1;
            }
            
            var lineSpace = INTER_LINE_DISTANCE / 2;
            var bottOffset = 0;
            float middleCY = 0;
            // Middle C at RenderY 0: treble 120, alto 84 (the middle drawn line), tenor 72 (the
            // second line from the top) and bass 48 (one spacing above the top line at 60).
            if (BarType == ClefType.Treble)
            {
                // 10th line
                middleCY = (TOP_TRB_LEDGER + 6) * INTER_LINE_DISTANCE;
            }
            else if (BarType == ClefType.Alto)
            {
                // 7th line
                middleCY = (TOP_TRB_LEDGER + 3) * INTER_LINE_DISTANCE;
            }
            else if (BarType == ClefType.Tenor)
            {
                // 5th line
                middleCY = (TOP_TRB_LEDGER + 2) * INTER_LINE_DISTANCE;
            }
            else if (BarType == ClefType.Bass)
            {
                // 3rd line
                middleCY = TOP_TRB_LEDGER * INTER_LINE_DISTANCE;
            }
            else if (BarType == ClefType.Grand)
            {
                // top line
                middleCY = (TOP_TRB_LEDGER + 6) * INTER_LINE_DISTANCE;
                // On a grand staff, notes shown below octave 4 are moved down into the bass staff
                // by (4 + 4 - 1) * 12 = 84.
                if (n.Octave - (adjustForInstrument ? OctaveOffset : 0) < 4)
                {
                    // Example at RenderY 0: C3 gives 120 + 7 × 6 = 162, plus 84 = 246, which falls
                    // between the bass lines drawn at 240 and 252.
                    bottOffset = (int) ((BOT_TREB_LEDGER + TOP_BASS_LEDGER - 1) * INTER_LINE_DISTANCE);
                }
            }

            // This counts diatonic steps above C, wrapped into the range 0..6. C gives 0 and D
            // gives 1.
            var stepsAboveC = (int) n.NoteValue.Value.FullNoteFromNote().Value - 2; // index of C in note list
            if (stepsAboveC < 0)
            {
                stepsAboveC += 7;
            }

            // adjustForInstrument adds OctaveOffset to octDist, drawing the note as if it were
            // that many octaves lower. The grand-staff test above applies the same shift.
            var octDist = (4 - n.Octave + (adjustForInstrument ? OctaveOffset : 0)) * 7; 

            // Treble example at RenderY 0: C4 gives 120, D4 gives 120 - 6 = 114, and C5 gives 120
            // - 42 = 78.
            var noteOffset = (-stepsAboveC + octDist) * lineSpace;

            return middleCY + noteOffset + bottOffset + RenderY;
        }

        /// <summary>
        /// Adds the margins to the same spacings DrawStaff walks through: at default spacing,
        /// margins + 48 + 60 + 48 = margins + 156 for one staff, and margins + 312 for a grand
        /// staff.
        /// </summary>
        public override float NativeHeight
        {
            get
            {
                var actualHeight = TOP_MARGIN + BOTTOM_MARGIN;
                actualHeight += INTER_LINE_DISTANCE * TOP_TRB_LEDGER;

                // staff lines
                for (var line = 0; line < 5; line++)
                {
                    actualHeight += INTER_LINE_DISTANCE;
                }

                actualHeight += INTER_LINE_DISTANCE * BOT_TREB_LEDGER;

                if (BarType == ClefType.Grand)
                {
                    actualHeight += INTER_LINE_DISTANCE * TOP_BASS_LEDGER;
                    for (var line = 0; line < 5; line++)
                    {
                        actualHeight += INTER_LINE_DISTANCE;
                    }

                    actualHeight += INTER_LINE_DISTANCE * BOT_BASS_LEDGER;

                }

                return actualHeight;
            }
        }
    }
}
