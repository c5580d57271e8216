/*
 * Side menu: a tapped MasterPageItem clears the list selection, runs the item's own action and
 * then OnSelection, so the host can act after every choice.
 */
using System;
using ralnoVel.Core.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScaleTrainer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SideMenuPage : ralnoVel.Core.Views.BasePage
    {
        /// <summary>
        /// Runs after the chosen item's own action.
        /// </summary>
        public Action OnSelection { get; set; }

        public SideMenuPage()
        {
            InitializeComponent();
        }

        void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is MasterPageItem item)
            {
                // Clearing lets the same item be chosen again; the resulting null selection fails
                // the type check and does nothing.
                if (sender is ListView listView)
                    listView.SelectedItem = null;
                item.OnSelectionAction?.Invoke();
                OnSelection?.Invoke();
            }
        }
    }
}
