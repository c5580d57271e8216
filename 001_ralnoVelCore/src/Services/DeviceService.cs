using Xamarin.Forms;

using ralnoVel.Core.Interfaces;

namespace ralnoVel.Core.Services
{
    /* Coordinate measurement of a device either by pixels in the resolution or in inches */

    public class DeviceService : IDeviceService
    {
        /// <summary>
        /// Screen size in pixels, X as width and Y as height.
        /// </summary>
        public Point ScreenDimsPx { get; set; }

        public Point ScreenDimsDp { get; set; }

        /// <summary>
        /// Same dimensions measured in inches.
        /// </summary>
        public Point ScreenDimsInches { get; set; }

        public bool IsPortrait { get; set; }
    }
}
