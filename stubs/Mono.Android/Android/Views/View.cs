// Stand-in for Mono.Android's Android.Views.View: a rectangle on the stand-in phone's screen. It
// keeps what Android's layout gives it (measured size, position) and its listeners; Post runs work
// on the main thread; touch events go to OnTouchEvent. The layout pass comes from the window
// (Activity). Its pixels are those its OnDraw paints when it is invalidated or resized.
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views.Animations;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        ViewTreeObserver observer;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; }

        internal ViewGroup ParentGroup { get; set; }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;

        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }

        public bool IsInLayout { get; private set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        /// <summary>The observer of the window the view is in (its own while it is in none).</summary>
        public ViewTreeObserver ViewTreeObserver => ParentGroup?.ViewTreeObserver ?? (observer ??= new ViewTreeObserver());

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public static int GetDefaultSize(int size, int measureSpec)
        {
            var mode = MeasureSpec.GetMode(measureSpec);
            return mode == MeasureSpecMode.AtMost || mode == MeasureSpecMode.Exactly ? MeasureSpec.GetSize(measureSpec) : size;
        }

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            if (r - l != Width || b - t != Height)
                Invalidate();
            Left = l; Top = t; Right = r; Bottom = b;
            IsInLayout = true;
            try
            {
                OnLayout(changed, l, t, r, b);
            }
            finally
            {
                IsInLayout = false;
            }
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        /// <summary>There is only the one layout pass, so nothing is marked.</summary>
        public void ForceLayout()
        {
        }

        /// <summary>Stand-in only: what the screen shows of the view, as its last draw left it.</summary>
        public Bitmap Drawn { get; private set; }

        /// <summary>
        /// As a screen would, on the main thread: OnDraw paints a canvas over a bitmap of the view's
        /// size, which the screen then shows. A view group has no pixels of its own.
        /// </summary>
        public void Invalidate() => Post(() =>
        {
            if (this is ViewGroup || Width <= 0 || Height <= 0)
                return;
            var frame = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
            OnDraw(new Canvas(frame));
            Drawn = frame;
        });

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        public bool Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        /// <summary>Animations are not played: the screen shows what OnDraw paints.</summary>
        public void StartAnimation(Animation animation)
        {
        }

        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public static class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
        }
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000,
        AtMost = unchecked((int)0x80000000),
    }
}
