// Stand-in for Mono.Android's Android.Views.ScaleGestureDetector: turns two-finger touch events
// into a pinch, as Android does: the pinch begins when a second finger is down, each move reports
// the change of the fingers' spread (ScaleFactor) about their midpoint (FocusX/FocusY), and it ends
// when fewer than two fingers are down.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener listener;
        bool inProgress;
        float previousSpan, currentSpan;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
        {
            this.listener = listener;
        }

        public bool IsInProgress => inProgress;
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public float CurrentSpan => currentSpan;
        public float PreviousSpan => previousSpan;
        public float ScaleFactor => previousSpan > 0 ? currentSpan / previousSpan : 1;

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            var action = e.ActionMasked;
            bool lifting = action == MotionEventActions.PointerUp || action == MotionEventActions.Up || action == MotionEventActions.Cancel;
            int skip = action == MotionEventActions.PointerUp ? e.ActionIndex : -1;
            int count = 0;
            float sumX = 0, sumY = 0;
            for (int i = 0; i < e.PointerCount; i++)
            {
                if (i == skip) continue;
                sumX += e.GetX(i); sumY += e.GetY(i); count++;
            }
            if (count == 0)
                count = 1;
            FocusX = sumX / count;
            FocusY = sumY / count;
            float devX = 0, devY = 0;
            for (int i = 0; i < e.PointerCount; i++)
            {
                if (i == skip) continue;
                devX += Math.Abs(e.GetX(i) - FocusX); devY += Math.Abs(e.GetY(i) - FocusY);
            }
            float span = (float)Math.Sqrt(Math.Pow(devX / count * 2, 2) + Math.Pow(devY / count * 2, 2));

            // Here a finger going down mid-pinch changes nothing, and one going up ends the pinch
            // without restarting it; Android ends and restarts it on either.
            if (inProgress && (lifting || e.PointerCount - (skip >= 0 ? 1 : 0) < 2))
            {
                inProgress = false;
                listener.OnScaleEnd(this);
                return true;
            }
            // Any positive spread begins the pinch here, while Android also waits for the spread
            // to reach a minimum span and move past a touch slop.
            if (!inProgress && !lifting && e.PointerCount >= 2 && span > 0)
            {
                previousSpan = currentSpan = span;
                inProgress = listener.OnScaleBegin(this);
                return true;
            }
            if (inProgress && action == MotionEventActions.Move)
            {
                currentSpan = span;
                if (listener.OnScale(this))
                    previousSpan = currentSpan;
            }
            return true;
        }

        public interface IOnScaleGestureListener : IJavaObject
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }
    }
}
