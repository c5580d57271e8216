// Stand-in for Xamarin.Android.Support.v4's Android.Support.V4.View: the app imports the namespace
// but uses nothing from it; this one class gives the namespace a member.
namespace Android.Support.V4.View
{
    public class ViewCompat : Java.Lang.Object
    {
    }
}
