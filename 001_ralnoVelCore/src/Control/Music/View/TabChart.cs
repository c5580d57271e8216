using System;
using System.Collections.Generic;
using System.Linq;
using ralnoVel.Core.Model.Music;
using GalaSoft.MvvmLight.Helpers;
using ralnoVel.Core.Interfaces;
using SkiaSharp;
using Xamarin.Forms;

namespace ralnoVel.Core.Control.Music.View
{
    /// <summary>
    /// A view that draws a list of notes as tablature fret numbers on string lines
    /// and scrolls them horizontally.
    /// </summary>
    public class TabChart : BaseChart, IInfiniteScrollingView
    {
        private object _lock = new object();
        int _nextNote = -1;

        /// <summary>
        /// Instantiate a new instance
        /// </summary>
        public TabChart()
        {
            XPositions = new List<float>();
        }

        /// <summary>
        /// When the index value of the next note to be played changes, the image is redrawn
        /// with that note highlighted.
        /// </summary>
        /// <param name="i">The index value of the next note to be played</param>
        protected override void NextNoteIndexUpdated(int i)
        {
            _nextNote = i;
            _canvasView.InvalidateSurface();
        }

        /// <summary>
        /// Center an item in the view.
        /// </summary>
        /// <param name="newValue">Index of the item position to be centered in the view</param>
        protected override void TryCenterItem(int newValue)
        {
            lock (_lock)
            {
                // XPositions holds one x per note, so a note's index is below XPositions.Count.
                if (newValue >= 0 && XPositions != null && XPositions.Count > 0)
                {
                    // XPositions holds unscaled x values, so they are multiplied by CustomScale to
                    // compare with the on-screen Width. The new translation is divided by it
                    // again.
                    double center = XPositions[newValue] * CustomScale;
                    double left = center + InfTranslationX; ;
                    double mid = Width / 2.0;
                    double right = InfWidth * CustomScale - Width / 2.0;
                    // Centre the note only once it has passed mid-screen and before the end of the
                    // piece would come into view. Otherwise the translation is left as it is.
                    if (right > center && left > mid)
                    {
                        InfTranslationX = (mid - center) / CustomScale;
                    }
                    else if (right <= center && InfWidth * CustomScale > Width)
                    {
                        // Near the end, pin the view so the right edge of the piece meets the
                        // right edge of the control. This is skipped when the whole piece already
                        // fits.
                        InfTranslationX = -(InfWidth * CustomScale - Width) / CustomScale;
                    }
                }
                else if (newValue == -1)
                {
                    // An index of -1 means no current note, so the view returns to the start.
                    InfTranslationX = 0;
                }
            }
            TranslateAndDraw();
        }

        /// <summary>
        /// Draw the collection of notes on a SkiaSharp canvas using the current settings.
        /// The current graphic is supplied because this is called from the paint method as
        /// well as by the image generation.
        /// </summary>
        /// <param name="canvas">The graphic on which to draw</param>
        protected override void DrawNotes(SKCanvas canvas)
        {
            IList<ColoredNote> notes;

            notes = BindingContext as IList<ColoredNote>;

            lock (_lock)
            {
                XPositions?.Clear();

                var oneSize = SetTextSizeForHeight(TextHeight, "5", Scale);
                // The first fret number starts one inter-fret step past the start bar, shifted
                // left by one digit's width.
                RenderX = (int)(START_FRET_DISTANCE + INTER_FRET_DISTANCE - oneSize.Width);
                SetStyle(FillStyle.FillAndStroke);
                if (Width > 0 && Height > 0)
                {
                    if (notes != null)
                    {
                        lock (notes)
                        {
                            // Iterate over a copy taken while holding the list's lock.
                            var noteArray = notes.ToArray();
                            for (var i = 0; i < noteArray.Length; ++i)
                            {
                                var note = noteArray[i];
                                // Every note gets an x, so XPositions is indexed like the notes; a
                                // note that is not drawn takes the x where the next one is drawn.
                                XPositions?.Add(RenderX);
                                if (note.NoteValue == null)
                                    continue;

                                int n;
                                int strNo = StringNumber(note, out n, StringNotes, IgnoreStrings, MinTabFret, 0);
                                // A negative string number means the note has no place on the tab.
                                // It is not drawn.
                                if (strNo >= 0)
                                {

                                    var s = n.ToString();
                                    var lblSize = SetTextSizeForHeight(TextHeight, s, Scale);
                                    if (_nextNote >= 0 && _nextNote < noteArray.Length && i == _nextNote)
                                    {
                                        SetColor(Color.Gold);
                                        var xx = (float)(RenderX + lblSize.Width / 2.0);
                                        // Row 0 is the top line, so the highest string index is
                                        // drawn at the top. With 6 strings, strNo 5 gives y = 25
                                        // and strNo 0 gives y = 150.
                                        var yy = (int)(INTER_LINE_DISTANCE + INTER_LINE_DISTANCE * (StringNotes.Count - 1 - strNo));
                                        DrawCircle(canvas, xx, yy, 15);
                                        SetColor(Color.Black);
                                    }
                                    DrawString(canvas, s,
                                               RenderX, (int)(INTER_LINE_DISTANCE + INTER_LINE_DISTANCE * (StringNotes.Count - 1 - strNo)) + TextHeight / 2, TextHeight);
                                    // Each step is widened by half the extra width of a label
                                    // wider than one digit. This keeps two-digit frets from
                                    // crowding the next entry.
                                    RenderX += (int)(INTER_FRET_DISTANCE + (lblSize.Width - oneSize.Width) / 2);
                                }
                            }
                            SetStrokeWidth(3);
                            DrawLine(canvas, RenderX, (int)INTER_LINE_DISTANCE - 1,
                                    RenderX, (int)(INTER_LINE_DISTANCE + INTER_LINE_DISTANCE * (StringNotes.Count - 1)));
                            SetStyle(FillStyle.FillAndStroke);
                            SetColor(Color.Green);
                            // The green block fills from just past the end bar out to
                            // float.MaxValue width, covering the string lines to the right of the
                            // piece.
                            DrawRect(canvas, RenderX + 3, (int)INTER_LINE_DISTANCE - 1,
                                    new Size(float.MaxValue, (int)(INTER_LINE_DISTANCE * (StringNotes.Count - 1))));
                            SetColor(Color.White);
                            SetStyle(FillStyle.Stroke);
                            SetStrokeWidth(1);
                        }
                    }
                    // InfWidth is the end of the last entry plus a trailing margin of
                    // START_FRET_DISTANCE. TryCenterItem uses it to clamp scrolling.
                    RenderX += (int)START_FRET_DISTANCE;
                    InfWidth = RenderX;
                }
                DrawStaff(canvas);
                SetStyle(FillStyle.Stroke);
            }
        }

