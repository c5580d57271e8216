using Android.Content;
using ralnoVel.Droid.Receivers;

namespace ScaleTrainer.Droid.Receivers
{
    /// <summary>
    /// Posts the reminder notification when its alarm goes off.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class NotificationReceiver : NotificationPublisherReceiverBase
    {
    }
}
