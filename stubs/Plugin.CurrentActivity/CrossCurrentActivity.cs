// Stand-in for Plugin.CurrentActivity: holds the activity in front, which the app sets from its
// activity and lifecycle callbacks.
using Android.App;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }
    }
}
