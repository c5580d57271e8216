// Stand-in for Mono.Android's Android.Views.MotionEvent: a touch event with the positions of the
// fingers down (in pixels). There is no touch screen: a host or a test makes the events with
// Obtain and hands them to a view's DispatchTouchEvent.
using System.Linq;

namespace Android.Views
{
    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float[] xs, ys;

        MotionEvent(MotionEventActions action, float[] xs, float[] ys)
        {
            Action = action;
            this.xs = xs;
            this.ys = ys;
        }

        /// <summary>
        /// Stand-in only: an event with one (x, y) pair per finger down. For PointerUp the finger
        /// lifted is the last one given.
        /// </summary>
        public static MotionEvent Obtain(MotionEventActions action, params (float X, float Y)[] pointers)
            => new MotionEvent(action, pointers.Select(p => p.X).ToArray(), pointers.Select(p => p.Y).ToArray());

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked => Action;

        public int PointerCount => xs.Length;

        public int ActionIndex => Action == MotionEventActions.PointerUp || Action == MotionEventActions.PointerDown ? xs.Length - 1 : 0;

        public float GetX(int pointerIndex) => xs[pointerIndex];

        public float GetY(int pointerIndex) => ys[pointerIndex];
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        PointerDown = 5,
        PointerUp = 6,
    }
}
