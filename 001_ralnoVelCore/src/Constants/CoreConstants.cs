/*
 * Message names for showing and hiding a popup.
 */
namespace ralnoVel.Core.Constants;

public static class CoreConstants
{
    // Messages
    public static string ShowPopup = "ShowPopup";
    public static string HidePopup = "HidePopup";
}
