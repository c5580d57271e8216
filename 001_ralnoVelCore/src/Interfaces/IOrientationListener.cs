namespace ralnoVel.Core.Interfaces
{
    /// <summary>
    /// Concerns orientation or physical size
    /// </summary>
    public interface IOrientationListener
    {
        /// <summary>
        /// Set from outside when the orientation changes.
        /// </summary>
        bool IsPortrait { get; set; }
        bool IsLandscape { get; set; }
        bool IsSmallScreen { get; set; }
    }
}
