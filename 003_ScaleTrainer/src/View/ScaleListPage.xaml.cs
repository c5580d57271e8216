/*
 * Shows a list of syllabus scales, optionally loading a syllabus by id in the constructor and
 * handing it to the ScaleListViewModel once that becomes the binding context. Tapping a row passes
 * its scale to the view model, and a context-menu item passes its scale to the bindable delete
 * command.
 */
using ralnoVel.Core.Control;
using System.Windows.Input;
using ScaleTrainer.Interfaces;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using ScaleTrainer.Services;
using ScaleTrainer.Database;
using ralnoVel.Core.Views;

namespace ScaleTrainer.View
{
    public partial class ScaleListPage : BasePage
    {
        public static BindableProperty ItemDeletedCommandProperty = BindableProperty.Create("ItemDeletedCommand", typeof(ICommand), typeof(ScaleListPage), null, BindingMode.OneWay);
        private Syllabus _syllabus;
        private IDatabaseService DB => DatabaseService.Instance();
        public Command<SyllabusScale> ItemDeletedCommand
        {
            get { return (Command<SyllabusScale>)GetValue(ItemDeletedCommandProperty); }
            set { SetValue(ItemDeletedCommandProperty, value); }
        }
        public ScaleListPage(int syllabusId = -1)
        {
            // A negative id, including the default -1, leaves _syllabus null, so Init later
            // assigns null to the view model.
            if (syllabusId >= 0)
            {
                _syllabus = DB.SyllabusById(syllabusId);
            }

            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A binding context of any other type casts to null, which Init ignores.
            Init(BindingContext as ScaleListViewModel);
        }
        private void Init(ScaleListViewModel vm)
        {
            if (vm != null)
            {
                vm.Syllabus = _syllabus;
            }
        }


        private void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var listView = sender as ListView;
                // Clearing the selection lets the same row be tapped again; the resulting event
                // carries a null item and is skipped by the outer check.
                if (listView != null)
                    listView.SelectedItem = null;

                var scale = e.SelectedItem as SyllabusScale;
                (BindingContext as ScaleListViewModel)?.SetScale(scale);
            }
        }
        private void MenuItem_OnClickedClicked(object sender, System.EventArgs e)
        {
            var scale = ((MenuItem)sender).CommandParameter as SyllabusScale;
            var command = ItemDeletedCommand;
            // Nothing runs when no command is bound or it refuses this scale.
            if (command != null && command.CanExecute(scale))
                command.Execute(scale);
        }
    }
}
