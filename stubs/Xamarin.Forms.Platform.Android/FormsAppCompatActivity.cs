// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: the activity that shows a
// Forms application. LoadApplication makes the page host (Platform) its content; the activity's
// lifecycle tells the application (start, sleep) as Forms on Android does; Back goes to the pages
// first. CurrentPage (stand-in only) is the page a person sees now.
using Android.Support.V7.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Xamarin.Forms.Application application;
        Platform platform;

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

        protected override void OnStart()
        {
            base.OnStart();
            application?.SendStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            if (platform != null && platform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }
}
