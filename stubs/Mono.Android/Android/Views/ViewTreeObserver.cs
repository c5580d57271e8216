// Stand-in for Mono.Android's Android.Views.ViewTreeObserver: the window's listeners, told after
// the window's layout pass (see Activity).
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Views
{
    /// <summary>
    /// Unlike Android, never throws; Android throws IllegalStateException on an observer no longer
    /// alive.
    /// </summary>
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> globalLayout = new List<IOnGlobalLayoutListener>();

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => globalLayout.Add(listener);

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => globalLayout.Remove(listener);

        public void DispatchOnGlobalLayout()
        {
            foreach (var listener in globalLayout.ToArray())
                listener.OnGlobalLayout();
        }

        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }
    }
}
