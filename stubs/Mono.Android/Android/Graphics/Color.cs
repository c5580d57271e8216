// Stand-in for Mono.Android's Android.Graphics.Color: an ARGB colour value, handed to SkiaSharp as an
// SKColor when something is drawn.
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        internal SKColor ToSK() => new SKColor(R, G, B, A);
    }
}
