/*
 * Key names for a screen name and an event.
 */
namespace ralnoVel.Core.Constants;

public static class GAIConstants
{
    public static string ScreenName = "ScreenName";
    public static string Event = "Event";
}
