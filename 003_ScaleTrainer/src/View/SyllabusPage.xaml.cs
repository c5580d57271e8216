/*
 * Code-behind for a syllabus list page. Tapping a row clears the list's highlight and passes the
 * tapped item to the page's view model, which makes it the active syllabus. A context menu item
 * sends its parameter to a delete command that is supplied by binding.
 */
using System;
using ScaleTrainer.ViewModel;
using ScaleTrainer.Database;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syllabus = ScaleTrainer.Database.Syllabus;

namespace ScaleTrainer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyllabusPage
    {
        public static BindableProperty ItemDeletedCommandProperty =
            BindableProperty.Create("ItemDeletedCommand", typeof(System.Windows.Input.ICommand), typeof(SyllabusPage),
                default(Xamarin.Forms.Command),
                BindingMode.OneWay);
        public Xamarin.Forms.Command<Syllabus> ItemDeletedCommand
        {
            // The bound value must be a Command<Syllabus>, because the getter casts to that type.
            get => (Xamarin.Forms.Command<Syllabus>)GetValue(ItemDeletedCommandProperty);
            set => SetValue(ItemDeletedCommandProperty, value);
        }
        public SyllabusPage()
		{
			InitializeComponent ();
            this.Title = ScaleTrainer.Resources.Strings.SyllabusTitle;
        }
        void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again with a null item, and
            // this check makes that second call do nothing.
            if (e.SelectedItem != null)
            {
                var itemSelected = e.SelectedItem as Syllabus;
                var listView = sender as ListView;
                if (listView != null)
                {
                    // Clearing the selection lets the same row be tapped again.
                    listView.SelectedItem = null;
                }

                var viewModel = this.BindingContext as SyllabusViewModel;
                viewModel?.SetActiveSyllabus(itemSelected);
            }
        }

        void MenuItem_OnClickedClicked(object sender, System.EventArgs e)
        {
            // If the parameter is not a Syllabus, item is null and is still passed to the command.
            var item = ((MenuItem)sender).CommandParameter as Syllabus;
            var command = ItemDeletedCommand;
            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }
    }
}
