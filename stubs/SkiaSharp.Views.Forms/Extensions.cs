// Stand-in for SkiaSharp.Views.Forms' Extensions: converts a Xamarin.Forms colour to an SKColor.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public static class Extensions
    {
        /// <summary>
        /// Color.Default (all parts -1) becomes transparent black.
        /// </summary>
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));
        }

        static byte ToByte(double part)
        {
            return (byte)Math.Round(Math.Clamp(part, 0, 1) * 255);
        }
    }
}
