using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using ralnoVel.Core.Control.Music.Base;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model.Music;

namespace ralnoVel.Core.Control.Music
{
    /// <summary>
    /// The notes on a fingerboard: each note's name between the frets of the string it is played
    /// on, the next note to play ringed in gold (port of View.FingerboardChart to IGraphics).
    /// </summary>
    public class NewFingerboardChart : NewBaseChart
    {
        protected static new float INTER_LINE_DISTANCE = 25;
        protected static float INTER_FRET_DISTANCE = 40;

        public int TextHeight { get { return (int)(INTER_LINE_DISTANCE / 2); } }

        /// <summary>
        /// String rows plus two rows above for the fret numbers and one below.
        /// </summary>
        public override float NativeHeight
        {
            get
            {
                if (StringNotes != null)
                    return ((StringNotes.Count - 1) * INTER_LINE_DISTANCE) + (INTER_LINE_DISTANCE * 3);
                return INTER_LINE_DISTANCE * 2;
            }
        }

        protected override float DrawChart(IList<ColoredNote> notes)
        {
            var g = GraphicsDelegate;
            var scale = BaseApp.ScreenMultiplier;
            RenderX = 0;
            DrawFrets();
            RenderX = (int)START_FRET_DISTANCE;
            if (notes != null && StringNotes != null)
            {
                ColoredNote[] noteArray;
                lock (notes)
                    noteArray = notes.ToArray();
                g.SetStyle(FillStyle.FillAndStroke);
                for (int cn = 0; cn < noteArray.Length; cn++)
                {
                    ColoredNote cnote = noteArray[cn];
                    if (cnote.NoteValue == null)
                        continue;
                    int index;
                    int stringNumber = StringNumber(cnote, out index, StringNotes, IgnoreStrings, MinTabFret);
                    if (stringNumber < 0)
                        continue;

                    string noteS = cnote.NoteValue.Value.ToShortString() + "";
                    var size = g.SetTextSizeForHeight(TextHeight, noteS, scale);
                    // Between fret lines index - 1 and index; string 0 is the bottom line.
                    RenderX = (int)(INTER_FRET_DISTANCE * index + (INTER_FRET_DISTANCE / 2) - size.Width);
                    var y = INTER_LINE_DISTANCE * 2 + INTER_LINE_DISTANCE * ((StringNotes.Count - 1) - stringNumber);
                    if (cn == NextNoteIndex)
                    {
                        g.SetColor(Color.Gold);
                        g.DrawCircle((float)(RenderX + size.Width), (int)y, 15);
                    }
                    g.SetColor(Color.Black);
                    g.DrawString(noteS, (int)(RenderX + size.Width / 2), (int)y + TextHeight / 2, TextHeight);
                    XPositions?.Add(RenderX);
                }
                g.SetStyle(FillStyle.Stroke);
                g.SetStrokeWidth(1);
            }
            // The nut margin on both sides plus one step per fret.
            return START_FRET_DISTANCE * 2 + START_FRET_DISTANCE * MaxTabFret;
        }

        /// <summary>
        /// The nut, the fret lines with their numbers above and the string lines.
        /// </summary>
        void DrawFrets()
        {
            var g = GraphicsDelegate;
            if (StringNotes == null)
                return;
            float y = RenderY + 2 * INTER_LINE_DISTANCE;
            int x = (int)START_FRET_DISTANCE;
            g.SetColor(Color.Black);
            g.SetStrokeWidth(3);
            g.DrawLine(x, y - 1, x, y + 1 + (StringNotes.Count - 1) * INTER_LINE_DISTANCE);
            g.SetStrokeWidth(1);
            g.SetColor(Color.Gray);
            for (int j = 0; j < MaxTabFret; j++)
            {
                float fretPosition = x + (j + 1) * INTER_FRET_DISTANCE;
                g.DrawLine(fretPosition, y, fretPosition, y + (StringNotes.Count - 1) * INTER_LINE_DISTANCE);
            }
            g.SetStyle(FillStyle.FillAndStroke);
            // Fret numbers 0 to MaxTabFret, each centred over its fret gap; 0 sits left of the nut.
            for (int j = 0; j <= MaxTabFret; j++)
            {
                float fretNumberX = x + (j * INTER_FRET_DISTANCE) - (INTER_FRET_DISTANCE / 2);
                Size size = g.SetTextSizeForHeight(TextHeight, "" + j, BaseApp.ScreenMultiplier);
                g.DrawString("" + j, (int)(fretNumberX - size.Width), (int)(y - 5 - (INTER_LINE_DISTANCE / 2)), TextHeight);
            }
            g.SetColor(Color.Black);
            for (int stringNum = 0; stringNum < StringNotes.Count; stringNum++)
            {
                g.DrawLine(x, y, x + MaxTabFret * INTER_FRET_DISTANCE, y);
                g.SetStyle(FillStyle.Stroke);
                y += INTER_LINE_DISTANCE;
            }
        }
    }
}
