// Stand-in for Xamarin.Android.Support.v7.AppCompat's Toolbar: the app bar view.
using Android.Content;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }
    }
}
