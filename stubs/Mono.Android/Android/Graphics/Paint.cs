// Stand-in for Mono.Android's Android.Graphics.Paint: colour, style, stroke, typeface and text size
// are kept in a SkiaSharp SKPaint, which also measures text.
using System;
using SkiaSharp;

namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
        internal SKPaint Native { get; } = new SKPaint();

        public Paint()
        {
        }

        public bool AntiAlias
        {
            get => Native.IsAntialias;
            set => Native.IsAntialias = value;
        }

        public Color Color
        {
            get => new Color(Native.Color.Red, Native.Color.Green, Native.Color.Blue, Native.Color.Alpha);
            set => Native.Color = value.ToSK();
        }

        public float StrokeWidth
        {
            get => Native.StrokeWidth;
            set => Native.StrokeWidth = value;
        }

        public float TextSize
        {
            get => Native.TextSize;
            set => Native.TextSize = value;
        }

        public void SetStyle(Style style)
        {
            Native.Style = style.Native;
        }

        public Typeface SetTypeface(Typeface typeface)
        {
            Native.Typeface = typeface?.Native;
            return typeface;
        }

        public ColorFilter SetColorFilter(ColorFilter filter)
        {
            Native.ColorFilter = filter?.Native;
            return filter;
        }

        /// <summary>
        /// The smallest rectangle, in whole pixels from the origin of the baseline, that holds the
        /// characters from start up to end.
        /// </summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            var measured = new SKRect();
            Native.MeasureText(text.Substring(start, end - start), ref measured);
            bounds.Left = (int)Math.Floor(measured.Left);
            bounds.Top = (int)Math.Floor(measured.Top);
            bounds.Right = (int)Math.Ceiling(measured.Right);
            bounds.Bottom = (int)Math.Ceiling(measured.Bottom);
        }

        public sealed class Style
        {
            internal SKPaintStyle Native { get; }

            Style(SKPaintStyle native)
            {
                Native = native;
            }

            public static Style Fill { get; } = new Style(SKPaintStyle.Fill);
            public static Style Stroke { get; } = new Style(SKPaintStyle.Stroke);
            public static Style FillAndStroke { get; } = new Style(SKPaintStyle.StrokeAndFill);
        }
    }
}
