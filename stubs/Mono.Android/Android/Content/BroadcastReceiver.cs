// Stand-in for Mono.Android's Android.Content.BroadcastReceiver: a receiver the stand-in device
// makes (parameterless constructor) and calls on the main thread when a broadcast naming its class
// is sent (see PendingIntent).
namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content
{
    /// <summary>What the build would write into the manifest for a receiver; here it only marks the class.</summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : System.Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }
}
