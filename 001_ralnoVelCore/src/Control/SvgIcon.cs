/*
 * Renders an embedded SVG resource into an in-memory PNG and uses it as the Image source. Any
 * change to ResourceId, ContainingAssemblyName or ColorFilter reruns UpdateImage. UpdateImage
 * loads the assembly by name, reads the resource, rasterises it with Svg.Skia at
 * BaseApp.ScreenMultiplier pixels per unit, and tints it when a filter is set. A missing name,
 * resource or picture clears Source instead.
 */
using System.IO;
using System.Reflection;
using SkiaSharp;
using Svg.Skia;
using Xamarin.Forms;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// Shows the SVG embedded as ContainingAssemblyName.ResourceId in that assembly, drawn in
    /// ColorFilter when one is set, at the screen's pixel density.
    /// </summary>
    public class SvgIcon : Image
    {
        public static readonly BindableProperty ResourceIdProperty = BindableProperty.Create(nameof(ResourceId), typeof(string), typeof(SvgIcon),
            propertyChanged: (bindable, oldValue, newValue) => ((SvgIcon)bindable).UpdateImage());

        public static readonly BindableProperty ContainingAssemblyNameProperty = BindableProperty.Create(nameof(ContainingAssemblyName), typeof(string), typeof(SvgIcon),
            propertyChanged: (bindable, oldValue, newValue) => ((SvgIcon)bindable).UpdateImage());

        public static readonly BindableProperty ColorFilterProperty = BindableProperty.Create(nameof(ColorFilter), typeof(Color), typeof(SvgIcon), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((SvgIcon)bindable).UpdateImage());

        public string ResourceId
        {
            get { return (string)GetValue(ResourceIdProperty); }
            set { SetValue(ResourceIdProperty, value); }
        }

        public string ContainingAssemblyName
        {
            get { return (string)GetValue(ContainingAssemblyNameProperty); }
            set { SetValue(ContainingAssemblyNameProperty, value); }
        }

        public Color ColorFilter
        {
            get { return (Color)GetValue(ColorFilterProperty); }
            set { SetValue(ColorFilterProperty, value); }
        }

        void UpdateImage()
        {
            if (string.IsNullOrEmpty(ResourceId) || string.IsNullOrEmpty(ContainingAssemblyName))
            {
                Source = null;
                return;
            }

            // The resource name is the assembly name, a dot, and ResourceId; for example, assembly
            // "App" with ResourceId "icons.star.svg" looks up "App.icons.star.svg".
            var assembly = Assembly.Load(new AssemblyName(ContainingAssemblyName));
            using (var stream = assembly.GetManifestResourceStream(ContainingAssemblyName + "." + ResourceId))
            {
                var picture = stream == null ? null : new SKSvg().Load(stream);
                if (picture == null)
                {
                    Source = null;
                    return;
                }
                var scale = BaseApp.ScreenMultiplier;
                // The bitmap is the picture's bounds times the density, with at least 1 pixel each
                // way. For example, a 24×24 picture at multiplier 2.5 gives 60×60, and a
                // zero-width picture still gets width 1.
                var info = new SKImageInfo(System.Math.Max(1, (int)(picture.CullRect.Width * scale)), System.Math.Max(1, (int)(picture.CullRect.Height * scale)));
                using (var surface = SKSurface.Create(info))
                using (var paint = new SKPaint())
                {
                    // SrcIn keeps the icon's alpha and replaces its colours with the filter
                    // colour, whose 0–1 components are scaled to bytes.
                    if (ColorFilter != Color.Default)
                    {
                        var c = ColorFilter;
                        paint.ColorFilter = SKColorFilter.CreateBlendMode(new SKColor((byte)(c.R * 255), (byte)(c.G * 255), (byte)(c.B * 255), (byte)(c.A * 255)), SKBlendMode.SrcIn);
                    }
                    surface.Canvas.Clear(SKColors.Transparent);
                    // Scaling the canvas lets the picture draw in its own units onto the enlarged
                    // bitmap.
                    surface.Canvas.Scale(scale);
                    surface.Canvas.DrawPicture(picture, paint);
                    var png = surface.Snapshot().Encode(SKEncodedImageFormat.Png, 100).ToArray();
                    // The PNG bytes are captured once, and the factory returns a fresh stream over
                    // them on each call.
                    Source = ImageSource.FromStream(() => new MemoryStream(png));
                }
            }
        }
    }
}
