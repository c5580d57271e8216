/*
 * Lists the keys of one scale type, titled with the type's displayable string, and hands the type
 * to the ScaleKeyViewModel bound as context; tapping a key adds a scale through AddNewScale with
 * that key's KeyList index.
 */
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScaleTrainer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScaleKeyPage : ralnoVel.Core.Views.BasePage
    {
        public ScaleKeyPage(ScaleType scaleType)
        {
            InitializeComponent();
            Title = scaleType.DisplayableString();
            if (BindingContext is ScaleKeyViewModel vm)
                vm.ScaleType = scaleType;
        }

        void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is ScaleKeyViewModel.KeyItem key)
            {
                // Clearing the selection lets the same key be tapped again; the null selection
                // this raises is skipped by the type check above.
                if (sender is ListView listView)
                    listView.SelectedItem = null;
                var vm = BindingContext as ScaleKeyViewModel;
                vm?.AddNewScale(vm.KeyList.IndexOf(key));
            }
        }
    }
}
