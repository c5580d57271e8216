// Stand-in for Mono.Android's Android.Graphics.PorterDuff: the compositing modes, each handed to
// SkiaSharp as the matching SKBlendMode.
using SkiaSharp;

namespace Android.Graphics
{
    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode
        {
            internal SKBlendMode BlendMode { get; }

            Mode(SKBlendMode blendMode)
            {
                BlendMode = blendMode;
            }

            public static Mode Src { get; } = new Mode(SKBlendMode.Src);
            public static Mode SrcIn { get; } = new Mode(SKBlendMode.SrcIn);
        }
    }
}
