using Xamarin.Forms;

namespace ralnoVel.Core.Interfaces
{
    /// <summary>
    /// Screen size in pixels, density-independent units and inches, each held as a Point.
    /// </summary>
    public interface IDeviceService
    {
        Point ScreenDimsPx { get; set; }
        Point ScreenDimsDp { get; set; }

        Point ScreenDimsInches { get; set; }
    }
}
