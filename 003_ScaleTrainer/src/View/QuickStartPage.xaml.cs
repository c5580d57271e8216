/*
 * Code-behind for a page built from compiled XAML; its list-selection handler clears each pick
 * straight away, so no row stays highlighted.
 */
using ralnoVel.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScaleTrainer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickStartPage : BasePage
    {
        public QuickStartPage()
        {
            InitializeComponent();
        }

        void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem to null below fires another selection change with a null
            // item, and this early return keeps that from repeating.
            if (e.SelectedItem == null) return;

            var listView = sender as ListView;
            if (listView != null) listView.SelectedItem = null; 
        }
    }
}
