/*
 * Platform drawing surface for the music renderers. It offers canvas operations with Save and
 * Restore, translation and rotation, lines, arcs, polygons, ovals, rectangles and text. Paint
 * settings include color, fill style, stroke width and font, and the enums below select among
 * these. It also sizes the backing bitmap, reports the aspect ratio and drawing scale, and can
 * clear, invalidate or remeasure the view.
 */
using System;
using Xamarin.Forms;

namespace ralnoVel.Core.Interfaces
{
    /// <summary>
    /// How a shape is painted: the interior only, the interior and its outline, or the outline
    /// only.
    /// </summary>
    public enum FillStyle
    {
        Fill,
        FillAndStroke,
        Stroke
    }

    /// <summary>
    /// Font family chosen through SetFont: the default font or the music symbol font.
    /// </summary>
    public enum FontName
    {
        Default,
        MusicSymbol
    }

    public enum FontSize
    {
        Large,
        Medium,
        Small
    }

    public interface IGraphics
    {
        void Dispose();
        void OnRedrawAction(Action a);
        void Save();
        void Save(string path);
        void Restore();
        Point? MaxCanvasDims();
        void SetMaxCanvasDims(int width, int height);
        void DrawArc(float x, float y, float width, float height, float startAngle, float arcAngle);
        void DrawString(string text, float x, float y);
        void Translate(int x, int y);
        void DrawCircle(float x, float y, float radius);
        void DrawLine(float x1, float y1, float x2, float y2);
        /// <summary>
        /// nPoints says how many leading entries of the two coordinate arrays form the polyline.
        /// </summary>
        void DrawPolyline(int[] xPoints, int[] yPoints, int nPoints);
        void DrawRect(float x, float y, Size size);
        void DrawFilledPoly(Point[] points, Color color);
        void Clear(Color c);

        float AspectRatio { get; }

        int BmpWidth { get; }
        int BmpHeight { get; }

        void SetColor(Color c);
        void SetStyle(FillStyle style);
        void SetStrokeWidth(float width);
        void DrawOval(float x, float y, Size size);
        void Rotate(float x, float y, float deg);
        void SetFont(FontName font, FontSize size = FontSize.Large);
        Size SetTextSizeForHeight(float desiredHeight, string text, float scale);
        void DrawString(string text, float x, float y, float height);
        Size GetStringBounds(string text, int x, int y, double customScale);
        void DrawString(string s, int x, int y, float height);
        void ClearAndRefresh();
        void InvalidateMeasure();
        void Invalidate();
        void TranslateAndDraw();
        object GetBitmap();
        void SetSize(int width, int height);

        Color BackgroundColor { get; set; }

        float DrawingScale { get; }

        void SetDrawingScale(float scale);
    }
}
