/*
 * Hosts an OpenGL-backed SKGLView as the view's content and routes its paint events into the
 * virtual OnSkDraw, whose base version clears to BackgroundColor. Drawing helpers take unscaled
 * coordinates and multiply them by Scale. OnSizeAllocated derives Scale from the screen multiplier
 * times CustomScale and shrinks it when the allocated height is below NativeHeight. Zoom comes in
 * through ViewScaling, which sets CustomScale; that value multiplies the first recorded width and
 * height into WidthRequest and HeightRequest. A scale set before any positive size is known waits
 * in pendingCustomScale until OnPropertyChanged sees one. Text helpers size and measure fonts
 * through the IPlatformSkia dependency service, using the one shared SKPaint.
 */
namespace ralnoVel.Core.Control.Music.View
{
    using System;
    using Interfaces;
    using ralnoVel.Core;
    using SkiaSharp;
    using SkiaSharp.Views.Forms;
    using Xamarin.Forms;

	public class BaseSkiaView : ContentView
	{
        /// <summary>
        /// Non-positive values are ignored. A positive one becomes CustomScale, and writing it back
        /// to ViewScaling raises no further change since it is equal.
        /// </summary>
        public static readonly BindableProperty ViewScalingProperty = BindableProperty.Create(
            propertyName: "ViewScaling",
            returnType: typeof(double),
            declaringType: typeof(BaseSkiaView),
            defaultValue: 1.0,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                if ((double)newValue <= 0) {
                    return;
                }
                var control = (BaseSkiaView)bindable;
                DependencyService.Get<IPlatformDebug>().Error("BaseSkiaView setting CustomScale " + (double)newValue);
                control.CustomScale = control.ViewScaling = (double)newValue;
            });

        public double ViewScaling {
            get { return (double)GetValue(ViewScalingProperty); }
            set {
                SetValue(ViewScalingProperty, value);
            }
        }

