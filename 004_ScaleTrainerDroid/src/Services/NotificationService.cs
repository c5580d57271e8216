/*
 * Fills in NotificationServiceBase for this app by returning the three things it asks for: the
 * receiver type, the activity type and the small icon's drawable id; the assembly attribute
 * registers it with DependencyService so shared code can resolve it.
 */
using ralnoVel.Droid.Services;
using ScaleTrainer.Droid.Receivers;
using Xamarin.Forms;

[assembly: Dependency(typeof(ScaleTrainer.Droid.Services.NotificationService))]
namespace ScaleTrainer.Droid.Services
{
    /// <summary>
    /// The app's reminders: delivered to NotificationReceiver, opening MainActivity when tapped.
    /// </summary>
    public class NotificationService : NotificationServiceBase
    {
        public override System.Type ReceiverType()
        {
            return typeof(NotificationReceiver);
        }

        public override System.Type ActivityToLaunch()
        {
            return typeof(MainActivity);
        }

        public override int SmallIconResId()
        {
            return Resource.Drawable.icon;
        }
    }
}
