// Stand-in for Xamarin.Android.Support.v7.AppCompat's AppCompatActivity: an activity with an
// action bar; nothing is drawn, so the toolbar set as action bar is not kept.
using Android.App;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity
    {
        public void SetSupportActionBar(Widget.Toolbar toolbar)
        {
        }
    }
}
