/*
 * Loads SkiaSharp typefaces from assets and measures text bounds using a font asset.
 */
using SkiaSharp;

namespace ralnoVel.Core.Interfaces
{
    public interface IPlatformSkia
    {
        SKTypeface LoadTypefaceFromAsset(string path);
        SKRect GetTextBounds(string s, int x, int len, float textSize, string assetPath);
    }
}
