// Stand-in for Xamarin.Android.Support.v4's ActivityCompat: hands permission requests to the
// stand-in activity, whose user answers them (see Android.App.Activity).
using Android.Content;

namespace Android.Support.V4.App
{
    public class ActivityCompat : Content.ContextCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission)
            => activity.ShouldShowRequestPermissionRationale(permission);

        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
            => activity.RequestPermissions(permissions, requestCode);
    }
}
