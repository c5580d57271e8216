/*
 * Abstract base for Skia-drawn fret charts: bindable properties carry the fret range, open-string
 * notes, ignored strings, next note and centered item. Their change callbacks rebuild data,
 * relayout, redraw or call the abstract hooks that subclasses implement. SetStringLists expands
 * each open-string note into a list holding the note itself followed by MaxTabFret successive
 * results of Inc. Drawing clears through the base class, shifts the canvas by the horizontal
 * scroll offset InfTranslationX, hands off to the subclass's DrawNotes and then shifts back. The
 * offset is clamped so content of width InfWidth, scaled by CustomScale, cannot scroll past its
 * right end, and OnMeasure requests the available width with the subclass's NativeHeight.
 */
namespace ralnoVel.Core.Control.Music.View
{
	using System.Collections.Generic;
	using ralnoVel.Core.Interfaces;
	using ralnoVel.Core.Services.AudioPitchDetection;
    using SkiaSharp;
    using SkiaSharp.Views.Forms;
    using Xamarin.Forms;

    public abstract class BaseChart : BaseSkiaView
    {
        /// <summary>
        /// Unscaled x at which the fretboard starts; it is a mutable static, so a change affects
        /// every chart instance.
        /// </summary>
        protected static float START_FRET_DISTANCE = 40;

		/// <summary>
		/// Changing the lowest fret only redraws, because the string lists built by SetStringLists
		/// depend only on MaxTabFret and StringNotes.
		/// </summary>
		public static readonly BindableProperty MinTabFretProperty = BindableProperty.Create(
            propertyName: "MinTabFret",
            returnType: typeof(int),
            declaringType: typeof(BaseChart),
            defaultValue: 0,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (BaseChart)bindable;
            control._canvasView.InvalidateSurface();
            });

        public int MinTabFret
        {
            get { return (int)GetValue(MinTabFretProperty); }
            set { SetValue(MinTabFretProperty, value); }
        }

