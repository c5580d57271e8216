/*
 * Shows a list of instruments under a localized title, and when a row is tapped, clears the
 * highlight and hands the chosen Instrument to the InstrumentListViewModel bound as the page's
 * context.
 */
using ralnoVel.Core.Views;

using Xamarin.Forms.Xaml;

using ScaleTrainer.Database;
using ScaleTrainer.ViewModel;

namespace ScaleTrainer.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InstrumentListPage : BasePage
	{
		public InstrumentListPage()
		{
			InitializeComponent();

			Title = ScaleTrainer.Resources.Strings.InstrumentListTitle;
		}

		void HandleItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem != null)
			{
				var list = sender as Xamarin.Forms.ListView;
				if (list != null)
				{
					// Clearing the selection raises this handler again with a null item, which the
					// check above ignores.
					list.SelectedItem = null;
				}

				var instrument = (Instrument)e.SelectedItem;
				var vm = BindingContext as InstrumentListViewModel;
				if (vm != null)
				{
					// Nothing else happens here; the view model acts on the new value.
					vm.Instrument = instrument;
				}
			}
		}

	}
}
