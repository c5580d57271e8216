// Stand-in for Mono.Android's Android.Content.Context: what the app asks of its environment.
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        static readonly Resources SharedResources = new Resources();

        public virtual Resources Resources => SharedResources;
    }
}
