namespace ralnoVel.Core.Interfaces
{
    /// <summary>
    ///     Classes that implement this interface are assumed to draw beat bars
    /// </summary>
    public interface IInfiniteScrollingView
    {
        /// <summary>
        ///     The translation of this view
        /// </summary>
        double InfTranslationX { get; set; }
        /// <summary>
        /// Offsets used to scroll the drawn content.
        /// </summary>
        double InfTranslationY { get; set; }

        double InfWidth { get; }
        double InfHeight { get; }
    }
}
