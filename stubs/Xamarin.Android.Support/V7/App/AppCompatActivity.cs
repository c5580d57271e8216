// Stand-in for Xamarin.Android.Support.v7.AppCompat's AppCompatActivity: an activity with an
// action bar; the toolbar set as action bar is kept.
using Android.App;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity
    {
        public Widget.Toolbar SupportToolbar { get; private set; }

        public void SetSupportActionBar(Widget.Toolbar toolbar) => SupportToolbar = toolbar;
    }
}
