using Xamarin.Forms;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// A ListView whose rows, with IgnoreSelection, act as buttons: a tapped row does not stay
    /// selected.
    /// </summary>
    public class CustomListView : ListView
    {
        public bool IgnoreSelection { get; set; }

        public CustomListView()
        {
            ItemTapped += (sender, e) =>
            {
                if (IgnoreSelection)
                    SelectedItem = null;
            };
        }
    }
}
