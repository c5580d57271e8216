/*
 * Draws a horizontal fretboard of string lines, fret lines and fret numbers. Each ColoredNote from
 * the BindingContext is then drawn as its short name at the string and fret returned by
 * StringNumber, with the next note circled in gold. Every note's x goes into XPositions, which
 * TryCenterItem reads to scroll the horizontal offset so a chosen note sits mid-view. A request
 * made before any positions exist is remembered and retried after the next draw. A lock keeps
 * drawing and centering from interleaving, and each draw with a positive size sets InfWidth from
 * MaxTabFret.
 */
namespace ralnoVel.Core.Control.Music.View
{
	using System.Collections.Generic;
	using System.Linq;

	using ralnoVel.Core.Extensions.Music;
	using ralnoVel.Core.Interfaces;
    using ralnoVel.Core.Model.Music;
    using ralnoVel.Core.Services.AudioPitchDetection;
	using SkiaSharp;
    using Xamarin.Forms;

	public class FingerboardChart : BaseChart, IInfiniteScrollingView
	{
        /// <summary>
        /// Held by DrawNotes while XPositions is rebuilt, and by TryCenterItem while it reads
        /// positions and sets the offset.
        /// </summary>
        object _lock = new object();


        private bool _pendingCenter=false;

        /// <summary>
        /// Unscaled spacing between string lines (vertical) and between frets (horizontal).
        /// </summary>
        protected static float INTER_LINE_DISTANCE = 25;
        protected static float INTER_FRET_DISTANCE = 40;

        private int _centerIndex = -1;

        private int _nextNote = -1;

        protected override void NextNoteIndexUpdated(int i)
        {
		    _nextNote = i;
			// A negative index only redraws, leaving the scroll offset where it is.
			if (_nextNote >= 0) {
				TryCenterItem(_nextNote);
			}
            _canvasView.InvalidateSurface();
        }

        /// <summary>
        /// Example with CustomScale 1, Width 400, InfWidth 1000, offset 0 and a note at x 600: the
        /// note sits right of center (600 &gt; 200) and before 800, the last position that can be
        /// centered, so the offset becomes 200 − 600 = −400. A note at or past 800 pins the offset
        /// to the right end, −600.
        /// </summary>
        protected override void TryCenterItem(int newValue)
        {
            lock (_lock)
            {
                _centerIndex = newValue;
                if (newValue >= 0 && XPositions != null && XPositions.Count > 0)
                {
                    double posX = XPositions[newValue] * CustomScale;
                    double abs = posX + InfTranslationX;
                    double center = Width / 2;

                    double infWidthCenter = InfWidth * CustomScale - (Width / 2);
                    if (infWidthCenter > posX && abs > center)
                    {
                        InfTranslationX = (center - posX)/CustomScale;
                    }
                    else if(infWidthCenter <= posX && InfWidth * CustomScale > Width)
                    {
                        InfTranslationX = -(InfWidth * CustomScale - Width) / CustomScale;
                    }
                }
                else if(newValue == -1)
                {
                    // Index -1 scrolls back to the start.
                    InfTranslationX = 0;
                }
                else
                {
                    // With no positions drawn yet, the index stays in _centerIndex and is retried
                    // at the end of the next DrawNotes.
                    _pendingCenter = true;
                }

                TranslateAndDraw();
            }
        }

        public FingerboardChart()
        {
            XPositions = new List<float>();
        }

