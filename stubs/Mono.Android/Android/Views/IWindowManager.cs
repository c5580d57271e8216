// Stand-in for Mono.Android's Android.Views.IWindowManager: the window service, whose one display
// is the stand-in phone's screen.
using Android.Runtime;

namespace Android.Views
{
    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay => Display.Default;
    }
}
