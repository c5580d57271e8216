/*
 * An Image with a bindable Tint colour and a bindable Command. The constructor attaches one tap
 * recognizer, and that recognizer's Command follows this control's Command through a binding.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// An image button: runs Command when tapped. Tint is the colour a platform renderer paints
    /// the image in.
    /// </summary>
    public class TintedImage : Image
    {
        /// <summary>
        /// Defaults to Color.Transparent, and nothing in this class reads it.
        /// </summary>
        public static readonly BindableProperty TintProperty = BindableProperty.Create(nameof(Tint), typeof(Color), typeof(TintedImage), Color.Transparent);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TintedImage));

        public Color Tint
        {
            get { return (Color)GetValue(TintProperty); }
            set { SetValue(TintProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public TintedImage()
        {
            var tap = new TapGestureRecognizer();
            // The binding uses this control as its source, so a Command set or rebound after
            // construction still reaches the tap.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);
        }
    }
}
