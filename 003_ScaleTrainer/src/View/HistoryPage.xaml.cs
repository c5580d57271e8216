/*
 * Code-behind for a BasePage whose list handler clears each selection, so a tapped row does not
 * stay selected.
 */
using ralnoVel.Core.Control;
using ralnoVel.Core.Views;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ScaleTrainer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryPage : BasePage
    {

        public HistoryPage ()
		{
			InitializeComponent ();
		}

        #region event handler
        void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var listView = sender as ListView;
                if (listView != null)
                {
                    // Clearing SelectedItem raises ItemSelected again with a null item, which the
                    // null check above ignores.
                    listView.SelectedItem = null;
                }
            }
        }
        #endregion
    }
}
