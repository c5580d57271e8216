/*
 * Code-behind for the user list page: it sets the localized title and passes row taps and menu
 * edit or delete actions to the UserViewModel in BindingContext, along with the row's UserPrefs.
 */
using System;
using ScaleTrainer.Database;
using ScaleTrainer.Resources;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScaleTrainer.View
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPage
    {
        public UserPage()
        {
            InitializeComponent();

            Title = Strings.UserPageTitle;
        }

        private void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Clearing the selection lets the same row be tapped again, and re-enters this
                // handler with a null item.
                if (sender is ListView list)
                    list.SelectedItem = null;
            }
            
            var item = e.SelectedItem as UserPrefs;
            (BindingContext as UserViewModel)?.SetActiveUser(item);
        }

        private void OnEdit(object sender, EventArgs e)
        {
            var vm = BindingContext as UserViewModel;
            if (!(sender is MenuItem menuItem))
                return;
            // The menu item takes its row's BindingContext, so it carries the UserPrefs of the row
            // whose menu was used.
            var item = menuItem.BindingContext as UserPrefs;

            vm?.OnEdit(item);
        }

        private void OnDelete(object sender, EventArgs e)
        {
            var vm = BindingContext as UserViewModel;
            if (!(sender is MenuItem menuItem))
                return;
            var item = menuItem.BindingContext as UserPrefs;

            vm?.OnDelete(item);
        }

    }
}
