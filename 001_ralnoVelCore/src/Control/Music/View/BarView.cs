/*
 * Draws a one-staff or two-staff (Grand) music bar through an IGraphics delegate and converts
 * notes into vertical pixel positions on it. All positions come from a fixed line spacing plus
 * ledger zones above and below each staff, shifted down by RenderY. Setting BarType, Key or
 * OctaveOffset calls the virtual ClearAndRefresh, which is empty here and can be overridden.
 * OnMeasure requests NativeHeight and OnSizeAllocated draws the staff lines. HeightForNote is the
 * shared mapping that GetKeySigHeight and GetLedgerLines build on.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Enums;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using static ralnoVel.Core.Services.AudioPitchDetection.MusicNoteExtension;

using System.Runtime.CompilerServices;
using ralnoVel.Core.Extensions.Music;

namespace ralnoVel.Core.Control.Music.View
{
	public class BarView : ContentView
	{

		public BarView()
		{

		}

		public EventHandler Refresh;

		/// <summary>
		/// Each ledger constant counts line spacings of empty room kept above or below a staff, so
		/// with spacing 12 each zone is 48 units tall.
		/// </summary>
		protected int TOP_TRB_LEDGER = 4;
		protected int BOT_TREB_LEDGER = 4;
		protected int TOP_BASS_LEDGER = 4;
		protected int BOT_BASS_LEDGER = 4;
		/// <summary>
		/// The static spacing is set before this instance initializer runs, so this starts at 6,
		/// half a spacing.
		/// </summary>
		protected float BLOB_HEIGHT = INTER_LINE_DISTANCE * .5f;

		protected int RenderX { get; set; }
		protected int RenderY { get; set; }

		/// <summary>
		/// Drives every vertical position in the class; a half spacing (6) is one diatonic step in
		/// HeightForNote.
		/// </summary>
		protected static float INTER_LINE_DISTANCE = 12;

		public static readonly BindableProperty BarTypeProperty = BindableProperty.Create(
			nameof(BarType),
			typeof(ClefType),
			typeof(BarView),
			ClefType.Treble,
			BindingMode.TwoWay,
			null,
			(bindable, value, newValue) =>
			{
				var musicBar = (BarView)bindable;
				var oldClef = (ClefType)value;
				var newClef = (ClefType)newValue;
				// Only Grand changes NativeHeight, so only a move into or out of Grand needs a new
				// measure pass.
				var invalidateMeasure = oldClef == ClefType.Grand && newClef != ClefType.Grand ||
										oldClef != ClefType.Grand && newClef == ClefType.Grand;
				musicBar.BarType = newClef;
				if (invalidateMeasure)
				{
					musicBar.InvalidateMeasure();
				}
				musicBar.ClearAndRefresh();
			});
		public ClefType BarType
		{
			get { return (ClefType)GetValue(BarTypeProperty); }
			set { SetValue(BarTypeProperty, value); }
		}

		public static readonly BindableProperty KeyProperty = BindableProperty.Create(
			nameof(Key),
			typeof(MusicKey),
			typeof(BarView),
			null,
			BindingMode.TwoWay,
			null,
			(bindable, value, newValue) =>
			{
				var musicBar = (BarView)bindable;
				musicBar.Key = (MusicKey)newValue;
				musicBar.ClearAndRefresh();
			});
		public MusicKey Key
		{
			get { return (MusicKey)GetValue(KeyProperty); }
			set { SetValue(KeyProperty, value); }
		}

		public static readonly BindableProperty OctaveOffsetProperty = BindableProperty.Create(
			nameof(OctaveOffset),
			typeof(int),
			typeof(BarView),
			0,
			BindingMode.TwoWay,
			null,
			(bindable, value, newValue) =>
			{
				var musicBar = (BarView)bindable;
				musicBar.OctaveOffset = (int)newValue;
				musicBar.ClearAndRefresh();
			});
		public int OctaveOffset
		{
			get { return (int)GetValue(OctaveOffsetProperty); }
			set { SetValue(OctaveOffsetProperty, value); }
		}

		public IGraphics GraphicsDelegate { get; set; }

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			DrawStaff();
		}

		protected float TopStaffLineY
		{
			// With ledger 4 and spacing 12 this is RenderY + 48.
			get { return TOP_TRB_LEDGER * INTER_LINE_DISTANCE + RenderY; }
		}

		protected float TrebLowerLedgerY
		{
			get { return TopStaffLineY + INTER_LINE_DISTANCE * BOT_TREB_LEDGER; }
		}

		protected float BassUpperLedgerHeight
		{
			get { return INTER_LINE_DISTANCE * TOP_BASS_LEDGER; }
		}

		protected float StaffHeight
		{
			get { return INTER_LINE_DISTANCE * 4; }
		}

		protected float TopBassGrandStaffLineY
		{
			// Equals TopBassStaffLineY on a grand staff: 96 + 60 + 48 = 204 below RenderY.
			get { return TrebLowerLedgerY + 5 * INTER_LINE_DISTANCE + BassUpperLedgerHeight; }
		}

		protected float TopBassStaffLineY
		{
			get
			{
				float height = 0;
				// Treble ledger zone, the five-line staff and the lower treble zone give 48 + 60 +
				// 48 = 156; Grand adds the bass upper zone for 204.
				height += TOP_TRB_LEDGER * INTER_LINE_DISTANCE + 5 * INTER_LINE_DISTANCE + BOT_TREB_LEDGER * INTER_LINE_DISTANCE;
				if (BarType == ClefType.Grand)
				{
					height += TOP_BASS_LEDGER * INTER_LINE_DISTANCE;
				}
				return height + RenderY;
			}
		}

		protected virtual void ClearAndRefresh()
		{
		}

		/// <summary>
		/// Each line is drawn after the spacing is added, so treble lines land at RenderY + 60, 72,
		/// 84, 96 and 108; on Grand the bass lines follow at 216 to 264.
		/// </summary>
		protected void DrawStaff(int width = -1, int transX = int.MinValue)
		{
			float height = RenderY;
			var renderX = 0;

			GraphicsDelegate?.SetStrokeWidth(1);

			// int.MinValue marks that no horizontal translation was given, and lines then start at
			// x = 0.
			if (transX != int.MinValue)
			{
				renderX = transX;
			}
			// A positive width argument overrides the view's allocated Width.
			double measureWidth = width > 0 ? width : Width;
			height = height + INTER_LINE_DISTANCE * TOP_TRB_LEDGER;
			for (int i = 0; i < 5; ++i)
			{
				height = height + INTER_LINE_DISTANCE;
				GraphicsDelegate?.DrawLine(renderX, (int)height, (int)(renderX + measureWidth), (int)height);
			}
			height = height + INTER_LINE_DISTANCE * BOT_TREB_LEDGER;
			if (BarType == ClefType.Grand)
			{
				height = height + INTER_LINE_DISTANCE * TOP_BASS_LEDGER;
				for (int i = 0; i < 5; ++i)
				{
					height = height + INTER_LINE_DISTANCE;
					GraphicsDelegate?.DrawLine(renderX, (int)height, (int)(renderX + measureWidth), (int)height);
				}
				height = height + INTER_LINE_DISTANCE * BOT_BASS_LEDGER;
			}
		}

		protected void DrawLedgerLine(int x, int y, int width)
		{
			GraphicsDelegate?.SetStrokeWidth(1);
			// The line reaches 8 units past each side of the note width.
			GraphicsDelegate?.DrawLine(x - 8, y, x + width + 8, y);
		}

		/// <summary>
		/// Finds where an accidental of a key signature sits by stepping up from a start note (A
		/// for sharps, F for flats, one octave per clef) until the step matches n. For example, on
		/// treble a sharp of F climbs A4, then upward until it reaches an F, and that note's height
		/// is returned.
		/// </summary>
		protected float GetKeySigHeight(NoteEnum n, bool sharp, ClefType? t = null)
		{
			if (!t.HasValue)
			{
				t = BarType;
			}
			// The note is reduced to its natural form, so the search and the drawn position ignore
			// its accidental.
			n = n.PureNoteFromNote();

			if (t == ClefType.Treble)
			{
				var keyNote = sharp ? new SimpleNote(NoteEnum.A, 4) : new MusicNote(NoteEnum.F, 4);
				while (!keyNote.NoteValue.Value.EnharmonicMatch(n))
				{
					keyNote = keyNote.Inc();
				}
				var newNote = keyNote.Copy();
				// The copy is also reduced to its natural form, so the stepped note's accidental
				// doesn't change the returned height.
				newNote.NoteValue = newNote.NoteValue.Value.PureNoteFromNote();

				// HeightForNote places the note using BarType, not t, so t chooses only the start
				// note.
				return HeightForNote(newNote);
			}
			else if (t == ClefType.Bass)
			{
				var keyNote = sharp ? new SimpleNote(NoteEnum.A, 2) : new MusicNote(NoteEnum.F, 2);
				while (!keyNote.NoteValue.Value.EnharmonicMatch(n))
				{
					keyNote = keyNote.Inc();
				}
				var newNote = keyNote.Copy();
				newNote.NoteValue = newNote.NoteValue.Value.PureNoteFromNote();

				return HeightForNote(newNote);
			}
			else if (t == ClefType.Alto)
			{
				var keyNote = sharp ? new SimpleNote(NoteEnum.A, 3) : new MusicNote(NoteEnum.F, 3);
				while (!keyNote.NoteValue.Value.EnharmonicMatch(n))
				{
					keyNote = keyNote.Inc();
				}
				var newNote = keyNote.Copy();
				newNote.NoteValue = newNote.NoteValue.Value.PureNoteFromNote();

				return HeightForNote(newNote);
			}
			else if (t == ClefType.Tenor)
			{
				// The tenor clef starts from F3 whether the accidental is sharp or flat.
				var keyNote = new SimpleNote(NoteEnum.F, 3);
				while (!keyNote.NoteValue.Value.EnharmonicMatch(n))
				{
					keyNote = keyNote.Inc();
				}
				var newNote = keyNote.Copy();
				newNote.NoteValue = newNote.NoteValue.Value.PureNoteFromNote();

				return HeightForNote(newNote);
			}
			// A clef outside the four handled ones, such as Grand when t is not given, returns 0.
			return 0;
		}

		/// <summary>
		/// Returns true only for the exact note and octave pairs listed for the current clef; Grand
		/// tests both the treble and the bass lists.
		/// </summary>
		protected bool NeedsLedgeLines(MusicNote n)
		{
			if (!n.NoteValue.HasValue)
			{
				return false;
			}
			if (BarType == ClefType.Treble || BarType == ClefType.Grand)
			{
				if ((n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 3) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 4) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 5) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 6) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.E && n.Octave == 6))
				{
					return true;
				}
			}
			if (BarType == ClefType.Bass || BarType == ClefType.Grand)
			{
				if ((n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 4) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 4) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.E && n.Octave == 2) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 2))
				{
					return true;
				}
			}
			if (BarType == ClefType.Alto)
			{
				if ((n.NoteValue.Value.FullNoteFromNote() == FullNote.A && n.Octave == 5) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.C && n.Octave == 5) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 2) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.D && n.Octave == 3))
				{
					return true;
				}
			}
			if (BarType == ClefType.Tenor)
			{
				if ((n.NoteValue.Value.FullNoteFromNote() == FullNote.G && n.Octave == 4) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 4) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.B && n.Octave == 2) ||
					(n.NoteValue.Value.FullNoteFromNote() == FullNote.G && n.Octave == 2))
				{
					return true;
				}
			}
			return false;
		}

		protected void GetLedgerLines(MusicNote n, List<float> ledgerList)
		{
			// The caller's list is reused; it is emptied first so that it holds only this note's
			// lines, and it stays empty when the note has no value.
			ledgerList.Clear();
			if (!n.NoteValue.HasValue)
			{
				return;
			}
			// Only the note height takes OctaveOffset into account; the top and bottom reference
			// notes below use their written octaves.
			var newNote = HeightForNote(n, true);
			if (BarType == ClefType.Treble)
			{
				var top = HeightForNote(new MusicNote(NoteEnum.A, 5));
				var bot = HeightForNote(new MusicNote(NoteEnum.C, 4));

				UpperLedger(newNote, top, ledgerList);
				LowerLedger(newNote, bot, ledgerList);
			}
			if (BarType == ClefType.Bass)
			{
				var top = HeightForNote(new MusicNote(NoteEnum.C, 4));
				var bot = HeightForNote(new MusicNote(NoteEnum.E, 2));

				UpperLedger(newNote, top, ledgerList);
				LowerLedger(newNote, bot, ledgerList);
			}
			if (BarType == ClefType.Alto)
			{
				var top = HeightForNote(new MusicNote(NoteEnum.B, 4));
				var bot = HeightForNote(new MusicNote(NoteEnum.D, 3));

				UpperLedger(newNote, top, ledgerList);
				LowerLedger(newNote, bot, ledgerList);
			}
			if (BarType == ClefType.Tenor)
			{
				var top = HeightForNote(new MusicNote(NoteEnum.G, 4));
				var bot = HeightForNote(new MusicNote(NoteEnum.B, 2));

				UpperLedger(newNote, top, ledgerList);
				LowerLedger(newNote, bot, ledgerList);
			}
			if (BarType == ClefType.Grand)
			{
				var middleC = HeightForNote(new MusicNote(NoteEnum.C, 4));
				// Smaller Y is higher on the screen, so notes at or above middle C take the
				// treble-side ledger rules; for middle C itself LowerLedger adds the single line
				// at middle C's height.
				if (newNote <= middleC)
				{
					var top = HeightForNote(new MusicNote(NoteEnum.A, 5));
					UpperLedger(newNote, top, ledgerList);
					LowerLedger(newNote, middleC, ledgerList);
				}
				else
				{
					var bot = HeightForNote(new MusicNote(NoteEnum.E, 2));
					int offset = 0;
					LowerLedger(newNote, bot, ledgerList, offset);
				}
			}
		}

		/// <summary>
		/// Adds one line per whole spacing from the top staff line upward when the note is at or
		/// above topNote. For example, a note 12 above topNote gives diff 1 and lines at
		/// TopStaffLineY and TopStaffLineY - 12.
		/// </summary>
		private void UpperLedger(float newNote, float topNote, List<float> ledgerList, float offset = 0)
		{
			if (newNote <= topNote)
			{
				int diff = (int)((topNote - newNote) / INTER_LINE_DISTANCE);
				for (var i = 0; i <= diff; ++i)
				{
					ledgerList.Add(TopStaffLineY - i * INTER_LINE_DISTANCE + offset);
				}
			}
		}

		/// <summary>
		/// Mirror of UpperLedger that counts downward from botNote itself rather than from a staff
		/// line; a note exactly at botNote still gets one line.
		/// </summary>
		private void LowerLedger(float newNote, float botNote, List<float> ledgerList, float offset = 0)
		{
			if (botNote <= newNote)
			{
				int diff = (int)((newNote - botNote) / INTER_LINE_DISTANCE);
				for (var i = 0; i <= diff; ++i)
				{
					ledgerList.Add(botNote + i * INTER_LINE_DISTANCE + offset);
				}
			}
		}

		/// <summary>
		/// Returns true only for the five sharp-named enum values, and false when the note has no
		/// value.
		/// </summary>
		protected bool IsFlat(MusicNote n)
		{
			if (!n.NoteValue.HasValue)
			{
				return false;
			}
			if (n.NoteValue.Value == NoteEnum.A_Sharp ||
				n.NoteValue.Value == NoteEnum.C_Sharp ||
				n.NoteValue.Value == NoteEnum.D_Sharp ||
				n.NoteValue.Value == NoteEnum.F_Sharp ||
				n.NoteValue.Value == NoteEnum.G_Sharp)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns -1 when the note has no value, which callers must not treat as a position.
		/// </summary>
		protected float HeightForNote(SimpleNote n, bool adjustForInstrument = false)
		{
			if (!n.NoteValue.HasValue)
			{
				return -1;
			}
			var noteHeightDivide = INTER_LINE_DISTANCE / 2f;
			var extraHeight = 0;
			float topLineY = 0;
			if (BarType == ClefType.Treble)
			{
				// The clef sets which Y the note index counts from: treble starts at (4 + 6) * 12
				// = 120 and bass at 48, each before RenderY is added.
				topLineY = (TOP_TRB_LEDGER + 6) * INTER_LINE_DISTANCE;
			}
			else if (BarType == ClefType.Alto)
			{
				topLineY = (TOP_TRB_LEDGER + 3) * INTER_LINE_DISTANCE;
			}
			else if (BarType == ClefType.Tenor)
			{
				topLineY = (TOP_TRB_LEDGER + 2) * INTER_LINE_DISTANCE;
			}
			else if (BarType == ClefType.Bass)
			{
				topLineY = TOP_TRB_LEDGER * INTER_LINE_DISTANCE;
			}
			else if (BarType == ClefType.Grand)
			{
				topLineY = (TOP_TRB_LEDGER + 6) * INTER_LINE_DISTANCE;
				// On a grand staff, notes shown below octave 4 drop to the bass staff. They are
				// shifted down by the gap of both ledger zones less one spacing. With ledgers of 4
				// and spacing 12 that shift is 84.
				if (n.Octave - (adjustForInstrument ? OctaveOffset : 0) < 4)
				{
					extraHeight = (int)((BOT_TREB_LEDGER + TOP_BASS_LEDGER - 1) * INTER_LINE_DISTANCE);
				}
			}
			var fullNote = n.NoteValue.Value.FullNoteFromNote();
			// The enum value is shifted by 2 and wrapped into 0 to 6, so each letter maps to one
			// of seven diatonic steps within the octave.
			var fullNoteIndex = (int)fullNote.Value - 2;
			fullNoteIndex = (fullNoteIndex < 0 ? fullNoteIndex + 7 : fullNoteIndex);

			// Each octave is seven half-spacing steps, so a note one octave higher is 42 units
			// higher. With adjustForInstrument and OctaveOffset 1, a written octave 4 note is
			// drawn where octave 3 would be.
			var octaveDelta = (4 - n.Octave + (adjustForInstrument ? OctaveOffset : 0)) * 7;

			// Higher notes get a larger index and so a smaller Y.
			var height = (-fullNoteIndex + octaveDelta) * noteHeightDivide;
			return topLineY + height + extraHeight + RenderY;
		}

		/// <summary>
		/// One staff gives 48 + 60 + 48 = 156 and Grand doubles this to 312; RenderY is not
		/// included.
		/// </summary>
		public virtual float NativeHeight
		{
			get
			{
				float height = 0;
				height += INTER_LINE_DISTANCE * TOP_TRB_LEDGER;
				for (int i = 0; i < 5; ++i)
				{
					height += INTER_LINE_DISTANCE;
				}
				height += INTER_LINE_DISTANCE * BOT_TREB_LEDGER;
				if (BarType == ClefType.Grand)
				{
					height += INTER_LINE_DISTANCE * TOP_BASS_LEDGER;
					for (int i = 0; i < 5; ++i)
					{
						height += INTER_LINE_DISTANCE;
					}
					height += INTER_LINE_DISTANCE * BOT_BASS_LEDGER;
				}
				return height;
			}
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			// The base result is discarded; the request uses the given width constraint and the
			// staff's native height.
			base.OnMeasure(widthConstraint, heightConstraint);
			var staffHeightMagnitude = NativeHeight;
			return new SizeRequest(new Size(widthConstraint, staffHeightMagnitude));
		}
	}
}
