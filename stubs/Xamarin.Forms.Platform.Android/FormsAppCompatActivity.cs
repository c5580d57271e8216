// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: the activity that shows a
// Forms application. LoadApplication makes the page host (Platform) its content; the activity's
// lifecycle tells the application (start, sleep, resume) as Forms on Android does; Back and the Up
// button go to the pages first. CurrentPage (stand-in only) is the page a person sees now.
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Xamarin.Forms.Application application;
        Platform platform;
        bool restarted, paused;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>Stand-in only: the page shown now (null until the window is first laid out).</summary>
        public Page CurrentPage => platform?.CurrentPage;

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            this.application = application ?? throw new System.ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.SetCurrentApplication(application);
            platform = new Platform(this, application);
            SetContentView(platform);
        }

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected override void OnStart()
        {
            base.OnStart();
            if (restarted)
                application?.SendResume();
            else
                application?.SendStart();
            restarted = false;
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            restarted = true;
        }

        protected override void OnResume() => base.OnResume();

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (paused)
                application?.SendSleep();
            paused = false;
        }

        protected override void OnDestroy() => base.OnDestroy();

        protected override void OnActivityResult(int requestCode, Result resultCode, global::Android.Content.Intent data) => base.OnActivityResult(requestCode, resultCode, data);

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home && platform != null && platform.SendHomePressed())
                return true;
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            if (platform != null && platform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }
}
