// Stand-in for Mono.Android's Android.OS.Build: says which Android version the device runs. The
// stand-in device reports Android 8.0 (API 26), so the code takes its runtime-permission and
// notification-channel paths.
namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
    }
}
