/*
 * Makes the whole StackLayout tappable: the constructor adds one tap recognizer that runs whatever
 * ClickCommand holds.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// A StackLayout that runs ClickCommand when tapped anywhere.
    /// </summary>
    public class ClickableStackLayout : StackLayout
    {
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(ClickableStackLayout));

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        public ClickableStackLayout()
        {
            var tap = new TapGestureRecognizer();
            // The binding's source is the layout itself, not its BindingContext, so taps follow
            // ClickCommand each time it is set or rebound.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(ClickCommand), source: this));
            GestureRecognizers.Add(tap);
        }
    }
}
