// Stand-in for Xamarin.Android.Support.v4's ContextCompat: asks the stand-in device's permission
// table.
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}