        /// <summary>
        /// The height of the "tab", which is small compared to the height of the control.
        /// </summary>
        public int TextHeight { get { return (int)((INTER_LINE_DISTANCE / 2)); } }

        /// <summary>
        /// The height without any scaling factor
        /// </summary>
        public override float NativeHeight
        {
            get
            {
                if (StringNotes != null)
                    return (StringNotes.Count - 1) * INTER_LINE_DISTANCE + (INTER_LINE_DISTANCE * 2);
                return INTER_LINE_DISTANCE * 2;

            }
        }

        /// <summary>
        /// Draws the string lines and their names for the tablature.
        /// </summary>
        /// <param name="canvas">The canvas to draw on.</param>
        /// <param name="width">Not used by this chart.</param>
        /// <param name="transX">When supplied, overrides the standard horizontal adjustment</param>
        protected override void DrawStaff(SKCanvas canvas, int width = -1, int transX = int.MinValue)
        {
            float lineY = RenderY;
            int n = (int)START_FRET_DISTANCE;
            SetColor(Color.Black);
            SetStrokeWidth(1);
            if (transX != int.MinValue)
            {
                n = transX;
            }

            lineY += INTER_LINE_DISTANCE;
            if (StringNotes != null)
            {
                // String lines stop START_FRET_DISTANCE short of InfWidth, which was set on the
                // last draw of the notes.
                float w = (float)InfWidth - START_FRET_DISTANCE;
                SetStrokeWidth(3);
                DrawLine(canvas, n, lineY - 1,
                        n, lineY + 1 + (StringNotes.Count - 1) * INTER_LINE_DISTANCE);
                SetStrokeWidth(1);
                for (var i = 0; i < StringNotes.Count; ++i)
                {
                    // StringNotes is walked from the last entry, so the highest string index is
                    // named on the top line. This matches the row order used for fret numbers.
                    var s = StringNotes[StringNotes.Count - 1 - i].NoteValue.Value.ToString();
                    SetStyle(FillStyle.FillAndStroke);
                    DrawLine(canvas, n, lineY, w, lineY);
                    var oneSize = SetTextSizeForHeight(TextHeight, "5", Scale);
                    DrawString(canvas, s, (int)(START_FRET_DISTANCE / 2 - oneSize.Width), (int)lineY + (int)(INTER_LINE_DISTANCE / 4), TextHeight);
                    SetStyle(FillStyle.Stroke);
                    lineY += INTER_LINE_DISTANCE;
                }
            }
        }
        /// <summary>
        /// Distance in pixels between lines in the display
        /// </summary>
        protected static float INTER_LINE_DISTANCE = 25;
        /// <summary>
        /// Horizontal distance between successive tablature entries
        /// </summary>
        protected static float INTER_FRET_DISTANCE = 20;
    }
}
