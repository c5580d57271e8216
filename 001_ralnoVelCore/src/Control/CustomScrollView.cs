using Xamarin.Forms;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// A ScrollView the platform renderer can pinch-zoom (AllowPinchZoom, CustomScale from 1 to 4)
    /// and that scrolls horizontally to keep ScrollToPositionX, an x of its content at scale 1, in
    /// the middle of the view.
    /// </summary>
    public class CustomScrollView : ScrollView
    {
        public static readonly BindableProperty CustomScaleProperty = BindableProperty.Create(nameof(CustomScale), typeof(float), typeof(CustomScrollView), 1f, BindingMode.TwoWay);

        public static readonly BindableProperty ScrollToPositionXProperty = BindableProperty.Create(nameof(ScrollToPositionX), typeof(int), typeof(CustomScrollView), -1,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomScrollView)bindable).ScrollToX((int)newValue));

        public bool AllowPinchZoom { get; set; }

        public float CustomScale
        {
            get { return (float)GetValue(CustomScaleProperty); }
            set { SetValue(CustomScaleProperty, value); }
        }

        public int ScrollToPositionX
        {
            get { return (int)GetValue(ScrollToPositionXProperty); }
            set { SetValue(ScrollToPositionXProperty, value); }
        }

        void ScrollToX(int x)
        {
            if (x < 0)
                return;
            ScrollToAsync(System.Math.Max(0, x * CustomScale - Width / 2), ScrollY, true);
        }
    }
}
