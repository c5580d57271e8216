using Xamarin.Forms;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// A card: a Frame, with its shadow and outline.
    /// </summary>
    public class CardView : Frame
    {
    }
}
