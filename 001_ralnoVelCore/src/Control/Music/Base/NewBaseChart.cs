using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;

namespace ralnoVel.Core.Control.Music.Base
{
    /// <summary>
    /// Base of the string charts drawn through IGraphics (the ports of View.BaseChart): the open
    /// strings, the fret range and the choice of string for each note. The notes are the
    /// BindingContext's ColoredNote list; the whole chart is drawn into the bitmap, which is
    /// redrawn whenever a property or the list changes.
    /// </summary>
    public abstract class NewBaseChart : NewBaseView
    {
        /// <summary>
        /// Distance in view units from the left edge to the nut.
        /// </summary>
        protected static float START_FRET_DISTANCE = 40;

        public static readonly BindableProperty MinTabFretProperty = BindableProperty.Create(nameof(MinTabFret), typeof(int), typeof(NewBaseChart), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) => ((NewBaseChart)bindable).Redraw());

        /// <summary>
        /// Highest fret; the default of -1 places no note.
        /// </summary>
        public static readonly BindableProperty MaxTabFretProperty = BindableProperty.Create(nameof(MaxTabFret), typeof(int), typeof(NewBaseChart), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) => ((NewBaseChart)bindable).Redraw());

        /// <summary>
        /// Open-string notes, one per string, lowest first.
        /// </summary>
        public static readonly BindableProperty StringNotesProperty = BindableProperty.Create(nameof(StringNotes), typeof(IList<SimpleNote>), typeof(NewBaseChart),
            propertyChanged: (bindable, value, newValue) => ((NewBaseChart)bindable).Redraw());

        public static readonly BindableProperty IgnoreStringsProperty = BindableProperty.Create(nameof(IgnoreStrings), typeof(IList<SimpleNote>), typeof(NewBaseChart),
            propertyChanged: (bindable, value, newValue) => ((NewBaseChart)bindable).Redraw());

        protected readonly object _lock = new object();
        INotifyCollectionChanged _notes;

        public int MinTabFret
        {
            get { return (int)GetValue(MinTabFretProperty); }
            set { SetValue(MinTabFretProperty, value); }
        }

        public int MaxTabFret
        {
            get { return (int)GetValue(MaxTabFretProperty); }
            set { SetValue(MaxTabFretProperty, value); }
        }

        public IList<SimpleNote> StringNotes
        {
            get { return (IList<SimpleNote>)GetValue(StringNotesProperty); }
            set { SetValue(StringNotesProperty, value); }
        }

        public IList<SimpleNote> IgnoreStrings
        {
            get { return (IList<SimpleNote>)GetValue(IgnoreStringsProperty); }
            set { SetValue(IgnoreStringsProperty, value); }
        }

        /// <summary>
        /// Draws the chart from x = 0 and returns its width; XPositions gets each placed note's x.
        /// </summary>
        protected abstract float DrawChart(IList<ColoredNote> notes);

        /// <summary>
        /// Clears the bitmap, draws the chart and sizes the bitmap to it.
        /// </summary>
        public override void OnDraw()
        {
            lock (_lock)
            {
                GraphicsDelegate?.Clear(BackgroundColor);
                XPositions?.Clear();
                var width = DrawChart(BindingContext as IList<ColoredNote>);
                MaxRenderX = (int)width;
                OnDrawComplete();
            }
        }

        protected void Redraw()
        {
            HasChanged = true;
            InvalidateMeasure();
            OnDraw();
            BlitRendering();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_notes != null)
                _notes.CollectionChanged -= NotesChanged;
            _notes = BindingContext as INotifyCollectionChanged;
            if (_notes != null)
                _notes.CollectionChanged += NotesChanged;
            Redraw();
        }

        void NotesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Redraw();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            OnDraw();
            BlitRendering();
        }

        public int StringNumber(SimpleNote sn, out int index, IList<SimpleNote> stringNotes, IList<SimpleNote> ignoreStrings, int minFret, int octaveOffset = 0)
        {
            return sn.StringNumber(out index, stringNotes, ignoreStrings, minFret, MaxTabFret, octaveOffset);
        }
    }
}