        /// <summary>
        /// With the default of -1 the loop in SetStringLists runs zero times, so each string list
        /// holds just its open note. A change rebuilds the lists before redrawing.
        /// </summary>
        public static readonly BindableProperty MaxTabFretProperty = BindableProperty.Create(
                    propertyName: "MaxTabFret",
            returnType: typeof(int),
            declaringType: typeof(BaseChart),
            defaultValue: -1,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (BaseChart)bindable;
                control.SetStringLists();
                control._canvasView.InvalidateSurface();
            });

        public int MaxTabFret
        {
            get { return (int)GetValue(MaxTabFretProperty); }
            set { SetValue(MaxTabFretProperty, value); }
        }

        /// <summary>
        /// Open-string notes, one per string; the change callback rebuilds the fret lists, however
        /// the value arrives, and relayouts because NativeHeight depends on the string count.
        /// </summary>
        public static readonly BindableProperty StringNotesProperty = BindableProperty.Create(
            propertyName: "StringNotes",
            returnType: typeof(IList<SimpleNote>),
            declaringType: typeof(BaseChart),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (BaseChart)bindable;
                control.SetStringLists();
                control.ForceLayout();
            });

        public IList<SimpleNote> StringNotes
        {
            get { return (IList<SimpleNote>)GetValue(StringNotesProperty); }
            set { 
                SetValue(StringNotesProperty, value);
            }
        }


        /// <summary>
        /// The change callback only relayouts. The CLR setter below also rebuilds the string lists,
        /// but a binding or a direct SetValue bypasses that setter.
        /// </summary>
        public static readonly BindableProperty IgnoreStringsProperty = BindableProperty.Create(
            propertyName: "IgnoreStrings",
            returnType: typeof(IList<SimpleNote>),
            declaringType: typeof(BaseChart),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (BaseChart)bindable;
                control.ForceLayout();
            });

        public IList<SimpleNote> IgnoreStrings
        {
            get { return (IList<SimpleNote>)GetValue(IgnoreStringsProperty); }
            set
            {
                SetValue(IgnoreStringsProperty, value);
                SetStringLists();
            }
        }

        /// <summary>
        /// Backing store of the horizontal scroll offset in unscaled units; Translate multiplies it
        /// by Scale at draw time, and negative values move the content left.
        /// </summary>
        private double _infTranslationX;
        public double InfTranslationX {
            get {
                return _infTranslationX;
            }
            set {
                _infTranslationX = value;
                // The new offset is stored at once, while clamping and the redraw are posted to
                // the main thread, so a read right after assignment can still see an out-of-range
                // value.
                Device.BeginInvokeOnMainThread(() =>
                {
                    double infWidth = InfWidth * CustomScale;
                    DependencyService.Get<IPlatformDebug>().Error("BaseChart InfWidth: " + InfWidth + " Width: " + Width + " InfTransX: " + InfTranslationX + "  NEW: " + (Width - infWidth));
                    // Stops scrolling past the right end: with InfWidth 500, scale 2 and Width 600
                    // the offset cannot go below (600 - 1000) / 2 = -200. Reassigning the property
                    // queues one more main-thread pass, which then finds the value in range.
                    if (infWidth > Width && InfTranslationX < (Width - infWidth) / CustomScale)
                    {
                        InfTranslationX = (Width - infWidth) / CustomScale;
                    }
                    TranslateAndDraw();
                });
            }
        }

        /// <summary>
        /// Vertical scrolling is fixed: reads always give 0 and assigned values are discarded.
        /// </summary>
        public double InfTranslationY {
            get {
                return 0;
            }
            set {
                
            }
        }

        /// <summary>
        /// Scrollable content width before CustomScale; while it is unset (0) it falls back to the
        /// view's current Width.
        /// </summary>
        private double _infWidth;
        public double InfWidth {
            get {
                if (_infWidth == 0)
                {
                    return Width;
                }
                return _infWidth;
            }
            set { _infWidth = value; }
        }
        public double InfHeight {
            get {
                return Height;
            }
        }

        /// <summary>
        /// Index of the note to highlight, default -1; each change is forwarded to
        /// NextNoteIndexUpdated with the new value.
        /// </summary>
        public static readonly BindableProperty NextNoteIndexProperty = BindableProperty.Create(
            propertyName: "NextNoteIndex",
            returnType: typeof(int),
            declaringType: typeof(BaseChart),
            defaultValue: -1,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (BaseChart)bindable;
                control.NextNoteIndexUpdated((int)newValue);
            });

        public int NextNoteIndex
        {
            get { return (int)GetValue(NextNoteIndexProperty); }
            set
            {
                SetValue(NextNoteIndexProperty, value);
            }
        }

        protected abstract void NextNoteIndexUpdated(int i);

        public static readonly BindableProperty CenterItemProperty = BindableProperty.Create(
            propertyName: "CenterItem",
            returnType: typeof(int),
            declaringType: typeof(BaseChart),
            defaultValue: -1,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (BaseChart)bindable;
                // Writing the incoming value back raises no second change because the stored value
                // is already equal, so this does not recurse before TryCenterItem scrolls.
                control.CenterItem = (int)newValue;
                control.TryCenterItem((int)newValue);
            });

        public int CenterItem
        {
            get { return (int)GetValue(CenterItemProperty); }
            set
            {
                SetValue(CenterItemProperty, value);
            }
        }

        protected abstract void TryCenterItem(int i);

		/// <summary>
		/// Unscaled X of each note, in list order, filled during DrawNotes.
		/// </summary>
		protected List<float> XPositions { get; set; }
		/// <summary>
		/// One list per open string, in StringNotes order: element 0 is the open note and element k
		/// is the note reached by k calls to Inc.
		/// </summary>
		protected List<List<SimpleNote>> StringsLists { get; set; }

        public BaseChart() {
        }

        /// <summary>
        /// Offsets are truncated to int before Translate scales them. The opposite translation
        /// afterwards returns the canvas to its earlier origin for anything drawn later.
        /// </summary>
        protected override void OnSkDraw(SKCanvas canvas, bool clearOnStart = true)
        {
            base.OnSkDraw(canvas);
            Translate(canvas, (int)InfTranslationX, 0);
            DrawNotes(canvas);
            Translate(canvas, (int)-InfTranslationX, 0);
        }

        protected abstract void DrawStaff(SKCanvas canvas, int width = -1, int transX = int.MinValue);

        protected abstract void DrawNotes(SKCanvas canvas);

        /// <summary>
        /// Rebuilds StringsLists in place, keeping the same list object; with a null StringNotes it
        /// is left empty. Example: two open strings and MaxTabFret 3 give two lists of four notes
        /// each.
        /// </summary>
        protected void SetStringLists()
        {
            if (StringsLists == null)
            {
                StringsLists = new List<List<SimpleNote>>();
            }
            StringsLists.Clear();
            if (StringNotes == null)
            {
                return;
            }
            foreach (var stringNote in StringNotes)
            {
                // The open note itself goes in at index 0; later entries come from the copy fed
                // through Inc, one step per loop pass.
                SimpleNote copy = stringNote.Copy();
                List<SimpleNote> list = new List<SimpleNote>();
                list.Add(stringNote);
                for (int i = 0; i < MaxTabFret; i++)
                {
                    copy = copy.Inc();
                    list.Add(copy);
                }
                StringsLists.Add(list);
            }
        }

        /// <summary>
        /// Wraps SimpleNote.StringNumber and adds this chart's MaxTabFret. FingerboardChart treats
        /// a negative result as no string and uses the out index as the fret column.
        /// </summary>
        public int StringNumber(SimpleNote sn, out int index, IList<SimpleNote> stringNotes, IList<SimpleNote> ignoreStrings, int minFret, int octaveOffset=0)
        {
            return sn.StringNumber(out index, stringNotes, ignoreStrings, minFret, MaxTabFret, octaveOffset);
        }

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
            // The base measurement is discarded: the request takes the full width constraint and
            // the subclass's NativeHeight, which is in unscaled units.
            base.OnMeasure(widthConstraint, heightConstraint);
			float height = NativeHeight;
            return new SizeRequest(new Size(widthConstraint, height));
		}
	}
}
