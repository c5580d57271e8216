// Stand-in for Mono.Android's Android.Content.PM enums: a permission's state and the configuration
// changes an activity handles itself.
using System;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }
}