        protected override void DrawNotes(SKCanvas canvas)
		{
			// A BindingContext that is not a list of ColoredNote leaves only the staff drawn.
			IList<ColoredNote> notes = BindingContext as IList<ColoredNote>;
            lock (_lock)
            {
                XPositions?.Clear();
                RenderX = 0;
                DrawStaff(canvas, -1, int.MinValue);
                RenderX = (int)START_FRET_DISTANCE;
                if (Width > 0 && Height > 0)
                {

                    if (notes != null)
                    {
                        lock (notes)
                        {
                            // Iterating a snapshot taken under the list's lock keeps the loop on a
                            // fixed set of notes.
                            var noteArray = notes.ToArray();
                            SetStyle(FillStyle.FillAndStroke);

                            for (int cn = 0; cn < noteArray.Length; cn++)
                            {
                                ColoredNote cnote = noteArray[cn];
                                if (cnote.NoteValue != null) {
									int index = -1;
									int stringNumber = StringNumber(cnote, out index, StringNotes, IgnoreStrings, MinTabFret);
									if (stringNumber >= 0)
									{
										string noteS = cnote.NoteValue.Value.ToShortString() + "";
										var size = SetTextSizeForHeight(TextHeight, noteS, Scale);
										// Places the label left of the fret column's center: fret
										// index 3 with label width 8 gives 40 × 3 + 20 − 8 = 132.
										RenderX = (int)(INTER_FRET_DISTANCE * index + (INTER_FRET_DISTANCE / 2) - size.Width);
										if (_nextNote >= 0 && _nextNote < noteArray.Length && cn == _nextNote)
										{
											SetColor(Color.Gold);
											// String 0 lies on the bottom line: with six strings
											// its y is 50 + 25 × 5 = 175, while the highest string
											// number sits at 50.
											DrawCircle(canvas, (float)(RenderX + size.Width), (int)(INTER_LINE_DISTANCE * 2 + (INTER_LINE_DISTANCE * ((StringNotes.Count - 1) - stringNumber))), 15);
											SetColor(Color.Black);
										}
										DrawString(canvas, noteS, (int)(RenderX + size.Width / 2), (int)((INTER_LINE_DISTANCE * 2) + (INTER_LINE_DISTANCE * ((StringNotes.Count - 1) - stringNumber))) + TextHeight / 2, TextHeight);
									}
                                }
                                // Every note gets an x, so XPositions is indexed like the notes; a
                                // note not placed keeps the x of the one before it.
                                if (XPositions != null)
                                {
                                    XPositions.Add(RenderX);
                                }
                            }
                            SetStyle(FillStyle.FillAndStroke);
							SetColor(Color.Green);
							// After the loop RenderX holds the last note's x, and a green band is
							// filled from just right of it out to the right.
							DrawRect(canvas, RenderX + 3, (int)INTER_LINE_DISTANCE - 1, new Size(float.MaxValue, (int)(INTER_LINE_DISTANCE * (StringNotes.Count - 1))));
                            SetColor(Color.White);
							SetStyle(FillStyle.Stroke);
							SetStrokeWidth(1);
						}
					}
                    // Content width spans the frets plus two extra fret widths: MaxTabFret 12
                    // gives 40 × 14 = 560.
                    InfWidth = (int)(START_FRET_DISTANCE * 2 + START_FRET_DISTANCE * MaxTabFret);
				}
			}
            // The retry runs after the draw lock is released and can use the positions just
            // recorded.
            if (_pendingCenter)
            {
                _pendingCenter = false;
                TryCenterItem(_centerIndex);
            }
		}

        /// <summary>
        /// Drawing starts two line spacings below RenderY, with the thick nut line at x
        /// START_FRET_DISTANCE unless transX overrides it. Fret j's line sits at x + 40 × (j + 1),
        /// and its number is placed around x + 40j − 20, so fret 0 is labeled left of the nut.
        /// </summary>
        protected override void DrawStaff(SKCanvas canvas, int width = -1, int transX = int.MinValue)
        {
			float y = RenderY;
            int x = (int)START_FRET_DISTANCE;
            SetColor(Color.Black);
            SetStrokeWidth(1);

            if (transX != int.MinValue)
            {
                x = transX;
            }

			y += (2 * INTER_LINE_DISTANCE);
			if (StringNotes != null)
			{
				SetStrokeWidth(3);
				DrawLine(canvas, x, y-1, x, y +1 + (StringNotes.Count-1) * INTER_LINE_DISTANCE);
				SetStrokeWidth(1);
				SetColor(Color.Gray);

				for (int j = 0; j < MaxTabFret; j++)
				{
					SetStrokeWidth(1);
					float fretPosition = x + (j + 1) * INTER_FRET_DISTANCE;
					DrawLine(canvas, fretPosition, y, fretPosition, y + (StringNotes.Count - 1) * INTER_LINE_DISTANCE);
				}
				SetColor(Color.Black);

                SetColor(Color.Gray);
				SetStyle(FillStyle.FillAndStroke);
				for (int j = 0; j <= MaxTabFret; j++)
				{
					float fretNumberX = x + (j * INTER_FRET_DISTANCE) - (INTER_FRET_DISTANCE / 2);

					Size size = SetTextSizeForHeight(TextHeight, "" + j, Scale);
					DrawString(canvas, "" + j, (int)(fretNumberX - size.Width), (int)(y - 5 - (INTER_LINE_DISTANCE / 2)), TextHeight);
				}
                SetColor(Color.Black);
                // Each string line is drawn before y moves down one spacing, so the lines fill y
                // to y + 25 × (count − 1).
                for (int stringNum = 0; stringNum < StringNotes.Count; stringNum++)
                {
					DrawLine(canvas, x, y, x + MaxTabFret * INTER_FRET_DISTANCE, y);
					SetStyle(FillStyle.Stroke);
					y += INTER_LINE_DISTANCE;
				}
			}
        }

		/// <summary>
		/// Label height of 12 unscaled units: half the string spacing, truncated.
		/// </summary>
		public int TextHeight { get {return (int)(INTER_LINE_DISTANCE / 2); } }

		/// <summary>
		/// Six strings need 5 × 25 + 75 = 200 units: the string span plus two spacings above for
		/// fret numbers and one below. With no strings the height is 50.
		/// </summary>
		public override float NativeHeight
		{
			get
			{
				if (StringNotes != null) {
					return ((StringNotes.Count - 1) * INTER_LINE_DISTANCE) + (INTER_LINE_DISTANCE * 3);
				}
				else {
					return INTER_LINE_DISTANCE * 2;
				}
			}
		}
    }
}