        private double _customScale = 1;
        /// <summary>
        /// -1 means no scale is waiting; the original sizes stay -1 until the first positive Width
        /// and Height are recorded.
        /// </summary>
        double pendingCustomScale = -1;
        double originalWidth=-1;
        double originalHeight = -1;
        /// <summary>
        /// Before the original size is known the value is only parked as pending; afterwards it is
        /// applied at once by resizing the requests.
        /// </summary>
        protected double CustomScale {
            get { return _customScale; }
            set {
                _customScale = value;
                if(originalHeight <= 0 || originalWidth <= 0) {
                    pendingCustomScale = _customScale;
                }
                else
                {
                    HandleCustomScale();
                }
                DependencyService.Get<IPlatformDebug>().Error("BaseSkiaView.CustomSCale " + _customScale + " pending " + pendingCustomScale);
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            DependencyService.Get<IPlatformDebug>().Error("BaseSkiaView.OnPropertyChanged " + propertyName);
            base.OnPropertyChanged(propertyName);
            if(propertyName.ToLower().Equals("width") || propertyName.ToLower().Equals("height")) {
                DependencyService.Get<IPlatformDebug>().Error("BaseSkiaView.OnPropertyChanged   W " + Width + " H " + Height + " Custom " + CustomScale + " Pend " + pendingCustomScale);
                // Originals are recorded only at scale 1 or with a scale pending, so sizes
                // produced by zooming are not mistaken for the original. Example: original width
                // 300 at scale 2 gives WidthRequest 600, and when Width becomes 600 the recorded
                // original stays 300.
                if (Width > 0 && Height > 0 && (CustomScale == 1 || (pendingCustomScale > 0)))
                {
                    originalWidth = Width;
                    originalHeight = Height;
                    if(pendingCustomScale > 0)
                    {
                        // Assigning through the setter applies the parked scale, since the
                        // originals are now positive. Clearing pending afterwards keeps later size
                        // changes at this scale from overwriting the originals.
                        CustomScale = pendingCustomScale;
                        pendingCustomScale = -1;
                        HandleCustomScale();
                    }
                }
            } else if (propertyName.Equals("CustomScale"))
            {
                HandleCustomScale();
            }
        }

        /// <summary>
        /// Each requested dimension is the recorded original times CustomScale, e.g. height 100 at
        /// scale 1.5 requests 150. A dimension whose original is still unrecorded is left alone.
        /// </summary>
        private void HandleCustomScale()
        {
            DependencyService.Get<IPlatformDebug>().Error("BaseSkiaView.HandleCustomScale ");
            if (originalHeight > 0)
            {
                DependencyService.Get<IPlatformDebug>().Error("BaseSkiaView.HandleCustomScaleH W " + originalHeight + " H " + originalHeight + " Custom " + CustomScale + " Pend " + pendingCustomScale);
                HeightRequest = originalHeight * CustomScale;
                ForceLayout();
            }
            if (originalWidth > 0)
            {
                DependencyService.Get<IPlatformDebug>().Error("BaseSkiaView.HandleCustomScaleW W " + originalHeight + " H " + originalHeight + " Custom " + CustomScale + " Pend " + pendingCustomScale);
                WidthRequest = originalWidth * CustomScale;
                ForceLayout();
            }
        }

        /// <summary>
        /// The effective multiplier from unscaled units to pixels, as set when the size is
        /// allocated: screen density times zoom, shrunk when the view is shorter than NativeHeight.
        /// </summary>
        public float Scale {
            get {
                return _scale;
			}
			set {
				_scale = value;
			}
		}

        /// <summary>
        /// Unshrunk pixels per unscaled unit, e.g. a screen multiplier of 3 and CustomScale 2 give
        /// 6.
        /// </summary>
        public float _defaultScale
        {
            get
            {
                return (float)(BaseApp.ScreenMultiplier * CustomScale);
            }
        }

        /// <summary>
        /// Height the drawing needs in unscaled units. The base auto-property is never assigned, so
        /// it reads 0 unless a subclass overrides it; OnSizeAllocated here and BaseChart's
        /// OnMeasure depend on it.
        /// </summary>
        public virtual float NativeHeight
        {
            get;
        }

        /// <summary>
        /// Until the first size allocation, Scale is the screen multiplier alone, without
        /// CustomScale.
        /// </summary>
        private float _scale = BaseApp.ScreenMultiplier;

		/// <summary>
		/// One paint is shared by every helper. Color, style, stroke width, text size and typeface
		/// persist between calls, so each drawing step sets what it needs.
		/// </summary>
		protected SKPaint _paint = new SKPaint {
			Style = SKPaintStyle.Stroke
		};

		public string MusicFontName = "fonts/nwcv15.ttf";

		/// <summary>
		/// Drawing cursor in unscaled units, used by subclasses as they lay out items.
		/// </summary>
		protected int RenderX { get; set; }
		protected int RenderY { get; set; }

        /// <summary>
        /// Last font chosen by SetFont; text measurement passes its asset path to the platform.
        /// </summary>
        private FontName _fontName;

        protected SKGLView _canvasView;

        public BaseSkiaView() {
            _canvasView = new SKGLView();
            _canvasView.PaintSurface += OnCanvasViewPaintSurface;
            Content = _canvasView;
            // No size is known yet at this point, so the setter parks 1 as pending and the first
            // positive size records the originals.
            CustomScale = 1;
        }

        #region DRAW HELPERS

        /// <summary>
        /// Coordinates here and in the other helpers are unscaled and are multiplied by Scale just
        /// before reaching the canvas.
        /// </summary>
        protected void DrawLine(SKCanvas canvas, float x1, float y1, float x2, float y2) {
			canvas.DrawLine(x1 * Scale, y1 * Scale, x2 * Scale, y2 * Scale, _paint);
		}

		protected void Clear(SKCanvas canvas) {
			canvas.Clear(this.BackgroundColor.ToSKColor());
		}

		/// <summary>
		/// Stroke widths scale too, so a width of 1 stays one unit thick at any zoom.
		/// </summary>
		protected void SetStrokeWidth(float w) {
			_paint.StrokeWidth = w * Scale;
		}

		protected void DrawString(SKCanvas canvas, string s, int x, int y) {
			SetStrokeWidth(1);
			canvas.DrawText(s, x * Scale, y * Scale, _paint);
		}

        protected Size GetStringBounds(SKCanvas canvas, string text, int x, int y)
        {
            SetStrokeWidth(1);
            // Bounds are measured at the paint's current text size, which is already in pixels.
            var rect = DependencyService.Get<IPlatformSkia>().GetTextBounds(text, 0, text.Length, _paint.TextSize, FontAssetPath(_fontName));
            // Dividing by the scale turns the pixel bounds back into unscaled units.
            return new Size(rect.Width/Scale, rect.Height/Scale);
        }

		/// <summary>
		/// The text size is changed only for this call and restored afterwards, so a font size set
		/// by SetFont survives it.
		/// </summary>
		protected void DrawString(SKCanvas canvas, string s, int x, int y, float height)
		{
			var currentSize = _paint.TextSize;
			SetStrokeWidth(1);
			SetTextSizeForHeight(height, s, Scale);
			canvas.DrawText(s, x * Scale, y * Scale, _paint);
			_paint.TextSize = currentSize;
		}

		/// <summary>
		/// Measures the text at size 48 and scales that size linearly to reach the target pixel
		/// height. For example, desired height 12, scale 3 and a measured 40 px give 48 × 36 / 40 =
		/// 43.2. The paint keeps the new size, and the returned bounds are re-measured at it and
		/// converted back to unscaled units.
		/// </summary>
		public Size SetTextSizeForHeight(float desiredHeight, string text, float scale)
		{
            float textSize = 48.0f;
            IPlatformSkia ps = DependencyService.Get<IPlatformSkia>();
            _paint.TextSize = textSize;
            var rect = ps.GetTextBounds(text,
                                      0, text.Length,
                                      textSize,
                                      FontAssetPath(_fontName));
            float newTextSize = textSize * ((desiredHeight * scale) / rect.Height);
            _paint.TextSize = newTextSize;
            rect = ps.GetTextBounds(text,
                                      0, text.Length,
                                      newTextSize,
                                      FontAssetPath(_fontName));
            return new Size(rect.Width / scale, rect.Height / scale);
		}

		protected void SetStyle(FillStyle fs) {
			switch (fs) {
                // Values other than the three listed leave the current style untouched.
                default:
                    return;
				case FillStyle.FillAndStroke:
					_paint.Style = SKPaintStyle.StrokeAndFill;
					break;
				case FillStyle.Fill:
					_paint.Style = SKPaintStyle.Fill;
					break;
				case FillStyle.Stroke:
					_paint.Style = SKPaintStyle.Stroke;
					break;
			}
		}

		protected void Save(SKCanvas canvas) {
			canvas.Save();
		}

		protected void Restore(SKCanvas canvas) {
			canvas.Restore();
		}

		protected void Rotate(SKCanvas canvas, float x, float y, float degrees) {
			canvas.RotateDegrees(degrees, x, y);
		}

		protected void DrawRect(SKCanvas canvas, float x, float y, Size size) {
			// SkiaSharp reads the last two arguments as width and height, so both size components
			// are scaled like the position.
			canvas.DrawRect(x * Scale, y * Scale, (float)size.Width * Scale, (float)size.Height * Scale, _paint);
		}

		protected void DrawCircle(SKCanvas canvas, float x, float y, float radius) {
			canvas.DrawCircle(x * Scale, y * Scale, radius * Scale, _paint);
		}

		protected void SetColor(Color color) {
			_paint.Color = color.ToSKColor();
		}

		protected void DrawOval(SKCanvas canvas, float x, float y, Size size) {
			// The oval's bounding rectangle is built from its corner points, adding the size to
			// the unscaled position before scaling.
			canvas.DrawOval(new SKRect(x * Scale, y * Scale, (float)(x + size.Width) * Scale, (float)(y + size.Height) * Scale), _paint);
		}

		/// <summary>
		/// Calls must be paired with the opposite offset, as OnSkDraw does, because the translation
		/// stays on the canvas.
		/// </summary>
		protected void Translate(SKCanvas canvas, int x, int y) {
			canvas.Translate(x * Scale, y * Scale);
		}

		/// <summary>
		/// Only the music symbol font maps to an asset; every other font gives null, which the
		/// platform measuring code receives as the font path.
		/// </summary>
		protected virtual string FontAssetPath(FontName font) {
			if (font == FontName.Default) {
				return null;
			}
			if (font == FontName.MusicSymbol) {
				return MusicFontName;
			}
			return null;
		}

		protected void SetFont(FontName font, FontSize size = FontSize.Large) {
            _fontName = font;
            
            // Pixel sizes are Large 25 × Scale, Medium 16 × Scale and Small 8 × Scale, so Large at
            // Scale 3 is 75. Any other size keeps 75 regardless of Scale.
            int fSize = 75;
            if(size == FontSize.Large)
            {
                fSize = (int)(25 * Scale);
            }
            if (size == FontSize.Medium)
            {
                fSize = (int)(16 * Scale);
            }
            if (size == FontSize.Small)
            {
                fSize = (int)(8 * Scale);
            }
            if (font == FontName.MusicSymbol) {
                _paint.TextSize = fSize;
				_paint.Typeface = DependencyService.Get<IPlatformSkia>().LoadTypefaceFromAsset(MusicFontName);
			}
			else {
				// A non-music font takes the typeface of a fresh SKPaint, and that temporary paint
				// is disposed right after.
				var temp = new SKPaint();
				_paint.TextSize = fSize;
				_paint.Typeface = temp.Typeface;
				temp.Dispose();
			}
		}

        #endregion

        /// <summary>
        /// Only invalidates the surface; the scroll offset itself is applied during the next
        /// OnSkDraw.
        /// </summary>
        protected void TranslateAndDraw()
        {
            _canvasView?.InvalidateSurface();
        }

        protected virtual void OnCanvasViewPaintSurface(object sender, SKPaintGLSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            OnSkDraw(canvas);
        }

        protected virtual void OnSkDraw(SKCanvas canvas, bool clearOnStart=true)
        {
            if (clearOnStart) Clear(canvas);
        }

        protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// Example: NativeHeight 100, default scale 3 and an allocated height of 60 give Scale
			// 60 × 3 / 100 = 1.8.
			if (Height > 0 && Width > 0) {
				if (Height < NativeHeight) {
					// When the view is shorter than its natural height, the drawing is shrunk to
					// fit.
					Scale = (float)(Height * _defaultScale / NativeHeight);
				}
				else {
					Scale = _defaultScale;
				}
			}
            // A redraw is requested even while width or height is still zero, and Scale is left
            // unchanged in that case.
            _canvasView?.InvalidateSurface();
        }
	}
}
