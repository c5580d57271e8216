using Xamarin.Forms;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// Content with a rounded border, drawn by the Frame it is built on; no shadow.
    /// </summary>
    public class RoundedCornerContentView : Frame
    {
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(RoundedCornerContentView), 1d);

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public RoundedCornerContentView()
        {
            HasShadow = false;
        }
    }
}
