using Xamarin.Forms;

namespace ralnoVel.Core.Interfaces
{
    public interface IDeviceService
    {
        /// <summary>
        ///     Width and Height 
        /// </summary>
        Point ScreenDimsPx { get; set; }

        /// <summary>
        ///     Width and Height in dp
        /// </summary>
        Point ScreenDimsDp { get; set; }

        /// <summary>
        /// Physical size, used to tell small screens apart.
        /// </summary>
        Point ScreenDimsInches { get; set; }

        /// <summary>
        ///     Calculate when the screen changes
        /// </summary>
        bool IsPortrait { get; set; }
    }
}
