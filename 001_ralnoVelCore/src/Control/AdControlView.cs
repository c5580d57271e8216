using Xamarin.Forms;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// A banner ad; the platform renderer loads the ad for AdUnitId.
    /// </summary>
    public class AdControlView : View
    {
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(nameof(AdUnitId), typeof(string), typeof(AdControlView));

        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }
    }
}
