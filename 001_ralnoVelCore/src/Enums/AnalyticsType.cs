/*
 * Selects the analytics provider to use: either Google or Firebase.
 */
namespace ralnoVel.Core.Enums
{
    public enum AnalyticsType
    {
        Google,
        Firebase
    }
}
