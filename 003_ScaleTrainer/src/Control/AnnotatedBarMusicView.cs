/*
 * Draws a bar of notes through its NewBarMusicView base and adds two bands: vertical pitch
 * comments above the notes and, below them, one bar per note whose height is scaled to how long
 * that note was played. The notes come from the BindingContext, which must be an
 * ObservableCollectionFast<TimedNote>. Every change to that collection rescans all of its notes to
 * update the longest expected and longest played tick lengths. DrawNotes measures the two row
 * labels to set the offset that GetInitialRenderOffsetX returns, calls the base draw, and then
 * draws the annotations at the base's XPositions.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ScaleTrainer.Resources;
using ralnoVel.Core;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Control.Music;
using ralnoVel.Core.Model;

namespace ScaleTrainer.Control
{
    public class AnnotatedBarMusicView : NewBarMusicView
    {
        /// <summary>
        /// Largest ExpectedTickLength and largest played length (EndTick minus StartTick) found in
        /// any scan. Nothing here resets them, so they only grow, even after a rebind. Until the
        /// bound collection raises CollectionChanged they stay at zero, and no length bars are
        /// drawn.
        /// </summary>
        float _maxNoteExpectedTicks = 0;
        float _maxNoteActualTicks = 0;
        /// <summary>
        /// Recomputed from the label widths on every DrawNotes; it is zero before the first draw.
        /// </summary>
        int _initialOffset = 0;
        /// <summary>
        /// Kept so the handler can be detached from this collection when the context changes.
        /// </summary>
        ObservableCollectionFast<TimedNote> _boundNotes;

        /// <summary>
        /// Heights of the comment band, the label band, and the bar drawn for the longest played
        /// note; the comment band's height is also the y position of its text.
        /// </summary>
        protected int TOP_BAR_HEIGHT = 75;
        protected int BOTTOM_BAR_HEIGHT = 75;
        protected int NOTE_PERIOD_HEIGHT = 50;

        public AnnotatedBarMusicView()
        {
            // Moves the base drawing below the comment band. The value is copied at construction,
            // so changing TOP_BAR_HEIGHT later does not move the notes.
            RenderY = TOP_BAR_HEIGHT;
        }

        /// <summary>
        /// Adds both bands to the base height: a base height of 200 gives 200 + 75 + 75 = 350.
        /// </summary>
        public override float NativeHeight => base.NativeHeight + TOP_BAR_HEIGHT + BOTTOM_BAR_HEIGHT;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The handler leaves the collection bound before, so it is never attached twice and
            // an old collection neither holds this view nor reaches it with its changes.
            if (_boundNotes != null)
                _boundNotes.CollectionChanged -= TnOnCollectionChanged;
            // This is null when the new context is not that collection type, and then a later
            // context change has nothing to detach.
            _boundNotes = BindingContext as ObservableCollectionFast<TimedNote>;
            if (BindingContext is ObservableCollectionFast<TimedNote> tn)
            {
                tn.CollectionChanged += TnOnCollectionChanged;
            }
        }

        /// <summary>
        /// Rescans the whole collection rather than only the changed items, reading BindingContext
        /// instead of sender. Removing a note never lowers a maximum, because each note is only
        /// compared against the stored values.
        /// </summary>
        void TnOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (BindingContext is ObservableCollectionFast<TimedNote> tn)
            {
                foreach (TimedNote timedNote in tn)
                {
                    if (timedNote.ExpectedTickLength > _maxNoteExpectedTicks)
                        _maxNoteExpectedTicks = timedNote.ExpectedTickLength;

                    // For example, StartTick 480 and EndTick 720 give a played length of 240.
                    var actualLength = timedNote.EndTick - timedNote.StartTick;
                    if (actualLength > _maxNoteActualTicks)
                        _maxNoteActualTicks = actualLength;
                }
            }
        }

        protected override int GetInitialRenderOffsetX()
        {
            return _initialOffset;
        }

        protected override void DrawNotes()
        {
            GraphicsDelegate?.SetFont(ralnoVel.Core.Interfaces.FontName.Default, ralnoVel.Core.Interfaces.FontSize.Small);
            // GetStringBounds is called without a null check, so GraphicsDelegate must be set
            // before drawing.
            var bottomsize = GraphicsDelegate.GetStringBounds(Strings.NoteLength, 5, (int)(NativeHeight - BOTTOM_BAR_HEIGHT / 2), CustomScale);
            var topsize = GraphicsDelegate.GetStringBounds(Strings.NoteComments, 5, TOP_BAR_HEIGHT, CustomScale);
            // The wider label sets the offset: (width / ScreenMultiplier + 10) * CustomScale, so a
            // width of 120 with multiplier 2 and scale 1.5 gives (60 + 10) * 1.5 = 105.
            _initialOffset = (int)((Math.Max(bottomsize.Width, topsize.Width) / BaseApp.ScreenMultiplier + 10) * CustomScale);

            // Called after the offset is updated, so any call to GetInitialRenderOffsetX during
            // the base draw returns this frame's value.
            base.DrawNotes();

            // The top of the length bars sits NOTE_PERIOD_HEIGHT above the bottom margin; the
            // label is drawn at that height, at x = 5.
            var bottom = NativeHeight - BOTTOM_MARGIN - NOTE_PERIOD_HEIGHT;

            GraphicsDelegate?.SetFont(ralnoVel.Core.Interfaces.FontName.Default, ralnoVel.Core.Interfaces.FontSize.Small);
            GraphicsDelegate?.DrawString(Strings.NoteLength, 5, (int)bottom);

            GraphicsDelegate?.DrawString(Strings.NoteComments, 5, TOP_BAR_HEIGHT);

            // The loop runs to XPositions.Count and uses the same index into notes, so the bound
            // list must hold at least that many notes.
            if (BindingContext is IList<TimedNote> notes)
            {
                for (var index = 0; index < XPositions.Count; index++)
                {
                    DrawNotePeriod(notes[index], XPositions[index], bottom);
                    DrawNoteComments(notes[index], XPositions[index], TOP_BAR_HEIGHT);
                }
            }
        }

        /// <summary>
        /// Turns the canvas by -90 degrees so the text runs vertically. In the turned frame, x is
        /// -y and y is the note's x plus half a head width. Only the Flat, Sharp and Missing states
        /// get a comment: blue for the two pitch states and red for missing. Every path turns the
        /// canvas back and resets the color to black, so later drawing is unaffected.
        /// </summary>
        private void DrawNoteComments(TimedNote timedNote, float xPosition, float y)
        {
            GraphicsDelegate?.Rotate(0, 0, -90);
            GraphicsDelegate?.SetFont(ralnoVel.Core.Interfaces.FontName.Default, ralnoVel.Core.Interfaces.FontSize.Small);
            string comment = null;

            if (timedNote.State == ralnoVel.Core.Enums.Music.NoteState.Flat)
            {
                GraphicsDelegate?.SetColor(Color.Blue);
                comment = ralnoVel.Core.Resources.CoreStrings.Flat;
            }
            if (timedNote.State == ralnoVel.Core.Enums.Music.NoteState.Sharp)
            {
                GraphicsDelegate?.SetColor(Color.Blue);
                comment = ralnoVel.Core.Resources.CoreStrings.Sharp;
            }
            if (timedNote.State == ralnoVel.Core.Enums.Music.NoteState.Missing)
            {
                GraphicsDelegate?.SetColor(Color.Red);
                comment = ralnoVel.Core.Resources.CoreStrings.Missing;
            }

            if (comment != null)
                GraphicsDelegate?.DrawString(comment, (int)-y, (int)xPosition + HEAD_WIDTH / 2);
            GraphicsDelegate?.Rotate(0, 0, 90);
            GraphicsDelegate?.SetColor(Color.Black);
        }

        /// <summary>
        /// The bar height is NOTE_PERIOD_HEIGHT * played length / longest played length; 240 ticks
        /// with a longest of 480 gives 25 of 50. The bar is half a head wide and its left edge is
        /// half a head left of the note's x. _maxNoteExpectedTicks serves only as a guard here. The
        /// fill style set here is left in place afterwards.
        /// </summary>
        void DrawNotePeriod(TimedNote tn, float xPosition, double y)
        {
            if (_maxNoteExpectedTicks > 0 && _maxNoteActualTicks > 0)
            {
                var mul = (tn.EndTick - tn.StartTick) / _maxNoteActualTicks;
                var size = new Size(HEAD_WIDTH / 2, NOTE_PERIOD_HEIGHT * mul);

                GraphicsDelegate?.SetStyle(ralnoVel.Core.Interfaces.FillStyle.Fill);
                GraphicsDelegate?.SetColor(Color.Blue);

                GraphicsDelegate?.DrawRect(xPosition - HEAD_WIDTH / 2, (float)y, size);
            }
        }
    }
}
