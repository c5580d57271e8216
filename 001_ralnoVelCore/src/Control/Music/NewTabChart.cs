using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using ralnoVel.Core.Control.Music.Base;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model.Music;

namespace ralnoVel.Core.Control.Music
{
    /// <summary>
    /// The notes as tablature: fret numbers on string lines, the next note to play ringed in gold
    /// (port of View.TabChart to IGraphics).
    /// </summary>
    public class NewTabChart : NewBaseChart
    {
        protected static new float INTER_LINE_DISTANCE = 25;
        protected static float INTER_FRET_DISTANCE = 20;

        public int TextHeight { get { return (int)(INTER_LINE_DISTANCE / 2); } }

        public override float NativeHeight
        {
            get
            {
                if (StringNotes != null)
                    return (StringNotes.Count - 1) * INTER_LINE_DISTANCE + (INTER_LINE_DISTANCE * 2);
                return INTER_LINE_DISTANCE * 2;
            }
        }

        protected override float DrawChart(IList<ColoredNote> notes)
        {
            var g = GraphicsDelegate;
            var scale = BaseApp.ScreenMultiplier;
            var oneSize = g.SetTextSizeForHeight(TextHeight, "5", scale);
            // The first fret number starts one step past the start bar, less one digit's width.
            RenderX = (int)(START_FRET_DISTANCE + INTER_FRET_DISTANCE - oneSize.Width);
            g.SetStyle(FillStyle.FillAndStroke);
            if (notes != null && StringNotes != null)
            {
                ColoredNote[] noteArray;
                lock (notes)
                    noteArray = notes.ToArray();
                for (var i = 0; i < noteArray.Length; ++i)
                {
                    var note = noteArray[i];
                    if (note.NoteValue == null)
                        continue;

                    int n;
                    int strNo = StringNumber(note, out n, StringNotes, IgnoreStrings, MinTabFret, 0);
                    // A note with no place on the strings is neither drawn nor given an x.
                    if (strNo < 0)
                        continue;

                    var s = n.ToString();
                    var lblSize = g.SetTextSizeForHeight(TextHeight, s, scale);
                    // The highest string index is the top line.
                    var y = (int)(INTER_LINE_DISTANCE + INTER_LINE_DISTANCE * (StringNotes.Count - 1 - strNo));
                    if (i == NextNoteIndex)
                    {
                        g.SetColor(Color.Gold);
                        g.DrawCircle((float)(RenderX + lblSize.Width / 2.0), y, 15);
                    }
                    g.SetColor(Color.Black);
                    g.DrawString(s, RenderX, y + TextHeight / 2, TextHeight);
                    XPositions?.Add(RenderX);
                    // Two-digit frets widen the step by half their extra width.
                    RenderX += (int)(INTER_FRET_DISTANCE + (lblSize.Width - oneSize.Width) / 2);
                }
                g.SetStrokeWidth(3);
                g.DrawLine(RenderX, (int)INTER_LINE_DISTANCE - 1, RenderX, (int)(INTER_LINE_DISTANCE + INTER_LINE_DISTANCE * (StringNotes.Count - 1)));
                // The green block covers the strings right of the end bar.
                g.SetStyle(FillStyle.FillAndStroke);
                g.SetColor(Color.Green);
                g.DrawRect(RenderX + 3, (int)INTER_LINE_DISTANCE - 1, new Size(START_FRET_DISTANCE, (int)(INTER_LINE_DISTANCE * (StringNotes.Count - 1))));
                g.SetStyle(FillStyle.Stroke);
                g.SetStrokeWidth(1);
            }
            RenderX += (int)START_FRET_DISTANCE;
            DrawStrings(RenderX);
            return RenderX;
        }

        /// <summary>
        /// The start bar, the string lines up to the end bar and the string names, highest string
        /// on top.
        /// </summary>
        void DrawStrings(float width)
        {
            var g = GraphicsDelegate;
            if (StringNotes == null)
                return;
            float lineY = RenderY + INTER_LINE_DISTANCE;
            int n = (int)START_FRET_DISTANCE;
            float w = width - START_FRET_DISTANCE;
            g.SetColor(Color.Black);
            g.SetStrokeWidth(3);
            g.DrawLine(n, lineY - 1, n, lineY + 1 + (StringNotes.Count - 1) * INTER_LINE_DISTANCE);
            g.SetStrokeWidth(1);
            for (var i = 0; i < StringNotes.Count; ++i)
            {
                var s = StringNotes[StringNotes.Count - 1 - i].NoteValue.Value.ToString();
                g.SetStyle(FillStyle.FillAndStroke);
                g.DrawLine(n, lineY, w, lineY);
                var oneSize = g.SetTextSizeForHeight(TextHeight, "5", BaseApp.ScreenMultiplier);
                g.DrawString(s, (int)(START_FRET_DISTANCE / 2 - oneSize.Width), (int)lineY + (int)(INTER_LINE_DISTANCE / 4), TextHeight);
                g.SetStyle(FillStyle.Stroke);
                lineY += INTER_LINE_DISTANCE;
            }
        }
    }
}
