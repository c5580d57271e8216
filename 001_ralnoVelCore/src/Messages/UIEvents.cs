namespace ralnoVel.Core.Messages
{
    /// <summary>
    /// Message names shared by the core and the app; each value equals its constant's name.
    /// </summary>
    public class UIEvents
    {
        public const string CheckPurchases = "CheckPurchases";
        public const string StartAdRemoval = "StartAdRemoval";
    }
}
